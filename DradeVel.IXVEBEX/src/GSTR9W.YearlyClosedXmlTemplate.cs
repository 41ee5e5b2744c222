/*
 * Builds a one-sheet workbook for an annual tax return with ClosedXML and saves it to the given
 * path. The sheet has a title, a block of basic details, and then one table per section of the
 * return, each filled from one list inside LstGSTR9. A row counter walks the sheet from top to
 * bottom: tables 4, 5, 6 and 7 start at fixed rows, and from table 8 on each section starts right
 * under the last row written. Grey and light blue fills are picked per row, mostly by list
 * position and in a few tables by the SNO text. Headings are only tagged into two named ranges
 * while the sheet is laid out, and those names get their shared styles once at the end, just
 * before the single save.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using System;

namespace DradeVel.IXVEBEX
{
public partial class GSTR9W
    {
        /// <summary>
        /// Writes the annual return to sFileName as a single-sheet workbook. It returns true when
        /// the file is saved and false when any step throws; the failure is logged, not rethrown.
        /// An empty or null sFileName writes nothing and still returns true. Every list in lstGSTR9
        /// except gvPTVI17 and gvPTVI18 must be non-null. A null one throws inside the try and ends
        /// in the false return.
        /// </summary>
        public bool UploadDataToExcelTemplateYearlyClosedXml(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, string sFileName, LstGSTR9 lstGSTR9)
        {
            // Starts true so that only a caught exception turns the result false. Skipping the
            // work for an empty file name leaves it true.
            bool bRes = true;
            // A name made only of spaces is neither null nor empty, so it passes this check and
            // reaches SaveAs inside the try. Whatever that call does with it, any exception ends
            // in the false result, not in an escape to the caller.
            if (!string.IsNullOrEmpty(sFileName))
            {
                // The workbook is created before the try, so an exception thrown by the
                // constructor itself is not caught here and goes to the caller instead of
                // producing false.
                XLWorkbook wb = new XLWorkbook();
                try
                {
                    // Everything is written to this one sheet. Columns A and B stay empty because
                    // every block starts at column C (index 3 in the Cell calls), and the title
                    // and section headings span out to column M.
                    var ws = wb.Worksheets.Add("Sheet1");
                    // Page title
                    ws.Range("C4:M4").Merge();
                    ws.Range("C5:M5").Merge();
                    // The range C4:M4 was merged just above, so this value and the styles that
                    // follow apply to one title cell that is centred across columns C to M at size
                    // 22.
                    ws.Range("C4:M4").Value = "GSTR 9";
                    ws.Range("C4:M4").Style.Font.FontSize = 22;
                    ws.Range("C4:M4").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("C4:M4").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // The title range gets thin borders inside and out, the same pair of calls
                    // used on almost every cell below to draw the grid.
                    ws.Range("C4:M4").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C4:M4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // i holds the row of the Basic Details banner here, 7, and the address strings
                    // below are built from it. It is set again to 16, 32, 49 and 72 for the
                    // fixed-row tables before it starts tracking the last row written.
                    int i = 7;
                    ws.Range("C7").Value = "Pt. I";
                    ws.Range("C7").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C7").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Column D gets Calibri 11 as its column style. The Basic Details banner on
                    // D7:H7 sets Cambria 16 on its own range after this, so the banner keeps its
                    // larger font.
                    ws.Column("D").Style.Font.FontName = "Calibri";
                    ws.Column("D").Style.Font.FontSize = 11;
                    // D is the widest column because it holds the wrapped descriptions of every
                    // numbered table. The widths hold for the whole sheet, so they also suit the
                    // HSN tables, where D holds UQC and E to K hold quantities, rates and amounts.
                    // J, L and M keep the default width.
                    ws.Columns("D").Width = 50;
                    ws.Columns("E").Width = 14;
                    ws.Columns("F").Width = 11;
                    ws.Columns("G").Width = 16;
                    ws.Columns("H").Width = 13;
                    ws.Columns("I").Width = 12;
                    ws.Columns("K").Width = 14;
                    // With i at 7 this builds D7:H7. The banner text is centred on the dark blue
                    // band with white text.
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Value = "Basic Details";
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Font.FontName = "Cambria";
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Font.FontSize = 16;
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    ws.Range("D" + i.ToString() + ":H" + i.ToString()).Style.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                    // I7:M7 is merged and filled with the same blue but gets no text, so together
                    // with D7:H7 the band reaches from D to M. Column C of row 7 holds the "Pt. I"
                    // label instead.
                    ws.Range("I" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("I" + i.ToString() + ":M" + i.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    // Rows 8 to 11 share one pattern: a serial in C, a label in D and the value in
                    // a merged E:M cell, each with thin borders. The serial values "1", "2", "3A"
                    // and "3B" are written as strings.
                    ws.Range("C8").Value = "1";
                    ws.Range("C8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D8").Value = "Financial Year";
                    ws.Range("D8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E8:M8").Merge();
                    // The year is put into the merged cell exactly as passed in, with no check or
                    // reformatting. The GSTIN and legal name on the next two rows are handled the
                    // same way.
                    ws.Range("E8:M8").Value = sYear;
                    ws.Range("E8:M8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E8:M8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C9").Value = "2";
                    ws.Range("C9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D9").Value = "GSTIN";
                    ws.Range("D9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E9:M9").Merge();
                    ws.Range("E9:M9").Value = sPrefGSTIN;
                    ws.Range("E9:M9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E9:M9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C10").Value = "3A";
                    ws.Range("C10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D10").Value = "Legal Name";
                    ws.Range("D10").AddToNamed("BorderStyle");
                    ws.Range("E10:M10").Merge();
                    ws.Range("E10:M10").Value = sLegalNameCompanyName;
                    ws.Range("E10:M10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E10:M10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Row 11 repeats the label-and-merged-value layout of the rows above and has
                    // its own thin borders on C, D and E:M.
                    ws.Range("C11").Value = "3B";
                    ws.Range("C11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D11").Value = "Trade Name (if any)";
                    ws.Range("D11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E11:M11").Merge();
                    ws.Range("E11:M11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("E11:M11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Column C carries every serial number and part label, so its whole column is
                    // centred both ways. The per-cell border settings made before and after this
                    // do not touch alignment.
                    ws.Column("C").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Column("C").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // Part headings such as this one get bold, wrapped, centred text on a green
                    // fill through direct style calls. The numbered table subheadings are styled
                    // only later, through the "TBlSubHeading" name.
                    ws.Range("C14").Value = "Pt. II";
                    ws.Range("C14").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C14").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // The part heading is merged across D to M, wider than any table on the sheet,
                    // so it sits over the whole block whatever width the table below has.
                    ws.Range("D14:M14").Merge();
                    ws.Range("D14:M14").Value = "Details of Outward and inward supplies declared during the financial year";
                    ws.Range("D14:M14").Style.Font.Bold = true;
                    ws.Range("D14:M14").Style.Alignment.WrapText = true;
                    ws.Range("D14:M14").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    ws.Range("D14:M14").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D14:M14").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    ws.Range("C15").Value = "4";
                    ws.Range("C15").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C15").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // The table 4 subheading joins "TBlSubHeading" and gets no style here. Its
                    // fill, font and alignment arrive only when the named-range styles are applied
                    // near the end.
                    ws.Range("D15:M15").Merge();
                    ws.Range("D15:M15").Value = "Details of advances, inward and outward supplies made during the financial year on which tax is payable";
                    ws.Range("D15:M15").AddToNamed("TBlSubHeading");
                    // Row 16 is the column-heading row of table 4. Its seven cells, C to I, join
                    // "TableHeadings", which gives them bold text and borders at the end.
                    i = 16;
                    // Cell C16 gets no text but still joins "TableHeadings", so the boxed heading
                    // row starts at column C, in line with the SNO column below.
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Taxable Value";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Central Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "StateTax /UT Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Integrated Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Cess";

                    // Rows for table 4 start right under its heading row 16. Table 5 is laid out
                    // at fixed row 31, so this list fits 14 rows, rows 17 to 30. A longer list
                    // would write into the table 5 heading rows.
                    int j = i + 1;
                    // The row for entry p is j + p, that is 17 + p, so position 0 lands on row 17
                    // and position 13 on row 30. An empty list writes no rows and leaves 17 to 30
                    // blank, and table 5 still starts at 31. A null list throws on Count and the
                    // method returns false.
                    for (int p = 0; p < lstGSTR9.gvPTII4.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTII4[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTII4[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = lstGSTR9.gvPTII4[p].TaxableValue;
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        // "#,##0.00" shows thousands separators and two decimals. For example, a
                        // value of 1234567.5 is displayed as 1,234,567.50, and 0 as 0.00.
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = lstGSTR9.gvPTII4[p].CGST;
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        // Shading goes by list position, not by SNO. The list must arrive in the
                        // return's fixed order, or the grey cells land on the wrong rows. Here
                        // rows 2 and 3 get grey Central and State columns, the fields that do not
                        // apply.
                        if (p == 2 || p == 3)
                        {
                            // With j at 17, positions 2 and 3 are rows 19 and 20, so F19:G20 end
                            // up grey. Setting the fill before the SGST value is written has no
                            // effect on the value.
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        ws.Cell(j + p, 7).Value = lstGSTR9.gvPTII4[p].SGST;
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = lstGSTR9.gvPTII4[p].IGST;
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = lstGSTR9.gvPTII4[p].Cess;
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        // Positions 7, 12 and 13 are highlighted light blue across the description
                        // and all amount columns.
                        if (p == 7 || p == 12 || p == 13)
                        {
                            ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                        }
                    }
                    // Fixed row. It assumes table 4 ended by row 30, as noted above.
                    ws.Range("C31").Value = "5";
                    ws.Range("C31").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C31").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Table 5 mirrors table 4: a "5" label in C31, a merged D31:M31 subheading
                    // tagged for the later style, and headings on row 32 with the same five amount
                    // columns.
                    ws.Range("D31:M31").Merge();
                    ws.Range("D31:M31").Value = "Details of Outward supplies made during the financial year on which tax is not payable";
                    ws.Range("D31:M31").AddToNamed("TBlSubHeading");
                    // i is set directly to 32, not derived from table 4, which is why table 4 must
                    // stay within rows 17 to 30.
                    i = 32;
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Taxable Value";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Central Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "StateTax /UT Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Integrated Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Cess";
                    // Rows start at 33, and Part III is laid out at fixed row 47, so this list
                    // fits 14 rows, rows 33 to 46.
                    j = i + 1;
                    // Data rows are 33 + p. For example, a list of 14 entries fills rows 33 to 46,
                    // and a 15th entry would land on row 47, where the Part III heading is written
                    // after this loop.
                    for (int p = 0; p < lstGSTR9.gvPTII5.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTII5[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTII5[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = lstGSTR9.gvPTII5[p].TaxableValue;
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = lstGSTR9.gvPTII5[p].CGST;
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        // By position again. At rows 0, 1, 3, 4 and 5 all four tax columns are
                        // grey, so only the taxable value applies there.
                        if (p == 0 || p == 1 || p == 3 || p == 4 || p == 5)
                        {
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        ws.Cell(j + p, 7).Value = lstGSTR9.gvPTII5[p].SGST;
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = lstGSTR9.gvPTII5[p].IGST;
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = lstGSTR9.gvPTII5[p].Cess;
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        // Positions 6, 11, 12 and 13 are highlighted light blue.
                        if (p == 6 || p == 11 || p == 12 || p == 13)
                        {
                            // Position 6 is row 39 and positions 11 to 13 are rows 44 to 46, so
                            // the blue bands fall on the seventh row and on the last three rows of
                            // the table.
                            ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                        }
                    }
                    // The Part III label and its green heading on D47:M47 are styled directly,
                    // like Part II, and not through a named range.
                    ws.Range("C47").Value = "Pt. III";
                    ws.Range("C74").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C47").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D47:M47").Merge();
                    ws.Range("D47:M47").Value = "Details of ITC as declared in returns filed during the financial year";
                    ws.Range("D47:M47").Style.Font.Bold = true;
                    ws.Range("D47:M47").Style.Alignment.WrapText = true;
                    ws.Range("D47:M47").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    ws.Range("D47:M47").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D47:M47").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // Table 6 starts on row 48 with its label and a subheading tagged for the
                    // later style, and its column headings follow on row 49.
                    ws.Range("C48").Value = "6";
                    ws.Range("C48").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C48").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D48:M48").Merge();
                    ws.Range("D48:M48").Value = "Details of ITC availed during the financial year";
                    ws.Range("D48:M48").AddToNamed("TBlSubHeading");
                    i = 49;
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Type";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Central Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "StateTax /UT Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Integrated Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Cess";
                    // With i at 49 the first data row is 50, and entry p goes to row 50 + p. That
                    // gives rows 50 to 71 for 22 entries.
                    j = i + 1;
                    // Rows start at 50, and table 7 is laid out at fixed row 72, so this list fits
                    // 22 rows, rows 50 to 71.
                    for (int p = 0; p < lstGSTR9.gvPTIII6.Count; p++)
                    {
                        // Entries at positions 1, 4 and 7 head a group of three rows. Their number
                        // and description are merged down over rows p to p+2, while Type and the
                        // amounts are still written per row. The two entries after each of these
                        // carry the other rows of that group, so the list order must keep each
                        // group together.
                        if (p == 1)
                        {
                            // With j at 50, position 1 merges C51:C53 and puts its SNO in the
                            // merged cell. Column D does the same on the next lines, so one number
                            // and description stand beside three rows of Type and amounts.
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Merge();
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].SNO);
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            // The description column is merged over the same three rows and
                            // wrapped, so a long description can use the height of the whole
                            // group.
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Merge();
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].Description);
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Alignment.WrapText = true;
                        }
                        else if (p == 4)
                        {
                            // Position 4 merges rows 54 to 56 in C and in D, the second group of
                            // three.
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Merge();
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].SNO);
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Merge();
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].Description);
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Alignment.WrapText = true;
                        }
                        else if (p == 7)
                        {
                            // Position 7 merges rows 57 to 59. The three groups therefore cover
                            // positions 1 to 9 back to back, with single rows at position 0 and
                            // from position 10 on.
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Merge();
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].SNO);
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("C" + (j + p).ToString() + ":C" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Merge();
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].Description);
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Range("D" + (j + p).ToString() + ":D" + (j + p + 2).ToString()).Style.Alignment.WrapText = true;
                        }
                        else
                        {
                            // Every position other than 1, 4 and 7 takes this branch and writes
                            // its own SNO and description cell. That includes the second and third
                            // rows of each group, positions 2, 3, 5, 6, 8 and 9.
                            ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].SNO);
                            ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTIII6[p].Description);
                            ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        }
                        // Type is written as given, with borders but no number format, unlike the
                        // four amount columns after it.
                        ws.Cell(j + p, 5).Value = lstGSTR9.gvPTIII6[p].Type;
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Value = lstGSTR9.gvPTIII6[p].CGST;
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = lstGSTR9.gvPTIII6[p].SGST;
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = lstGSTR9.gvPTIII6[p].IGST;
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = lstGSTR9.gvPTIII6[p].Cess;
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        // Positions 10 to 12 grey out Central and State tax, and positions 17 and
                        // 18 grey out Cess. Positions 15, 16, 20 and 21 are highlighted light
                        // blue. The branches are exclusive, so a position gets one treatment at
                        // most.
                        if (p == 10 || p == 11 || p == 12)
                        {
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else if (p == 17 || p == 18)
                        {
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else if (p == 15 || p == 16 || p == 20 || p == 21)
                        {
                            // Positions 15 and 16 are rows 65 and 66, and positions 20 and 21 are
                            // rows 70 and 71, the last two rows before table 7.
                            ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                        }
                    }
                    // Table 7 starts at a fixed row. From here on each section follows the last
                    // row written, using i, rather than a fixed row.
                    i = 72;
                    // Row 72 takes the "7" label and a subheading merged across D to M. The
                    // address is built from i so that the same pattern works once i starts
                    // following the data.
                    ws.Range("C" + i.ToString()).Value = "7";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Details of ITC Reversed and Ineligible ITC for the financial year";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    // Row 73 holds the headings. Table 7 has no taxable value column, so Central,
                    // State, Integrated and Cess sit in E to H and the heading row ends at column
                    // H.
                    i++;
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Central Tax";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "StateTax /UT Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Integrated Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Cess";
                    j = i + 1;
                    // Data starts at row 74. For example, 10 entries fill rows 74 to 83 and leave
                    // i at 83, which places the table 8 label on row 84.
                    for (int p = 0; p < lstGSTR9.gvPTIII7.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTIII7[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTIII7[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        // The tax amounts sit one column to the left of tables 4 to 6, starting
                        // with Central tax in E, to match the heading row of this table.
                        ws.Cell(j + p, 5).Value = lstGSTR9.gvPTIII7[p].CGST;
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = lstGSTR9.gvPTIII7[p].SGST;
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = lstGSTR9.gvPTIII7[p].IGST;
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = lstGSTR9.gvPTIII7[p].Cess;
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        // Unlike the tables above, this highlight goes by the SNO text, "I" or
                        // "J", so it holds whatever the list order.
                        if (lstGSTR9.gvPTIII7[p].SNO == "I" || lstGSTR9.gvPTIII7[p].SNO == "J")
                        {
                            ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                        }
                        // i ends as the last data row written. If the list is empty, i stays on
                        // the column-heading row, and the next section starts directly under it.
                        i = j + p;
                    }
                    // The next section heading goes one row below the last row of the previous
                    // table. There is no blank spacer row.
                    i = i + 1;
                    // The "8" label row is i, one row below the last row of table 7, or directly
                    // below the heading row 73 when table 7 is empty.
                    ws.Range("C" + i.ToString()).Value = "8";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Other ITC related information";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    // The column-heading row is the row right after the subheading. It uses the
                    // same four amount columns, E to H, as table 7.
                    i++;

                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Central Tax";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "StateTax /UT Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Integrated Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Cess";
                    j = i + 1;
                    // Rows start at j, one below the heading row. i again follows each row
                    // written, so Part IV is placed right under the last entry of table 8.
                    for (int p = 0; p < lstGSTR9.gvPTIII8.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTIII8[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTIII8[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = lstGSTR9.gvPTIII8[p].CGST;
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = lstGSTR9.gvPTIII8[p].SGST;
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = lstGSTR9.gvPTIII8[p].IGST;
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = lstGSTR9.gvPTIII8[p].Cess;
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        // Highlighted by the SNO text "K", not by position.
                        if (lstGSTR9.gvPTIII8[p].SNO == "K")
                        {
                            ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                        }
                        // i takes the row just written, so after the loop it is the last data row
                        // of table 8 and the next heading goes one row below it.
                        i = j + p;
                    }
                    i = i + 1;
                    // Pt.IV uses the direct green heading style of the part headings, not the
                    // named-range subheading style, and spans D to M.
                    ws.Range("C" + i.ToString()).Value = "Pt.IV";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Details of tax paid as declared in returns filed during the financial year";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Font.Bold = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.WrapText = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // This table uses one more column than the others. Cess sits in column J, so
                    // the shading below refers to columns G to J.
                    i = i + 1;
                    // The heading row runs from C to J: Tax Payable and Paid through cash in E and
                    // F, then the four tax heads in G to J. This is one column wider than tables 4
                    // to 6.
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Tax Payable";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Paid through cash";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Central Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "StateTax /UT Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Integrated Tax";
                    ws.Cell(i, 10).AddToNamed("TableHeadings");
                    ws.Cell(i, 10).Value = "Cess";
                    j = i + 1;
                    // Entries are placed at j + p as in the other tables, and the shading below is
                    // chosen only by p. The rows therefore have to arrive in the return's order
                    // for the grey cells to match the right tax heads.
                    for (int p = 0; p < lstGSTR9.gvPTIV9.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        // Amounts are written as text from Convert.ToString here and in the later
                        // tables, while tables 4 to 8 write the raw values.
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].TaxPayable);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        // The number format is set on cells whose values are written as text by
                        // Convert.ToString above. The format call is the same as in the earlier
                        // tables.
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].Paidthroughcash);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].CGST);
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].SGST);
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].IGST);
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 10).Value = Convert.ToString(lstGSTR9.gvPTIV9[p].Cess);
                        ws.Cell(j + p, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 10).Style.NumberFormat.Format = "#,##0.00";
                        // Grey marks the tax heads that do not apply to each row. Row 0 greys out
                        // Cess, row 1 State tax and Cess, row 2 Central tax and Cess, and row 3
                        // the three tax columns but not Cess. Every row from 4 on greys out all
                        // four tax columns.
                        if (p == 0)
                        {
                            // For example, with the heading on row 100, j is 101 and position 0
                            // greys J101. Position 1 then greys H102 and J102, and position 2
                            // greys G103 and J103.
                            ws.Cell(j + p, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else if (p == 1)
                        {
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else if (p == 2)
                        {
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else if (p == 3)
                        {
                            // Position 3 greys G, H and I, the Central, State and Integrated
                            // columns, and leaves Cess in J open.
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        else
                        {
                            // This branch catches every position from 4 on, so a list of any
                            // length gets all four tax columns G to J greyed on its later rows.
                            // Only Tax Payable and Paid through cash stay open there.
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        // i tracks the last row written, so Part V follows right under table 9. If
                        // the list is empty, Part V goes directly under the heading row.
                        i = j + p;
                    }
                    i = i + 1;
                    // The Pt.V heading text is long, so it is wrapped inside the merged D:M cell,
                    // with the same green direct styling as the other part headings.
                    ws.Range("C" + i.ToString()).Value = "Pt.V";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Font.Bold = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.WrapText = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // The row after the Pt.V heading holds the column headings. There is no
                    // separate numbered subheading here: the headings sit directly under the part
                    // heading and span C to I.
                    i = i + 1;
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Taxable Value";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Central Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "StateTax /UT Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Integrated Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Cess";
                    j = i + 1;
                    // Data rows follow the heading row. Unlike the earlier position-based tables,
                    // the shading here depends on SNO, so the list order does not change which
                    // rows are grey.
                    for (int p = 0; p < lstGSTR9.gvPTV10.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTV10[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTV10[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTV10[p].TaxableValue);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTV10[p].CGST);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTV10[p].SGST);
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTV10[p].IGST);
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTV10[p].Cess);
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        // Only the taxable value is greyed out, and only for the rows whose SNO is
                        // "12" or "13".
                        if (lstGSTR9.gvPTV10[p].SNO == "12" || lstGSTR9.gvPTV10[p].SNO == "13")
                        {
                            // The comparison is an exact, case-sensitive string match in C#, so an
                            // SNO of "12 " or "12.0" would not be greyed.
                            ws.Cell(j + p, 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        i = j + p;
                    }
                    i = i + 1;
                    // This label row sits one row below the last row of table 10 and starts the
                    // small payable and paid table.
                    ws.Range("C" + i.ToString()).Value = "6";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Differential tax paid on account of declaration in 10 & 11 above";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;
                    // The heading row stops at column F. Only Payable and Paid follow the
                    // description, so this table and table 19 are the narrowest on the sheet.
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Payable";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Paid";
                    j = i + 1;
                    // Each entry writes SNO, description and the two amounts. There is no fill
                    // logic here, so no row of this table is shaded.
                    for (int p = 0; p < lstGSTR9.gvPTV14.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTV14[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTV14[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTV14[p].Payable);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTV14[p].Paid);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        i = j + p;
                    }
                    // Pt.VI gets the direct green part heading, and the "15" subheading goes on
                    // the very next row with no spacer between them.
                    i = i + 1;
                    ws.Range("C" + i.ToString()).Value = "Pt.VI";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Other Information";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Font.Bold = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.WrapText = true;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    i++;
                    // The label and subheading for table 15 sit on the row right after the Pt.VI
                    // heading, so i is raised once before and once after this block.
                    ws.Range("C" + i.ToString()).Value = "15";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Particulars of Demands and Refunds";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;

                    // The heading row spans C to K, nine cells, adding Interest, Penalty and late
                    // fee/Others after the four tax heads. Column K was widened earlier to fit it.
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Central Tax";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "StateTax /UT Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Integrated Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Cess";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Interest";
                    ws.Cell(i, 10).AddToNamed("TableHeadings");
                    ws.Cell(i, 10).Value = "Penalty";
                    ws.Cell(i, 11).AddToNamed("TableHeadings");
                    ws.Cell(i, 11).Value = "late fee/Others";
                    j = i + 1;
                    // Entry p goes to row j + p. Columns I, J and K hold Interest, Penalty and
                    // late fee/Others, and each gets the two-decimal format.
                    for (int p = 0; p < lstGSTR9.gvPTVI15.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].CGST);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].SGST);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].IGST);
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].Cess);
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].Interest);
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 10).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].Penalty);
                        ws.Cell(j + p, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 10).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 11).Value = Convert.ToString(lstGSTR9.gvPTVI15[p].latefeeOthers);
                        ws.Cell(j + p, 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 11).Style.NumberFormat.Format = "#,##0.00";
                        // The first four rows have no interest, penalty or late fee, so those
                        // three columns are grey.
                        if (p == 0 || p == 1 || p == 2 || p == 3)
                        {
                            // Positions 0 to 3 grey I, J and K. For example, with j at 200 that is
                            // I200:K203, and every later position keeps those columns open.
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        i = j + p;
                    }
                    i = i + 1;
                    // Table 16 follows one row below the last row of table 15 and uses the same
                    // five amount columns, E to I, as tables 4 and 5.
                    ws.Range("C" + i.ToString()).Value = "16";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Information on supplies received from composition taxpayers, deemed supply under section 143 and goods sent on approval basis";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;

                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Taxable Value";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Central Tax";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "StateTax /UT Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Integrated Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "Cess";
                    j = i + 1;
                    // Rows follow the heading as in the other tables. Only the first position gets
                    // a fill.
                    for (int p = 0; p < lstGSTR9.gvPTVI16.Count; p++)
                    {
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 4).Style.Alignment.WrapText = true;
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].TaxableValue);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].CGST);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].SGST);
                        ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].IGST);
                        ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTVI16[p].Cess);
                        ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                        // The first row greys out all tax columns and keeps only the taxable
                        // value.
                        if (p == 0)
                        {
                            // Only position 0 greys F to I, leaving the taxable value in E as the
                            // only open amount on that row.
                            ws.Cell(j + p, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws.Cell(j + p, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        }
                        i = j + p;
                    }
                    i = i + 1;
                    // Table 17 starts one row below table 16. Its column layout differs from every
                    // numbered table above.
                    ws.Range("C" + i.ToString()).Value = "17";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "HSN Wise Summary of outward supplies";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;

                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    // In the HSN tables column C carries the HSN code heading, where other tables
                    // leave C blank for SNO. Column D holds UQC instead of a description.
                    ws.Cell(i, 3).Value = "HSN Code";
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "UQC";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Total Quantity";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Taxable Value";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Rate of Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Central Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "StateTax /UT Tax";
                    ws.Cell(i, 10).AddToNamed("TableHeadings");
                    ws.Cell(i, 10).Value = "Integrated Tax";
                    ws.Cell(i, 11).AddToNamed("TableHeadings");
                    ws.Cell(i, 11).Value = "Cess";
                    j = i + 1;
                    // Only the two HSN lists may be null or empty. In that case i stays on the
                    // heading row, and the next section follows right after it.
                    if (lstGSTR9.gvPTVI17 != null)
                    {
                        // Skipping the loop for a null list leaves i on the heading row, so table
                        // 18 starts right under this heading with no data rows in between.
                        if (lstGSTR9.gvPTVI17.Count > 0)
                        {
                            // Each HSN entry fills C to K. For example, three entries with j at
                            // 300 go to rows 300 to 302, and i ends at 302.
                            for (int p = 0; p < lstGSTR9.gvPTVI17.Count; p++)
                            {
                                ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].HSNCode);
                                ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].UQC);
                                ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].TotalQuantity);
                                ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].TaxableValue);
                                ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                                // Rate of Tax gets the same two-decimal format as the amounts, so
                                // it reads as a number with two decimal places and no percent
                                // sign.
                                ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].RateofTax);
                                ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].CGST);
                                ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].SGST);
                                ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 10).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].IGST);
                                ws.Cell(j + p, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 10).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 11).Value = Convert.ToString(lstGSTR9.gvPTVI17[p].Cess);
                                ws.Cell(j + p, 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 11).Style.NumberFormat.Format = "#,##0.00";
                                i = j + p;
                            }
                        }
                    }
                    i = i + 1;
                    // Table 18 follows with the same HSN layout, and i is moved to the row after
                    // table 17, or after the table 17 heading when that list was null or empty.
                    ws.Range("C" + i.ToString()).Value = "18";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "HSN Wise Summary of Inward supplies";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;

                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 3).Value = "HSN Code";
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "UQC";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Total Quantity";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Taxable Value";
                    ws.Cell(i, 7).AddToNamed("TableHeadings");
                    ws.Cell(i, 7).Value = "Rate of Tax";
                    ws.Cell(i, 8).AddToNamed("TableHeadings");
                    ws.Cell(i, 8).Value = "Central Tax";
                    ws.Cell(i, 9).AddToNamed("TableHeadings");
                    ws.Cell(i, 9).Value = "StateTax /UT Tax";
                    ws.Cell(i, 10).AddToNamed("TableHeadings");
                    ws.Cell(i, 10).Value = "Integrated Tax";
                    ws.Cell(i, 11).AddToNamed("TableHeadings");
                    ws.Cell(i, 11).Value = "Cess";
                    j = i + 1;
                    // The same null and empty guard as table 17 applies here, so a missing inward
                    // list still produces the heading rows of table 18 and table 19 starts right
                    // under them.
                    if (lstGSTR9.gvPTVI18 != null)
                    {
                        if (lstGSTR9.gvPTVI18.Count > 0)
                        {
                            for (int p = 0; p < lstGSTR9.gvPTVI18.Count; p++)
                            {
                                ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].HSNCode);
                                ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].UQC);
                                ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].TotalQuantity);
                                ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].TaxableValue);
                                ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 7).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].RateofTax);
                                ws.Cell(j + p, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 7).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 8).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].CGST);
                                ws.Cell(j + p, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 8).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 9).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].SGST);
                                ws.Cell(j + p, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 9).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 10).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].IGST);
                                ws.Cell(j + p, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 10).Style.NumberFormat.Format = "#,##0.00";
                                ws.Cell(j + p, 11).Value = Convert.ToString(lstGSTR9.gvPTVI18[p].Cess);
                                ws.Cell(j + p, 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                ws.Cell(j + p, 11).Style.NumberFormat.Format = "#,##0.00";
                                i = j + p;
                            }
                        }
                    }
                    i = i + 1;
                    // Table 19, the last section, follows table 18 one row down and has the same
                    // narrow Payable and Paid layout as the differential tax table.
                    ws.Range("C" + i.ToString()).Value = "19";
                    ws.Range("C" + i.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("C" + i.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Merge();
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).Value = "Late fee payable and paid";
                    ws.Range("D" + i.ToString() + ":M" + i.ToString()).AddToNamed("TBlSubHeading");
                    i++;
                    ws.Cell(i, 3).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).AddToNamed("TableHeadings");
                    ws.Cell(i, 4).Value = "Description";
                    ws.Cell(i, 5).AddToNamed("TableHeadings");
                    ws.Cell(i, 5).Value = "Payable";
                    ws.Cell(i, 6).AddToNamed("TableHeadings");
                    ws.Cell(i, 6).Value = "Paid";
                    j = i + 1;
                    // Descriptions in this table get a light fill of their own. This table is the
                    // last one, and nothing else depends on its final i.
                    for (int p = 0; p < lstGSTR9.gvPTVI19.Count; p++)
                    {
                        // Unlike the other tables, descriptions here are not wrapped. Each one
                        // gets a light fill instead, set on every row with no condition.
                        ws.Cell(j + p, 3).Value = Convert.ToString(lstGSTR9.gvPTVI19[p].SNO);
                        ws.Cell(j + p, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Value = Convert.ToString(lstGSTR9.gvPTVI19[p].Description);
                        ws.Cell(j + p, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#FCE4D6");
                        ws.Cell(j + p, 5).Value = Convert.ToString(lstGSTR9.gvPTVI19[p].Payable);
                        ws.Cell(j + p, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 5).Style.NumberFormat.Format = "#,##0.00";
                        ws.Cell(j + p, 6).Value = Convert.ToString(lstGSTR9.gvPTVI19[p].Paid);
                        ws.Cell(j + p, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(j + p, 6).Style.NumberFormat.Format = "#,##0.00";
                        // i is still updated here, though no section comes after this table.
                        i = j + p;
                    }

                    // Named-range styles are applied only after every table is built. AddToNamed
                    // collects the cells while the sheet is laid out, so a cell added to these
                    // names after this point would not get the style.
                    var styleHeadings = wb.Style;
                    styleHeadings.Font.Bold = true;
                    styleHeadings.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                    styleHeadings.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    styleHeadings.Font.Bold = true;
                    // Four separate side borders give every tagged cell a full box. The headings
                    // are scattered single cells on many rows, so they need a box of their own
                    // instead of inside and outside borders on one range.
                    styleHeadings.Border.TopBorder = XLBorderStyleValues.Thin;
                    styleHeadings.Border.BottomBorder = XLBorderStyleValues.Thin;
                    styleHeadings.Border.LeftBorder = XLBorderStyleValues.Thin;
                    styleHeadings.Border.RightBorder = XLBorderStyleValues.Thin;
                    // Column headings get bold, left-aligned text and thin borders on all four
                    // sides.
                    wb.NamedRanges.NamedRange("TableHeadings").Ranges.Style = styleHeadings;

                    styleHeadings.Font.Bold = true;
                    styleHeadings.Alignment.WrapText = true;
                    // Subheadings add wrapping, the dark blue fill, white text and centred
                    // alignment to the heading settings above.
                    styleHeadings.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    styleHeadings.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                    // Horizontal alignment changes from the Left set for column headings to
                    // Center, so subheading text is centred across the merged D to M cell.
                    styleHeadings.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    styleHeadings.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    // This single assignment styles the subheadings of tables 4 to 8, the
                    // differential tax table and tables 15 to 19. Their number labels in column C
                    // are not part of this name and keep only their thin borders.
                    wb.NamedRanges.NamedRange("TBlSubHeading").Ranges.Style = styleHeadings;

                    // The file is written only after all styling is done, so an exception anywhere
                    // above leaves no file from this run.
                    wb.SaveAs(sFileName);
                }
                catch (Exception err)
                {
                    // Only the exception message is kept, with a timestamp and the method name,
                    // and the stack trace is dropped. The caller sees just the false result.
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] UploadDataToExcelTemplateYearlyClosedXml :" + err.Message);
                    // bRes is set only here, so false always means some exception was thrown
                    // inside the try, from building the sheet, styling it or saving it.
                    bRes = false;
                }
            }
            // true is returned both when the file was saved and when sFileName was null or empty
            // and nothing was done, so the caller cannot tell those two cases apart from the
            // result alone.
            return bRes;
        }
    }
}
