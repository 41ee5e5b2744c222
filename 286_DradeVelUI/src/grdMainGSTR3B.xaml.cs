using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Controls;
using ClosedXML.Excel;
using DradeVel.BL;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-3B screen's main piece, which no part holds: the constructor FWindow calls with
    /// the version, the section tables and the return that grdMainGSTR3B.cs and
    /// grdMainGSTR3B_Cal.cs read, and the list/table/Excel helpers they call.
    /// </summary>
    public partial class grdMainGSTR3B : Grid
    {
        private readonly BL_General objBLGen = new BL_General();

        // The six sections as the export names their columns: 3.1, 3.1.1, 3.2, 4, 5, 6.1.
        private DataTable DGV_OS_IS_lab_RC_dt = new DataTable();
        private DataTable DGV_ECom_dt = new DataTable();
        private DataTable DGV_ISs_UP_dt = new DataTable();
        private DataTable DGV_ITC_dt = new DataTable();
        private DataTable DGV_Nill_Non_GST_dt = new DataTable();
        private DataTable DGV_Pay_Tax_dt = new DataTable();

        // The month's return (its ineligible ITC the export edits).
        private GSTR3B_Total objSG3b = new GSTR3B_Total();

        public grdMainGSTR3B(string sVersion)
        {
            InitializeComponent();
        }

        private List<T> ConvertToList<T>(DataTable dt)
        {
            return objBLGen.ConvertToList<T>(dt);
        }

        private DataTable ToDataTable<T>(List<T> items)
        {
            return objBLGen.ToDataTable(items);
        }

        /// <summary>
        /// The sections into one sheet, each under its heading, as the web part's GSTR-3B export
        /// lays them out; saved in the temp folder's "GSTR3B Upload" as Month_Year_HHmmss.xlsx.
        /// </summary>
        private bool ConvertToExcel(string sMonth, string sYear, params DataTable[] dtSections)
        {
            string[] sHeadings = {
                "3.1 Details of Outward Supplies and inward supplies liable to reverse charge",
                "3.1.1 Details of Supplies notified under section 9(5) of the CGST Act",
                "3.2 Of the supplies shown in 3.1 (a), details of inter-state supplies made to unregistered persons, composition taxable persons and UIN holders",
                "4. Eligible ITC",
                "5. Values of exempt, nil-rated and non-GST inward supplies",
                "6.1 Payment of tax" };
            using (XLWorkbook wb = new XLWorkbook())
            {
                IXLWorksheet ws = wb.Worksheets.Add("Sheet1");
                ws.Cell(1, 1).Value = "Form GSTR-3B";
                ws.Cell(2, 1).Value = "Month";
                ws.Cell(2, 2).Value = sMonth;
                ws.Cell(3, 1).Value = "Year";
                ws.Cell(3, 2).Value = sYear;
                int iRow = 5;
                for (int s = 0; s < dtSections.Length; s++)
                {
                    ws.Cell(iRow, 2).Value = sHeadings[s];
                    ws.Cell(iRow, 2).Style.Font.Bold = true;
                    iRow++;
                    for (int c = 0; c < dtSections[s].Columns.Count; c++)
                    {
                        ws.Cell(iRow, c + 2).Value = dtSections[s].Columns[c].ColumnName;
                        ws.Cell(iRow, c + 2).Style.Font.Bold = true;
                    }
                    foreach (DataRow dr in dtSections[s].Rows)
                    {
                        iRow++;
                        for (int c = 0; c < dtSections[s].Columns.Count; c++)
                            ws.Cell(iRow, c + 2).Value = Convert.ToString(dr[c]);
                    }
                    iRow += 2;
                }
                string sFolder = Path.Combine(Path.GetTempPath(), "GSTR3B Upload");
                Directory.CreateDirectory(sFolder);
                wb.SaveAs(Path.Combine(sFolder, sMonth + "_" + sYear + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx"));
            }
            return true;
        }
    }
}
