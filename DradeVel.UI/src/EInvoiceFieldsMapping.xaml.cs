/*
 * Builds the columns of a grid that maps e-invoice fields to voucher fields and to extra master
 * fields, then binds the grid. When the voucher type or the details type is zero, it lays out
 * placeholder combo columns with empty sources and five rows. Otherwise the e-invoice combo is
 * filled from the lstEInvoiceFields entries for that details type, and the row count equals that
 * list's count. The voucher field list is fetched and then narrowed by details type. Master fields
 * come from _BLEInvoice and are cached in lstFMasterFields for later calls.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEInvoiceFieldsMapping.xaml
    /// </summary>
    public partial class wndEInvoiceFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Rebuilds fgEInvoice from scratch for one voucher type and one e-invoice details type. A
        /// details type of 0 (the default) selects the placeholder layout whatever the voucher type
        /// is.
        /// </summary>
        private void CreateFGEInvFieldsMapping(FGrid fgEInvoice, int iVoucherType, int iEInvoiceDetailsType = 0)
        {
            try
            {
                int iRows = 0;

                // Clearing first means each call replaces the earlier layout instead of appending
                // columns to it.
                fgEInvoice.Columns.Clear();

                GridColumnDetails cd = null;

                // Two hidden numeric key columns, iSId and iSDId, let each row carry its
                // identifiers without showing them.
                cd = new GridColumnDetails { HeaderText = "iSId", DataPropertyname = "iSId", Name = "iSId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.NumericType, Width = 50 };
                fgEInvoice.AddColumnToGrid(cd);
                cd = new GridColumnDetails { HeaderText = "iSDId", DataPropertyname = "iSDId", Name = "iSDId", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = ColumnDataType.NumericType, Width = 50 };
                fgEInvoice.AddColumnToGrid(cd);

                // If either argument is zero, all three combo columns are read-only and have empty
                // data sources. Their ValueMember and DisplayMember names differ from the ones
                // used in the populated layout below.
                if (iVoucherType == 0 || iEInvoiceDetailsType == 0)
                {
                    cd = new GridColumnDetails { HeaderText = "E-Invoice Fields", DataPropertyname = "sEInvFieldName", Name = "sEInvFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "Tag", DisplayMember = "Name", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                    cd = new GridColumnDetails { HeaderText = "Focus Fields", DataPropertyname = "sFocusFieldName", Name = "sFocusFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "sFieldName", DisplayMember = "sCaption", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                    cd = new GridColumnDetails { HeaderText = "Additional Master Fields", DataPropertyname = "sFocusMasterFieldName", Name = "sFocusMasterFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "sFieldName", DisplayMember = "sCaption", ComboDataSource = new List<GSTFieldsMapping>().ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                }
                else
                {
                    // One grid row is made per e-invoice field of this details type. If none
                    // match, iRows stays 0 and the grid ends up with no rows.
                    List<EInvoiceMapping> objeInv = lstEInvoiceFields.Where(x => x.iBDSIPRE == iEInvoiceDetailsType).ToList();

                    if (objeInv.Count > 0)
                    {
                        iRows = objeInv.Count;
                    }
                    else
                    {
                        objeInv = new List<EInvoiceMapping>();
                    }


                    List<GSTFieldsMapping> objGSTFields = new List<GSTFieldsMapping>();
                    List<GSTFieldsMapping> objMasterFields = new List<GSTFieldsMapping>();

                    // A negative voucher type skips the fetch, which leaves both the Focus and
                    // master combos with empty sources.
                    if (iVoucherType > 0)
                    {
                        objGSTFields = GetVoucherGridFields(iVoucherType);

                        // Filtering and master-field loading happen only when the voucher returned
                        // at least one field.
                        if (objGSTFields == null || objGSTFields.Count <= 0)
                        {
                            objGSTFields = new List<GSTFieldsMapping>();
                        }
                        else
                        {
                            // iMasterType starts at -11 and keeps that value only when
                            // iShippingDetails is neither 0 nor 1. A value of 0 gives -1. A value
                            // of 1 gives iShipAddIsASeperateMaster when it is 0 or more, and -1
                            // otherwise. For example, iShippingDetails 1 with a separate master of
                            // 7 gives 7. Only the details-type-8 branch reads this value.
                            int iMasterType = -11;

                            if (_GSTPref.iShippingDetails == 0)
                            {
                                iMasterType = -1;
                            }
                            else if (_GSTPref.iShippingDetails == 1)
                            {
                                if (_GSTPref.iShipAddIsASeperateMaster > -1)
                                {
                                    iMasterType = _GSTPref.iShipAddIsASeperateMaster;
                                }
                                else
                                {
                                    iMasterType = -1;
                                }
                            }

                            // Details type 1 keeps only Customer, Vendor or Account fields whose
                            // sColumn is "1".
                            if (iEInvoiceDetailsType == 1)
                            {
                                objGSTFields = objGSTFields.Where(x => (x.sFocusFieldName == "Customer" || x.sFocusFieldName == "Vendor" || x.sFocusFieldName == "Account") && x.sColumn == "1").ToList();


                                // With no cached type-1 entry, master types 1 and 2 are both
                                // fetched, and each non-empty result is cached. An empty result is
                                // not cached, so the next call fetches it again. The type-2 list
                                // is only cached here and is not bound to the grid.
                                if (lstFMasterFields.Where(x => x.iMasterType == 1).Count() <= 0)
                                {
                                    objMasterFields = _BLEInvoice.GetMasterFields(iCompId, 1);
                                    if (objMasterFields == null || objMasterFields.Count <= 0)
                                    {
                                        objMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields { iMasterType = 1, MFields = objMasterFields });
                                    }

                                    List<GSTFieldsMapping> objMasterFields12 = _BLEInvoice.GetMasterFields(iCompId, 2);
                                    if (objMasterFields12 == null || objMasterFields12.Count <= 0)
                                    {
                                        objMasterFields12 = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields { iMasterType = 2, MFields = objMasterFields12 });
                                    }
                                }
                                else
                                {
                                    // Reuses the first cached master-type-1 entry instead of
                                    // calling _BLEInvoice again.
                                    objMasterFields = lstFMasterFields.Where(x => x.iMasterType == 1).ToList()[0].MFields;
                                }
                            }
                            else if (iEInvoiceDetailsType == 8)
                            {
                                // When iMasterType is -11, the filter is wider. It keeps the party
                                // fields with sColumn "1", plus any field whose sColumn is neither
                                // "2" nor "-3" and whose iHBSFM is not 5. Master type 1 fields are
                                // fetched here without being cached.
                                if (iMasterType == -11)
                                {
                                    objGSTFields = objGSTFields.Where(x => ((x.sFocusFieldName == "Customer" || x.sFocusFieldName == "Vendor" || x.sFocusFieldName == "Account") && x.sColumn == "1") || (x.sColumn != "2" && x.sColumn != "-3" && x.iHBSFM != 5)).ToList();

                                    objMasterFields = _BLEInvoice.GetMasterFields(iCompId, 1);
                                    if (objMasterFields == null || objMasterFields.Count <= 0)
                                    {
                                        objMasterFields = new List<GSTFieldsMapping>();
                                    }
                                }
                                else if (iMasterType > 0)
                                {
                                    objMasterFields = _BLEInvoice.GetMasterFields(iCompId, iMasterType);
                                    if (objMasterFields == null || objMasterFields.Count <= 0)
                                    {
                                        objMasterFields = new List<GSTFieldsMapping>();
                                    }
                                    else
                                    {
                                        lstFMasterFields.Add(new FMasterFields { iMasterType = iMasterType, MFields = objMasterFields });
                                    }
                                }

                                if (objMasterFields == null || objMasterFields.Count <= 0)
                                {
                                    objMasterFields = new List<GSTFieldsMapping>();
                                }
                            }
                            else if (iEInvoiceDetailsType == 2)
                            {
                                // Details types 2 and 3 both keep only fields whose iFieldPosition
                                // is 0.
                                objGSTFields = objGSTFields.Where(x => x.iFieldPosition == 0).ToList();
                            }
                            else if (iEInvoiceDetailsType == 3)
                            {
                                objGSTFields = objGSTFields.Where(x => x.iFieldPosition == 0).ToList();
                            }
                            else if (iEInvoiceDetailsType == 4 || iEInvoiceDetailsType == 5 || iEInvoiceDetailsType == 6 || iEInvoiceDetailsType == 7)
                            {
                                // Details types 4 to 7 drop fields whose sColumn is "-3". Any
                                // other details type keeps the full voucher list and gets no
                                // master fields.
                                objGSTFields = objGSTFields.Where(x => x.sColumn != "-3").ToList();
                            }
                        }
                    }

                    // In this layout, the e-invoice column is read-only: it shows sEInvoiceName
                    // and stores sEInvoiceColumn. The two columns after it are editable, store the
                    // chosen field's sColumn and display its sFocusFieldName.
                    cd = new GridColumnDetails { HeaderText = "E-Invoice Fields", DataPropertyname = "sEInvFieldName", Name = "sEInvFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "sEInvoiceColumn", DisplayMember = "sEInvoiceName", ComboDataSource = objeInv.ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                    cd = new GridColumnDetails { HeaderText = "Focus Fields", DataPropertyname = "sFocusFieldName", Name = "sFocusFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "sColumn", DisplayMember = "sFocusFieldName", ComboDataSource = objGSTFields.ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = false, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                    cd = new GridColumnDetails { HeaderText = "Additional Master Fields", DataPropertyname = "sFocusMasterFieldName", Name = "sFocusMasterFieldName", DataType = ColumnDataType.StringType, ColumnType = GridColumnType.ComboBox, ValueMember = "sColumn", DisplayMember = "sFocusFieldName", ComboDataSource = objMasterFields.ToArray(), ColumnAlignment = ColumnAlignment.Left, ReadOnly = false, Hidden = false, Width = 220 };
                    fgEInvoice.AddColumnToGrid(cd);
                }

                // A narrow, read-only, red checkbox column with no header text shows bMandatory
                // for each row.
                cd = new GridColumnDetails { HeaderText = "", DataPropertyname = "bMandatory", Name = "bMandatory", ColumnType = GridColumnType.CheckBox, ColumnAlignment = ColumnAlignment.Center, ReadOnly = true, Hidden = false, DataType = ColumnDataType.BooleanType, Color = new SolidColorBrush(Colors.Red), Width = 25 };
                fgEInvoice.AddColumnToGrid(cd);

                // Rows cannot be added, deleted or inserted, so the row count stays at the
                // GridRows value set below.
                fgEInvoice.AllowUserToAddRows = false;
                fgEInvoice.AllowUserToDeleteRows = false;
                fgEInvoice.CellSelection = true;
                fgEInvoice.RowHeaderVisible = true;
                fgEInvoice.ShowSerialNumber = true;
                fgEInvoice.ShowCheckBox = false;
                fgEInvoice.DonotAllowToInsertRow = true;


                fgEInvoice.AlternateRowsBackColor = Brushes.Beige;


                // This uses the same test as the column layout: the placeholder layout gets five
                // blank rows, and otherwise there is one row per matched e-invoice field.
                if (iVoucherType == 0 || iEInvoiceDetailsType == 0)
                {
                    fgEInvoice.GridRows = 5;
                }
                else
                {
                    fgEInvoice.GridRows = iRows;
                }
                // Binding comes after the columns and GridRows are set, so the rows are created
                // against the finished column list.
                fgEInvoice.DataBind();

                // CellLeave is attached only after binding, so the handler sees a fully built
                // grid.
                fgEInvoice.CellLeave += FgEInvoice_CellLeave;

            }
            catch (Exception ex)
            {
                // The exception message is logged with a timestamp and a fixed label, then shown
                // to the user. Because the columns were cleared at the start, a failure part-way
                // through can leave the grid partly built.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
