/*
 * A popup window for editing the tax lines of a note in the CN/DN sales and purchase sections
 * against a referenced invoice. The constructor builds the grid columns, loads the entries it is
 * given and snaps near-slab rates, with the Item and Type of Purchase columns added only for
 * purchase sections. Leaving the invoice-number box looks the invoice up through the business
 * layer and copies its date, value, first rates, place of supply and first item into the form.
 * Post turns every grid row that has an amount into a result entry, validates the entries, and
 * closes only when no message comes back. Close and Escape empty the public result list instead.
 * Two fields tie the steps together: sPrvInvoiceNo keeps an unchanged invoice number from being
 * looked up again, and iPlaceofSupply carries the looked-up state code into each posted row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndCalculateNotesTax.xaml
    /// </summary>
    public partial class wndCalculateNotesTax : FPopupWindow
    {
        #region Variables & Objects

        /// <summary>
        /// Company id read once, when the window is created, from the application-wide properties;
        /// every business-layer lookup below receives it.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        /// <summary>
        /// Error text shared by GetValidatedInvoiceNo and InvalidTaxRatesLog; the business calls
        /// fill it by ref, and a non-empty value after an invoice lookup aborts that lookup.
        /// </summary>
        string sError = string.Empty;
        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        public string sResult = string.Empty;
        /// <summary>
        /// Result list read by the opener. It starts as the caller's list, is replaced by the rows
        /// built in btnPost_Click, and is replaced by an empty list when the user cancels.
        /// </summary>
        public List<ClsNotesTaxRates> lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
        /// <summary>
        /// Keeps the caller's original entries after a post swaps the result list, so each posted
        /// row can take its iCode by position from them.
        /// </summary>
        List<ClsNotesTaxRates> lstCalNotesTaxVoucherDetails = new List<ClsNotesTaxRates>();
        public int iISGST = -1;
        bool bEnable = false;
        string sBusinessType = string.Empty;
        /// <summary>
        /// State code of the looked-up invoice; btnPost_Click copies it into every posted row, and
        /// it stays 0 until a lookup succeeds.
        /// </summary>
        public int iPlaceofSupply = 0;
        int iSalesPurRetuns = 0;
        /// <summary>
        /// When true, the constructor hides the inclusive-tax check box.
        /// </summary>
        bool bSalesPurRetuns = false;
        /// <summary>
        /// When true, binding shows each entry's stored type of purchase; otherwise each row starts
        /// with ID 3.
        /// </summary>
        bool VEditing = false;
        /// <summary>
        /// Invoice number last looked up or cleared; txtInvNo_LostFocus skips the lookup while the
        /// box still holds this text.
        /// </summary>
        string sPrvInvoiceNo = string.Empty;
        /// <summary>
        /// Dates are held as integers and compared numerically, so a larger number is a later date
        /// for the post-time date check.
        /// </summary>
        int iInvDate = 0, iDocDate = 0, iBookNo = 0;
        /// <summary>
        /// True only for the CN-Purchase and DN-Purchase sections; it adds the Item and Type of
        /// Purchase columns and the defaulting of type ID 3.
        /// </summary>
        bool bTypeofPurchase = false;

        #endregion

        #region Constructor
        /// <summary>
        /// lstNotesTax must hold at least one entry, because its first entry supplies the invoice
        /// number and dates, and indexing an empty list throws here.
        /// </summary>
        public wndCalculateNotesTax(List<ClsNotesTaxRates> lstNotesTax, bool bReadOnly, string sSectionName, int iGST, bool bSalOrPurRtns, int iBook, bool bEditing)
        {
            InitializeComponent();

            // Both fields refer to the same list object at this point; only btnPost_Click and the
            // cancel paths later give the result field a new list.
            this.lstCalNotesTaxDetails = lstNotesTax;
            this.lstCalNotesTaxVoucherDetails = lstNotesTax;
            this.bEnable = bReadOnly;
            this.sBusinessType = sSectionName;
            this.iISGST = iGST;
            // The invoice number, invoice date and document date come from the first entry only,
            // on the basis that all entries belong to one invoice.
            this.sPrvInvoiceNo = lstNotesTax[0].sInvioceNo;
            this.iInvDate = lstNotesTax[0].iInvDate;
            this.iDocDate = lstNotesTax[0].iDocDate;
            this.bSalesPurRetuns = bSalOrPurRtns;
            this.VEditing = bEditing;
            this.iBookNo = iBook;

            // Section names are matched exactly, including case; any other name leaves the
            // purchase-only columns out.
            if (sBusinessType == "CN-Purchase" || sBusinessType == "DN-Purchase")
            {
                bTypeofPurchase = true;
            }

            if(bSalesPurRetuns)
            {
                chkInclusiveTax.Visibility = Visibility.Hidden;
            }
            else
            {
                chkInclusiveTax.Visibility = Visibility.Visible;
            }

            // Columns must exist before binding, because BindFGVNotesTax writes cells by column
            // name.
            CreateColumnsForFgridNotesTaxRates();
            BindFGVNotesTax(lstCalNotesTaxDetails);            
            // Preview handling lets Escape cancel from any focused control, including the grid.
            PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }
        #endregion

        #region Events

        /// <summary>
        /// Rebuilds the result list from the grid, checks it with InvalidTaxRatesLog and closes the
        /// window only when no message comes back; any exception is shown and logged, and the
        /// window stays open.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sCessRate = string.Empty;

                // A fresh list, so the caller's entries kept in lstCalNotesTaxVoucherDetails are
                // not overwritten while rows are read.
                lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();

                List<String> SResultArr = new List<string>();

                string sCGSTRate = string.Empty, sIGSTRate = string.Empty, sAmount = string.Empty, sUQC = string.Empty, sISSTRate = string.Empty;
                string sInvioceNo = string.Empty;

                decimal dInvoiceValue = 0;
                int iInclusiveTax = 0;

                sInvioceNo = txtInvNo.Text;

                // A null (indeterminate) check state counts as unchecked, so only an explicit true
                // gives 1.
                if (chkInclusiveTax.IsChecked == true)
                {
                    iInclusiveTax = 1;
                }
                // The date check and the invoice value are applied only when an invoice number is
                // present; otherwise the rows carry a value of 0 and the date from the constructor
                // or the last post.
                if (!string.IsNullOrWhiteSpace(txtInvNo.Text))
                {
                    // Example: an invoice date of 20240115 against a document date of 20240110 is
                    // rejected; an equal date passes and becomes iInvDate.
                    if (fdtpInvDate.Date > iDocDate)
                    {
                        FMessageBox.Show("Invoice Date should always be less than or equal to Document date.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtInvValue.Focus();
                        return;
                    }
                    else
                    {
                        iInvDate = fdtpInvDate.Date;
                    }

                    // Text that Convert.ToDecimal cannot parse, including an empty box, throws,
                    // and the catch block at the end reports it.
                    dInvoiceValue = Convert.ToDecimal(txtInvValue.Text);
                }

                // Grid row i maps to voucher entry i for its iCode. Example: with 2 entries and 4
                // grid rows, rows 0 and 1 take their own codes and rows 2 and 3 take entry 0's
                // code.
                for (int i = 0; i < fgNotestax.GridRows; i++)
                {
                    ClsNotesTaxRates objRates = new ClsNotesTaxRates();

                    if (lstCalNotesTaxVoucherDetails.Count > 0 && i < lstCalNotesTaxVoucherDetails.Count)
                    {
                        objRates.iCode = lstCalNotesTaxVoucherDetails[i].iCode;
                    }
                    else
                    {
                        objRates.iCode = lstCalNotesTaxVoucherDetails[0].iCode;
                    }

                    objRates.sInvioceNo = sInvioceNo;
                    objRates.iInvDate = iInvDate;
                    objRates.dInvoiceValue = dInvoiceValue;
                    objRates.iInclusiveTax = iInclusiveTax;
                    objRates.iStateCode = iPlaceofSupply;

                    // Rows with an empty Amount cell are skipped entirely, so the result and the
                    // line numbers in validation count only rows that have an amount.
                    if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                    {
                        if (bTypeofPurchase)
                        {
                            // GetValue returns the item's stored id rather than its displayed
                            // name; a blank item cell leaves iProduct at its default.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "iProduct"))))
                            {
                                objRates.iProduct = Convert.ToInt32(fgNotestax.GetValue(i, "iProduct"));
                            }
                        }

                        // Amount is stored as typed, so a positive figure is kept positive even
                        // though the loading code shows absolute values.
                        objRates.dCRDRAmount = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dAmount")));

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCGST"))))
                        {
                            objRates.CGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCGST")));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dSGST"))))
                        {
                            objRates.SGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dSGST")));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dIGST"))))
                        {
                            objRates.IGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dIGST")));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCess"))))
                        {
                            objRates.Cess = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCess")));
                        }

                        // GSTRate prefers IGST; otherwise it is the CGST+SGST sum when both halves
                        // are positive. Example: CGST 9 and SGST 9 give 18, and IGST 12 gives 12.
                        // With only one half filled, GSTRate keeps its default value.
                        if (objRates.IGST > 0)
                        {
                            objRates.GSTRate = objRates.IGST;
                        }
                        else if (objRates.CGST > 0 && objRates.SGST > 0)
                        {
                            objRates.GSTRate = (objRates.CGST + objRates.SGST);
                        }

                        if (bTypeofPurchase)
                        {
                            // A blank Type of Purchase becomes ID 3, which is "For Taxable Supply
                            // (T4)" in the combo list.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "iTypeofPurchase"))))
                            {
                                objRates.iTypeofPurchase = Convert.ToInt32(fgNotestax.GetValue(i, "iTypeofPurchase"));
                            }
                            else
                            {
                                objRates.iTypeofPurchase = 3;
                            }
                        }

                        lstCalNotesTaxDetails.Add(objRates);
                    }
                }

                //Validate the Rates
                int iRow = 0;
                int iColumn = 0;
                // The ref row and column start at 0, and the grid cell gets focus only when both
                // come back positive.
                List<string> sValidatedData = InvalidTaxRatesLog(lstCalNotesTaxDetails, ref iRow, ref iColumn, ref sError);
                string sValidatedData1 = string.Empty;

                if (sValidatedData.Count > 0)
                {
                    foreach (string sValidatedData2 in sValidatedData)
                    {
                        // Messages are joined one per line into a single dialog, and the window
                        // stays open for correction.
                        sValidatedData1 = sValidatedData1 + sValidatedData2 + System.Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(sValidatedData1))
                    {
                        FMessageBox.Show(sValidatedData1, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);

                        if (iRow > 0 && iColumn > 0)
                        {
                            fgNotestax.SetFocusToCell(iRow, iColumn);
                        }                        
                        return;
                    }
                }                

                // Reached only with no validation messages; the filled result list stays on the
                // public field for the opener.
                Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] btnPost_Click : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Clears the invoice value box when its text is not a valid number, so btnPost_Click does
        /// not parse that text; an empty box is left as it is.
        /// </summary>
        private void txtInvValue_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtInvValue.Text != "")
                {
                    if (!objBE.IsValidNumber(txtInvValue.Text))
                    {
                        txtInvValue.Clear();
                        e.Handled = true;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvValue_KeyDown() : " + ex.Message.ToString());                
            }
        }
        
        private void txtInvNo_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {                
                // When this business-layer setting returns true, the invoice number is accepted as
                // typed and no lookup takes place.
                if (objBLGen.IsInvNoValidate())
                {
                    return;
                }

                // Without this check, every focus change would repeat the lookup and overwrite
                // rates the user edited since the last one.
                if(sPrvInvoiceNo == txtInvNo.Text)
                {
                    return;
                }

                // The boolean result is not used here; the lookup shows its own messages and fills
                // the form itself.
                GetValidatedInvoiceNo();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs per cell exit. Leaving Amount may append a new row; leaving a tax cell blanks it
        /// when its text is not a number or the row has no amount.
        /// </summary>
        private void fgNotestax_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRow = e.RowIndex;
                int iCol = e.ColumnIndex;

                if (e.ColumnName == "dAmount")
                {
                    bool bAmountAvailable = false;
                    // Each pass overwrites the flag, so only the last row decides. Example:
                    // amounts [100, ""] give false and no new row; [100, 50] give true and a row
                    // is appended.
                    for (int i = 0; i < fgNotestax.GridRows; i++)
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                        {
                            bAmountAvailable = true;
                        }
                        else
                        {
                            bAmountAvailable = false;
                        }
                    }

                    if (bAmountAvailable == true)
                    {
                        // The grid disallows user-added rows, so this call is the only way a new
                        // row appears while editing.
                        fgNotestax.AddRowToGrid();

                        if (bTypeofPurchase)
                        {
                            // Rows that have an amount but no type get ID 3; the row just appended
                            // has no amount yet and is left blank.
                            for (int i = 0; i < fgNotestax.GridRows; i++)
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                                {
                                    string sTypeofPurchase = Convert.ToString(((FGrid)sender).GetText(i, "iTypeofPurchase"));
                                    if (string.IsNullOrWhiteSpace(sTypeofPurchase))
                                    {
                                        fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                                    }
                                }
                            }
                        }
                    }
                }

                if (e.ColumnName == "dCGST")
                {
                    string sCGST = Convert.ToString(((FGrid)sender).GetText(iRow, "dCGST"));
                    // A tax rate needs an amount on the same row; a rate typed on an empty row is
                    // removed when the user leaves the cell.
                    if (!objBE.IsValidNumber(sCGST) || string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(iRow, "dAmount"))))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "dCGST", "");                        
                    }
                }

                if (e.ColumnName == "dSGST")
                {
                    string sSGST = Convert.ToString(((FGrid)sender).GetText(iRow, "dSGST"));

                    if (!objBE.IsValidNumber(sSGST) || string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(iRow, "dAmount"))))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "dSGST", "");
                    }
                }

                if (e.ColumnName == "dIGST")
                {
                    string sIGST = Convert.ToString(((FGrid)sender).GetText(iRow, "dIGST"));
                    if (!objBE.IsValidNumber(sIGST) || string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(iRow, "dAmount"))))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "dIGST", "");
                    }
                }

                if (e.ColumnName == "dCess")
                {
                    string sCess = Convert.ToString(((FGrid)sender).GetText(iRow, "dCess"));
                    if (!objBE.IsValidNumber(sCess) || string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(iRow, "dAmount"))))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, "dCess", "");
                    }
                }                
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] fgNotestax_CellLeave : " + ex.Message.ToString());
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Cancel: an empty result list lets the opener tell a cancel apart from a post.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
            Close();
        }

        /// <summary>
        /// Escape cancels the same way as the Close button, emptying the result list before
        /// closing.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the grid's columns. Column names such as dAmount, dCGST and iTypeofPurchase are
        /// the keys that every GetText, GetValue and SetCellText call in this window uses.
        /// </summary>
        private void CreateColumnsForFgridNotesTaxRates()
        {
            try
            {
                // Purchase sections add two columns, so the amount and tax columns shrink from
                // 130/115 to 100/85.
                int iColWidth = 115;
                int iWidth = 130;

                if(bTypeofPurchase)
                {
                    iColWidth = 85;
                    iWidth = 100;
                }

                // Combo entries for Type of Purchase; the code defaults rows to ID 3, "For Taxable
                // Supply (T4)".
                List<IDName> lstTaxPurchaseReason = new List<IDName>
                {
                    new IDName{ID = 0, Name= "For Other than Business (T1)"},
                    new IDName{ID = 1, Name= "For Exempt  Supply (T2)"},
                    new IDName{ID = 2, Name= "For Credit not available (T3)"},
                    new IDName{ID = 3, Name= "For Taxable Supply (T4)"},
                    new IDName{ID = 4, Name= "For Common Credit - Non Business"},
                    new IDName{ID = 5, Name= "For Common Credit - Exempt Supply"},
                    new IDName{ID = 6, Name= "For Ineligible Credit Section 17(5)"},
                };

                fgNotestax.Columns.Clear();

                if (fgNotestax.GridRows > 0)
                    fgNotestax.Columns.Clear();

                GridColumnDetails col = null;

                // The item lookup lists non-group products whose iStatus is neither 1 nor 5, shows
                // sName and stores iMasterId.
                if (bTypeofPurchase)
                {
                    col = new GridColumnDetails { HeaderText = "Item", DataPropertyname = "iProduct", Name = "iProduct", DataType = ColumnDataType.Numeric, ColumnType = GridColumnType.LOV, OptType = OptionControlType.ItemMaster, TableView = string.Format("vmCore_Product"), Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0", DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = 180, ReadOnly = false };
                    fgNotestax.AddColumnToGrid(col);
                }

                col = new GridColumnDetails { HeaderText = "Amount", DataPropertyname = "dAmount", Name = "dAmount", ColumnType = GridColumnType.Float, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Float, ReadOnly = false, Width = iWidth };
                fgNotestax.AddColumnToGrid(col);

                col = new GridColumnDetails { HeaderText = "CGST", DataPropertyname = "dCGST", Name = "dCGST", ColumnType = GridColumnType.Float, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.DecimalType, ReadOnly = false, Width = iColWidth };
                fgNotestax.AddColumnToGrid(col);

                col = new GridColumnDetails { HeaderText = "SGST", DataPropertyname = "dSGST", Name = "dSGST", ColumnType = GridColumnType.Float, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.DecimalType, ReadOnly = false, Width = iColWidth };
                fgNotestax.AddColumnToGrid(col);

                col = new GridColumnDetails { HeaderText = "IGST", DataPropertyname = "dIGST", Name = "dIGST", ColumnType = GridColumnType.Float, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.DecimalType, ReadOnly = false, Width = iColWidth };
                fgNotestax.AddColumnToGrid(col);

                col = new GridColumnDetails { HeaderText = "Cess", DataPropertyname = "dCess", Name = "dCess", ColumnType = GridColumnType.Float, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.DecimalType, ReadOnly = false, Width = iColWidth };
                fgNotestax.AddColumnToGrid(col);

                // ValueMember ID is what GetValue returns and what SetCellText with 3 selects;
                // DisplayMember gives the visible text.
                if (bTypeofPurchase)
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "Type of Purchase",
                        DataPropertyname = "iTypeofPurchase",
                        Name = "iTypeofPurchase",
                        DataType = ColumnDataType.Numeric,
                        ColumnType = GridColumnType.ComboBox,
                        ValueMember = "ID",
                        DisplayMember = "Name",
                        ComboDataSource = lstTaxPurchaseReason.ToArray(),
                        ColumnAlignment = ColumnAlignment.Left,
                        ReadOnly = false,
                        Hidden = false,
                        Width = 185
                    };
                    fgNotestax.AddColumnToGrid(col);
                }
                
                // Users cannot add rows directly; fgNotestax_CellLeave and the binding loop add
                // them.
                fgNotestax.AllowUserToAddRows = false;
                fgNotestax.AllowUserToDeleteRows = true;
                fgNotestax.CellSelection = true;
                fgNotestax.RowHeaderVisible = true;
                fgNotestax.ShowSerialNumber = true;

                fgNotestax.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] CreateColumnsForFgridNotesTaxRates : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fills the header fields from the first entry, then adds one grid row per entry. Before
        /// display it snaps each rate to a nearby slab and writes the snapped values back into the
        /// entries. Those are the same objects the constructor received, so the caller sees the
        /// changes too.
        /// </summary>
        private void BindFGVNotesTax(List<ClsNotesTaxRates> lstDetails)
        {
            try
            {
                // Any non-zero iInclusiveTax checks the box.
                if (lstDetails[0].iInclusiveTax == 0)
                {
                    chkInclusiveTax.IsChecked = false;
                }
                else
                {
                    chkInclusiveTax.IsChecked = true;
                }

                txtInvNo.Text = lstDetails[0].sInvioceNo;
                fdtpInvDate.Date = lstDetails[0].iInvDate;
                txtInvValue.Text = Convert.ToString(lstDetails[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));

                for (int i = 0; i < lstDetails.Count; i++)
                {
                    // Allowed total GST rates; the same list is checked in InvalidTaxRatesLog.
                    List<double> slabRates = new List<double>() { 0, 0.10, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28 };
                    double dRate = 0;
                    bool isIGSTIncluded = false;
                    string CGST = string.Empty, SGST = string.Empty, IGST = string.Empty, CESS = string.Empty;
                    string FGCGST = "F02";

                    // dRate is IGST when IGST is non-zero; otherwise it is the CGST+SGST sum.
                    // isIGSTIncluded keeps the low-rate snaps below from touching IGST rows.
                    if (Math.Abs(lstDetails[i].IGST) > 0)
                    {
                        isIGSTIncluded = true;
                        dRate = Convert.ToDouble(lstDetails[i].IGST);
                    }
                    else
                    {
                        dRate = Convert.ToDouble(lstDetails[i].CGST) + Convert.ToDouble(lstDetails[i].SGST);
                    }

                    // Non-slab totals under 6 on CGST/SGST rows snap to a split half of a slab.
                    // Example: CGST 0.12 and SGST 0.12 give 0.24, which becomes 0.125 each and
                    // shows as 0.125. Totals from 1 to 2 inclusive, and exactly 4, match no branch
                    // and stay as they are.
                    if (!(slabRates.Contains(Convert.ToDouble(dRate))) && dRate < 6)
                    {
                        // Example: 0.03 + 0.03 = 0.06 becomes 0.05 each, a total of 0.10.
                        if ((dRate > 0 && dRate <= 0.10) && !isIGSTIncluded)
                        {
                            lstDetails[i].CGST = 0.05M;
                            lstDetails[i].SGST = 0.05M;
                        }
                        else if ((dRate > 0.10 && dRate < 1) && !isIGSTIncluded)
                        {
                            lstDetails[i].CGST = 0.125M;
                            lstDetails[i].SGST = 0.125M;
                            FGCGST = "F03";
                        }
                        else if ((dRate > 2 && dRate < 4) && !isIGSTIncluded)
                        {
                            lstDetails[i].CGST = 1.5M;
                            lstDetails[i].SGST = 1.5M;
                        }
                        else if ((dRate > 4 && dRate < 6) && !isIGSTIncluded)
                        {
                            lstDetails[i].CGST = 2.5M;
                            lstDetails[i].SGST = 2.5M;
                        }
                    }
                    else
                    {
                        // A 0.25 slab total is 0.125 per half, which needs three decimals to
                        // display exactly.
                        if (dRate == 0.25)
                        {
                            FGCGST = "F03";
                        }
                    }

                    if (!(slabRates.Contains(Convert.ToDouble(dRate))) && dRate > 6)
                    {
                        if (isIGSTIncluded)
                        {
                            // IGST above 6 rounds down when the floor is a slab, otherwise up.
                            // Example: 18.4 has floor 18, a slab, so it becomes 18; 17.6 has floor
                            // 17, not a slab, so it becomes 18.
                            Double number = 0;
                            number = Math.Floor(Convert.ToDouble(lstDetails[i].IGST));

                            if (!(slabRates.Contains(number)))
                            {
                                lstDetails[i].IGST = Math.Ceiling(lstDetails[i].IGST);
                            }
                            else
                            {
                                lstDetails[i].IGST = Math.Floor(lstDetails[i].IGST);
                            }
                        }
                        else
                        {
                            // For CGST/SGST the floors of both halves are summed. Example: 9.2 +
                            // 9.2 gives 9 + 9 = 18, a slab, so each is floored to 9; 8.8 + 8.8
                            // gives 16, not a slab, so each is raised to 9.
                            Double number = 0;
                            number = Math.Floor(Convert.ToDouble(lstDetails[i].CGST)) + Math.Floor(Convert.ToDouble(lstDetails[i].SGST));

                            if (!(slabRates.Contains(number)))
                            {
                                lstDetails[i].CGST = Math.Ceiling(lstDetails[i].CGST);
                                lstDetails[i].SGST = Math.Ceiling(lstDetails[i].SGST);
                            }
                            else
                            {
                                lstDetails[i].CGST = Math.Floor(lstDetails[i].CGST);
                                lstDetails[i].SGST = Math.Floor(lstDetails[i].SGST);
                            }
                        }
                    }

                    // Zero rates are left as blank cells rather than shown as 0.00, so the tax
                    // cells of an untaxed line stay empty.
                    if (lstDetails[i].CGST > 0)
                    {
                        CGST = Math.Abs(lstDetails[i].CGST).ToString(FGCGST, CultureInfo.InvariantCulture);
                    }
                    if (lstDetails[i].SGST > 0)
                    {
                        SGST = Math.Abs(lstDetails[i].SGST).ToString(FGCGST, CultureInfo.InvariantCulture);
                    }
                    if (lstDetails[i].IGST > 0)
                    {
                        IGST = Math.Abs(lstDetails[i].IGST).ToString("F02", CultureInfo.InvariantCulture);
                    }
                    if (lstDetails[i].Cess > 0)
                    {
                        CESS = Math.Abs(lstDetails[i].Cess).ToString("F02", CultureInfo.InvariantCulture);
                    }

                    // Rows are appended in entry order after DataBind, so grid row i holds entry
                    // i.
                    fgNotestax.AddRowToGrid();
                    if(bTypeofPurchase)
                    {
                        fgNotestax.SetCellText(i, "iProduct", lstDetails[i].iProduct);
                    }
                    // Amounts are shown as absolute values with two decimals in invariant format,
                    // so a negative stored amount appears positive.
                    fgNotestax.SetCellText(i, "dAmount", Math.Abs(lstDetails[i].dCRDRAmount).ToString("F02", CultureInfo.InvariantCulture));
                    fgNotestax.SetCellText(i, "dCGST", CGST);
                    fgNotestax.SetCellText(i, "dSGST", SGST);
                    fgNotestax.SetCellText(i, "dIGST", IGST);
                    fgNotestax.SetCellText(i, "dCess", CESS);

                    if (bTypeofPurchase)
                    {
                        // When not editing, each row starts as type 3 whatever the entry holds.
                        if(VEditing)
                        {
                            fgNotestax.SetCellText(i, "iTypeofPurchase", lstDetails[i].iTypeofPurchase);
                        }
                        else
                        {
                            fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] BindFGVTax() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up the typed invoice and, on success, copies its date, value, first-entry rates,
        /// state code and first item into the form; returns false on most failures and true when
        /// nothing needs checking. Purchase sections accept either "Abbr:No" or a bare number,
        /// which is resolved through a search and, if ambiguous, a picker dialog. Sales sections
        /// require "Abbr:No". Any other section name makes no lookup and returns true.
        /// </summary>
        bool GetValidatedInvoiceNo()
        {
            int iTrnId = 0;
            int iHide = 0, row;
            string sAbbr = string.Empty;
            string sInvNo = string.Empty;
            string sInvNo1 = string.Empty;
            List<ClsReturnsTax> objRates;
            List<IdNamePair> lstProductsDetails = new List<IdNamePair>();
            bool result = false;

            try
            {
                sError = string.Empty;

                // An empty invoice box skips every lookup and falls through to a true result.
                if (txtInvNo.Text != "")
                {
                    // A number that fails the format check is cleared and true is returned, with
                    // no message.
                    if(!objBE.IsValidInvoiceNo(txtInvNo.Text))
                    {
                        txtInvNo.Text = "";
                        return true;
                    }

                    if (sBusinessType == "CN-Purchase" || sBusinessType == "DN-Purchase")
                    {
                        lstProductsDetails = new List<IdNamePair>();

                        sAbbr = string.Empty;
                        sInvNo = string.Empty;
                        sInvNo1 = txtInvNo.Text;

                        // The colon form names the voucher abbreviation directly, so no search is
                        // needed.
                        if (sInvNo1.Contains(":"))
                        {
                            List<ClsNotesTaxRates> objRates1 = new List<ClsNotesTaxRates>();

                            if (sInvNo1.Contains(":"))
                            {
                                // Splits at the first colon. Example: "PI:0045" gives abbreviation
                                // "PI" and number "0045".
                                sAbbr = sInvNo1.Substring(0, sInvNo1.IndexOf(":"));
                                sInvNo = sInvNo1.Substring(sInvNo1.IndexOf(":") + 1);

                                row = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);

                                // Item ids on the invoice for the current year, resolved through
                                // the voucher type found from the abbreviation; only the first
                                // item is used when filling the grid.
                                lstProductsDetails = objBLGen.GetInvoiceProductsLst(iCompId, row, sInvNo, GetiYearID.iYearID);                                
                            }

                            // Returns a non-zero id when the invoice exists and fills objRates1
                            // with its rate entries; sError carries any message from the lookup.
                            iTrnId = objBLPref.VoucherInvoiceNoExistorNotNEW(iCompId, sInvNo, sBusinessType, sAbbr, ref objRates1, ref iHide, ref sError);

                            if (sError != "")
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                AllClear();
                                return result;
                            }

                            if (iTrnId != 0)
                            {
                                if (objRates1.Count() > 0)
                                {
                                    // The invoice must belong to the same book as the note;
                                    // otherwise nothing is filled and false is returned.
                                    if (iBookNo != objRates1[0].iBook)
                                    {
                                        FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return result;
                                    }

                                    fdtpInvDate.Date = objRates1[0].iInvDate;
                                    txtInvValue.Text = Convert.ToString(objRates1[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));

                                    string sCGST = string.Empty;
                                    string sSGST = string.Empty;
                                    string sIGST = string.Empty;
                                    string sCess = string.Empty;

                                    // When both halves are 0.125, they are shown as "0.125",
                                    // because two-decimal formatting would not show that value
                                    // exactly.
                                    if(Math.Abs(objRates1[0].CGST) == 0.125M && Math.Abs(objRates1[0].SGST) == 0.125M)
                                    {
                                        if (objRates1[0].CGST > 0)
                                        {
                                            sCGST = "0.125";
                                        }
                                        if (objRates1[0].SGST > 0)
                                        {
                                            sSGST = "0.125";
                                        }
                                    }
                                    else
                                    {
                                        if (objRates1[0].CGST > 0)
                                        {
                                            sCGST = Math.Abs(objRates1[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                        }
                                        if (objRates1[0].SGST > 0)
                                        {
                                            sSGST = Math.Abs(objRates1[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                        }                                        
                                    }

                                    if (objRates1[0].IGST > 0)
                                    {
                                        sIGST = Math.Abs(objRates1[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                    if (objRates1[0].Cess > 0)
                                    {
                                        sCess = Math.Abs(objRates1[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                                    }

                                    // Only row 0 receives the invoice's rates, and only when it
                                    // already has an amount. Later rows have their rates blanked
                                    // and their type reset to 3, so a fresh lookup leaves one
                                    // taxed line.
                                    for (int i = 0; i < fgNotestax.GridRows; i++)
                                    {
                                        if (i == 0)
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                                            {
                                                fgNotestax.SetCellText(i, "dCGST", sCGST);
                                                fgNotestax.SetCellText(i, "dSGST", sSGST);
                                                fgNotestax.SetCellText(i, "dIGST", sIGST);
                                                fgNotestax.SetCellText(i, "dCess", sCess);
                                            }
                                        }
                                        else
                                        {
                                            fgNotestax.SetCellText(i, "dCGST", "");
                                            fgNotestax.SetCellText(i, "dSGST", "");
                                            fgNotestax.SetCellText(i, "dIGST", "");
                                            fgNotestax.SetCellText(i, "dCess", "");

                                            if (bTypeofPurchase)
                                            {
                                                fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                                            }
                                        }

                                        // Every row, including blank ones, gets the invoice's
                                        // first item.
                                        if(lstProductsDetails.Count > 0)
                                        {
                                            fgNotestax.SetCellText(i, "iProduct", lstProductsDetails[0].ID);
                                        }                                        
                                    }

                                    // Recording the number here stops txtInvNo_LostFocus from
                                    // repeating this lookup while the text is unchanged.
                                    iPlaceofSupply = objRates1[0].iStateCode;
                                    sPrvInvoiceNo = txtInvNo.Text;
                                }
                                else
                                {
                                    // An invoice id without rate entries clears the value, date
                                    // and rates but leaves the typed number.
                                    AllClear();
                                }
                            }
                        }
                        else
                        {
                            sInvNo = txtInvNo.Text;

                            // A search by bare number within the note's book; it can match several
                            // invoices, for instance across years or voucher types.
                            objRates = objBLPref.GetDetailsByVTForSI(iCompId, -1, -1, sInvNo, null, "", ref sError, iBookNo);
                         
                            // With no match, a lookup error clears the form; otherwise a not-found
                            // message is shown and the form is left as it is.
                            if (objRates.Count() == 0)
                            {
                                if (!string.IsNullOrWhiteSpace(sError))
                                {
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    AllClear();
                                    return result;
                                }

                                FMessageBox.Show("Invoice Number '" + sInvNo + "' is not available in Focus.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return result;
                            }

                            // This mismatch returns true, unlike the same mismatch in the colon
                            // path, which returns false.
                            if (objRates.Where(x => x.iBook == iBookNo).Count() == 0)
                            {
                                FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return true;
                            }

                            // In this branch the section name is CN-Purchase or DN-Purchase, so
                            // only the "pur" filter applies and keeps entries whose sType is "2".
                            if (sBusinessType.ToLower().Contains("sales"))
                            {
                                objRates = objRates.Where(x => x.sType == "1").ToList();
                            }
                            else if (sBusinessType.ToLower().Contains("pur"))
                            {
                                objRates = objRates.Where(x => x.sType == "2").ToList();
                            }

                            int count = objRates.Count();

                            if (count == 0)
                            {
                                // sInvNo1 still holds the typed text here, so the message quotes
                                // what the user entered.
                                FMessageBox.Show("Invoice Number '" + sInvNo1 + "' is not available in Focus.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            // A single match supplies the full stored "Abbr:No" number and its
                            // year, and then follows the same existence check and fill as the
                            // colon path.
                            if (count == 1)
                            {
                                sInvNo1 = objRates[0].sInvoiceNo;

                                if (sInvNo1.Contains(":"))
                                {
                                    sAbbr = sInvNo1.Substring(0, sInvNo1.IndexOf(":"));
                                    sInvNo = sInvNo1.Substring(sInvNo1.IndexOf(":") + 1);

                                    row = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);
                                    lstProductsDetails = objBLGen.GetInvoiceProductsLst(iCompId, row, sInvNo, objRates[0].iYearID);
                                }
                            
                                List<ClsNotesTaxRates> objRates1 = new List<ClsNotesTaxRates>();

                                iTrnId = objBLPref.VoucherInvoiceNoExistorNotNEW(iCompId, sInvNo, sBusinessType, sAbbr, ref objRates1, ref iHide, ref sError);

                                if (sError != "")
                                {
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    AllClear();
                                    return result;
                                }

                                if (iTrnId != 0)
                                {
                                    if (objRates1.Count() > 0)
                                    {
                                        if (iBookNo != objRates1[0].iBook)
                                        {
                                            FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return result;
                                        }

                                        // Replaces the bare number in the box with the stored full
                                        // number, which is also what sPrvInvoiceNo records.
                                        txtInvNo.Text = sInvNo1;
                                        fdtpInvDate.Date = objRates1[0].iInvDate;
                                        txtInvValue.Text = Convert.ToString(objRates1[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));

                                        string sCGST = string.Empty;
                                        string sSGST = string.Empty;
                                        string sIGST = string.Empty;
                                        string sCess = string.Empty;
                                        if (objRates1[0].CGST > 0)
                                        {
                                            sCGST = Math.Abs(objRates1[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                        }
                                        if (objRates1[0].SGST > 0)
                                        {
                                            sSGST = Math.Abs(objRates1[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                        }
                                        if (objRates1[0].IGST > 0)
                                        {
                                            sIGST = Math.Abs(objRates1[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                                        }
                                        if (objRates1[0].Cess > 0)
                                        {
                                            sCess = Math.Abs(objRates1[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                                        }

                                        for (int i = 0; i < fgNotestax.GridRows; i++)
                                        {
                                            if (i == 0)
                                            {
                                                if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                                                {
                                                    fgNotestax.SetCellText(i, "dCGST", sCGST);
                                                    fgNotestax.SetCellText(i, "dSGST", sSGST);
                                                    fgNotestax.SetCellText(i, "dIGST", sIGST);
                                                    fgNotestax.SetCellText(i, "dCess", sCess);
                                                }
                                            }
                                            else
                                            {
                                                fgNotestax.SetCellText(i, "dCGST", "");
                                                fgNotestax.SetCellText(i, "dSGST", "");
                                                fgNotestax.SetCellText(i, "dIGST", "");
                                                fgNotestax.SetCellText(i, "dCess", "");

                                                if (bTypeofPurchase)
                                                {
                                                    fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                                                }
                                            }

                                            if (lstProductsDetails.Count > 0)
                                            {
                                                fgNotestax.SetCellText(i, "iProduct", lstProductsDetails[0].ID);
                                            }
                                        }

                                        iPlaceofSupply = objRates1[0].iStateCode;
                                        sPrvInvoiceNo = txtInvNo.Text;
                                    }
                                    else
                                    {
                                        AllClear();
                                    }
                                }
                            }
                            else if (count > 1)
                            {
                                string sPosStateCode = string.Empty;

                                // Several matches open a modal picker built from them; its
                                // selected fields are read after it closes.
                                wndReturnsPosting wnd = new wndReturnsPosting(objRates);
                                wnd.ShowDialog();

                                int iSelectvtype = wnd.iSelectVType;
                                int iSelectedYearID = wnd.iSelectedYearID;
                                string dInvAmount = wnd.sSelectedAmount;
                                string sInvDate = wnd.sSelectedInvDate;
                                string sInvNo2 = wnd.sSelectedInvNo;

                                // A selected voucher type of 0 means nothing was chosen, so iTrnId
                                // stays 0 and the not-found message below appears.
                                if (iSelectvtype != 0)
                                {
                                    // Marks the selection as found, so the final not-found check
                                    // passes on the other-year path, which makes no existence
                                    // call.
                                    iTrnId = 1;

                                    // An invoice from another year is copied from the picker's
                                    // number, date and amount only. Rates, item, place of supply
                                    // and sPrvInvoiceNo are left untouched.
                                    if (GetiYearID.iYearID != iSelectedYearID)
                                    {
                                        txtInvNo.Text = sInvNo2;

                                        if (!string.IsNullOrWhiteSpace(sInvDate))
                                        {
                                            fdtpInvDate.Date = Convert.ToInt32(sInvDate);
                                        }

                                        txtInvValue.Text = dInvAmount;
                                    }
                                    else
                                    {
                                        // A current-year choice repeats the single-match steps,
                                        // using the picker's year for the item lookup.
                                        sInvNo1 = sInvNo2;

                                        if (sInvNo1.Contains(":"))
                                        {
                                            sAbbr = sInvNo1.Substring(0, sInvNo1.IndexOf(":"));
                                            sInvNo = sInvNo1.Substring(sInvNo1.IndexOf(":") + 1);

                                            row = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);

                                            lstProductsDetails = objBLGen.GetInvoiceProductsLst(iCompId, row, sInvNo, iSelectedYearID);
                                        }

                                        List<ClsNotesTaxRates> objRates1 = new List<ClsNotesTaxRates>();

                                        iTrnId = objBLPref.VoucherInvoiceNoExistorNotNEW(iCompId, sInvNo, sBusinessType, sAbbr, ref objRates1, ref iHide, ref sError);

                                        if (sError != "")
                                        {
                                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            AllClear();
                                            return result;
                                        }

                                        if (iTrnId != 0)
                                        {
                                            if (objRates1.Count() > 0)
                                            {
                                                if (iBookNo != objRates1[0].iBook)
                                                {
                                                    FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    return false;
                                                }

                                                txtInvNo.Text = sInvNo1;
                                                fdtpInvDate.Date = objRates1[0].iInvDate;
                                                txtInvValue.Text = Convert.ToString(objRates1[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));

                                                string sCGST = string.Empty;
                                                string sSGST = string.Empty;
                                                string sIGST = string.Empty;
                                                string sCess = string.Empty;
                                                if (objRates1[0].CGST > 0)
                                                {
                                                    sCGST = Math.Abs(objRates1[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                                }
                                                if (objRates1[0].SGST > 0)
                                                {
                                                    sSGST = Math.Abs(objRates1[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                                }
                                                if (objRates1[0].IGST > 0)
                                                {
                                                    sIGST = Math.Abs(objRates1[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                                                }
                                                if (objRates1[0].Cess > 0)
                                                {
                                                    sCess = Math.Abs(objRates1[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                                                }

                                                for (int i = 0; i < fgNotestax.GridRows; i++)
                                                {
                                                    if (i == 0)
                                                    {
                                                        if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                                                        {
                                                            fgNotestax.SetCellText(i, "dCGST", sCGST);
                                                            fgNotestax.SetCellText(i, "dSGST", sSGST);
                                                            fgNotestax.SetCellText(i, "dIGST", sIGST);
                                                            fgNotestax.SetCellText(i, "dCess", sCess);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fgNotestax.SetCellText(i, "dCGST", "");
                                                        fgNotestax.SetCellText(i, "dSGST", "");
                                                        fgNotestax.SetCellText(i, "dIGST", "");
                                                        fgNotestax.SetCellText(i, "dCess", "");

                                                        if (bTypeofPurchase)
                                                        {
                                                            fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                                                        }
                                                    }

                                                    if (lstProductsDetails.Count > 0)
                                                    {
                                                        fgNotestax.SetCellText(i, "iProduct", lstProductsDetails[0].ID);
                                                    }
                                                }

                                                iPlaceofSupply = objRates1[0].iStateCode;
                                                sPrvInvoiceNo = txtInvNo.Text;
                                            }
                                            else
                                            {
                                                AllClear();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        
                        // Covers a colon number with no invoice id, a single match whose existence
                        // call returns 0, and a picker closed without a choice.
                        if (iTrnId == 0)
                        {
                            FMessageBox.Show("Invoice Number is  not exist in Purchases.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : Invoice Number is not available in Focus.");
                            return false;
                        }                        
                    }                    
                    else if(sBusinessType == "DN-Sales" || sBusinessType == "CN-Sales")
                    {
                        sAbbr = string.Empty;
                        sInvNo = string.Empty;
                        sInvNo1 = txtInvNo.Text;

                        if(sInvNo1.Contains(":"))
                        {
                            List<ClsNotesTaxRates> objRates1 = new List<ClsNotesTaxRates>();

                            if (sInvNo1.Contains(":"))
                            {
                                sAbbr = sInvNo1.Substring(0, sInvNo1.IndexOf(":"));
                                sInvNo = sInvNo1.Substring(sInvNo1.IndexOf(":") + 1);
                            }

                            iTrnId = objBLPref.VoucherInvoiceNoExistorNotNEW(iCompId, sInvNo, sBusinessType, sAbbr, ref objRates1, ref iHide, ref sError);

                            if (sError != "")
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                AllClear();
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : " + sError.ToString());

                                return result;
                            }

                            if (iTrnId != 0)
                            {
                                if(objRates1.Count() > 0)
                                {
                                    // The same book check as the purchase path; on a mismatch
                                    // nothing is filled.
                                    if (iBookNo != objRates1[0].iBook)
                                    {
                                        FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return false;
                                    }

                                    fdtpInvDate.Date = objRates1[0].iInvDate;
                                    txtInvValue.Text = Convert.ToString(objRates1[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));

                                    string sCGST = string.Empty;
                                    string sSGST = string.Empty;
                                    string sIGST = string.Empty;
                                    string sCess = string.Empty;
                                    if (objRates1[0].CGST > 0)
                                    {
                                        sCGST = Math.Abs(objRates1[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                    if (objRates1[0].SGST > 0)
                                    {
                                        sSGST = Math.Abs(objRates1[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                    if (objRates1[0].IGST > 0)
                                    {
                                        sIGST = Math.Abs(objRates1[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                    if (objRates1[0].Cess > 0)
                                    {
                                        sCess = Math.Abs(objRates1[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                                    }

                                    // As in the purchase path, only row 0 receives rates and the
                                    // other rows' rates are blanked.
                                    for (int i = 0; i < fgNotestax.GridRows; i++)
                                    {
                                        if (i == 0)
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                                            {
                                                fgNotestax.SetCellText(i, "dCGST", sCGST);
                                                fgNotestax.SetCellText(i, "dSGST", sSGST);
                                                fgNotestax.SetCellText(i, "dIGST", sIGST);
                                                fgNotestax.SetCellText(i, "dCess", sCess);
                                            }
                                        }
                                        else
                                        {
                                            fgNotestax.SetCellText(i, "dCGST", "");
                                            fgNotestax.SetCellText(i, "dSGST", "");
                                            fgNotestax.SetCellText(i, "dIGST", "");
                                            fgNotestax.SetCellText(i, "dCess", "");

                                            if (bTypeofPurchase)
                                            {
                                                fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                                            }
                                        }
                                    }

                                    iPlaceofSupply = objRates1[0].iStateCode;
                                    sPrvInvoiceNo = txtInvNo.Text;
                                }
                                else
                                {
                                    AllClear();
                                }
                            }
                        }
                        else
                        {
                            // A bare number is rejected for sales; the form is cleared and the
                            // rejection is logged.
                            FMessageBox.Show("Invoice Number you have to enter is not corect format. Please enter like 'Abbrevation:VoucherNo'.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            AllClear();
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : Invoice Number you have to enter is not corect format. Please enter like Abbrevation:voucherNo.");
                            return false;
                        }

                        if (iTrnId == 0)
                        {
                            FMessageBox.Show("Invoice Number is not exist in Sales.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : Invoice Number is not available in Focus.");
                            return false;
                        }
                    }
                }
                // Reached after a successful fill, an empty box, or a section name that is neither
                // sales nor purchase.
                result = true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] GetValidatedInvoiceNo() : " + ex.Message.ToString());
                // Any exception is shown, logged and turned into a false result.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Clears the invoice value, resets the date to today and blanks every row's tax cells,
        /// with type 3 for purchase rows. Amounts, items and the invoice number stay as they are.
        /// </summary>
        void AllClear()
        {
            txtInvValue.Text = "";
            fdtpInvDate.SelectedDate = DateTime.Now;
            // The current text is recorded so that leaving the box again with the same rejected
            // number does not repeat the lookup.
            sPrvInvoiceNo = txtInvNo.Text;

            for (int i = 0; i < fgNotestax.GridRows; i++)
            {
                fgNotestax.SetCellText(i, "dCGST", "");
                fgNotestax.SetCellText(i, "dSGST", "");
                fgNotestax.SetCellText(i, "dIGST", "");
                fgNotestax.SetCellText(i, "dCess", "");

                if (bTypeofPurchase)
                {
                    fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
                }
            }
        }

        public List<string> InvalidTaxRatesLog(List<ClsNotesTaxRates> lstTaxRates, ref int iRowIndex, ref int iColumnIndex, ref string sError)
        {
            List<string> result;

            try
            {
                List<string> lsterr = new List<string>();
                List<double> slabRates = new List<double>() { 0, 0.10, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28 };
                int iLineNo = 0;

                List<int> iProducts = lstTaxRates.Select(x => x.iProduct).Distinct().ToList();

                // Distinct item ids joined by commas. Example: items 12, 12 and 40 give "12,40".
                // An empty list gives an empty string and skips the category check.
                string sProductIds = string.Join(",", iProducts);

                if(!string.IsNullOrEmpty(sProductIds))
                {
                    //Items
                    sError = string.Empty;
                    List<ValidateProduct> lstProducts = objBLGen.GetProductData(sProductIds, ref sError);

                    if (lstProducts.Count > 0)
                    {
                        // A mix of reverse-charge and other item categories returns this single
                        // message at once, before any per-line check.
                        if (lstProducts.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0
                            && lstProducts.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                        {
                            lsterr.Add("All entered items must be either Reverse Charge or Other than Reverse Charge products.");
                            result = lsterr;
                            return result;
                        }
                    }
                }

                #region TAX RATES
                foreach (ClsNotesTaxRates item in lstTaxRates)
                {
                    decimal TaxRate = 0;
                    iLineNo += 1;

                    // All three rates positive on one line gives this message, and the slab and
                    // item checks are skipped for that line.
                    if (item.IGST > 0 && item.CGST > 0 && item.SGST > 0)
                    {
                        lsterr.Add("Line No: " + iLineNo.ToString() + " has all tax rates.Enter either IGST or (CGST & SGST)).");
                    }
                    else
                    {
                        // TaxRate is IGST if positive, otherwise CGST+SGST when both are positive;
                        // only the sum is compared with the slabs. Example: 9 + 9 = 18 passes, and
                        // IGST 17 fails.
                        if (item.IGST > 0)
                        {
                            TaxRate = item.IGST;
                        }
                        else if (item.CGST > 0 && item.SGST > 0)
                        {
                            TaxRate = item.CGST + item.SGST;
                        }
                        else if (item.CGST <= 0 && item.SGST > 0)
                        {
                            // With one half missing, TaxRate stays 0, which is in the slab list,
                            // so this mismatch message is the only rate message for the line.
                            lsterr.Add("Line No: " + iLineNo.ToString() + " CGST rate must be same as SGST rate.");
                        }
                        else if (item.CGST > 0 && item.SGST <= 0)
                        {
                            lsterr.Add("Line No: " + iLineNo.ToString() + " SGST rate must be same as CGST rate.");
                        }

                        if (!(slabRates.Contains(Convert.ToDouble(TaxRate))))
                        {
                            lsterr.Add("Line No: " + iLineNo.ToString() + " has invalid tax rate.");
                        }
                        // An item id of zero or less on any line gives this message.
                        if(item.iProduct <= 0)
                        {
                            lsterr.Add("Line No: " + iLineNo.ToString() + " has item mandatory.");
                        }
                    }
                }

                result = lsterr;
                #endregion
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] InvalidTaxRatesLog() : " + ex.Message.ToString());
                // A null result follows an exception that has already been shown and logged.
                result = null;
            }

            return result;
        }

        #endregion
    }
}
