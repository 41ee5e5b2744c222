/*
 * Runs a popup window where the user enters or edits the tax lines of a credit or debit note in a
 * grid. Each row holds an account, invoice, item, amount, GST split, cess, CD units, type of
 * purchase and an other-charges flag, and one place of supply, note supply type and reason apply
 * to every row. The constructor builds the columns, then loads the rows passed in and snaps their
 * rates onto standard slabs. Leaving an Invoice_No cell looks the invoice up and fills the row and
 * header; lstValidation then forces later invoices to share its state and supply type. Post
 * validates the rows and only then replaces lstCalNotesTaxDetails, while Close and Escape leave it
 * empty.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Masters.DataStructs;
using Newtonsoft.Json;
using FControls;
using Focus.Transactions.DataStructs;
using System.Data.SqlClient;
using System.Globalization;
using Focus.Common.DataStructs;
using Microsoft.Win32;
using Typeofpurchase = DradeVel.DataStructs.TypeOfPurchase;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndCalculateCDNotesTaxNew.xaml
    /// </summary>
    public partial class wndCalculateCDNotesTaxNew : FControls.FPopupWindow
    {
        /// <summary>
        /// Company id read once from the application properties and passed to every business-layer
        /// lookup below.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        /// <summary>
        /// Shared by-ref error text for business-layer calls. GetValidatedInvoiceNo clears it first
        /// and treats any non-empty text afterwards as a failed lookup.
        /// </summary>
        string sError = string.Empty;
        public string sResult = string.Empty;
        /// <summary>
        /// Holds the rows passed in until Post succeeds, then the posted rows, or an empty list
        /// after Close or Escape. InvalidTaxRatesLog reads the first incoming row's document date
        /// from it, so Post replaces it only after validation passes.
        /// </summary>
        public List<ClsNotesTaxRates> lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();

        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Section name given by the caller. The values "CN-Purchase" and "DN-Purchase" turn on the
        /// Type of Purchase column, and the name is also passed to the invoice existence check.
        /// </summary>
        string sBusinessType = string.Empty;

        /// <summary>
        /// True when the window opens on saved rows. Binding then restores the saved type of
        /// purchase and header selections and seeds lstValidation.
        /// </summary>
        bool VEditing = false;
        /// <summary>
        /// Voucher type of the invoice most recently looked up; the section mapping in
        /// GetValidatedInvoiceNo reads it after the lookup sets it.
        /// </summary>
        int iVoucherType = 0;
        string sVoucherNo = string.Empty;
        string sPrvInvoiceNo = string.Empty;
        /// <summary>
        /// Set when the voucher type passed in appears in the e-invoice mapping. Together with the
        /// report-UOM preference it decides whether CD Units is shown and required.
        /// </summary>
        bool beInvoiceMapped = false;
        /// <summary>
        /// Preferred state from GSTPreferences, -1 until read. B2C invoices from any other state
        /// above the value limit become B2CL.
        /// </summary>
        int iPrefPlaceofSupply = -1;
        /// <summary>
        /// Book passed in by the caller; a looked-up invoice whose iBook differs is rejected for
        /// this customer or vendor.
        /// </summary>
        int iBookNo = 0;
        /// <summary>
        /// True only for purchase-side notes. Every read or write of the iTypeofPurchase column is
        /// guarded by it because the column exists only then.
        /// </summary>
        bool bTypeofPurchase = false;
        /// <summary>
        /// Preference flag. When true, leaving Invoice_No skips the lookup entirely and the typed
        /// text is kept as entered.
        /// </summary>
        bool bInvNoValidate = false;

        /// <summary>
        /// Invoices accepted so far, plus the saved rows when editing. Each new invoice on a later
        /// row must match the state code and note supply type of at least one entry here.
        /// </summary>
        List<ClsNotesTaxRates> lstValidation = new List<ClsNotesTaxRates>();

        /// <summary>
        /// Grid rows whose invoice lookup succeeded; entries are only ever appended.
        /// </summary>
        List<int> lstRowIndex = new List<int>();
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// CD Units column starts hidden and is shown only when the condition in
        /// CreateColumnsForFgridNotesTaxRates is met.
        /// </summary>
        private bool CDUnitsHidden = true;
        /// <summary>
        /// Note supply types whose ID equals both the stored iNoteSupplyType and the SelectedIndex
        /// of fcboNoteSupplyType; for example "B2CL" maps to 3. ID 0 with an empty name means
        /// nothing is chosen, which validation rejects.
        /// </summary>
        List<IDName> lstSupplyNoteType = new List<IDName>() {
            new IDName { ID = 0, Name = "" }, new IDName { ID = 1, Name = "Regular" }, new IDName { ID = 2, Name = "B2CS" }, new IDName { ID = 3, Name = "B2CL" }, new IDName { ID = 4, Name = "EXPWP" },
            new IDName { ID = 5, Name = "EXPWOP" }, new IDName { ID = 6, Name = "SEWP" }, new IDName { ID = 7, Name = "SEWOP" }, new IDName { ID = 8, Name = "DE" }, new IDName { ID = 9, Name = "IntraState IGST" }
        };
        /// <summary>
        /// Sets up the window from the caller's preferences, rows, section name, book, edit flag
        /// and voucher type. Preferences must be assigned before the columns are built, because
        /// column setup reads objPref.bReportUOM.
        /// </summary>
        public wndCalculateCDNotesTaxNew(GSTPreferences _Preference, List<ClsNotesTaxRates> lstNotesTax, string sSectionName, int iBook, bool bEditing, int iVoucherType)
        {
            this.InitializeComponent();
            lstCalNotesTaxDetails = lstNotesTax;
            sBusinessType = sSectionName;
            lstRowIndex = new List<int>();
            // Place of supply picker lists state masters, excluding group rows and records whose
            // iStatus is 1 or 5.
            fOptPlaceofsuply.TableView = string.Format("vmCore_State", iCompId);
            fOptPlaceofsuply.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0");
            VEditing = bEditing;
            iBookNo = iBook;
            // When editing, the first row's invoice is expected as "Abbreviation:VoucherNo". For
            // example, "SI:105" splits into the prefix "SI" and the voucher number "105", and the
            // prefix is resolved to a voucher type.
            if (VEditing == true)
            {
                if (!string.IsNullOrEmpty(lstNotesTax[0].sInvioceNo))
                {
                    if (lstNotesTax[0].sInvioceNo.Contains(":"))
                    {
                        // The prefix is everything before the first colon and the voucher number
                        // is everything after it, so "A:B:C" gives "A" and "B:C".
                        string AddlAbbre = lstNotesTax[0].sInvioceNo.Substring(0, lstNotesTax[0].sInvioceNo.IndexOf(':'));
                        sVoucherNo = lstNotesTax[0].sInvioceNo.Substring(lstNotesTax[0].sInvioceNo.IndexOf(':') + 1);
                        iVoucherType = objBLGen.GetVoucherTypebyAbbr(iCompId, AddlAbbre);
                    }
                }
            }

            // Only purchase-side credit and debit notes carry a type of purchase per row.
            if(sBusinessType == "CN-Purchase" || sBusinessType == "DN-Purchase")
            {
                bTypeofPurchase = true;
            }

            objPref = _Preference;
            // Loads the company's e-invoice mappings; any entry for this voucher type marks the
            // note as e-invoice mapped.
            List<EInvoice> lstEInvoiceType = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);
            if (lstEInvoiceType.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
            {
                beInvoiceMapped = true;
            }

            // Columns must exist before any row is bound, since binding writes cells by column
            // name.
            CreateColumnsForFgridNotesTaxRates(beInvoiceMapped);
            BindFGVNotesTax(lstNotesTax);

            // These two preference values are used only by later cell edits and validation, not by
            // the binding above.
            if (objPref != null)
            {
                bInvNoValidate = objPref.bInvNoValidate;
                iPrefPlaceofSupply = objPref.iStateName;
            }
            // Previewing the keys lets Escape discard the rows even while a grid cell has focus.
            PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }

        /// <summary>
        /// Reacts when the user leaves a cell. An invoice number triggers the lookup, numeric cells
        /// are forced to a number, and setting Other Charges to Yes blanks the item, tax and unit
        /// cells of that row.
        /// </summary>
        private void fgNotestax_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                int iColIndex = e.ColumnIndex;
                if (e.ColumnName == "Invoice_No")
                {
                    // With invoice validation turned off in preferences, no lookup, format check
                    // or auto-fill happens.
                    if (bInvNoValidate == true)
                    {
                        return;
                    }

                    GetValidatedInvoiceNo(sender, e);
                }
                else if (e.ColumnName == "Invoice_Value" || e.ColumnName == "dAmount" || e.ColumnName == "dCGST" || e.ColumnName == "dSGST" || e.ColumnName == "dIGST" || e.ColumnName == "dCess")
                {
                    // Invalid or blank numeric text is replaced with 0, so Post's decimal
                    // conversion only sees numbers in these columns.
                    string strvalue = Convert.ToString(((FGrid)sender).GetText(iRowIndex, e.ColumnName));
                    if (!objBE.IsValidNumber(strvalue) || string.IsNullOrWhiteSpace(strvalue))
                    {
                        (sender as FGrid).SetCellText(e.RowIndex, e.ColumnName, 0);
                    }
                }
                else if (e.ColumnName == "iOtherCharges")
                {
                    // Other Charges holds the combo ID, 0 for No or 1 for Yes. A Yes row keeps
                    // only its account, invoice and amount, so tax checks in validation skip it.
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetValue(iRowIndex, "iOtherCharges"))))
                    {
                        if (Convert.ToInt32(fgNotestax.GetValue(iRowIndex, "iOtherCharges")) > 0)
                        {
                            fgNotestax.SetCellText(iRowIndex, "iProductCodeName", 0);
                            fgNotestax.SetCellText(iRowIndex, "dCGST", 0);
                            fgNotestax.SetCellText(iRowIndex, "dSGST", 0);
                            fgNotestax.SetCellText(iRowIndex, "dIGST", 0);
                            fgNotestax.SetCellText(iRowIndex, "dCess", 0);
                            fgNotestax.SetCellText(iRowIndex, "iCDUnits", 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] fgNotestax_CellLeave : " + ex.Message.ToString());
            }
        }

        #region event

        /// <summary>
        /// Builds one ClsNotesTaxRates per grid row that has an account. It validates them with
        /// InvalidTaxRatesLog, checks that no fewer rows than were passed in remain, and only then
        /// hands the list back and closes.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sSupplyType = "Regular";
                List<ClsNotesTaxRates> NotesTaxRates = new List<ClsNotesTaxRates>();
                List<string> lstError = new List<string>();
                string sDocNo = string.Empty;
                string sInvoiceNo = string.Empty;
                string sInvoice_Value = string.Empty;
                string sCDUnits = string.Empty;
                int iInclusiveTax = 0;

                // The Inclusive Tax checkbox is copied into every posted row as 1 or 0.
                if (chkInclusiveTax.IsChecked == true)
                {
                    iInclusiveTax = 1;
                }


                // Rows whose account is blank or not positive are skipped, so blank trailing rows
                // are dropped rather than reported.
                for (int i = 0; i < fgNotestax.GridRows; i++)
                {
                    ClsNotesTaxRates objTax = new ClsNotesTaxRates();
                    if (fgNotestax.GetText(i, "iAccount") != null)
                    {
                        if ((Convert.ToInt32(fgNotestax.GetValue(i, "iAccount"))) > 0)
                        {
                            if (Convert.ToInt32(fgNotestax.GetValue(i, "iAccount")) > 0)
                            {
                                objTax.iCode = Convert.ToInt32(fgNotestax.GetValue(i, "iAccount"));
                            }
                            objTax.sInvioceNo = Convert.ToString(fgNotestax.GetText(i, "Invoice_No"));

                            // The item is kept only for rows that are not other charges; an
                            // other-charges row posts item 0 even if an item is still selected.
                            if (fgNotestax.GetText(i, "iProductCodeName") != null)
                            {
                                if ((Convert.ToInt32(fgNotestax.GetValue(i, "iProductCodeName"))) > 0)
                                {
                                    objTax.iProduct = Convert.ToInt32(fgNotestax.GetValue(i, "iProductCodeName"));
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetValue(i, "iOtherCharges"))))
                                    {
                                        if (Convert.ToInt32(fgNotestax.GetValue(i, "iOtherCharges")) > 0)
                                        {
                                            objTax.iProduct = 0;
                                        }
                                    }
                                }
                            }

                            // Invoice dates are stored as the integer value held in the masked
                            // date cell.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetValue(i, "Invoice_Date"))))
                            {
                                objTax.iInvDate = Convert.ToInt32(fgNotestax.GetValue(i, "Invoice_Date"));
                            }
                            // Invoice_Value is hidden and filled by the invoice lookup. A blank
                            // value, as left by AllClear, keeps the default of 0.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "Invoice_Value"))))
                            {
                                objTax.dInvoiceValue = Convert.ToDecimal(fgNotestax.GetText(i, "Invoice_Value"));
                            }
                            objTax.iInclusiveTax = iInclusiveTax;

                            // The amount is posted as entered; binding showed saved amounts as
                            // absolute values, so the sign is not restored here.
                            if (!string.IsNullOrEmpty(Convert.ToString(fgNotestax.GetText(i, "dAmount"))))
                            {
                                objTax.dCRDRAmount = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dAmount")));
                            }
                            // Tax rates and CD units are read only for item rows; other-charges
                            // rows keep the default of 0 for each.
                            if (objTax.iProduct != 0)
                            {

                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCGST"))))
                                {
                                    objTax.CGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCGST")));
                                }
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dSGST"))))
                                {
                                    objTax.SGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dSGST")));
                                }
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dIGST"))))
                                {
                                    objTax.IGST = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dIGST")));
                                }
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "dCess"))))
                                {
                                    objTax.Cess = Convert.ToDecimal(Convert.ToString(fgNotestax.GetText(i, "dCess")));
                                }
                            

                                if (fgNotestax.GetText(i, "iCDUnits") != null)
                                {
                                    if (Convert.ToInt32(fgNotestax.GetValue(i, "iCDUnits")) > 0)
                                        objTax.iCDUnits = Convert.ToInt32(fgNotestax.GetValue(i, "iCDUnits"));
                                }
                               
                            }
                            // IGST takes precedence for the combined rate, for example CGST 9 plus
                            // SGST 9 gives GSTRate 18. If only one of CGST or SGST is positive,
                            // GSTRate keeps its default and validation reports the row.
                            if (objTax.IGST > 0)
                            {
                                objTax.GSTRate = objTax.IGST;
                            }
                            else if(objTax.CGST > 0 && objTax.SGST > 0)
                            {
                                objTax.GSTRate = objTax.CGST + objTax.SGST;
                            }

                            // For purchase notes a blank Type of Purchase falls back to the same
                            // default that binding and AllClear place in the cell.
                            if (bTypeofPurchase == true)
                            {
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgNotestax.GetText(i, "iTypeofPurchase"))))
                                {
                                    objTax.iTypeofPurchase = Convert.ToInt32(fgNotestax.GetValue(i, "iTypeofPurchase"));
                                }
                                else
                                {
                                    objTax.iTypeofPurchase = (int)Typeofpurchase.Comments_for_Stock;
                                }
                            }

                            objTax.iOtherCharges = Convert.ToInt32(fgNotestax.GetValue(i, "iOtherCharges"));
                            
                            // Header selections are copied into every row. The supply type and the
                            // reason are stored as combo indexes, and an unselected reason gives
                            // -1, which validation rejects.
                            objTax.iPlaceofSupply = Convert.ToInt16(fOptPlaceofsuply.SelectedID);
                            objTax.iStateCode = objTax.iPlaceofSupply;
                            objTax.iNoteSupplyType = Convert.ToInt32(fcboNoteSupplyType.SelectedIndex);
                            objTax.iReasonForIssuingNote = Convert.ToInt32(fcboReasonIssNote.SelectedIndex);
                            NotesTaxRates.Add(objTax);
                        }
                    }
                }

                int iRowIndex = 0;
                int iColumnIndex = 0;

                // Any message blocks posting. All messages are joined one per line into a single
                // box, and the window stays open with the rows intact.
                List<string> lstMsgs = InvalidTaxRatesLog(NotesTaxRates, ref iRowIndex, ref iColumnIndex, ref sError);
                string strMsg = string.Empty;
                if (lstMsgs.Count > 0)
                {
                    foreach (string str in lstMsgs)
                    {
                        strMsg += str + Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(strMsg))
                    {
                        FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Focus moves to a cell only when the validator reports a row and column
                        // above 0.
                        if (iRowIndex > 0 && iColumnIndex > 0)
                        {
                            fgNotestax.SetFocusToCell(iRowIndex, iColumnIndex);
                        }
                        return;
                    }
                }

                // A note cannot post fewer lines than it was opened with; for example 3 incoming
                // rows and 2 posted rows are refused.
                if (NotesTaxRates.Count < lstCalNotesTaxDetails.Count)
                {
                    FMessageBox.Show("No of data grid rows must be grater than or equal to number of rows in the voucher body grid", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Replacing the public list is the last step, so a failed validation leaves the
                // caller's original rows in place.
                lstCalNotesTaxDetails = NotesTaxRates;
                this.Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] btnPost_Click : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Cancelling empties the list so the window yields no rows.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
            this.Close();
        }

        /// <summary>
        /// Escape behaves exactly like Close and discards every edit.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
                this.Close();
            }
        }

        #endregion
        #region functions

        /// <summary>
        /// Defines every grid column in display order. Each column's Name is the key that GetText,
        /// GetValue and SetCellText use throughout the class, so renaming one means updating every
        /// lookup.
        /// </summary>
        private void CreateColumnsForFgridNotesTaxRates(bool beInvoiceMapped)
        {
            try
            {
                double dGSTWidth = 85;
                double dAmtWidth = 100;

                fgNotestax.Columns.Clear();
                if (fgNotestax.GridRows > 0)
                {
                    fgNotestax.Columns.Clear();
                }
                GridColumnDetails uomctrol = null;

                // Account picker lists account masters, excluding group rows and records whose
                // iStatus is 1 or 5. It stores iMasterId as the value and shows sName.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Account",
                    DataPropertyname = "iAccount",
                    Name = "iAccount",
                    DataType = ColumnDataType.Int,
                    ColumnType = GridColumnType.OptionControl,
                    OptType = global::Focus.Common.DataStructs.OptionControlType.TableWiseOptionControl,
                    TableView = string.Format("vmCore_Account", iCompId),
                    Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0"),
                    DisplayColumn = "sName",
                    PrimaryColumn = "iMasterId",
                    Width = 180d,
                    ReadOnly = false
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // Free text expected in "Abbreviation:VoucherNo" form; leaving this cell runs
                // GetValidatedInvoiceNo.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Invoice No",
                    DataPropertyname = "Invoice_No",
                    Name = "Invoice_No",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.Char,
                    ReadOnly = false,
                    Width = dAmtWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // Item picker; an invoice lookup pre-fills it with the first product returned for
                // that invoice.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Item",
                    DataPropertyname = "iProductCodeName",
                    Name = "iProductCodeName",
                    DataType = ColumnDataType.Int,
                    ColumnType = GridColumnType.OptionControl,
                    OptType = global::Focus.Common.DataStructs.OptionControlType.TableWiseOptionControl,
                    TableView = string.Format("vmCore_Product", iCompId),
                    Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0"),
                    DisplayColumn = "sName",
                    PrimaryColumn = "iMasterId",
                    Width = 180d,
                    ReadOnly = false
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // Masked date cell whose value is held as an integer and copied straight into
                // iInvDate.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Invoice Date",
                    DataPropertyname = "Invoice_Date",
                    Name = "Invoice_Date",
                    ColumnType = GridColumnType.MaskedTextbox,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.Int,
                    Width = 120
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Amount",
                    DataPropertyname = "dAmount",
                    Name = "dAmount",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Width = dAmtWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                uomctrol = new GridColumnDetails
                {
                    HeaderText = "CGST",
                    DataPropertyname = "dCGST",
                    Name = "dCGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Width = dGSTWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                uomctrol = new GridColumnDetails
                {
                    HeaderText = "SGST",
                    DataPropertyname = "dSGST",
                    Name = "dSGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Width = dGSTWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                uomctrol = new GridColumnDetails
                {
                    HeaderText = "IGST",
                    DataPropertyname = "dIGST",
                    Name = "dIGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Width = dGSTWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Cess",
                    DataPropertyname = "dCess",
                    Name = "dCess",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Width = dGSTWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // CD Units is shown only when the report-UOM preference is off and the voucher
                // type is e-invoice mapped. InvalidTaxRatesLog uses the same condition to make
                // units mandatory.
                if (!objPref.bReportUOM && beInvoiceMapped == true)
                {
                    CDUnitsHidden = false;
                }
                // Units picker over mGST_FUnits with no filter; it stores iUId.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "CD Units",
                    DataPropertyname = "iCDUnits",
                    Name = "iCDUnits",
                    DataType = ColumnDataType.Int,
                    ColumnType = GridColumnType.OptionControl,
                    OptType = global::Focus.Common.DataStructs.OptionControlType.TableWiseOptionControl,
                    TableView = string.Format("mGST_FUnits"),
                    Filter = "",
                    DisplayColumn = "sName",
                    PrimaryColumn = "iUId",
                    Width = 180d,
                    ReadOnly = false,
                    Hidden = CDUnitsHidden
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // Hidden column that carries the invoice value from the lookup or the saved row
                // through to Post.
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Invoice Value",
                    DataPropertyname = "Invoice_Value",
                    Name = "Invoice_Value",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = false,
                    Hidden = true,
                    Width = dAmtWidth
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                // The column is added only for purchase notes, so every other access to it checks
                // bTypeofPurchase first.
                if (bTypeofPurchase == true)
                {
                    // Combo IDs 0 to 6 are what gets stored in iTypeofPurchase.
                    List<IDName> lstTypeofPurchase = new List<IDName>() { new IDName { ID = 0, Name = "For Other than Business (T1)" }, 
                                                                      new IDName { ID = 1, Name = "For Exempt  Supply (T2)" }, 
                                                                      new IDName { ID = 2, Name = "For Credit not available (T3)" }, 
                                                                      new IDName { ID = 3, Name = "For Taxable Supply (T4)" },
                                                                      new IDName { ID = 4, Name = "For Common Credit - Non Business"}, 
                                                                      new IDName { ID = 5, Name = "For Common Credit - Exempt Supply" },
                                                                      new IDName { ID = 6, Name = "For Ineligible Credit Section 17(5)"}};
                    uomctrol = new GridColumnDetails
                    {
                        HeaderText = "Type of Purchase",
                        DataPropertyname = "iTypeofPurchase",
                        Name = "iTypeofPurchase",
                        DataType = ColumnDataType.Int,
                        ColumnType = GridColumnType.ComboBoxEditable,
                        ValueMember = "ID",
                        DisplayMember = "Name",
                        ComboDataSource = lstTypeofPurchase.ToArray(),
                        ColumnAlignment = ColumnAlignment.Left,
                        ReadOnly = false,
                        Hidden = false,
                        Width = 185
                    };
                    fgNotestax.AddColumnToGrid(uomctrol);
                }

                // Other Charges stores 0 for No and 1 for Yes, and those are the values CellLeave,
                // Post and validation test.
                List<IDName> lstOtherCharges = new List<IDName>() { new IDName { ID = 0, Name = "No" }, 
                                                                      new IDName { ID = 1, Name = "Yes" }};
                uomctrol = new GridColumnDetails
                {
                    HeaderText = "Other Charges",
                    DataPropertyname = "iOtherCharges",
                    Name = "iOtherCharges",
                    DataType = ColumnDataType.Int,
                    ColumnType = GridColumnType.ComboBoxEditable,
                    ValueMember = "ID",
                    DisplayMember = "Name",
                    ComboDataSource = lstOtherCharges.ToArray(),
                    ColumnAlignment = ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = false,
                    Width = 100
                };
                fgNotestax.AddColumnToGrid(uomctrol);

                fgNotestax.AllowUserToAddRows = true;
                fgNotestax.AllowUserToDeleteRows = true;
                fgNotestax.CellSelection = true;
                fgNotestax.RowHeaderVisible = true;
                fgNotestax.ShowSerialNumber = true;
                // The grid starts with four rows and users can add or delete rows; Post ignores
                // rows without an account.
                fgNotestax.GridRows = 4;

                fgNotestax.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] CreateColumnsForFgridNotesTaxRates : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Writes each incoming detail to grid row j. First it snaps CGST and SGST, or IGST, onto
        /// the standard GST slabs, choosing two or three decimals for display. The snapped values
        /// are written back into the passed list itself.
        /// </summary>
        private void BindFGVNotesTax(List<ClsNotesTaxRates> lstDetails)
        {
            try
            {
                for (int j = 0; j < lstDetails.Count; j++)
                {
                    // Combined rates accepted as standard; InvalidTaxRatesLog checks posted rows
                    // against the same list.
                    List<double> lstTaxRates = new List<double>() { 0, 0.10, 0.25, 1.00, 1.50, 3.00, 5.00, 6.00, 7.50, 12.00, 18.00, 28.00 };
                    double dCGSTRate = 0;
                    bool beIGST = false;

                    #region Exact Logic For CND

                    string sCGSTTest = string.Empty;
                    string sSGSTTest = string.Empty;
                    string sIGSTTest = string.Empty;
                    string sCessTest = string.Empty;
                    string decimalspecifier = "F02";

                    // A nonzero IGST, of either sign, makes the row inter-state; otherwise the
                    // rate is CGST plus SGST.
                    if (Math.Abs(lstDetails[j].IGST) > 0)
                    {
                        beIGST = true;
                        dCGSTRate = Convert.ToDouble(lstDetails[j].IGST);
                    }
                    else
                    {
                        dCGSTRate = Convert.ToDouble(lstDetails[j].CGST) + Convert.ToDouble(lstDetails[j].SGST);
                    }
                    // Intra-state totals off the list are split evenly. A total in (0, 0.10]
                    // becomes 0.05 each, one in (0.10, 1) becomes 0.125 each with three decimals,
                    // one in (2, 4) becomes 1.5 each, and one in (4, 6) becomes 2.5 each. For
                    // example, 0.13 + 0.13 = 0.26 becomes 0.125 + 0.125 = 0.25. Totals from 1 to
                    // 2, exactly 4, or IGST rows are left as they are here.
                    if (!lstTaxRates.Contains(Convert.ToDouble(dCGSTRate)))
                    {
                        if ((dCGSTRate > 0 && dCGSTRate <= 0.10) && beIGST == false)
                        {
                            lstDetails[j].CGST = (decimal)00.05;
                            lstDetails[j].SGST = (decimal)00.05;
                        }
                        else if ((dCGSTRate > 0.10 && dCGSTRate < 1) && beIGST == false)
                        {
                            lstDetails[j].CGST = (decimal)000.125;
                            lstDetails[j].SGST = (decimal)000.125;
                            decimalspecifier = "F03";
                        }
                        else if ((dCGSTRate > 2 && dCGSTRate < 4) && beIGST == false)
                        {
                            lstDetails[j].CGST = (decimal)01.5;
                            lstDetails[j].SGST = (decimal)01.5;

                        }
                        else if ((dCGSTRate > 4 && dCGSTRate < 6) && beIGST == false)
                        {
                            lstDetails[j].CGST = (decimal)02.5;
                            lstDetails[j].SGST = (decimal)02.5;
                        }
                    }
                    else
                    {
                        // A total of 0.25 means 0.125 per side, so three decimals keep "0.125"
                        // intact where two decimals would round it.
                        if (dCGSTRate == 0.25)
                        {
                            decimalspecifier = "F03";
                        }
                    }

                    // Off-list totals above 6 are rounded to whole numbers. For IGST 18.4, the
                    // floor 18 is on the list, so it becomes 18; IGST 17.6 has floor 17, which is
                    // not, so it is raised to 18. Intra-state rows sum the floors of both sides:
                    // 9.2 + 9.2 gives 18 and is floored to 9 and 9, while 8.6 + 8.6 gives 16 and
                    // is raised to 9 and 9.
                    if (!lstTaxRates.Contains(Convert.ToDouble(dCGSTRate)) && dCGSTRate > 6.00)
                    {
                        if (beIGST)
                        {
                            double dIGSTTemp = 0;
                            dIGSTTemp = (Math.Floor(Convert.ToDouble(lstDetails[j].IGST)));

                            if (!lstTaxRates.Contains((dIGSTTemp)))
                            {
                                lstDetails[j].IGST = Math.Ceiling(lstDetails[j].IGST);
                            }
                            else
                            {
                                lstDetails[j].IGST = Math.Floor(lstDetails[j].IGST);
                            }
                        }
                        else
                        {
                            double dCGSTTemp = 0;
                            dCGSTTemp = Math.Floor(Convert.ToDouble(lstDetails[j].CGST)) + Math.Floor(Convert.ToDouble(lstDetails[j].SGST));

                            if (!lstTaxRates.Contains(dCGSTTemp))
                            {
                                lstDetails[j].CGST = Math.Ceiling(lstDetails[j].CGST);
                                lstDetails[j].SGST = Math.Ceiling(lstDetails[j].SGST);
                            }
                            else
                            {
                                lstDetails[j].CGST = Math.Floor(lstDetails[j].CGST);
                                lstDetails[j].SGST = Math.Floor(lstDetails[j].SGST);
                            }
                        }
                    }

                    // Only positive rates are formatted; zero or negative rates show as "0". IGST
                    // and Cess always use two decimals.
                    if (lstDetails[j].CGST > 0)
                    {
                        sCGSTTest = Math.Abs(lstDetails[j].CGST).ToString(decimalspecifier, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sCGSTTest = "0";
                    }

                    if (lstDetails[j].SGST > 0)
                    {
                        sSGSTTest = Math.Abs(lstDetails[j].SGST).ToString(decimalspecifier, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sSGSTTest = "0";
                    }

                    if (lstDetails[j].IGST > 0)
                    {
                        sIGSTTest = Math.Abs(lstDetails[j].IGST).ToString("F02", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sIGSTTest = "0";
                    }

                    if (lstDetails[j].Cess > 0)
                    {
                        sCessTest = Math.Abs(lstDetails[j].Cess).ToString("F02", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        sCessTest = "0";
                    }

                    #endregion


                    fgNotestax.AddRowToGrid();
                    // Amounts are shown as absolute values with two decimals, for example -1500
                    // becomes "1500.00".
                    fgNotestax.SetCellText(j, "dAmount", Math.Abs(lstDetails[j].dCRDRAmount).ToString("F02", CultureInfo.InvariantCulture));
                    fgNotestax.SetCellText(j, "dCGST", sCGSTTest);
                    fgNotestax.SetCellText(j, "dSGST", sSGSTTest);
                    fgNotestax.SetCellText(j, "dIGST", sIGSTTest);
                    fgNotestax.SetCellText(j, "dCess", sCessTest);
                    fgNotestax.SetCellText(j, "iAccount", lstDetails[j].iCode);
                    fgNotestax.SetCellText(j, "Invoice_No", lstDetails[j].sInvioceNo);
                    fgNotestax.SetCellText(j, "iProductCodeName", lstDetails[j].iProduct);
                    fgNotestax.SetCellText(j, "Invoice_Date", lstDetails[j].iInvDate);
                    fgNotestax.SetCellText(j, "Invoice_Value", lstDetails[j].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));
                    fgNotestax.SetCellText(j, "iCDUnits", lstDetails[j].iCDUnits);

                    // Edited notes keep each row's saved type of purchase, while new notes start
                    // every row at the default.
                    if (bTypeofPurchase == true)
                    {
                        if (VEditing == true)
                        {
                            fgNotestax.SetCellText(j, "iTypeofPurchase", lstDetails[j].iTypeofPurchase);
                        }
                        else
                        {
                            fgNotestax.SetCellText(j, "iTypeofPurchase", (int)Typeofpurchase.Comments_for_Stock);
                        }
                    }
                    fgNotestax.SetCellText(j, "iOtherCharges", lstDetails[j].iOtherCharges);

                    // When editing, the header controls take the first row's inclusive flag, place
                    // of supply, supply type and reason. Every bound row also joins lstValidation,
                    // so invoices added later must match them.
                    if (VEditing == true)
                    {
                        if (lstDetails[0].iInclusiveTax == 1)
                        {
                            chkInclusiveTax.IsChecked = true;
                        }
                        else
                        {
                            chkInclusiveTax.IsChecked = false;
                        }
                        fOptPlaceofsuply.SelectedID = lstDetails[0].iPlaceofSupply;
                        fcboNoteSupplyType.SelectedIndex = lstDetails[0].iNoteSupplyType;
                        fcboReasonIssNote.SelectedIndex = lstDetails[0].iReasonForIssuingNote;
                        lstValidation.Add(lstDetails[j]);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] BindFGVTax() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Looks up the invoice typed in a row. On success it fills date, value, item and rates,
        /// sets place of supply and note supply type, and records the invoice for the consistency
        /// check. Blank input or input failing IsValidInvoiceNo returns true after doing nothing or
        /// clearing the cell. Any rejection or exception returns false, and most rejections clear
        /// the row's invoice and tax cells with AllClear.
        /// </summary>
        private bool GetValidatedInvoiceNo(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                sError = string.Empty;
                int iVoucherId = 0;
                int beRetval = 0;
                string strInvoiceNo = System.Convert.ToString(fgNotestax.GetText(e.RowIndex, "Invoice_No"));

                // A blank invoice number is accepted without any lookup.
                if(!string.IsNullOrWhiteSpace(strInvoiceNo))
                {
                    // Text that fails the format check is simply blanked, with no message and no
                    // clearing of the other cells.
                    if (!objBE.IsValidInvoiceNo(strInvoiceNo))
                    {
                        fgNotestax.SetCellText(e.RowIndex, "Invoice_No", "");
                        return true;
                    }

                    string strAbbrevation = string.Empty;
                    string strVoucherNo = string.Empty;
                    string strRetString = strInvoiceNo;
                    List<IdNamePair> lstIdName = new List<IdNamePair>();

                    if (strRetString.Contains(":"))
                    {
                        List<ClsNotesTaxRates> lstDetails = new List<ClsNotesTaxRates>();
                        if (strRetString.Contains(":"))
                        {
                            // Splits at the first colon; for example "SI:0042" gives the prefix
                            // "SI" and the voucher number "0042".
                            strAbbrevation = strRetString.Substring(0, strRetString.IndexOf(':'));
                            strVoucherNo = strRetString.Substring(strRetString.IndexOf(':') + 1);

                            // Overwrites the voucher-type field, which the section mapping below
                            // then reads.
                            iVoucherType = objBLGen.GetVoucherTypebyAbbr( iCompId, strAbbrevation);

                            // Products of the referenced invoice; the first one's ID becomes the
                            // row's item.
                            lstIdName = objBLGen.GetInvoiceProductsLst(iCompId, iVoucherType, strVoucherNo, GetiYearID.iYearID);
                        }

                        // Fills lstDetails with the invoice's stored details and iVoucherId. A
                        // result of 0 or less means the invoice was not found for this section.
                        beRetval = objBLPref.VoucherInvoiceNoExistorNotNEW( iCompId, strVoucherNo,  sBusinessType, strAbbrevation, ref lstDetails, ref iVoucherId, ref sError);

                        // Any error text from the check rejects the invoice, shows the error,
                        // clears the row and logs it.
                        if (sError != "")
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            AllClear(e.RowIndex);
                            global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : " + sError.ToString());
                            return false;
                        }
                        if (beRetval <= 0)
                        {
                            AllClear(e.RowIndex);
                            global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : Invoice Number is not available in Ledgerwise");
                            if (bInvNoValidate == false)
                            {
                                FMessageBox.Show("Invoice Number is not available in Ledgerwise.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            return false;
                        }
                        // A positive result with no details falls through to the final else, which
                        // clears the row without a message.
                        if (lstDetails.Count() > 0)
                        {
                            // The invoice must belong to the same book the note was opened for.
                            if (iBookNo != lstDetails[0].iBook)
                            {
                                FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                AllClear(e.RowIndex);
                                return false;
                            }

                            string sNoteSupplyType = "";
                            int iNoteSupplyType = 0;

                            // Section mappings decide which note supply type the referenced
                            // invoice implies.
                            List<VoucherMapping> lstVoucherMap = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref sError);
                            if (iVoucherType > 0)
                            {
                                // With exactly one mapping for the voucher type, its section
                                // decides. B2B gives Regular. B2C gives B2CL when the invoice
                                // state differs from the preferred state and the value exceeds
                                // 250000 either way, for example 300000 from another state;
                                // otherwise it gives B2CS. EXP takes the export type from the
                                // adjusted-invoice data.
                                if (lstVoucherMap.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                                {
                                    string strSection = lstVoucherMap.Where(y => y.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                                    if (!string.IsNullOrEmpty(strSection))
                                    {
                                        if (strSection == "B2B")
                                        {
                                            sNoteSupplyType = "Regular";
                                        }
                                        else if (strSection == "B2C")
                                        {
                                            if (lstDetails[0].iStateCode != iPrefPlaceofSupply && (lstDetails[0].dInvoiceValue > 250000 || lstDetails[0].dInvoiceValue < -250000))
                                            {
                                                sNoteSupplyType = "B2CL";
                                            }
                                            else
                                            {
                                                sNoteSupplyType = "B2CS";
                                            }
                                        }
                                        else if (strSection == "EXP")
                                        {
                                            // Filters the year-specific header table by voucher
                                            // type and number. Single quotes in the number are
                                            // doubled, so O'12 is matched as 'O''12'.
                                            string sWhereClause = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVoucherType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + strVoucherNo.Replace("'", "''") + "'";
                                            
                                            List<AdjustedInvoiceData> lstAdjInvData = objBLPref.GetCNDNAdjustedInvoiceData( 1, true, iVoucherType, sWhereClause, ref sError, iCompId);
                                            if (lstAdjInvData.Count > 0)
                                            {
                                                sNoteSupplyType = lstAdjInvData[0].ExcelExportType;
                                            }
                                        }
                                    }
                                }
                                else if (lstVoucherMap.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    bool bTypeOfSupplyExist = lstVoucherMap.Where(x => x.iVoucherType == iVoucherType).ToList()[0].bBTypeselection;
                                    if (bTypeOfSupplyExist == false)
                                    {
                                        List<AdjustedInvoiceData> lstAdjInvoiceData = new List<AdjustedInvoiceData>();
                                        string sWhereClause = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVoucherType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + strVoucherNo.Replace("'", "''") + "'";
                                        
                                        if (lstVoucherMap.Where(x => x.iVoucherType == iVoucherType && x.sSectionName == "EXP").Count() > 0)
                                        {
                                            lstAdjInvoiceData = objBLPref.GetCNDNAdjustedInvoiceData( 0, true, iVoucherType, sWhereClause, ref sError, iCompId);
                                        }
                                        else
                                        {
                                            lstAdjInvoiceData = objBLPref.GetCNDNAdjustedInvoiceData( 0, false, iVoucherType, sWhereClause, ref sError, iCompId);
                                        }
                                        if (lstAdjInvoiceData.Count > 0)
                                        {
                                            string sSectionName = lstAdjInvoiceData[0].BusinessType;
                                            if (sSectionName == "B2B")
                                            {
                                                if (lstAdjInvoiceData[0].InvType == "Deemed Exp")
                                                {
                                                    sNoteSupplyType = lstAdjInvoiceData[0].ExcelExportType;
                                                }
                                                else
                                                {
                                                    sNoteSupplyType = "Regular";
                                                }
                                            }
                                            else if (sSectionName == "B2C")
                                            {
                                                if (lstDetails[0].iStateCode != iPrefPlaceofSupply && (lstDetails[0].dInvoiceValue > 250000 || lstDetails[0].dInvoiceValue < -250000))
                                                {
                                                    sNoteSupplyType = "B2CL";
                                                }
                                                else
                                                {
                                                    sNoteSupplyType = "B2CS";
                                                }
                                            }
                                            else if (sSectionName == "EXP")
                                            {
                                                sNoteSupplyType = lstAdjInvoiceData[0].ExcelExportType;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        List<AdjustedInvoiceData> lstAdjInvoiceData = new List<AdjustedInvoiceData>();
                                        string sWhereClause = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVoucherType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + strVoucherNo.Replace("'", "''") + "'";
                                        
                                        if (lstVoucherMap.Where(x => x.iVoucherType == iVoucherType && x.sSectionName == "EXP").Count() > 0)
                                        {
                                            lstAdjInvoiceData = objBLPref.GetCNDNAdjustedInvoiceData( 1, true, iVoucherType, sWhereClause, ref sError, iCompId);
                                        }
                                        else
                                        {
                                            lstAdjInvoiceData = objBLPref.GetCNDNAdjustedInvoiceData( 1, false, iVoucherType, sWhereClause, ref sError, iCompId);
                                        }
                                        if (lstAdjInvoiceData.Count > 0)
                                        {
                                            string sSectionName = lstAdjInvoiceData[0].BusinessType;
                                            if (sSectionName == "B2B")
                                            {
                                                if (lstAdjInvoiceData[0].InvType == "Deemed Exp")
                                                {
                                                    sNoteSupplyType = lstAdjInvoiceData[0].ExcelExportType;
                                                }
                                                else
                                                {
                                                    sNoteSupplyType = "Regular";
                                                }
                                            }
                                            else if (sSectionName == "B2C")
                                            {
                                                if (lstDetails[0].iStateCode != iPrefPlaceofSupply && (lstDetails[0].dInvoiceValue > 250000 || lstDetails[0].dInvoiceValue < -250000))
                                                {
                                                    sNoteSupplyType = "B2CL";
                                                }
                                                else
                                                {
                                                    sNoteSupplyType = "B2CS";
                                                }
                                            }
                                            else if (sSectionName == "EXP")
                                            {
                                                sNoteSupplyType = lstAdjInvoiceData[0].ExcelExportType;
                                            }
                                        }
                                    }
                                }

                            }
                            // Converts the supply type name to its ID; names not in
                            // lstSupplyNoteType leave 0. For example, an export type of "EXPWP"
                            // gives 4.
                            if (sNoteSupplyType != string.Empty && lstSupplyNoteType.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                            {
                                iNoteSupplyType = lstSupplyNoteType.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                            }

                            // Rows after the first must match an earlier accepted invoice on both
                            // state code and supply type. For example, with state 27 Regular
                            // already accepted, an invoice from state 29 is rejected and the row
                            // cleared. Row 0 is never checked this way.
                            if (e.RowIndex > 0 && lstValidation.Count > 0 &&
                            !(lstValidation.Where(x => x.iStateCode == lstDetails[0].iStateCode && x.iNoteSupplyType == iNoteSupplyType).Count() > 0))
                            {
                                FMessageBox.Show("Place of Supply and Supply Note Type must be same for all entered invoice number(s)", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                AllClear(e.RowIndex);
                                return false;
                            }

                            string CGST = string.Empty;
                            string SGST = string.Empty;
                            string IGST = string.Empty;
                            string sCess = string.Empty;

                            // A rate stored as 0.13 on both sides stands for 0.125 each and is
                            // shown as "0.125", so the two sides add up to the listed 0.25 rather
                            // than 0.26.
                            if (Math.Abs(lstDetails[0].CGST) == (decimal)0.13 && Math.Abs(lstDetails[0].SGST) == (decimal)0.13)
                            {
                                if (lstDetails[0].CGST > 0)
                                {
                                    CGST = "0.125";
                                }
                                if (lstDetails[0].SGST > 0)
                                {
                                    SGST = "0.125";
                                }
                            }
                            else
                            {
                                // Only positive rates are written; otherwise the cell is set to an
                                // empty string.
                                if (lstDetails[0].CGST > 0)
                                {
                                    CGST = Math.Abs(lstDetails[0].CGST).ToString("F02", CultureInfo.InvariantCulture);
                                }
                                if (lstDetails[0].SGST > 0)
                                {
                                    SGST = Math.Abs(lstDetails[0].SGST).ToString("F02", CultureInfo.InvariantCulture);
                                }
                            }

                            if (lstDetails[0].IGST > 0)
                            {
                                IGST = Math.Abs(lstDetails[0].IGST).ToString("F02", CultureInfo.InvariantCulture);
                            }

                            if (lstDetails[0].Cess > 0)
                            {
                                sCess = Math.Abs(lstDetails[0].Cess).ToString("F02", CultureInfo.InvariantCulture);
                            }

                            // Fills the row from the first detail and the first product,
                            // overwriting whatever the user had typed in these cells.
                            fgNotestax.SetCellText(e.RowIndex, "Invoice_Date", lstDetails[0].iInvDate);
                            fgNotestax.SetCellText(e.RowIndex, "Invoice_Value", lstDetails[0].dInvoiceValue.ToString("F02", CultureInfo.InvariantCulture));
                            if (lstIdName.Count > 0)
                            {
                                fgNotestax.SetCellText(e.RowIndex, "iProductCodeName", lstIdName[0].ID);
                            }
                            fgNotestax.SetCellText(e.RowIndex, "dCGST", CGST);
                            fgNotestax.SetCellText(e.RowIndex, "dSGST", SGST);
                            fgNotestax.SetCellText(e.RowIndex, "dIGST", IGST);
                            fgNotestax.SetCellText(e.RowIndex, "dCess", sCess);

                            // Each lookup resets the row's type of purchase to the default.
                            if (bTypeofPurchase == true)
                            {
                                fgNotestax.SetCellText(e.RowIndex, "iTypeofPurchase", (int)Typeofpurchase.Comments_for_Stock);
                            }

                            // The header is updated only by positive values, so an invoice without
                            // a state code or supply type leaves the current selection unchanged.
                            if (lstDetails[0].iStateCode > 0)
                            {
                                fOptPlaceofsuply.SelectedID = lstDetails[0].iStateCode;
                            }

                            if (iNoteSupplyType > 0)
                            {
                                fcboNoteSupplyType.SelectedIndex = iNoteSupplyType;
                            }

                            // Records the prefix, voucher number and derived supply type on the
                            // detail before it joins lstValidation for the checks on later rows.
                            lstDetails[0].sAbbr = strAbbrevation;
                            lstDetails[0].sVNo = strVoucherNo;
                            lstDetails[0].iNoteSupplyType = iNoteSupplyType;
                            lstValidation.Add(lstDetails[0]);

                            lstRowIndex.Add(e.RowIndex);
                        }
                        else
                        {
                            AllClear(e.RowIndex);
                        }
                    }
                    else
                    {
                        if (bInvNoValidate == false)
                        {
                            FMessageBox.Show("Invoice Number you have to enter is not corect format. Please enter like 'Abbrevation:VoucherNo'.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        AllClear(e.RowIndex);

                        global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] txtInvNo_LostFocus : Invoice Number you have to enter is not corect format. Please enter like Abbrevation:voucherNo.");
                        return false;
                    }
                }
                // Reached after a successful lookup or a blank cell.
                return true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] GetValidatedInvoiceNo() : " + ex.Message.ToString());
            }
            // Reached only after an exception, which has already been shown and logged.
            return false;
        }

        /// <summary>
        /// Returns the validation messages for the posted rows; an empty list means they may be
        /// posted. The reverse-charge mix and an other-charges first line each return a single
        /// message at once, and an exception is shown, logged and returns null. The row and column
        /// parameters are not assigned here.
        /// </summary>
        public List<string> InvalidTaxRatesLog(List<ClsNotesTaxRates> lstTaxRates, ref int iRowIndex, ref int iColumnIndex, ref string sError)
        {
            try
            {
                List<string> lstMessages = new List<string>();
                List<double> lstValidRates = new List<double>() { 0, 0.10, 0.25, 1.00, 1.50, 3.00, 5.00, 6.00, 7.50, 12.00, 18.00, 28.00 };
                string strMsg = string.Empty;

                #region Account/Item Validation
                // Distinct product IDs, including 0 from other-charges rows, joined with commas,
                // for example "0,12,15". With no rows the joined text is empty and the check is
                // skipped.
                List<int> lstProductIDs = lstTaxRates.Select(x => x.iProduct).Distinct().ToList();
                string strProductIds = string.Join(",", lstProductIDs);
                if (!string.IsNullOrEmpty(strProductIds))
                {
                    sError = string.Empty;
                    List<ValidateProduct> lstProducts = objBLGen.GetProductData(strProductIds, ref sError);
                    if (lstProducts.Count > 0)
                    {
                        // Items must be all reverse-charge or all other kinds; one mixed set
                        // returns that single message.
                        if (lstProducts.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProducts.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                        {
                            lstMessages.Add("All entered items must be either Reverse Charge or Other than Reverse Charge products.");
                            return lstMessages;
                        }
                    }
                }
                int j = 0;
                foreach(ClsNotesTaxRates objTaxRates in lstTaxRates)
                {
                    decimal dTaxRates = 0;
                    j = j + 1;

                    // The first posted row must be an item row, not other charges.
                    if (j == 1)
                    {
                        if (objTaxRates.iOtherCharges == 1)
                        {
                            lstMessages.Add("First line for 'Other Charges' can not be Yes");
                            return lstMessages;
                        }

                    }

                    if (!(objTaxRates.iCode > 0))
                    {
                        lstMessages.Add("Line No: " + j + " Account selection is mandatory");
                    }

                    // Item rows need an item, and need CD Units when that column is shown under
                    // the same preference and mapping condition.
                    if (objTaxRates.iOtherCharges == 0)
                    {
                        if (!(objTaxRates.iProduct > 0))
                        {
                            lstMessages.Add("Line No: " + j + " Item selection is mandatory");
                        }
                        if(!(objTaxRates.iCDUnits > 0))
                        {
                            if(!objPref.bReportUOM && beInvoiceMapped == true)
                            {
                                lstMessages.Add("Line No: " + j + " Units is mandatory");
                            }
                        }

                    }
                    // Header values are copied into every row, so they are checked once, on the
                    // first row.
                    if (j == 1)
                    {
                        if (!(objTaxRates.iPlaceofSupply > 0))
                        {
                            lstMessages.Add("Place of Supply is mandatory");
                        }
                        else
                        {
                            // The place of supply is checked against the first incoming row's
                            // document date, and any returned text is reported as a
                            // place-of-supply message.
                            string sChkRetVal = objBLGen.ValidateGSTINTIN_Damanand_Diu(Convert.ToInt32(lstCalNotesTaxDetails[0].iDocDate), "", Convert.ToInt32(objTaxRates.iPlaceofSupply));
                            if (!string.IsNullOrEmpty(sChkRetVal))
                            {
                                lstMessages.Add(sChkRetVal + "in Place of Supply field");
                            }
                        }

                        if (!(objTaxRates.iNoteSupplyType > 0))
                        {
                            lstMessages.Add("Supply Note Type is mandatory");
                        }

                        // The reason comes from SelectedIndex, so -1 means no selection, while
                        // index 0 is accepted.
                        if (objTaxRates.iReasonForIssuingNote < 0)
                        {
                            lstMessages.Add("Reason Iss Note is mandatory");
                        }
                    }

                    // Tax checks apply only to item rows. IGST, CGST and SGST all positive is
                    // rejected outright. Otherwise IGST alone, or CGST plus SGST, must be on the
                    // list: CGST 9 + SGST 9 = 18 passes, CGST 9 + SGST 6 = 15 fails. A one-sided
                    // CGST or SGST leaves the rate at 0, so only the mismatch message appears for
                    // it.
                    if (objTaxRates.iOtherCharges == 0)
                    {
                        if (objTaxRates.IGST > 0 && objTaxRates.CGST > 0 && objTaxRates.SGST > 0)
                        {
                            lstMessages.Add("Line No: " + j + " has all tax rates.Enter either IGST or (CGST & SGST)).");
                        }
                        else
                        {
                            if (objTaxRates.IGST > 0)
                            {
                                dTaxRates = objTaxRates.IGST;
                            }
                            else if (objTaxRates.CGST > 0 && objTaxRates.SGST > 0)
                            {
                                dTaxRates = objTaxRates.CGST + objTaxRates.SGST;
                            }
                            else if (objTaxRates.CGST <= 0 && objTaxRates.SGST > 0)
                            {
                                lstMessages.Add("Line No: " + j + " CGST rate must be same as SGST rate.");
                            }
                            else if (objTaxRates.CGST > 0 && objTaxRates.SGST <= 0)
                            {
                                lstMessages.Add("Line No: " + j + " SGST rate must be same as CGST rate.");
                            }
                            if (!lstValidRates.Contains(Convert.ToDouble(dTaxRates)))
                            {
                                lstMessages.Add("Line No: " + j + " has invalid tax rate.");
                            }
                        }
                    }
                }
                return lstMessages;
                #endregion
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndCalculateNotesTax] InvalidTaxRatesLog() : " + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Blanks the tax, invoice number, date and value cells of row i and resets the type of
        /// purchase to its default. Account, item, amount, units and other charges are kept.
        /// </summary>
        void AllClear(int i)
        {
            fgNotestax.SetCellText(i, "dCGST", "");
            fgNotestax.SetCellText(i, "dSGST", "");
            fgNotestax.SetCellText(i, "dIGST", "");
            fgNotestax.SetCellText(i, "dCess", "");            
            fgNotestax.SetCellText(i, "Invoice_No", "");
            fgNotestax.SetCellText(i, "Invoice_Date", "");
            fgNotestax.SetCellText(i, "Invoice_Value", "");

            if (bTypeofPurchase == true)
            {
                fgNotestax.SetCellText(i, "iTypeofPurchase", (int)Typeofpurchase.Comments_for_Stock);
            }
        }
        #endregion
    }
}
