using System;
using System.Linq;
using ClosedXML.Excel;
using System.IO;
using DradeVel.DataStructs;
using System.Data;
using DradeVel.BL;
using Focus.Common.DataStructs;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        /// <summary>
        /// Builds the annual return workbook in one pass and returns the saved file's path, or null
        /// if any step throws. Each table below follows one layout: column C holds the serial
        /// number and column D the description. Columns from E onward hold 17 column groups: twelve
        /// months, four quarters and one year-total group. The monthly loops write groups 0 to 15,
        /// and the totals loop writes group 16 at a fixed column offset.
        /// </summary>
        public string UploadDataToExcelTemplateMonthlyClosedXml(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY,
            string sFileName, string FromDate, string Todate, GSTR9ADataListM lstData, LstGSTR9A lstGSTR9A)
        {
            // Stays empty until the file has been saved, so a successful return always carries a
            // path.
            string sFilepath = string.Empty;

            // Any exception from building or saving is caught below, logged and turned into a null
            // return, so callers must check for null before opening the file.
            try
            {
                // The workbook exists only in memory until SaveAs near the end. Every merge,
                // value, style and named-range membership below is added to this one object in
                // place.
                XLWorkbook wb = new XLWorkbook();
                // Reused by every header loop to hold the A1 address of one merged month title. It
                // is rebuilt on each iteration, so its value between tables does not matter.
                string cellrange = string.Empty;
                // DTrow is the sub-header row of the table being built, row is its first data row,
                // and col is the column offset of the current month group within that table. All
                // three are reset at the start of every table.
                int DTrow = 7, row = 0, col = 0;
                // Marks the second pass of the do-while loops, which writes the quarter group that
                // follows a quarter's last month.
                bool IsQuarter = false;
                // All tables share this one sheet and sit one below another at fixed row numbers.
                // Each table's row constants therefore depend on how many rows the tables above it
                // take up.
                var ws1 = wb.Worksheets.Add("Sheet1");

                // C4:M4 holds the title, and C5:M5 is merged as an empty band beneath it. Nothing
                // later in the method writes to row 5.
                ws1.Range("C4:M4").Merge();
                ws1.Range("C5:M5").Merge();
                ws1.Range("C4:M4").Value = "GSTR 9A";
                // The 22-point font, centring and thin borders are set on the whole C4:M4 range,
                // so the title reads as one boxed banner across columns C to M.
                ws1.Range("C4:M4").Style.Font.SetFontSize(22);
                ws1.Range("C4:M4").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("C4:M4").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                ws1.Range("C4:M4").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C4:M4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                /**************************PART-I**************************/
                ws1.Range("C7").Value = "Pt. I";
                // Column C carries the part and table markers. Each one sits beside its merged
                // heading in D, and these single cells get their own thin box.
                ws1.Range("C7").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C7").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // The column-wide font for D is set first. The Basic Details banner in D7 is
                // styled afterwards, so those cells end up in Cambria 16 rather than Calibri 11,
                // because the later setting on the same cells is the one that stays.
                ws1.Column("D").Style.Font.FontName = "Calibri";
                ws1.Column("D").Style.Font.FontSize = 11;
                // Only D, E, F, G, H and K get explicit widths, with D at 60 to fit the long
                // descriptions. Every other column, including all month-group columns past K,
                // keeps the sheet's default width.
                ws1.Columns("D").Width = 60;
                ws1.Columns("E").Width = 16;
                ws1.Columns("F").Width = 11;
                ws1.Columns("G").Width = 16;
                ws1.Columns("H").Width = 14;
                ws1.Columns("K").Width = 16;
                // Rows 7 to 13 form the Basic Details block. Its label cells use column D, and the
                // values sit in merged cells from E to M.
                ws1.Range("D" + DTrow + ":H" + DTrow).Merge();
                ws1.Range("D" + DTrow + ":H" + DTrow).Value = "Basic Details";
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Font.FontName = "Cambria";
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Font.FontSize = 16;
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                ws1.Range("D" + DTrow + ":H" + DTrow).Style.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                // I7:M7 is merged and filled but gets no value, so it only extends the banner's
                // colour to the right.
                ws1.Range("I" + DTrow + ":M" + DTrow).Merge();
                ws1.Range("I" + DTrow + ":M" + DTrow).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");

                // Rows 8 to 13 all follow one pattern: the serial in C, the label in D and the
                // value in a merged E:M cell, each with thin borders.
                ws1.Range("C8").Value = "1";
                ws1.Range("C8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D8").Value = "Financial Year";
                ws1.Range("D8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E8:M8").Merge();
                // sYear is written exactly as passed, with no parsing or reformatting, so whatever
                // text the caller supplies is what the cell shows.
                ws1.Range("E8:M8").Value = sYear;
                ws1.Range("E8:M8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E8:M8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws1.Range("C9").Value = "2";
                ws1.Range("C9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D9").Value = "GSTIN";
                ws1.Range("D9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E9:M9").Merge();
                // The GSTIN is written as passed, like the legal name below. No check on its
                // content happens in this method.
                ws1.Range("E9:M9").Value = sPrefGSTIN;
                ws1.Range("E9:M9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E9:M9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The serials in column C are written as strings such as "1", "3A" and "3B", so
                // this column holds text rather than numbers.
                ws1.Range("C10").Value = "3A";
                ws1.Range("C10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D10").Value = "Legal Name";
                // Adds D10 to the named range "BorderStyle", which gets no style later in this
                // method. This makes D10 the only label in the block without the explicit thin
                // borders the other labels receive.
                ws1.Range("D10").AddToNamed("BorderStyle");
                ws1.Range("E10:M10").Merge();
                ws1.Range("E10:M10").Value = sLegalNameCompanyName;
                ws1.Range("E10:M10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E10:M10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws1.Range("C11").Value = "3B";
                ws1.Range("C11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D11").Value = "Trade Name (if any)";
                ws1.Range("D11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // The trade-name cell is merged and boxed but never given a value, so row 11
                // always shows an empty value area.
                ws1.Range("E11:M11").Merge();
                ws1.Range("E11:M11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E11:M11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws1.Range("C12").Value = "4";
                ws1.Range("C12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D12").Value = "Period of composition scheme during the year (From ---- To ----)";
                ws1.Range("D12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // FromDate and Todate are used as plain strings. If either is null, Replace
                // throws, and the method goes to the catch block and returns null.
                ws1.Range("E12:M12").Merge();
                // Each "/" in the two dates becomes "-". The cell shows the two dates joined by "
                // To ".
                ws1.Range("E12:M12").Value = FromDate.Replace("/", "-") + " To " + Todate.Replace("/", "-");
                ws1.Range("E12:M12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E12:M12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                
                ws1.Range("C13").Value = "5";
                ws1.Range("C13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D13").Value = "Aggregate Turnover of Previous Financial Year";
                ws1.Range("D13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Each value row merges E:M into one nine-column cell, so the basic details stay
                // the same width however wide the later tables grow.
                ws1.Range("E13:M13").Merge();
                // Invariant culture with "F02" always gives two decimals with a dot separator,
                // whatever the server culture. For example, 1234567.5 becomes "1234567.50".
                ws1.Range("E13:M13").Value = fAggregateTurnOverLFY.ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
                ws1.Range("E13:M13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("E13:M13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Left alignment keeps the turnover figure next to its label instead of centred
                // across the nine merged columns.
                ws1.Range("E13:M13").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                ws1.Range("E13:M13").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                ws1.Range("E13:M13").Style.NumberFormat.Format = "#,##0.00";
                /**************************PART-I**************************/

                ws1.Column("C").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Column("C").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                // Part II starts at row 15. Row 14 is left empty as a gap below the basic details.
                ws1.Range("C15").Value = "Pt. II";
                ws1.Range("C15").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C15").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D15:DB15 spans the full width of table 6. Column E is 5, and table 6 has 17
                // groups of 6 columns, so the last column is 5 + 6*16 + 5 = 106, which is DB.
                ws1.Range("D15:DB15").Merge();
                ws1.Range("D15:DB15").Value = "Details of outward and inward supplies declared in returns filed during the financial year";
                // Bold, wrapped text on a green fill marks the part-level banners (Pt. II to Pt.
                // V). Numbered tables are instead added to TBlSubHeading and get the dark-blue
                // look at the end.
                ws1.Range("D15:DB15").Style.Font.Bold = true;
                ws1.Range("D15:DB15").Style.Alignment.WrapText = true;
                ws1.Range("D15:DB15").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws1.Range("D15:DB15").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("D15:DB15").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                /**************************PART-II**************************/
                ws1.Range("C16").Value = "6";
                ws1.Range("C16").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C16").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D16:DB16").Merge();
                ws1.Range("D16:DB16").Value = "Details of Outward supplies on which tax is payable as declared in returns filed during the financial year";
                // Membership in "TBlSubHeading" is only a marker here. The dark fill and white
                // bold text are applied at the end, once every range has been added.
                ws1.Range("D16:DB16").AddToNamed("TBlSubHeading");
                // C17 is blank but boxed, so column C keeps a continuous border beside the
                // month-title row.
                ws1.Range("C17").Value = "";
                ws1.Range("C17").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C17").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Table 6 uses row 17 for the month titles and row 18 for the column sub-headers.
                // DTrow points at row 18, while row 17 is written as a literal in the range
                // address below.
                DTrow = 18;
                // The loop runs from 0 to 16, which gives 17 header groups, one per G9AMonth name
                // by index. Group i starts at column 5 + 6*i. For example, group 16 covers columns
                // 101 to 106.
                for (int i = 0; i <= 16; i++)
                {
                    // Builds an A1 range such as "E17:J17" for i = 0. GetExcelColumnName turns a
                    // 1-based column number into its letters.
                    cellrange = BL_General.GetExcelColumnName(5 + (6 * i)) + 17 + ":" + BL_General.GetExcelColumnName(10 + (6 * i)) + 17;

                    // The range is merged before its value is set and before it joins TBLMonths.
                    // The title and the later style therefore treat the six-column block as one
                    // unit.
                    ws1.Range(cellrange).Merge();
                    // The header text depends only on the order of G9AMonth values by index. It
                    // has to match the order in which the data loop below writes groups. If the
                    // enum order changes, headers and data no longer line up.
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    // The whole merged range, not just its first cell, is added to TBLMonths. This
                    // is how each title later gets bold, centred, wrapped text with borders.
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    // Every cell added to "TableHeadings" is styled together near the end of the
                    // method. Adding a cell after that point would leave it unstyled.
                    ws1.Cell(DTrow, 5 + (6 * i)).AddToNamed("TableHeadings");
                    // Each sub-header's column is the group start plus an offset of 0 to 5. For
                    // example, group 1 starts at column 11, so Turnover goes in K and Cess in P
                    // (16).
                    ws1.Cell(DTrow, 5 + (6 * i)).Value = "Turnover";
                    ws1.Cell(DTrow, 6 + (6 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (6 * i)).Value = "Rate of Tax";
                    ws1.Cell(DTrow, 7 + (6 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 7 + (6 * i)).Value = "Central Tax";
                    ws1.Cell(DTrow, 8 + (6 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 8 + (6 * i)).Value = "State / UT Tax";
                    ws1.Cell(DTrow, 9 + (6 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 9 + (6 * i)).Value = "Integrated tax";
                    ws1.Cell(DTrow, 10 + (6 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 10 + (6 * i)).Value = "Cess";
                }

                // C18 and D18 also join TableHeadings, so the serial and Description columns get
                // the same bold, boxed style as the numeric sub-headers. C18 itself is never given
                // a value.
                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");

                ws1.Cell(DTrow, 4).Value = "Description";

                // Table 6 data starts at row 19, one row below the sub-header at row 18. Its three
                // data rows are rows 19, 20 and 21.
                row = 19;
                // col is an offset from the first group's start, not an absolute column. A cell's
                // column is col + 5 plus its offset in the group, so col 0 places the first
                // group's Turnover in E.
                col = 0;
                // IsQuarter is reset here and again for every month. A true value left over from
                // an earlier table therefore cannot make the first pass look like a quarter pass.
                IsQuarter = false;
                // If lst6 is null, the whole table stays empty, including the year totals and the
                // serial and description columns, because those are written inside this block too.
                if (lstData.lst6 != null)
                {
                    // i runs from 4 to 15, and cases 13 to 15 fold back to 1 to 3. This gives the
                    // month order 4 through 12 followed by 1, 2 and 3, so the year starts in month
                    // 4 and ends in month 3.
                    for (int i = 4; i < 16; i++)
                    {
                        // val starts equal to i. For i from 4 to 12 it stays unchanged, and only
                        // the three cases below fold it back. For example, i = 14 gives val = 2.
                        int val = i;
                        switch (i)
                        {
                            case 13: val = 1; break;
                            case 14: val = 2; break;
                            case 15: val = 3; break;
                        }

                        // The month key comes from GetMonthFromApr and is compared with sMonth. A
                        // month with no matching entry leaves its group blank, but col still moves
                        // on, so later months stay in their own columns.
                        string Month = objBLGen.GetMonthFromApr(val);
                        // The reset at each month is what makes the do-while run only once for
                        // ordinary months. With IsQuarter false and val not 3, 6, 9 or 12, the
                        // while test fails after the first pass.
                        IsQuarter = false;
                        // The first pass writes the month. If val is 3, 6, 9 or 12, a second pass
                        // writes the quarter keyed "Q" + val into the next group. For example,
                        // after month 6 comes group "Q6". The full order is 4, 5, 6, Q6, 7, 8, 9,
                        // Q9, 10, 11, 12, Q12, 1, 2, 3, Q3, which makes 16 groups.
                        do
                        {
                            // Only the first entry with a matching sMonth is used, so any
                            // duplicates for the same month are ignored.
                            var value6 = lstData.lst6.Where(x => x.sMonth == Month).ToList();
                            // ToList runs the filter straight away. Reassigning Month to the
                            // quarter key further down therefore affects only the filter on the
                            // next pass, not this list.
                            if (value6.Count > 0)
                            {
                                // Assumes each matching entry's lstG9A holds at least three items.
                                // A shorter list throws here, and the whole export returns null.
                                for (int j = 0; j < 3; j++)
                                {
                                    // Item j of the matched entry's lstG9A list goes to sheet row
                                    // row + j: item 0 fills row 19, item 1 row 20 and item 2 row
                                    // 21. Columns col+5 to col+8 take turnover, rate, central tax
                                    // and state tax.
                                    ws1.Cell(row + j, col + 5).Value = value6[0].lstG9A[j].Turnover;
                                    ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                                    // The rate gets the same two-decimal format as the amounts, so
                                    // a numeric rate of 18 shows as 18.00.
                                    ws1.Cell(row + j, col + 6).Value = value6[0].lstG9A[j].Rate;
                                    ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 7).Value = value6[0].lstG9A[j].CGST;
                                    ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 8).Value = value6[0].lstG9A[j].SGST;
                                    ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";

                                    // Rows 0 and 1 get a grey fill in the integrated-tax and cess
                                    // columns and no value. Only the third row writes nothing
                                    // there either, but it keeps the plain fill.
                                    if (j == 0 || j == 1)
                                    {
                                        ws1.Cell(row + j, col + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        ws1.Cell(row + j, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                        ws1.Cell(row + j, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                        ws1.Cell(row + j, col + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                        ws1.Cell(row + j, col + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                        ws1.Cell(row + j, col + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    }
                                }
                            }
                            // col advances by the group width (6) on every pass, including months
                            // with no data. This keeps every later group aligned with its header.
                            col = col + 6;

                            // On the quarter pass, IsQuarter is already true, so the loop breaks
                            // instead of checking val again. This limits each month to at most one
                            // quarter group.
                            if (IsQuarter == false)
                            {
                                switch (val)
                                {
                                    case 3:
                                    case 6:
                                    case 9:
                                    case 12:
                                        {
                                            // Month becomes the quarter key, so the next pass
                                            // keeps only entries whose sMonth equals that exact
                                            // string. A quarter with no such entry leaves its
                                            // group blank while col still moves on.
                                            Month = "Q" + val;
                                            IsQuarter = true;
                                        }
                                        break;
                                }
                            }
                            else
                                break;

                        } while (IsQuarter);
                    }

                    // After the 16 month and quarter groups, col is 96, so the year totals land at
                    // columns 101 to 106, which is header group 16. The totals list also supplies
                    // the serial number and description for every row.
                    for (int i = 0; i < lstGSTR9A.gvPTII6.Count; i++)
                    {
                        // This loop has to run after the month walk, because it reuses col where
                        // the walk left it. Running it first would write the totals into group 0.
                        ws1.Cell(row + i, 3).Value = Convert.ToString(lstGSTR9A.gvPTII6[i].SNO);
                        ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, 4).Value = Convert.ToString(lstGSTR9A.gvPTII6[i].Description);
                        ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // The totals fill columns 101 to 104 (CW to CZ) with turnover, rate,
                        // central tax and state tax. As in the month groups, nothing is written to
                        // columns 105 and 106.
                        ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPTII6[i].Turnover;
                        ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        
                        ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPTII6[i].Rate;
                        ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";

                        ws1.Cell(row + i, col + 7).Value = lstGSTR9A.gvPTII6[i].CGST;
                        ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";

                        ws1.Cell(row + i, col + 8).Value = lstGSTR9A.gvPTII6[i].SGST;
                        ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";

                        // Uses the same grey cells as the monthly rows, so the totals group
                        // matches the layout of the month groups.
                        if (i == 0 || i == 1)
                        {
                            ws1.Cell(row + i, col + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws1.Cell(row + i, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws1.Cell(row + i, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                            ws1.Cell(row + i, col + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                            ws1.Cell(row + i, col + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                            ws1.Cell(row + i, col + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        }//if end
                    }//for end
                }//if end

                // Row 21 is table 6's third data row (19 + 2). The peach fill across D to DB sets
                // it apart from the two rows above.
                ws1.Range("D21:DB21").Style.Fill.BackgroundColor = XLColor.FromHtml("#FCE4D6");
                // These borders are set after the data loops and cover all of row 21. They box the
                // integrated-tax and cess cells that the loops leave unbordered on that row, and
                // since the grey cells are on rows 19 and 20, the peach fill never covers them.
                ws1.Range("D21:DB21").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D21:DB21").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                /**************************PART-III**************************/
                ws1.Range("C22").Value = "7";
                ws1.Range("C22").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C22").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Table 7 uses groups 5 columns wide. Its last column is 5 + 5*16 + 4 = 89, which
                // is CK.
                ws1.Range("D22:CK22").Merge();
                ws1.Range("D22:CK22").Value = "Details of inward supplies on which tax is payable on reverse charge basis (net of debit/credit notes) declared in returns filed during the financial year";
                ws1.Range("D22:CK22").AddToNamed("TBlSubHeading");
                // C23 is blank and boxed like C17, which keeps column C bordered beside table 7's
                // month titles.
                ws1.Range("C23").Value = "";
                ws1.Range("C23").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C23").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Table 7 has its month titles in row 23 and its sub-headers in row 24.
                DTrow = 24;
                for (int i = 0; i <= 16; i++)
                {
                    // Group i spans columns 5 + 5*i to 9 + 5*i. For example, group 1 is J to N (10
                    // to 14) and group 16 is CG to CK (85 to 89).
                    cellrange = BL_General.GetExcelColumnName(5 + (5 * i)) + 23 + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + 23;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    // Five sub-headers per group, at offsets 0 to 4 from the group start. Table
                    // 6's rate column is absent here, which is why the groups are one column
                    // narrower.
                    ws1.Cell(DTrow, 5 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (5 * i)).Value = "Taxable Value";
                    ws1.Cell(DTrow, 6 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (5 * i)).Value = "Central Tax";
                    ws1.Cell(DTrow, 7 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 7 + (5 * i)).Value = "State Tax / UT Tax";
                    ws1.Cell(DTrow, 8 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 8 + (5 * i)).Value = "Integrated Tax";
                    ws1.Cell(DTrow, 9 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 9 + (5 * i)).Value = "Cess";
                }
                // As in table 6, C24 and D24 join the heading style, and only D24 gets text.
                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");

                ws1.Cell(DTrow, 4).Value = "Description";

                // Data rows are 25 to 28. The loops below write four rows per group.
                row = 25;
                col = 0;
                // If lst7 is null, both the monthly values and the totals are skipped. Rows 25 to
                // 28 then get nothing but the peach fill and borders on row 28.
                if (lstData.lst7 != null)
                {
                    for (int i = 4; i < 16; i++)
                    {
                        int val = i;
                        switch (i)
                        {
                            case 13: val = 1; break;
                            case 14: val = 2; break;
                            case 15: val = 3; break;
                        }

                        string Month = objBLGen.GetMonthFromApr(val);
                        IsQuarter = false;
                        do
                        {
                            // Same month-then-quarter walk as table 6, with a group width of 5.
                            var value7 = lstData.lst7.Where(x => x.sMonth == Month).ToList();
                            // Item j of lstG9A fills row 25 + j. Unlike table 6, all five columns,
                            // including integrated tax and cess, receive values on every row
                            // except the greyed cells.
                            if (value7.Count > 0)
                            {
                                // Assumes each matching entry's lstG9A holds at least four items.
                                for (int j = 0; j < 4; j++)
                                {
                                    // Convert.ToString stores each value as text rather than as a
                                    // number.
                                    ws1.Cell(row + j, col + 5).Value = Convert.ToString(value7[0].lstG9A[j].TaxableValue);
                                    ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                                    
                                    // On the third row (j == 2), the central and state tax cells
                                    // are greyed and left empty. Their number format and borders
                                    // are still set below.
                                    if (j == 2)
                                        ws1.Cell(row + j, col + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    else
                                        ws1.Cell(row + j, col + 6).Value = Convert.ToString(value7[0].lstG9A[j].CGST);
                                    
                                    ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    
                                    if (j == 2)
                                        ws1.Cell(row + j, col + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    else
                                        ws1.Cell(row + j, col + 7).Value = Convert.ToString(value7[0].lstG9A[j].SGST);

                                    ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    
                                    // Integrated tax and cess are written on every row, including
                                    // row index 2. The grey fill on that row applies only to
                                    // central and state tax.
                                    ws1.Cell(row + j, col + 8).Value = Convert.ToString(value7[0].lstG9A[j].IGST);
                                    ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";

                                    ws1.Cell(row + j, col + 9).Value = Convert.ToString(value7[0].lstG9A[j].Cess);
                                    ws1.Cell(row + j, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 9).Style.NumberFormat.Format = "#,##0.00";
                                }
                            }
                            // 16 groups of 5 leave col at 80 for the totals, so the year group
                            // starts at column 85.
                            col = col + 5;
                            if (IsQuarter == false)
                            {
                                switch (val)
                                {
                                    case 3:
                                    case 6:
                                    case 9:
                                    case 12:
                                        {
                                            Month = "Q" + val;
                                            IsQuarter = true;
                                        }
                                        break;
                                }
                            }
                            else
                                break;

                        } while (IsQuarter);
                    }

                    // Total row i goes to sheet row 25 + i, so a four-entry list covers rows 25 to
                    // 28 and lines up with the monthly rows.
                    for (int i = 0; i < lstGSTR9A.gvPTII7.Count; i++)
                    {
                        ws1.Cell(row + i, 3).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].SNO);
                        ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, 4).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].Description);
                        ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, col + 5).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].TaxableValue);
                        ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";

                        // Row index 2 of the totals is greyed in the same way as row 2 of each
                        // month.
                        if (i == 2)
                            ws1.Cell(row + i, col + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        else
                            ws1.Cell(row + i, col + 6).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].CGST);

                        // As in the monthly rows, the greyed total cells still get the number
                        // format and borders.
                        ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        if (i == 2)
                            ws1.Cell(row + i, col + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        else
                            ws1.Cell(row + i, col + 7).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].SGST);

                        ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // Integrated tax and cess are written for every total row, with no grey
                        // case, matching the monthly groups.
                        ws1.Cell(row + i, col + 8).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].IGST);
                        ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";

                        ws1.Cell(row + i, col + 9).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].Cess);
                        ws1.Cell(row + i, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 9).Style.NumberFormat.Format = "#,##0.00";
                    }//for end
                }//if end

                // Row 28 is table 7's fourth data row (25 + 3) and gets the same peach fill as row
                // 21 in table 6.
                ws1.Range("D28:CK28").Style.Fill.BackgroundColor = XLColor.FromHtml("#FCE4D6");
                // Bordering all of row 28 from D to CK also boxes cells that neither loop reaches
                // on that row, for example the description cell when gvPTII7 has fewer than four
                // entries.
                ws1.Range("D28:CK28").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D28:CK28").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                /**************************PART-IV**************************/
                ws1.Range("C29").Value = "8";
                ws1.Range("C29").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C29").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Table 8 has no separate header rows of its own. Its data starts directly at row
                // 30, under the merged heading in row 29, and it shares table 7's column layout.
                ws1.Range("D29:CK29").Merge();
                ws1.Range("D29:CK29").Value = "Details of tax paid as declared in returns filed during the financial year";
                // Joining TBlSubHeading gives table 8's heading the same dark fill as tables 6 and
                // 7, even though it has no month titles of its own beneath it.
                ws1.Range("D29:CK29").AddToNamed("TBlSubHeading");

                row = 30;
                col = 0;
                // Table 8 writes two rows (30 and 31) per group, with groups 5 columns wide.
                if (lstData.lst8 != null)
                {
                    for (int i = 4; i < 16; i++)
                    {
                        int val = i;
                        switch (i)
                        {
                            case 13: val = 1; break;
                            case 14: val = 2; break;
                            case 15: val = 3; break;
                        }

                        string Month = objBLGen.GetMonthFromApr(val);
                        IsQuarter = false;
                        do
                        {
                            var value8 = lstData.lst8.Where(x => x.sMonth == Month).ToList();
                            // Assumes at least two lstG9A items. Without braces, the if statement
                            // covers only the for loop, so col still advances below even when no
                            // entry matches.
                            if (value8.Count > 0)
                                for (int j = 0; j < 2; j++)
                                {
                                    // Table 8 writes the property values directly, without
                                    // Convert.ToString. Each cell therefore takes the property's
                                    // own type, unlike table 7, which stores text.
                                    ws1.Cell(row + j, col + 5).Value = value8[0].lstG9A[j].TaxableValue;
                                    ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    // Only the first row carries central and state tax. The second
                                    // row greys those two cells.
                                    if (j == 0)
                                        ws1.Cell(row + j, col + 6).Value = value8[0].lstG9A[j].CGST;
                                    else
                                        ws1.Cell(row + j, col + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                                    ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    if (j == 0)
                                        ws1.Cell(row + j, col + 7).Value = value8[0].lstG9A[j].SGST;
                                    else
                                        ws1.Cell(row + j, col + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                                    ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    // Integrated tax and cess are filled on both rows. Only
                                    // central and state tax are limited to the first row.
                                    ws1.Cell(row + j, col + 8).Value = value8[0].lstG9A[j].IGST;
                                    ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                                    ws1.Cell(row + j, col + 9).Value = value8[0].lstG9A[j].Cess;
                                    ws1.Cell(row + j, col + 9).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                }
                            col = col + 5;
                            if (IsQuarter == false)
                            {
                                switch (val)
                                {
                                    case 3:
                                    case 6:
                                    case 9:
                                    case 12:
                                        {
                                            Month = "Q" + val;
                                            IsQuarter = true;
                                        }
                                        break;
                                }
                            }
                            else
                                break;

                        } while (IsQuarter);
                    }

                    // col is 80 here, as in table 7, so the totals go in columns 85 to 89.
                    for (int i = 0; i < lstGSTR9A.gvPTII8.Count; i++)
                    {
                        // Total rows go to 30 + i. A third entry would reach row 32, which is
                        // where the Pt. III banner is written next.
                        ws1.Cell(row + i, 3).Value = lstGSTR9A.gvPTII8[i].SNO;
                        ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPTII8[i].Description;
                        ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // The totals follow the monthly pattern: central and state tax only on the
                        // first total row, and grey cells on the rows after it.
                        ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPTII8[i].TaxableValue;
                        ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        if (i == 0)
                            ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPTII8[i].CGST;
                        else
                            ws1.Cell(row + i, col + 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                        ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        if (i == 0)
                            ws1.Cell(row + i, col + 7).Value = lstGSTR9A.gvPTII8[i].SGST;
                        else
                            ws1.Cell(row + i, col + 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                        ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, col + 8).Value = lstGSTR9A.gvPTII8[i].IGST;
                        ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, col + 9).Value = lstGSTR9A.gvPTII8[i].Cess;
                        ws1.Cell(row + i, col + 9).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }//for end
                }//if end
                /**************************PART-III & IV**************************/

                /**************************PART-V**************************/
                ws1.Range("C32").Value = "Pt. III";
                ws1.Range("C32").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C32").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D32:AL32 covers table 9. It has 2-column groups, so the last column is 6 + 2*16
                // = 38, which is AL.
                ws1.Range("D32:AL32").Merge();
                ws1.Range("D32:AL32").Value = "Details of tax paid as declared in returns filed during the financial year";
                // Part banners are styled directly here rather than through a named range. The
                // styles assigned to named ranges at the end therefore do not affect them.
                ws1.Range("D32:AL32").Style.Font.Bold = true;
                ws1.Range("D32:AL32").Style.Alignment.WrapText = true;
                ws1.Range("D32:AL32").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws1.Range("D32:AL32").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("D32:AL32").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                // C33 is blank and boxed, keeping column C bordered beside table 9's month-title
                // row.
                ws1.Range("C33").Value = "";
                ws1.Range("C33").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C33").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Row 34 is both the header row and the row holding serial "9" in column C. The
                // table starts at row 35 with no extra header row.
                DTrow = 34;
                // C34 gets the table number and borders but is not added to TableHeadings. Unlike
                // C18 or C24, it keeps column C's centred style and is not bold.
                ws1.Cell(DTrow, 3).Value = "9";
                ws1.Cell(DTrow, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Cell(DTrow, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                for (int i = 0; i <= 16; i++)
                {
                    // Two-column groups: group i covers 5 + 2*i and 6 + 2*i. For example, group 0
                    // is E:F and group 16 is AK:AL (37 and 38).
                    cellrange = BL_General.GetExcelColumnName(5 + (2 * i)) + 33 + ":" + BL_General.GetExcelColumnName(6 + (2 * i)) + 33;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");

                    ws1.Cell(DTrow, 5 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (2 * i)).Value = "Tax Payable";
                    ws1.Cell(DTrow, 6 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (2 * i)).Value = "Paid";
                }
                ws1.Cell(DTrow, 4).Value = "Description";
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");

                // Table 9 data occupies rows 35 to 41, seven rows per group.
                row = 35;
                col = 0;
                // A null lst9 skips both the seven monthly rows and the totals loop, because both
                // are inside this block.
                if (lstData.lst9 != null)
                {
                    for (int i = 4; i < 16; i++)
                    {
                        int val = i;
                        switch (i)
                        {
                            case 13: val = 1; break;
                            case 14: val = 2; break;
                            case 15: val = 3; break;
                        }

                        string Month = objBLGen.GetMonthFromApr(val);
                        IsQuarter = false;
                        do
                        {
                            var value9 = lstData.lst9.Where(x => x.sMonth == Month).ToList();
                            // Assumes each matching entry's lstG9A holds at least seven items.
                            if (value9.Count > 0)
                                for (int j = 0; j < 7; j++)
                                {
                                    // Item j of lstG9A gives TaxPayable and Paid for sheet row 35
                                    // + j, so seven items cover rows 35 to 41.
                                    ws1.Cell(row + j, col + 5).Value = value9[0].lstG9A[j].TaxPayable;
                                    ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                    
                                    ws1.Cell(row + j, col + 6).Value = value9[0].lstG9A[j].Paid;
                                    ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                                    ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                                }
                            // Groups are 2 columns wide. After 16 groups, col is 32, so the totals
                            // sit in columns 37 and 38.
                            col = col + 2;
                            if (IsQuarter == false)
                            {
                                switch (val)
                                {
                                    case 3:
                                    case 6:
                                    case 9:
                                    case 12:
                                        {
                                            Month = "Q" + val;
                                            IsQuarter = true;
                                        }
                                        break;
                                }
                            }
                            else
                                break;

                        } while (IsQuarter);
                    }

                    // Column C is bordered but left empty here. Table 9 rows get descriptions
                    // without serial numbers.
                    for (int i = 0; i < lstGSTR9A.gvPTIII9.Count; i++)
                    {
                        ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // Descriptions go in column D. The loop runs after the walk, so col is 32
                        // and the totals land in AK and AL.
                        ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPTIII9[i].Description;
                        ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // Total rows go to 35 + i. An eighth entry would reach row 42, where the
                        // Pt. IV banner is written afterwards.
                        ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPTIII9[i].TaxPayable;
                        ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPTIII9[i].Paid;
                        ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }//for end
                }//if end
                /**************************PART-V**************************/

                /**************************PART-VI**************************/
                ws1.Range("C42").Value = "Pt. IV";
                ws1.Range("C42").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C42").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // The Pt. IV heading spans D to CK, the same 5-column layout as table 7.
                ws1.Range("D42:CK42").Merge();
                ws1.Range("D42:CK42").Value = "Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier";
                ws1.Range("D42:CK42").Style.Font.Bold = true;
                ws1.Range("D42:CK42").Style.Alignment.WrapText = true;
                ws1.Range("D42:CK42").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws1.Range("D42:CK42").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("D42:CK42").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                ws1.Range("C43").Value = "";
                ws1.Range("C43").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C43").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Row 43 holds the month titles and row 44 the sub-headers. The groups are five
                // columns wide, like table 7.
                DTrow = 44;
                for (int i = 0; i <= 16; i++)
                {
                    // For example, group 0 spans E:I (5 to 9) and group 16 spans CG:CK (85 to 89).
                    cellrange = BL_General.GetExcelColumnName(5 + (5 * i)) + 43 + ":" + BL_General.GetExcelColumnName(9 + (5 * i)) + 43;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    ws1.Cell(DTrow, 5 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (5 * i)).Value = "Turnover";
                    ws1.Cell(DTrow, 6 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (5 * i)).Value = "Central Tax";
                    ws1.Cell(DTrow, 7 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 7 + (5 * i)).Value = "State Tax / UT Tax";
                    ws1.Cell(DTrow, 8 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 8 + (5 * i)).Value = "Integrated Tax";
                    ws1.Cell(DTrow, 9 + (5 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 9 + (5 * i)).Value = "Cess";
                }

                // C44 and D44 join the heading style, as in tables 6 and 7. Column C of the data
                // rows later holds each total row's serial.
                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).Value = "Description";

                // Rows 45 to 48 hold four rows per group. The 16 month and quarter groups are only
                // formatted, and no monthly values are written.
                row = 45;
                col = 0;

                // i runs from 0 to 15, which covers the 16 month and quarter groups. The year
                // group is written by the loop below and gets its formatting there.
                for (int i = 0; i <= 15; i++)
                {
                    // j covers rows 45 to 48, and the inner steps cover columns col+5 to col+9,
                    // the five columns of one group. For example, the first group formats E45:I48.
                    for (int j = 0; j < 4; j++)
                    {
                        ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 9).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                    // col steps by the group width, so after the first group it is 5 and the
                    // second group starts at J (10).
                    col = col + 5;
                }
                // The fixed offset 80 equals 16 groups times 5 columns, so the totals land in
                // header group 16 (columns 85 to 89). Changing the group width means changing this
                // constant as well.
                col = 80;
                // This totals loop does not depend on any lstData list, so the year group is
                // filled even when every monthly list is null. A null gvPTIV makes Count throw,
                // and the method returns null.
                for (int i = 0; i < lstGSTR9A.gvPTIV.Count; i++)
                {
                    // Total rows go to 45 + i, so four entries fill rows 45 to 48, just above
                    // table 14's heading at row 49.
                    ws1.Cell(row + i, 3).Value = lstGSTR9A.gvPTIV[i].SNO;
                    ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPTIV[i].Description;
                    ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Wrap text is set only for this table's descriptions.
                    ws1.Cell(row + i, 4).Style.Alignment.WrapText = true;

                    // The totals fill columns 85 to 89 (CG to CK) with taxable value, central,
                    // state, integrated tax and cess.
                    ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPTIV[i].TaxableValue;
                    ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPTIV[i].CGST;
                    ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Value = lstGSTR9A.gvPTIV[i].SGST;
                    ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Value = lstGSTR9A.gvPTIV[i].IGST;
                    ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 9).Value = lstGSTR9A.gvPTIV[i].Cess;
                    ws1.Cell(row + i, col + 9).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                }
                /**************************PART-VI**************************/

                /**************************PART-VII**************************/
                ws1.Range("C49").Value = "14";
                ws1.Range("C49").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C49").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D49:AL49 uses the 2-column layout, ending at column 38.
                ws1.Range("D49:AL49").Merge();
                ws1.Range("D49:AL49").Value = "Differential tax paid on account of declaration made in 10, 11, 12 & 13 above";
                ws1.Range("D49:AL49").AddToNamed("TBlSubHeading");
                ws1.Range("C50").Value = "";
                ws1.Range("C50").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C50").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Row 50 holds the month titles and row 51 the Payable and Paid sub-headers, two
                // columns per group as in table 9.
                DTrow = 51;
                for (int i = 0; i <= 16; i++)
                {
                    cellrange = BL_General.GetExcelColumnName(5 + (2 * i)) + 50 + ":" + BL_General.GetExcelColumnName(6 + (2 * i)) + 50;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    ws1.Cell(DTrow, 5 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (2 * i)).Value = "Payable";
                    ws1.Cell(DTrow, 6 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (2 * i)).Value = "Paid";
                }
                // C51 joins TableHeadings as in most tables, although the total rows leave column
                // C without serials.
                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).Value = "Description";

                // Rows 52 to 56 hold five rows per group. Monthly groups are formatted only.
                row = 52;
                col = 0;
                for (int i = 0; i <= 15; i++)
                {
                    // Five rows per group, j = 0 to 4. For example, the first group formats
                    // E52:F56.
                    for (int j = 0; j < 5; j++)
                    {
                        ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                    // col grows by 2 per group. After the first group it is 2, so the second group
                    // starts at G (7).
                    col = col + 2;
                }
                // 16 groups times 2 columns gives 32, so the totals go in columns 37 and 38.
                col = 32;

                // Column C stays empty for these rows. Only the description and the totals are
                // written.
                for (int i = 0; i < lstGSTR9A.gvPT14.Count; i++)
                {
                    ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Total rows go to 52 + i, so five entries fill rows 52 to 56, just above the
                    // Pt. V banner at row 57.
                    ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPT14[i].Description;
                    ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The Payable and Paid totals land in AK and AL, under header group 16 in row
                    // 51.
                    ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPT14[i].Payable;
                    ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPT14[i].Paid;
                    ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                /**************************PART-VII**************************/

                /**************************PART-VIII**************************/
                ws1.Range("C57").Value = "Pt. V";
                ws1.Range("C57").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C57").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D57:DS57 covers table 15's width. Groups are 7 columns wide, so the last column
                // is 11 + 7*16 = 123, which is DS.
                ws1.Range("D57:DS57").Merge();
                ws1.Range("D57:DS57").Value = "Other Information";
                ws1.Range("D57:DS57").Style.Font.Bold = true;
                ws1.Range("D57:DS57").Style.Alignment.WrapText = true;
                ws1.Range("D57:DS57").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws1.Range("D57:DS57").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws1.Range("D57:DS57").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                // Table 15's number and heading sit in row 58, directly under the part banner.
                ws1.Range("C58").Value = "15";
                ws1.Range("C58").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C58").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("D58:DS58").Merge();
                ws1.Range("D58:DS58").Value = "Particulars of Demands and Refunds";
                ws1.Range("D58:DS58").AddToNamed("TBlSubHeading");
                ws1.Range("C59").Value = "";
                ws1.Range("C59").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C59").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Row 59 holds the month titles and row 60 the seven sub-headers per group.
                DTrow = 60;
                for (int i = 0; i <= 16; i++)
                {
                    // Group i spans columns 5 + 7*i to 11 + 7*i. For example, group 16 covers
                    // columns 117 to 123.
                    cellrange = BL_General.GetExcelColumnName(5 + (7 * i)) + 59 + ":" + BL_General.GetExcelColumnName(11 + (7 * i)) + 59;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    ws1.Cell(DTrow, 5 + (7 * i)).AddToNamed("TableHeadings");
                    // The sub-headers sit at offsets 0 to 6: central, state/UT, integrated, cess,
                    // interest, penalty and late fee. For example, in group 0 Interest is in I (9)
                    // and Late Fee / Others in K (11).
                    ws1.Cell(DTrow, 5 + (7 * i)).Value = "Central Tax";
                    ws1.Cell(DTrow, 6 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (7 * i)).Value = "State Tax / UT Tax";
                    ws1.Cell(DTrow, 7 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 7 + (7 * i)).Value = "Integrated Tax";
                    ws1.Cell(DTrow, 8 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 8 + (7 * i)).Value = "Cess";
                    ws1.Cell(DTrow, 9 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 9 + (7 * i)).Value = "Interest";
                    ws1.Cell(DTrow, 10 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 10 + (7 * i)).Value = "Penalty";
                    ws1.Cell(DTrow, 11 + (7 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 11 + (7 * i)).Value = "Late Fee / Others";
                }

                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).Value = "Description";

                // Rows 61 to 67 hold seven rows per group.
                row = 61;
                col = 0;

                // As in the other formatting-only tables, the month and quarter groups here
                // receive no values; only the year-total group below is filled.
                for (int i = 0; i <= 15; i++)
                {
                    // j covers rows 61 to 67. Columns col+5 to col+8 are only formatted, while
                    // col+9 to col+11 also go through the grey-or-empty switch below.
                    for (int j = 0; j < 7; j++)
                    {
                        ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        // Rows 0 to 3 grey the interest, penalty and late-fee cells. Rows 4 to 6
                        // leave those three cells blank, since no per-month figures are available.
                        switch (j)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 3:
                                {
                                    ws1.Cell(row + j, col + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    ws1.Cell(row + j, col + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    ws1.Cell(row + j, col + 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                    break;
                                }
                            default:
                                {
                                    ws1.Cell(row + j, col + 9).Value = string.Empty;
                                    ws1.Cell(row + j, col + 10).Value = string.Empty;
                                    ws1.Cell(row + j, col + 11).Value = string.Empty;
                                    break;
                                }
                        }
                        
                        // The number format and borders are applied after the switch, so grey
                        // cells and empty cells end up boxed and formatted alike.
                        ws1.Cell(row + j, col + 9).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 10).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 11).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                    // col advances by 7. After the first group it is 7, so the second group starts
                    // at L (12).
                    col = col + 7;
                }
                // 16 groups times 7 columns gives 112, so the totals land in columns 117 to 123.
                col = 112;

                // Total rows go to 61 + i, so seven entries fill rows 61 to 67. An eighth would
                // reach row 68, table 16's heading.
                for (int i = 0; i < lstGSTR9A.gvPT15.Count; i++)
                {
                    ws1.Cell(row + i, 3).Value = lstGSTR9A.gvPT15[i].SNO;
                    ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPT15[i].Description;
                    ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Central, state, integrated tax and cess totals go in columns 117 to 120 (DM
                    // to DP) on every total row.
                    ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPT15[i].CGST;
                    ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPT15[i].SGST;
                    ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Value = lstGSTR9A.gvPT15[i].IGST;
                    ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Value = lstGSTR9A.gvPT15[i].Cess;
                    ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Mirrors the monthly greying: the first four total rows grey interest,
                    // penalty and late fee, and later rows carry the values.
                    switch (i)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                            {
                                ws1.Cell(row + i, col + 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                ws1.Cell(row + i, col + 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                ws1.Cell(row + i, col + 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                                break;
                            }
                        default:
                            {
                                // Interest, penalty and late fee come from the entry only when i
                                // is 4 or more. For example, gvPT15[4] fills DQ65, DR65 and DS65.
                                ws1.Cell(row + i, col + 9).Value = lstGSTR9A.gvPT15[i].Interest;
                                ws1.Cell(row + i, col + 10).Value = lstGSTR9A.gvPT15[i].Penalty;
                                ws1.Cell(row + i, col + 11).Value = lstGSTR9A.gvPT15[i].latefeeOthers;
                                break;
                            }
                    }

                    ws1.Cell(row + i, col + 9).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 10).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 11).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                /**************************PART-VIII**************************/

                /**************************PART-IX**************************/
                ws1.Range("C68").Value = "16";
                ws1.Range("C68").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C68").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D68:BT68 uses the 4-column layout, ending at 8 + 4*16 = 72, which is BT.
                ws1.Range("D68:BT68").Merge();
                ws1.Range("D68:BT68").Value = "Details of credit reversed or availed";
                ws1.Range("D68:BT68").AddToNamed("TBlSubHeading");

                ws1.Range("C69").Value = "";
                ws1.Range("C69").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C69").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Row 69 holds the month titles and row 70 the four sub-headers per group.
                DTrow = 70;
                for (int i = 0; i <= 16; i++)
                {
                    // Group i covers 5 + 4*i to 8 + 4*i. For example, group 0 is E:H and group 1
                    // is I:L (9 to 12).
                    cellrange = BL_General.GetExcelColumnName(5 + (4 * i)) + 69 + ":" + BL_General.GetExcelColumnName(8 + (4 * i)) + 69;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    ws1.Cell(DTrow, 5 + (4 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (4 * i)).Value = "Central Tax";
                    ws1.Cell(DTrow, 6 + (4 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (4 * i)).Value = "State Tax / UT Tax";
                    ws1.Cell(DTrow, 7 + (4 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 7 + (4 * i)).Value = "Integrated Tax";
                    ws1.Cell(DTrow, 8 + (4 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 8 + (4 * i)).Value = "Cess";
                }

                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).Value = "Description";

                // Rows 71 and 72 hold two rows per group. Monthly groups are formatted only.
                row = 71;
                col = 0;
                for (int i = 0; i <= 15; i++)
                {
                    // Two rows per group. For example, the first group formats E71:H72.
                    for (int j = 0; j < 2; j++)
                    {
                        ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                    col = col + 4;
                }
                // 16 groups times 4 columns gives 64, so the totals go in columns 69 to 72.
                col = 64;

                // Total rows go to 71 + i. Two entries fill rows 71 and 72, and a third would land
                // on row 73, table 17's heading.
                for (int i = 0; i < lstGSTR9A.gvPT16.Count; i++)
                {
                    ws1.Cell(row + i, 3).Value = lstGSTR9A.gvPT16[i].SNO;
                    ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPT16[i].Description;
                    ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The totals fill BQ to BT (69 to 72) with central, state, integrated tax and
                    // cess.
                    ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPT16[i].CGST;
                    ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPT16[i].SGST;
                    ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Value = lstGSTR9A.gvPT16[i].IGST;
                    ws1.Cell(row + i, col + 7).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Value = lstGSTR9A.gvPT16[i].Cess;
                    ws1.Cell(row + i, col + 8).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                /**************************PART-IX**************************/

                /**************************PART-X**************************/
                ws1.Range("C73").Value = "17";
                ws1.Range("C73").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C73").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // D73:AL73 uses the 2-column layout again.
                ws1.Range("D73:AL73").Merge();
                ws1.Range("D73:AL73").Value = "Late fee payable and paid";
                ws1.Range("D73:AL73").AddToNamed("TBlSubHeading");
                ws1.Range("C74").Value = "";
                ws1.Range("C74").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws1.Range("C74").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Row 74 holds the month titles and row 75 the Payable and Paid sub-headers for
                // each group.
                DTrow = 75;
                for (int i = 0; i <= 16; i++)
                {
                    cellrange = BL_General.GetExcelColumnName(5 + (2 * i)) + 74 + ":" + BL_General.GetExcelColumnName(6 + (2 * i)) + 74;

                    ws1.Range(cellrange).Merge();
                    ws1.Range(cellrange).Value = Enum.GetName(typeof(G9AMonth), i);
                    ws1.Range(cellrange).AddToNamed("TBLMonths");
                    ws1.Cell(DTrow, 5 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 5 + (2 * i)).Value = "Payable";
                    ws1.Cell(DTrow, 6 + (2 * i)).AddToNamed("TableHeadings");
                    ws1.Cell(DTrow, 6 + (2 * i)).Value = "Paid";
                }

                ws1.Cell(DTrow, 3).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).AddToNamed("TableHeadings");
                ws1.Cell(DTrow, 4).Value = "Description";

                // Rows 76 and 77. Monthly groups are formatted only.
                row = 76;
                col = 0;
                for (int i = 0; i <= 15; i++)
                {
                    // Each group formats two rows. For example, the first group formats E76:F77.
                    for (int j = 0; j < 2; j++)
                    {
                        ws1.Cell(row + j, col + 5).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.NumberFormat.Format = "#,##0.00";
                        ws1.Cell(row + j, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws1.Cell(row + j, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                    col = col + 2;
                }
                // 16 groups times 2 columns gives 32, so the totals go in columns 37 and 38.
                col = 32;

                // Total rows go to 76 + i. Unlike table 14, each row's serial number is written in
                // column C.
                for (int i = 0; i < lstGSTR9A.gvPT17.Count; i++)
                {
                    ws1.Cell(row + i, 3).Value = lstGSTR9A.gvPT17[i].SNO;
                    ws1.Cell(row + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws1.Cell(row + i, 4).Value = lstGSTR9A.gvPT17[i].Description;
                    ws1.Cell(row + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The Payable and Paid totals land in AK and AL, the same year-group columns
                    // as tables 9 and 14.
                    ws1.Cell(row + i, col + 5).Value = lstGSTR9A.gvPT17[i].Payable;
                    ws1.Cell(row + i, col + 5).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Value = lstGSTR9A.gvPT17[i].Paid;
                    ws1.Cell(row + i, col + 6).Style.NumberFormat.Format = "#,##0.00";
                    ws1.Cell(row + i, col + 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws1.Cell(row + i, col + 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                /**************************PART-X**************************/
                /**************************PART-III & IV**************************/

                var style = wb.Style;
                style.Font.Bold = true;
                style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                style.Border.TopBorder = XLBorderStyleValues.Thin;
                style.Border.BottomBorder = XLBorderStyleValues.Thin;
                style.Border.LeftBorder = XLBorderStyleValues.Thin;
                style.Border.RightBorder = XLBorderStyleValues.Thin;
                // Left-aligned, bold, thin-boxed sub-header cells for every table.
                wb.NamedRanges.NamedRange("TableHeadings").Ranges.Style = style;

                var style1 = wb.Style;
                style1 = wb.Style;
                style1.Font.Bold = true;
                style1.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                style1.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                style1.Border.TopBorder = XLBorderStyleValues.Thin;
                style1.Border.BottomBorder = XLBorderStyleValues.Thin;
                style1.Border.LeftBorder = XLBorderStyleValues.Thin;
                style1.Border.RightBorder = XLBorderStyleValues.Thin;
                style1.Alignment.WrapText = true;
                // Centred, wrapped, bold month and quarter titles over each group.
                wb.NamedRanges.NamedRange("TBLMonths").Ranges.Style = style1;

                var style2 = wb.Style;
                style2.Font.Bold = true;
                style2.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                style2.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                style2.Border.TopBorder = XLBorderStyleValues.Thin;
                style2.Border.BottomBorder = XLBorderStyleValues.Thin;
                style2.Border.LeftBorder = XLBorderStyleValues.Thin;
                style2.Border.RightBorder = XLBorderStyleValues.Thin;
                style2.Alignment.WrapText = true;
                style2.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                style2.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                // Dark fill with white bold text for every numbered table heading.
                wb.NamedRanges.NamedRange("TBlSubHeading").Ranges.Style = style2;

                // Files go under a fixed "GSTR9A Upload" folder in the current user's temp path.
                // The folder is created on first use.
                string sPath = Path.GetTempPath() + "GSTR9A Upload";
                if (!Directory.Exists(sPath))
                {
                    // CreateDirectory runs only when the folder is missing. If a file rather than
                    // a folder exists at that path, it throws, and the method ends in the catch
                    // block with a null return.
                    Directory.CreateDirectory(sPath);
                }
                // The name is built from the current month abbreviation (current culture), the
                // year and the time down to the second. For example, a run at 14:05:09 ends in
                // "__140509.xlsx".
                sFilepath = sPath + "\\" + DateTime.Now.ToString("MMM") + "_" + DateTime.Now.Year + "__" + DateTime.Now.ToString("HHmmss") + ".xlsx";
                MemoryStream ms = new MemoryStream();
                // SaveAs writes the workbook straight to the path built above.
                wb.SaveAs(sFilepath);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with a timestamp, before the null return.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] UploadDataToExcelTemplateMonthlyClosedXml :" + ex.Message.ToString());
                //failed to convert and export will be failed
                return null;
            }

            // Reached only when saving has succeeded.
            return sFilepath;
        }
    }
}
