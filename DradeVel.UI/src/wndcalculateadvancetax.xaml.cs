/*
 * Shows a popup grid where voucher amounts are split by product, each row with CGST, SGST, IGST
 * and Cess rates, and hands the edited rows back to the caller through lstCalTaxDetails. The
 * constructor records the voucher total and a reference state code. It then calls BindFGVTax,
 * which builds the columns, adds one grid row per incoming voucher line and picks a starting place
 * of supply. While the user edits, fgAdvtax_CellLeave puts zero into any numeric cell whose text
 * fails the number check. btnPost_Click reads the rows that have a positive amount and checks the
 * place of supply, the amount total and the tax mix against the reference state; it then stamps
 * the inclusive flag and the state on each row and closes. btnClose_Click closes with an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FControls;
using System.Windows;
using System.Windows.Controls;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.ComponentModel;
using System.Data;
using DradeVel.BL;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using System.Globalization;
using Focus.Common.DataStructs;
using Font = System.Drawing.Font;
using Point = System.Windows.Point;
using Microsoft.Win32;
using System.Windows.Documents;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndCalculateAdvanceTax.xaml
    /// </summary>
    public partial class wndCalculateAdvanceTax : FControls.FPopupWindow
    {
        #region DECLARATION
        private string sError = string.Empty;
        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        public string sResult = string.Empty;
        /// <summary>
        /// Result list for the caller to read after the window closes. It is filled only by a post
        /// that passes every check; it is reset to empty at the start of each post attempt and by
        /// the Close button.
        /// </summary>
        public List<ClsAdvanceTax> lstCalTaxDetails = new List<ClsAdvanceTax>();
        public int iISIGST = -1;
        bool bInclusiveVisible = false;
        /// <summary>
        /// Sum of the absolute voucher amounts, fixed when the window is built. On post, the
        /// positive grid amounts must add up to exactly this value.
        /// </summary>
        decimal dTotAmt = 0.0M;
        /// <summary>
        /// Reference state that btnPost_Click compares with the chosen place of supply to pick the
        /// CGST/SGST rules or the IGST rules. It holds the company state when the inclusive option
        /// is visible, and the shipping place of supply otherwise.
        /// </summary>
        int iCompStateCode = 0;
        int iPaymVoucherType = 0;
        /// <summary>
        /// Document date of the first voucher line, passed with the chosen state to the
        /// place-of-supply validation in btnPost_Click.
        /// </summary>
        int iDocDate = 0;
        #endregion
        /// <summary>
        /// bPost only enables or disables the Post button; the window still binds and validates
        /// cells when it is false.
        /// </summary>
        public wndCalculateAdvanceTax(List<ClsAdvanceTax> lstVouDetails, int iPaymentsVType, bool bincVisible, bool bPost)
        {
            try
            {
                InitializeComponent();
                // This total is taken before any rows are bound and is the fixed target that Post
                // checks the grid amounts against. It uses the absolute value of each voucher
                // amount, matching how the grid shows them.
                dTotAmt = (from x in lstVouDetails select Math.Abs(x.dAmount)).Sum();
                bInclusiveVisible = bincVisible;
                btnPost.IsEnabled = bPost;
                iPaymVoucherType = iPaymentsVType;
                // The first voucher line supplies the date and state for the whole window. An
                // empty list throws on this index, and the catch below reports it, so the grid is
                // never built.
                iDocDate = lstVouDetails[0].iDocDate;
                // The source chosen here is the opposite of the default place of supply in
                // BindFGVTax. A new window therefore starts with the other state selected, and the
                // IGST rules apply unless both states are the same.
                if (bInclusiveVisible)
                { iCompStateCode = lstVouDetails[0].iCompStateCode; }
                else
                { iCompStateCode = lstVouDetails[0].iShippingPOS; }
                // The picker lists state masters that pass this filter; the state id it returns is
                // what btnPost_Click validates and stamps on the rows.
                fOptPlaceofsuply.TableView = "vmCore_State";
                fOptPlaceofsuply.Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0";

                // Runs after bInclusiveVisible is set, because BindFGVTax reads it to choose the
                // default place of supply.
                BindFGVTax(lstVouDetails);
                // Runs after binding, so it overrides any saved inclusive flag that BindFGVTax put
                // on the checkbox; posted rows then always get iInclusiveTax 0.
                if (!bInclusiveVisible)
                {
                    chkInclusiveTax.IsChecked = false;
                    chkInclusiveTax.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [wndCalculateAdvanceTax] " + "wndCalculateAdvanceTax() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Checks run in a fixed order. The first one that fails shows a message, moves focus and
        /// returns without closing, which leaves lstCalTaxDetails empty.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                lstCalTaxDetails = new List<ClsAdvanceTax>();
                //-------------------FGrid_Validations
                int iPos = 0;
                iPos = fOptPlaceofsuply.SelectedID;
                // A SelectedID of 0 or -1 is treated as no state chosen.
                if (iPos == 0 || iPos == -1)
                {
                    FControls.FMessageBox.Show("Place of Supply field is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    fOptPlaceofsuply.Focus1();
                    return;
                }
                else
                {
                    // A non-empty return string is treated as an error and shown to the user; an
                    // empty string lets the post continue.
                    string sValidity = objBLGen.ValidateGSTINTIN_Damanand_Diu(iDocDate, "", iPos);
                    if (!string.IsNullOrEmpty(sValidity))
                    {
                        FControls.FMessageBox.Show(sValidity + "in Place of Supply field", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fOptPlaceofsuply.Focus1();
                        return;
                    }
                }
                List<ClsAdvanceTax> lstAdvTaxRates = new List<ClsAdvanceTax>();
                // Collects only rows whose amount text is non-blank and greater than zero, so
                // blank, zero and negative rows are dropped without a message. Amount text that is
                // not a number makes Convert.ToDecimal throw, and the catch reports it.
                for (int i = 0; i < fgAdvtax.GridRows; i++)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "dAmount"))) && Convert.ToDecimal(fgAdvtax.GetText(i, "dAmount")) > 0)
                    {
                        lstAdvTaxRates.Add(new ClsAdvanceTax()
                        {
                            iProduct = fgAdvtax.GetValue(i, "iProductCodeName"),
                            dAmount = string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "dAmount"))) ? 0.0M : Convert.ToDecimal(fgAdvtax.GetText(i, "dAmount")),
                            CGST = string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "CGST"))) ? 0.0M : Convert.ToDecimal(fgAdvtax.GetText(i, "CGST")),
                            SGST = string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "SGST"))) ? 0.0M : Convert.ToDecimal(fgAdvtax.GetText(i, "SGST")),
                            IGST = string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "IGST"))) ? 0.0M : Convert.ToDecimal(fgAdvtax.GetText(i, "IGST")),
                            Cess = string.IsNullOrWhiteSpace(Convert.ToString(fgAdvtax.GetText(i, "Cess"))) ? 0.0M : Convert.ToDecimal(fgAdvtax.GetText(i, "Cess"))
                        });
                    }
                }
                if (lstAdvTaxRates.Where(x => x.dAmount == 0 && x.CGST == 0 && x.SGST == 0 && x.IGST == 0 && x.Cess == 0).Count() > 0)
                {
                    FControls.FMessageBox.Show("Atleast one row is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    fgAdvtax.Focus();
                    return;
                }
                // Exact decimal comparison. Example: vouchers of -500 and 300 give dTotAmt 800, so
                // grid rows of 500 and 299.99 (sum 799.99) are rejected.
                if (lstAdvTaxRates.Sum(x => x.dAmount) != dTotAmt)
                {
                    FControls.FMessageBox.Show("Sum of Amounts in the grid must be equal to sum of Amount(s) in the voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    fgAdvtax.Focus();
                    return;
                }
                // When the place of supply matches the reference state, each collected row needs
                // IGST at zero and CGST and SGST both non-zero and equal. For example, 9 and 9
                // pass, while 9 and 0 fail the second check.
                if (iCompStateCode == fOptPlaceofsuply.SelectedID)
                {
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && x.IGST != 0).Count() > 0)
                    {
                        FControls.FMessageBox.Show("IGST value must be zero or empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && (x.CGST == 0 || x.SGST == 0)).Count() > 0)
                    {
                        FControls.FMessageBox.Show("CGST and SGST values are mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && x.CGST != x.SGST).Count() > 0)
                    {
                        FControls.FMessageBox.Show("CGST and SGST values must be same.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                }
                else
                {
                    // When the states differ, each collected row needs a non-zero IGST, and CGST
                    // and SGST must both be zero.
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && x.IGST == 0).Count() > 0)
                    {
                        FControls.FMessageBox.Show("IGST value is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && (x.CGST != 0 || x.SGST != 0)).Count() > 0)
                    {
                        FControls.FMessageBox.Show("CGST and SGST values are must be zero or empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                    if (lstAdvTaxRates.Where(x => x.dAmount > 0 && x.CGST != x.SGST).Count() > 0)
                    {
                        FControls.FMessageBox.Show("CGST and SGST values must be same.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgAdvtax.Focus();
                        return;
                    }
                }
                // One checkbox value and one chosen state are copied onto every row, so all posted
                // rows share the same inclusive setting and place of supply.
                int iIncTax = chkInclusiveTax.IsChecked == true ? 1 : 0;
                lstAdvTaxRates.ForEach(x => x.iInclusiveTax = iIncTax);
                int iStateCode = fOptPlaceofsuply.SelectedID;
                lstAdvTaxRates.ForEach(x => x.iStateCode = iStateCode);
                // Concatenating onto the empty list made at the start of the method leaves the
                // result holding exactly the collected rows.
                lstCalTaxDetails = lstCalTaxDetails.Concat(lstAdvTaxRates).ToList();
                Close();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [wndCalculateAdvanceTax] " + "btnPost_Click : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs as the user leaves each cell. Only the five numeric columns are checked; the
        /// product column is left as it is.
        /// </summary>
        private void fgAdvtax_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int RowNum = e.RowIndex;
                int ColNum = e.ColumnIndex;
                // Any amount text that fails IsValidNumber is replaced with 0. Because
                // btnPost_Click skips rows whose amount is not positive, that row is then left out
                // of the post.
                if (e.ColumnName == "dAmount")
                {
                    string input = Convert.ToString(((FGrid)sender).GetText(RowNum, "dAmount"));
                    if (!objBE.IsValidNumber(input))
                        (sender as FGrid).SetCellText(e.RowIndex, "dAmount", 0.0);
                }
                // Each rate column is checked on its own; an invalid entry becomes 0, which then
                // fails the mandatory-rate checks in btnPost_Click if that rate is required for
                // the row's state.
                if (e.ColumnName == "CGST")
                {
                    string input = Convert.ToString(((FGrid)sender).GetText(RowNum, "CGST"));
                    if (!objBE.IsValidNumber(input))
                        (sender as FGrid).SetCellText(e.RowIndex, "CGST", 0);
                }
                if (e.ColumnName == "SGST")
                {
                    string input = Convert.ToString(((FGrid)sender).GetText(RowNum, "SGST"));
                    if (!objBE.IsValidNumber(input))
                        (sender as FGrid).SetCellText(e.RowIndex, "SGST", 0);
                }
                if (e.ColumnName == "IGST")
                {
                    string input = Convert.ToString(((FGrid)sender).GetText(RowNum, "IGST"));
                    if (!objBE.IsValidNumber(input))
                        (sender as FGrid).SetCellText(e.RowIndex, "IGST", 0);
                }
                if (e.ColumnName == "Cess")
                {
                    string input = Convert.ToString(((FGrid)sender).GetText(RowNum, "Cess"));
                    if (!objBE.IsValidNumber(input))
                        (sender as FGrid).SetCellText(e.RowIndex, "Cess", 0);
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [wndCalculateAdvanceTax] " + "fgAdvtax_CellLeave : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Cancels: the caller sees an empty list even if an earlier state of the grid was valid.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            lstCalTaxDetails = new List<ClsAdvanceTax>();
            Close();
        }

        #region Frid

        /// <summary>
        /// The column Name values are the keys that GetText, GetValue and SetCellText use elsewhere
        /// in this class. Renaming one breaks the reads in btnPost_Click and the writes in
        /// BindFGVTax.
        /// </summary>
        private void CreateColumnsForFgridAdvTaxRates()
        {
            try
            {
                // Clearing first lets each call rebuild the column set from nothing.
                fgAdvtax.Columns.Clear();
                if (fgAdvtax.GridRows > 0)
                { fgAdvtax.Columns.Clear(); }
                GridColumnDetails colDt = null;
                // Product option column: it displays sName but stores iMasterId, and btnPost_Click
                // reads that id with GetValue.
                colDt = new GridColumnDetails()
                {
                    HeaderText = "Product",
                    DataPropertyname = "iProductCodeName",
                    Name = "iProductCodeName",
                    DataType = ColumnDataType.IntType,
                    ColumnType = GridColumnType.OptionControlCell,
                    OptType = OptionControlType.Basic,
                    TableView = "vmCore_Product",
                    Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0",
                    DisplayColumn = "sName",
                    PrimaryColumn = "iMasterId",
                    Width = 180,
                    ReadOnly = false,
                    Hidden = false
                };
                fgAdvtax.AddColumnToGrid(colDt);
                // The amount and rate cells are editable numeric cells. btnPost_Click reads their
                // text and parses it with Convert.ToDecimal, treating blanks as zero.
                colDt = new GridColumnDetails()
                {
                    HeaderText = "Amount",
                    DataPropertyname = "dAmount",
                    Name = "dAmount",
                    ColumnType = GridColumnType.NumericEditableCell,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = 110
                };
                fgAdvtax.AddColumnToGrid(colDt);
                colDt = new GridColumnDetails()
                {
                    HeaderText = "CGST(%)",
                    DataPropertyname = "CGST",
                    Name = "CGST",
                    ColumnType = GridColumnType.NumericEditableCell,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = 70
                };
                fgAdvtax.AddColumnToGrid(colDt);
                colDt = new GridColumnDetails()
                {
                    HeaderText = "SGST(%)",
                    DataPropertyname = "SGST",
                    Name = "SGST",
                    ColumnType = GridColumnType.NumericEditableCell,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = 70
                };
                fgAdvtax.AddColumnToGrid(colDt);
                colDt = new GridColumnDetails()
                {
                    HeaderText = "IGST(%)",
                    DataPropertyname = "IGST",
                    Name = "IGST",
                    ColumnType = GridColumnType.NumericEditableCell,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = 70
                };
                fgAdvtax.AddColumnToGrid(colDt);
                colDt = new GridColumnDetails()
                {
                    HeaderText = "Cess(%)",
                    DataPropertyname = "Cess",
                    Name = "Cess",
                    ColumnType = GridColumnType.NumericEditableCell,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = 70
                };
                fgAdvtax.AddColumnToGrid(colDt);
                // Users can add and delete rows beyond the ones bound from the vouchers; added
                // rows go through the same post checks.
                fgAdvtax.AllowUserToAddRows = true;
                fgAdvtax.AllowUserToDeleteRows = true;
                fgAdvtax.CellSelection = true;
                fgAdvtax.RowHeaderVisible = true;
                fgAdvtax.ShowSerialNumber = true;
                // Binds after every column has been added, so rows added later by BindFGVTax have
                // all six cells.
                fgAdvtax.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [wndCalculateAdvanceTax] " + "CreateColumnsForFgridAdvTaxRates : " + ex.Message.ToString());
            }
        }
        #endregion
        #region Frid Values Bind
        /// <summary>
        /// Always rebuilds the columns first. With an empty list it leaves an empty grid, and the
        /// checkbox and place of supply keep their current values.
        /// </summary>
        private void BindFGVTax(List<ClsAdvanceTax> lstDetails)
        {
            try
            {
                CreateColumnsForFgridAdvTaxRates();
                if (lstDetails.Count > 0)
                {
                    // The inclusive flag and the place of supply come from the first line only;
                    // later lines do not change them.
                    chkInclusiveTax.IsChecked = lstDetails[0].iInclusiveTax != 0;
                    // A saved state code above zero wins. Otherwise the default is whichever of
                    // the shipping place of supply and the company state was not used as the
                    // reference in the constructor.
                    if (lstDetails[0].iStateCode > 0)
                    {
                        fOptPlaceofsuply.SelectedID = lstDetails[0].iStateCode;
                    }
                    else
                    {
                        if (bInclusiveVisible)
                        { fOptPlaceofsuply.SelectedID = lstDetails[0].iShippingPOS; }
                        else
                        { fOptPlaceofsuply.SelectedID = lstDetails[0].iCompStateCode; }
                    }
                    // Each voucher line gets its own row, added before its cells are set, so row
                    // index j lines up with list index j.
                    for (int j = 0; j < lstDetails.Count; j++)
                    {
                        { fgAdvtax.AddRowToGrid(); }
                        fgAdvtax.SetCellText(j, "iProductCodeName", lstDetails[j].iProduct);
                        // Amounts are shown as absolute values with two decimals in invariant
                        // culture, and zero is shown as blank. Example: -1500 becomes "1500.00",
                        // and 0 becomes "".
                        fgAdvtax.SetCellText(j, "dAmount", string.Format("{0}", (lstDetails[j].dAmount != 0.0M ? Math.Abs(lstDetails[j].dAmount).ToString("F02", CultureInfo.InvariantCulture) : "")));
                        // If either CGST or SGST lies between 0.12 and 0.13, both cells get
                        // "0.125". Two-decimal formatting would drop the third digit and show a
                        // different value.
                        if ((Math.Abs(lstDetails[j].CGST) >= 0.12M && Math.Abs(lstDetails[j].CGST) <= 0.13M) ||
                            (Math.Abs(lstDetails[j].SGST) >= 0.12M && Math.Abs(lstDetails[j].SGST) <= 0.13M))
                        {
                            fgAdvtax.SetCellText(j, "CGST", "0.125");
                            fgAdvtax.SetCellText(j, "SGST", "0.125");
                        }
                        else
                        {
                            fgAdvtax.SetCellText(j, "CGST", string.Format("{0}", (lstDetails[j].CGST != 0.0M ? Math.Abs(lstDetails[j].CGST).ToString("F02", CultureInfo.InvariantCulture) : "")));
                            fgAdvtax.SetCellText(j, "SGST", string.Format("{0}", (lstDetails[j].SGST != 0.0M ? Math.Abs(lstDetails[j].SGST).ToString("F02", CultureInfo.InvariantCulture) : "")));
                        }
                        // IGST and Cess use the same absolute, two-decimal, blank-for-zero display
                        // as the other rates.
                        fgAdvtax.SetCellText(j, "IGST", string.Format("{0}", (lstDetails[j].IGST != 0.0M ? Math.Abs(lstDetails[j].IGST).ToString("F02", CultureInfo.InvariantCulture) : "")));
                        fgAdvtax.SetCellText(j, "Cess", string.Format("{0}", (lstDetails[j].Cess != 0.0M ? Math.Abs(lstDetails[j].Cess).ToString("F02", CultureInfo.InvariantCulture) : "")));
                    }
                }

            }
            catch (Exception ex)
            {

                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [wndCalculateAdvanceTax] " + "BindFGVTax() : " + ex.Message.ToString());
            }
        }
        #endregion
    }
}
