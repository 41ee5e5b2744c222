/*
 * Gathers GSTR-3B figures from the form's grids and DataTables and prepares them for export,
 * writing edited ITC amounts back into the shared `objSG3b` model along the way.
 * `GetEligibleITCEditableGridData` reads selected rows of the `fgEligibleITC` grid into `itc_avl`
 * items. `ExportToExcel` checks that six section tables hold data and renames their columns in
 * place to report headings. It then copies the reclaimed-ITC row from the grid into both the ITC
 * table and the model's "RUL" entry, and passes everything with the month and year to
 * `ConvertToExcel`. `releaseobject` frees a COM object and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.UI
{
    public partial class grdMainGSTR3B : Grid
    {
        #region Methods

        /// <summary>
        /// Builds a list with at most two items, taken in grid order from the rows at positions 5
        /// and 9 only; with fewer than six rows it returns an empty list. Returns null if any error
        /// occurs, so callers must check for null as well as for an empty list.
        /// </summary>
        private List<itc_avl> GetEligibleITCEditableGridData()
        {
            List<itc_avl> itcItems = new List<itc_avl>();
            try
            {
                for (int i = 0; i < this.fgEligibleITC.GridRows; i++)
                {
                    // The two branches are identical apart from the row index; each copies the
                    // details text and four tax amounts, rounded to two places. Rounding is to
                    // even, so 2.345 becomes 2.34 while 2.355 becomes 2.36.
                    if (i == 5)
                        itcItems.Add(new itc_avl
                        {
                            ty = Convert.ToString(fgEligibleITC.GetText(i, "sDetails")),
                            camt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCentralTax"))), 2),
                            samt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dStateTax"))), 2),
                            iamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dIntegratedTax"))), 2),
                            csamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCess"))), 2)
                        });
                    else if (i == 9)
                        itcItems.Add(new itc_avl
                        {
                            ty = Convert.ToString(fgEligibleITC.GetText(i, "sDetails")),
                            camt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCentralTax"))), 2),
                            samt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dStateTax"))), 2),
                            iamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dIntegratedTax"))), 2),
                            csamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCess"))), 2)
                        });
                }
            }
            catch (Exception exc)
            {
                // An empty or non-numeric tax cell makes the decimal conversion throw, which ends
                // here; the user sees the message and it is also appended to the UI log.
                FControls.FMessageBox.Show(exc.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR3B] GetEligibleITCEditableGridData : " + exc.Message);
                return null;
            }
            return itcItems;
        }

        /// <browse>- Export GSTR3B data to Excel Format</browse>
        private void ExportToExcel()
        {
            try
            {
                string ErrorMessage = string.Empty;

                // Export stops only when all six section tables are empty; if any one has rows,
                // the rest of the method runs on all of them.
                if (DGV_OS_IS_lab_RC_dt.Rows.Count == 0 && DGV_ECom_dt.Rows.Count == 0 && DGV_ISs_UP_dt.Rows.Count == 0 && DGV_ITC_dt.Rows.Count == 0 && DGV_Nill_Non_GST_dt.Rows.Count == 0 && DGV_Pay_Tax_dt.Rows.Count == 0)
                {
                    FControls.FMessageBox.Show("Please load the data.", "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                // Columns are renamed by position on the live tables, not on copies, so each table
                // must keep this column order; once renamed, they keep the new headings after this
                // method returns.
                if (DGV_ECom_dt.Rows.Count > 0)
                {
                    DGV_ECom_dt.Columns[0].ColumnName = "Nature of Supplies";
                    DGV_ECom_dt.Columns[1].ColumnName = "Total Taxable value";
                    DGV_ECom_dt.Columns[2].ColumnName = "Integrated Tax";
                    DGV_ECom_dt.Columns[3].ColumnName = "Central Tax";
                    DGV_ECom_dt.Columns[4].ColumnName = "State/UT Tax";
                    DGV_ECom_dt.Columns[5].ColumnName = "Cess";
                }

                if (DGV_OS_IS_lab_RC_dt.Rows.Count > 0)
                {
                    DGV_OS_IS_lab_RC_dt.Columns[0].ColumnName = "Nature of Supplies";
                    DGV_OS_IS_lab_RC_dt.Columns[1].ColumnName = "Total Taxable value";
                    DGV_OS_IS_lab_RC_dt.Columns[2].ColumnName = "Integrated Tax";
                    DGV_OS_IS_lab_RC_dt.Columns[3].ColumnName = "Central Tax";
                    DGV_OS_IS_lab_RC_dt.Columns[4].ColumnName = "State/UT Tax";
                    DGV_OS_IS_lab_RC_dt.Columns[5].ColumnName = "Cess";
                }

                if (DGV_ISs_UP_dt.Rows.Count > 0)
                {
                    DGV_ISs_UP_dt.Columns[0].ColumnName = "Place of Supply (State/UT)";
                    // The UR, CT and UN suffixes keep the three repeated taxable-value and tax
                    // column pairs distinct, since a DataTable cannot hold two columns with the
                    // same name.
                    DGV_ISs_UP_dt.Columns[1].ColumnName = "Total Taxable valueUR";
                    DGV_ISs_UP_dt.Columns[2].ColumnName = "Amount of Integrated TaxUR";
                    DGV_ISs_UP_dt.Columns[3].ColumnName = "Total Taxable valueCT";
                    DGV_ISs_UP_dt.Columns[4].ColumnName = "Amount of Integrated TaxCT";
                    DGV_ISs_UP_dt.Columns[5].ColumnName = "Total Taxable valueUN";
                    DGV_ISs_UP_dt.Columns[6].ColumnName = "Amount of Integrated TaxUN";
                }
                // Maps the ITC table onto typed rows so the reclaimed line can be patched from the
                // grid before the table is rebuilt.
                List<GST3BEligibleITC> itcItems = ConvertToList<GST3BEligibleITC>(DGV_ITC_dt);
                if (itcItems.Count > 0)
                {
                    for (int i = 0; i < itcItems.Count; i++)
                    {
                        // List position `i` is used as the grid row index, so this assumes the ITC
                        // table rows and the grid rows are in the same order.
                        if (itcItems[i].Details == "(1) ITC reclaimed which was reversed under Table 4(B)(2) in earlier tax period")
                        {
                            itcItems[i].IGST = Math.Round(Convert.ToDouble(Convert.ToString(fgEligibleITC.GetText(i, "dIntegratedTax"))), 2);
                            itcItems[i].CGST = Math.Round(Convert.ToDouble(Convert.ToString(fgEligibleITC.GetText(i, "dCentralTax"))), 2);
                            itcItems[i].SGST = Math.Round(Convert.ToDouble(Convert.ToString(fgEligibleITC.GetText(i, "dStateTax"))), 2);
                            itcItems[i].Cess = Math.Round(Convert.ToDouble(Convert.ToString(fgEligibleITC.GetText(i, "dCess"))), 2);
                        }
                    }
                    // Replaces the table with one rebuilt from the patched list; the column
                    // renames further down then apply to this new table.
                    DGV_ITC_dt = ToDataTable(itcItems);
                }
                // Takes the first ineligible-ITC entry whose type is "RUL"; if there is none,
                // indexing the empty list throws and the catch block reports it. The fields are
                // then set on that entry itself, so the change stays in `objSG3b` after export.
                itc_inelg ss = objSG3b.itc_elg.itc_inelg.Where(x => x.ty == "RUL").ToList()[0];
                for (int i = 0; i < this.fgEligibleITC.GridRows; i++)
                {
                    string strTypeOfITC = Convert.ToString(fgEligibleITC.GetText(i, "sDetails"));
                    // Matching is by exact text, so any change to the grid's wording leaves `ss`
                    // with its previous amounts.
                    if (strTypeOfITC == "(1) ITC reclaimed which was reversed under Table 4(B)(2) in earlier tax period")
                    {
                        ss.iamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dIntegratedTax"))), 2);
                        ss.camt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCentralTax"))), 2);
                        ss.samt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dStateTax"))), 2);
                        ss.csamt = Math.Round(Convert.ToDecimal(Convert.ToString(fgEligibleITC.GetText(i, "dCess"))), 2);
                    }
                }

                if (DGV_ITC_dt.Rows.Count > 0)
                {
                    DGV_ITC_dt.Columns[0].ColumnName = "Details";
                    DGV_ITC_dt.Columns[1].ColumnName = "Integrated Tax";
                    DGV_ITC_dt.Columns[2].ColumnName = "Central Tax";
                    DGV_ITC_dt.Columns[3].ColumnName = "State/UT Tax";
                    DGV_ITC_dt.Columns[4].ColumnName = "Cess";
                }

                if (DGV_Nill_Non_GST_dt.Rows.Count > 0)
                {
                    DGV_Nill_Non_GST_dt.Columns[0].ColumnName = "Name Of Supplies";
                    DGV_Nill_Non_GST_dt.Columns[1].ColumnName = "Inter-State Supplies";
                    DGV_Nill_Non_GST_dt.Columns[2].ColumnName = "Intra-State Supplies";
                }

                if (DGV_Pay_Tax_dt.Rows.Count > 0)
                {
                    DGV_Pay_Tax_dt.Columns[0].ColumnName = "Description";
                    DGV_Pay_Tax_dt.Columns[1].ColumnName = "Tax Payable";
                    DGV_Pay_Tax_dt.Columns[2].ColumnName = "Integrated Tax";
                    DGV_Pay_Tax_dt.Columns[3].ColumnName = "Central Tax";
                    DGV_Pay_Tax_dt.Columns[4].ColumnName = "State/UT Tax";
                    DGV_Pay_Tax_dt.Columns[5].ColumnName = "Cess";
                    DGV_Pay_Tax_dt.Columns[6].ColumnName = "Tax Paid TDS/TCS";
                    DGV_Pay_Tax_dt.Columns[7].ColumnName = "Tax/Cess Paid in cash";
                    DGV_Pay_Tax_dt.Columns[8].ColumnName = "Interest";
                    DGV_Pay_Tax_dt.Columns[9].ColumnName = "Late Fee";
                }
                // Expects text with a space between month and year, for example "Month Year"
                // giving "Month" and "Year". Text without a space makes `IndexOf` return -1, so
                // `Substring` throws and the catch block runs.
                string yearMonth = cmbMonths.Text;
                string clsMonth = yearMonth.Substring(0, yearMonth.IndexOf(" "));
                string clsYear = yearMonth.Substring(yearMonth.IndexOf(" ") + 1);
                // All six tables are passed even if some are empty; only the all-empty case was
                // stopped earlier.
                bool Greturn = ConvertToExcel(clsMonth, clsYear, DGV_OS_IS_lab_RC_dt, DGV_ECom_dt, DGV_ISs_UP_dt, DGV_ITC_dt, DGV_Nill_Non_GST_dt, DGV_Pay_Tax_dt);
            }
            catch (Exception exc)
            {
                FControls.FMessageBox.Show(exc.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR3B] ExportToExcel : " + exc.Message);
                return;
            }
        }

        /// <summary>
        /// Decrements the runtime wrapper's reference to a COM object, such as an Excel interop
        /// object. Any failure is shown to the user rather than passed on.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                FControls.FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            finally
            {
                // Runs whether or not the release succeeded, so wrappers that no longer have
                // references can be collected right away.
                GC.Collect();
            }
        }
        #endregion
    }
}
