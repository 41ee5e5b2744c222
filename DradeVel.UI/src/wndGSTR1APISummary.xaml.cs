/*
 * Shows a received GSTR-1 outward summary as a fixed grid of 20 rows, can copy those rows into a
 * new Excel workbook, and on submit turns the same summary into a compact JSON filing-summary
 * document. The constructor builds the grid columns, then FillSummaryAPIData maps each named
 * section to its row and passes the list to BindSummaryData, which rebuilds the columns and writes
 * formatted text. The received summary and the row list are kept in fields, so export reads the
 * list and submit reads the summary, never the grid cells. The caller reads bSubmit and finaljson
 * once the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Data;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.IO.Compression;
using Excel = Microsoft.Office.Interop.Excel;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGSTR1APISummary.xaml
    /// </summary>
    public partial class wndGSTR1APISummary : FControls.FPopupWindow
    {
        /// <summary>
        /// Set to true only in btnSubmit_Click, after finaljson has been filled. Escape, the close
        /// button and every error path leave it false, so a caller can treat false as nothing to
        /// file.
        /// </summary>
        public bool bSubmit = false;
        /// <summary>
        /// Holds the summary that submit serializes. It is replaced only when the constructor's
        /// summary has sections, and btnSubmit_Click checks its sec_sum before building anything
        /// from it.
        /// </summary>
        TelsaRix.Schema.Models.GSTR1.Summary_Outward _GSTSummary = new TelsaRix.Schema.Models.GSTR1.Summary_Outward();
        /// <summary>
        /// Holds the serialized filing-summary JSON produced by btnSubmit_Click and stays empty
        /// until a submit succeeds. The window closes right after it is set, so only the code that
        /// opened the window can read it.
        /// </summary>
        public String finaljson = string.Empty;
        /// <summary>
        /// Holds the 20 rows built by FillSummaryAPIData with their signed numeric values, for
        /// export. It starts as an empty list and is replaced on every fill, never edited in place.
        /// </summary>
        List<TelsaRix.Schema.Models.GSTR1.APISummary> _ExcelAPISummary = new List<TelsaRix.Schema.Models.GSTR1.APISummary>();
        /// <summary>
        /// Holds the text for the export's second title row. It is either the raw ret_period or a
        /// month text plus year built from it, and it stays empty when the summary had no sections.
        /// </summary>
        string sReturnPeriod = string.Empty;

        /// <summary>
        /// Columns are created before the fill. Export starts disabled until the summary turns out
        /// to have section data.
        /// </summary>
        public wndGSTR1APISummary(TelsaRix.Schema.Models.GSTR1.Summary_Outward _OutwardSummary)
        {
            // Must run first, because it creates fgSummary and btnExcel from the XAML, and every
            // later line in the constructor uses them.
            InitializeComponent();

            //To allow to close with keyboard
            PreviewKeyDown += HandleKeys;

            //Create Grid columns
            CreateSummaryGridColumns();
            // Disabled before the fill so that FillSummaryAPIData alone decides the final state:
            // only its branch that found section data turns the button on.
            btnExcel.IsEnabled = false;

            //Fill Summary Grid
            FillSummaryAPIData(_OutwardSummary);
        }

        /// <summary>
        /// The hidden TotalTaxValue column is still filled, but it is not exported. All the values
        /// are stored as text, already formatted by BindSummaryData.
        /// </summary>
        private void CreateSummaryGridColumns()
        {
            // Every column below is text, read-only, and bound by DataPropertyname to the
            // APISummary property of the same name. The Name is the key BindSummaryData passes to
            // SetCellText, so renaming a column here also means changing those calls.
            try
            {
                // Clearing first means each call starts from an empty column set. The method runs
                // once from the constructor and again from BindSummaryData on every fill.
                fgSummary.Columns.Clear();

                // A new GridColumnDetails object is created for each column and passed to
                // AddColumnToGrid. Reassigning the variable, rather than editing the old object,
                // keeps one column's settings from carrying into the next.
                FControls.GridColumnDetails colgrd = null;
                colgrd = new FControls.GridColumnDetails();
                colgrd.HeaderText = "Particulars";
                colgrd.DataPropertyname = "Particulars";
                colgrd.Name = "Particulars";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                // Particulars gets 250, about twice the 120 of each value column, because it
                // carries the long row labels such as the advances and amendment rows.
                colgrd.Width = 250;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                // Counts are stored as text like every other cell. For row 20 this column carries
                // the net number of documents issued rather than a record count.
                colgrd.HeaderText = "Total Record Count";
                colgrd.DataPropertyname = "TotalRecordCount";
                colgrd.Name = "TotalRecordCount";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                // For the nil-rated row this column carries the sum of the nil-rated, exempt and
                // non-GST amounts, not a taxable figure.
                colgrd.HeaderText = "Total Taxable Value";
                colgrd.DataPropertyname = "TotalTaxableValue";
                colgrd.Name = "TotalTaxableValue";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                // CGST, SGST, IGST and cess each get a column built the same way. BindSummaryData
                // fills them with absolute values formatted to two decimals.
                colgrd.HeaderText = "Total CGST";
                colgrd.DataPropertyname = "TotalCGST";
                colgrd.Name = "TotalCGST";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                colgrd.HeaderText = "Total SGST";
                colgrd.DataPropertyname = "TotalSGST";
                colgrd.Name = "TotalSGST";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                colgrd.HeaderText = "Total IGST";
                colgrd.DataPropertyname = "TotalIGST";
                colgrd.Name = "TotalIGST";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                colgrd.HeaderText = "Total Cess";
                colgrd.DataPropertyname = "TotalCess";
                colgrd.Name = "TotalCess";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                // Total Value is the row's grand total: taxable value plus all four taxes.
                // Example: 1000 + 90 + 90 + 0 + 0 gives 1180.
                colgrd.HeaderText = "Total Value";
                colgrd.DataPropertyname = "TotalValue";
                colgrd.Name = "TotalValue";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Width = 120;
                fgSummary.AddColumnToGrid(colgrd);

                colgrd = new FControls.GridColumnDetails();
                // Holds CGST + SGST + IGST + cess, for example 90 + 90 + 0 + 0 = 180. Hidden keeps
                // it off screen while BindSummaryData still writes it for every data row.
                colgrd.HeaderText = "Total Tax Value";
                colgrd.DataPropertyname = "TotalTaxValue";
                colgrd.Name = "TotalTaxValue";
                colgrd.ColumnType = FControls.GridColumnType.Text;
                colgrd.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                colgrd.DataType = FControls.ColumnDataType.String;

                colgrd.ReadOnly = true;
                colgrd.Hidden = true;
                colgrd.Width = 100;
                fgSummary.AddColumnToGrid(colgrd);

                // The grid is display-only: no adding, deleting or inserting rows. The user cannot
                // change the number or order of the rows that BindSummaryData writes by index.
                fgSummary.AllowUserToAddRows = false;
                fgSummary.AllowUserToDeleteRows = false;
                fgSummary.CellSelection = true;
                fgSummary.RowHeaderVisible = true;
                fgSummary.ShowSerialNumber = true;
                fgSummary.ShowCheckBox = false;
                fgSummary.DonotAllowToInsertRow = true;
                fgSummary.AlternateRowsBackColor = Brushes.Beige;
                // DataBind runs after all column and behaviour settings, while the grid has no
                // rows. BindSummaryData adds rows only after this method returns.
                fgSummary.DataBind();
                fgSummary.Focus();

            }
            catch (Exception ex)
            {
                // A failure is logged with a timestamp and the method tag, then shown to the user.
                // The method returns without rethrowing, so the caller carries on and writes rows
                // into whatever columns exist.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] CreateSummaryGridColumns : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Turns the received section totals into exactly 20 fixed rows, numbered 1 to 20. A
        /// section that is missing gets a row of zeros. Row 11 is only a heading.
        /// </summary>
        private void FillSummaryAPIData(TelsaRix.Schema.Models.GSTR1.Summary_Outward _OutwardSummary)
        {
            // Any exception while building the rows ends in the catch at the end, which skips
            // binding. That includes SingleOrDefault finding two sections with the same name. The
            // grid then keeps the empty columns the constructor created.
            try
            {
                // The wait-cursor scope covers both building the list and binding it.
                // BindSummaryData opens a second, nested scope of its own.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Rows are appended strictly in SlNo order, 1 to 20, so list index i holds
                    // SlNo i + 1. The grid and the export both follow this order and never sort.
                    List<TelsaRix.Schema.Models.GSTR1.APISummary> lstAPISummary = new List<TelsaRix.Schema.Models.GSTR1.APISummary>();

                    // When the summary has no sections at all, the same 20 labels are shown with
                    // zeros, _GSTSummary is not replaced, and Excel export stays disabled.
                    if (_OutwardSummary.sec_sum != null)
                    {
                        // The received summary is kept for submit only here. The else branch below
                        // leaves _GSTSummary as it was.
                        _GSTSummary = _OutwardSummary;
                        // ret_period is expected as MMYYYY, so 032024 becomes the month name for
                        // "03" followed by " 2024". Any other length leaves the month blank. In
                        // that case the raw period is kept when the month lookup returns nothing.
                        sReturnPeriod = _OutwardSummary.ret_period;
                        // An empty or whitespace ret_period skips all formatting and leaves
                        // sReturnPeriod exactly as received.
                        if (!string.IsNullOrWhiteSpace(sReturnPeriod))
                        {
                            // A separate BL_General instance is created here only for the month
                            // lookup.
                            BL.BL_General _BL = new BL.BL_General();

                            string sYear = string.Empty;
                            string sMonth = string.Empty;
                            // For any length other than 6, both sMonth and sYear stay empty, so
                            // the lookup receives an empty string.
                            if (sReturnPeriod.Length == 6)
                            {
                                // Example: 112023 gives sMonth "11" and sYear "2023". The first
                                // two characters are taken as the month without any check that
                                // they are digits.
                                sMonth = sReturnPeriod.Substring(0, 2);
                                sYear = sReturnPeriod.Substring(2);
                            }

                            // The two-character text is passed as it is, leading zero included,
                            // and the result overwrites sMonth.
                            sMonth = _BL.GetFullMonthName(sMonth);

                            if (!string.IsNullOrWhiteSpace(sMonth))
                            {
                                // Example: month "11" and year "2023" produce the lookup result
                                // followed by a space and 2023.
                                sReturnPeriod = sMonth + " " + sYear;
                            }
                        }

                        //1.	To show “4. B2B, SEZ, DE Invoices” in the prescribe format :: B2B
                        var secSumB2B = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2B").SingleOrDefault();
                        // SingleOrDefault returns null when no section is named exactly B2B, which
                        // leads to the zero row below. It throws when two sections share that
                        // name, and the whole fill then ends in the catch. The comparison is
                        // case-sensitive, so "b2b" would not match.
                        if (secSumB2B != null)
                        {
                            // Values are copied straight from the section. TotalTaxValue adds the
                            // four taxes, and TotalValue adds the taxable value on top. Example:
                            // ttl_tax 1000, ttl_cgst 90, ttl_sgst 90, ttl_igst 0 and ttl_cess 0
                            // give TotalTaxValue 180 and TotalValue 1180.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 1,
                                Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                TotalRecordCount = secSumB2B.ttl_rec,
                                TotalTaxableValue = secSumB2B.ttl_tax,
                                TotalCGST = secSumB2B.ttl_cgst,
                                TotalSGST = secSumB2B.ttl_sgst,
                                TotalIGST = secSumB2B.ttl_igst,
                                TotalCess = secSumB2B.ttl_cess,
                                TotalTaxValue = secSumB2B.ttl_cgst + secSumB2B.ttl_sgst + secSumB2B.ttl_igst + secSumB2B.ttl_cess,
                                TotalValue = secSumB2B.ttl_tax + secSumB2B.ttl_cgst + secSumB2B.ttl_sgst + secSumB2B.ttl_igst + secSumB2B.ttl_cess
                            });
                        }
                        else
                        {
                            // The zero row keeps the same SlNo and label as the data row, so row 1
                            // is always present whether or not the section arrived.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 1,
                                Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //2.	To show “5. B2C (Large) Invoices” in the prescribe format :: B2CL
                        var secSumB2C = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2CL").SingleOrDefault();
                        // The variable secSumB2C holds the B2CL section, the large B2C invoices.
                        // It is not B2CS, which row 12 handles.
                        if (secSumB2C != null)
                        {
                            // B2CL uses the same arithmetic as B2B, so any CGST or SGST the
                            // section carries is added into both totals as well.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 2,
                                Particulars = "5A, 5B - B2C (Large) Invoices",
                                TotalRecordCount = secSumB2C.ttl_rec,
                                TotalTaxableValue = secSumB2C.ttl_tax,
                                TotalCGST = secSumB2C.ttl_cgst,
                                TotalSGST = secSumB2C.ttl_sgst,
                                TotalIGST = secSumB2C.ttl_igst,
                                TotalCess = secSumB2C.ttl_cess,
                                TotalTaxValue = secSumB2C.ttl_cgst + secSumB2C.ttl_sgst + secSumB2C.ttl_igst + secSumB2C.ttl_cess,
                                TotalValue = secSumB2C.ttl_tax + secSumB2C.ttl_cgst + secSumB2C.ttl_sgst + secSumB2C.ttl_igst + secSumB2C.ttl_cess
                            });
                        }
                        else
                        {
                            // The label here must match the data row above letter for letter. The
                            // no-sections list further down repeats the same text.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 2,
                                Particulars = "5A, 5B - B2C (Large) Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //3.	To show “9B. Credit / Debit Notes (Registered)” in the prescribe format :: CDNR
                        var secSumCDNR = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "CDNR").SingleOrDefault();
                        // Credit and debit note totals flow into the same sums without any sign
                        // handling here. Only BindSummaryData changes how they look.
                        if (secSumCDNR != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 3,
                                Particulars = "9B - Credit / Debit Notes (Registered)",
                                TotalRecordCount = secSumCDNR.ttl_rec,
                                TotalTaxableValue = secSumCDNR.ttl_tax,
                                TotalCGST = secSumCDNR.ttl_cgst,
                                TotalSGST = secSumCDNR.ttl_sgst,
                                TotalIGST = secSumCDNR.ttl_igst,
                                TotalCess = secSumCDNR.ttl_cess,
                                TotalTaxValue = secSumCDNR.ttl_cgst + secSumCDNR.ttl_sgst + secSumCDNR.ttl_igst + secSumCDNR.ttl_cess,
                                TotalValue = secSumCDNR.ttl_tax + secSumCDNR.ttl_cgst + secSumCDNR.ttl_sgst + secSumCDNR.ttl_igst + secSumCDNR.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 3,
                                Particulars = "9B - Credit / Debit Notes (Registered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //4.	To show “9B. Credit / Debit Notes (Unregistered)” in the prescribe format :: CDNUR
                        var secSumCDNUR = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "CDNUR").SingleOrDefault();
                        // Unregistered credit and debit notes take row 4, directly after the
                        // registered ones in row 3.
                        if (secSumCDNUR != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 4,
                                Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                TotalRecordCount = secSumCDNUR.ttl_rec,
                                TotalTaxableValue = secSumCDNUR.ttl_tax,
                                TotalCGST = secSumCDNUR.ttl_cgst,
                                TotalSGST = secSumCDNUR.ttl_sgst,
                                TotalIGST = secSumCDNUR.ttl_igst,
                                TotalCess = secSumCDNUR.ttl_cess,
                                TotalTaxValue = secSumCDNUR.ttl_cgst + secSumCDNUR.ttl_sgst + secSumCDNUR.ttl_igst + secSumCDNUR.ttl_cess,
                                TotalValue = secSumCDNUR.ttl_tax + secSumCDNUR.ttl_cgst + secSumCDNUR.ttl_sgst + secSumCDNUR.ttl_igst + secSumCDNUR.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 4,
                                Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //5.	To show “6A. Exports Invoices” in the prescribe format :: EXP
                        var secSumEXP = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "EXP").SingleOrDefault();
                        // Export totals use the full five-part sum, so TotalValue includes CGST
                        // and SGST even though the submit copy of an EXP section leaves them
                        // unset.
                        if (secSumEXP != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 5,
                                Particulars = "6A - Exports Invoices",
                                TotalRecordCount = secSumEXP.ttl_rec,
                                TotalTaxableValue = secSumEXP.ttl_tax,
                                TotalCGST = secSumEXP.ttl_cgst,
                                TotalSGST = secSumEXP.ttl_sgst,
                                TotalIGST = secSumEXP.ttl_igst,
                                TotalCess = secSumEXP.ttl_cess,
                                TotalTaxValue = secSumEXP.ttl_cgst + secSumEXP.ttl_sgst + secSumEXP.ttl_igst + secSumEXP.ttl_cess,
                                TotalValue = secSumEXP.ttl_tax + secSumEXP.ttl_cgst + secSumEXP.ttl_sgst + secSumEXP.ttl_igst + secSumEXP.ttl_cess
                            });
                        }
                        else
                        {
                            // A missing EXP section still yields row 5 with zeros, so the rows
                            // after it keep their positions.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 5,
                                Particulars = "6A - Exports Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //6.	To show “9A. Amendment to Invoice details furnished in earlier Table B2B” in the prescribe format :: B2BA
                        var secSumB2BA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2BA").SingleOrDefault();
                        // Rows 6 to 10 hold the amendment sections. Each is looked up by its own
                        // exact name, so an amendment never merges into the row of its original
                        // section.
                        if (secSumB2BA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 6,
                                Particulars = "9A - Amended B2B Invoices",
                                TotalRecordCount = secSumB2BA.ttl_rec,
                                TotalTaxableValue = secSumB2BA.ttl_tax,
                                TotalCGST = secSumB2BA.ttl_cgst,
                                TotalSGST = secSumB2BA.ttl_sgst,
                                TotalIGST = secSumB2BA.ttl_igst,
                                TotalCess = secSumB2BA.ttl_cess,
                                TotalTaxValue = secSumB2BA.ttl_cgst + secSumB2BA.ttl_sgst + secSumB2BA.ttl_igst + secSumB2BA.ttl_cess,
                                TotalValue = secSumB2BA.ttl_tax + secSumB2BA.ttl_cgst + secSumB2BA.ttl_sgst + secSumB2BA.ttl_igst + secSumB2BA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 6,
                                Particulars = "9A - Amended B2B Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //7.	To show “9A. Amendment to Invoice details furnished in earlier Table B2C (large)” in the prescribe format :: B2CLA
                        var secSumB2CLA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2CLA").SingleOrDefault();
                        // B2CLA fills row 7 with the same arithmetic. Its label, including the
                        // spaces inside the brackets, is repeated in the zero row and in the
                        // no-sections list.
                        if (secSumB2CLA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 7,
                                Particulars = "9A - Amended B2C ( Large ) Invoices",
                                TotalRecordCount = secSumB2CLA.ttl_rec,
                                TotalTaxableValue = secSumB2CLA.ttl_tax,
                                TotalCGST = secSumB2CLA.ttl_cgst,
                                TotalSGST = secSumB2CLA.ttl_sgst,
                                TotalIGST = secSumB2CLA.ttl_igst,
                                TotalCess = secSumB2CLA.ttl_cess,
                                TotalTaxValue = secSumB2CLA.ttl_cgst + secSumB2CLA.ttl_sgst + secSumB2CLA.ttl_igst + secSumB2CLA.ttl_cess,
                                TotalValue = secSumB2CLA.ttl_tax + secSumB2CLA.ttl_cgst + secSumB2CLA.ttl_sgst + secSumB2CLA.ttl_igst + secSumB2CLA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 7,
                                Particulars = "9A - Amended B2C ( Large ) Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //8.	To show “9A. Amendment to Invoice details furnished in earlier Table	6A - EXPORT INVOICES” in the prescribe format :: EXPA
                        var secSumEXPA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "EXPA").SingleOrDefault();
                        // EXPA fills row 8. Unlike the submit copy, the grid row always adds in
                        // whatever CGST and SGST the section holds.
                        if (secSumEXPA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 8,
                                Particulars = "9A - Amended Exports Invoices",
                                TotalRecordCount = secSumEXPA.ttl_rec,
                                TotalTaxableValue = secSumEXPA.ttl_tax,
                                TotalCGST = secSumEXPA.ttl_cgst,
                                TotalSGST = secSumEXPA.ttl_sgst,
                                TotalIGST = secSumEXPA.ttl_igst,
                                TotalCess = secSumEXPA.ttl_cess,
                                TotalTaxValue = secSumEXPA.ttl_cgst + secSumEXPA.ttl_sgst + secSumEXPA.ttl_igst + secSumEXPA.ttl_cess,
                                TotalValue = secSumEXPA.ttl_tax + secSumEXPA.ttl_cgst + secSumEXPA.ttl_sgst + secSumEXPA.ttl_igst + secSumEXPA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 8,
                                Particulars = "9A - Amended Exports Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //9.	To show “9C. Amendment to debit/credit notes (Registration)” in the prescribe format :: CDNRA
                        var secSumCDNRA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "CDNRA").SingleOrDefault();
                        // CDNRA fills row 9, the amended registered credit and debit notes.
                        if (secSumCDNRA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 9,
                                Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                TotalRecordCount = secSumCDNRA.ttl_rec,
                                TotalTaxableValue = secSumCDNRA.ttl_tax,
                                TotalCGST = secSumCDNRA.ttl_cgst,
                                TotalSGST = secSumCDNRA.ttl_sgst,
                                TotalIGST = secSumCDNRA.ttl_igst,
                                TotalCess = secSumCDNRA.ttl_cess,
                                TotalTaxValue = secSumCDNRA.ttl_cgst + secSumCDNRA.ttl_sgst + secSumCDNRA.ttl_igst + secSumCDNRA.ttl_cess,
                                TotalValue = secSumCDNRA.ttl_tax + secSumCDNRA.ttl_cgst + secSumCDNRA.ttl_sgst + secSumCDNRA.ttl_igst + secSumCDNRA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 9,
                                Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //10.	To show “9C. Amendment to debit/credit notes (Unregistration)” in the prescribe format :: CDNURA
                        var secSumCDNURA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "CDNURA").SingleOrDefault();
                        // CDNURA fills row 10, the last of the amendment rows before the heading.
                        if (secSumCDNURA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 10,
                                Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                TotalRecordCount = secSumCDNURA.ttl_rec,
                                TotalTaxableValue = secSumCDNURA.ttl_tax,
                                TotalCGST = secSumCDNURA.ttl_cgst,
                                TotalSGST = secSumCDNURA.ttl_sgst,
                                TotalIGST = secSumCDNURA.ttl_igst,
                                TotalCess = secSumCDNURA.ttl_cess,
                                TotalTaxValue = secSumCDNURA.ttl_cgst + secSumCDNURA.ttl_sgst + secSumCDNURA.ttl_igst + secSumCDNURA.ttl_cess,
                                TotalValue = secSumCDNURA.ttl_tax + secSumCDNURA.ttl_cgst + secSumCDNURA.ttl_sgst + secSumCDNURA.ttl_igst + secSumCDNURA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 10,
                                Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //11 To show Column “GSTR-1 - Other Details”
                        {
                            // Row 11 is a heading and needs no section lookup. BindSummaryData
                            // matches its exact label and writes only the Particulars cell, so its
                            // zeros never appear on screen, but the export still writes them as a
                            // row of zeros.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 11,
                                Particulars = "GSTR-1 - Other Details",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //12.	To show “7. Details of B2C (Others)” in the prescribe format :: B2CS
                        var secSumB2CS = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2CS").SingleOrDefault();
                        // B2CS fills row 12, the first row under the heading, with the same
                        // five-part sums as the invoice rows.
                        if (secSumB2CS != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 12,
                                Particulars = "7 - B2C (Others)",
                                TotalRecordCount = secSumB2CS.ttl_rec,
                                TotalTaxableValue = secSumB2CS.ttl_tax,
                                TotalCGST = secSumB2CS.ttl_cgst,
                                TotalSGST = secSumB2CS.ttl_sgst,
                                TotalIGST = secSumB2CS.ttl_igst,
                                TotalCess = secSumB2CS.ttl_cess,
                                TotalTaxValue = secSumB2CS.ttl_cgst + secSumB2CS.ttl_sgst + secSumB2CS.ttl_igst + secSumB2CS.ttl_cess,
                                TotalValue = secSumB2CS.ttl_tax + secSumB2CS.ttl_cgst + secSumB2CS.ttl_sgst + secSumB2CS.ttl_igst + secSumB2CS.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 12,
                                Particulars = "7 - B2C (Others)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //13.	To show “8. Details of Nill rated, exempted and non GST outward supplies” in the prescribe format :: NIL
                        var secSumNIL = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "NIL").SingleOrDefault();
                        // NIL uses no tax fields here: taxable value and total value are both the
                        // sum of the three supply amounts. Example: nil 500, exempt 200 and
                        // non-GST 300 give 1000 in both columns, with every tax at 0.
                        if (secSumNIL != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 13,
                                Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                TotalRecordCount = secSumNIL.ttl_rec,
                                TotalTaxableValue = secSumNIL.ttl_nilsup_amt + secSumNIL.ttl_expt_amt + secSumNIL.ttl_ngsup_amt,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = secSumNIL.ttl_nilsup_amt + secSumNIL.ttl_expt_amt + secSumNIL.ttl_ngsup_amt
                            });
                        }
                        else
                        {
                            // A missing NIL section gives row 13 with every value at 0, the same
                            // as a NIL section whose three amounts are all zero.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 13,
                                Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //14.	To show “10. Amendment to Details of B2C (Others)” in the prescribe format :: B2CSA
                        var secSumB2CSA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "B2CSA").SingleOrDefault();
                        // B2CSA fills row 14 with the standard taxable-plus-taxes sums.
                        if (secSumB2CSA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 14,
                                Particulars = "10 - Amended B2C(Others)",
                                TotalRecordCount = secSumB2CSA.ttl_rec,
                                TotalTaxableValue = secSumB2CSA.ttl_tax,
                                TotalCGST = secSumB2CSA.ttl_cgst,
                                TotalSGST = secSumB2CSA.ttl_sgst,
                                TotalIGST = secSumB2CSA.ttl_igst,
                                TotalCess = secSumB2CSA.ttl_cess,
                                TotalTaxValue = secSumB2CSA.ttl_cgst + secSumB2CSA.ttl_sgst + secSumB2CSA.ttl_igst + secSumB2CSA.ttl_cess,
                                TotalValue = secSumB2CSA.ttl_tax + secSumB2CSA.ttl_cgst + secSumB2CSA.ttl_sgst + secSumB2CSA.ttl_igst + secSumB2CSA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 14,
                                Particulars = "10 - Amended B2C(Others)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //15.	To show “11A(1), 11A(2) Tax Liability (Advances received)” in the prescribe format :: AT
                        var secSumAT = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "AT").SingleOrDefault();
                        // Advances received use ttl_tax as the taxable figure, with the same tax
                        // sums as the invoice rows.
                        if (secSumAT != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 15,
                                Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                TotalRecordCount = secSumAT.ttl_rec,
                                TotalTaxableValue = secSumAT.ttl_tax,
                                TotalCGST = secSumAT.ttl_cgst,
                                TotalSGST = secSumAT.ttl_sgst,
                                TotalIGST = secSumAT.ttl_igst,
                                TotalCess = secSumAT.ttl_cess,
                                TotalTaxValue = secSumAT.ttl_cgst + secSumAT.ttl_sgst + secSumAT.ttl_igst + secSumAT.ttl_cess,
                                TotalValue = secSumAT.ttl_tax + secSumAT.ttl_cgst + secSumAT.ttl_sgst + secSumAT.ttl_igst + secSumAT.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 15,
                                Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //16.	To show “11A. Amendment to Tax liabltity(Advance received)” in the prescribe format :: ATA
                        var secSumATA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "ATA").SingleOrDefault();
                        // ATA fills row 16, directly after AT in row 15.
                        if (secSumATA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 16,
                                Particulars = "11A - Amended Tax Liability (Advance Received)",
                                TotalRecordCount = secSumATA.ttl_rec,
                                TotalTaxableValue = secSumATA.ttl_tax,
                                TotalCGST = secSumATA.ttl_cgst,
                                TotalSGST = secSumATA.ttl_sgst,
                                TotalIGST = secSumATA.ttl_igst,
                                TotalCess = secSumATA.ttl_cess,
                                TotalTaxValue = secSumATA.ttl_cgst + secSumATA.ttl_sgst + secSumATA.ttl_igst + secSumATA.ttl_cess,
                                TotalValue = secSumATA.ttl_tax + secSumATA.ttl_cgst + secSumATA.ttl_sgst + secSumATA.ttl_igst + secSumATA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 16,
                                Particulars = "11A - Amended Tax Liability (Advance Received)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //17.	To show “11B(1), 11B(2) Adjustment of advances” in the prescribe format :: TXPD
                        var secSumTXPD = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "TXPD").SingleOrDefault();
                        // TXPD fills row 17. Its values go through the same sums as the other tax
                        // rows, with no change of sign.
                        if (secSumTXPD != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 17,
                                Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                TotalRecordCount = secSumTXPD.ttl_rec,
                                TotalTaxableValue = secSumTXPD.ttl_tax,
                                TotalCGST = secSumTXPD.ttl_cgst,
                                TotalSGST = secSumTXPD.ttl_sgst,
                                TotalIGST = secSumTXPD.ttl_igst,
                                TotalCess = secSumTXPD.ttl_cess,
                                TotalTaxValue = secSumTXPD.ttl_cgst + secSumTXPD.ttl_sgst + secSumTXPD.ttl_igst + secSumTXPD.ttl_cess,
                                TotalValue = secSumTXPD.ttl_tax + secSumTXPD.ttl_cgst + secSumTXPD.ttl_sgst + secSumTXPD.ttl_igst + secSumTXPD.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 17,
                                Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //18.	To show “11B. Amendment of Adjustment of advances” in the prescribe format :: TXPDA
                        var secSumTXPDA = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "TXPDA").SingleOrDefault();
                        // TXPDA fills row 18.
                        if (secSumTXPDA != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 18,
                                Particulars = "11B - Amendment of Adjustment of Advances",
                                TotalRecordCount = secSumTXPDA.ttl_rec,
                                TotalTaxableValue = secSumTXPDA.ttl_tax,
                                TotalCGST = secSumTXPDA.ttl_cgst,
                                TotalSGST = secSumTXPDA.ttl_sgst,
                                TotalIGST = secSumTXPDA.ttl_igst,
                                TotalCess = secSumTXPDA.ttl_cess,
                                TotalTaxValue = secSumTXPDA.ttl_cgst + secSumTXPDA.ttl_sgst + secSumTXPDA.ttl_igst + secSumTXPDA.ttl_cess,
                                TotalValue = secSumTXPDA.ttl_tax + secSumTXPDA.ttl_cgst + secSumTXPDA.ttl_sgst + secSumTXPDA.ttl_igst + secSumTXPDA.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 18,
                                Particulars = "11B - Amendment of Adjustment of Advances",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //19.	To show “12. HSN Wise Summary of outward supplies” in the prescribe format :: HSN
                        var secSumHSN = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "HSN").SingleOrDefault();
                        // HSN fills row 19. Its totals are shown like any section total, using
                        // ttl_tax as the taxable value.
                        if (secSumHSN != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 19,
                                Particulars = "12 - HSN-wise summary of outward supplies",
                                TotalRecordCount = secSumHSN.ttl_rec,
                                TotalTaxableValue = secSumHSN.ttl_tax,
                                TotalCGST = secSumHSN.ttl_cgst,
                                TotalSGST = secSumHSN.ttl_sgst,
                                TotalIGST = secSumHSN.ttl_igst,
                                TotalCess = secSumHSN.ttl_cess,
                                TotalTaxValue = secSumHSN.ttl_cgst + secSumHSN.ttl_sgst + secSumHSN.ttl_igst + secSumHSN.ttl_cess,
                                TotalValue = secSumHSN.ttl_tax + secSumHSN.ttl_cgst + secSumHSN.ttl_sgst + secSumHSN.ttl_igst + secSumHSN.ttl_cess
                            });
                        }
                        else
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 19,
                                Particulars = "12 - HSN-wise summary of outward supplies",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        //20.	To show “13. Docs Issued” in the prescribe format :: DOC_ISSUE
                        var secSumDOC_ISSUE = _OutwardSummary.sec_sum.Where(x => x.sec_nm == "DOC_ISSUE").SingleOrDefault();
                        // Only the net count of documents issued is taken. The issued and
                        // cancelled counts are not shown, and all money values stay 0.
                        // BindSummaryData writes only the label and this count for row 20.
                        if (secSumDOC_ISSUE != null)
                        {
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 20,
                                Particulars = "13 - Documents Issued",
                                TotalRecordCount = secSumDOC_ISSUE.net_doc_issued,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }
                        else
                        {
                            // With no DOC_ISSUE section, row 20 still shows, with a count of 0.
                            lstAPISummary.Add(new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 20,
                                Particulars = "13 - Documents Issued",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            });
                        }

                        // Excel export is enabled only when real section data was received.
                        btnExcel.IsEnabled = true;
                    }
                    else
                    {
                        // Without sections, the same 20 labels in the same order are built in one
                        // initializer. They must stay identical to the labels in the branch above,
                        // because BindSummaryData recognises rows 11 and 20 by their text.
                        lstAPISummary = new List<TelsaRix.Schema.Models.GSTR1.APISummary>()
                        {
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 1,
                                Particulars = "4A, 4B, 4C, 6B, 6C - B2B Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 2,
                                Particulars = "5A, 5B - B2C (Large) Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 3,
                                Particulars = "9B - Credit / Debit Notes (Registered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 4,
                                Particulars = "9B - Credit / Debit Notes (Unregistered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 5,
                                Particulars = "6A - Exports Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 6,
                                Particulars = "9A - Amended B2B Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 7,
                                Particulars = "9A - Amended B2C ( Large ) Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 8,
                                Particulars = "9A - Amended Exports Invoices",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 9,
                                Particulars = "9C - Amended Credit/Debit Notes (Registered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 10,
                                Particulars = "9C - Amended Credit/Debit Notes (Unregistered)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 11,
                                Particulars = "GSTR-1 - Other Details",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 12,
                                Particulars = "7 - B2C (Others)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 13,
                                Particulars = "8A, 8B, 8C, 8D - Nil Rated Supplies",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 14,
                                Particulars = "10 - Amended B2C(Others)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 15,
                                Particulars = "11A(1), 11A(2) - Tax Liability (Advances Received)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 16,
                                Particulars = "11A - Amended Tax Liability (Advance Received)",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 17,
                                Particulars = "11B(1), 11B(2) - Adjustment of Advances",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 18,
                                Particulars = "11B - Amendment of Adjustment of Advances",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 19,
                                Particulars = "12 - HSN-wise summary of outward supplies",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            },
                            new TelsaRix.Schema.Models.GSTR1.APISummary()
                            {
                                SlNo = 20,
                                Particulars = "13 - Documents Issued",
                                TotalRecordCount = 0,
                                TotalTaxableValue = 0,
                                TotalCGST = 0,
                                TotalSGST = 0,
                                TotalIGST = 0,
                                TotalCess = 0,
                                TotalTaxValue = 0,
                                TotalValue = 0
                            }
                        };
                        // Set again here even though the constructor already disabled it, so this
                        // branch leaves the button off whatever its state was before.
                        btnExcel.IsEnabled = false;
                    }

                    // The export uses this list as it stands, with signed values. It does not read
                    // the grid, which shows absolute values.
                    _ExcelAPISummary = lstAPISummary;
                    // The bool returned by BindSummaryData is not checked here. Binding errors are
                    // reported inside that method instead.
                    BindSummaryData(lstAPISummary);
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] FillSummaryAPIData : " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the grid columns and writes one row per summary entry. The grid itself is reset
        /// before each fill.
        /// </summary>
        private bool BindSummaryData(List<TelsaRix.Schema.Models.GSTR1.APISummary> lstAPISummary)
        {
            // Errors are shown and logged by the catch below. The method neither rethrows nor
            // stops its caller.
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Recreating the columns also clears any earlier rows. This keeps SetCellText
                    // indexes equal to list positions: row i always shows entry i.
                    CreateSummaryGridColumns();

                    // An empty list leaves the rebuilt grid with columns and no rows.
                    // FillSummaryAPIData never passes one, because both of its branches build 20
                    // entries.
                    if (lstAPISummary.Count > 0)
                    {
                        for (int i = 0; i < lstAPISummary.Count; i++)
                        {
                            // The condition is always true inside the loop, so exactly one grid
                            // row is added for every entry.
                            if (i != lstAPISummary.Count)
                            {
                                // Each entry gets a new grid row before any of its cells are
                                // written.
                                fgSummary.AddRowToGrid();
                            }
                            // The label is written for every row, including the heading row, which
                            // gets nothing else.
                            fgSummary.SetCellText(i, "Particulars", Convert.ToString(lstAPISummary[i].Particulars));
                            // Rows are recognised by their display text. If a Particulars label is
                            // renamed here but not in FillSummaryAPIData, the row falls into the
                            // general branch and shows full numeric columns.
                            if (lstAPISummary[i].Particulars == "GSTR-1 - Other Details")
                            {
                                //Do nothing - only to show the title of "GSTR-1 - Other Details"
                            }
                            else if (lstAPISummary[i].Particulars == "13 - Documents Issued")
                            {
                                // For documents issued only the count is written. No money cells
                                // are set for this row.
                                fgSummary.SetCellText(i, "TotalRecordCount", Convert.ToString(lstAPISummary[i].TotalRecordCount));
                            }
                            else
                            {
                                // The other 18 rows each get the count plus seven formatted money
                                // cells, including the hidden TotalTaxValue.
                                fgSummary.SetCellText(i, "TotalRecordCount", Convert.ToString(lstAPISummary[i].TotalRecordCount));
                                // The grid shows absolute values, so negative totals, such as
                                // credit-note totals, appear without a sign. A total of -1234.5 is
                                // shown as 1234.50. The Excel export writes the signed values.
                                fgSummary.SetCellText(i, "TotalTaxableValue", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalTaxableValue)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                // Convert.ToDecimal accepts whatever numeric type the model uses.
                                // F02 with the invariant culture always gives a dot and two
                                // decimals with no thousands separator, so 1180 becomes 1180.00
                                // and 1234567.891 becomes 1234567.89.
                                fgSummary.SetCellText(i, "TotalCGST", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalCGST)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                fgSummary.SetCellText(i, "TotalSGST", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalSGST)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                fgSummary.SetCellText(i, "TotalIGST", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalIGST)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                fgSummary.SetCellText(i, "TotalCess", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalCess)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                // The hidden tax total is formatted the same way as the visible
                                // columns, so a value read back from the grid has the same text
                                // form.
                                fgSummary.SetCellText(i, "TotalTaxValue", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalTaxValue)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                                fgSummary.SetCellText(i, "TotalValue", Math.Abs(Convert.ToDecimal(lstAPISummary[i].TotalValue)).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] BindSummaryData : " + ex.Message);
            }
            // This always returns true, even after an error has been reported. Callers cannot use
            // the result to detect a failed bind.
            return true;
        }

        /// <summary>
        /// Exports only after the user confirms, and only when the grid has rows. The export uses
        /// the stored list, not the grid cells.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FControls.FGrid sourceGrid = new FControls.FGrid();
                sourceGrid = this.fgSummary;
                // GridRows is read from fgSummary, so a grid left without rows by a failed bind
                // blocks the export even though the list holds data. The button itself is enabled
                // only when sections were received.
                if (sourceGrid.GridRows > 0)
                {
                    String Filename = String.Empty;
                    // The user is asked first, and any answer other than Yes does nothing.
                    MessageBoxResult mbRes = FControls.FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (mbRes == MessageBoxResult.Yes)
                    {
                        // Both the list and the period come from fields set by FillSummaryAPIData,
                        // so the export always reflects the summary passed to the constructor.
                        ExportToExcel(_ExcelAPISummary, sReturnPeriod);
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] btnExcel_Click : " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the summary to a new visible Excel workbook. Rows 1 and 2 hold the title and
        /// period, row 5 holds the headers, and data starts at row 6.
        /// </summary>
        private void ExportToExcel(List<TelsaRix.Schema.Models.GSTR1.APISummary> _APISummary, string sReturnPeriod)
        {
            try
            {
                // Here sReturnPeriod is the parameter, which hides the field of the same name.
                // Every change below alters only this local copy, and the field keeps its value
                // for a later export.
                BL_General objBL = new BL_General();
                // The sReturnPeriod field already holds the formatted month and year when valid,
                // so it is no longer six characters long. The month lookup then gets an empty
                // month, and the text is kept only if that lookup returns blank.
                if (!string.IsNullOrWhiteSpace(sReturnPeriod))
                {
                    string sYear = string.Empty;
                    string sMonth = string.Empty;
                    // Example: a raw 042024 would be split into 04 and 2024 here. Formatted text
                    // coming from the field is longer than six characters and skips the split.
                    if (sReturnPeriod.Length == 6)
                    {
                        sMonth = sReturnPeriod.Substring(0, 2);
                        sYear = sReturnPeriod.Substring(2);
                    }
                    sMonth = objBL.GetFullMonthName(sMonth);
                    if (!string.IsNullOrWhiteSpace(sMonth))
                    {
                        sReturnPeriod = sMonth + " " + sYear;
                    }
                }

                // Columns are added by name only, so each DataColumn has type string and every
                // number assigned below is stored in the table as text.
                DataTable dt = new DataTable();
                // The order in which columns are added fixes their order on the sheet, SlNo in
                // column 1 through TotalValue in column 9. These names also become the header
                // texts in row 5.
                dt.Columns.Add("SlNo");
                dt.Columns.Add("Particulars");
                dt.Columns.Add("TotalRecordCount");
                dt.Columns.Add("TotalTaxableValue");
                dt.Columns.Add("TotalCGST");
                dt.Columns.Add("TotalSGST");
                dt.Columns.Add("TotalIGST");
                dt.Columns.Add("TotalCess");
                // TotalTaxValue is not exported. Only these nine columns reach the sheet.
                dt.Columns.Add("TotalValue");

                // One table row is made for each list entry, in list order, so the 20 summary rows
                // land on sheet rows 6 to 25 with SlNo 1 to 20.
                foreach (var record in _APISummary)
                {
                    DataRow dr = dt.NewRow();
                    // Values keep the sign they have in the list. For example, a credit-note
                    // taxable total of -1234.5 reaches the sheet as -1234.5, not as the 1234.50
                    // the grid shows.
                    dr["SlNo"] = record.SlNo;
                    dr["Particulars"] = record.Particulars;
                    dr["TotalRecordCount"] = record.TotalRecordCount;
                    dr["TotalTaxableValue"] = record.TotalTaxableValue;
                    dr["TotalCGST"] = record.TotalCGST;
                    dr["TotalSGST"] = record.TotalSGST;
                    dr["TotalIGST"] = record.TotalIGST;
                    dr["TotalCess"] = record.TotalCess;
                    dr["TotalValue"] = record.TotalValue;
                    dt.Rows.Add(dr);
                }
                // This count sets the width of the merged title rows and the header row, so it
                // must match the columns added above.
                int icolcount = dt.Columns.Count;
                // Creating Excel.Application starts an Excel instance through COM interop. If
                // Excel cannot start, the exception goes to the catch below and is shown.
                Excel.Application XcelApp = new Excel.Application();
                object oMissing = System.Reflection.Missing.Value;
                // Passing Missing to Workbooks.Add creates a new workbook from the default
                // template.
                Excel.Workbook ExcelWorkBook = XcelApp.Workbooks.Add(System.Reflection.Missing.Value);
                // Excel is made visible and the workbook is left open for the user. Releasing the
                // COM references below does not close it.
                XcelApp.Visible = true;

                // The sheet found by name is replaced on the next line by the active sheet, so the
                // rest of the method writes to whichever sheet is active in the new workbook.
                Excel.Worksheet ExcelWorkSheet = (Excel.Worksheet)ExcelWorkBook.Sheets["Sheet1"];
                ExcelWorkSheet = (Excel.Worksheet)ExcelWorkBook.ActiveSheet;

                // Row 1 is merged from column 1 to column icolcount, which is 9 with the current
                // columns, so the title spans exactly the width of the table.
                ExcelWorkSheet.Range[ExcelWorkSheet.Cells[1, 1], ExcelWorkSheet.Cells[1, icolcount]].Merge();

                // Value 3 centres the merged title horizontally. Value 1 is passed for vertical
                // alignment as it stands.
                Microsoft.Office.Interop.Excel.Range range = ExcelWorkSheet.Range[ExcelWorkSheet.Cells[1, 1], ExcelWorkSheet.Cells[1, icolcount]];
                // FormulaR1C1 receives plain text, and Excel stores it as the cell's value because
                // it does not start with an equals sign.
                range.FormulaR1C1 = "GSTR1 Upload API Summary";
                range.HorizontalAlignment = 3;
                range.VerticalAlignment = 1;
                // ToOle converts the .NET colour into the OLE colour integer that Excel's Color
                // property expects.
                range.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                range.Font.Size = 12;
                range.Font.Underline = false;

                //Inner Merging
                ExcelWorkSheet.Range[ExcelWorkSheet.Cells[2, 1], ExcelWorkSheet.Cells[2, icolcount]].Merge();
                Microsoft.Office.Interop.Excel.Range range1 = ExcelWorkSheet.Range[ExcelWorkSheet.Cells[2, 1], ExcelWorkSheet.Cells[2, icolcount]];
                // The period text goes into row 2. When it is empty, the merged row stays blank
                // but keeps its fill and font.
                range1.FormulaR1C1 = sReturnPeriod;
                range1.HorizontalAlignment = 3;
                range1.VerticalAlignment = 1;
                range1.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                range1.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                range1.Font.Size = 12;
                range1.Font.Underline = false;


                //Create Column Header
                Microsoft.Office.Interop.Excel.Range crg;

                // Headers are written cell by cell in row 5, which leaves rows 3 and 4 empty
                // between the titles and the table. The index i runs from 1 to icolcount, while
                // the DataTable index is i - 1.
                for (int i = 1; i <= icolcount; i++)
                {
                    string ColumnName = dt.Columns[i - 1].ColumnName;
                    crg = ExcelWorkSheet.Cells[5, i];
                    // Each header cell gets a fill from an HTML colour converted for OLE, 12-point
                    // text and a thin border in automatic colour drawn around it.
                    crg.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                    crg.Font.Size = 12;
                    crg.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, Excel.XlColorIndex.xlColorIndexAutomatic);
                    // The header text is the DataTable column name, such as TotalRecordCount, not
                    // the spaced grid header such as Total Record Count.
                    crg.Value2 = ColumnName;
                }

                //Adding data
                if (dt.Rows.Count > 0)
                {
                    // Data is written as a single 2D array in one Value2 assignment, which avoids
                    // one COM call per cell. The array covers rows 6 to row count + 5. For 20
                    // entries that is rows 6 to 25.
                    object[,] arr = new object[dt.Rows.Count, dt.Columns.Count];
                    // Indexes into arr start at 0, matching dt, while the target range starts at
                    // sheet row 6, column 1.
                    for (int r = 0; r < dt.Rows.Count; r++)
                    {
                        for (int c = 0; c < dt.Columns.Count; c++)
                        {
                            // No exported column name contains "date", so this branch is not taken
                            // with the current columns.
                            if (dt.Columns[c].ColumnName.ToLower().Contains("date"))
                            {
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(dt.Rows[r][c])))
                                {
                                    DateTime dDateValue = Convert.ToDateTime(dt.Rows[r][c], System.Globalization.CultureInfo.GetCultureInfo("ur-GB").DateTimeFormat);
                                    arr[r, c] = BL_General.FromExcelSerialDate(dDateValue.ToOADate());
                                }
                                else
                                {
                                    arr[r, c] = dt.Rows[r][c];
                                }
                            }
                            else
                            {
                                arr[r, c] = dt.Rows[r][c];
                            }
                        }
                    }
                    // Example: 20 rows and 9 columns give a range from cell (6,1) to (25,9), the
                    // same size as arr, so every array element has exactly one cell.
                    object startAddress = ExcelWorkSheet.Cells[6, 1];
                    object endAddress = ExcelWorkSheet.Cells[dt.Rows.Count + 5, dt.Columns.Count];
                    Excel.Range obj = ExcelWorkSheet.Range[startAddress, endAddress];
                    obj.Value2 = arr;
                }

                // These names are matched exactly against DataTable column names. None of the
                // names used here, such as TotalCGST, match, so no column receives the numeric
                // format.
                List<string> lstNumericCol = new List<string>()
                {
                     "Invoice Value",
                     "Taxable Value",
                     "CGST",
                     "SGST",
                     "IGST",
                     "Cess"
                };
                //cell Formating
                for (int c = 1; c < dt.Columns.Count; c++)
                {
                    if (dt.Columns[c - 1].ColumnName.ToLower().Contains("date"))
                    {
                        ExcelWorkSheet.Columns[c].NumberFormat = "dd-MM-yyyy";
                        ExcelWorkSheet.Columns[c].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        ExcelWorkSheet.Columns[c].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    }
                    else if (lstNumericCol.Where(x => x == dt.Columns[c - 1].ColumnName).Count() > 0)
                    {
                        ExcelWorkSheet.Columns[c].NumberFormat = "#,##0.00";
                        ExcelWorkSheet.Columns[c].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                        ExcelWorkSheet.Columns[c].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    }
                    else
                    {
                        // Columns that are neither date columns nor listed as numeric are
                        // left-aligned and centred vertically. With the current column names this
                        // branch runs for every column the loop visits.
                        ExcelWorkSheet.Columns[c].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        ExcelWorkSheet.Columns[c].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    }
                }

                // AutoFit runs last, after the values and header texts are in place, so the widths
                // fit the longest content, including the row 5 headers.
                Excel.Range usedRange = ExcelWorkSheet.UsedRange;
                usedRange.Columns.AutoFit();

                // The sheet, workbook and application references are released in that order, from
                // inner objects to the application. Excel stays open for the user.
                releaseobject(ExcelWorkSheet);
                releaseobject(ExcelWorkBook);
                releaseobject(XcelApp);
            }
            catch (Exception ex)
            {
                // Errors at any point are shown and logged, including a failure to start Excel.
                // When this runs, the workbook may already be open and partly filled.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] ExportToExcel : " + ex.Message);
            }
        }
        /// <summary>
        /// Releases one COM reference and then forces a collection. Setting obj to null affects
        /// only the local copy.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                // ReleaseComObject lowers the reference count of the runtime callable wrapper, and
                // the wrapper lets go of the COM object when the count reaches zero.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                // The failure message uses ToString rather than Message, so the user sees the full
                // exception text, including the stack trace.
                FControls.FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // GC.Collect runs in finally, so it happens after every release attempt,
                // successful or not. With three releases per export it runs three times.
                GC.Collect();
            }
        }
        /// <summary>
        /// Builds the filing-summary document from the summary passed to the constructor and hands
        /// it back through finaljson and bSubmit, then closes the window. Nothing happens when that
        /// summary has no sections, so bSubmit stays false and finaljson stays empty. The caller
        /// should read both only after the window has closed.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // _GSTSummary is assigned only when the constructor's summary had sections.
                // Otherwise it is still the empty instance created with the field, so this check
                // leaves submit doing nothing.
                if (_GSTSummary.sec_sum != null)
                {
                    // _FSummary is the outgoing document. lstSecSummay collects one
                    // Section_Summary for each matched input section and later becomes its
                    // sec_sum.
                    TelsaRix.Schema.Models.GSTR1.File_Summary _FSummary = new TelsaRix.Schema.Models.GSTR1.File_Summary();
                    List<TelsaRix.Schema.Models.GSTR1.Section_Summary> lstSecSummay = new List<TelsaRix.Schema.Models.GSTR1.Section_Summary>();

                    // gstin and ret_period are copied unchanged. ret_period here is the raw value,
                    // not the formatted text used in the export.
                    _FSummary.gstin = _GSTSummary.gstin;
                    _FSummary.ret_period = _GSTSummary.ret_period;
                    // The header fields, including the checksums, are copied unchanged from the
                    // received summary. They are never recomputed here, so the document describes
                    // exactly what was received.
                    _FSummary.chksum = _GSTSummary.chksum;

                    //Step 1
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstB2B = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2B" || x.sec_nm == "B2BA" || x.sec_nm == "CDNR" || x.sec_nm == "CDNRA").ToList();
                    // Where keeps the received order, and unlike the display fill it does not
                    // reject duplicates: every section whose name matches is copied. The output
                    // order is still fixed by the steps, so these sections always come before the
                    // large B2C group, whatever order they arrived in.
                    if (lstB2B != null && lstB2B.Count > 0)
                    {
                        foreach (var ad in lstB2B)
                        {
                            var secsum = ad;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                // Convert.ToInt32 and Convert.ToDecimal turn a null source total
                                // into 0, so such a field is sent as zero instead of being left
                                // out of the JSON.
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                // ttl_val is copied into the document even though the grid never
                                // shows it. The grid's TotalValue is computed, not read from this
                                // field.
                                _ss.ttl_val = Convert.ToDecimal(secsum.ttl_val);
                                _ss.ttl_igst = Convert.ToDecimal(secsum.ttl_igst);
                                _ss.ttl_cgst = Convert.ToDecimal(secsum.ttl_cgst);
                                _ss.ttl_sgst = Convert.ToDecimal(secsum.ttl_sgst);
                                _ss.ttl_cess = Convert.ToDecimal(secsum.ttl_cess);
                                _ss.ttl_tax = Convert.ToDecimal(secsum.ttl_tax);

                                // Counter-party rows are copied only when the section has them.
                                // When it has none, cpty_sum stays null and is left out of the
                                // JSON, because null values are ignored when serializing.
                                if (secsum.cpty_sum != null)
                                {
                                    List<TelsaRix.Schema.Models.GSTR1.CounterParty_Summary> cpty_sum = new List<TelsaRix.Schema.Models.GSTR1.CounterParty_Summary>();
                                    // In this step each counterparty entry is keyed by ctin. Only
                                    // CGST and SGST go through Convert.ToDecimal, so only those
                                    // two turn a null into 0; the other totals are assigned as
                                    // they are.
                                    foreach (var sec in secsum.cpty_sum)
                                    {
                                        cpty_sum.Add(new TelsaRix.Schema.Models.GSTR1.CounterParty_Summary()
                                        {
                                            ctin = sec.ctin,
                                            chksum = sec.chksum,
                                            ttl_rec = sec.ttl_rec,
                                            ttl_tax = sec.ttl_tax,
                                            ttl_igst = sec.ttl_igst,
                                            ttl_cgst = Convert.ToDecimal(sec.ttl_cgst),
                                            ttl_sgst = Convert.ToDecimal(sec.ttl_sgst),
                                            ttl_val = sec.ttl_val,
                                            ttl_cess = sec.ttl_cess
                                        });
                                    }
                                    _ss.cpty_sum = cpty_sum;
                                }

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step2
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstB2CL = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2CL" || x.sec_nm == "B2CLA" || x.sec_nm == "CDNUR" || x.sec_nm == "CDNURA").ToList();
                    // The second group holds large B2C invoices and unregistered credit and debit
                    // notes, together with their amendments.
                    if (lstB2CL != null && lstB2CL.Count > 0)
                    {
                        foreach (var list in lstB2CL)
                        {
                            var secsum = list;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_val = Convert.ToDecimal(secsum.ttl_val);
                                // Copying CGST and SGST for any other section in this group would
                                // add fields that the received section totals do not carry in the
                                // same shape.
                                if (secsum.sec_nm == "CDNURA")
                                {
                                    _ss.ttl_cgst = Convert.ToDecimal(secsum.ttl_cgst);
                                    _ss.ttl_sgst = Convert.ToDecimal(secsum.ttl_sgst);
                                }
                                _ss.ttl_igst = Convert.ToDecimal(secsum.ttl_igst);
                                _ss.ttl_cess = Convert.ToDecimal(secsum.ttl_cess);
                                _ss.ttl_tax = Convert.ToDecimal(secsum.ttl_tax);

                                if (secsum.cpty_sum != null)
                                {
                                    List<TelsaRix.Schema.Models.GSTR1.CounterParty_Summary> cpty_sum = new List<TelsaRix.Schema.Models.GSTR1.CounterParty_Summary>();
                                    foreach (var sec in secsum.cpty_sum)
                                    {
                                        // Counterparty entries in this group are keyed by state_cd
                                        // instead of ctin. The totals copied match those in step
                                        // 1.
                                        cpty_sum.Add(new TelsaRix.Schema.Models.GSTR1.CounterParty_Summary()
                                        {
                                            state_cd = sec.state_cd,
                                            chksum = sec.chksum,
                                            ttl_rec = sec.ttl_rec,
                                            ttl_val = sec.ttl_val,
                                            ttl_igst = sec.ttl_igst,
                                            ttl_cgst = Convert.ToDecimal(sec.ttl_cgst),
                                            ttl_sgst = Convert.ToDecimal(sec.ttl_sgst),
                                            ttl_cess = sec.ttl_cess,
                                            ttl_tax = sec.ttl_tax
                                        });
                                    }

                                    _ss.cpty_sum = cpty_sum;
                                }

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step 3
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstATTXPD = _GSTSummary.sec_sum.Where(x => x.sec_nm == "TXPD" || x.sec_nm == "TXPDA" || x.sec_nm == "AT" || x.sec_nm == "ATA" || x.sec_nm == "HSN").ToList();
                    // The third group covers advances, advance adjustments, their amendments and
                    // HSN. They are copied with all eight totals and no counterparty detail, even
                    // when the source section has some.
                    if (lstATTXPD != null && lstATTXPD.Count > 0)
                    {
                        foreach (var li in lstATTXPD)
                        {
                            var secsum = li;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_val = Convert.ToDecimal(secsum.ttl_val);
                                _ss.ttl_igst = Convert.ToDecimal(secsum.ttl_igst);
                                _ss.ttl_cgst = Convert.ToDecimal(secsum.ttl_cgst);
                                _ss.ttl_sgst = Convert.ToDecimal(secsum.ttl_sgst);
                                _ss.ttl_cess = Convert.ToDecimal(secsum.ttl_cess);
                                _ss.ttl_tax = Convert.ToDecimal(secsum.ttl_tax);

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step 4
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstB2CS = _GSTSummary.sec_sum.Where(x => x.sec_nm == "B2CS" || x.sec_nm == "B2CSA").ToList();
                    // The fourth group, B2CS and B2CSA, is copied like step 3, with every tax
                    // total and no counterparty detail.
                    if (lstB2CS != null && lstB2CS.Count > 0)
                    {
                        foreach (var le in lstB2CS)
                        {
                            var secsum = le;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_val = Convert.ToDecimal(secsum.ttl_val);
                                _ss.ttl_igst = Convert.ToDecimal(secsum.ttl_igst);
                                _ss.ttl_cgst = Convert.ToDecimal(secsum.ttl_cgst);
                                _ss.ttl_sgst = Convert.ToDecimal(secsum.ttl_sgst);
                                _ss.ttl_cess = Convert.ToDecimal(secsum.ttl_cess);
                                _ss.ttl_tax = Convert.ToDecimal(secsum.ttl_tax);

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step 5
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstEXP = _GSTSummary.sec_sum.Where(x => x.sec_nm == "EXP" || x.sec_nm == "EXPA").ToList();
                    // The fifth group holds export invoices and their amendments, without
                    // counterparty detail.
                    if (lstEXP != null && lstEXP.Count > 0)
                    {
                        foreach (var lf in lstEXP)
                        {
                            var secsum = lf;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_val = Convert.ToDecimal(secsum.ttl_val);
                                _ss.ttl_igst = Convert.ToDecimal(secsum.ttl_igst);
                                // CGST and SGST are copied for EXPA only. EXP keeps them unset, so
                                // only IGST and cess are sent for original export invoices.
                                if (secsum.sec_nm == "EXPA")
                                {
                                    _ss.ttl_cgst = Convert.ToDecimal(secsum.ttl_cgst);
                                    _ss.ttl_sgst = Convert.ToDecimal(secsum.ttl_sgst);
                                }
                                _ss.ttl_cess = Convert.ToDecimal(secsum.ttl_cess);
                                _ss.ttl_tax = Convert.ToDecimal(secsum.ttl_tax);

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step 6
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstNIL = _GSTSummary.sec_sum.Where(x => x.sec_nm == "NIL").ToList();
                    // NIL carries only the record count and the three supply amounts. ttl_val and
                    // the tax totals are not assigned for it.
                    if (lstNIL != null && lstNIL.Count > 0)
                    {
                        foreach (var lg in lstNIL)
                        {
                            var secsum = lg;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_nilsup_amt = Convert.ToDecimal(secsum.ttl_nilsup_amt);
                                _ss.ttl_expt_amt = Convert.ToDecimal(secsum.ttl_expt_amt);
                                _ss.ttl_ngsup_amt = Convert.ToDecimal(secsum.ttl_ngsup_amt);

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    //Step 7
                    List<TelsaRix.Schema.Models.GSTR1.SecSum> lstDOCISSUE = _GSTSummary.sec_sum.Where(x => x.sec_nm == "DOC_ISSUE").ToList();
                    // DOC_ISSUE carries document counts only, issued, cancelled and net, each
                    // converted to int. No money totals are set.
                    if (lstDOCISSUE != null && lstDOCISSUE.Count > 0)
                    {
                        foreach (var lh in lstDOCISSUE)
                        {
                            var secsum = lh;
                            if (secsum != null)
                            {
                                TelsaRix.Schema.Models.GSTR1.Section_Summary _ss = new TelsaRix.Schema.Models.GSTR1.Section_Summary();
                                _ss.sec_nm = secsum.sec_nm;
                                _ss.chksum = secsum.chksum;
                                _ss.ttl_rec = Convert.ToInt32(secsum.ttl_rec);
                                _ss.ttl_doc_issued = Convert.ToInt32(secsum.ttl_doc_issued);
                                _ss.ttl_doc_cancelled = Convert.ToInt32(secsum.ttl_doc_cancelled);
                                _ss.net_doc_issued = Convert.ToInt32(secsum.net_doc_issued);

                                lstSecSummay.Add(_ss);
                            }
                        }
                    }

                    // A section whose name is in none of the seven steps is dropped from the
                    // document. When nothing matches, sec_sum is an empty list, which is still
                    // serialized as [].
                    _FSummary.sec_sum = lstSecSummay;
                    // Formatting.None together with ignoring nulls keeps the document compact and
                    // leaves out every field that was never set. That includes CGST and SGST for
                    // the sections that skip them, provided those properties are nullable.
                    finaljson = JsonConvert.SerializeObject(_FSummary, Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    // bSubmit is set only after serialization has succeeded. If anything throws
                    // earlier, the caller sees bSubmit as false.
                    bSubmit = true;
                    // Close runs only on success. After a caught exception the window stays open,
                    // so the user can try again or close it.
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // The error is shown before it is logged. bSubmit is still false at this point.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndGSTR1APISummary] btnSubmit_Click : " + ex.Message);
            }
        }
        /// <summary>
        /// Escape closes the window without submitting, so bSubmit stays false.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown travels from the window down to the focused element, so Escape
            // reaches this handler before the focused grid sees it. The event is not marked as
            // handled.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        /// <summary>
        /// The close button closes without touching bSubmit or finaljson, with the same outcome as
        /// pressing Escape.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
