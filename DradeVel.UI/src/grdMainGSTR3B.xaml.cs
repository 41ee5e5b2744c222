using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using IxlaBex.GST.BL;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-3B screen's main piece, which no part holds: the constructor FWindow calls with
    /// the version, the section tables and the return that grdMainGSTR3B.cs and
    /// grdMainGSTR3B_Cal.cs read, and the list/table/Excel helpers they call. The month list is
    /// the GST screens' (July 2017 or the accounting year's April to the current month); Load
    /// reads the month's return (BLReturnsOnline.GetDradeVelR3BData) into the tables and the
    /// ITC grid; Export calls ExportToExcel.
    /// </summary>
    public partial class grdMainGSTR3B : Grid
    {
        private readonly int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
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
            cmbMonths.ItemsSource = new BLGeneralW().BindcmbMonth(iCompId);
            // The ITC grid's columns are the ones GetEligibleITCEditableGridData and ExportToExcel
            // read back, bound to GST3BEligibleITC's fields; its rows are DGV_ITC_dt's, in order.
            string[,] sITCColumns = { { "sDetails", "Details", "Details" }, { "dIntegratedTax", "IGST", "Integrated Tax" }, { "dCentralTax", "CGST", "Central Tax" }, { "dStateTax", "SGST", "State/UT Tax" }, { "dCess", "Cess", "Cess" } };
            for (int i = 0; i < sITCColumns.GetLength(0); i++)
                fgEligibleITC.AddColumnToGrid(new GridColumnDetails { Name = sITCColumns[i, 0], DataPropertyname = sITCColumns[i, 1], HeaderText = sITCColumns[i, 2], ColumnType = GridColumnType.Text,
                    DataType = i == 0 ? ColumnDataType.String : ColumnDataType.Double, ReadOnly = i == 0, Width = i == 0 ? 420 : 120 });
        }

        /// <summary>
        /// The month's return, asked as the web part asks it (GSTController.ReturnsGSTR3BData) for the company's
        /// own GSTIN and state (the old state code before the Daman/Diu merger date), into the six
        /// section tables, the return and the ITC grid.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(cmbMonths.Text))
                {
                    FControls.FMessageBox.Show("Month selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                string sError = string.Empty;
                int iEnableCrDrBodyFldsQuery = 0, iAggregateTurnover = 0, iOLDStateCode = 0;
                GSTPreferences objPref = new BLPreferences().GetPreferencesDetails(iCompId, FConvert.GetYearId(iCompId), ref sError);
                int.TryParse(objPref.sOLDStateCode, out iOLDStateCode);
                GSTInvoiceReturns Filter = new GSTInvoiceReturns { GSTReturnType = 1, SourceType = 1, bFocusOnlineReport = true, sMultiEntityGroupMasterIds = string.Empty, sDateMonth = cmbMonths.Text, Filter = new InvoiceFilter() };
                Filter.sStartEndDate = new BLGSTR1().GetSEDatesQry(cmbMonths.Text.Replace(" ", ""), ref iEnableCrDrBodyFldsQuery, ref iAggregateTurnover);
                Filter.iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery;
                Filter.iAggregateTurnover = iAggregateTurnover;
                Filter.iPrefPlaceofSupply = objBLGen.GetDamanDiuFlag(cmbMonths.Text.Replace(" ", "")) == 0 && iOLDStateCode > 0 ? iOLDStateCode : (string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode));
                G3BData objG3B = new BLReturnsOnline().GetDradeVelR3BData(iCompId, objPref, Filter, out sError);
                if (objG3B == null)
                {
                    FControls.FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                objSG3b = objG3B.GSTR3BTotal;
                DGV_OS_IS_lab_RC_dt = ToDataTable(objG3B.lst3BOutwardSuppliesInwardReverseCharge);
                DGV_ECom_dt = ToDataTable(objG3B.lstEcomSupplies);
                // 3.2 one row a state: unregistered, composition and UIN holders side by side.
                DGV_ISs_UP_dt = ToDataTable(objG3B.lst3BInterURCompositionUINSupplies.GroupBy(x => x.PlaceofSupply).Select(g => new GST3BInterURCompositionUINSuppliesRevised
                {
                    PlaceofSupply = g.Key,
                    TaxableValueUR = g.Where(x => x.NatureofSupplies == "Supplies made to Unregistered Persons").Sum(x => x.TaxableValue),
                    IGSTAmountUR = g.Where(x => x.NatureofSupplies == "Supplies made to Unregistered Persons").Sum(x => x.IGSTAmount),
                    TaxableValueCT = g.Where(x => x.NatureofSupplies == "Supplies made to Composition Taxable Persons").Sum(x => x.TaxableValue),
                    IGSTAmountCT = g.Where(x => x.NatureofSupplies == "Supplies made to Composition Taxable Persons").Sum(x => x.IGSTAmount),
                    TaxableValueUN = g.Where(x => x.NatureofSupplies == "Supplies made to UIN holders").Sum(x => x.TaxableValue),
                    IGSTAmountUN = g.Where(x => x.NatureofSupplies == "Supplies made to UIN holders").Sum(x => x.IGSTAmount)
                }).ToList());
                DGV_ITC_dt = ToDataTable(objG3B.lstGST3BEligibleITC);
                DGV_Nill_Non_GST_dt = ToDataTable(objG3B.lstGST3BExemptNilNonGSTInward);
                DGV_Pay_Tax_dt = ToDataTable(objG3B.lst3BGST3BPaymentofTax);
                fgEligibleITC.GridRows = objG3B.lstGST3BEligibleITC.Count;
                fgEligibleITC.DataSource = objG3B.lstGST3BEligibleITC.ToArray();
            }
            catch (Exception exc)
            {
                FControls.FMessageBox.Show(exc.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR3B] btnLoad_Click : " + exc.Message);
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            ExportToExcel();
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
