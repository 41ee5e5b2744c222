/*
 * Shows the records passed in by the caller in a popup grid and lets the user tick one row. On OK,
 * it resolves that row's vendor and product to master ids, creating the masters when asked, and
 * then closes. The constructor builds the grid columns and fills one row per record. For each
 * record it looks up vendor details by GSTIN and product details by HSN/SAC code. Ticking a row
 * clears every other tick, and reading the selection stops at the first ticked row, so the OK path
 * handles one record at a time. The chosen record, with its resolved ids, is left in
 * lstPostNAData, which otherwise stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using FControls;

using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndDataNotAvailableInAccts.xaml
    /// </summary>
    public partial class wndDataNotAvailableInAccts : FControls.FPopupWindow
    {
        #region Members
        /// <summary>
        /// Company id read once when the window is created, from the application-wide property bag;
        /// Convert.ToInt32 turns a missing (null) entry into 0. It scopes every master and
        /// vendor/product lookup below.
        /// </summary>
        private int iCompId = Convert.ToInt32( System.Windows.Application.Current.Properties["CompId"]);
        /// <summary>
        /// Shared error text that the business-layer calls fill through ref; after each call the
        /// code logs it only when it is non-empty.
        /// </summary>
        private string sError = string.Empty;
        private BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Converts the integer bill dates held in each record into the value shown in the date
        /// column.
        /// </summary>
        private BL_DateTime objBLDateTime = new BL_DateTime();
        /// <summary>
        /// Supplies the vendor and product lookups used while binding and the account/product
        /// master creation used on OK.
        /// </summary>
        private BLGSTR2 objBLGSTR2 = new BLGSTR2();
        /// <summary>
        /// Used on OK to find an existing master id by name in a named master table.
        /// </summary>
        private BL_General objBLGen = new BL_General();

        #endregion

        #region Properties
        /// <summary>
        /// Result read from the window: after construction it is an empty list, and only a
        /// successful OK replaces it with the single selected record.
        /// </summary>
        public List<GSTRDNAFields> lstPostNAData = new List<GSTRDNAFields>();
        #endregion

        #region Constructor
        /// <summary>
        /// Builds and fills the grid from the caller's records; the list itself is not kept
        /// afterwards.
        /// </summary>
        public wndDataNotAvailableInAccts(List<GSTRDNAFields> lstNADataAccounts)
        {
            try
            {
                InitializeComponent();
                lstPostNAData = lstNADataAccounts;
                // Binding runs while the field still points at the caller's list.
                BindDataNotAvailableInAccountsFGrid(lstPostNAData);
                // Replacing the field with a new empty list means Cancel, or closing the window
                // any other way, leaves no selection behind; only btnOK_Click fills it again.
                lstPostNAData = new List<GSTRDNAFields>();
            }
            catch (Exception ex)
            {
                // A failure during setup is logged and shown, but the window is still created with
                // whatever part of the grid was built.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] wndDataNotAvailableInAccts : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Resolves the ticked record's vendor id and product id, writes them into that record,
        /// stores it as the result and closes. For each of vendor and product it first uses an id
        /// found while binding, then looks the master up by name, and finally creates a master if
        /// the matching checkbox is ticked.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sVendorName = string.Empty;
                int iVendorId = 0;
                // Null means reading the grid threw, and an empty list means no row was ticked; in
                // both cases nothing happens and the window stays open.
                List<GSTRDNAFields> data = GetDataNotAvailableInAccounts();
                if (data != null)
                {
                    if (data.Count > 0)
                    {
                        // A vendor id greater than zero was already found by GSTIN while binding,
                        // so no lookup is needed.
                        if (data[0].iVendor > 0)
                        {
                            iVendorId = data[0].iVendor;
                        }
                        else
                        {
                            // The vendor name shown in the grid is preferred; the GSTIN is the
                            // fallback key. If both are empty, no lookup is made and the id stays
                            // 0.
                            if (!string.IsNullOrEmpty(data[0].CustomerVendor))
                            {
                                sVendorName = data[0].CustomerVendor;
                            }
                            else if (!string.IsNullOrEmpty(data[0].GSTIN))
                            {
                                sVendorName = data[0].GSTIN;
                            }

                            if (!string.IsNullOrEmpty(sVendorName))
                            {
                                // Looks the name up in the account master table of the current
                                // company.
                                iVendorId = objBLGen.GetMasterId(iCompId, "vmCore_Account", sVendorName, ref sError);
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] btnOK_Click : Account GetMasterId - " + sError);
                                }
                                // Creation happens only when the lookup gives no positive id and
                                // the user ticked "create vendor". Example: a row with only a
                                // GSTIN, no matching account and the box unticked ends with
                                // iVendor = 0.
                                if (iVendorId <= 0)
                                {
                                    if (chkCreateVendor.IsChecked.Value)
                                    {
                                        // The business type is passed along with the name or GSTIN
                                        // chosen above.
                                        iVendorId = objBLGSTR2.CreateAccountMasterUsingGSTIN(sVendorName, data[0].BusinessType, ref sError);
                                        if (!string.IsNullOrEmpty(sError))
                                        {
                                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] btnOK_Click : CreateAccountMasterUsingGSTIN - " + sError);
                                        }
                                    }
                                }
                            }
                            // Written back even when it is 0 or negative, so the caller sees that
                            // no vendor was resolved.
                            data[0].iVendor = iVendorId;
                        }

                        // The same three-step resolution is repeated for the product. The
                        // iVendorId variable is reused here to hold the product id.
                        if (data[0].iProduct > 0)
                        {
                            iVendorId = data[0].iProduct;
                        }
                        else
                        {
                            // The vendor step leaves its name and id in these variables. Without
                            // this reset, a row with neither Item nor HSN/SAC would have the
                            // vendor's id stored as its product.
                            sVendorName = string.Empty;
                            iVendorId = 0;
                            // The product name shown in the grid is preferred; the HSN/SAC code is
                            // the fallback key.
                            if (!string.IsNullOrEmpty(data[0].Item))
                            {
                                sVendorName = data[0].Item;
                            }
                            else if (!string.IsNullOrEmpty(data[0].HSNSAC))
                            {
                                sVendorName = data[0].HSNSAC;
                            }

                            if (!string.IsNullOrEmpty(sVendorName))
                            {
                                // Looks the name or code up in the product master table of the
                                // current company.
                                iVendorId = objBLGen.GetMasterId(iCompId, "vmCore_Product", sVendorName, ref sError);
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] btnOK_Click : Product GetMasterId - " + sError);
                                }
                                if (iVendorId <= 0)
                                {
                                    // A product master is created only when the lookup fails and
                                    // the user ticked "create HSN/SAC".
                                    if (chkCreateHSNSAC.IsChecked.Value)
                                    {
                                        iVendorId = objBLGSTR2.CreateProductMasterUsingHSNSAC(sVendorName, ref sError);
                                        if (!string.IsNullOrEmpty(sError))
                                        {
                                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] btnOK_Click : CreateProductMasterUsingHSNSAC - " + sError);
                                        }
                                    }
                                }
                            }
                            // As with the vendor, 0 or a negative id is written back when nothing
                            // was resolved.
                            data[0].iProduct = iVendorId;
                        }

                        // Only a record that reached this point becomes the window's result.
                        lstPostNAData = data;
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] btnOK_Click : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching lstPostNAData, which is still the empty list set in the
            // constructor.
            this.Close();
        }

        #endregion

        #region Functions
        /// <summary>
        /// Defines every grid column, its formatting and grid behaviour, then binds the grid and
        /// hooks the single-selection handler. The Name/DataPropertyname strings are the keys that
        /// the binding and read-back code pass to SetCellText and GetText, so they must match
        /// exactly.
        /// </summary>
        private void CreateColumnsForDataNotAvailableInAcctsFGrid()
        {
            try
            {
                //Clear Grid
                fgDataNotAvailableInAccts.Columns.Clear();

                GridColumnDetails columnDetails = null;

                //bSelection
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Select",
                    DataPropertyname = "bSelection",
                    Name = "bSelection",
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    ColumnType = FControls.GridColumnType.CheckBox,
                    DataType = ColumnDataType.BOOLEAN,
                    Width = 50
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //iDNAId
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "iDNAId",
                    DataPropertyname = "iDNAId",
                    Name = "iDNAId",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.INTEGER,
                    Width = 50
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);


                //sBillNo
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Bill No",
                    DataPropertyname = "sBillNo",
                    Name = "sBillNo",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Width = 150
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //iBillDate
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "BillDate",
                    DataPropertyname = "iBillDate",
                    Name = "iBillDate",
                    ColumnType = FControls.GridColumnType.DatePicker,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.INTEGER,
                    ReadOnly = true,
                    Width = 120
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //sVendorName
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Vendor Name",
                    DataPropertyname = "sVendorName",
                    Name = "sVendorName",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Width = 180
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //sGSTIN
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "GSTIN",
                    DataPropertyname = "sGSTIN",
                    Name = "sGSTIN",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Width = 180
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //sBusinessType
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Business Type",
                    DataPropertyname = "sBusinessType",
                    Name = "sBusinessType",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 80
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //sProductName
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Product Name",
                    DataPropertyname = "sProductName",
                    Name = "sProductName",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Width = 180
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //sHSNCode
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "HSN Code",
                    DataPropertyname = "sHSNCode",
                    Name = "sHSNCode",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    DataType = ColumnDataType.STRING,
                    ReadOnly = true,
                    Width = 180
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fInvValue
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Value",
                    DataPropertyname = "fInvValue",
                    Name = "fInvValue",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fCGST
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "CGST",
                    DataPropertyname = "fCGST",
                    Name = "fCGST",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fSGST
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "SGST",
                    DataPropertyname = "fSGST",
                    Name = "fSGST",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fIGST
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "IGST",
                    DataPropertyname = "fIGST",
                    Name = "fIGST",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fCess
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "Cess",
                    DataPropertyname = "fCess",
                    Name = "fCess",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //fTaxableValue
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "TaxableValue",
                    DataPropertyname = "fTaxableValue",
                    Name = "fTaxableValue",
                    ColumnType = FControls.GridColumnType.Amount,
                    ColumnAlignment = ColumnAlignment.ALIGN_RIGHT,
                    DataType = ColumnDataType.DECIMAL,
                    Width = 120,
                    ReadOnly = true,
                    Hidden = true
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //iDNABodyId
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "iDNABodyId",
                    DataPropertyname = "iDNABodyId",
                    Name = "iDNABodyId",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.INTEGER,
                    Width = 50
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //iVendor
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "iVendor",
                    DataPropertyname = "iVendor",
                    Name = "iVendor",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.INTEGER,
                    Width = 50
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                //iProduct
                columnDetails = new GridColumnDetails()
                {
                    HeaderText = "iProduct",
                    DataPropertyname = "iProduct",
                    Name = "iProduct",
                    ColumnType = FControls.GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.ALIGN_CENTER,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.INTEGER,
                    Width = 50
                };
                fgDataNotAvailableInAccts.AddColumnToGrid(columnDetails);

                // Users can't delete or insert rows.
                fgDataNotAvailableInAccts.AllowUserToAddRows = true;
                fgDataNotAvailableInAccts.AllowUserToDeleteRows = false;
                fgDataNotAvailableInAccts.CellSelection = true;
                fgDataNotAvailableInAccts.RowHeaderVisible = true;
                fgDataNotAvailableInAccts.ShowSerialNumber = true;
                fgDataNotAvailableInAccts.ShowCheckBox = true;
                fgDataNotAvailableInAccts.DonotAllowToInsertRow = true;
                fgDataNotAvailableInAccts.AlternateRowsBackColor = Brushes.Beige;
                // The binding loop relies on this count: items at indexes 0 to 13 are written into
                // existing rows, and a row is appended for each item from index 14 on.
                fgDataNotAvailableInAccts.GridRows = 15;

                //Databind
                fgDataNotAvailableInAccts.DataBind();

                // Attached after DataBind, once per call of this method.
                fgDataNotAvailableInAccts.CheckedChanged += new FGrid.CheckedChangedEventHandler(FgDataNotAvailableInAccts_CheckedChanged);
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] CreateColumnsForDataNotAvailableInAcctsFGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Enforces a single ticked row by clearing the checkbox on every row except the one that
        /// changed. The changed row itself is left as the user set it.
        /// </summary>
        private void FgDataNotAvailableInAccts_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                // Example: ticking row 3 with 15 grid rows sets bSelection to 0 on rows 0–2 and
                // 4–14.
                for (int i = 0; i < fgDataNotAvailableInAccts.GridRows; i++)
                {
                    if (i != iRowIndex)
                    {
                        fgDataNotAvailableInAccts.SetCellText(i, "bSelection", 0);
                    }
                }
                // Focus is returned to the grid after the cells are rewritten.
                fgDataNotAvailableInAccts.Focus();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] FgDataNotAvailableInAccts_CheckedChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// Creates the columns and then writes each record into the grid row with the same index.
        /// Vendor and product display fields are filled from lookups rather than from the record.
        /// </summary>
        private void BindDataNotAvailableInAccountsFGrid(List<GSTRDNAFields> lstNADataAccounts)
        {
            try
            {
                // Columns are always built first, so a null or empty list still leaves an empty,
                // usable grid.
                CreateColumnsForDataNotAvailableInAcctsFGrid();
                if (lstNADataAccounts != null)
                {
                    if (lstNADataAccounts.Count > 0)
                    {
                        for (int i = 0; i < lstNADataAccounts.Count; i++)
                        {
                            // Example: with 16 records, indexes 0–13 use existing rows, and a row
                            // is appended before writing index 14 and again before index 15.
                            if( i > 13)
                            {
                                fgDataNotAvailableInAccts.AddRowToGrid();
                            }

                            fgDataNotAvailableInAccts.SetCellText(i, "iDNAId", lstNADataAccounts[i].iDNAId.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "sBillNo", lstNADataAccounts[i].sBillNo);

                            // The stored bill date is narrowed to int before conversion.
                            fgDataNotAvailableInAccts.SetCellText(i, "iBillDate", objBLDateTime.IntToDate(Convert.ToInt32(lstNADataAccounts[i].iBillDate)));

                            fgDataNotAvailableInAccts.SetCellText(i, "sGSTIN", lstNADataAccounts[i].GSTIN);

                            fgDataNotAvailableInAccts.SetCellText(i, "sHSNCode", lstNADataAccounts[i].HSNSAC);

                            // Records with a GSTIN get vendor name, vendor id and business type
                            // from the first match the vendor lookup returns; with no match, those
                            // cells stay empty.
                            if (lstNADataAccounts[i].GSTIN != "")
                            {
                            List<GSTR2DNAVendorDetails> vendorNames = objBLGSTR2.GetVendorData(iCompId, lstNADataAccounts[i].GSTIN, ref sError);
                                if (vendorNames.Count() > 0)
                                {
                                    fgDataNotAvailableInAccts.SetCellText(i, "sVendorName", vendorNames[0].sMasterName);
                                    fgDataNotAvailableInAccts.SetCellText(i, "iVendor", vendorNames[0].iVendorId);
                                    fgDataNotAvailableInAccts.SetCellText(i, "sBusinessType", vendorNames[0].sBusinessType);
                                }
                            }

                            // Records with an HSN/SAC code get the product name and id from the
                            // first match; the other rows leave them empty.
                            if (lstNADataAccounts[i].HSNSAC != "")
                            {
                                List<GSTR2DNAProductDetails> productNames = objBLGSTR2.GetProductData(iCompId, lstNADataAccounts[i].HSNSAC, ref sError);
                                if (productNames.Count() > 0)
                                {
                                    fgDataNotAvailableInAccts.SetCellText(i, "sProductName", productNames[0].sMasterName);
                                    fgDataNotAvailableInAccts.SetCellText(i, "iProduct", productNames[0].iProductId);
                                }
                            }

                            // Amounts are written as text and parsed back with Convert.ToDecimal
                            // when the row is read.
                            fgDataNotAvailableInAccts.SetCellText(i, "fInvValue", lstNADataAccounts[i].InvValue.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "fTaxableValue", lstNADataAccounts[i].TaxableValue.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "fCGST", lstNADataAccounts[i].CGST.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "fSGST", lstNADataAccounts[i].SGST.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "fIGST", lstNADataAccounts[i].IGST.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "fCess", lstNADataAccounts[i].Cess.ToString());

                            fgDataNotAvailableInAccts.SetCellText(i, "iDNABodyId", lstNADataAccounts[i].iDNABodyId.ToString());
                        }
                    }
                }
                else
                {
                    // Logs whatever sError holds at this point, then leaves the grid with columns
                    // only.
                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] BindDataNotAvailableInAccountsFGrid : BindData - " + sError);
                    return;
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] BindDataNotAvailableInAccountsFGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the first ticked grid row back into a new record, so the list holds at most one
        /// item. It returns an empty list when nothing is ticked, after telling the user, and null
        /// when reading throws.
        /// </summary>
        private List<GSTRDNAFields> GetDataNotAvailableInAccounts()
        {
            List<GSTRDNAFields> lstGSTRDNAItems = new List<GSTRDNAFields>();
            try
            {
                // A quick presence check that stops at the first tick, so the value is 0 or 1.
                int iChkCount = GetFGridCheckBoxCheckedCount("bSelection", fgDataNotAvailableInAccts);
                if (iChkCount == 0)
                {
                    FControls.FMessageBox.Show("Check atleast one checkbox in Grid.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    for (int i = 0; i < fgDataNotAvailableInAccts.GridRows; i++)
                    {
                        // Only a value that converts to 1 counts as ticked here, while
                        // GetFGridCheckBoxCheckedCount matches the text "true".
                        if (Convert.ToInt32(fgDataNotAvailableInAccts.GetText(i, "bSelection")) == 1)
                        {
                            lstGSTRDNAItems.Add(new GSTRDNAFields()
                            {
                                iDNAId = Convert.ToInt32(fgDataNotAvailableInAccts.GetText(i, "iDNAId")),
                                sBillNo = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sBillNo")),
                                iBillDate = (Int64)fgDataNotAvailableInAccts.GetValue(i, "iBillDate"),
                                CustomerVendor = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sVendorName")),
                                GSTIN = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sGSTIN")),
                                BusinessType = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sBusinessType")),
                                Item = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sProductName")),
                                HSNSAC = Convert.ToString(fgDataNotAvailableInAccts.GetText(i, "sHSNCode")),
                                InvValue = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fInvValue")),
                                TaxableValue = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fTaxableValue")),
                                CGST = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fCGST")),
                                SGST = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fSGST")),
                                IGST = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fIGST")),
                                Cess = Convert.ToDecimal(fgDataNotAvailableInAccts.GetText(i, "fCess")),
                                iDNABodyId = Convert.ToInt32(fgDataNotAvailableInAccts.GetText(i, "iDNABodyId")),
                                iVendor = Convert.ToInt32(fgDataNotAvailableInAccts.GetText(i, "iVendor")),
                                iProduct = Convert.ToInt32(fgDataNotAvailableInAccts.GetText(i, "iProduct"))
                            });
                            // Stops at the first ticked row, so any later ticks are ignored.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndDataNotAvailableInAccts] GetDataNotAvailableInAccounts : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Null signals a read failure to btnOK_Click, which then does nothing.
                return null;
            }
            return lstGSTRDNAItems;
        }

        /// <summary>
        /// Returns 1 as soon as any row's cell text equals "true" in any letter case, otherwise 0;
        /// it never counts past one. Convert.ToString turns a null cell into an empty string, so
        /// ToLower is not called on null.
        /// </summary>
        private int GetFGridCheckBoxCheckedCount(string dataPropertyName, FControls.FGrid fGrid)
        {
            int iCheckedCount = 0;
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                string sValue = Convert.ToString(fGrid.GetText(i, dataPropertyName));
                if (sValue.ToLower().Equals("true"))
                {
                    iCheckedCount += 1;
                    break;
                }
            }
            return iCheckedCount;
        }
        #endregion
    }
}
