/*
 * Lays out an annual GST return as one ClosedXML worksheet, with each table spread over twelve
 * month groups from April onward plus a thirteenth annual group, and saves it to sFileName. A
 * single method runs down the sheet block by block: for each table it writes a banner, a caption
 * row of month names and a heading row. It then fills per-month values from lstData and annual
 * values, serials and descriptions from lstGSTR9. The cursors iRow, iLastRow and iMonthlyIndex
 * carry the position from block to block. Heading cells are only gathered into named ranges along
 * the way and are styled together at the end, just before the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using FConvert = Focus.Common.DataStructs.FConvert;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        /// <summary>
        /// Builds a one-sheet workbook laying out the annual return month by month and saves it to
        /// sFileName. It returns true when the save succeeds and also when sFileName is null or
        /// empty, in which case nothing is written. It returns false only when an exception is
        /// caught and logged.
        /// </summary>
        public bool UploadDataToExcelTemplateMonthlyClosedXml(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, string sFileName, GSTR9DataListM lstData, LstGSTR9 lstGSTR9)
        {
            // Starting at true lets the path with no file name fall through to the return without
            // needing its own assignment. Only the catch block lowers the flag, so the result
            // tells the caller whether an exception escaped the body, not whether any figures were
            // written. A run where most lstData lists are null can still save a sheet that holds
            // mostly headings, and it returns true.
            bool bRetVal = true;
            // Everything from creating the workbook to SaveAs sits in this one try. Any exception
            // in between ends the whole export in the single catch below and yields false.
            // Examples are an index past the end of a month's lstG9, a null lstData or lstGSTR9,
            // or a path SaveAs cannot write. The save is the last call in the block, so a failure
            // while building the sheet means SaveAs is never reached.
            try
            {
                // With no file name the workbook is never built, and the method still reports
                // success.
                if (!string.IsNullOrEmpty(sFileName))
                {
                    // The workbook lives only in memory while every block below is written. All
                    // merges, values, fills and named ranges are added to this one object, and
                    // nothing reaches disk until SaveAs, after the named-range styles have been
                    // applied.
                    var xlWorkBook = new XLWorkbook();
                    // sColumnRange is scratch space shared by every caption loop. Each pass
                    // overwrites it with one address such as "J16:N16", built from two column
                    // letters and a row number. The Merge, Value and AddToNamed calls of that pass
                    // all read the same string, so a wrong address affects all three.
                    string sColumnRange = string.Empty;
                    // iRow is the current sheet row. iLastRow is the last row used by the previous
                    // block, and the next block starts right below it. iMonthlyIndex is the column
                    // offset of the current month's group inside a block.
                    int iRow = 7, iLastRow = 0, iMonthlyIndex = 0;

                    // Every table of the return goes on this single worksheet. There is no
                    // separate sheet for months or totals, which is why the month groups run
                    // sideways far past column Z, up to DO for the widest tables.
                    var wsFinalView = xlWorkBook.Worksheets.Add("Sheet1");

                    // Rows 4 and 5 are merged across C:M to form the title band. Only row 4 gets a
                    // value.
                    wsFinalView.Range("C4:M4").Merge();
                    wsFinalView.Range("C5:M5").Merge();
                    wsFinalView.Range("C4:M4").Value = "GSTR 9";
                    // The title is the only text on the sheet at size 22. The band it sits in
                    // spans C:M, the same width as the Basic Details area from row 7 down, so the
                    // title lines up over that grid.
                    wsFinalView.Range("C4:M4").Style.Font.FontSize = 22;
                    wsFinalView.Range("C4:M4").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("C4:M4").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // The title band gets a thin outline. Row 5, merged to the same width, gets
                    // neither a border nor a value.
                    wsFinalView.Range("C4:M4").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C4:M4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The part label goes in C7, the row that iRow still points at. That places
                    // "Pt. I" beside the "Basic Details" band written into D7:H7 a few lines
                    // below.
                    wsFinalView.Range("C7").Value = "Pt. I";
                    wsFinalView.Range("C7").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C7").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Setting the font on the whole of column D gives the description column a
                    // Calibri 11 default for every table. The band on row 7 sets Cambria 16 on its
                    // own range right after, so those cells do not keep this default.
                    wsFinalView.Column("D").Style.Font.FontName = "Calibri";
                    wsFinalView.Column("D").Style.Font.FontSize = 11;
                    // Column D holds every table's description text and is made 50 wide, so that
                    // wrapped descriptions stay readable. Only D through K, skipping J, get widths
                    // here. The month groups that run far to the right keep the sheet's default
                    // width.
                    wsFinalView.Columns("D").Width = 50;
                    wsFinalView.Columns("E").Width = 14;
                    wsFinalView.Columns("F").Width = 11;
                    wsFinalView.Columns("G").Width = 16;
                    wsFinalView.Columns("H").Width = 13;
                    wsFinalView.Columns("I").Width = 12;
                    wsFinalView.Columns("K").Width = 14;
                    // iRow still holds its starting value 7, so the concatenation gives "D7:H7".
                    // Every range built as "D" + iRow + ":H" + iRow in this group expands to the
                    // same address. Changing iRow before these lines would move the band.
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Value = "Basic Details";
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Font.FontName = "Cambria";
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Font.FontSize = 16;
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // #1F4978 is the dark blue of the Basic Details band. The same colour is used
                    // again in the sub-heading style applied at the end, so the two kinds of
                    // banner match.
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    wsFinalView.Range("D" + iRow.ToString() + ":H" + iRow.ToString()).Style.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                    // I7:M7 is merged apart from D7:H7 and only filled, never given text. The blue
                    // band therefore runs across D:M while the "Basic Details" caption stays
                    // centred over D:H.
                    wsFinalView.Range("I" + iRow.ToString() + ":M" + iRow.ToString()).Merge();
                    wsFinalView.Range("I" + iRow.ToString() + ":M" + iRow.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    // Rows 8 to 11 form a small grid: the serial in C, the label in D and the
                    // value merged across E:M. Borders are set separately on each part because the
                    // three cells of a row are distinct ranges.
                    wsFinalView.Range("C8").Value = "1";
                    wsFinalView.Range("C8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("D8").Value = "Financial Year";
                    wsFinalView.Range("D8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("D8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("E8:M8").Merge();
                    // sYear is stored exactly as passed, with no parsing or formatting, so
                    // whatever form the caller uses is what appears in E8.
                    wsFinalView.Range("E8:M8").Value = sYear;
                    wsFinalView.Range("E8:M8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("E8:M8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("C9").Value = "2";
                    wsFinalView.Range("C9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("D9").Value = "GSTIN";
                    wsFinalView.Range("D9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("D9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("E9:M9").Merge();
                    // sPrefGSTIN goes into the merged E9:M9 unchanged. Its length and format are
                    // not checked.
                    wsFinalView.Range("E9:M9").Value = sPrefGSTIN;
                    wsFinalView.Range("E9:M9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("E9:M9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("C10").Value = "3A";
                    wsFinalView.Range("C10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("D10").Value = "Legal Name";
                    // This cell goes into the "BorderStyle" named range instead of getting borders
                    // directly. No style is applied to that name later on.
                    wsFinalView.Range("D10").AddToNamed("BorderStyle");
                    wsFinalView.Range("E10:M10").Merge();
                    wsFinalView.Range("E10:M10").Value = sLegalNameCompanyName;
                    wsFinalView.Range("E10:M10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("E10:M10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("C11").Value = "3B";
                    wsFinalView.Range("C11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("D11").Value = "Trade Name (if any)";
                    wsFinalView.Range("D11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("D11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // The trade-name row is merged and bordered but never given a value. E11:M11
                    // therefore stays blank whatever the inputs are.
                    wsFinalView.Range("E11:M11").Merge();
                    wsFinalView.Range("E11:M11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("E11:M11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Column C holds the serial numbers and section labels, so the whole column is
                    // centred.
                    wsFinalView.Column("C").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Column("C").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // Pt. II starts at row 14, leaving rows 12 and 13 empty as a gap after the
                    // basic details. Each part banner from here on pairs a label in column C with
                    // a merged band starting at D.
                    wsFinalView.Range("C14").Value = "Pt. II";
                    wsFinalView.Range("C14").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C14").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The merge runs to BQ so the banner spans all thirteen five-column groups of
                    // Pt. II. The widest group ends at column 69, which is BQ.
                    wsFinalView.Range("D14:BQ14").Merge();
                    wsFinalView.Range("D14:BQ14").Value = "Details of Outward and inward supplies declared during the financial year";
                    wsFinalView.Range("D14:BQ14").Style.Font.Bold = true;
                    wsFinalView.Range("D14:BQ14").Style.Alignment.WrapText = true;
                    // The #92D050 green marks part banners: Pt. II here, and Pt. III to Pt. VI
                    // further down. It is set directly on each banner range. Table sub-headings
                    // get the dark blue named style instead.
                    wsFinalView.Range("D14:BQ14").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    wsFinalView.Range("D14:BQ14").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D14:BQ14").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // Serial "4" goes in C15, on the same row as table 4's sub-heading, which is
                    // merged across D15:BQ15 just below.
                    wsFinalView.Range("C15").Value = "4";
                    wsFinalView.Range("C15").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C15").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    wsFinalView.Range("D15:BQ15").Merge();
                    wsFinalView.Range("D15:BQ15").Value = "Details of advances, inward and outward supplies made during the financial year on which tax is payable";
                    // This row is added to "TBlSubHeading" so it gets the shared sub-heading style
                    // at the end. Every cell has to be added before that style is applied.
                    wsFinalView.Range("D15:BQ15").AddToNamed("TBlSubHeading");

                    // C16 is left empty but bordered, so the serial column stays outlined on the
                    // caption row where D onward holds the merged month names. Every later table
                    // repeats this blank, bordered C cell on its own caption row.
                    wsFinalView.Range("C16").Value = "";
                    wsFinalView.Range("C16").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C16").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow moves to 17, the heading row. The caption row 16 is not derived from
                    // iRow: the loop below writes it as the literal "16", so the two must change
                    // together if table 4 is moved.
                    iRow = 17;

                    // Builds thirteen column groups of five columns each. i = 0 gives E:I (columns
                    // 5..9), i = 11 gives columns 60..64, and i = 12 gives the annual group at
                    // columns 65..69. Each group's caption comes from G9Month by index, so that
                    // enum needs a name for each of the values 0..12.
                    for (int i = 0; i <= 12; i++)
                    {
                        // The month caption sits one row above the column headings (row 16 above
                        // row 17). It is merged across the group's five columns.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (5 * i)) + "16" + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + "16";
                        // The five heading columns of one month are merged into a single caption
                        // cell. For i = 0 the address is E16:I16, and for i = 1 it is J16:N16.
                        wsFinalView.Range(sColumnRange).Merge();
                        // Enum.GetName looks the name up by numeric value, so caption i is
                        // whichever G9Month member has the value i. The captions follow the enum's
                        // numbers, not the order its members are declared in.
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        // Adding the merged range to "TBLMonths" only records it. Its bold,
                        // centred, wrapped style is applied once, after the last table, through
                        // the named range.
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // For i = 1 the five headings land in columns 10 to 14, J17:N17. Those are
                        // the same columns the second month's data, at offset 5, fills below.
                        wsFinalView.Cell(iRow, 5 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (5 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 6 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (5 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 7 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (5 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 8 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (5 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 9 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (5 * i)).Value = "Cess";
                    }
                    // Columns C and D of the heading row join "TableHeadings" so they share the
                    // heading style with the month columns.
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    // D17 gets the "Description" text. C17 joins the heading style but gets no
                    // text, so the serial column's heading cell is styled and empty.
                    wsFinalView.Cell(iRow, 4).Value = "Description";

                    // Table 4's data starts at row 18, directly under the headings. The offset
                    // goes back to 0 so the first month writes to columns 5 to 9, E:I, under the
                    // first caption.
                    iRow = 18;
                    iMonthlyIndex = 0;

                    // With a null lst4, the whole body is skipped, the annual loop included. Table
                    // 4 then keeps its headings but shows no serials, descriptions or figures. A
                    // non-null but empty lst4 skips only the month values, and the annual rows are
                    // still written.
                    if (lstData.lst4 != null)
                    {
                        // m runs from 4 to 15 so the twelve months start in April, with
                        // GetMonthFromApr turning each m into the month key. iMonthlyIndex moves
                        // on by 5 even when a month has no data, so each month's values stay under
                        // that month's heading.
                        for (int m = 4; m < 16; m++)
                        {
                            // GetMonthFromApr turns m into the key that each entry's sMonth is
                            // compared with. The match below is exact string equality. An entry
                            // whose sMonth differs from every key by even one character is never
                            // shown in any month.
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst4.Where(x => x.sMonth == sMonth).ToList();

                            // Only the first entry found for a month is used. Its lstG9 must hold
                            // at least 14 rows, or the indexer throws and the whole export returns
                            // false.
                            if (lst.Count > 0)
                            {

                                // For April, i = 0 goes to row 18 and i = 13 to row 31, in columns
                                // E to I. Entries are placed only by their index in lstG9. Their
                                // serial numbers are not checked against the descriptions written
                                // by the annual loop, so the two lists must share one order.
                                for (int i = 0; i < 14; i++)
                                {
                                    // The value is assigned with its own type, without
                                    // Convert.ToString, so the "#,##0.00" format applies to it. A
                                    // numeric 1234567.5 would show as 1,234,567.50.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lst[0].lstG9[i].TaxableValue;
                                    // Borders are set cell by cell rather than once for the whole
                                    // block. A month with no entry in lst4 therefore leaves its
                                    // fourteen rows without borders, values or fills.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lst[0].lstG9[i].CGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows 2 and 3 of table 4 get a grey fill on the Central and
                                    // State tax cells of every month.
                                    if (i == 2 || i == 3)
                                    {
                                        // For i = 2 and 3, sheet rows 20 and 21, the Central and
                                        // State tax cells are greyed: F and G for April, and K and
                                        // L for the second month. The fill is set before the State
                                        // value is written, which changes nothing because value
                                        // and fill are separate properties.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lst[0].lstG9[i].SGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lst[0].lstG9[i].IGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lst[0].lstG9[i].Cess;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows 7, 12 and 13 get a light-blue fill across the group.
                                    // Offset +4 is the column just before the group: column D for
                                    // April, and the previous month's Cess column otherwise.
                                    if (i == 7 || i == 12 || i == 13)
                                    {
                                        // With i = 7, 12 and 13, the band falls on sheet rows 25,
                                        // 30 and 31. For April, +4 is column D, so the description
                                        // cell is coloured too. That happens only when April has
                                        // an entry, because this code runs inside the month's
                                        // entry check.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    }
                                }
                            }
                            // The offset moves one group width per month, whether or not the month
                            // had data. For example, the eighth pass, m = 11, uses offset 35 and
                            // writes columns 40 to 44. After twelve passes the offset is 60.
                            iMonthlyIndex += 5;
                        }

                        // After the month loop iMonthlyIndex is 60, so these annual figures land
                        // in the thirteenth group, columns 65..69. Columns C and D get the serial
                        // number and description for the same rows.
                        for (int i = 0; i < lstGSTR9.gvPTII4.Count; i++)
                        {

                            // Table 4's serials and descriptions come only from gvPTII4. They
                            // therefore appear only when lst4 is non-null, even though the labels
                            // themselves do not depend on lst4's contents. Row i of the annual
                            // list lands on the same sheet row as index i of each month's entry.
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTII4[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            // The description goes through Convert.ToString and gets WrapText, so
                            // long text wraps inside column D's width of 50 instead of running
                            // into the month columns.
                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTII4[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // With iMonthlyIndex at 60, the annual figures go to columns 65 to 69,
                            // BM to BQ. That is the last group under the banner that ends at BQ.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lstGSTR9.gvPTII4[i].TaxableValue;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lstGSTR9.gvPTII4[i].CGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                            // These fill rules repeat the per-month rules so the annual group
                            // shades the same rows.
                            if (i == 2 || i == 3)
                            {
                                // The annual grey cells for rows 20 and 21 are columns 66 and 67,
                                // BN and BO. These are the Central and State tax columns of the
                                // annual group.
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lstGSTR9.gvPTII4[i].SGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lstGSTR9.gvPTII4[i].IGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lstGSTR9.gvPTII4[i].Cess;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            // A switch is used here where the month loop uses an if, but it picks
                            // the same rows: 7, 12 and 13. Column +4 is 64, BL, the Cess column of
                            // the last month group. The band therefore runs on without a break
                            // from that group into the annual group.
                            switch (i)
                            {
                                case 7: case 12: case 13:
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    break;
                            }
                        }
                    }

                    //-- Outward supplies made during the financial year on which tax is not payable  
                    wsFinalView.Range("C32").Value = "5";
                    // C32 is a fixed address, as is every row of table 5 down to 48. That fixes
                    // table 4 to rows 18 to 31, the fourteen rows between its headings and this
                    // serial cell.
                    wsFinalView.Range("C32").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C32").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Table 5's sub-heading spans D32:BQ32, the full width of the five-column
                    // groups. Like table 4's, it joins "TBlSubHeading" and gets its dark blue
                    // style only at the end.
                    wsFinalView.Range("D32:BQ32").Merge();
                    wsFinalView.Range("D32:BQ32").Value = "Details of Outward supplies made during the financial year on which tax is not payable";
                    wsFinalView.Range("D32:BQ32").AddToNamed("TBlSubHeading");
                    // C33 is the blank, bordered cell beside the month captions on row 33.
                    wsFinalView.Range("C33").Value = "";
                    wsFinalView.Range("C33").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C33").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Row 34 is the heading row. The caption row 33 is written as a literal inside
                    // the loop, so the two have to move together if table 5 is shifted.
                    iRow = 34;

                    // Table 5 uses the same five-column layout as table 4. Each group holds
                    // Taxable Value, Central, State, Integrated and Cess, with the caption merged
                    // over the group.
                    for (int i = 0; i <= 12; i++)
                    {
                        // For i = 0 the address is E33:I33, and for i = 12 it is BM33:BQ33.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (5 * i)) + "33" + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + "33";
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (5 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 6 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (5 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 7 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (5 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 8 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (5 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 9 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (5 * i)).Value = "Cess";
                    }
                    // C34 and D34 join the heading style, and only D34 gets text.
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data rows run from 35 to 48, fourteen rows, ending just above the fixed Pt.
                    // III banner at row 49.
                    iRow = 35; iMonthlyIndex = 0;
                    // As with table 4, a null lst5 skips the annual labels and figures along with
                    // the month values.
                    if (lstData.lst5 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst5.Where(x => x.sMonth == sMonth).ToList();
                            // If several entries share a month key, only the first is used and the
                            // later ones are ignored without notice.
                            if (lst.Count > 0)
                            {

                                // Table 5 also reads exactly 14 rows from each month's lstG9.
                                for (int i = 0; i < 14; i++)
                                {
                                    // i = 0 goes to row 35 and i = 13 to row 48. For April the
                                    // values land in E to I.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lst[0].lstG9[i].TaxableValue;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lst[0].lstG9[i].CGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows 0, 1, 3, 4 and 5 of table 5 grey out every tax column
                                    // and leave only the taxable value open.
                                    if (i == 0 || i == 1 || i == 3 || i == 4 || i == 5)
                                    {
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lst[0].lstG9[i].SGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lst[0].lstG9[i].IGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lst[0].lstG9[i].Cess;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    // The light-blue band covers i = 6, 11, 12 and 13, sheet rows
                                    // 41, 46, 47 and 48, so table 5 bands four rows where table 4
                                    // bands three. The +4 column again reaches back into D for
                                    // April and into the previous group's Cess otherwise.
                                    if (i == 6 || i == 11 || i == 12 || i == 13)
                                    {
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    }
                                }
                            }
                            // After twelve months the offset is 60, so the annual group below
                            // writes to BM:BQ, as it does in table 4.
                            iMonthlyIndex += 5;
                        }

                        // The annual figures again go to offset 60, the thirteenth group.
                        for (int i = 0; i < lstGSTR9.gvPTII5.Count; i++)
                        {

                            // Serials and descriptions come from gvPTII5 and are placed by index
                            // from row 35.
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTII5[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTII5[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lstGSTR9.gvPTII5[i].TaxableValue;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lstGSTR9.gvPTII5[i].CGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                            // These are the same grey rows as in the month loop, here in BN to BQ
                            // of the annual group.
                            if (i == 0 || i == 1 || i == 3 || i == 4 || i == 5)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lstGSTR9.gvPTII5[i].SGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lstGSTR9.gvPTII5[i].IGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lstGSTR9.gvPTII5[i].Cess;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            // The light-blue rows match the month loop. Column +4 is again BL, the
                            // last month's Cess.
                            switch (i)
                            {
                                case 6: case 11: case 12: case 13:
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    break;
                            }
                        }
                    }

                    //--- PT. III
                    wsFinalView.Range("C49").Value = "Pt. III";
                    // The Pt. III label is at fixed row 49, directly after table 5's last row, 48.
                    wsFinalView.Range("C49").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C49").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // The banner ends at BE because the Pt. III groups are four columns wide. 6 +
                    // 4×12 + 3 = 57, which is BE.
                    wsFinalView.Range("D49:BE49").Merge();
                    // The Pt. III banner is bold, wrapped, green and centred like the Pt. II
                    // banner. The style is set directly on the range, not through a named range.
                    wsFinalView.Range("D49:BE49").Value = "Details of ITC as declared in returns filed during the financial year";
                    wsFinalView.Range("D49:BE49").Style.Font.Bold = true;
                    wsFinalView.Range("D49:BE49").Style.Alignment.WrapText = true;
                    wsFinalView.Range("D49:BE49").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    wsFinalView.Range("D49:BE49").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D49:BE49").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    // Serial "6" goes in C50 to mark table 6.
                    wsFinalView.Range("C50").Value = "6";
                    wsFinalView.Range("C50").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C50").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Table 6's sub-heading spans D50:BE50, matching the four-column groups that
                    // start at F.
                    wsFinalView.Range("D50:BE50").Merge();
                    wsFinalView.Range("D50:BE50").Value = "Details of ITC availed during the financial year";
                    wsFinalView.Range("D50:BE50").AddToNamed("TBlSubHeading");
                    // C51 gets a border and no value, beside the caption row.
                    wsFinalView.Range("C51").Value = "";
                    wsFinalView.Range("C51").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C51").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Row 52 is the heading row. The caption row 51 is hard-coded in the loop
                    // below.
                    iRow = 52;

                    // The groups start at column F, not E, because column E holds "Type" for table
                    // 6. i = 0 gives F:I, and i = 12 gives columns 54..57.
                    for (int i = 0; i <= 12; i++)
                    {
                        // For i = 0 the caption is merged across F51:I51, and for i = 12 across
                        // BB51:BE51.
                        sColumnRange = BL_General.GetExcelColumnName(6 + (4 * i)) + "51" + ":" + BL_General.GetExcelColumnName(9 + (4 * i)) + "51";
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // Table 6 groups hold four tax heads and no Taxable Value column. Their
                        // headings go to 6 + 4i through 9 + 4i on row 52.
                        wsFinalView.Cell(iRow, 6 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (4 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 7 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (4 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 8 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (4 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 9 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (4 * i)).Value = "Cess";
                    }
                    // Table 6 adds a third fixed column, E, for "Type", so C, D and E all join the
                    // heading style.
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    wsFinalView.Cell(iRow, 5).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 5).Value = "Type";
                    // Data rows start at 53. The offset is back at 0, which puts April's Central
                    // Tax in column F.
                    iRow = 53; iMonthlyIndex = 0;
                    // A null lst6 skips the serials, descriptions, types and annual values as well
                    // as the month values.
                    if (lstData.lst6 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst6.Where(x => x.sMonth == sMonth).ToList();

                            // Each present month needs at least 22 items in its lstG9, more than
                            // tables 4 and 5 need. If there are fewer, an index exception ends the
                            // export with false.
                            if (lst.Count > 0)
                            {

                                // Table 6 takes 22 rows per month, rows 53 to 74. Table 7 is
                                // placed at fixed row 75, right after them.
                                for (int i = 0; i < 22; i++)
                                {
                                    // April's four values go to F, G, H and I. The step of 4 below
                                    // moves the second month to J through M.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lst[0].lstG9[i].CGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lst[0].lstG9[i].SGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lst[0].lstG9[i].IGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lst[0].lstG9[i].Cess;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows 10 to 12 grey out Central and State tax, and rows 17
                                    // and 18 grey out only Cess. Rows 15, 16, 20 and 21 are
                                    // light-blue bands. The checks are else-if, so a row gets only
                                    // one of these treatments.
                                    if (i == 10 || i == 11 || i == 12)
                                    {
                                        // i = 10 to 12 are sheet rows 63 to 65. For April the
                                        // greyed cells are F and G.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else if (i == 17 || i == 18)
                                    {
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else if (i == 15 || i == 16 || i == 20 || i == 21)
                                    {
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    }
                                }
                            }
                            // The step is 4 here, matching the four tax columns per month in Pt.
                            // III.
                            iMonthlyIndex += 4;
                        }

                        // After the month loop the offset is 48, so the annual values go to
                        // columns 54 to 57, BB to BE. Only gvPTIII6 supplies serials, descriptions
                        // and types.
                        for (int i = 0; i < lstGSTR9.gvPTIII6.Count; i++)
                        {
                            // Items 1, 4 and 7 each head three sub-rows. Their serial number and
                            // description are merged over three rows at fixed addresses, which
                            // only line up while the table starts at row 53.
                            if (i == 1)
                            {
                                // Item 1 sits on row 54. Its serial and description are merged
                                // over C54:C56 and D54:D56, which are the rows of items 1, 2 and
                                // 3.
                                wsFinalView.Range("C54:C56").Merge();
                                wsFinalView.Range("C54:C56").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].SNO);
                                wsFinalView.Range("C54:C56").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("C54:C56").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Range("D54:D56").Merge();
                                wsFinalView.Range("D54:D56").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].Description);
                                wsFinalView.Range("D54:D56").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D54:D56").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D54:D56").Style.Alignment.WrapText = true;
                            }
                            else if (i == 4)
                            {
                                // Item 4 sits on row 57. The merge over rows 57 to 59 spans items
                                // 4, 5 and 6.
                                wsFinalView.Range("C57:C59").Merge();
                                wsFinalView.Range("C57:C59").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].SNO);
                                wsFinalView.Range("C57:C59").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("C57:C59").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Range("D57:D59").Merge();
                                wsFinalView.Range("D57:D59").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].Description);
                                wsFinalView.Range("D57:D59").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D57:D59").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D57:D59").Style.Alignment.WrapText = true;
                            }
                            else if (i == 7)
                            {
                                // Item 7 sits on row 60. The merge covers rows 60 to 62, items 7,
                                // 8 and 9.
                                wsFinalView.Range("C60:C62").Merge();
                                wsFinalView.Range("C60:C62").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].SNO);
                                wsFinalView.Range("C60:C62").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("C60:C62").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Range("D60:D62").Merge();
                                wsFinalView.Range("D60:D62").Value = Convert.ToString(lstGSTR9.gvPTIII6[i].Description);
                                wsFinalView.Range("D60:D62").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D60:D62").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Range("D60:D62").Style.Alignment.WrapText = true;
                            }
                            else
                            {
                                // Every other item gets its own serial and description cell on row
                                // 53 + i.
                                wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTIII6[i].SNO);
                                wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTIII6[i].Description);
                                wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;
                            }

                            // Type is written for every item, including the ones whose C/D cells
                            // are merged.
                            wsFinalView.Cell(iRow + i, 5).Value = lstGSTR9.gvPTIII6[i].Type;
                            // Type is assigned as it stands, without the Convert.ToString used for
                            // the serial and description.
                            wsFinalView.Cell(iRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;


                            // Annual Central Tax goes to column 54, BB, and the other three heads
                            // follow in BC to BE.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lstGSTR9.gvPTIII6[i].CGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lstGSTR9.gvPTIII6[i].SGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lstGSTR9.gvPTIII6[i].IGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = lstGSTR9.gvPTIII6[i].Cess;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            // The annual shading repeats the month rules. For rows 63 to 65 the
                            // greyed cells are BB and BC.
                            if (i == 10 || i == 11 || i == 12)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else if (i == 17 || i == 18)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else if (i == 15 || i == 16 || i == 20 || i == 21)
                            {
                                // Here +4 and +5 are columns 52 and 53, the last month group's
                                // Integrated Tax and Cess. The band therefore runs on without a
                                // break from that group into the annual one.
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            }
                        }

                    }

                    // Table 7 starts at a fixed row. From here on, each block's position comes
                    // from where the previous one ended.
                    iRow = 75;

                    // Table 7's serial goes in C75. This row is fixed by table 6's 22 rows, 53 to
                    // 74, not by where table 6's lists ended.
                    wsFinalView.Range("C" + iRow.ToString()).Value = "7";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The sub-heading spans D75:BD75, matching table 7's four-column groups that
                    // start at E and end at BD.
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Value = "Details of ITC Reversed and Ineligible ITC for the financial year";
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    // C76, beside the captions, gets only a border.
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow moves past the caption row to the heading row, 77.
                    iRow += 2;

                    for (int i = 0; i <= 12; i++)
                    {
                        // The caption row is hard-coded as 76, which equals iRow - 1 only while
                        // iRow starts at 75. Table 7's groups start back at column E, four columns
                        // wide.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (4 * i)) + "76" + ":" + BL_General.GetExcelColumnName(8 + (4 * i)) + "76";
                        // For i = 0 the caption covers E76:H76, and for i = 12 BA76:BD76.
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // Table 7 groups hold four tax heads starting at E, so the headings go to
                        // 5 + 4i through 8 + 4i on row 77.
                        wsFinalView.Cell(iRow, 5 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (4 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 6 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (4 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 7 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (4 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 8 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (4 * i)).Value = "Cess";
                    }
                    // C77 and D77 join the heading style, and D77 reads "Description".
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data starts at row 78 and the month offset goes back to 0.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    // iLastRow starts at the heading row, so an empty or null table 7 still lets
                    // table 8 start right after the heading.
                    iLastRow = iRow - 1;
                    // With a null lst7, no annual rows are written and iLastRow stays at 77. Table
                    // 8's serial then lands at row 78.
                    if (lstData.lst7 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst7.Where(x => x.sMonth == sMonth).ToList();

                            // Only the first entry per month key is read, and any later entry with
                            // the same key is ignored.
                            if (lst.Count > 0)
                            {

                                // Each present month writes exactly ten rows, 78 to 87, from lstG9
                                // indexes 0 to 9. Its lstG9 needs at least ten items.
                                for (int i = 0; i < 10; i++)
                                {
                                    // April's Central Tax lands in E, with State, Integrated and
                                    // Cess in F, G and H.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lst[0].lstG9[i].CGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lst[0].lstG9[i].SGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lst[0].lstG9[i].IGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lst[0].lstG9[i].Cess;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    // Shading is chosen by the row's SNO text ("I" or "J") instead
                                    // of by position, so the row order coming from the data source
                                    // does not matter here.
                                    if (lst[0].lstG9[i].SNO == "I" || lst[0].lstG9[i].SNO == "J")
                                    {
                                        // The band covers +4 to +8, which is D to H for April. For
                                        // later months +4 is the previous month's Cess. The SNO
                                        // test is an exact, case-sensitive comparison, so "i" or "
                                        // I" would not be banded.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    }
                                }
                            }
                            // After twelve months the offset is 48, which puts the annual values
                            // in columns 53 to 56, BA to BD.
                            iMonthlyIndex += 4;
                        }

                        // Annual rows are placed by index from row 78. The list can hold more or
                        // fewer rows than the ten the month loop writes.
                        for (int i = 0; i < lstGSTR9.gvPTIII7.Count; i++)
                        {

                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTIII7[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTIII7[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // Annual Central Tax goes to BA, column 53.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lstGSTR9.gvPTIII7[i].CGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lstGSTR9.gvPTIII7[i].SGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lstGSTR9.gvPTIII7[i].IGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lstGSTR9.gvPTIII7[i].Cess;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            // This is the same SNO rule as in the month loop. Column +4 is 52, AZ,
                            // the last month's Cess.
                            if (lstGSTR9.gvPTIII7[i].SNO == "I" || lstGSTR9.gvPTIII7[i].SNO == "J")
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            }

                            // Only the annual loop moves iLastRow forward. So the number of
                            // gvPTIII7 rows decides where table 8 begins.
                            iLastRow = iRow + i;
                        }

                    }

                    // Table 8 begins on the row after iLastRow. For example, ten annual rows leave
                    // iLastRow at 87. Serial "8" then goes in C88, captions on 89, headings on 90
                    // and data from 91.
                    iRow = iLastRow + 1;

                    wsFinalView.Range("C" + iRow.ToString()).Value = "8";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The banner again spans D through BD, the width of the four-column groups.
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Value = "Other ITC related information";
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    // The row below the banner gets a bordered, blank C cell beside the captions.
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow now points at the heading row, two rows below the banner.
                    iRow += 2;

                    for (int i = 0; i <= 12; i++)
                    {
                        // From table 8 on, the caption row is worked out as iRow - 1 instead of
                        // being a fixed number.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (4 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(8 + (4 * i)) + (iRow - 1).ToString();
                        // With the banner at 88, this writes E89:H89 for i = 0 and BA89:BD89 for i
                        // = 12.
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // Table 8 reuses table 7's four heading texts, at 5 + 4i through 8 + 4i.
                        wsFinalView.Cell(iRow, 5 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (4 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 6 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (4 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 7 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (4 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 8 + (4 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (4 * i)).Value = "Cess";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data starts on the row after the headings. As in table 7, iLastRow is first
                    // set to the heading row.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;

                    // A null lst8 skips the annual labels too, so table 8 then shows only its
                    // headings.
                    if (lstData.lst8 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst8.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Each present month writes eleven rows from lstG9 indexes 0 to
                                // 10, so its lstG9 needs at least eleven items.
                                for (int i = 0; i < 11; i++)
                                {
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lst[0].lstG9[i].CGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lst[0].lstG9[i].SGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lst[0].lstG9[i].IGST;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lst[0].lstG9[i].Cess;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows with SNO "K" are the light-blue band in table 8.
                                    if (lst[0].lstG9[i].SNO == "K")
                                    {
                                        // Rows whose SNO equals "K" exactly are banded from +4 to
                                        // +8, which is D to H for April.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                    }

                                }
                            }
                            // After twelve months the offset is 48, which places the annual
                            // figures in BA to BD.
                            iMonthlyIndex += 4;
                        }

                        // Annual serials and descriptions come from gvPTIII8. Each row moves
                        // iLastRow to its own row, so the last one decides where Pt. IV begins.
                        for (int i = 0; i < lstGSTR9.gvPTIII8.Count; i++)
                        {

                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTIII8[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTIII8[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = lstGSTR9.gvPTIII8[i].CGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = lstGSTR9.gvPTIII8[i].SGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = lstGSTR9.gvPTIII8[i].IGST;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = lstGSTR9.gvPTIII8[i].Cess;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            if (lstGSTR9.gvPTIII8[i].SNO == "K")
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#ADD8E6");
                            }
                            iLastRow = iRow + i;
                        }

                    }

                    //---PT IV
                    iRow = iLastRow + 1;

                    // Pt. IV begins one row below table 8's last annual row. When no annual rows
                    // were written, it begins below table 8's heading row.
                    wsFinalView.Range("C" + iRow.ToString()).Value = "Pt.IV";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The banner ends at CD because Pt. IV groups are six columns wide. 5 + 6×12 +
                    // 5 = 82, which is CD.
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Merge();
                    // The Pt. IV banner is styled directly like the other part banners and spans D
                    // to CD.
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Value = "Details of tax paid as declared in returns filed during the financial year";
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Style.Font.Bold = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Style.Alignment.WrapText = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D" + iRow.ToString() + ":CD" + iRow.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // C gets a bordered, blank cell on the caption row below the banner.
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    iRow += 2;
                    // Pt. IV groups are six columns wide: Tax Payable, Paid through cash, then the
                    // four tax heads.
                    for (int i = 0; i <= 12; i++)
                    {
                        // For i = 0 the caption spans E to J, and for i = 12 it spans BY to CD, on
                        // the row above the headings.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (6 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(10 + (6 * i)) + (iRow - 1).ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (6 * i)).Value = "Tax Payable";

                        wsFinalView.Cell(iRow, 6 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (6 * i)).Value = "Paid through cash";

                        wsFinalView.Cell(iRow, 7 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (6 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 8 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (6 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 9 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (6 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 10 + (6 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 10 + (6 * i)).Value = "Cess";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data begins under the headings, and iLastRow starts at the heading row as in
                    // the previous tables.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lst9 skips the annual rows as well, so table 9 then shows no serials
                    // or descriptions.
                    if (lstData.lst9 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst9.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Each present month writes eight rows from lstG9 indexes 0 to 7,
                                // so its lstG9 needs at least eight items.
                                for (int i = 0; i < 8; i++)
                                {
                                    // These values are converted to strings before going into the
                                    // cells, so the "#,##0.00" format does not apply to them as
                                    // numbers.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lst[0].lstG9[i].TaxPayable);
                                    // For April the six values go to E through J. The second month
                                    // starts at K because the step is 6.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lst[0].lstG9[i].Paidthroughcash);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lst[0].lstG9[i].CGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lst[0].lstG9[i].SGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lst[0].lstG9[i].IGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lst[0].lstG9[i].Cess);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";
                                    // The grey fills differ for each of the first four rows. Every
                                    // row from 4 on greys all four tax columns and leaves only Tax
                                    // Payable and Paid through cash open.
                                    if (i == 0)
                                    {
                                        // Row 0 greys only Cess, J for April, and leaves Central,
                                        // State and Integrated open.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else if (i == 1)
                                    {
                                        // Row 1 greys State, H for April, and Cess, J.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else if (i == 2)
                                    {
                                        // Row 2 greys Central, G for April, and Cess, J.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else if (i == 3)
                                    {
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                    else
                                    {
                                        // Rows 4 to 7 all fall here and grey the four tax heads, G
                                        // to J for April.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                }
                            }
                            // The step is 6 because each Pt. IV month has Tax Payable, Paid
                            // through cash and four tax heads.
                            iMonthlyIndex += 6;
                        }

                        // After the month loop the offset is 72, so the annual group covers
                        // columns 77 to 82, BY to CD.
                        for (int i = 0; i < lstGSTR9.gvPTIV9.Count; i++)
                        {
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // Annual values are converted to strings like the month values, and
                            // then get the same borders and number format.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].TaxPayable);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].Paidthroughcash);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].CGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].SGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].IGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lstGSTR9.gvPTIV9[i].Cess);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                            // The annual shading repeats the month pattern row by row. When there
                            // are more than four annual rows, every row from index 4 on is greyed
                            // across all four tax heads.
                            if (i == 0)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else if (i == 1)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else if (i == 2)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else if (i == 3)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            else
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            iLastRow = iRow + i;
                        }
                    }

                    //---PT V
                    iRow = iLastRow + 1;

                    // Pt. V's label sits one row below the end of table 9.
                    wsFinalView.Range("C" + iRow.ToString()).Value = "Pt.V";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The Pt. V banner spans D to BQ, the width of the five-column groups, and is
                    // styled directly.
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Value = "Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier";
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Style.Font.Bold = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Style.Alignment.WrapText = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // The next row gets a bordered, blank C cell beside the captions.
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    iRow += 2;
                    // Table 10 goes back to the five-column layout of tables 4 and 5.
                    for (int i = 0; i <= 12; i++)
                    {
                        // For i = 0 the caption spans E to I, and for i = 12 BM to BQ, on the row
                        // above the headings.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (5 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + (iRow - 1).ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (5 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 6 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (5 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 7 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (5 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 8 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (5 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 9 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (5 * i)).Value = "Cess";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data starts under the headings, and iLastRow starts at the heading row.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lst10 skips the annual rows too.
                    if (lstData.lst10 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst10.Where(x => x.sMonth == sMonth).ToList();

                            // Only the first entry per month key is looked at.
                            if (lst.Count > 0)
                            {
                                // Per month, table 10 gets only borders and number formats on four
                                // rows. The values come only from the annual list below.
                                for (int i = 0; i < 4; i++)
                                {
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    // Rows with SNO "12" or "13" grey out the taxable value
                                    // column.
                                    if (lst[0].lstG9[i].SNO == "12" || lst[0].lstG9[i].SNO == "13")
                                    {
                                        // Reading SNO at indexes 0 to 3 means each present month's
                                        // lstG9 needs at least four items, even though none of its
                                        // values are written. Rows whose SNO is exactly "12" or
                                        // "13" grey the Taxable Value cell, which is E for April.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                }
                            }
                            // After twelve months the offset is 60, which places the annual values
                            // in BM to BQ.
                            iMonthlyIndex += 5;
                        }

                        // Annual rows are placed by index, and each one moves iLastRow, so the
                        // number of gvPTV10 rows decides where table 14 begins.
                        for (int i = 0; i < lstGSTR9.gvPTV10.Count; i++)
                        {
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTV10[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTV10[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // As in table 9, annual values go in as strings.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTV10[i].TaxableValue);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTV10[i].CGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTV10[i].SGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTV10[i].IGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTV10[i].Cess);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            // This is the same SNO rule as in the month loop, greying BM on rows
                            // "12" and "13".
                            if (lstGSTR9.gvPTV10[i].SNO == "12" || lstGSTR9.gvPTV10[i].SNO == "13")
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            iLastRow = iRow + i;
                        }

                    }

                    // Table 14 starts right below table 10's last annual row, or below table 10's
                    // headings when there were none.
                    iRow = iLastRow + 1;

                    wsFinalView.Range("C" + iRow.ToString()).Value = "14";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The banner ends at AD because table 14 uses two-column groups. 5 + 2×12 + 1
                    // = 30, which is AD.
                    wsFinalView.Range("D" + iRow.ToString() + ":AD" + iRow.ToString()).Merge();
                    // Table 14's sub-heading spans D to AD, matching its two-column groups.
                    wsFinalView.Range("D" + iRow.ToString() + ":AD" + iRow.ToString()).Value = "Differential tax paid on account of declaration in 10 & 11 above";
                    wsFinalView.Range("D" + iRow.ToString() + ":AD" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow skips the caption row and moves to the heading row.
                    iRow += 2;

                    for (int i = 0; i <= 12; i++)
                    {
                        // Each caption covers two columns: E:F for i = 0 and AC:AD for i = 12.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (2 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(6 + (2 * i)) + (iRow - 1).ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // Each group has only Payable and Paid.
                        wsFinalView.Cell(iRow, 5 + (2 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (2 * i)).Value = "Payable";

                        wsFinalView.Cell(iRow, 6 + (2 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (2 * i)).Value = "Paid";

                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lst14 skips the annual rows.
                    if (lstData.lst14!= null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst14.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Five formatted but empty rows per month for table 14. Payable
                                // and Paid values appear only in the annual group, at offset 24.
                                for (int i = 0; i < 5; i++)
                                {
                                    // For April, E and F of five rows get borders and the number
                                    // format. The second month moves to G and H.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                                }
                            }
                            // After twelve months the offset is 24, so the annual Payable and Paid
                            // go to AC and AD.
                            iMonthlyIndex += 2;
                        }

                        // Serials, descriptions and both figures come from gvPTV14 and are placed
                        // by index.
                        for (int i = 0; i < lstGSTR9.gvPTV14.Count; i++)
                        {
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTV14[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTV14[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // Payable and Paid go in as strings.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTV14[i].Payable);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTV14[i].Paid);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            iLastRow = iRow + i;
                        }

                    }

                    // Pt. VI begins one row after table 14 ends.
                    iRow = iLastRow + 1;
                    wsFinalView.Range("C" + iRow.ToString()).Value = "Pt.VI";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The Pt. VI banner spans D to CQ, wide enough for table 15's seven-column
                    // groups.
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Value = "Other Information";
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Style.Font.Bold = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Style.Alignment.WrapText = true;
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // Table 15's serial goes on the next row, directly below the part banner.
                    iRow = iRow + 1;
                    wsFinalView.Range("C" + iRow.ToString()).Value = "15";
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + iRow.ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Table 15's sub-heading also spans D to CQ.
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).Value = "Particulars of Demands and Refunds";
                    wsFinalView.Range("D" + iRow.ToString() + ":CQ" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    iRow += 2;
                    // The seven headings of each group run from 5 + 7i to 11 + 7i.
                    for (int i = 0; i <= 12; i++)
                    {
                        // Groups are seven columns wide: four tax heads plus Interest, Penalty and
                        // late fee. i = 12 ends at column 95, which is CQ, matching the banner.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (7 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(11 + (7 * i)) + (iRow - 1).ToString();
                        // For i = 0 the caption spans E to K, and for i = 1 it spans L to R.
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (7 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 6 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (7 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 7 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (7 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 8 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (7 * i)).Value = "Cess";

                        wsFinalView.Cell(iRow, 9 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (7 * i)).Value = "Interest";

                        wsFinalView.Cell(iRow, 10 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 10 + (7 * i)).Value = "Penalty";

                        wsFinalView.Cell(iRow, 11 + (7 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 11 + (7 * i)).Value = "late fee/Others";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lst15 skips the annual rows.
                    if (lstData.lst15 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst15.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Seven formatted but empty rows per month for table 15.
                                for (int i = 0; i < 7; i++)
                                {
                                    // For April, E to K of seven rows get borders and the number
                                    // format but no values.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";
                                    // The first four rows grey out Interest, Penalty and late fee,
                                    // leaving only the tax heads.
                                    switch (i)
                                    {
                                        // Rows 0 to 3 grey +9 to +11. For April these are I, J and
                                        // K, the Interest, Penalty and late fee columns.
                                        case 0: case 1: case 2: case 3:
                                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                            break;
                                    }

                                }
                            }
                            // After twelve months the offset is 84, so the annual group writes to
                            // columns 89 to 95, CK to CQ.
                            iMonthlyIndex += 7;
                        }

                        // gvPTVI15 supplies serials, descriptions and all seven figures, placed by
                        // index from the first data row.
                        for (int i = 0; i < lstGSTR9.gvPTVI15.Count; i++)
                        {
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            // All seven annual figures go in as strings.
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].CGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].SGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].IGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].Cess);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].Interest);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].Penalty);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Value = Convert.ToString(lstGSTR9.gvPTVI15[i].latefeeOthers);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";

                            switch (i)
                            {
                                // This is the same shading as in the month loop. It greys CO to CQ
                                // for the first four annual rows.
                                case 0: case 1: case 2: case 3:
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    break;
                            }

                            iLastRow = iRow + i;
                        }
                    }
                    // Table 16 starts right after table 15's last annual row.
                    iRow = iLastRow + 1;
                    wsFinalView.Range("C" + (iRow).ToString()).Value = "16";
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Its sub-heading spans D to BQ, for the five-column groups.
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).Value = "Information on supplies received from composition taxpayers, deemed supply under section 143 and goods sent on approval basis";
                    wsFinalView.Range("D" + iRow.ToString() + ":BQ" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    iRow += 2;
                    // Table 16 uses the five-column layout again, with Taxable Value first.
                    for (int i = 0; i <= 12; i++)
                    {
                        sColumnRange = BL_General.GetExcelColumnName(5 + (5 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + (iRow - 1).ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (5 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 6 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (5 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 7 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (5 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 8 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (5 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 9 + (5 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (5 * i)).Value = "Cess";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;

                    // A null lst16 skips the annual rows.
                    if (lstData.lst16 != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst16.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Each present month writes three rows, so its lstG9 needs at
                                // least three items.
                                for (int i = 0; i < 3; i++)
                                {
                                    // In table 16's month loop only the taxable value is written
                                    // per month. The tax columns are formatted but stay empty.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lst[0].lstG9[i].TaxableValue);
                                    // The Taxable Value is converted to a string and goes to E for
                                    // April.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";
                                    // The first row of table 16 greys out every tax column.
                                    if (i == 0)
                                    {
                                        // For April, the greyed cells of row 0 are F to I.
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    }
                                }
                            }
                            // After twelve months the offset is 60, so the annual group writes to
                            // BM:BQ.
                            iMonthlyIndex += 5;
                        }

                        // gvPTVI16 provides serials, descriptions and all five annual values,
                        // placed by index.
                        for (int i = 0; i < lstGSTR9.gvPTVI16.Count; i++)
                        {
                            wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].SNO);
                            wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                            wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].Description);
                            wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, 4).Style.Alignment.WrapText = true;

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].TaxableValue);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].CGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].SGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].IGST);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTVI16[i].Cess);
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                            // Row 0 of the annual group is greyed across BN to BQ.
                            if (i == 0)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            }
                            iLastRow = iRow + i;
                        }
                    }

                    // Table 17 starts right after table 16's last annual row.
                    iRow = iLastRow + 1;
                    wsFinalView.Range("C" + (iRow).ToString()).Value = "17";
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The banner ends at DO because the goods-code groups are nine columns wide
                    // and start at C. 3 + 9×12 + 8 = 119, which is DO.
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).Merge();
                    // The sub-heading spans D to DO, for the nine-column goods-code groups.
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).Value = "HSN Wise Summary of outward supplies";
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow moves to the heading row.
                    iRow += 2;
                    //HSN HEADER
                    for (int i = 0; i <= 12; i++)
                    {
                        // These groups start at column C and cover the serial and description
                        // columns too. So the goods-code tables have no description column of
                        // their own.
                        sColumnRange = BL_General.GetExcelColumnName(3 + (9 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(11 + (9 * i)) + (iRow - 1).ToString();
                        // For i = 0 the caption spans C to K, covering the serial and description
                        // columns. For i = 12 it spans DG to DO.
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // Each group's headings run from 3 + 9i to 11 + 9i. No separate
                        // Description heading is written for this table.
                        wsFinalView.Cell(iRow, 3 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 3 + (9 * i)).Value = "HSN Code";

                        wsFinalView.Cell(iRow, 4 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 4 + (9 * i)).Value = "UQC";

                        wsFinalView.Cell(iRow, 5 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (9 * i)).Value = "Total Quantity";

                        wsFinalView.Cell(iRow, 6 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (9 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 7 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (9 * i)).Value = "Rate of Tax";

                        wsFinalView.Cell(iRow, 8 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (9 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 9 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (9 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 10 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 10 + (9 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 11 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 11 + (9 * i)).Value = "Cess";
                    }

                    // Data starts below the headings, and iLastRow starts at the heading row.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lstHSNOutward skips only the month rows. The annual rows below have
                    // their own null check on gvPTVI17.
                    if (lstData.lstHSNOutward != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lstHSNOutward.Where(x => x.sMonth == sMonth).ToList();

                            // Only the first entry per month key is used.
                            if (lst.Count > 0)
                            {
                                // Unlike the fixed-size tables, each month writes as many rows as
                                // its lstG9 holds, so months can differ in length.
                                for (int i = 0; i < lst[0].lstG9.Count; i++)
                                {
                                    // For April the goods code lands in column C and the UQC in D.
                                    // These cells share columns with the serials and descriptions
                                    // of the other tables.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Value = Convert.ToString(lst[0].lstG9[i].HSNCode);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Value = Convert.ToString(lst[0].lstG9[i].UQC);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    // Total Quantity gets borders but no number format, and so do
                                    // the code and UQC cells.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lst[0].lstG9[i].TotalQuantity);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lst[0].lstG9[i].TaxableValue);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                                    // Rate of Tax gets the same "#,##0.00" format as the money
                                    // columns, so a rate of 18 shows as 18.00.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lst[0].lstG9[i].RateofTax);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lst[0].lstG9[i].CGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lst[0].lstG9[i].SGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lst[0].lstG9[i].IGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Value = Convert.ToString(lst[0].lstG9[i].Cess);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";
                                }
                            }
                            // The step is 9, the width of a goods-code group. After twelve months
                            // the offset is 108, which puts the annual rows at columns 111..119.
                            iMonthlyIndex += 9;
                        }
                    }
                    // Only these annual rows move iLastRow forward. With a null or empty gvPTVI17,
                    // table 18 starts right after the table 17 heading row.
                    if (lstGSTR9.gvPTVI17 != null)
                    {
                        // After a full month loop the offset is 108, and the annual rows fill
                        // columns 111 to 119, DG to DO.
                        if (lstGSTR9.gvPTVI17.Count > 0)
                        {
                            for (int i = 0; i < lstGSTR9.gvPTVI17.Count; i++)
                            {
                                // Annual rows are placed by index from the first data row,
                                // whatever the number of rows any month wrote.
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].HSNCode);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].UQC);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].TotalQuantity);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].TaxableValue);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].RateofTax);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].CGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].SGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].IGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Value = Convert.ToString(lstGSTR9.gvPTVI17[i].Cess);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";

                                iLastRow = iRow + i;
                            }

                        }
                    }

                    // Table 18 starts right after table 17's last annual row.
                    iRow = iLastRow + 1;
                    wsFinalView.Range("C" + (iRow).ToString()).Value = "18";
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The sub-heading spans D to DO, matching table 17.
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).Value = "HSN Wise Summary of Inward supplies";
                    wsFinalView.Range("D" + iRow.ToString() + ":DO" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow moves to the heading row.
                    iRow += 2;
                    // The caption row is stored once here and used by every group below.
                    int iMyRowIndex = iRow - 1;
                    //HSN HEADER
                    for (int i = 0; i <= 12; i++)
                    {
                        // These are the same nine-column captions as in table 17: C to K for i =
                        // 0.
                        sColumnRange = BL_General.GetExcelColumnName(3 + (9 * i)) + iMyRowIndex.ToString() + ":" + BL_General.GetExcelColumnName(11 + (9 * i)) + iMyRowIndex.ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        // The headings repeat table 17's nine texts in each group.
                        wsFinalView.Cell(iRow, 3 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 3 + (9 * i)).Value = "HSN Code";

                        wsFinalView.Cell(iRow, 4 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 4 + (9 * i)).Value = "UQC";

                        wsFinalView.Cell(iRow, 5 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (9 * i)).Value = "Total Quantity";

                        wsFinalView.Cell(iRow, 6 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (9 * i)).Value = "Taxable Value";

                        wsFinalView.Cell(iRow, 7 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 7 + (9 * i)).Value = "Rate of Tax";

                        wsFinalView.Cell(iRow, 8 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 8 + (9 * i)).Value = "Central Tax";

                        wsFinalView.Cell(iRow, 9 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 9 + (9 * i)).Value = "StateTax /UT Tax";

                        wsFinalView.Cell(iRow, 10 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 10 + (9 * i)).Value = "Integrated Tax";

                        wsFinalView.Cell(iRow, 11 + (9 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 11 + (9 * i)).Value = "Cess";
                    }
                    // Data starts below the headings, and iLastRow starts at the heading row.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lstHSNInward skips only the month rows.
                    if (lstData.lstHSNInward != null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lstHSNInward.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // The number of rows for each month follows that month's lstG9
                                // count.
                                for (int i = 0; i < lst[0].lstG9.Count; i++)
                                {
                                    // April's goods code goes in column C.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Value = Convert.ToString(lst[0].lstG9[i].HSNCode);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Value = Convert.ToString(lst[0].lstG9[i].UQC);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lst[0].lstG9[i].TotalQuantity);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lst[0].lstG9[i].TaxableValue);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lst[0].lstG9[i].RateofTax);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lst[0].lstG9[i].CGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lst[0].lstG9[i].SGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lst[0].lstG9[i].IGST);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Value = Convert.ToString(lst[0].lstG9[i].Cess);
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";
                                }
                            }
                            // The step is 9 per month, so after twelve months the offset is 108.
                            iMonthlyIndex += 9;
                        }
                    }

                    // As in table 17, only the annual list decides where table 19 begins.
                    if (lstGSTR9.gvPTVI18 != null)
                    {
                        if (lstGSTR9.gvPTVI18.Count > 0)
                        {
                            // Annual rows from gvPTVI18 fill DG to DO and are placed by index.
                            for (int i = 0; i < lstGSTR9.gvPTVI18.Count; i++)
                            {
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].HSNCode);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].UQC);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].TotalQuantity);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].TaxableValue);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].RateofTax);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 7).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].CGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 8).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].SGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 9).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].IGST);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 10).Style.NumberFormat.Format = "#,##0.00";

                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Value = Convert.ToString(lstGSTR9.gvPTVI18[i].Cess);
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                wsFinalView.Cell(iRow + i, iMonthlyIndex + 11).Style.NumberFormat.Format = "#,##0.00";

                                iLastRow = iRow + i;
                            }

                        }
                    }

                    // Table 19 starts right after table 18's last annual row.
                    iRow = iLastRow + 1;
                    wsFinalView.Range("C" + (iRow).ToString()).Value = "19";
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Its sub-heading spans D to BD.
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Merge();
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).Value = "Late fee payable and paid";
                    wsFinalView.Range("D" + iRow.ToString() + ":BD" + iRow.ToString()).AddToNamed("TBlSubHeading");
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Value = "";
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    wsFinalView.Range("C" + (iRow + 1).ToString()).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // iRow moves to the heading row.
                    iRow += 2;
                    for (int i = 0; i <= 12; i++)
                    {
                        // The captions are two columns wide: E:F for i = 0 and AC:AD for i = 12,
                        // as in table 14.
                        sColumnRange = BL_General.GetExcelColumnName(5 + (2 * i)) + (iRow - 1).ToString() + ":" + BL_General.GetExcelColumnName(6 + (2 * i)) + (iRow - 1).ToString();
                        wsFinalView.Range(sColumnRange).Merge();
                        wsFinalView.Range(sColumnRange).Value = Enum.GetName(typeof(G9Month), i);
                        wsFinalView.Range(sColumnRange).AddToNamed("TBLMonths");

                        wsFinalView.Cell(iRow, 5 + (2 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 5 + (2 * i)).Value = "Payable";

                        wsFinalView.Cell(iRow, 6 + (2 * i)).AddToNamed("TableHeadings");
                        wsFinalView.Cell(iRow, 6 + (2 * i)).Value = "Paid";
                    }
                    wsFinalView.Cell(iRow, 3).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).AddToNamed("TableHeadings");
                    wsFinalView.Cell(iRow, 4).Value = "Description";
                    // Data starts below the headings.
                    iRow = iRow + 1; iMonthlyIndex = 0;
                    iLastRow = iRow - 1;
                    // A null lst19 skips only the month formatting.
                    if (lstData.lst19!= null)
                    {
                        for (int m = 4; m < 16; m++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(m);
                            //filter the list based on month
                            List<GSTR9DGV> lst = lstData.lst19.Where(x => x.sMonth == sMonth).ToList();

                            if (lst.Count > 0)
                            {
                                // Two formatted but empty rows per month for table 19.
                                for (int i = 0; i < 2; i++)
                                {
                                    // For April, E and F of two rows get borders and the number
                                    // format.
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                                }

                            }
                            // After twelve months the offset is 24, so the annual Payable and Paid
                            // land in AC and AD.
                            iMonthlyIndex += 2;
                        }
                    }
                    // Unlike the other annual loops, this one sits outside the null check, so
                    // gvPTVI19 is read even when lstData.lst19 is null. Both late-fee columns of
                    // the annual group are greyed.
                    for (int i = 0; i < lstGSTR9.gvPTVI19.Count; i++)
                    {

                        // Annual serials come from gvPTVI19, on rows placed by index.
                        wsFinalView.Cell(iRow + i, 3).Value = Convert.ToString(lstGSTR9.gvPTVI19[i].SNO);
                        wsFinalView.Cell(iRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // The description here gets borders but no WrapText, unlike the other
                        // tables.
                        wsFinalView.Cell(iRow + i, 4).Value = Convert.ToString(lstGSTR9.gvPTVI19[i].Description);
                        wsFinalView.Cell(iRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // Payable goes in AC as a string and is greyed.
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Value = Convert.ToString(lstGSTR9.gvPTVI19[i].Payable);
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.NumberFormat.Format = "#,##0.00";
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 5).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Value = Convert.ToString(lstGSTR9.gvPTVI19[i].Paid);
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.NumberFormat.Format = "#,##0.00";
                        wsFinalView.Cell(iRow + i, iMonthlyIndex + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        iLastRow = iRow + i;
                    }

                    //Default Heading Cell Format
                    IXLStyle styleHeader = xlWorkBook.Style;
                    // The heading style starts from xlWorkBook.Style and is changed one property
                    // at a time before it is assigned. All heading loops run for every block,
                    // whatever the data, so "TableHeadings", "TBLMonths" and "TBlSubHeading"
                    // always exist by the time they are looked up.
                    styleHeader.Font.Bold = true;
                    styleHeader.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                    styleHeader.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    styleHeader.Border.TopBorder = XLBorderStyleValues.Thin;
                    styleHeader.Border.BottomBorder = XLBorderStyleValues.Thin;
                    styleHeader.Border.LeftBorder = XLBorderStyleValues.Thin;
                    styleHeader.Border.RightBorder = XLBorderStyleValues.Thin;
                    // Column headings get bold, left-aligned text with thin borders on all four
                    // sides.
                    xlWorkBook.NamedRanges.NamedRange("TableHeadings").Ranges.Style = styleHeader;

                    //Month heading cell format
                    IXLStyle styleTBlHighlight = xlWorkBook.Style;
                    // The month style also begins from xlWorkBook.Style. It differs from the
                    // header style by centred and wrapped text.
                    styleTBlHighlight = xlWorkBook.Style;
                    styleTBlHighlight.Font.Bold = true;
                    styleTBlHighlight.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    styleTBlHighlight.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    styleTBlHighlight.Border.TopBorder = XLBorderStyleValues.Thin;
                    styleTBlHighlight.Border.BottomBorder = XLBorderStyleValues.Thin;
                    styleTBlHighlight.Border.LeftBorder = XLBorderStyleValues.Thin;
                    styleTBlHighlight.Border.RightBorder = XLBorderStyleValues.Thin;
                    styleTBlHighlight.Alignment.WrapText = true;
                    // Month captions are bold, centred and wrapped, so long month names fit inside
                    // their merged group.
                    xlWorkBook.NamedRanges.NamedRange("TBLMonths").Ranges.Style = styleTBlHighlight;

                    //Default Sub Heading Cell Format
                    IXLStyle styleSubHeader = xlWorkBook.Style;
                    // The sub-heading style adds wrapping, a dark blue fill and a white font to
                    // bold, centred text with thin borders.
                    styleSubHeader.Font.Bold = true;
                    styleSubHeader.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    styleSubHeader.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    styleSubHeader.Border.TopBorder = XLBorderStyleValues.Thin;
                    styleSubHeader.Border.BottomBorder = XLBorderStyleValues.Thin;
                    styleSubHeader.Border.LeftBorder = XLBorderStyleValues.Thin;
                    styleSubHeader.Border.RightBorder = XLBorderStyleValues.Thin;
                    styleSubHeader.Alignment.WrapText = true;
                    styleSubHeader.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                    styleSubHeader.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                    // Sub-headings get white bold text on the same dark blue as the "Basic
                    // Details" band.
                    xlWorkBook.NamedRanges.NamedRange("TBlSubHeading").Ranges.Style = styleSubHeader;
                    // Save Data In the Excel Worksheet

                    MemoryStream memStream = new MemoryStream();
                    // The file is written only here. Any earlier exception means nothing is saved.
                    xlWorkBook.SaveAs(sFileName);
                }
            }
            catch (Exception ex)
            {
                // Only the message text is logged, with a timestamp and the method name. The
                // caller sees just the false return value.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] UploadDataToExcelTemplateMonthlyClosedXml :" + ex.Message);
                // Any exception lands here, whether it came from building the sheet or from
                // SaveAs, and the caller sees only false.
                bRetVal = false;
            }
            return bRetVal;
        }
    }
}
