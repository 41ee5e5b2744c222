/*
 * Builds an Excel workbook through Office Interop that summarises a GSTR-2B input tax credit
 * object. Its accounts-matched records and its other records are first copied into two
 * string-typed DataTables, then each set is written to its own worksheet. Each sheet gets a merged
 * company-name banner, a title row, a styled header row on row 4 and data from row 5, followed by
 * column number formats and autofit. Excel is made visible before any writing starts, so the user
 * watches the workbook fill. The method relies on objPref, cultureinfo and releaseobject from the
 * rest of the partial class, and any exception ends the export with a message box and a log entry.
 */
namespace DradeVel.UI
{
    using DradeVel.DataStructs;
    using FControls;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Web.Script.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using Excel = Microsoft.Office.Interop.Excel;
    
    public partial class grdMainGSTR2B : Grid
    {
        /// <summary>
        /// Reads _G2BITC.AvailableAcctsData and _G2BITC.OthersData, enumerating both and reading
        /// their Count, so neither may be null. Nothing is returned; the result is the workbook
        /// left open in the visible Excel window.
        /// </summary>
        private void ExportSummaryDataToExcel(G2BITC _G2BITC)
        {
            try
            {
                // Both tables are only staging copies. Columns are added by name alone, which
                // gives them the DataTable default type of string, so every value stored below
                // becomes text and dates must be parsed back later.
                DataTable dtIncluded = new DataTable();
                DataTable dtExcluded = new DataTable();

                dtIncluded.Columns.Add("Voucher Type");
                dtIncluded.Columns.Add("Voucher No");
                dtIncluded.Columns.Add("Voucher Date");
                dtIncluded.Columns.Add("Taxable Value");
                dtIncluded.Columns.Add("CGST Amount");
                dtIncluded.Columns.Add("SGST Amount");
                dtIncluded.Columns.Add("IGST Amount");
                dtIncluded.Columns.Add("Cess Amount");
                dtIncluded.Columns.Add("Invoice Value");
                dtIncluded.Columns.Add("Business Type");

                // Each accounts-matched record becomes one row. The column names here are also the
                // header text written to the sheet and the keys that decide column formatting.
                foreach (GSTR2Report item in _G2BITC.AvailableAcctsData)
                {
                    DataRow row = dtIncluded.NewRow();
                    row["Voucher Type"] = item.VName;
                    row["Voucher No"] = item.InvNo;
                    row["Voucher Date"] = item.InvDate;
                    row["Taxable Value"] = item.TaxableValue;
                    row["CGST Amount"] = item.CGST;
                    row["SGST Amount"] = item.SGST;
                    row["IGST Amount"] = item.IGST;
                    row["Cess Amount"] = item.Cess;
                    // Invoice value is derived, not read: it is taxable value plus the four tax
                    // amounts. For example, 1000 taxable with 90 CGST, 90 SGST, 0 IGST and 0 cess
                    // gives 1180.
                    row["Invoice Value"] = (item.TaxableValue + item.CGST + item.SGST + item.IGST + item.Cess);
                    row["Business Type"] = item.BusinessType;
                    dtIncluded.Rows.Add(row);
                }

                // The second table has the same ten columns as the first plus Remarks, so the
                // second sheet is eleven columns wide and its banner merges over eleven cells.
                dtExcluded.Columns.Add("Voucher Type");
                dtExcluded.Columns.Add("Voucher No");
                dtExcluded.Columns.Add("Voucher Date");
                dtExcluded.Columns.Add("Taxable Value");
                dtExcluded.Columns.Add("CGST Amount");
                dtExcluded.Columns.Add("SGST Amount");
                dtExcluded.Columns.Add("IGST Amount");
                dtExcluded.Columns.Add("Cess Amount");
                dtExcluded.Columns.Add("Invoice Value");
                dtExcluded.Columns.Add("Business Type");
                dtExcluded.Columns.Add("Remarks");

                // Records outside the accounts list go to the second table. If OthersData is
                // empty, the table keeps only its columns and no second sheet is built.
                foreach (GSTR2Report item in _G2BITC.OthersData)
                {
                    DataRow row = dtExcluded.NewRow();
                    row["Voucher Type"] = item.VName;
                    row["Voucher No"] = item.InvNo;
                    row["Voucher Date"] = item.InvDate;
                    row["Taxable Value"] = item.TaxableValue;
                    row["CGST Amount"] = item.CGST;
                    row["SGST Amount"] = item.SGST;
                    row["IGST Amount"] = item.IGST;
                    row["Cess Amount"] = item.Cess;
                    row["Invoice Value"] = (item.TaxableValue + item.CGST + item.SGST + item.IGST + item.Cess);
                    row["Business Type"] = item.BusinessType;
                    row["Remarks"] = item.sRemarks;
                    dtExcluded.Rows.Add(row);
                }

                // Width of the first sheet, used for the banner merges and the header loop. It is
                // reassigned to the second table's width before the second sheet is built.
                Int32 iColNo = dtIncluded.Columns.Count;
                // Starts a new Excel instance that is shown to the user. The workbook stays open
                // in that window after the method returns.
                Excel.Application xlApp = new Excel.Application();
                object misValue = System.Reflection.Missing.Value;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(misValue);
                xlApp.Visible = true;

                // Exact, case-sensitive column names that get a two-decimal, thousands-separated
                // number format and right alignment.
                List<string> format_cols = new List<string>()
                {
                    "Invoice Value", "Taxable Value",
                    "CGST Amount", "SGST Amount",
                    "IGST Amount", "Cess Amount"
                };

                // available in accounts
                Excel.Worksheet xlWorkSheet = (Excel.Worksheet)xlWorkBook.Sheets["Sheet1"];
                // The active sheet of the new workbook receives the accounts data. If that list is
                // empty, the sheet is left untouched with its default name.
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.ActiveSheet;
                if (_G2BITC.AvailableAcctsData.Count > 0)
                {
                    // Startup Data
                    xlWorkSheet.Name = "Available in Accounts";
                    // Row 1 spans the table width and carries the company name from objPref, and
                    // row 2 carries the sheet title. Both get an olive fill and 12-point black
                    // text, and row 3 stays blank.
                    xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, iColNo]].Merge();
                    Excel.Range EXLRANGE = xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, iColNo]];
                    EXLRANGE.FormulaR1C1 = objPref.sCompanyName;
                    EXLRANGE.HorizontalAlignment = 3;
                    EXLRANGE.VerticalAlignment = 1;
                    EXLRANGE.Interior.Color = ColorTranslator.ToOle(Color.Olive);
                    EXLRANGE.Font.Color = ColorTranslator.ToOle(Color.Black);
                    EXLRANGE.Font.Size = 12;
                    EXLRANGE.Font.Underline = false;
                    xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, iColNo]].Merge();
                    EXLRANGE = xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, iColNo]];
                    EXLRANGE.FormulaR1C1 = "Available in Accounts";
                    EXLRANGE.HorizontalAlignment = 3;
                    EXLRANGE.VerticalAlignment = 1;
                    EXLRANGE.Interior.Color = ColorTranslator.ToOle(Color.Olive);
                    EXLRANGE.Font.Color = ColorTranslator.ToOle(Color.Black);
                    EXLRANGE.Font.Size = 12;
                    EXLRANGE.Font.Underline = false;

                    // Report Header
                    for (int iCnt = 1; iCnt <= iColNo; iCnt++)
                    {
                        // Header cells on row 4 take their text from the DataTable column names in
                        // order, so table column index iCnt-1 lands in sheet column iCnt.
                        String sColName = dtIncluded.Columns[iCnt - 1].ColumnName;
                        EXLRANGE = (Excel.Range)xlWorkSheet.Cells[4, iCnt];
                        EXLRANGE.Interior.Color = ColorTranslator.ToOle(ColorTranslator.FromHtml("#9999ff"));
                        EXLRANGE.Font.Size = 12;
                        EXLRANGE.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin,
                            Excel.XlColorIndex.xlColorIndexAutomatic, Excel.XlColorIndex.xlColorIndexAutomatic);
                        EXLRANGE.Value2 = sColName;
                    }

                    // DataTable
                    if (dtIncluded.Rows.Count > 0)
                    {
                        // The whole table is copied into a two-dimensional array so it can be
                        // written to Excel in a single Value2 assignment instead of one COM call
                        // per cell.
                        object[,] arr = new object[dtIncluded.Rows.Count, dtIncluded.Columns.Count];
                        for (int r = 0; r < dtIncluded.Rows.Count; r++)
                        {
                            for (int c = 0; c < dtIncluded.Columns.Count; c++)
                            {
                                // Any column whose lowercase name contains "date" is treated as a
                                // date; in this table that is only Voucher Date.
                                if (dtIncluded.Columns[c].ColumnName.ToLower().Contains("date"))
                                {
                                    // Blank or whitespace dates are copied unchanged, which keeps
                                    // DateTime.Parse from running on empty text.
                                    if (!String.IsNullOrWhiteSpace(Convert.ToString(dtIncluded.Rows[r][c])))
                                    {
                                        // The text is parsed with the class's cultureinfo and
                                        // turned into an OLE Automation date, a double day count.
                                        // Text that does not parse throws and drops into the
                                        // catch, which stops the export part way.
                                        double dateval = DateTime.Parse(dtIncluded.Rows[r][c].ToString(), cultureinfo).ToOADate();
                                        // The stored cell value is whatever
                                        // BL_General.FromExcelSerialDate returns for that serial
                                        // number.
                                        arr[r, c] = global::DradeVel.BL.BL_General.FromExcelSerialDate(dateval);
                                    }
                                    else
                                    {
                                        arr[r, c] = dtIncluded.Rows[r][c];
                                    }
                                }
                                else
                                {
                                    arr[r, c] = dtIncluded.Rows[r][c];
                                }
                            }
                        }
                        dynamic startCell = xlWorkSheet.Cells[5, 1];
                        // Data starts on row 5, under the header, so the last row is the row count
                        // plus 4. For example, three records fill rows 5 to 7 across columns 1 to
                        // 10.
                        dynamic endCell = xlWorkSheet.Cells[dtIncluded.Rows.Count + 4, dtIncluded.Columns.Count];
                        dynamic writeRange = xlWorkSheet.Range[startCell, endCell];
                        writeRange.Value2 = arr;
                    }

                    // Cell alignment
                    for (Int32 iCnt = 1; iCnt < dtIncluded.Columns.Count; iCnt++)
                    {
                        // The format of a whole sheet column is picked from its header name: date
                        // columns get dd-MM-yyyy left-aligned, names in format_cols get the
                        // numeric format, and others are left-aligned text.
                        if (dtIncluded.Columns[iCnt - 1].ColumnName.ToLower().Contains("date"))
                        {
                            xlWorkSheet.Columns[iCnt].NumberFormat = "dd-MM-yyyy";
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                        else if (format_cols.Where(x => x == dtIncluded.Columns[iCnt - 1].ColumnName).Count() > 0)
                        {
                            xlWorkSheet.Columns[iCnt].NumberFormat = "#,##0.00";
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                        else
                        {
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                    }

                    // UsedRange covers the banners, header and data written above, so column
                    // widths are fitted to that content.
                    Excel.Range xlWorkSheet_range = xlWorkSheet.UsedRange;
                    xlWorkSheet_range.Columns.AutoFit();
                }

                // others data
                if (_G2BITC.OthersData.Count > 0)
                {
                    // This block mirrors the first one but reads OthersData and uses the
                    // eleven-column table.
                    iColNo = dtExcluded.Columns.Count;
                    if (_G2BITC.OthersData.Count > 0)
                    {
                        var worksheets = xlWorkBook.Sheets;
                        // A new worksheet is inserted after the first sheet, so the accounts sheet
                        // stays first in the workbook.
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Type.Missing, worksheets[1], Type.Missing, Type.Missing);
                        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Sheets["Sheet2"];
                    }

                    // Startup Data
                    xlWorkSheet.Name = "Others Data";
                    // The banner and title rows follow the same layout as the first sheet, here
                    // spanning eleven columns with the title "Others Data".
                    xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, iColNo]].Merge();
                    Excel.Range EXLRANGE = xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, iColNo]];
                    EXLRANGE.FormulaR1C1 = objPref.sCompanyName;
                    EXLRANGE.HorizontalAlignment = 3;
                    EXLRANGE.VerticalAlignment = 1;
                    EXLRANGE.Interior.Color = ColorTranslator.ToOle(Color.Olive);
                    EXLRANGE.Font.Color = ColorTranslator.ToOle(Color.Black);
                    EXLRANGE.Font.Size = 12;
                    EXLRANGE.Font.Underline = false;
                    xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, iColNo]].Merge();
                    EXLRANGE = xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, iColNo]];
                    EXLRANGE.FormulaR1C1 = "Others Data";
                    EXLRANGE.HorizontalAlignment = 3;
                    EXLRANGE.VerticalAlignment = 1;
                    EXLRANGE.Interior.Color = ColorTranslator.ToOle(Color.Olive);
                    EXLRANGE.Font.Color = ColorTranslator.ToOle(Color.Black);
                    EXLRANGE.Font.Size = 12;
                    EXLRANGE.Font.Underline = false;

                    // Report Header
                    for (Int32 iCnt = 1; iCnt <= iColNo; iCnt++)
                    {
                        String sColName = dtExcluded.Columns[iCnt - 1].ColumnName;
                        EXLRANGE = (Excel.Range)xlWorkSheet.Cells[4, iCnt];
                        EXLRANGE.Interior.Color = ColorTranslator.ToOle(ColorTranslator.FromHtml("#9999ff"));
                        EXLRANGE.Font.Size = 12;
                        EXLRANGE.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin,
                            Excel.XlColorIndex.xlColorIndexAutomatic, Excel.XlColorIndex.xlColorIndexAutomatic);
                        EXLRANGE.Value2 = sColName;
                    }

                    // DataTable
                    if (dtExcluded.Rows.Count > 0)
                    {
                        // Same array conversion and single bulk write as the first sheet, with
                        // Remarks copied as plain text.
                        object[,] arr = new object[dtExcluded.Rows.Count, dtExcluded.Columns.Count];
                        for (int r = 0; r < dtExcluded.Rows.Count; r++)
                        {
                            for (int c = 0; c < dtExcluded.Columns.Count; c++)
                            {
                                if (dtExcluded.Columns[c].ColumnName.ToLower().Contains("date"))
                                {
                                    if (!String.IsNullOrWhiteSpace(Convert.ToString(dtExcluded.Rows[r][c])))
                                    {
                                        double dateval = DateTime.Parse(dtExcluded.Rows[r][c].ToString(), cultureinfo).ToOADate();
                                        arr[r, c] = global::DradeVel.BL.BL_General.FromExcelSerialDate(dateval);
                                    }
                                    else
                                    {
                                        arr[r, c] = dtExcluded.Rows[r][c];
                                    }
                                }
                                else
                                {
                                    arr[r, c] = dtExcluded.Rows[r][c];
                                }
                            }
                        }
                        dynamic startCell = xlWorkSheet.Cells[5, 1];
                        // With eleven columns, four records fill rows 5 to 8 across columns 1 to
                        // 11.
                        dynamic endCell = xlWorkSheet.Cells[dtExcluded.Rows.Count + 4, dtExcluded.Columns.Count];
                        dynamic writeRange = xlWorkSheet.Range[startCell, endCell];
                        writeRange.Value2 = arr;
                    }

                    // Cell alignment
                    for (Int32 iCnt = 1; iCnt < dtExcluded.Columns.Count; iCnt++)
                    {
                        // Column formatting uses the same name rules as the first sheet; voucher
                        // type and voucher number fall to the left-aligned branch.
                        if (dtExcluded.Columns[iCnt - 1].ColumnName.ToLower().Contains("date"))
                        {
                            xlWorkSheet.Columns[iCnt].NumberFormat = "dd-MM-yyyy";
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                        else if (format_cols.Where(x => x == dtExcluded.Columns[iCnt - 1].ColumnName).Count() > 0)
                        {
                            xlWorkSheet.Columns[iCnt].NumberFormat = "#,##0.00";
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                        else
                        {
                            xlWorkSheet.Columns[iCnt].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                            xlWorkSheet.Columns[iCnt].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        }
                    }

                    Excel.Range xlWorkSheet_range = xlWorkSheet.UsedRange;
                    xlWorkSheet_range.Columns.AutoFit();
                }

                // Only the sheet reference last held in xlWorkSheet, the workbook and the
                // application are passed to releaseobject. This runs only when no exception was
                // raised.
                releaseobject(xlWorkSheet);
                releaseobject(xlWorkBook);
                releaseobject(xlApp);
            }
            catch (Exception ex)
            {
                // Failures from parsing, Interop or data access are shown to the user and logged
                // with a timestamp. The exception is not rethrown, so callers cannot tell that the
                // export failed.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                global::TelsaRix.Schema.SetLog.Log("DradeVelUI", DateTime.Now.ToString() + 
                    " ExportSummaryDataToExcel : " + ex.Message.ToString());
            }
        }
    }
}
