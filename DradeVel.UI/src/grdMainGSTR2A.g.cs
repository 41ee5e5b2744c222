#pragma checksum "..\..\grdMainGSTR2A.xaml" "{406ea660-64cf-4c82-b6f0-42d48172a799}" "E7D3431024DC614BC5A4907DD44EB94C"

using FControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;


namespace DradeVel.UI {
    /// <summary>
    /// grdMainGSTR2A
    /// </summary>
    public partial class grdMainGSTR2A : System.Windows.Controls.Grid, System.Windows.Markup.IComponentConnector {
        private void ExportToExcel(FControls.FGrid FGridView, string sName) {
            try {
                if (FGridView != null) {
                    using (new OverrideCursor(Cursors.Wait)) {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        bool f = false;
                        if (FGridView != fgMatchedData && FGridView != fgMismatchedData) {
                            f = true;
                        }
                        foreach (FControls.GridColumnDetails column in FGridView.Columns) {
                            if (!column.Hidden && f) dt.Columns.Add(column.HeaderText);
                            f = true;
                        }
                        for (int i = 0; i < FGridView.GridRows; i++) {
                            f = false;
                            System.Data.DataRow dr = dt.NewRow();
                            int x = 0;
                            if (FGridView != fgMatchedData && FGridView != fgMismatchedData) {
                                f = true;
                            }
                            foreach (FControls.GridColumnDetails column in FGridView.Columns) {
                                if (!column.Hidden && f) {
                                    dr[x] = FGridView.GetText(i, column.Name);
                                    x++;
                                }
                                f = true;
                            }
                            dt.Rows.Add(dr);
                        }
                        //Create an Excel application instance
                        int colcount = dt.Columns.Count;
                        Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
                        //Create a new workbook
                        object misValue = System.Reflection.Missing.Value;
                        Microsoft.Office.Interop.Excel.Workbook workbook = excelApp.Workbooks.Add(misValue);
                        //Make the Excel application visible to the user
                        excelApp.Visible = true;
                        //Access the first worksheet in the new workbook
                        Microsoft.Office.Interop.Excel.Worksheet excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets["Sheet1"];
                        //Access the currently active worksheet in the Excel application
                        excelWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.ActiveSheet;
                        excelWorkSheet.Range[excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[1, colcount]].Merge();
                        Microsoft.Office.Interop.Excel.Range title = excelWorkSheet.Range[excelWorkSheet.Cells[1, 1], excelWorkSheet.Cells[1, colcount]];
                        title.FormulaR1C1 = objPref.sCompanyName;
                        title.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        title.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                        title.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        title.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        title.Font.Size = 12;
                        title.Font.Underline = false;
                        excelWorkSheet.Range[excelWorkSheet.Cells[2, 1], excelWorkSheet.Cells[2, colcount]].Merge();
                        title = excelWorkSheet.Range[excelWorkSheet.Cells[2, 1], excelWorkSheet.Cells[2, colcount]];
                        title.FormulaR1C1 = sName;
                        title.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        title.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                        title.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        title.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        title.Font.Size = 12;
                        title.Font.Underline = false;
                        excelWorkSheet.Range[excelWorkSheet.Cells[3, 1], excelWorkSheet.Cells[3, colcount]].Merge();
                        title = excelWorkSheet.Range[excelWorkSheet.Cells[3, 1], excelWorkSheet.Cells[3, colcount]];
                        title.FormulaR1C1 = cmbMonths.Text;
                        title.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                        title.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                        title.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        title.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        title.Font.Size = 12;
                        title.Font.Underline = false;
                        int index = 0;
                        for (int i = 1; i <= colcount; i++) {
                            string ch = dt.Columns[i - 1].ColumnName;
                            title = (Microsoft.Office.Interop.Excel.Range)excelWorkSheet.Cells[5, i];
                            title.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                            title.Font.Size = 12;
                            title.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                            excelWorkSheet.Cells[5, i] = ch;
                            index++;
                        }
                        if (dt.Rows.Count > 0) {
                            object[,] temp = new object[dt.Rows.Count, dt.Columns.Count];
                            for (int i = 0; i < dt.Rows.Count; i++) {
                                for (int j = 0; j < dt.Columns.Count; j++) {
                                    if (dt.Columns[j].ColumnName.ToLower().Contains("date")) {
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(dt.Rows[i][j]))) {
                                            string dtval = Convert.ToString(dt.Rows[i][j]).Replace('-', '/');
                                            temp[i, j] = FromExcelSerialDate(DateTime.ParseExact(dtval, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToOADate());
                                        } else
                                            temp[i, j] = (dt.Rows[i][j]);
                                    } else
                                        temp[i, j] = (dt.Rows[i][j]);
                                }
                            }
                            var cell1 = excelWorkSheet.Cells[6, 1];
                            var cell2 = excelWorkSheet.Cells[dt.Rows.Count + 5, dt.Columns.Count];
                            var cell = excelWorkSheet.Range[cell1, cell2];
                            cell.Value2 = temp;
                        }
                        List<string> lstNumArrays = new List<string>() { "Inv Value", "Taxable Value", "CGST", "SGST", "IGST", "Cess" };
                        for (int i = 1; i <= dt.Columns.Count; i++) {
                            if (dt.Columns[i - 1].ColumnName.ToLower().Contains("date")) {
                                excelWorkSheet.Columns[i].NumberFormat = "dd-MM-yyyy";
                                excelWorkSheet.Columns[i].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                                excelWorkSheet.Columns[i].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                            } else if (lstNumArrays.Where(x => x == dt.Columns[i - 1].ColumnName).Count() > 0) {
                                excelWorkSheet.Columns[i].NumberFormat = "#,##0.00";
                                excelWorkSheet.Columns[i].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                                excelWorkSheet.Columns[i].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                            } else {
                                excelWorkSheet.Columns[i].HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                                excelWorkSheet.Columns[i].VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                            }
                        }
                        excelWorkSheet.UsedRange.Columns.AutoFit();
                        releaseobject(excelWorkSheet);
                        releaseobject(workbook);
                        releaseobject(excelApp);
                    }
                }
            } catch (System.Exception ex) {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] ExportToExcel : " + ex.Message);
            }
        }
    }
}
