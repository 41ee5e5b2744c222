/*
 * Builds the bulk e-invoice screen as a WPF Grid. The constructor sets up the customer picker,
 * fills the IRN status and voucher type combos, defines the FGrid columns, loads GST preferences
 * and e-way bill settings, and adds the toolbar buttons, in that order. The preferences loaded
 * into objPref decide whether the multi-entity tag picker is shown, and BindOptTags reads
 * objPref.iTag, so it runs only after they load. The e-way bill settings set the API panel's
 * visibility and iExpImpPointPIN. While chkEWBeInvoice is ticked, a checked-change handler clears
 * the Select box on rows that cannot carry an e-way bill, using hidden grid columns and a pair
 * counter to limit repeated messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Models.EWayBill;
using FControls;
using System.Windows.Controls;
using DradeVel.UI;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdBulkEInvoice.xaml
    /// </summary>
    public partial class grdBulkEInvoice : Grid
    {

        /// <summary>
        /// Company id, read once from the application property bag when the grid is constructed.
        /// Convert.ToInt32 turns a missing (null) entry into 0, and that value is passed to every
        /// preference lookup below.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BLEInvoice _BLEInvoice = new BLEInvoice();
        BL_Registry objBLreg = new BL_Registry();
        BLPreferences objBLPref = new BLPreferences();

        GSTPreferences objTagPref = new GSTPreferences();
        BussinessEntities objBE = new BussinessEntities();

        List<IDNameTag> lstVouchers = new List<IDNameTag>();
        /// <summary>
        /// Replaced in the constructor by the preferences loaded for the company and year.
        /// BindOptTags reads its iTag, so it must be called only after that load.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();
        BL_General objBLGen = new BL_General();
        BL_DateTime objDt = new BL_DateTime();
        List<IDName> lstEWayBillVouchers = new List<IDName>();
        List<EWayBillExcelJSON> lstEWayBillExcelJSONData = new List<EWayBillExcelJSON>();
        List<EWayBillExcelJSON> lstUpdateGridData = new List<EWayBillExcelJSON>();
        BLEWaybill objBLEWaybill = new BLEWaybill();
        /// <summary>
        /// Starts as an empty instance and is replaced in the constructor by the stored e-way bill
        /// settings. If GetEWayBill returns null, this field becomes null, so readers must check it
        /// the way the constructor does.
        /// </summary>
        GSTEWayBill objGSTEWayBill = new GSTEWayBill();
        CheckBox chkE = null;
        string sReturnsName = string.Empty;
        string sTagMasterIds = string.Empty;
        int iMultiTag = -1;
        private string sPrefGSTIN = string.Empty;

        bool bEWayBillCheck = false;
        /// <summary>
        /// Set by the checked-change handler to the iSId of the last row whose Select box it
        /// cleared.
        /// </summary>
        string sPrevId = string.Empty;
        string sPrevTrip = string.Empty;
        // company preference expImp pin
        int iExpImpPointPIN = -1;
        PrintEWB PrintObj = new PrintEWB();
        List<EWayBillExcelJSON> lstGridPrintData = new List<EWayBillExcelJSON>();
        List<EWayBillConsolidatePrint> lstGridPrintTripsheetData = new List<EWayBillConsolidatePrint>();

        int iPrintDoc = 0;
        bool bPrintPage = false;
        System.Windows.Forms.PrintDialog previewDlg = null;
        List<IDNameTag> lstEWBVTypes = new List<IDNameTag>();
        List<EInvoiceEWayBillPrint> lstEINVEWBPrint = new List<EInvoiceEWayBillPrint>();

        /// <summary>
        /// Counts CheckedChanged events in pairs: it is 1 after the first event and is reset to 0
        /// on the second, which the handler then treats as completing a pair.
        /// </summary>
        int iEven = 0;
        /// <summary>
        /// The last validation message shown by the checked-change handler. An identical message on
        /// the next qualifying event is not shown and this field is cleared instead, so the same
        /// text appears on alternate qualifying events.
        /// </summary>
        string sValidationMsg = string.Empty;

        /// <summary>
        /// Cancel reason choices keyed by ID. The ID 0 entry has an empty name and serves as a
        /// blank first choice.
        /// </summary>
        List<IDName> lstReasonC = new List<IDName>()
        {
            new IDName(){ ID = 0, Name = ""},
            new IDName(){ ID = 1, Name = "Duplicate"},
            new IDName(){ ID = 2, Name = "Data Entry Mistake"}
        };

        /// <summary>
        /// Sub type choices keyed by IDs 1 to 12, in ID order.
        /// </summary>
        List<IDName> lstSubType = new List<IDName>()
        {
            new IDName(){ ID = 1, Name = "Supply"},
            new IDName(){ ID = 2, Name = "Import"},
            new IDName(){ ID = 3, Name = "Export"},
            new IDName(){ ID = 4, Name = "Job Work"},
            new IDName(){ ID = 5, Name = "For Own Use"},
            new IDName(){ ID = 6, Name = "Job work Returns"},
            new IDName(){ ID = 7, Name = "Sales Return"},
            new IDName(){ ID = 8, Name = "Others"},
            new IDName(){ ID = 9, Name = "SKD/CKD/Lots"},
            new IDName(){ ID = 10, Name = "Line Sales"},
            new IDName(){ ID = 11, Name = "Recipient  Not Known"},
            new IDName(){ ID = 12, Name = "Exhibition or Fairs"}
        };

        /// <summary>
        /// Transport mode choices keyed by IDs 1 to 5.
        /// </summary>
        List<IDName> lstTransMode = new List<IDName>()
        {
            new IDName(){ ID = 1, Name = "Road"},
            new IDName(){ ID = 2, Name = "\tRail"},
            new IDName(){ ID = 3, Name = "\tAir"},
            new IDName(){ ID = 4, Name = "\tShip"},
            new IDName(){ ID = 5, Name = "\tinTransit"}
        };

        /// <summary>
        /// Overloaded Constructor for EditMode
        /// </summary>
        /// <param name="arrActionId"></param>
        /// <param name="sVersion"></param>
        public grdBulkEInvoice(int[] arrActionId, string sVersion)
        {
            // Must come first, so that the named XAML controls (foptCustomer, the combos,
            // fgBulkEInvoice, RBTabeWayBill) exist before the steps below configure them.
            InitializeComponent();

            // The customer picker reads from the account view. The filter keeps only non-group
            // accounts with iAccountType 5, 6 or 7, iTreeId 0, and an iStatus other than 1 or 5.
            foptCustomer.TableView = string.Format("vmCore_Account");
            foptCustomer.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iAccountType IN (5,6,7) and bGroup=0 and iTreeId = 0");
            // Runs before preferences load, because filling the combos depends only on iCompId.
            BindVoucherTypes();

            // The columns are built here, before the call to GetEWayBill below. Anything the
            // column builder reads from objGSTEWayBill therefore comes from the field's initial
            // instance.
            CreateColumnsForBulkEInvoiceFGrid();

            string sErrorDescription = string.Empty;

            // The same static year id is read again in BindOptTags and appended to the tag table
            // name.
            int iYearId = DradeVel.BL.GetiYearID.iYearID;

            // sErrorDescription is also passed by ref to GetEWayBill below. Only the value it
            // holds at the end of the constructor is logged.
            objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sErrorDescription);

            // The tag picker is enabled only when all three tests pass: GETFocus_CDID(false)
            // returns non-empty text, iCDId is above 0, and iTag is above -1 (so 0 is allowed).
            // Every other combination collapses both the picker and its label.
            if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
            {
                if (objPref.iCDId > 0 && objPref.iTag > -1)
                {
                    foptMultyEntiyTag.IsEnabled = true;
                    // If the tag lookup returns an empty list, the picker stays enabled without a
                    // table view being set by this code.
                    BindOptTags();
                }
                else
                {
                    // The label is collapsed together with the picker, so no caption is left
                    // standing alone.
                    foptMultyEntiyTag.IsEnabled = false;
                    foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                    lblMultyentity.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                foptMultyEntiyTag.IsEnabled = false;
                foptMultyEntiyTag.Visibility = Visibility.Collapsed;
                lblMultyentity.Visibility = Visibility.Collapsed;
            }

            // When the result is null, pnlAPI keeps its XAML visibility and iExpImpPointPIN stays
            // -1.
            objGSTEWayBill = objBLPref.GetEWayBill(iCompId, ref sErrorDescription);
            if (objGSTEWayBill != null)
            {
                // The PIN is copied only when iEWId is positive. A settings record with id 0
                // leaves the default of -1 in place.
                if(objGSTEWayBill.iEWId > 0)
                {
                    iExpImpPointPIN = objGSTEWayBill.iExpImpPointPIN;
                }
                // An iSendMsgType of 2 shows the API panel. Any other value collapses it.
                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    pnlAPI.Visibility = Visibility.Visible;
                }
                else
                {
                    pnlAPI.Visibility = Visibility.Collapsed;
                }
            }

            // Builds the toolbar with Generate, Print and Cancel disabled.
            InitializeRibbon();

            // Lookup errors are only logged here, not shown, and the screen still opens.
            if (!string.IsNullOrEmpty(sErrorDescription))
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdBulkEInvoice] grdBulkEInvoice -  " + sErrorDescription);
            }
        }

        /// <summary>
        /// Method to bind Voucher types
        /// </summary>
        private void BindVoucherTypes()
        {
            // Any exception is shown and logged, which can leave either combo unbound.
            try
            {
                // IRN status filter choices with IDs 0 to 3.
                List<IDName> lstGenerated = new List<IDName>()
                {
                    new IDName(){ID = 0,Name = "All"},
                    new IDName(){ ID = 1, Name = "Not Generated"},
                    new IDName(){ ID = 2, Name = "Generated"},
                    new IDName(){ ID = 3, Name = "Cancelled"}
                };

                if (lstGenerated.Count() > 0)
                {
                    fcboIRNStatus.ItemsSource = lstGenerated;
                    fcboIRNStatus.DisplayMemberPath = "Name";
                    fcboIRNStatus.SelectedValuePath = "ID";
                    fcboIRNStatus.SelectedIndex = -1;
                }
                // Selects the entry whose ID is 1 ("Not Generated") as the default, matched
                // through SelectedValuePath "ID".
                fcboIRNStatus.SelectedValue = 1;

                string sErrDescription = "";
                List<IDNameTag> cmbdata = new List<IDNameTag>();
                // Get distinct e-invoice voucher types.
                List<EInvoice> lsteInvoices = objBLPref.GetBulkEInvoiceMappingDetails(iCompId, ref sErrDescription);
                // A null result leaves cmbdata empty, which sends control to the error box below
                // instead of binding the combo.
                if (lsteInvoices!=null)
                {
                    // A blank Id 0 entry is added first as an empty choice.
                    cmbdata.Add(new IDNameTag() { Id = 0, Name = "", Tag = "" });
                    foreach (var item in lsteInvoices)
                    {
                        // Each mapping becomes Id = iVoucherType, with Tag holding iVType as text;
                        // Convert.ToString gives an empty string for null.
                        cmbdata.Add(new IDNameTag()
                        {
                            Id = Convert.ToInt32(item.iVoucherType),
                            Name = Convert.ToString(item.sVoucherName),
                            Tag = Convert.ToString(item.iVType)
                        });
                        // The list is re-sorted by Id after every add. OrderBy is stable, so the
                        // blank entry stays ahead of any other Id 0 entry. For example, ids 40 and
                        // then 12 give [0, 40] and then [0, 12, 40].
                        cmbdata = cmbdata.OrderBy(x => x.Id).ToList();
                    }
                }

                // binding combo.
                string sMsg = string.Empty;

                // With a non-null lookup result, the blank entry guarantees at least one item, so
                // the combo is bound even when there are no mappings.
                if (cmbdata.Count() > 0)
                {
                    fcboVoucherType.ItemsSource = cmbdata;
                    fcboVoucherType.DisplayMemberPath = "Name";
                    fcboVoucherType.SelectedValuePath = "Id";
                    // No voucher type is preselected.
                    fcboVoucherType.SelectedIndex = -1;

                }
                else
                {
                    // Reached only when the mapping lookup returned null.
                    FControls.FMessageBox.Show(sMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindVoucherTypes : " + ex.Message);
            }
        }
        /// <summary>
        /// method to bind tags
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                string sErrorDescription = string.Empty;

                // The same static year as the constructor. It is appended to the tag table name
                // below.
                int iYearId = DradeVel.BL.GetiYearID.iYearID;

                // objPref.iTag selects the tag master to read, so objPref must already hold the
                // loaded preferences.
                List<TagDetails> lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sErrorDescription);
                if (lstTagDetails != null)
                {
                    // An empty list changes nothing and shows no message.
                    if (lstTagDetails.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        // Only the first tag entry is used. The view name is the table name, an
                        // underscore and the year id; for example, table "T" and year 3 give
                        // "T_3".
                        foptMultyEntiyTag.TableView = string.Format(lstTagDetails[0].TableName + "_" + iYearId.ToString());
                        // Uses the same status exclusion as the customer picker (iStatus not 1 or
                        // 5) and keeps only iTreeId 0.
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = lstTagDetails[0].MasterName;
                    }
                }
                else
                {
                    // A null list is treated as a failure: the lookup's error text is logged and
                    // shown.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindOptTags : " + sErrorDescription);
                    FMessageBox.Show(sErrorDescription, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] BindOptTags : " + ex.Message);
            }
        }
        private void CreateColumnsForBulkEInvoiceFGrid()
        {
            try
            {
                // Clearing first makes a repeat call rebuild the columns rather than append
                // duplicates.
                fgBulkEInvoice.Columns.Clear();
                GridColumnDetails column = null;
                bool bIsAPI = false;

                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    bIsAPI = true;
                }

                // The Select checkbox column is frozen and is the only column not marked
                // read-only. Its Name "Select" is the key the checked-change handler reads and
                // resets.
                GridColumnDetails clmnState = new GridColumnDetails();
                clmnState.DataPropertyname = "Select";
                clmnState.HeaderText = "";
                clmnState.Name = "Select";
                clmnState.ColumnType = GridColumnType.CheckBox;
                clmnState.DataType = ColumnDataType.Bool;
                clmnState.ColumnAlignment = ColumnAlignment.Center;
                clmnState.Hidden = false;
                clmnState.ReadOnly = false;
                clmnState.Width = 35;
                clmnState.Frozen = true;
                fgBulkEInvoice.AddColumnToGrid(clmnState);

                // Hidden row id. The checked-change handler reads it by the name "iSId".
                column = new GridColumnDetails() 
                {
                    HeaderText = "Sl. No", DataPropertyname = "iSId",Name = "iSId",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Right,ReadOnly = true,
                    Hidden = true, DataType = ColumnDataType.Numeric, Width = 50
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Voucher Name", DataPropertyname = "sVoucherName", Name = "sVoucherName",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Supply Type", DataPropertyname = "sSupplyType", Name = "sSupplyType",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Voucher No", DataPropertyname = "sVoucherNo", Name = "sVoucherNo",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 150
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Voucher Date", DataPropertyname = "sVoucherDate", Name = "sVoucherDate",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Customer", DataPropertyname = "sCustomerName", Name = "sCustomerName",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Taxable Value", DataPropertyname = "dTaxableValue", Name = "dTaxableValue",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Right,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EWB Number", DataPropertyname = "sEWBNumber", Name = "sEWBNumber",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Ack No", DataPropertyname = "sAckNo", Name = "sAckNo",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "Ack Date", DataPropertyname = "AckDt", Name = "AckDt",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "IRN Number", DataPropertyname = "sIRNNumber", Name = "sIRNNumber",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EINV Cancel Date", DataPropertyname = "sEINVCancelDt", Name = "sEINVCancelDt",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,
                    Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EINV Cancel Reason", DataPropertyname = "sEINVReason", Name = "sEINVReason",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EWB Gen. Date", DataPropertyname = "EWBGenDt", Name = "EWBGenDt",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left,DataType = ColumnDataType.Text,
                    ReadOnly = true,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);


                column = new GridColumnDetails()
                {
                    HeaderText = "EWB Validupto Date", DataPropertyname = "EWBValiduptoDt", Name = "EWBValiduptoDt",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EWB Cancel Date", DataPropertyname = "EWBCancelDt", Name = "EWBCancelDt",
                    ColumnType = GridColumnType.Normal,
                    ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Text,
                    ReadOnly = true, Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                // From here on, the hidden columns carry per-row data. The handler looks up
                // EWBEnabled and ServiceItemsOnly by these Name strings, so renaming them breaks
                // its checks.
                column = new GridColumnDetails()
                {
                    HeaderText = "iHeaderId", DataPropertyname = "iHeaderId",Name = "iHeaderId",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Left, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 20
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "iVType", DataPropertyname = "iVType",Name = "iVType",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Left, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 20
                };
                fgBulkEInvoice.AddColumnToGrid(column);
                
                column = new GridColumnDetails()
                {
                    HeaderText = "VoucherType", DataPropertyname = "VoucherType",Name = "VoucherType",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Left, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true,TextLength = 50,Width = 120
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "TransactionType", DataPropertyname = "iTransactionType",Name = "iTransactionType",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Right, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                // A value of exactly "0" makes the handler clear this row's Select box while
                // chkEWBeInvoice is ticked.
                column = new GridColumnDetails()
                {
                    HeaderText = "EWBEnabled", DataPropertyname = "EWBEnabled",Name = "EWBEnabled",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Right, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "EWBDistance", DataPropertyname = "EWBDistance",Name = "EWBDistance",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Right, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                column = new GridColumnDetails()
                {
                    HeaderText = "NNEType", DataPropertyname = "NNEType",Name = "NNEType",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Right, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                // A value of "1" makes the handler clear this row's Select box when EWBEnabled is
                // not "0".
                column = new GridColumnDetails()
                {
                    HeaderText = "ServiceItemsOnly", DataPropertyname = "ServiceItemsOnly",Name = "ServiceItemsOnly",
                    ColumnType =GridColumnType.Normal,
                    ColumnAlignment =ColumnAlignment.Right, DataType =ColumnDataType.Text,
                    ReadOnly = true,Hidden = true, Width = 100
                };
                fgBulkEInvoice.AddColumnToGrid(column);

                fgBulkEInvoice.AllowUserToAddRows = true;
                fgBulkEInvoice.AllowUserToDeleteRows = false;
                fgBulkEInvoice.CellSelection = true;
                fgBulkEInvoice.RowHeaderVisible = true;
                fgBulkEInvoice.ShowSerialNumber = true;
                fgBulkEInvoice.ShowCheckBox = true;
                fgBulkEInvoice.DonotAllowToInsertRow = true;
                fgBulkEInvoice.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;
                fgBulkEInvoice.GridRows = Convert.ToInt32(18);
                // Binds after every column and setting is in place, so the grid is built with the
                // full column set.
                fgBulkEInvoice.DataBind();
                fgBulkEInvoice.Focus();

                // Removing the handler before adding it keeps a single subscription if this method
                // runs again. Otherwise each call would add another, and the handler would run
                // several times per change.
                fgBulkEInvoice.CheckedChanged -= new FGrid.CheckedChangedEventHandler(FgBulkEInvoice_CheckedChanged);
                fgBulkEInvoice.CheckedChanged += new FGrid.CheckedChangedEventHandler(FgBulkEInvoice_CheckedChanged);
                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Runs on each Select change. While chkEWBeInvoice is ticked, it unticks rows that have no
        /// e-way bill enabled or only service items, and it shows the matching message on events
        /// that complete a pair.
        /// </summary>
        private void FgBulkEInvoice_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            // Pair counter trace: the first event leaves iEven at 1 and iCount at 0. The second
            // event sets iCount to 2 and resets iEven to 0, which is the only case where the
            // checks below may show a message.
            int iCount = 0;
            iEven = iEven + 1;
            if (iEven % 2 == 0)
            {
                iCount = iEven;
                iEven = 0;
            }
            int iRowIndex = e.RowIndex;
            int iColIndex = e.ColumnIndex;
            string sID = Convert.ToString(fgBulkEInvoice.GetText(iRowIndex, "iSId"));
            // The Select cell text is compared with "false" case-insensitively, and an empty cell
            // counts as unticked as well. Any other text skips all the checks.
            string sCheckedData = Convert.ToString(fgBulkEInvoice.GetText(iRowIndex, "Select"));
            bool dispMessage = false;
            if (sCheckedData.ToLower().Equals("false") || string.IsNullOrEmpty(sCheckedData))
            {
                dispMessage = true;
                // IsChecked.Value throws InvalidOperationException if the checkbox is ever in the
                // null (indeterminate) state.
                if (chkEWBeInvoice.IsChecked.Value)
                {
                    string sEWBAvailable = Convert.ToString(fgBulkEInvoice.GetText(iRowIndex, "EWBEnabled"));
                    // Only the exact text "0" triggers this branch. Null, empty or other values
                    // fall through to the service-items check.
                    if (sEWBAvailable == "0")
                    {
                        if (dispMessage)
                        {
                            // On the first event of a pair, iCount is 0, so the box is cleared
                            // below without a message.
                            if (iEven % 2 == 0 && iCount == 2)
                            {
                                iEven = 0;
                                // Repeating the last message suppresses it and clears
                                // sValidationMsg. The first qualifying pair shows the text, the
                                // next identical one is silent, and the one after shows it again.
                                // A different message shows at once.
                                if (sValidationMsg != "e-Way Bill is not enbaled for selected invoice.")
                                {
                                    FControls.FMessageBox.Show("e-Way Bill is not enbaled for selected invoice.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    sValidationMsg = "e-Way Bill is not enbaled for selected invoice.";
                                }
                                else
                                    sValidationMsg = string.Empty;
                            }
                            // Select is reset to 0 whether or not a message was shown, so the row
                            // does not stay selected.
                            fgBulkEInvoice.SetCellText(iRowIndex, "Select", 0);
                            sPrevId = sID;
                        }
                    }
                    else if (Convert.ToString(fgBulkEInvoice.GetText(iRowIndex, "ServiceItemsOnly")) == "1")
                    {
                        if (dispMessage)
                        {
                            // The same pair and repeat rules as the branch above apply to this
                            // message.
                            if (iEven % 2 == 0 && iCount == 2)
                            {
                                iEven = 0;
                                if (sValidationMsg != "HSN code of at least one item should be of goods to generate e-Way Bill.")
                                {
                                    FControls.FMessageBox.Show("HSN code of at least one item should be of goods to generate e-Way Bill.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    sValidationMsg = "HSN code of at least one item should be of goods to generate e-Way Bill.";
                                }
                                else
                                    sValidationMsg = string.Empty;
                            }
                            // Clears the row's selection and records its id in sPrevId, as the
                            // branch above does.
                            fgBulkEInvoice.SetCellText(iRowIndex, "Select", 0);
                            sPrevId = sID;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Method to initialize EditWindow Ribbon
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iTab = 0;
                int iGroupPage = 0;

                // The returned tab index is passed to every group and button call that follows.
                iTab = RBTabeWayBill.AddTab("BulkEInvoice");

                // Each AddGroup call returns the index of the new group, which the next button is
                // placed in.
                iGroupPage = RBTabeWayBill.AddGroup("Refresh",1,1, false, iTab);
                // Button name strings such as "btnRefresh" are the keys that DisableButton uses
                // below.
                RBTabeWayBill.AddImageandTextButton("Refresh", "btnRefresh", iGroupPage, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 25, enumTextImageRelation.TextImage, false, false, iTab);

                iGroupPage = RBTabeWayBill.AddGroup("GenerateEInvoice", 1, 1, false, iTab);
                RBTabeWayBill.AddImageandTextButton("Generate e-Invoice", "btnGenerate", iGroupPage, "/DradeVel.BL;component/Images/Generate.png", 0, 0, 1, 1, 30, enumTextImageRelation.TextImage, false, false, iTab);

                iGroupPage = RBTabeWayBill.AddGroup("Print", 1, 1, false, iTab);
                RBTabeWayBill.AddImageandTextButton("Print e-Waybill", "btnPrint", iGroupPage, "/DradeVel.BL;component/Images/Generate.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextImage, false, false, iTab);

                iGroupPage = RBTabeWayBill.AddGroup("Cancel", 1, 1, false, iTab);
                RBTabeWayBill.AddImageandTextButton("Cancel", "btnCancel", iGroupPage, "/DradeVel.BL;component/Images/close.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextImage, false, false, iTab);

                iGroupPage = RBTabeWayBill.AddGroup("Close", 1, 2, false, iTab);
                RBTabeWayBill.AddImageandTextButton("Close", "btnClose", iGroupPage, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.TextImage, false, false, iTab);

                // Called after all groups and buttons are added, so every one of them moves into
                // the toolbar layout.
                RBTabeWayBill.ConvertToToolBar();
                RBTabeWayBill.Title = "  Bulk Generation of e-Invoice";
                // Generate, Print and Cancel start disabled, leaving Refresh and Close as the only
                // active buttons.
                RBTabeWayBill.DisableButton("btnGenerate");
                RBTabeWayBill.DisableButton("btnPrint");
                RBTabeWayBill.DisableButton("btnCancel");

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] InitializeRibbon : " + ex.Message);
            }
        }
    }
}
