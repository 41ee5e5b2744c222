/*
 * Builds a formatted summary worksheet in a new, visible Excel instance through COM interop from a
 * list of GSTR1Report rows. The list is first sorted and lightly normalised, then copied into a
 * DataTable whose column names become the sheet's header row. Three merged title rows carry the
 * company name from objPref, the report name passed in, and the period text shown in cmbMonths.
 * Data is written from row 6 in one block, then whole columns are formatted and auto-fitted. Any
 * exception is shown in a message box and appended to a log file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Excel = Microsoft.Office.Interop.Excel;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {
        #region "Private Methods"

        private void ExportSummaryDataToExcel(List<GSTR1Report> lstSumData, string sName)
        {
            try
            {
                // Enumerable.OrderBy is a stable sort and each call re-sorts the whole list, so
                // the last call gives the main key: rows end up ordered by VName, then by the
                // PadNumbers key of InvNo, then by InvDate.
                lstSumData = lstSumData.OrderBy(x => x.InvDate).OrderBy(x => PadNumbers(x.InvNo)).OrderBy(x => x.VName).ToList();
                // Only rows whose BusinessType is "EXEMPT" and whose ReverseCharge is exactly
                // "EXEMPTCDN" are changed; their ReverseCharge becomes blank in the export.
                lstSumData.Where(x => x.BusinessType == "EXEMPT").ToList().ForEach(x =>
                {
                    if (x.ReverseCharge == "EXEMPTCDN")
                    {
                        x.ReverseCharge = "";
                    }
                });

                // Columns added by name alone are string columns, so every value below is stored
                // as text. Column order here sets the sheet's column order, and the names become
                // the header cells.
                DataTable dt = new DataTable();
                dt.Columns.Add("Vtype");
                dt.Columns.Add("VNo");
                dt.Columns.Add("Vdate");
                dt.Columns.Add("GSTIN");
                dt.Columns.Add("Taxable Value");
                dt.Columns.Add("CGST");
                dt.Columns.Add("SGST");
                dt.Columns.Add("IGST");
                dt.Columns.Add("Cess");
                dt.Columns.Add("Invoice Value");
                dt.Columns.Add("Business Type");
                dt.Columns.Add("Placeof Supply");
                dt.Columns.Add("Reverse Charge");
                dt.Columns.Add("Status");

                foreach (GSTR1Report rgd in lstSumData)
                {
                    DataRow dr = dt.NewRow();
                    dr["Vtype"] = rgd.VName;
                    dr["VNo"] = rgd.InvNo;
                    dr["Vdate"] = rgd.InvDate;
                    dr["GSTIN"] = rgd.GSTIN;
                    dr["Taxable Value"] = rgd.TaxableValue;
                    dr["CGST"] = rgd.CGST;
                    dr["SGST"] = rgd.SGST;
                    dr["IGST"] = rgd.IGST;
                    dr["Cess"] = rgd.Cess;
                    dr["Invoice Value"] = rgd.InvValue;
                    dr["Business Type"] = rgd.BusinessType;
                    // Spaces are removed and the first three characters dropped, e.g. "12 - Some
                    // State" becomes "12-SomeState" and then "SomeState". A non-empty value
                    // shorter than three characters after space removal, or a null, throws, which
                    // ends the export in the catch block.
                    dr["Placeof Supply"] = rgd.PlaceofSupply != "" ? rgd.PlaceofSupply.Replace(" ", string.Empty).Substring(3) : rgd.PlaceofSupply;
                    dr["Reverse Charge"] = rgd.ReverseCharge;
                    dr["Status"] = rgd.Status;
                    dt.Rows.Add(dr);
                }

                int ColumnsCount = dt.Columns.Count;
                Excel.Application xlApp;
                Excel.Workbook xlWorkBook;
                Excel.Worksheet xlWorkSheet;
                object misValue = System.Reflection.Missing.Value;

                xlApp = new Excel.Application();
                xlWorkBook = xlApp.Workbooks.Add(misValue);
                // Excel is shown before any cells are filled, so the user watches the sheet build.
                // If a later step fails, the partly written workbook stays open.
                xlApp.Visible = true;

                xlWorkSheet = xlWorkBook.Sheets["Sheet1"];
                // The worksheet actually written to is the workbook's active sheet, which replaces
                // the one fetched by name on the line above.
                xlWorkSheet = xlWorkBook.ActiveSheet;

                // Rows 1 to 3 are title rows, each merged across every data column. Row 4 stays
                // empty, the header goes in row 5, and data starts at row 6.
                xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, ColumnsCount]].Merge();
                Excel.Range CmpNmRang;
                CmpNmRang = xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, ColumnsCount]];
                CmpNmRang.FormulaR1C1 = objPref.sCompanyName;
                CmpNmRang.HorizontalAlignment = 3;
                CmpNmRang.VerticalAlignment = 1;
                CmpNmRang.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                CmpNmRang.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                CmpNmRang.Font.Size = 12;
                CmpNmRang.Font.Underline = false;


                xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, ColumnsCount]].Merge();
                Excel.Range RepNmRang;
                RepNmRang = xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, ColumnsCount]];
                RepNmRang.FormulaR1C1 = sName;
                RepNmRang.HorizontalAlignment = 3;
                RepNmRang.VerticalAlignment = 1;
                RepNmRang.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                RepNmRang.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                RepNmRang.Font.Size = 12;
                RepNmRang.Font.Underline = false;

                xlWorkSheet.Range[xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, ColumnsCount]].Merge();
                Excel.Range RepTypRang;
                RepTypRang = xlWorkSheet.Range[xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, ColumnsCount]];
                RepTypRang.FormulaR1C1 = cmbMonths.Text;
                RepTypRang.HorizontalAlignment = 3;
                RepTypRang.VerticalAlignment = 1;
                RepTypRang.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                RepTypRang.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                RepTypRang.Font.Size = 12;
                RepTypRang.Font.Underline = false;

                // Excel cells are 1-based while DataTable columns are 0-based, hence i - 1.
                for (int i = 1; i <= ColumnsCount; i++)
                {
                    string Colname = dt.Columns[i - 1].ColumnName;
                    Excel.Range ColVal;
                    ColVal = xlWorkSheet.Cells[5, i];
                    ColVal.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                    ColVal.Font.Size = 12;
                    ColVal.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, Excel.XlColorIndex.xlColorIndexAutomatic);
                    ColVal.Value2 = Colname;
                }

                if (dt.Rows.Count > 0)
                {


                    // Values are collected into a 2-D array so the whole data block can be written
                    // with a single Value2 assignment instead of one COM call per cell.
                    object[,] dtOutput = new object[dt.Rows.Count, dt.Columns.Count];

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            // Any column whose name contains "date", ignoring case, is treated as
                            // a date; in this table that is only Vdate.
                            if (dt.Columns[j].ColumnName.ToLower().Contains("date"))
                            {
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(dt.Rows[i][j])))
                                {
                                    // The text is parsed with the ur-GB culture's date format,
                                    // turned into an OLE Automation serial, and passed through
                                    // BL_General.FromExcelSerialDate. Text that fails to parse
                                    // throws and ends the export in the catch block.
                                    DateTime date1 = Convert.ToDateTime(dt.Rows[i][j], CultureInfo.GetCultureInfo("ur-GB").DateTimeFormat);
                                    dtOutput[i, j] = BL_General.FromExcelSerialDate(date1.ToOADate());
                                }
                                else
                                {
                                    // Blank dates are copied through unchanged.
                                    dtOutput[i, j] = dt.Rows[i][j];
                                }
                            }
                            else
                            {
                                dtOutput[i, j] = dt.Rows[i][j];
                            }
                        }
                    }

                    var firstCol = xlWorkSheet.Cells[6, 1];
                    // The block's last row is offset by the five rows above the data, e.g. 3 data
                    // rows fill rows 6 to 8.
                    var lastCol = xlWorkSheet.Cells[dt.Rows.Count + 5, dt.Columns.Count];
                    var c1 = xlWorkSheet.Range[firstCol, lastCol];
                    c1.Value2 = dtOutput;
                }

                // These are the columns given a two-decimal thousands format and right alignment.
                List<string> nolist = new List<string>() { "Invoice Value", "Taxable Value", "CGST", "SGST", "IGST", "Cess" };

                for (int i = 1; i <= dt.Columns.Count; i++)
                {
                    if (dt.Columns[i - 1].ColumnName.ToLower().Contains("date"))
                    {
                        // Formats are applied to entire columns, so they also reach the title and
                        // header cells in rows 1 to 5.
                        xlWorkSheet.Columns[i].NumberFormat = "dd-MM-yyyy";
                        xlWorkSheet.Columns[i].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        xlWorkSheet.Columns[i].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    }
                    else if (nolist.Where(x => x == dt.Columns[i - 1].ColumnName).Count() > 0)
                    {
                        xlWorkSheet.Columns[i].NumberFormat = "#,##0.00";
                        xlWorkSheet.Columns[i].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                        xlWorkSheet.Columns[i].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    }
                    else
                    {
                        xlWorkSheet.Columns[i].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                        xlWorkSheet.Columns[i].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    }
                }


                Excel.Range rangeAll = xlWorkSheet.UsedRange;
                // AutoFit runs over the used range only after all values and formats are in place,
                // so widths reflect the final content.
                rangeAll.Columns.AutoFit();

                // The workbook is neither saved nor closed and Excel is not quit, so the user
                // keeps the open sheet.
                releaseobject(xlWorkSheet);
                releaseobject(xlWorkBook);
                releaseobject(xlApp);
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line adds a timestamp and the method name to the exception message.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] ExportSummaryDataToExcel : " + Ex.Message);
            }
        }

        #endregion "Private Methods"
    }
}
