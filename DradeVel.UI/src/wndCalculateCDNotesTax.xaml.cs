/*
 * Shows a grid popup where tax rows are checked and edited, then hands the edited rows back
 * through the public list lstCalNotesTaxDetails. Each row holds an account, an invoice number, an
 * item, the invoice date and value, an amount, CGST, SGST, IGST and Cess rates, an inclusive-tax
 * flag, a hidden place of supply, a reason for issuing the note and, for purchase sections, a type
 * of purchase. The constructor stores the incoming rows, builds the columns and then fills one
 * grid row per item, snapping rates onto a fixed list of rates. Leaving an Invoice No cell looks
 * the invoice up and fills that row's invoice fields and rates. Post reads the rows back,
 * validates them with InvalidTaxRatesLog and replaces the public list, while Close and Escape
 * leave it empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;
using System.Data;
using FConvert = Focus.Common.DataStructs.FConvert;
using Common = Focus.Common;

namespace DradeVel.UI
{

    public partial class wndCalculateCDNotesTax : FPopupWindow
    {
        /// <summary>
        /// Company id taken from the application-wide property bag; Convert.ToInt32 turns a missing
        /// (null) entry into 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        /// <summary>
        /// Shared error text: GetValidatedInvoiceNo resets it and gets it back from the invoice
        /// lookup by ref, and btnPost passes it by ref into InvalidTaxRatesLog.
        /// </summary>
        string sError = string.Empty;


        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        public string sResult = string.Empty;
        /// <summary>
        /// Holds the incoming rows on construction and is replaced by the posted rows on Post or by
        /// an empty list on Close or Escape. InvalidTaxRatesLog reads iDocDate from its first
        /// element before Post replaces it.
        /// </summary>
        public List<ClsNotesTaxRates> lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
        /// <summary>
        /// Source of the Item combo. It is copied into the column when the columns are built and
        /// later swapped through ChangeSource after each invoice lookup.
        /// </summary>
        public List<Focus.Common.DataStructs.IdNamePair> lstProducts = new List<Focus.Common.DataStructs.IdNamePair>();
        string sBusinessType = string.Empty;

        /// <summary>
        /// When true, the constructor loads the item list from the first row's invoice and
        /// BindFGVNotesTax keeps each row's stored type of purchase instead of putting in 3.
        /// </summary>
        bool VEditing = false;
        /// <summary>
        /// Voucher type resolved from the abbreviation before the colon of an invoice number. Both
        /// the constructor and GetValidatedInvoiceNo overwrite it.
        /// </summary>
        int iVoucherType = 0;
        string sVoucherNo = string.Empty;
        string sPrvInvoiceNo = string.Empty;
        /// <summary>
        /// Book the popup was opened for. A looked-up invoice whose first row has a different iBook
        /// is rejected.
        /// </summary>
        int iBookNo = 0;
        /// <summary>
        /// Set only for the sections "CN-Purchase" and "DN-Purchase". It adds the Type of Purchase
        /// column and makes 3 the default for that column on binding, lookup, clearing and posting.
        /// </summary>
        bool bTypeofPurchase = false;

        /// <summary>
        /// Expects, when bEditing is true, at least one incoming row, whose invoice number has the
        /// form abbreviation:number. The field assignments come first because
        /// CreateColumnsForFgridNotesTaxRates and BindFGVNotesTax read them.
        /// </summary>
        public wndCalculateCDNotesTax(List<ClsNotesTaxRates> lstNotesTax, string sSectionName, int iBook, bool bEditing)
        {
            InitializeComponent();
            lstCalNotesTaxDetails = lstNotesTax;
            sBusinessType = sSectionName;
            VEditing = bEditing;
            iBookNo = iBook;
            if (VEditing)
            {
                if (!string.IsNullOrEmpty(lstNotesTax[0].sInvioceNo))
                {
                    // Splits at the first colon, for example "SI:105" gives the abbreviation "SI"
                    // here and the number "105" on the next line.
                    string sReffAbbr = lstNotesTax[0].sInvioceNo.Substring(0, lstNotesTax[0].sInvioceNo.IndexOf(":"));
                    sVoucherNo = lstNotesTax[0].sInvioceNo.Substring(lstNotesTax[0].sInvioceNo.IndexOf(":") + 1);
                    iVoucherType = objBLGen.GetVoucherTypebyAbbr(iCompId, sReffAbbr);
                    // Loads this invoice's products for the current year so the Item combo built
                    // next already lists them.
                    lstProducts = objBLGen.GetInvoiceProductsLst(iCompId, iVoucherType, sVoucherNo, GetiYearID.iYearID);
                }
            }
            if (sBusinessType == "CN-Purchase" || sBusinessType == "DN-Purchase")
            {
                bTypeofPurchase = true;
            }
            // Must run after lstProducts and bTypeofPurchase are set. The Item column copies
            // lstProducts when it is created, and the Type of Purchase column is added only when
            // the flag is set.
            CreateColumnsForFgridNotesTaxRates();
            BindFGVNotesTax(lstNotesTax);
            // PreviewKeyDown tunnels from the window down, so Escape is seen here before a focused
            // grid cell can handle it.
            PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }
        #region Events

        /// <summary>
        /// Runs each time a grid cell loses focus. The Invoice No column triggers the invoice
        /// lookup, and the numeric columns are forced back to 0 when their text is blank or not a
        /// number, so Post can convert them with Convert.ToDecimal.
        /// </summary>
        private void fgNotestax_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                int iColIndex = e.ColumnIndex;
                if (e.ColumnName == "Invoice_No")
                {
                    // When IsInvNoValidate returns true, no lookup is done and the typed invoice
                    // number stays as entered.
                    if (objBLGen.IsInvNoValidate())
                        return;

                    GetValidatedInvoiceNo(sender, e);
                }
                else if (e.ColumnName == "Invoice_Value" || e.ColumnName == "dAmount" || e.ColumnName == "dCGST" ||
                    e.ColumnName == "dSGST" || e.ColumnName == "dIGST" || e.ColumnName == "dCess")
                {
                    string sValue = Convert.ToString(((FGrid)sender).GetText(iRowIndex, e.ColumnName));
                    // The blank test runs after IsValidNumber, so blank text reaches SetCellText
                    // with 0 whatever IsValidNumber returns for it.
                    if (!objBE.IsValidNumber(sValue) || string.IsNullOrWhiteSpace(sValue))
                    {
                        ((FGrid)sender).SetCellText(e.RowIndex, e.ColumnName, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and appended to the log file with a timestamp
                // and the method name. The same pattern is used in the other handlers.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] fgNotestax_CellLeave : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Rebuilds a list of ClsNotesTaxRates from the grid, shows every validation message at
        /// once and stops if there is any. Otherwise it replaces lstCalNotesTaxDetails and closes,
        /// so the caller sees the new rows only after a clean Post.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sReffAbbr = string.Empty;


                List<string> lstNotesTaxInv = new List<string>();
                List<ClsNotesTaxRates> lstEditedNotesTax = new List<ClsNotesTaxRates>();
                List<string> lstTaxRatesLog;

                string sCGST = string.Empty;
                string sSGST = string.Empty;
                string sIGST = string.Empty;
                string sCess = string.Empty;

                // Only rows with an account id above 0 are taken, so a blank row, such as one the
                // user added and left empty, is skipped and does not count toward the row total
                // checked below.
                for (int i = 0; i < fgNotestax.GridRows; i++)
                {
                    ClsNotesTaxRates objDetails = new ClsNotesTaxRates();

                    if (fgNotestax.GetText(i, "iAccount") != null && Convert.ToInt32(fgNotestax.GetValue(i, "iAccount")) > 0)
                    {
                        objDetails.iCode = Convert.ToInt32(fgNotestax.GetValue(i, "iAccount"));
                        objDetails.sInvioceNo = Convert.ToString(fgNotestax.GetText(i, "Invoice_No"));
                        objDetails.iProduct = Convert.ToInt32(fgNotestax.GetValue(i, "iProductCodeName"));
                        // Dates are kept as integers. A blank date leaves iInvDate at its default,
                        // which InvalidTaxRatesLog reports as missing.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetValue(i, "Invoice_Date"))))
                        {
                            objDetails.iInvDate = Convert.ToInt32(fgNotestax.GetValue(i, "Invoice_Date"));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "Invoice_Value"))))
                        {
                            objDetails.dInvoiceValue = Convert.ToDecimal(fgNotestax.GetText(i, "Invoice_Value"));
                        }
                        // The checkbox text is read as a boolean and stored as 0 or 1.
                        objDetails.iInclusiveTax = Convert.ToInt32(Convert.ToBoolean(fgNotestax.GetText(i, "Inclusive_Tax")));
                        // A blank place of supply is stored as -1. Otherwise the cell text,
                        // normally the state code put there by the invoice lookup, is converted to
                        // Int16.
                        objDetails.iPlaceofSupply = Convert.ToInt16(string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "Place_of_Supply"))) ? -1 : fgNotestax.GetText(i, "Place_of_Supply"));
                        objDetails.iReasonForIssuingNote = Convert.ToInt16(fgNotestax.GetValue(i, "Reason_Iss_Note"));
                        // Blank numeric cells leave the decimal fields at their defaults.
                        // CellLeave normally replaces blank text with 0 already.
                        if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                        {
                            objDetails.dCRDRAmount = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dAmount")));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCGST"))))
                        {
                            objDetails.CGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCGST")));
                        }

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dSGST"))))
                        {
                            objDetails.SGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dSGST")));
                        }
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dIGST"))))
                        {
                            objDetails.IGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dIGST")));
                        }

                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCess"))))
                        {
                            objDetails.Cess = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCess")));
                        }

                        // A purchase row with no Type of Purchase chosen falls back to 3, the same
                        // value that binding, lookup and clearing put in.
                        if (bTypeofPurchase)
                        {
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "iTypeofPurchase"))))
                            {
                                objDetails.iTypeofPurchase = Convert.ToInt32(fgNotestax.GetValue(i, "iTypeofPurchase"));
                            }
                            else
                            {
                                objDetails.iTypeofPurchase = 3;
                            }
                        }
                        lstEditedNotesTax.Add(objDetails);
                    }


                }

                // Checks every posted row. Each message is joined onto its own line and shown in
                // one box, and the window stays open.
                lstTaxRatesLog = InvalidTaxRatesLog(lstEditedNotesTax, ref sError);
                string sErrorLog1 = string.Empty;
                if (lstTaxRatesLog.Count > 0)
                {
                    foreach (var item in lstTaxRatesLog)
                    {
                        sErrorLog1 = sErrorLog1 + item + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(sErrorLog1))
                    {
                       
                        FMessageBox.Show(sErrorLog1, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // Every incoming row must still be there. For example, 3 incoming rows but only 2
                // grid rows with an account are rejected, while extra rows are allowed.
                if (lstEditedNotesTax.Count < lstCalNotesTaxDetails.Count)
                {
                    FControls.FMessageBox.Show("No of data grid rows must be grater than or equal to number of rows in the voucher body grid", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Replacing the list is the only way Post returns data, and it happens only after
                // both checks pass.
                lstCalNotesTaxDetails = lstEditedNotesTax;
                this.Close();

            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] btnPost_Click : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Closing with the button empties the list, so whoever reads it afterwards gets no rows
        /// instead of the rows passed in.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
            Close();
        }
        /// <summary>
        /// Escape does the same as the Close button: it empties the list and closes the window.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
                Close();
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Defines the grid columns in a fixed order: Account, Invoice No, Item and then the rest.
        /// ChangeSource(2, ...) in GetValidatedInvoiceNo depends on Item staying at index 2. Type
        /// of Purchase is appended last only for purchase sections, so it never shifts the other
        /// columns.
        /// </summary>
        private void CreateColumnsForFgridNotesTaxRates()
        {
            try
            {
                // Tax-rate columns use 85 and the invoice number, value and amount columns use
                // 100.
                int width = 85;
                int dwidth = 100;

                fgNotestax.Columns.Clear();

                if (fgNotestax.GridRows > 0)
                    fgNotestax.Columns.Clear();

                GridColumnDetails column;

                // Account lookup over vmCore_Account showing sName and storing iMasterId. The
                // filter admits only non-group accounts with iTreeId 0 whose iStatus is neither 1
                // nor 5.
                column = new GridColumnDetails
                {
                    HeaderText = "Account",
                    DataPropertyname = "iAccount",
                    Name = "iAccount",
                    DataType = ColumnDataType.Integer,
                    ColumnType = GridColumnType.Custom,
                    OptType = Common.DataStructs.OptionControlType.Account,
                    TableView = "vmCore_Account",
                    Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0",
                    DisplayColumn = "sName",
                    PrimaryColumn = "iMasterId",
                    Width = 180,
                    ReadOnly = false
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "Invoice No",
                    DataPropertyname = "Invoice_No",
                    Name = "Invoice_No",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.StringType,
                    ReadOnly = false,
                    Width = dwidth
                };
                fgNotestax.AddColumnToGrid(column);



                // Item combo stores the product ID and shows its Name. The collection expression
                // copies lstProducts as it stands now, so later product lists reach the grid only
                // through ChangeSource.
                column = new GridColumnDetails
                {
                    HeaderText = "Item",
                    DataPropertyname = "iProductCodeName",
                    Name = "iProductCodeName",
                    DataType = ColumnDataType.Integer,
                    ColumnType = GridColumnType.ComboBox,
                    ValueMember = "ID",
                    DisplayMember = "Name",
                    ComboDataSource = [.. lstProducts],
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = false,
                    Width = 185
                };
                fgNotestax.AddColumnToGrid(column);

                // Date picker whose value is kept as an integer, the same form compared against
                // iDocDate in InvalidTaxRatesLog.
                column = new GridColumnDetails
                {
                    HeaderText = "Invoice Date",
                    DataPropertyname = "Invoice_Date",
                    Name = "Invoice_Date",
                    ColumnType = GridColumnType.DateTimePicker,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.Integer,

                    Width = 120
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "Invoice Value",
                    DataPropertyname = "Invoice_Value",
                    Name = "Invoice_Value",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = dwidth
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "Amount",
                    DataPropertyname = "dAmount",
                    Name = "dAmount",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = dwidth
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "CGST",
                    DataPropertyname = "dCGST",
                    Name = "dCGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = width
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "SGST",
                    DataPropertyname = "dSGST",
                    Name = "dSGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = width
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "IGST",
                    DataPropertyname = "dIGST",
                    Name = "dIGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = width
                };
                fgNotestax.AddColumnToGrid(column);


                column = new GridColumnDetails
                {
                    HeaderText = "Cess",
                    DataPropertyname = "dCess",
                    Name = "dCess",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.DoubleType,
                    ReadOnly = false,
                    Width = width
                };
                fgNotestax.AddColumnToGrid(column);

                column = new GridColumnDetails
                {
                    HeaderText = "Inclusive Tax",
                    DataPropertyname = "Inclusive_Tax",
                    Name = "Inclusive_Tax",
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Center,
                    ColumnType = GridColumnType.CheckBox,
                    DataType = ColumnDataType.BoolType,
                    Width = 90
                };
                fgNotestax.AddColumnToGrid(column);


                // Hidden column: it is filled by the invoice lookup with the invoice's state code
                // and read back by Post, which turns blank into -1.
                column = new GridColumnDetails
                {
                    HeaderText = "Place of Supply",
                    DataPropertyname = "Place_of_Supply",
                    Name = "Place_of_Supply",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.StringType,
                    ReadOnly = false,
                    Width = width,
                    Hidden = true
                };
                fgNotestax.AddColumnToGrid(column);


                // Reason ids 0 to 6 are what is stored in iReasonForIssuingNote.
                List<IDName> lstReasonsForIssuingNote = new List<IDName> {
                    new IDName
                    {
                        ID = 0,
                        Name = "Sales Return"
                    }
                    , new IDName
                    {
                        ID = 1,
                        Name = "Post sale discount"
                    }
                    , new IDName
                    {
                        ID = 2,
                        Name = "Deficiency in service"
                    }
                    , new IDName
                    {
                        ID = 3,
                        Name = "Correction in invoice"
                    }
                    , new IDName
                    {
                        ID = 4,
                        Name = "Change in POS"
                    }
                    , new IDName
                    {
                        ID = 5,
                        Name = "Finalization of Provisional assessment"
                    }
                    , new IDName
                    {
                        ID = 6,
                        Name = "Others"
                    }
            };

                column = new GridColumnDetails
                {
                    HeaderText = "Reason Iss Note",
                    DataPropertyname = "Reason_Iss_Note",
                    Name = "Reason_Iss_Note",
                    DataType = ColumnDataType.Integer,
                    ColumnType = GridColumnType.ComboBox,
                    ValueMember = "ID",
                    DisplayMember = "Name",
                    ComboDataSource = [.. lstReasonsForIssuingNote],
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = false,
                    Width = 185
                };
                fgNotestax.AddColumnToGrid(column);

                // The combo ids come from the TypeOfPurchase enum, so the stored iTypeofPurchase
                // matches that enum's values.
                if (bTypeofPurchase)
                {
                    List<IDName> typeOfPurchase = new List<IDName> { new IDName { ID = (int)TypeOfPurchase.ForOtherthanBusiness, Name = "For Other than Business (T1)" }
                , new IDName { ID = (int)TypeOfPurchase.ForExemptSupply, Name = "For Exempt  Supply (T2)" }
                , new IDName { ID = (int)TypeOfPurchase.ForCreditnotavailable, Name = "For Credit not available (T3)" }
                , new IDName { ID = (int)TypeOfPurchase.ForTaxableSupply, Name = "For Taxable Supply (T4)" }

                , new IDName { ID = (int)TypeOfPurchase.ForCommonCredit_NonBusiness, Name = "For Common Credit - Non Business" }
                , new IDName { ID = (int)TypeOfPurchase.ForCommonCredit_ExemptSupply, Name = "For Common Credit - Exempt Supply" }
                , new IDName { ID = (int)TypeOfPurchase.ForIneligibleCredit_Sec175, Name = "For Ineligible Credit Section 17(5)" }};


                    column = new GridColumnDetails
                    {
                        HeaderText = "Type of Purchase",
                        DataPropertyname = "iTypeofPurchase",
                        Name = "iTypeofPurchase",
                        DataType = ColumnDataType.Integer,
                        ColumnType = GridColumnType.ComboBox,
                        ValueMember = "ID",
                        DisplayMember = "Name",
                        ComboDataSource = [.. typeOfPurchase],
                        ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                        ReadOnly = false,
                        Hidden = false,
                        Width = 185.00
                    };
                    fgNotestax.AddColumnToGrid(column);
                }

                // Users may add and delete rows. DataBind runs only after every column is defined.
                fgNotestax.AllowUserToAddRows = true;
                fgNotestax.AllowUserToDeleteRows = true;
                fgNotestax.CellSelection = true;
                fgNotestax.RowHeaderVisible = true;
                fgNotestax.ShowSerialNumber = true;
                fgNotestax.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] CreateColumnsForFgridNotesTaxRates : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds one grid row per incoming item and normalizes its rates against the same rate list
        /// used by InvalidTaxRatesLog. The total rate is IGST when it is non-zero, else CGST plus
        /// SGST. Totals below 6 that are off the list are snapped to split CGST/SGST pairs, and
        /// totals above 6 that are off the list are rounded to a whole number. The changes are
        /// written back into the passed-in items.
        /// </summary>
        private void BindFGVNotesTax(List<ClsNotesTaxRates> lstDetails)
        {
            try
            {
                for (int ir = 0; ir < lstDetails.Count; ir++)
                {
                    List<double> lstTaxRates = [0, 0.1, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28];
                    double TotalRate = 0;
                    bool bIGST = false;
                    string sdCGST = string.Empty;
                    string sdSGST = string.Empty;
                    string sdIGST = string.Empty;
                    string sdCess = string.Empty;
                    string StringFormat = "F02";
                    // A non-zero IGST marks the row as IGST, so the split CGST/SGST snapping below
                    // is skipped for it.
                    if (Math.Abs(lstDetails[ir].IGST) > 0)
                    {
                        bIGST = true;
                        TotalRate = Convert.ToDouble(lstDetails[ir].IGST);
                    }
                    else
                    {
                        TotalRate = Convert.ToDouble(lstDetails[ir].CGST) + Convert.ToDouble(lstDetails[ir].SGST);
                    }
                    // For off-list totals below 6 on CGST/SGST rows: (0, 0.1] becomes 0.05 each;
                    // (0.1, 1) becomes 0.125 each, shown with three decimals; (2, 4) becomes 1.5
                    // each; (4, 6) becomes 2.5 each. For example, 0.13 + 0.13 = 0.26 is shown as
                    // "0.125". Totals from 1 to 2, and exactly 4, are left as they are.
                    if (!lstTaxRates.Contains(Convert.ToDouble(TotalRate)) && TotalRate < 6)
                    {
                        if (TotalRate > 0 && TotalRate <= .1 && !bIGST)
                        {
                            lstDetails[ir].CGST = Convert.ToDecimal(.05);
                            lstDetails[ir].SGST = Convert.ToDecimal(.05);
                        }
                        else if (TotalRate > .1 && TotalRate < 1 && !bIGST)
                        {
                            lstDetails[ir].CGST = Convert.ToDecimal(0.125);
                            lstDetails[ir].SGST = Convert.ToDecimal(0.125);
                            StringFormat = "F03";
                        }
                        else if (TotalRate > 2 && TotalRate < 4 && !bIGST)
                        {
                            lstDetails[ir].CGST = Convert.ToDecimal(1.5);
                            lstDetails[ir].SGST = Convert.ToDecimal(1.5);
                        }
                        else if (TotalRate > 4 && TotalRate < 6 && !bIGST)
                        {
                            lstDetails[ir].CGST = Convert.ToDecimal(2.5);
                            lstDetails[ir].SGST = Convert.ToDecimal(2.5);
                        }
                    }
                    else
                    {
                        // An on-list total of 0.25, for example 0.125 + 0.125, needs three
                        // decimals so the halves are not cut to "0.13". IGST always uses two
                        // decimals.
                        if (TotalRate == .25)
                        {
                            StringFormat = "F03";
                        }
                    }
                    // For off-list totals above 6, the floor is kept when it lands on the list and
                    // the ceiling is used otherwise. For example, IGST 18.4 floors to 18, which is
                    // listed, and stays 18, while 17.6 floors to 17, which is not listed, and
                    // becomes 18.
                    if (!lstTaxRates.Contains(Convert.ToDouble(TotalRate)) && TotalRate > 6)
                    {
                        if (bIGST)
                        {
                            double dIGST = 0;
                            dIGST = Math.Floor(Convert.ToDouble(lstDetails[ir].IGST));
                            if (!lstTaxRates.Contains(dIGST))
                            {
                                lstDetails[ir].IGST = Math.Ceiling(lstDetails[ir].IGST);
                            }
                            else
                            {
                                lstDetails[ir].IGST = Math.Floor(lstDetails[ir].IGST);
                            }
                        }
                        else
                        {
                            double dTotalRate = 0;
                            // The floors of CGST and SGST are added together. For example, 9.2 +
                            // 9.2 floors to 18, which is listed, so both become 9. 8.6 + 8.6
                            // floors to 16, which is not listed, so both round up to 9.
                            dTotalRate = Math.Floor(Convert.ToDouble(lstDetails[ir].CGST)) + Math.Floor(Convert.ToDouble(lstDetails[ir].SGST));
                            if (!lstTaxRates.Contains(dTotalRate))
                            {

                                lstDetails[ir].CGST = Math.Ceiling(lstDetails[ir].CGST);
                                lstDetails[ir].SGST = Math.Ceiling(lstDetails[ir].SGST);
                            }
                            else
                            {
                                lstDetails[ir].CGST = Math.Floor(lstDetails[ir].CGST);
                                lstDetails[ir].SGST = Math.Floor(lstDetails[ir].SGST);
                            }
                        }
                    }
                    // Only positive rates are formatted, using the invariant culture so the
                    // decimal point is always a dot. Zero or negative rates are shown as "0".
                    if (lstDetails[ir].CGST > 0)
                    {
                        sdCGST = Math.Abs(lstDetails[ir].CGST).ToString(StringFormat, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sdCGST = "0";
                    }

                    if (lstDetails[ir].SGST > 0)
                    {
                        sdSGST = Math.Abs(lstDetails[ir].SGST).ToString(StringFormat, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sdSGST = "0";
                    }

                    if (lstDetails[ir].IGST > 0)
                    {
                        sdIGST = Math.Abs(lstDetails[ir].IGST).ToString("F02", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sdIGST = "0";
                    }

                    if (lstDetails[ir].Cess > 0)
                    {
                        sdCess = Math.Abs(lstDetails[ir].Cess).ToString("F02", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sdCess = "0";
                    }

                    // Exactly one row is added per item, so index ir addresses the row just added.
                    fgNotestax.AddRowToGrid();
                    // The amount is shown as an absolute value with two decimals.
                    fgNotestax.SetCellText(ir, "dAmount", Math.Abs(lstDetails[ir].dCRDRAmount).ToString("F02", CultureInfo.InvariantCulture));
                    fgNotestax.SetCellText(ir, "dCGST", sdCGST);
                    fgNotestax.SetCellText(ir, "dSGST", sdSGST);
                    fgNotestax.SetCellText(ir, "dIGST", sdIGST);
                    fgNotestax.SetCellText(ir, "dCess", sdCess);
                    fgNotestax.SetCellText(ir, "iAccount", lstDetails[ir].iCode);
                    fgNotestax.SetCellText(ir, "Invoice_No", lstDetails[ir].sInvioceNo);

                    fgNotestax.SetCellText(ir, "iProductCodeName", lstDetails[ir].iProduct);

                    fgNotestax.SetCellText(ir, "Invoice_Date", lstDetails[ir].iInvDate);
                    fgNotestax.SetCellText(ir, "Invoice_Value", lstDetails[ir].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));
                    // Any positive inclusive-tax value checks the box, and 0 or less leaves it
                    // clear.
                    fgNotestax.SetCellText(ir, "Inclusive_Tax", lstDetails[ir].iInclusiveTax <= 0 ? 0 : 1);

                    fgNotestax.SetCellText(ir, "Place_of_Supply", lstDetails[ir].iPlaceofSupply);
                    fgNotestax.SetCellText(ir, "Reason_Iss_Note", lstDetails[ir].iReasonForIssuingNote);
                    // When editing, the stored type of purchase is kept. A new entry starts at 3.
                    if (bTypeofPurchase)
                    {
                        if (VEditing)
                        {
                            fgNotestax.SetCellText(ir, "iTypeofPurchase", lstDetails[ir].iTypeofPurchase);
                        }
                        else
                        {
                            fgNotestax.SetCellText(ir, "iTypeofPurchase", 3);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] BindFGVTax() : " + ex.Message.ToString());

            }
        }
        /// <summary>
        /// Checks the typed invoice number and looks it up. On success it loads the invoice's
        /// products into the Item column and fills that row's date, value, place of supply and
        /// rates from the first returned row. It returns true for a blank number, or after clearing
        /// a number that IsValidInvoiceNo rejects, and false when the format, the book or the
        /// lookup fails. Every failure path clears the row through AllClear.
        /// </summary>
        private bool GetValidatedInvoiceNo(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // Cleared first, so a message left from an earlier lookup cannot stop this one.
                sError = string.Empty;
                int iRefBookID = 0;
                int iResult = 0;
                string sInvoiceNo = Convert.ToString(fgNotestax.GetText(e.RowIndex, "Invoice_No"));
                if (!string.IsNullOrWhiteSpace(Convert.ToString(sInvoiceNo)))
                {
                    if (!objBE.IsValidInvoiceNo(Convert.ToString(sInvoiceNo)))
                    {
                        fgNotestax.SetCellText(e.RowIndex, "Invoice_No", "");
                        return true;
                    }
                    string sReffAbbr = string.Empty;
                    string sBookType = string.Empty;
                    string sVoucherNo = sInvoiceNo;
                    // Anything without a colon goes to the format message at the end instead of
                    // the lookup.
                    if (sVoucherNo.Contains(":"))
                    {
                        List<ClsNotesTaxRates> lstCalNotesTax = [];
                        if (sVoucherNo.Contains(":"))
                        {
                            sReffAbbr = sVoucherNo.Substring(0, sVoucherNo.IndexOf(":"));
                            sVoucherNo = sVoucherNo.Substring(sVoucherNo.IndexOf(":") + 1);
                            // Overwrites the shared iVoucherType and lstProducts, which feed the
                            // Item combo refreshed below.
                            iVoucherType = objBLGen.GetVoucherTypebyAbbr(iCompId, sReffAbbr);
                            lstProducts = objBLGen.GetInvoiceProductsLst(iCompId, iVoucherType, sVoucherNo, GetiYearID.iYearID);
                        }

                        // Fills lstCalNotesTax with the invoice's tax rows and iRefBookID with its
                        // book, and reports problems through sError. A non-empty sError is handled
                        // before iResult is looked at.
                        iResult = objBLPref.VoucherInvoiceNoExistorNotNEW(iCompId, sVoucherNo, sBusinessType, sReffAbbr, ref lstCalNotesTax, ref iRefBookID, ref sError);


                        if (sError != "")
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            AllClear(e.RowIndex);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : " + sError.ToString());
                            return false;

                        }
                        else if (iResult > 0)
                        {
                            if (lstCalNotesTax.Count() > 0)
                            {
                                // The invoice must belong to the book this popup was opened for.
                                // On a mismatch the Item list is emptied and the row's invoice
                                // and tax cells are cleared.
                                if (iBookNo != lstCalNotesTax[0].iBook)
                                {
                                    lstProducts = new List<Focus.Common.DataStructs.IdNamePair>();
                                    fgNotestax.ChangeSource(2, [.. lstProducts], "", "", "Name", "ID");
                                    FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    AllClear(e.RowIndex);
                                    return false;
                                }
                                string sdCGST = string.Empty;
                                string sdSGST = string.Empty;
                                string sdIGST = string.Empty;
                                string sdCess = string.Empty;
                                // A pair of 0.13 rates is shown as "0.125", matching how
                                // BindFGVNotesTax displays the 0.125 split. Rates of 0 or less are
                                // left as empty text instead of "0".
                                if (Math.Abs(lstCalNotesTax[0].CGST) == Convert.ToDecimal(0.13) && Math.Abs(lstCalNotesTax[0].SGST) == Convert.ToDecimal(0.13))
                                {
                                    if (lstCalNotesTax[0].CGST > 0)
                                    {
                                        sdCGST = "0.125";
                                    }
                                    if (lstCalNotesTax[0].SGST > 0)
                                    {
                                        sdSGST = "0.125";
                                    }
                                }
                                else
                                {
                                    if (lstCalNotesTax[0].CGST > 0)
                                    {
                                        sdCGST = Math.Abs(lstCalNotesTax[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                    if (lstCalNotesTax[0].SGST > 0)
                                    {
                                        sdSGST = Math.Abs(lstCalNotesTax[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                    }
                                }



                                if (lstCalNotesTax[0].IGST > 0)
                                {
                                    sdIGST = Math.Abs(lstCalNotesTax[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                                }

                                if (lstCalNotesTax[0].Cess > 0)
                                {
                                    sdCess = Math.Abs(lstCalNotesTax[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                                }

								// Only the first returned row supplies the date, value and state
								// code.
								fgNotestax.SetCellText(e.RowIndex, "Invoice_Date", lstCalNotesTax[0].iInvDate);
								fgNotestax.SetCellText(e.RowIndex, "Invoice_Value", lstCalNotesTax[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));
								fgNotestax.SetCellText(e.RowIndex, "Place_of_Supply", lstCalNotesTax[0].iStateCode);

								// The Item combo at column index 2 is swapped to the products just
								// loaded for this invoice before the Item cell is set.
								fgNotestax.ChangeSource(2, [.. lstProducts], "", "", "Name", "ID");

								fgNotestax.SetCellText(e.RowIndex, "iProductCodeName", lstProducts.ToArray());
								fgNotestax.SetCellText(e.RowIndex, "dCGST", sdCGST);
								fgNotestax.SetCellText(e.RowIndex, "dSGST", sdSGST);
								fgNotestax.SetCellText(e.RowIndex, "dIGST", sdIGST);
								fgNotestax.SetCellText(e.RowIndex, "dCess", sdCess);
								// The purchase type is reset to the default 3 for each newly
								// looked-up invoice.
								if (bTypeofPurchase)
								{
									fgNotestax.SetCellText(e.RowIndex, "iTypeofPurchase", 3);
								}

							}
							else
							{
								// A positive result with no rows is treated like a failed lookup,
								// but without a message.
								AllClear(e.RowIndex);
							}

						}
						else
						{
                            // No matching invoice: the row is cleared and the miss is logged. The
                            // item list is emptied and a message shown only when IsInvNoValidate
                            // returns false.
                            AllClear(e.RowIndex);
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : " + "Invoice Number is not available in Focus");
							if (!objBLGen.IsInvNoValidate())
							{
                                lstProducts = new List<Focus.Common.DataStructs.IdNamePair>();
                                fgNotestax.ChangeSource(2, [.. lstProducts], "", "", "Name", "ID");
								FMessageBox.Show("Invoice Number is not available in Focus.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
							}
                            return false;
                        }
                    }
                    else
                    {
                        // The message is shown only when IsInvNoValidate returns false, but the
                        // row is always cleared and the entry logged.
                        if (!objBLGen.IsInvNoValidate())
                            FMessageBox.Show("Invoice Number you have to enter is not corect format. Please enter like 'Abbrevation:VoucherNo'.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        AllClear(e.RowIndex);
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : " + "Invoice Number you have to enter is not corect format. Please enter like Abbrevation:voucherNo.");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] GetValidatedInvoiceNo() : " + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns one message per failed rule per row, each starting with "Line No: n". Here n
        /// counts posted rows from 1, so it can differ from the grid position when rows without an
        /// account were skipped. Needs lstCalNotesTaxDetails to have at least one row for the date
        /// check. Returns null if an exception occurs.
        /// </summary>
        public List<string> InvalidTaxRatesLog(List<ClsNotesTaxRates> lstTaxRates, ref string sError)
        {
            try
            {
                List<string> lstErrorLog = [];
                List<double> lstValidTaxRates = [0, 0.1, 0.25, 1, 1.5, 3, 5, 6, 7.5, 12, 18, 28];
                string sCurInvoiceNo = string.Empty;
                int DColumn = 0;
                foreach (var item in lstTaxRates)
                {
                    decimal dTaxRate = 0;
                    DColumn++;
                    // The first posted row's invoice number is the reference that every other row
                    // must match.
                    if (DColumn == 1)
                    {
                        sCurInvoiceNo = item.sInvioceNo;
                    }
                    if (!(item.iCode > 0))
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Account selection is mandatory");
                    }
                    if (!(item.iProduct > 0))
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Item selection is mandatory");
                    }
                    if (string.IsNullOrWhiteSpace(Convert.ToString(item.sInvioceNo)))
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Invoice No is mandatory");
                    }
                    if (item.sInvioceNo != sCurInvoiceNo)
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Invoice No must be same in all rows.");
                    }

                    if (item.iInvDate > 0)
                    {
                        // Compared against iDocDate of the first incoming row. For example, an
                        // invoice date of 20 against a document date of 19 is rejected, and an
                        // equal date passes.
                        if (item.iInvDate > lstCalNotesTaxDetails[0].iDocDate)
                        {
                            lstErrorLog.Add("Line No: " + DColumn + " Invoice date should always be less than or equal to Document date.");
                        }
                    }
                    else
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Invoice Date is mandatory.");
                    }

                    // A decimal never converts to blank text, so in practice only values of 0 or
                    // less are reported.
                    if (string.IsNullOrWhiteSpace(Convert.ToString(item.dInvoiceValue)) || item.dInvoiceValue <= 0)
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " Invoice Value is mandatory");
                    }

                    // A row with IGST, CGST and SGST all positive gets one message and no rate
                    // check.
                    if (item.IGST > 0 && item.CGST > 0 && item.SGST > 0)
                    {
                        lstErrorLog.Add("Line No: " + DColumn + " has all tax rates.Enter either IGST or (CGST & SGST)).");
                    }
                    else
                    {
                        // The rate checked is IGST when it is positive, otherwise CGST plus SGST.
                        // For example, 6 + 6 gives 12, which is valid. If only one of CGST and
                        // SGST is positive, the rate stays 0, which is on the list, so that row
                        // gets only the one-sided message.
                        if (item.IGST > 0)
                        {
                            dTaxRate = item.IGST;
                        }
                        else if (item.CGST > 0 && item.SGST > 0)
                        {
                            dTaxRate = item.CGST + item.SGST;
                        }
                        else if (item.CGST <= 0 && item.SGST > 0)
                        {
                            lstErrorLog.Add("Line No: " + DColumn + " CGST rate must be same as SGST rate.");
                        }
                        else if (item.CGST > 0 && item.SGST <= 0)
                        {
                            lstErrorLog.Add("Line No: " + DColumn + " SGST rate must be same as CGST rate.");
                        }

                        if (!lstValidTaxRates.Contains(Convert.ToDouble(dTaxRate)))
                        {
                            lstErrorLog.Add("Line No: " + DColumn + " has invalid tax rate.");
                        }
                    }
                }
                return lstErrorLog;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] InvalidTaxRatesLog() : " + ex.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Resets a row after a failed or rejected invoice lookup: all four rates and the invoice
        /// number, date and value become blank. Account, item, amount, reason and place of supply
        /// are kept, and for purchase sections the type of purchase goes back to 3.
        /// </summary>
        private void AllClear(int i)
        {
            fgNotestax.SetCellText(i, "dCGST", "");
            fgNotestax.SetCellText(i, "dSGST", "");
            fgNotestax.SetCellText(i, "dIGST", "");
            fgNotestax.SetCellText(i, "dCess", "");
            fgNotestax.SetCellText(i, "Invoice_No", "");
            fgNotestax.SetCellText(i, "Invoice_Date", "");
            fgNotestax.SetCellText(i, "Invoice_Value", "");
            if (bTypeofPurchase)
            {
                fgNotestax.SetCellText(i, "iTypeofPurchase", 3);
            }
        }

        #endregion
    }


}
