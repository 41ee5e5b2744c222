/*
 * Edits one company's reconciliation tolerance settings in a popup, in one of three modes picked
 * by the constructor argument: 0, 1 or 2 set the form-type string sent to the business layer. Mode
 * 2 builds a grid whose Value column is a whole-number combo and loads through
 * GetReconciliationSettings2B, which also reports a record count. The other modes build a
 * free-amount grid and load through GetReconciliationSettings. Building the grid, binding it and
 * saving it all rely on the same fixed order of five rows, and that order differs between mode 2
 * and the others. btnSave_Click reads the rows back by index, validates them, saves through
 * SaveReconciliationSettings and closes only when the save succeeds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Globalization;
using System.Collections.Generic;
using Focus.TranSettings.DataStructs;

namespace DradeVel.UI
{
    public partial class wndReconciliationSettings : FPopupWindow
    {
        /// <summary>
        /// Read once when the window is constructed; Convert.ToInt32 returns 0 when the property is
        /// missing (null).
        /// </summary>
        private int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        /// <summary>
        /// Passed by ref to every business-layer call and shown to the user whenever a load returns
        /// null or a save returns a non-positive result.
        /// </summary>
        private string sError = string.Empty;
        private BL_General objBLGen = new BL_General();
        private GSTPreferences objPref = new GSTPreferences();
        private BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        private BLReconciliationSettings objRE = new BLReconciliationSettings();
        /// <summary>
        /// Chooses the mode for the whole window; every handler branches on whether it equals 2, so
        /// any other value takes the tolerance-amount path.
        /// </summary>
        private int iFormType = 0;
        private String sFormType = string.Empty;

        public wndReconciliationSettings(int _iFormType)
        {
            try
            {
                this.InitializeComponent();
                iFormType = _iFormType;
                // Values other than 0, 1 and 2 leave sFormType empty, and that empty string is
                // what the load and save calls receive.
                if (iFormType == 0)
                {   sFormType = "GSTR2A";
                }
                else if (iFormType == 1)
                {
                    sFormType = "Normal ANX-2";
                }
                else if (iFormType == 2)
                {
                    sFormType = "GSTR2B";
                }
                
                // The 2B layout needs extra height for its heading and the PAN checkbox, which are
                // visible only in this mode.
                if(iFormType == 2)
                {
                    this.Height = 300;
                    lblHeadGSTR2B.Visibility = Visibility.Visible;
                    chkSpecialChar.Visibility = Visibility.Visible;
                    chkSpecialChar.Content = "Ignore Special Characters for matching Bill No";
                    chkReconsileUsingPAN.Visibility = Visibility.Visible;

                    // The grid must exist with its five rows before BindGSTR2BFGV writes into rows
                    // 0 to 4.
                    CreatingGSTR2BFGV();

                    int iRCount = 0;
                    // iRCount is filled by the call and passed on to the binder, where a count of
                    // zero or less makes the special-character box default to checked.
                    RecoSettings RS = new BLReconciliationSettings().GetReconciliationSettings2B(iCompId, sFormType, ref iRCount, ref sError);
                    // On a null result only the error is shown; the grid stays empty and the
                    // window remains open.
                    if (RS != null)
                    {
                        BindGSTR2BFGV(RS, iRCount);
                    }
                    else
                    {
                        FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // The special-character option is hidden only for mode 0 and shown for mode 1.
                    chkSpecialChar.Visibility = (iFormType == 0) ? Visibility.Collapsed : Visibility.Visible;
                    CreatingFGV();

                    // Unlike the 2B load, this call reports no record count, so BindFGV takes the
                    // checkbox state only from the stored flag.
                    RecoSettings RS = new BLReconciliationSettings().GetReconciliationSettings(iCompId, sFormType, ref sError);
                    if (RS != null)
                    {
                        BindFGV(RS);
                    }
                    else
                    {
                        FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // Attached last, so an exception earlier in the constructor jumps to the catch
                // block before Escape is wired up.
                this.PreviewKeyDown += new KeyEventHandler(HandleKeys);
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] wndReconciliationSettings() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Keeps the tolerance column numeric in the non-2B modes by replacing any invalid or blank
        /// entry with 0 when the user leaves the cell.
        /// </summary>
        private void fgRecoSettings_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // In mode 2 the Value cell is a combo restricted to its list, so no numeric check
                // applies.
                if (iFormType == 2)
                {
                    return;
                }
                string sValue = Convert.ToString(((FGrid)sender).GetText(e.RowIndex, "Value"));
                if (!objBE.IsValidNumber(sValue) || string.IsNullOrWhiteSpace(Convert.ToString(fgRecoSettings.GetText(e.RowIndex, "Value"))))
                {
                    (sender as FGrid).SetCellText(e.RowIndex, "Value", 0d);
                }
            }
            catch(Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] BindFGV : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a RecoSettings from the grid and checkboxes according to the mode, saves it and
        /// closes the window when the save succeeds.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RecoSettings sRS = new RecoSettings();
                if(iFormType == 2)
                {
                    #region --- Get GSTR2B RecoSettings FGV Data to Save ---
                    // Rows are read by fixed index in BindGSTR2BFGV's order (CGST, SGST, IGST,
                    // Cess, taxable value). The text "select" maps to -1, the same ID the combo
                    // list gives it.
                    if (Convert.ToString(fgRecoSettings.GetText(0, "Value")) == "select")
                        sRS.CGST = -1;
                    else
                    {
                        int iValue = -1;
                        // int.TryParse sets iValue to 0 when it fails, so the -1 start value is
                        // overwritten; an unparsable cell is stored as 0, not -1.
                        int.TryParse(Convert.ToString(fgRecoSettings.GetText(0, "Value")), out iValue);
                        sRS.CGST = iValue;
                    }

                    if (Convert.ToString(fgRecoSettings.GetText(1, "Value")) == "select")
                        sRS.SGST = -1;
                    else
                    {
                        int iValue = -1;
                        int.TryParse(Convert.ToString(fgRecoSettings.GetText(1, "Value")), out iValue);
                        sRS.SGST = iValue;
                    }
                    
                    if (Convert.ToString(fgRecoSettings.GetText(2, "Value")) == "select")
                        sRS.IGST = -1;
                    else
                    {
                        int iValue = -1;
                        int.TryParse(Convert.ToString(fgRecoSettings.GetText(2, "Value")), out iValue);
                        sRS.IGST = iValue;
                    }

                    if (Convert.ToString(fgRecoSettings.GetText(3, "Value")) == "select")
                        sRS.Cess = -1;
                    else
                    {
                        int iValue = -1;
                        int.TryParse(Convert.ToString(fgRecoSettings.GetText(3, "Value")), out iValue);
                        sRS.Cess = iValue;
                    }

                    if (Convert.ToString(fgRecoSettings.GetText(4, "Value")) == "select")
                        sRS.TaxableValue = -1;
                    else
                    {
                        int iValue = -1;
                        int.TryParse(Convert.ToString(fgRecoSettings.GetText(4, "Value")), out iValue);
                        sRS.TaxableValue = iValue;
                    }
                    // Both flags are stored as 1 or 0 integers.
                    sRS.IgnoreSpecialChar = chkSpecialChar.IsChecked.Value ? 1 : 0;
                    sRS.ReconcilePAN = chkReconsileUsingPAN.IsChecked.Value ? 1 : 0;
                    #endregion
                }
                else
                {
                     //For ITC Reconsiliation Tolerance Limit
                    for (int r = 0; r < fgRecoSettings.GridRows; r++)
                    {
                        // Every row is checked before any value is copied. The first row over the
                        // limit triggers a message, is reset to 0 and stops the save; for example,
                        // 100 on the CGST row names "CGST" and nothing is saved. Text that is not
                        // a number throws here and is reported by the catch block.
                        if (Convert.ToDouble(fgRecoSettings.GetText(r, "Value"), CultureInfo.InvariantCulture) > 99.99)
                        {
                            FControls.FMessageBox.Show(Convert.ToString(fgRecoSettings.GetText(r, "Name")) + " should not exceeds 99.99.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            fgRecoSettings.SetCellText(r, "Value", 0d);       
                            return;
                        }
                    }

                    // Indices follow BindFGV's order, which puts the taxable value first. Parsing
                    // with the invariant culture matches the invariant "F02" text written by
                    // BindFGV.
                    sRS.TaxableValue = Convert.ToDecimal(fgRecoSettings.GetText(0, "Value"), CultureInfo.InvariantCulture);
                    sRS.CGST = Convert.ToDecimal(fgRecoSettings.GetText(1, "Value"), CultureInfo.InvariantCulture);
                    sRS.SGST = Convert.ToDecimal(fgRecoSettings.GetText(2, "Value"), CultureInfo.InvariantCulture);
                    sRS.IGST = Convert.ToDecimal(fgRecoSettings.GetText(3, "Value"), CultureInfo.InvariantCulture);
                    sRS.Cess = Convert.ToDecimal(fgRecoSettings.GetText(4, "Value"), CultureInfo.InvariantCulture);
                    sRS.IgnoreSpecialChar = chkSpecialChar.IsChecked.Value ? 1 : 0;
                }
                // A result greater than zero counts as success. Otherwise sError is shown and the
                // window stays open with the user's edits in place.
                int Value = objRE.SaveReconciliationSettings(iCompId, sRS, sFormType, ref sError);
                if (Value > 0)
                {
                    FControls.FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                }
                else
                {
                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch(Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] btnSave_Click : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Closes without saving; edits in the grid are discarded.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Escape works like the Close button because the handler is attached to PreviewKeyDown on
        /// the window.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Builds the non-2B grid: a read-only label column for the setting names and an editable
        /// amount column for the tolerance, with a fixed set of five rows.
        /// </summary>
        private void CreatingFGV()
        {
            try
            {
                fgRecoSettings.Columns.Clear();
                if (fgRecoSettings.GridRows > 0)
                {
                    fgRecoSettings.Columns.Clear();
                }

                GridColumnDetails gcd = null;
                #region --- Particulars ---
                gcd = new GridColumnDetails()
                {
                    HeaderText = "Particulars",
                    DataPropertyname = "Name",
                    Name = "Name",
                    ColumnType = GridColumnType.Label,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 130
                };
                fgRecoSettings.AddColumnToGrid(gcd);
                #endregion

                #region --- Acceptable Limit ---
                // DataType Amount and ReadOnly false make this the only column the user can type
                // into.
                gcd = new GridColumnDetails()
                {
                    HeaderText = "Ignore Differences up to +/-",
                    DataPropertyname = "Value",
                    Name = "Value",
                    ColumnType = GridColumnType.Label,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Amount,
                    ReadOnly = false,
                    Width = 160
                };
                fgRecoSettings.AddColumnToGrid(gcd);
                #endregion

                // Adding and deleting rows is turned off, so the row count cannot change and the
                // fixed indices used by binding and saving remain valid.
                fgRecoSettings.AllowUserToAddRows = false;
                fgRecoSettings.AllowUserToDeleteRows = false;
                fgRecoSettings.CellSelection = true;
                fgRecoSettings.RowHeaderVisible = false;
                fgRecoSettings.ShowSerialNumber = false;

                // Five rows, one for each setting that BindFGV writes and btnSave_Click reads.
                fgRecoSettings.GridRows = 5;
                
                fgRecoSettings.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] CreatingFGV : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fills the five rows with names and stored tolerances. Values are formatted with two
        /// decimals in the invariant culture, so 1.5 is shown as "1.50" and is read back later with
        /// InvariantCulture.
        /// </summary>
        private void BindFGV(RecoSettings _RS)
        {
            try
            {
                fgRecoSettings.SetCellText(0, "Name", "Taxable Value");
                fgRecoSettings.SetCellText(1, "Name", "CGST");
                fgRecoSettings.SetCellText(2, "Name", "SGST");
                fgRecoSettings.SetCellText(3, "Name", "IGST");
                fgRecoSettings.SetCellText(4, "Name", "Cess");

                fgRecoSettings.SetCellText(0, "Value", _RS.TaxableValue.ToString("F02", CultureInfo.InvariantCulture));
                fgRecoSettings.SetCellText(1, "Value", _RS.CGST.ToString("F02", CultureInfo.InvariantCulture));
                fgRecoSettings.SetCellText(2, "Value", _RS.SGST.ToString("F02", CultureInfo.InvariantCulture));
                fgRecoSettings.SetCellText(3, "Value", _RS.IGST.ToString("F02", CultureInfo.InvariantCulture));
                fgRecoSettings.SetCellText(4, "Value", _RS.Cess.ToString("F02", CultureInfo.InvariantCulture));
                // Any non-zero stored flag checks the box.
                chkSpecialChar.IsChecked = (Convert.ToInt32(_RS.IgnoreSpecialChar) == 0) ? false : true;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] BindFGV : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the 2B grid: the same read-only name column, and a Value column that is a combo
        /// offering "select" and the whole numbers 0 to 10 in place of a free amount.
        /// </summary>
        private void CreatingGSTR2BFGV()
        {
            try
            {
                fgRecoSettings.Columns.Clear();
                if (fgRecoSettings.GridRows > 0)
                {
                    fgRecoSettings.Columns.Clear();
                }

                GridColumnDetails gcd = null;
                #region --- Particulars ---
                gcd = new GridColumnDetails()
                {
                    HeaderText = "Particulars",
                    DataPropertyname = "Name",
                    Name = "Name",
                    ColumnType = GridColumnType.Label,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 130
                };
                fgRecoSettings.AddColumnToGrid(gcd);
                #endregion

                #region --- Acceptable Limit ---
                // "select" has ID -1, the value the save writes when nothing is chosen. The other
                // entries' IDs match their displayed numbers.
                List<IdNamePair> lstFilter = new List<IdNamePair>()
                {
                    new IdNamePair{ ID = -1, Name="select"},
                    new IdNamePair{ ID = 0, Name="0"},
                    new IdNamePair{ ID = 1, Name="1"},
                    new IdNamePair{ ID = 2, Name="2"},
                    new IdNamePair{ ID = 3, Name="3"},
                    new IdNamePair{ ID = 4, Name="4"},
                    new IdNamePair{ ID = 5, Name="5"},
                    new IdNamePair{ ID = 6, Name="6"},
                    new IdNamePair{ ID = 7, Name="7"},
                    new IdNamePair{ ID = 8, Name="8"},
                    new IdNamePair{ ID = 9, Name="9"},
                    new IdNamePair{ ID = 10, Name="10"}
                };

                GridColumnDetails cmb = new GridColumnDetails()
                {
                    HeaderText = "Ignore Differences up to +/-",
                    DataPropertyname = "Value",
                    Name = "Value",
                    ColumnType = GridColumnType.ComboBox,
                    ColumnAlignment = ColumnAlignment.Left
                };
                cmb.ComboDataSource = lstFilter.ToArray();
                cmb.DisplayMember = "Name";
                // The combo shows Name and keeps ID. btnSave_Click compares the cell text with
                // "select" and otherwise parses it as an integer.
                cmb.ValueMember = "ID";
                cmb.DataType = ColumnDataType.Number;
                cmb.Width = 160;
                gcd = cmb;
                fgRecoSettings.AddColumnToGrid(gcd);
                #endregion

                fgRecoSettings.AllowUserToAddRows = false;
                fgRecoSettings.AllowUserToDeleteRows = false;
                fgRecoSettings.CellSelection = true;
                fgRecoSettings.RowHeaderVisible = false;
                fgRecoSettings.ShowSerialNumber = false;

                // The same five fixed rows as the non-2B grid, but BindGSTR2BFGV fills them in a
                // different order.
                fgRecoSettings.GridRows = 5;

                fgRecoSettings.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] CreatingFGV : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fills the 2B grid in the order CGST, SGST, IGST, Cess, taxable value, which is the order
        /// btnSave_Click reads back in mode 2.
        /// </summary>
        private void BindGSTR2BFGV(RecoSettings _RS, int iRCount)
        {
            try
            {
                fgRecoSettings.SetCellText(0, "Name", "CGST");
                fgRecoSettings.SetCellText(1, "Name", "SGST");
                fgRecoSettings.SetCellText(2, "Name", "IGST");
                fgRecoSettings.SetCellText(3, "Name", "Cess");
                fgRecoSettings.SetCellText(4, "Name", "TaxableValue");

                // Convert.ToInt32 rounds fractional values to the nearest whole number, with
                // halves going to even, so 2.5 is shown as 2 and 3.5 as 4.
                fgRecoSettings.SetCellText(0, "Value", Convert.ToInt32(_RS.CGST));
                fgRecoSettings.SetCellText(1, "Value", Convert.ToInt32(_RS.SGST));
                fgRecoSettings.SetCellText(2, "Value", Convert.ToInt32(_RS.IGST));
                fgRecoSettings.SetCellText(3, "Value", Convert.ToInt32(_RS.Cess));
                fgRecoSettings.SetCellText(4, "Value", Convert.ToInt32(_RS.TaxableValue));
                // Checked when the stored flag is 1 or the load reported no records. For example,
                // an iRCount of 0 with a flag of 0 still checks the box, which makes ignoring
                // special characters the default for a company without saved settings.
                chkSpecialChar.IsChecked = (Convert.ToInt32(_RS.IgnoreSpecialChar) == 1 || iRCount <= 0) ? true : false;
                // Any non-zero stored PAN flag checks the box. Unlike the special-character box,
                // it has no default based on the record count.
                chkReconsileUsingPAN.IsChecked = (Convert.ToInt32(_RS.ReconcilePAN) == 0) ? false : true;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReconciliationSettings] BindFGV : " + ex.Message.ToString());
            }
        }
    }
}
