/*
 * Fills a grid control with detail rows from a list of DGVGSTR9 items, as part of the grdMainGSTR9
 * partial class. The grid's column names are gathered once, then each list item gets one new row,
 * and each of a fixed set of named columns is filled only if the grid defines it. That lets grids
 * with different column layouts share this one routine. Any exception stops the binding, is shown
 * to the user in a message box and is written to a log file.
 */
#region NameSpaces
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
#endregion
namespace DradeVel.UI
{
    /// <summary>
            /// Interaction logic for grdMainGSTR9.xaml
            /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// Takes the target grid and the items to show. Item idx is written to grid row idx.
        /// </summary>
        private void BindDataintoGrids(FControls.FGrid fgv, List<DGVGSTR9> lstDetails)
        {
            try
            {
                // A null or empty list adds no rows and leaves the grid as it was.
                if (lstDetails != null && lstDetails.Count() > 0)
                {
                    // Collects the names of the grid's columns. Each check below then skips a
                    // field whose column this grid lacks, instead of calling SetCellText with an
                    // unknown column name.
                    List<string> strColumns = new List<string>();
                    for (int i = 0; i < fgv.Columns.Count; i++)
                    {
                        strColumns.Add(fgv.Columns[i].Name);
                    }
                    for (int idx = 0; idx < lstDetails.Count(); idx++)
                    {
                        // Adds the row that the SetCellText calls below address by idx.
                        fgv.AddRowToGrid();
                        // Where(...).Count() > 0 tests whether the column exists. Matching is
                        // exact and case-sensitive, so a column named "sno" would not receive the
                        // value.
                        if (strColumns.Where(x => x == "SNO").Count() > 0)
                        {
                            fgv.SetCellText(idx, "SNO", lstDetails[idx].SNO);
                        }
                        if (strColumns.Where(x => x == "Description").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Description", lstDetails[idx].Description);
                        }
                        if (strColumns.Where(x => x == "TaxableValue").Count() > 0)
                        {
                            fgv.SetCellText(idx, "TaxableValue", lstDetails[idx].TaxableValue);
                        }
                        if (strColumns.Where(x => x == "CentralTax").Count() > 0)
                        {
                            // The column name and the property name differ here: the CentralTax
                            // column shows the item's CGST value.
                            fgv.SetCellText(idx, "CentralTax", lstDetails[idx].CGST);
                        }
                        if (strColumns.Where(x => x == "StateTaxUTTax").Count() > 0)
                        {
                            // StateTaxUTTax shows SGST.
                            fgv.SetCellText(idx, "StateTaxUTTax", lstDetails[idx].SGST);
                        }
                        if (strColumns.Where(x => x == "IntegratedTax").Count() > 0)
                        {
                            // IntegratedTax shows IGST.
                            fgv.SetCellText(idx, "IntegratedTax", lstDetails[idx].IGST);
                        }
                        if (strColumns.Where(x => x == "Cess").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Cess", lstDetails[idx].Cess);
                        }
                        if (strColumns.Where(x => x == "Type").Count() > 0)
                        {
                            // Type is copied from the item as is. Which columns appear depends
                            // only on the grid passed in.
                            fgv.SetCellText(idx, "Type", lstDetails[idx].Type);
                        }
                        if (strColumns.Where(x => x == "TaxPayable").Count() > 0)
                        {
                            fgv.SetCellText(idx, "TaxPayable", lstDetails[idx].TaxPayable);
                        }
                        if (strColumns.Where(x => x == "Paidthroughcash").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Paidthroughcash", lstDetails[idx].Paidthroughcash);
                        }
                        if (strColumns.Where(x => x == "Payable").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Payable", lstDetails[idx].Payable);
                        }
                        if (strColumns.Where(x => x == "Paid").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Paid", lstDetails[idx].Paid);
                        }
                        if (strColumns.Where(x => x == "Interest").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Interest", lstDetails[idx].Interest);
                        }
                        if (strColumns.Where(x => x == "Penalty").Count() > 0)
                        {
                            fgv.SetCellText(idx, "Penalty", lstDetails[idx].Penalty);
                        }
                        if (strColumns.Where(x => x == "latefeeOthers").Count() > 0)
                        {
                            // The column is named latefeeOthers, in this exact case, and must
                            // match it.
                            fgv.SetCellText(idx, "latefeeOthers", lstDetails[idx].latefeeOthers);
                        }
                        if (strColumns.Where(x => x == "TotalQuantity").Count() > 0)
                        {
                            fgv.SetCellText(idx, "TotalQuantity", lstDetails[idx].TotalQuantity);
                        }
                        if (strColumns.Where(x => x == "RateofTax").Count() > 0)
                        {
                            fgv.SetCellText(idx, "RateofTax", lstDetails[idx].RateofTax);
                        }
                        if (strColumns.Where(x => x == "HSNCode").Count() > 0)
                        {
                            fgv.SetCellText(idx, "HSNCode", lstDetails[idx].HSNCode);
                        }
                        if (strColumns.Where(x => x == "UQC").Count() > 0)
                        {
                            // UQC is the last optional column. A grid with none of these columns
                            // still gets one empty row per item.
                            fgv.SetCellText(idx, "UQC", lstDetails[idx].UQC);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached from any step above. Rows added before the failure stay in the grid, so
                // a failure on item 3 of 5 leaves three rows, the last one partly filled.
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Appends a line to the log file made of the current local time, a fixed tag and
                // the exception message.
                global::Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndGSTR1Summary] BindSummaryData() : " + ex.Message.ToString());
            }
        }
    }
}
