/*
 * Builds a GSTR 9A annual-return workbook with ClosedXML on a single worksheet, saves it as an
 * .xlsx file in a folder under the user's temp folder, and returns that file's path. The one
 * method fills a fixed layout from top to bottom. It first writes a title and a basic-details
 * block from its scalar arguments. It then writes Parts II to V, each as a subheading, a heading
 * row and a loop over one list of LstGSTR9A that writes rows from a hard-coded start row. Heading
 * and subheading cells are only registered under two workbook names while the sections are
 * written, and their look is assigned once after the last section, so that step must stay after
 * every AddToNamed call. Any exception inside the try is logged and turned into a null return.
 */
using ClosedXML.Excel;
using DradeVel.DataStructs;
using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        /// <summary>
        /// Writes the whole GSTR-9A layout onto one sheet and returns the path of the saved .xlsx.
        /// On any exception it logs only the message and returns null, so callers must check for
        /// null before using the path. Every section starts at a fixed row, so each list must fit
        /// the rows left before the next section's heading. Longer lists overwrite the heading and
        /// rows that follow.
        /// </summary>
        public string UploadDataToExcelTemplateYearlyClosedXml(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, decimal fAggregateTurnOverLFY, string FromDate, string Todate, LstGSTR9A lstGSTR9A)
        {
            // Starts empty and is replaced only once the file name is built, just before saving.
            // The catch returns null instead of this variable, so a caller receives either the
            // full path of a saved file or null, never the empty string.
            string filePath = string.Empty;
            // Created before the try, so an exception while constructing the workbook is not
            // caught here. It propagates to the caller instead of producing the logged null
            // return.
            var wb = new XLWorkbook();
            try
            {
                // Set once to 7 and never changed afterwards. It is only used to build the "Basic
                // Details" banner addresses, for example "D" + 7 + ":H" + 7 gives "D7:H7".
                int row = 7;
                // Every cell and range written below belongs to this one worksheet, so the whole
                // return sits on one sheet and the row numbers used later are absolute positions
                // on it.
                var ws = wb.Worksheets.Add("Sheet1");
                // Row 4 holds the title across C:M. Row 5 is merged blank to match that width.
                ws.Range("C4:M4").Merge();
                // The title block and the blank row below it both span C:M, the same width as the
                // widest section banners written later.
                ws.Range("C5:M5").Merge();
                ws.Range("C4:M4").Value = "GSTR 9A";
                // Font size, centring and borders are applied to the merged range, so they cover
                // the whole title area from C4 to M4.
                ws.Range("C4:M4").Style.Font.FontSize = 22;
                ws.Range("C4:M4").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("C4:M4").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                ws.Range("C4:M4").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C4:M4").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Pt 1                
                ws.Range("C7").Value = "Pt. I";
                // A single cell has no inside edges, so only the outside thin border shows around
                // the part label. The same pair of border settings is repeated on every label and
                // value cell below.
                ws.Range("C7").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C7").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Column D holds every description in the sheet, hence the fixed font and the
                // 60-character width.
                ws.Column("D").Style.Font.FontName = "Calibri";
                ws.Column("D").Style.Font.FontSize = 11;
                // Column D is also the first column of every merged banner and value block, so its
                // 60-character width sets most of the width of those merged areas.
                ws.Columns("D").Width = 60;
                // Only columns D to H and K get explicit widths. Columns C, I, J, L and M keep the
                // sheet's default width even though some tables put amounts in them.
                ws.Columns("E").Width = 16;
                ws.Columns("F").Width = 11;
                ws.Columns("G").Width = 16;
                ws.Columns("H").Width = 14;
                ws.Columns("K").Width = 16;

                // With row fixed at 7, this merges D7:H7, which holds the "Basic Details" text.
                // The block I7:M7 to the right is merged separately below.
                ws.Range("D" + row + ":H" + row).Merge();
                ws.Range("D" + row + ":H" + row).Value = "Basic Details";

                ws.Range("D" + row + ":H" + row).Style.Font.FontName = "Cambria";
                ws.Range("D" + row + ":H" + row).Style.Font.FontSize = 16;
                ws.Range("D" + row + ":H" + row).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("D" + row + ":H" + row).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                // This is the same dark blue and white text that the subheading named range
                // receives at the end, so the banner and the table subheadings share one colour
                // scheme.
                ws.Range("D" + row + ":H" + row).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                ws.Range("D" + row + ":H" + row).Style.Font.FontColor = XLColor.FromHtml("#FFFFFF");

                // A second merged block with fill only and no text. It carries the blue band on to
                // column M while the title text stays centred within D:H.
                ws.Range("I" + row + ":M" + row).Merge();
                ws.Range("I" + row + ":M" + row).Style.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");

                // Serial numbers in column C are written as strings, so labels such as "3A" and
                // "3B" share the column with plain numbers and every cell in it holds text.
                ws.Range("C8").Value = "1";
                ws.Range("C8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D8").Value = "Financial Year";
                ws.Range("D8").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D8").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Each basic-details value is merged across E:M, giving long values such as the
                // legal name the full width to the right of the label.
                ws.Range("E8:M8").Merge();
                // The year is written exactly as passed. No parsing or formatting takes place, so
                // whatever text the caller supplies is what the cell shows.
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
                // The GSTIN is written as plain text, so a value made only of digits is still
                // stored as a string.
                ws.Range("E9:M9").Value = sPrefGSTIN;
                ws.Range("E9:M9").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("E9:M9").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("C10").Value = "3A";
                ws.Range("C10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D10").Value = "Legal Name";
                // This cell is added to a named range instead of getting borders directly like the
                // neighbouring label cells. Whatever styling it gets depends on that name.
                ws.Range("D10").AddToNamed("BorderStyle");

                ws.Range("E10:M10").Merge();
                // The legal name is written unchanged. A long name stays on one line because no
                // wrap is set on this range.
                ws.Range("E10:M10").Value = sLegalNameCompanyName;
                ws.Range("E10:M10").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("E10:M10").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("C11").Value = "3B";
                ws.Range("C11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D11").Value = "Trade Name (if any)";
                ws.Range("D11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Trade name is never filled. The merged cell is only bordered so the row lines up
                // with the others.
                ws.Range("E11:M11").Merge();
                ws.Range("E11:M11").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("E11:M11").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("C12").Value = "4";
                ws.Range("C12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The "----" placeholders are part of the fixed label text. The actual period goes
                // in the merged cell E12:M12.
                ws.Range("D12").Value = "Period of composition scheme during the year (From ---- To ----)";
                ws.Range("D12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // If FromDate or Todate is null, the Replace call below throws. The export then
                // ends in the catch with a null return. For example, "a/b/c" and "x/y/z" become
                // "a-b-c To x-y-z".
                ws.Range("E12:M12").Merge();
                // Dates are shown with "-" instead of "/". No other reformatting is done, so the
                // text keeps whatever order the caller passed.
                ws.Range("E12:M12").Value = FromDate.Replace("/", "-") + " To " + Todate.Replace("/", "-");
                ws.Range("E12:M12").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("E12:M12").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("C13").Value = "5";
                ws.Range("C13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D13").Value = "Aggregate Turnover of Previous Financial Year";
                ws.Range("D13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("E13:M13").Merge();
                // The turnover is written as two-decimal invariant text, so "." is always the
                // decimal separator.
                ws.Range("E13:M13").Value = fAggregateTurnOverLFY.ToString("F02", CultureInfo.InvariantCulture);
                ws.Range("E13:M13").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("E13:M13").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // The turnover is left aligned, like the other basic-details values, rather than
                // right aligned like the amounts in the tables below.
                ws.Range("E13:M13").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                ws.Range("E13:M13").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                // For a numeric value, Excel displays 1234567.5 with this format as 1,234,567.50.
                // The line above has already written the turnover as the text "1234567.50".
                ws.Range("E13:M13").Style.NumberFormat.Format = "#,##0.00";

                // Column-wide alignment applies to every cell in column C, including the part
                // labels and serial numbers written earlier.
                ws.Column("C").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Column("C").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                // Pt 2                

                ws.Range("C15").Value = "Pt. II";
                ws.Range("C15").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C15").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Part banners (rows 15, 30, 39 and 52) are styled directly with the green fill
                // and bold, centred, wrapped text. Table subheadings get their look only through
                // the "TBlSubHeading" name.
                ws.Range("D15:M15").Merge();
                ws.Range("D15:M15").Value = "Details of outward and inward supplies declared in returns filed during the financial year";
                ws.Range("D15:M15").Style.Font.Bold = true;
                ws.Range("D15:M15").Style.Alignment.WrapText = true;
                ws.Range("D15:M15").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws.Range("D15:M15").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("D15:M15").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                // Table numbers go in column C on the subheading row, beside a merged description
                // that runs from D onwards.
                ws.Range("C16").Value = "6";
                ws.Range("C16").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C16").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The subheading gets only its text here. Fill, font colour, wrap and borders
                // arrive when the named-range styles are applied after the last section.
                ws.Range("D16:M16").Merge();
                ws.Range("D16:M16").Value = "Details of Outward supplies on which tax is payable as declared in returns filed during the financial year";
                ws.Range("D16:M16").AddToNamed("TBlSubHeading");

                // Header row for table 6. Its cells are added to "TableHeadings" and styled at the
                // end, so they are plain text until then.
                int nRow = 17;
                // C17 is registered with no text so that the heading band's bold and borders start
                // in column C. The heading for table 6 therefore covers columns C to J (3 to 10).
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Turnover";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Rate of Tax";
                ws.Cell(nRow, 7).AddToNamed("TableHeadings");
                ws.Cell(nRow, 7).Value = "Central Tax";
                ws.Cell(nRow, 8).AddToNamed("TableHeadings");
                ws.Cell(nRow, 8).Value = "State / UT Tax";
                ws.Cell(nRow, 9).AddToNamed("TableHeadings");
                ws.Cell(nRow, 9).Value = "Integrated tax";
                ws.Cell(nRow, 10).AddToNamed("TableHeadings");
                ws.Cell(nRow, 10).Value = "Cess";

                // In each section, item i of the list goes to row nFirstRow + i. Here the first
                // item lands on row 18 and the third (i = 2) on row 20.
                int nFirstRow = 18;

                // Section 6 owns rows 18 to 20, with row 21 holding the section 7 heading. At most
                // three items fit. The third item lands on row 20, which is shaded after the loop.
                for (int i = 0; i < lstGSTR9A.gvPTII6.Count; i++)
                {
                    // Convert.ToString turns the serial number into text whatever its property
                    // type, so column C holds strings in this table.
                    ws.Cell(nFirstRow + i, 3).Value = Convert.ToString(lstGSTR9A.gvPTII6[i].SNO);
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Descriptions are not wrapped in this table. Long text overflows or is
                    // clipped at the 60-character width of column D.
                    ws.Cell(nFirstRow + i, 4).Value = Convert.ToString(lstGSTR9A.gvPTII6[i].Description);
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Amounts are written as invariant-culture text with two decimals, so the
                    // decimal separator is "." whatever the machine culture. Convert.ToDecimal
                    // throws on non-numeric text, which ends the whole export through the catch. A
                    // null converts to 0.
                    ws.Cell(nFirstRow + i, 5).Value = Convert.ToDecimal(lstGSTR9A.gvPTII6[i].Turnover).ToString("F02", CultureInfo.InvariantCulture);
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    

                    // The rate uses the same two-decimal invariant format as the amounts. For
                    // example, 5 becomes "5.00" and 12.5 becomes "12.50".
                    ws.Cell(nFirstRow + i, 6).Value = Convert.ToDecimal(lstGSTR9A.gvPTII6[i].Rate).ToString("F02", CultureInfo.InvariantCulture);
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    

                    // Example: a CGST value of 1234.5 is written as the text "1234.50". The
                    // "#,##0.00" format set two lines below then governs how Excel displays the
                    // cell.
                    ws.Cell(nFirstRow + i, 7).Value = Convert.ToDecimal(lstGSTR9A.gvPTII6[i].CGST).ToString("F02", CultureInfo.InvariantCulture);
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";

                    ws.Cell(nFirstRow + i, 8).Value = Convert.ToDecimal(lstGSTR9A.gvPTII6[i].SGST).ToString("F02", CultureInfo.InvariantCulture);
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";

                    // The first two items have no integrated tax or cess. Those cells stay empty
                    // and are greyed to mark them not applicable.
                    if (i == 0 || i == 1)
                    {
                        ws.Cell(nFirstRow + i, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        ws.Cell(nFirstRow + i, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(nFirstRow + i, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                        ws.Cell(nFirstRow + i, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        ws.Cell(nFirstRow + i, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                        ws.Cell(nFirstRow + i, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    }
                }

                // Shades row 20, the third item of section 6. This runs after the loop, so the
                // fill replaces any row style the loop set. It is applied even when the list is
                // shorter.
                ws.Range("D20:J20").Style.Fill.BackgroundColor = XLColor.FromHtml("#FCE4D6");
                // The borders cover D20:J20, so the third row of table 6 is outlined across its
                // description and all six amount columns.
                ws.Range("D20:J20").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D20:J20").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Table 7 begins at row 21, the first row after section 6's three item rows.
                ws.Range("C21").Value = "7";
                ws.Range("C21").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C21").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // Like every table subheading, the text is merged across D:M here and styled later
                // through "TBlSubHeading".
                ws.Range("D21:M21").Merge();
                ws.Range("D21:M21").Value = "Details of inward supplies on which tax is payable on reverse charge basis (net of debit/credit notes) declared in returns filed during the financial year";
                ws.Range("D21:M21").AddToNamed("TBlSubHeading");

                nRow = 22;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Taxable Value";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Central Tax";
                ws.Cell(nRow, 7).AddToNamed("TableHeadings");
                ws.Cell(nRow, 7).Value = "State Tax / UT Tax";
                ws.Cell(nRow, 8).AddToNamed("TableHeadings");
                ws.Cell(nRow, 8).Value = "Integrated Tax";
                ws.Cell(nRow, 9).AddToNamed("TableHeadings");
                ws.Cell(nRow, 9).Value = "Cess";

                // Item i of table 7 goes to row 23 + i, so the third item (i = 2) lands on row 25.
                nFirstRow = 23;

                // Section 7 owns rows 23 to 25, and row 26 is shaded as a separate band. A fourth
                // item would land on that band, and a fifth on the section 8 heading at row 27.
                for (int i = 0; i < lstGSTR9A.gvPTII7.Count; i++)
                {
                    // As in table 6, the serial number passes through Convert.ToString, so column
                    // C again holds text.
                    ws.Cell(nFirstRow + i, 3).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].SNO);
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].Description);
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Convert.ToString passes the source value through unchanged, unlike section
                    // 6, which reformats to two decimals. A null becomes an empty cell.
                    ws.Cell(nFirstRow + i, 5).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].TaxableValue);
                    // Borders are set on every item row individually. Rows past the list's length
                    // stay unbordered, apart from the shaded band at row 26.
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";

                    // The third item carries no central or state tax. It gets a grey fill instead
                    // of a value. The number format and borders below still apply to the blank
                    // cell.
                    if (i == 2)
                        ws.Cell(nFirstRow + i, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                    else
                        ws.Cell(nFirstRow + i, 6).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].CGST);

                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The same rule as for column F: the third item gets a grey State/UT tax cell
                    // and no value, while the other items get SGST as text.
                    if (i == 2)
                        ws.Cell(nFirstRow + i, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                    else
                        ws.Cell(nFirstRow + i, 7).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].SGST);

                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Integrated tax is written for every item, including the third, whose central
                    // and state tax cells are greyed.
                    ws.Cell(nFirstRow + i, 8).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].IGST);
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";

                    // Cess is also written for every item in column I, the last column of table
                    // 7's heading.
                    ws.Cell(nFirstRow + i, 9).Value = Convert.ToString(lstGSTR9A.gvPTII7[i].Cess);
                    ws.Cell(nFirstRow + i, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 9).Style.NumberFormat.Format = "#,##0.00";
                }

                // Shades row 26, the row after the third item of table 7, across the five table
                // columns D:I.
                ws.Range("D26:I26").Style.Fill.BackgroundColor = XLColor.FromHtml("#FCE4D6");
                // Borders span D26:I26, matching the five amount columns plus the description
                // column of table 7.
                ws.Range("D26:I26").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("D26:I26").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // 8 - Pt - II

                ws.Range("C27").Value = "8";
                // Table 8 starts at row 27, right after the shaded band at row 26.
                ws.Range("C27").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C27").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The subheading spans D27:M27 and gets its blue style through "TBlSubHeading" at
                // the end, like tables 6 and 7.
                ws.Range("D27:M27").Merge();
                ws.Range("D27:M27").Value = "Details of tax paid as declared in returns filed during the financial year";
                ws.Range("D27:M27").AddToNamed("TBlSubHeading");

                // Section 8 has no heading row of its own, and its items start right under the
                // subheading. Only rows 28 and 29 are free before the Pt. III block at row 30, so
                // at most two items fit.
                nFirstRow = 28;

                // Item i goes to row 28 + i. Because the Pt. III cells at row 30 are written after
                // this loop, a third item's column C and D entries on row 30 would be replaced by
                // the Pt. III label and banner.
                for (int i = 0; i < lstGSTR9A.gvPTII8.Count; i++)
                {
                    // From here on, values are assigned as they come from the list, without
                    // Convert. How each cell shows depends on the property types of the list
                    // items.
                    ws.Cell(nFirstRow + i, 3).Value = lstGSTR9A.gvPTII8[i].SNO;
                    // The serial number cell in column C gets the same thin border as in the
                    // earlier tables, even though its value is now assigned as is.
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPTII8[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // TaxableValue is assigned directly, so whether the cell holds a number or
                    // text depends on that property's type. The number format below only changes
                    // how numeric values display.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPTII8[i].TaxableValue;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Only the first item has central and state tax. Every later item is greyed in
                    // those two columns and left empty.
                    if (i == 0)
                        ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPTII8[i].CGST;
                    else
                        ws.Cell(nFirstRow + i, 6).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                    // The number format and borders apply whether column F received CGST or the
                    // grey fill, so greyed cells keep the same outline as filled ones.
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    if (i == 0)
                        ws.Cell(nFirstRow + i, 7).Value = lstGSTR9A.gvPTII8[i].SGST;
                    else
                        ws.Cell(nFirstRow + i, 7).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");

                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Integrated tax is written for every item, unlike central and state tax,
                    // which only the first item carries.
                    ws.Cell(nFirstRow + i, 8).Value = lstGSTR9A.gvPTII8[i].IGST;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 9).Value = lstGSTR9A.gvPTII8[i].Cess;
                    ws.Cell(nFirstRow + i, 9).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Part III begins at row 30, directly after the two rows that section 8 owns.
                ws.Range("C30").Value = "Pt. III";
                ws.Range("C30").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C30").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D30:M30").Merge();
                // The banner text is merged across D30:M30 with the same green fill, bold and
                // wrapping as the other Part banners.
                ws.Range("D30:M30").Value = "Details of tax paid as declared in returns filed during the financial year";
                ws.Range("D30:M30").Style.Font.Bold = true;
                ws.Range("D30:M30").Style.Alignment.WrapText = true;
                ws.Range("D30:M30").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws.Range("D30:M30").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("D30:M30").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                // Column C of this header row holds the table number "9" itself, not a heading
                // style. For that reason the loop below writes no serial number in column C.
                nRow = 31;
                ws.Cell(nRow, 3).Value = "9";
                ws.Cell(nRow, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Cell(nRow, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                // Table 9's heading covers only D to F, its three columns. C31 holds the table
                // number rather than a registered blank heading cell.
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Tax Payable";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Paid";

                // Item i goes to row 32 + i, so the seventh item (i = 6) lands on row 38, the last
                // free row before Pt. IV.
                nFirstRow = 32;

                // Table 9 rows run from 32 to 38. Pt. IV starts at row 39, so at most seven items
                // fit.
                for (int i = 0; i < lstGSTR9A.gvPTIII9.Count; i++)
                {
                    // Column C gets a border but no value, so each row's outline starts at C even
                    // though table 9 has no serial numbers.
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPTIII9[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Tax payable and paid are assigned as is into columns E and F, matching the
                    // "Tax Payable" and "Paid" headings.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPTIII9[i].TaxPayable;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPTIII9[i].Paid;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Part IV starts at row 39, right after table 9's seven rows.
                ws.Range("C39").Value = "Pt. IV";
                ws.Range("C39").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C39").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D39:M39").Merge();
                // The long banner text relies on WrapText to fit within D39:M39. Whether the full
                // text shows depends on the row's height.
                ws.Range("D39:M39").Value = "Particulars of the transactions for the previous FY declared in returns of April to September of current FY or upto date of filing of annual return of previous FY whichever is earlier";
                ws.Range("D39:M39").Style.Font.Bold = true;
                ws.Range("D39:M39").Style.Alignment.WrapText = true;
                ws.Range("D39:M39").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws.Range("D39:M39").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("D39:M39").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                // Table 10-13's heading row 40 covers C to I. Column C is registered without text,
                // as for tables 6 and 7.
                nRow = 40;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Turnover";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Central Tax";
                ws.Cell(nRow, 7).AddToNamed("TableHeadings");
                ws.Cell(nRow, 7).Value = "State Tax / UT Tax";
                ws.Cell(nRow, 8).AddToNamed("TableHeadings");
                ws.Cell(nRow, 8).Value = "Integrated Tax";
                ws.Cell(nRow, 9).AddToNamed("TableHeadings");
                ws.Cell(nRow, 9).Value = "Cess";

                // Item i goes to row 41 + i, so the fourth item (i = 3) lands on row 44.
                nFirstRow = 41;

                // Pt. IV rows run from 41 to 44. Table 14 starts at row 45, so at most four items
                // fit. Descriptions wrap here because these texts are long in column D.
                for (int i = 0; i < lstGSTR9A.gvPTIV.Count; i++)
                {
                    // SNO is assigned as is, so the cell type follows the property type instead of
                    // always being text as in tables 6 and 7.
                    ws.Cell(nFirstRow + i, 3).Value = lstGSTR9A.gvPTIV[i].SNO;
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPTIV[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Alignment.WrapText = true;

                    // Turnover sits in column E and tax amounts in F to I, matching the heading
                    // order at row 40.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPTIV[i].Turnover;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPTIV[i].CGST;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 7).Value = lstGSTR9A.gvPTIV[i].SGST;
                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 8).Value = lstGSTR9A.gvPTIV[i].IGST;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 9).Value = lstGSTR9A.gvPTIV[i].Cess;
                    ws.Cell(nFirstRow + i, 9).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Table 14 is numbered "14" in C45 and begins right after Pt. IV's four rows.
                ws.Range("C45").Value = "14";
                ws.Range("C45").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C45").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The merge spans only D:F, matching the three data columns of this table.
                ws.Range("D45:F45").Merge();
                ws.Range("D45:F45").Value = "Differential tax paid on account of declaration made in 10, 11, 12 & 13 above";
                // Although it spans only D:F, this subheading still gets the full blue style from
                // "TBlSubHeading".
                ws.Range("D45:F45").AddToNamed("TBlSubHeading");

                // The heading row covers C to F: the blank registered C46 plus the three headings
                // D to F.
                nRow = 46;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Payable";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Paid";

                // Item i goes to row 47 + i, so the fifth item (i = 4) lands on row 51.
                nFirstRow = 47;

                // Table 14 rows run from 47 to 51. Pt. V starts at row 52, so at most five items
                // fit. As in table 9, column C gets only a border and no serial number.
                for (int i = 0; i < lstGSTR9A.gvPT14.Count; i++)
                {
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPT14[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Payable and Paid fill columns E and F, matching the two amount headings at
                    // row 46.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPT14[i].Payable;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPT14[i].Paid;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Part V begins at row 52, directly after table 14's five item rows.
                ws.Range("C52").Value = "Pt. V";
                ws.Range("C52").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C52").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                ws.Range("D52:M52").Merge();
                ws.Range("D52:M52").Value = "Other Information";
                ws.Range("D52:M52").Style.Font.Bold = true;
                ws.Range("D52:M52").Style.Alignment.WrapText = true;
                ws.Range("D52:M52").Style.Fill.BackgroundColor = XLColor.FromHtml("#92D050");
                ws.Range("D52:M52").Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                ws.Range("D52:M52").Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                ws.Range("C53").Value = "15";
                ws.Range("C53").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C53").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The merge spans D:K, matching table 15's widest heading, which runs through
                // column K (11) with "Late Fee / Others".
                ws.Range("D53:K53").Merge();
                ws.Range("D53:K53").Value = "Particulars of Demands and Refunds";
                ws.Range("D53:K53").AddToNamed("TBlSubHeading");

                // Table 15's heading covers C to K. Its amount columns start at E with central
                // tax, because this table has no turnover or taxable value column.
                nRow = 54;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Central Tax";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "State Tax / UT Tax";
                ws.Cell(nRow, 7).AddToNamed("TableHeadings");
                ws.Cell(nRow, 7).Value = "Integrated Tax";
                ws.Cell(nRow, 8).AddToNamed("TableHeadings");
                ws.Cell(nRow, 8).Value = "Cess";
                ws.Cell(nRow, 9).AddToNamed("TableHeadings");
                ws.Cell(nRow, 9).Value = "Interest";
                ws.Cell(nRow, 10).AddToNamed("TableHeadings");
                ws.Cell(nRow, 10).Value = "Penalty";
                ws.Cell(nRow, 11).AddToNamed("TableHeadings");
                ws.Cell(nRow, 11).Value = "Late Fee / Others";

                // Item i goes to row 55 + i, so the seventh item (i = 6) lands on row 61.
                nFirstRow = 55;

                // Table 15 rows run from 55 to 61. Table 16 starts at row 62, so at most seven
                // items fit.
                for (int i = 0; i < lstGSTR9A.gvPT15.Count; i++)
                {
                    // The serial number is assigned as is in column C, bordered like the other
                    // cells in the row.
                    ws.Cell(nFirstRow + i, 3).Value = lstGSTR9A.gvPT15[i].SNO;
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPT15[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Central tax is in column E here, not F as in tables 7 and 8, because table
                    // 15 has no value column before the taxes.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPT15[i].CGST;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPT15[i].SGST;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 7).Value = lstGSTR9A.gvPT15[i].IGST;
                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 8).Value = lstGSTR9A.gvPT15[i].Cess;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;


                    // The first four items have no interest, penalty or late fee. Those three
                    // cells are greyed and left empty. Only the fifth item and later fill them.
                    if (i == 0 || i == 1 || i == 2 || i == 3)
                    {
                        ws.Cell(nFirstRow + i, 9).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        ws.Cell(nFirstRow + i, 10).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                        ws.Cell(nFirstRow + i, 11).Style.Fill.BackgroundColor = XLColor.FromHtml("#BFBFBF");
                    }
                    else
                    {
                        // For the fifth item (i = 4, row 59) and any later item, interest, penalty
                        // and late fee are written to columns I, J and K.
                        ws.Cell(nFirstRow + i, 9).Value = lstGSTR9A.gvPT15[i].Interest;
                        ws.Cell(nFirstRow + i, 10).Value = lstGSTR9A.gvPT15[i].Penalty;
                        ws.Cell(nFirstRow + i, 11).Value = lstGSTR9A.gvPT15[i].latefeeOthers;
                    }

                    // These formats and borders run for every item, whichever branch above was
                    // taken.
                    ws.Cell(nFirstRow + i, 9).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 9).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 9).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 10).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 10).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 10).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 11).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 11).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 11).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Table 16 is numbered at row 62, directly after table 15's seven item rows.
                ws.Range("C62").Value = "16";
                ws.Range("C62").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C62").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                // The merge spans D:H, the same columns as table 16's heading row.
                ws.Range("D62:H62").Merge();
                ws.Range("D62:H62").Value = "Details of credit reversed or availed";
                ws.Range("D62:H62").AddToNamed("TBlSubHeading");

                // The heading row covers C to H: the blank registered C63, then the description
                // and four tax columns.
                nRow = 63;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Central Tax";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "State Tax / UT Tax";
                ws.Cell(nRow, 7).AddToNamed("TableHeadings");
                ws.Cell(nRow, 7).Value = "Integrated Tax";
                ws.Cell(nRow, 8).AddToNamed("TableHeadings");
                ws.Cell(nRow, 8).Value = "Cess";

                // Item i goes to row 64 + i, so the second item (i = 1) lands on row 65.
                nFirstRow = 64;

                // Table 16 rows run from 64 to 65. Table 17 starts at row 66, so at most two items
                // fit.
                for (int i = 0; i < lstGSTR9A.gvPT16.Count; i++)
                {
                    ws.Cell(nFirstRow + i, 3).Value = lstGSTR9A.gvPT16[i].SNO;
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPT16[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Central, state/UT, integrated tax and cess fill columns E to H in that
                    // order, matching the heading at row 63.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPT16[i].CGST;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPT16[i].SGST;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 7).Value = lstGSTR9A.gvPT16[i].IGST;
                    ws.Cell(nFirstRow + i, 7).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 7).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 7).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 8).Value = lstGSTR9A.gvPT16[i].Cess;
                    ws.Cell(nFirstRow + i, 8).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 8).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 8).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }
                
                // Table 17 is numbered at row 66, right after table 16's two rows.
                ws.Range("C66").Value = "17";
                ws.Range("C66").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                ws.Range("C66").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                
                // The merge spans D:F, matching table 17's three-column heading of description,
                // payable and paid.
                ws.Range("D66:F66").Merge();
                ws.Range("D66:F66").Value = "Late fee payable and paid";
                ws.Range("D66:F66").AddToNamed("TBlSubHeading");

                // The heading covers C to F, with C registered without text as in the other tables
                // that carry serial numbers.
                nRow = 67;
                ws.Cell(nRow, 3).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).AddToNamed("TableHeadings");
                ws.Cell(nRow, 4).Value = "Description";
                ws.Cell(nRow, 5).AddToNamed("TableHeadings");
                ws.Cell(nRow, 5).Value = "Payable";
                ws.Cell(nRow, 6).AddToNamed("TableHeadings");
                ws.Cell(nRow, 6).Value = "Paid";

                // Item i goes to row 68 + i. No later section is written below, so any number of
                // items can follow.
                nFirstRow = 68;

                // Table 17 is the last section, so its list has no row limit.
                for (int i = 0; i < lstGSTR9A.gvPT17.Count; i++)
                {
                    // Serial numbers are assigned as is and bordered like the rest of the row.
                    ws.Cell(nFirstRow + i, 3).Value = lstGSTR9A.gvPT17[i].SNO;
                    ws.Cell(nFirstRow + i, 3).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 3).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 4).Value = lstGSTR9A.gvPT17[i].Description;
                    ws.Cell(nFirstRow + i, 4).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 4).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Payable and Paid are written as is in columns E and F, each with the
                    // two-decimal number format.
                    ws.Cell(nFirstRow + i, 5).Value = lstGSTR9A.gvPT17[i].Payable;
                    ws.Cell(nFirstRow + i, 5).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 5).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 5).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    ws.Cell(nFirstRow + i, 6).Value = lstGSTR9A.gvPT17[i].Paid;
                    ws.Cell(nFirstRow + i, 6).Style.NumberFormat.Format = "#,##0.00";
                    ws.Cell(nFirstRow + i, 6).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    ws.Cell(nFirstRow + i, 6).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                }

                // Named-range styles are applied here, after every section has added its cells
                // with AddToNamed. Any cell added to these names after this point would not get
                // the style. The style object is the workbook's own default style, not a fresh
                // copy.
                var sNameRange = wb.Style;
                // The style is built step by step on one object: first the heading look, which is
                // assigned, and then extra settings for the subheadings, which are assigned
                // afterwards.
                sNameRange.Font.SetBold();
                sNameRange.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                sNameRange.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                sNameRange.Font.SetBold();
                // Setting all four sides gives every registered heading cell its own thin outline,
                // including the blank C-column cells registered in each heading row.
                sNameRange.Border.TopBorder = XLBorderStyleValues.Thin;
                sNameRange.Border.BottomBorder = XLBorderStyleValues.Thin;
                sNameRange.Border.LeftBorder = XLBorderStyleValues.Thin;
                sNameRange.Border.RightBorder = XLBorderStyleValues.Thin;
                // Assigns the table-heading look to every cell registered under "TableHeadings":
                // bold, left aligned, vertically centred, with thin borders on all four sides.
                wb.NamedRanges.NamedRange("TableHeadings").Ranges.Style = sNameRange;

                // The subheading style keeps building on the same object, so it keeps the bold and
                // the four thin borders set above. It then adds wrap, the dark blue fill and white
                // text, and switches alignment to centred.
                sNameRange.Font.SetBold();
                sNameRange.Alignment.WrapText = true;
                sNameRange.Fill.BackgroundColor = XLColor.FromHtml("#1F4978");
                sNameRange.Font.FontColor = XLColor.FromHtml("#FFFFFF");
                sNameRange.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                sNameRange.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                // "TBlSubHeading" holds the merged subheadings of tables 6, 7, 8, 14, 15, 16 and
                // 17, so all of them receive the blue fill, white bold text and centring in this
                // single step.
                wb.NamedRanges.NamedRange("TBlSubHeading").Ranges.Style = sNameRange;

                // Path.GetTempPath ends with a directory separator, so plain concatenation yields
                // a subfolder of the user's temp folder.
                string path = Path.GetTempPath() + @"GSTR9A Upload";

                // CreateDirectory is only reached when the folder is missing. SaveAs below needs
                // the folder to exist.
                if (!Directory.Exists(path))
                {
                    // Only reached when the folder is missing. Once created, later exports reuse
                    // the same folder.
                    Directory.CreateDirectory(path);
                }

                // The name is the month abbreviation in the current culture, the year, and the
                // time down to the second. Two exports within the same second get the same name,
                // and the later one overwrites the earlier.
                filePath = path + @"\" + DateTime.Now.ToString("MMM") + "_" + DateTime.Now.Year.ToString() + "__" + DateTime.Now.ToString("HHmmss") + ".xlsx";

                MemoryStream stream = new MemoryStream();

                // Saves straight to the file path. The stream created above is never used for the
                // save.
                wb.SaveAs(filePath);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the log, without the stack trace. The caller
                // sees just the null return.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] ExportToExcel :" + ex.Message);
                // Saving is the last step in the try, so an exception raised while building the
                // sheet means SaveAs is never reached and no file is written.
                return null;
            }
            // Reached only after SaveAs has returned without throwing, so filePath is then the
            // full name of the saved workbook.
            return filePath;
        }
    }
}
