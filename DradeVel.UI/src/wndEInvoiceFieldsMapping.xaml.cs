/*
 * Builds the window that maps e-invoice fields for a voucher type. The constructor loads the GST
 * preferences for the current company and year and uses the shipping option to decide whether the
 * buyer-shipping grid is shown. It then loads the voucher types enabled for e-invoicing and limits
 * the voucher picker to them. In edit mode (bNew false) the voucher type comes from sValueSplit[1]
 * and the picker is locked. That voucher's iVType and export flag select which e-invoice fields
 * load, then the grids are built and the saved mapping bound. In new mode empty grids (field type
 * 0) are built and the user picks a voucher and presses Display; failures are logged to
 * Focus8GSTUI.log and most are also shown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Windows.Media;
using System.IO.Compression;

using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;

namespace DradeVel.UI
{
    /// <summary>
    /// Window to Create / Edit E-Invoice Fields.
    /// </summary>
    public partial class wndEInvoiceFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Read once at construction; Convert.ToInt32 turns a missing (null) "CompId" property into
        /// 0 rather than throwing.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BL_General _BLGen = new BL_General();
        BLPreferences _BLPref = new BLPreferences();
        BLEInvoice _BLEInvoice = new BLEInvoice();

        List<VoucherMapping> lstEInvoiceVouchers = new List<VoucherMapping>();
        List<GSTFieldsMapping> lstFocusTags = new List<GSTFieldsMapping>();
        List<EInvoiceMapping> lstEInvoiceFields = new List<EInvoiceMapping>();
        GSTEInvoice _EInvoicePref = new GSTEInvoice();
        GSTPreferences _GSTPref = new GSTPreferences();
        /// <summary>
        /// Shared out-parameter for every business-layer call; it is reset to empty before most
        /// calls so a message left by an earlier call is not mistaken for a new failure.
        /// </summary>
        string sError = string.Empty;

        List<FMasterFields> lstFMasterFields = new List<FMasterFields>();
        List<AcctInventoryTags> lstAcctInventoryTags = new List<AcctInventoryTags>();

        /// <summary>
        /// Export flag of the selected voucher type, set in edit mode and passed to
        /// GetEInvoiceFields to choose the field set.
        /// </summary>
        bool bExpImpType = false;
        /// <summary>
        /// Set from the shipping preference before any grid is built; CreateEInvoiceGrids reads it
        /// to show or collapse the buyer-shipping label and grid.
        /// </summary>
        bool bBuyerShippingGrid = false;
        bool bBuyerShippingMasterGSTIN = false;

        /// <summary>
        /// Constructor for a new or an existing mapping
        /// </summary>
        public wndEInvoiceFieldsMapping(bool bNew, string[] sValueSplit)
        {
            // Any exception outside the edit-mode block lands in the outer catch, which both logs
            // it and shows it.
            try
            {
                this.InitializeComponent();
                this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
                // The wait cursor is scoped to the using block, so it covers only the loading
                // work.
                using (new OverrideCursor(Cursors.Wait))
                {
                    int iYearId = GetiYearID.iYearID;

                    sError = string.Empty;
                    // A preference error is reported but loading still continues when an object is
                    // returned.
                    _GSTPref = _BLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FMessageBox.Show("GST Preference details : " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    if (_GSTPref != null)
                    {
                        // With iCDId of zero or less nothing further loads, so the window opens
                        // with no voucher filter and no grids.
                        if (_GSTPref.iCDId > 0)
                        {
                            // Ledger-linked shipping shows the buyer-shipping grid and may also
                            // set the GSTIN flag; user-specified addresses show the grid without
                            // it; any other option leaves the grid hidden.
                            if (_GSTPref.iShippingDetails == (int)DeliveryAddressLinkedOptions.LinkedToLedger)
                            {
                                bBuyerShippingGrid = true;
                                if (_GSTPref.bShipMasterValidateGSTIN)
                                {
                                    bBuyerShippingMasterGSTIN = true;
                                }
                            }
                            else if (_GSTPref.iShippingDetails == (int)DeliveryAddressLinkedOptions.AllowUserToSpecifyDeliveryAddress)
                            {
                                bBuyerShippingGrid = true;
                            }

                            sError = string.Empty;
                            // A failure here is only reported; voucher loading still goes ahead.
                            _EInvoicePref = _BLPref.GetEInvoiceDetails(iCompId, ref sError);
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FMessageBox.Show("E-Invoice details : " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            sError = string.Empty;
                            lstEInvoiceVouchers = _BLEInvoice.GetEInvoiceVouchers(iCompId, ref sError);
                            // Null means the load failed, so construction stops; an empty list is
                            // not a failure, but it yields an empty voucher list below and no
                            // grids are built.
                            if (lstEInvoiceVouchers == null)
                            {
                                FMessageBox.Show("E-Invoice vouchers : " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Duplicate voucher types are removed before joining; entries with
                            // iVoucherType 5, 5 and 7 give "5,7", and the filter becomes
                            // "iVoucherType IN (5,7)".
                            string sVoucherList = string.Join(",", lstEInvoiceVouchers.Select(x => x.iVoucherType).Distinct().ToList().ToArray());
                            if (!string.IsNullOrEmpty(sVoucherList))
                            {
                                // The voucher table is per year, so with year id 3 the picker
                                // reads cCore_Vouchers_3.
                                foptVoucherType.TableView = string.Format("cCore_Vouchers_{0}", GetiYearID.iYearID);
                                foptVoucherType.Filter = "iVoucherType IN (" + sVoucherList + ")";

                                // sError is neither reset nor checked for this call, so a failure
                                // here goes unreported.
                                lstAcctInventoryTags = _BLGen.GetAcctInventoryTags(iCompId, ref sError);

                                if (bNew == false)
                                {
                                    try
                                    {
                                        // Editing an existing mapping fixes its voucher type, so
                                        // the picker and Display are disabled and only Save is
                                        // offered.
                                        foptVoucherType.IsEnabled = false;
                                        btnDisplay.IsEnabled = false;
                                        btnSave.IsEnabled = true;

                                        // sValueSplit must have at least two elements and element
                                        // 1 must be an integer; otherwise the exception is caught
                                        // below and only logged, with no message shown.
                                        foptVoucherType.SelectedID = Convert.ToInt32(sValueSplit[1]);

                                        int iVou = 0;
                                        // The first voucher entry for the selected type supplies
                                        // the export flag and iVType; with no match, iVou stays 0
                                        // and bExpImpType stays false.
                                        if (lstEInvoiceVouchers.Where(x => x.iVoucherType == foptVoucherType.SelectedID).Count() > 0)
                                        {
                                            var vRow = lstEInvoiceVouchers.Where(x => x.iVoucherType == foptVoucherType.SelectedID).ToList()[0];
                                            bExpImpType = vRow.IsExportType;
                                            iVou = vRow.iVType;
                                        }

                                        sError = string.Empty;
                                        lstEInvoiceFields = _BLEInvoice.GetEInvoiceFields(iVou, ref sError, bExpImpType);
                                        // Null signals a failed load; the message is shown and
                                        // grid creation is skipped.
                                        if (lstEInvoiceFields == null)
                                        {
                                            FMessageBox.Show("E-Invoice fields : " + sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }

                                        // The grids are created with their section field types
                                        // first, and the saved mapping for the same voucher type
                                        // is bound afterwards.
                                        CreateEInvoiceGrids(foptVoucherType.SelectedID, true);
                                        BindEInvoiceMapping(Convert.ToInt32(sValueSplit[1]));
                                        btnSave.Focus();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Edit-mode failures are only written to the log, so the
                                        // user sees a window whose grids may be partly or wholly
                                        // unfilled.
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] Edit Case : " + ex.Message);
                                    }
                                }
                                else
                                {
                                    // New mode passes voucher type 0 and false, so every section
                                    // grid is created with field type 0 until a voucher is chosen.
                                    CreateEInvoiceGrids(0, false);
                                    foptVoucherType.IsEnabled = true;
                                    btnDisplay.IsEnabled = true;
                                    foptVoucherType.Focus1();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] wndVoucherFieldsMapping : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Function to create both Focus and E-Invoice grids
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="bCreateEInvoiceGrids"></param>
        private void CreateEInvoiceGrids(int iVoucherType, bool bCreateEInvoiceGrids)
        {
            // The columns grid is rebuilt first on every call. With bCreateEInvoiceGrids each
            // section grid gets its own EInvoiceFieldType; otherwise all get 0. In both branches
            // the buyer-shipping label and grid are made visible and filled only when
            // bBuyerShippingGrid is set, and are collapsed otherwise.
            try
            {
                CreateFGEInvColumns();

                if (bCreateEInvoiceGrids)
                {
                    CreateFGEInvFieldsMapping(fgBuyer, iVoucherType, (int)EInvoiceFieldType.Buyer);
                    CreateFGEInvFieldsMapping(fgDispatch, iVoucherType, (int)EInvoiceFieldType.Dispatch);
                    CreateFGEInvFieldsMapping(fgShipping, iVoucherType, (int)EInvoiceFieldType.Ship);
                    CreateFGEInvFieldsMapping(fgItem, iVoucherType, (int)EInvoiceFieldType.Item);
                    CreateFGEInvFieldsMapping(fgPayment, iVoucherType, (int)EInvoiceFieldType.Payment);
                    CreateFGEInvFieldsMapping(fgReference, iVoucherType, (int)EInvoiceFieldType.Reference);
                    CreateFGEInvFieldsMapping(fgExport, iVoucherType, (int)EInvoiceFieldType.Export);
                    if (bBuyerShippingGrid)
                    {
                        lblBuyerShipping.Visibility = Visibility.Visible;
                        fgBuyerShipping.Visibility = Visibility.Visible;
                        CreateFGEInvFieldsMapping(fgBuyerShipping, iVoucherType, (int)EInvoiceFieldType.BuyerShipping);
                    }
                    else
                    {
                        lblBuyerShipping.Visibility = Visibility.Collapsed;
                        fgBuyerShipping.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    CreateFGEInvFieldsMapping(fgBuyer, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgDispatch, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgShipping, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgItem, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgPayment, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgReference, iVoucherType, 0);
                    CreateFGEInvFieldsMapping(fgExport, iVoucherType, 0);
                    if (bBuyerShippingGrid)
                    {
                        lblBuyerShipping.Visibility = Visibility.Visible;
                        fgBuyerShipping.Visibility = Visibility.Visible;
                        CreateFGEInvFieldsMapping(fgBuyerShipping, iVoucherType, 0);
                    }
                    else
                    {
                        lblBuyerShipping.Visibility = Visibility.Collapsed;
                        fgBuyerShipping.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from any section grid stop creation of the remaining grids, then are
                // logged and shown.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] CreateEInvoiceGrids : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Function to create columns for FGEInvColumns
        /// </summary>
        private void CreateFGEInvColumns()
        {
            // Defines six read-only columns: two hidden id columns (iSId, iSDId), three text
            // columns for the e-invoice field, the Focus field and the additional master field,
            // and a narrow boolean bMandatory column with no header.
            try
            {
                //Clear Columns
                fgEInvColumns.Columns.Clear();

                // One GridColumnDetails variable is reused; each column gets a new object before
                // it is added.
                GridColumnDetails objcol = null;

                objcol = new GridColumnDetails { HeaderText = "iSId", DataPropertyname = "iSId", Name = "iSId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.String, Width = 50 };
                fgEInvColumns.AddColumnToGrid(objcol);

                objcol = new GridColumnDetails { HeaderText = "iSDId", DataPropertyname = "iSDId", Name = "iSDId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.String, Width = 50 };
                fgEInvColumns.AddColumnToGrid(objcol);

                // Although the column is a TextBox, it is given an empty combo source with
                // Tag/Name members; no choices come from it.
                objcol = new GridColumnDetails { HeaderText = "E-Invoice Fields", DataPropertyname = "sEInvFieldName", Name = "sEInvFieldName", DataType = ColumnDataType.String, ColumnType = GridColumnType.TextBox, ValueMember = "Tag", DisplayMember = "Name", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                fgEInvColumns.AddColumnToGrid(objcol);

                objcol = new GridColumnDetails { HeaderText = "Focus Fields", DataPropertyname = "sFocusFieldName", Name = "sFocusFieldName", DataType = ColumnDataType.String, ColumnType = GridColumnType.TextBox, ValueMember = "sFieldName", DisplayMember = "sCaption", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                fgEInvColumns.AddColumnToGrid(objcol);

                objcol = new GridColumnDetails { HeaderText = "Additional Master Fields", DataPropertyname = "sFocusMasterFieldName", Name = "sFocusMasterFieldName", DataType = ColumnDataType.String, ColumnType = GridColumnType.TextBox, ValueMember = "sFieldName", DisplayMember = "sCaption", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                fgEInvColumns.AddColumnToGrid(objcol);

                objcol = new GridColumnDetails { HeaderText = "", DataPropertyname = "bMandatory", Name = "bMandatory", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, DataType = ColumnDataType.Boolean, Width = 25 };
                fgEInvColumns.AddColumnToGrid(objcol);

                // Rows cannot be added, deleted or inserted by the user, so the grid holds only
                // rows supplied by code.
                fgEInvColumns.AllowUserToAddRows = false;
                fgEInvColumns.AllowUserToDeleteRows = false;
                fgEInvColumns.CellSelection = false;
                fgEInvColumns.RowHeaderVisible = true;
                fgEInvColumns.ShowSerialNumber = false;
                fgEInvColumns.ShowCheckBox = false;
                fgEInvColumns.DonotAllowToInsertRow = true;
                fgEInvColumns.AlternateRowsBackColor = Brushes.Beige;

                // GridRows is set to zero before DataBind, so the grid starts with no rows.
                fgEInvColumns.GridRows = 0;

                fgEInvColumns.DataBind();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
