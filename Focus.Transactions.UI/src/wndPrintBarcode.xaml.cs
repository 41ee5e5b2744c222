/*
 * Lets the user pick a barcode label layout for a transaction and then create, modify, preview or
 * print labels through the invoice designer window. The caller sets VoucherType, which configures
 * the layout picker's table, filter and remembered choice, and also sets TransactionData and,
 * optionally, TransactionIds before any button is used. There are three ways to get each row's
 * label count: the voucher quantity, a typed quantity, or an item-selection grid the user ticks.
 * CallWindow and PrintBarcode walk the transaction body in nearly the same way to build per-row
 * counts and a total. GetVoucherFields supplies the field groups the designer binds to. Pressing
 * Print with a layout selected stores that layout per company, user and voucher type in the user
 * favorites.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Common;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndPrintBarcode.xaml
    /// </summary>
    public partial class wndPrintBarcode : FPopupWindow
    {
        /// <summary>
        /// Set only through VoucherType. It serves as the designer's report ID, as part of the
        /// layout filter and as a key for the favorites entry.
        /// </summary>
        private int m_iVoucherType;
        /// <summary>
        /// Passed to the designer as CurrentRowIndex. It is assigned only here and in
        /// btnPreview_Click, where it is reset to 0.
        /// </summary>
        private int m_iCurrentRow = 0;

        /// <summary>
        /// Source of the body rows that drive label counts. In item-selection mode, Preview and
        /// Print replace its BodyData with the selected rows, so the object the caller passed in is
        /// changed.
        /// </summary>
        private Transaction m_objTransaction;
        /// <summary>
        /// Loaded by ReadRecentLayout and reused by SaveRecent, so a write keeps the entries of
        /// other companies, users and voucher types.
        /// </summary>
        private UserFavorites m_objFavorites = null;
        /// <summary>
        /// Rights passed to the constructor. They are forwarded to the designer and voucher-layout
        /// windows this class creates.
        /// </summary>
        private int[] m_arrRights;
        /// <summary>
        /// Column indexes of the item-selection grid. They must match the order in which
        /// BindHeaderItesmSelection adds the columns: select checkbox, product, quantity.
        /// </summary>
        private const int SELECT_COLUMN = 0;
        private const int PRODCUCT_ID = 1;
        private const int PRODUCT_QTY = 2;
        /// <summary>
        /// Set by the caller. PrintBarcode only uses it to stop when an empty array was given; when
        /// it is null, printing goes ahead.
        /// </summary>
        private int[] m_arrTranIds;

        public wndPrintBarcode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the rights, applies them to the buttons, then adds the grid columns. The
        /// parameterless constructor skips both steps, so buttons keep their XAML state and the
        /// grid has no columns.
        /// </summary>
        public wndPrintBarcode(int[] arrActions)
            : this()
        {
            m_arrRights = arrActions;

            ImplementSecurity(arrActions);
            BindHeaderItesmSelection();
        }

        /// <summary>
        /// A null array leaves every control as designed; no restriction is applied.
        /// </summary>
        public void ImplementSecurity(int[] arrActions)
        {
            // IT user has all rights
            if(arrActions !=null ) 
            {
                // Users with ID 1 or below skip all restrictions. Higher IDs go through the
                // permission check and the action loop.
                if( CurrentData.get().UserId > 1 )
                { 
                    // First call Design security then for other rights
                    RDDefault oRDDefault = new RDDefault();
                    // Passed by ref, so the permission check may rewrite the action list before
                    // the loop below reads it.
                    oRDDefault.CheckInvoiceDesignerPermission(GlobalPref.CDID, ref arrActions);
                    // all default disable and enable with security definition
                    m_optLayout.IsEnabled = false;
                    btnPrint.IsEnabled = false;
                    btnCreate.IsEnabled = false;
                    btnModify.IsEnabled = false;
                    for (int iRow = 0; iRow < arrActions.Length; iRow++)
                    {
                        switch (arrActions[iRow])
                        {
                            
                            // Any of these three actions enables creating, printing and choosing a
                            // layout, but not modifying one.
                            case (int)MenuActions.FULL_ACCESS:
                            case (int)MenuActions.PRINT_DESIGNER:
                            case (int)MenuActions.TALLY_PRIME:
                                btnCreate.IsEnabled = true;
                                btnPrint.IsEnabled = true;
                                m_optLayout.IsEnabled = true;
                                break;
                            case (int)MenuActions.DESIGN_MODIFY:
                                btnCreate.IsEnabled = true;
                                btnModify.IsEnabled = true;
                                break;
                        }
                    }
                }
            }
        }

        public int VoucherType
        {
            set
            {
                m_iVoucherType = value;
                
                // The layout table name gets a company-specific suffix, so each company reads its
                // own layout table.
                m_optLayout.TableView = String.Format("cCore_InvoiceLayout{0}", FConvert.GetSuffix(CurrentData.@get().CompanyId)); 
                // Limits the picker to layouts whose report ID equals this voucher type, in the
                // invoice module, with sub report 1. These are the same values later given to the
                // designer as ReportID, ModuleType and SubReportID.
                m_optLayout.Filter = string.Format("iReportId = {0} AND iModule = {1} AND iSubReportId = 1", m_iVoucherType, (byte)Module.INVOICE);
                // Preselects the layout last printed for this company, user and voucher type, or
                // -1 when none is stored.
                m_optLayout.SelectedID = ReadRecentLayout(m_iVoucherType);
            }   
        }
       
        /// <summary>
        /// May stay null; CallWindow and PrintBarcode check for null before using it.
        /// </summary>
        public Transaction TransactionData
        {
            set
            {
               m_objTransaction = value;
            }
        }
        /// <summary>
        /// Opens the designer for a new layout; no layout needs to be selected, and no label counts
        /// are built.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            CallWindow(ClickButton.New);
        }



        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // With no layout selected, the click does nothing and shows no message.
            if (m_optLayout.SelectedID > 0)
            {
                CallWindow(ClickButton.Modify);
            }
        }

        /// <summary>
        /// Preview needs a selected layout. It restarts at the first row each time.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            txtblkErrormsg.Visibility= System.Windows.Visibility.Hidden;
            if (m_optLayout.SelectedID > 0)
            {
                m_iCurrentRow = 0;
                CallWindow(ClickButton.Preview);
            }
            else
            {
                txtblkErrormsg.Visibility= System.Windows.Visibility.Visible;
                txtblkErrormsg.Text = "Please select any Layout !";
            }
        }

        /// <summary>
        /// SaveRecent runs after PrintBarcode returns, whether or not anything was actually
        /// printed. The popup closes afterwards.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
             txtblkErrormsg.Visibility = System.Windows.Visibility.Hidden;
            if (m_optLayout.SelectedID > 0)
            {
                PrintBarcode();
                SaveRecent();
                Close();
            }
            else
            {
                txtblkErrormsg.Visibility = System.Windows.Visibility.Visible;
                txtblkErrormsg.Text = "Please select any Layout !";
            }
        }

        public int[] TransactionIds
        {
            set
            {
                m_arrTranIds = value;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            
            Close();
       
        }



        #region Private Methods

        /// <summary>
        /// Closes this popup first, then sets up the designer and shows it modally. For New, only
        /// the transaction, field groups and report identifiers are set. For Modify and Preview,
        /// the selected layout is loaded and per-row label counts and a total are built from the
        /// transaction body using the chosen quantity mode.
        /// </summary>
        private void CallWindow(ClickButton oEvent)
        {
            Close();

            int iRow = 0;
            int iTotal = 0;
            decimal dcInputQty = 0;

            List<int> lstTotal = null;

            // Filled only for Preview, and then replaces the transaction body so the preview shows
            // just the ticked rows.
            List<TransBody> lstTransBody = new List<TransBody>();
            Focus.Printing.UI.wndInvoiceDesigner oWndInvoice = new Focus.Printing.UI.wndInvoiceDesigner(m_arrRights);
            
            if (m_objTransaction != null)
            {
                oWndInvoice.TranData = m_objTransaction;
            }
            // Built here for the New case. It is rebuilt below after the body may have been
            // narrowed, so field values follow the selected rows.
            oWndInvoice.HeaderGroups = GetVoucherFields();
            oWndInvoice.ReportType = ReportList.INVOICE_REPORT;
            oWndInvoice.ReportID = m_iVoucherType;
            oWndInvoice.SubReportID = 1;
            oWndInvoice.ModuleType = Module.INVOICE;
            // If window is not DESIGN just load layout
            if (oEvent != ClickButton.New)
            {
                oWndInvoice.Layout = new ComboData(m_optLayout.SelectedID, m_optLayout.Text);

                // Load layout
                oWndInvoice.LoadLayout(true, false);

                if (m_objTransaction != null)
                {
                    lstTotal = new List<int>();

                    // Starts at -1 so the first body row with sales data maps to grid row 0.
                    int iGridRow = -1;
                    for (iRow = 0; iRow < m_objTransaction.BodyData.Length; iRow++)
                    {
                        dcInputQty = 0;
                        // Incremented before the item filter, so any row with sales data takes a
                        // grid slot even when it gets no label count.
                        if (m_objTransaction.BodyData[iRow].Sales != null) iGridRow++;

                        // Only top-level item rows with sales data get a label count. Rows with
                        // MainBodyId > 0 fall to the else branch.
                        if (m_objTransaction.BodyData[iRow].Sales != null && m_objTransaction.BodyData[iRow].RowType == _RowType.ITEM && m_objTransaction.BodyData[iRow].MainBodyId <= 0)
                        {
                            // Voucher mode uses the absolute quantity, so a row with quantity -3
                            // gives 3 labels. In manual mode, text that fails to parse leaves 0,
                            // which becomes 1 below.
                            if (rdoFVoucher.IsChecked == true) dcInputQty = Math.Abs(Convert.ToDecimal(m_objTransaction.BodyData[iRow].Sales.Quantity));
                            else if (rdoFManual.IsChecked == true) decimal.TryParse(txtInputQty.Text, out dcInputQty);
                            else
                            {
                                // In Item Selection mode, iGridRow counts only body rows with
                                // sales data, matching how the grid was filled; rows not
                                // ticked are skipped and add no label count.
                                if (Convert.ToString(fgrdItemSeletion.GetText(iGridRow, SELECT_COLUMN)) != "True") continue;

                                // The quantity comes from the grid cell, so the user can edit it
                                // before previewing.
                                dcInputQty = Convert.ToDecimal(fgrdItemSeletion.GetText(iGridRow, PRODUCT_QTY));

                                // The ticked top-level row is kept for the narrowed preview body.
                                if (oEvent == ClickButton.Preview) lstTransBody.Add(m_objTransaction.BodyData[iRow]);
                            }

                            // Zero or negative counts become 1, so every counted row prints at
                            // least one label.
                            dcInputQty = dcInputQty <= 0 ? 1 : dcInputQty;
                            // Convert.ToInt32 rounds a decimal to the nearest integer, with halves
                            // going to the even value. For example, quantities 2.5, 0 and 3.5 give
                            // counts 2, 1 and 4, for a total of 7.
                            iTotal += Convert.ToInt32(dcInputQty);

                            // One entry per counted row, in body order. Unticked rows and non-item
                            // rows add nothing.
                            lstTotal.Add(Convert.ToInt32(dcInputQty));
                        }
                        else if (m_objTransaction.BodyData[iRow].MainBodyId > 0 && oEvent == ClickButton.Preview)
                        {
                            // For Serial items
                            if (rdoFItemSelection.IsChecked == true)
                                lstTransBody.Add(m_objTransaction.BodyData[iRow]);

                        }
                    }

                    // The body is replaced only when something was collected. Otherwise the full
                    // body is kept.
                    if (oEvent == ClickButton.Preview && rdoFItemSelection.IsChecked == true && lstTransBody.Count > 0)
                        m_objTransaction.BodyData = lstTransBody.ToArray();       // Assign selected items

                    oWndInvoice.TranData = m_objTransaction;
                    oWndInvoice.HeaderGroups = GetVoucherFields();
                    // The per-row counts and their sum go to the designer together, so both must
                    // come from the same loop.
                    oWndInvoice.TotalLabels = lstTotal.ToArray();
                    oWndInvoice.TotalLabel = iTotal;
                    oWndInvoice.CurrentRowIndex = m_iCurrentRow;
                }
            }

            // New and Modify keep the designer's default display type.
            if (oEvent == ClickButton.Preview) oWndInvoice.DisplayType = DisplayWindow.PREVIEW;

            oWndInvoice.IsBarcodePrint = true;
            
            
            
            oWndInvoice.ShowDialog();
        }

        /// <summary>
        /// Walks the body like CallWindow, but always loads the selected layout, collects ticked
        /// rows whatever the event, and passes the spooling choice. It then fires the designer's
        /// print-barcode event without showing the window. With no transaction set, it loads the
        /// layout and stops.
        /// </summary>
        private void PrintBarcode()
        {
            int iRow = 0;
            int iTotal = 0;
            decimal dcInputQty = 0;

            List<int> lstTotal = null;


            Focus.Printing.UI.wndInvoiceDesigner oWndInvoice = new Focus.Printing.UI.wndInvoiceDesigner(m_arrRights);
           
            
            oWndInvoice.ReportType = ReportList.INVOICE_REPORT;
            oWndInvoice.ReportID = m_iVoucherType;
            oWndInvoice.SubReportID = 1;
            oWndInvoice.ModuleType = Module.INVOICE;
            oWndInvoice.Layout = new ComboData(m_optLayout.SelectedID, m_optLayout.Text);
            oWndInvoice.LoadLayout(true, false);

            if (m_objTransaction != null)
            {
                lstTotal = new List<int>();
                List<TransBody> lstTransBody = new List<TransBody>();

                // When TransactionIds was never set, the length counts as 1 and printing proceeds.
                // Only an empty array skips it.
                if ((m_arrTranIds != null ? m_arrTranIds.Length : 1) > 0)
                {
                    int iGridRow = -1;
                    for (iRow = 0; iRow < m_objTransaction.BodyData.Length; iRow++)
                    {
                        dcInputQty = 0;
                        if (m_objTransaction.BodyData[iRow].Sales != null) iGridRow++;

                        if (m_objTransaction.BodyData[iRow].Sales != null && m_objTransaction.BodyData[iRow].RowType == _RowType.ITEM && m_objTransaction.BodyData[iRow].MainBodyId <= 0)
                        {
                            if (rdoFVoucher.IsChecked == true) dcInputQty = Math.Abs(Convert.ToDecimal(m_objTransaction.BodyData[iRow].Sales.Quantity));
                            else if (rdoFManual.IsChecked == true) decimal.TryParse(txtInputQty.Text, out dcInputQty);
                            else
                            {
                                // Unticked rows are skipped and add no label count.
                                if (Convert.ToString(fgrdItemSeletion.GetText(iGridRow, SELECT_COLUMN)) != "True") continue;

                                dcInputQty = Convert.ToDecimal(fgrdItemSeletion.GetText(iGridRow, PRODUCT_QTY));
                                // Every ticked top-level row is kept so the printed body can be
                                // narrowed to the selection.
                                lstTransBody.Add(m_objTransaction.BodyData[iRow]);

                            }

                            dcInputQty = dcInputQty <= 0 ? 1 : dcInputQty;
                            iTotal += Convert.ToInt32(dcInputQty);

                            lstTotal.Add(Convert.ToInt32(dcInputQty));
                        }
                        else if (m_objTransaction.BodyData[iRow].MainBodyId > 0)
                        {
                            // For Serial items
                            if (rdoFItemSelection.IsChecked == true)
                                lstTransBody.Add(m_objTransaction.BodyData[iRow]);

                        }
                    }

                    // Narrows the shared transaction body to the collected rows. If nothing was
                    // collected, the full body is printed.
                    if (rdoFItemSelection.IsChecked == true && lstTransBody.Count > 0)
                        m_objTransaction.BodyData = lstTransBody.ToArray();       // Assign selected items


                    oWndInvoice.TranData = m_objTransaction;
                    oWndInvoice.HeaderGroups = GetVoucherFields();
                    oWndInvoice.TotalLabels = lstTotal.ToArray();
                    oWndInvoice.TotalLabel = iTotal;
                    // Spooling follows the checkbox; an unset checkbox counts as off.
                    oWndInvoice.IsEnableSpooling = chkEnableSpooling.IsChecked == true;
                    oWndInvoice.CurrentRowIndex = m_iCurrentRow;

                    // In item-selection mode, printing happens only when the collected list is
                    // non-empty; otherwise a warning goes to the status bar. The count also
                    // includes rows with MainBodyId > 0 added in the else branch above.
                    if (rdoFItemSelection.IsChecked == true)
                    {
                        if (lstTransBody != null && lstTransBody.Count > 0)
                            oWndInvoice.ExecuteClickEvent(ClickEvent.PRINT_BARCODE);
                        else
                            General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Please select any product !", "Please select any product !");
                    }
                    else
                        oWndInvoice.ExecuteClickEvent(ClickEvent.PRINT_BARCODE);



                }
            }
        }

        /// <summary>
        /// Combines four groups in a fixed order: the default barcode group, then the voucher
        /// header fields, body fields and company fields. A voucher-layout window is created only
        /// as a source of field lists, after its Transaction and VoucherType are set.
        /// </summary>
        private List<HeaderGroup> GetVoucherFields()
        {
            // These stay null or 0 and are passed as the expression, sub report and product
            // arguments of the body field call.
            IdNamePair[] oDefaultHeaderExp = null;
            List<IdValuePair> oGVProduct = null;
            byte bySubReport = 0;

            List<HeaderGroup> oHeaderGroup = new List<HeaderGroup>();

            wndVoucherLayout oVoucherLayout = new wndVoucherLayout(m_arrRights);
            oVoucherLayout.Transaction = m_objTransaction;
            oVoucherLayout.VoucherType = m_iVoucherType;

            oHeaderGroup.AddRange(GetVoucherFieldsDefault());
            oHeaderGroup.AddRange(oVoucherLayout.GetVoucherFields("Header", InvoiceFieldType.HEADER, null, null));
            oHeaderGroup.AddRange(oVoucherLayout.GetVoucherFields("Body", InvoiceFieldType.BODY, oDefaultHeaderExp, null, bySubReport, false, oGVProduct, null));
            oHeaderGroup.AddRange(oVoucherLayout.GetCompanyFields("Company", 4));
            return oHeaderGroup;
        }


        /// <summary>
        /// Builds the single "Barcode" group. It holds eight fixed body fields, one field per
        /// barcode template (up to five) and a formula field last.
        /// </summary>
        private List<HeaderGroup> GetVoucherFieldsDefault()
        {
            HeaderGroup oDefaultField = null;
            List<HeaderGroup> oHeaderGroup = null;
            List<TemplateFields> oTempFields = null;

            oHeaderGroup = new List<HeaderGroup>();

            // Multiple Barcode field
            oDefaultField = new HeaderGroup();
            oDefaultField.MasterId = (int)TemplateFieldGroups.ITEA;
            oDefaultField.GroupName = "Barcode";

            oTempFields = new List<TemplateFields>();

            // The flag is raised while the fields are built, including the body-value lookups in
            // GetTemplateField, and lowered again after the formula field.
            GlobalPref.IsDontConvertField = true;

            oTempFields.Add(GetTemplateField((int)BodyFields.Quantity, "Quantity", MasterDataType.NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.Alternate_Quantity, "Alternate Quantity", MasterDataType.NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.Gross, "Gross", MasterDataType.NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.Rate, "Rate", MasterDataType.NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.RMA_No, "RMA No", MasterDataType.ALPHA_NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.BatchNo, "Batch No", MasterDataType.ALPHA_NUMERIC));
            oTempFields.Add(GetTemplateField((int)BodyFields.Unit, "Unit", MasterDataType.SMALL_TEXTBOX));
            oTempFields.Add(GetTemplateField((int)BodyFields.Item, "Item", MasterDataType.SMALL_TEXTBOX));

            // Two server calls: the company's barcode templates, and the barcode strings for this
            // transaction.
            BarCodeTemplate[] oTemplates = (BarCodeTemplate[])GlobalPref.CallServeRequestCommon(CommonMethods.GetBarcodeTemplates, CurrentData.get().CompanyId).ReturnData;
            string[] arrBarcode = (string[])GlobalPref.CallServeRequestCommon(CommonMethods.ShowBarcode, new Transaction[] {m_objTransaction}, CurrentData.get().CompanyId).ReturnData;

            // Only adjacent repeats are dropped, so the order of the strings matters.
            DistinctBarcode(ref arrBarcode);

            // Only the first five templates get a field. Each barcode field receives the same
            // barcode value array; only the field ID and name differ. With seven templates, two
            // get no field.
            for (int iBarcodeRow = 0; iBarcodeRow < oTemplates.Length && iBarcodeRow < 5; iBarcodeRow++)
            {
                oTempFields.Add(GetTemplateField(oTemplates[iBarcodeRow].TemplateId, String.Format("Barcode [{0}]", oTemplates[iBarcodeRow].TemplateName), MasterDataType.ALPHA_NUMERIC, arrBarcode));                
            }

            oTempFields.Add(AddFormulaField());

            GlobalPref.IsDontConvertField = false;

            // The group's fields keep the order in which they were added.
            oDefaultField.Fields = oTempFields.ToArray();
            oHeaderGroup.Add(oDefaultField);

            return oHeaderGroup;
        }

        //Remove duplicate if Same Barcode Attached a product with multiple unit
        private void DistinctBarcode(ref string[] arrBarcode)
        {
            // Starts as null, so a leading null entry equals it and is dropped. After that, an
            // entry is kept only when it differs from the one just kept. For example,
            // {"A","A","B","A"} becomes {"A","B","A"}. A null or empty array is left unchanged.
            string sPreviousBarcode = null;

            List<string> lstdistinctBarcode = new List<string>();

            if (arrBarcode != null && arrBarcode.Length > 0)
            {
                for (int iRow = 0; iRow < arrBarcode.Length; iRow++)
                {
                    if (arrBarcode[iRow] != sPreviousBarcode)
                    {
                        lstdistinctBarcode.Add(arrBarcode[iRow]);
                        sPreviousBarcode = arrBarcode[iRow];
                    }
                }

                arrBarcode = lstdistinctBarcode.ToArray();
            }

        }

        /// <summary>
        /// Its single value is the whole transaction object rather than one value per body row.
        /// </summary>
        private TemplateFields AddFormulaField()
        {
            TemplateFields oTempField = new TemplateFields();

            oTempField.FieldId = (int)BodyFields.Formula;
            oTempField.Name = "Formula";
            oTempField.DataType = MasterDataType.NUMERIC;
            oTempField.Values = new object[1];
            oTempField.Values[0] = m_objTransaction;

            return oTempField; 
        }

        /// <summary>
        /// Values are chosen by the first case that applies. A non-empty barcode array gives one
        /// value per barcode with "*" removed; otherwise each transaction body row gives one value;
        /// with no transaction, the value is a single 0.
        /// </summary>
        private TemplateFields GetTemplateField(int iFieldId, string sFieldName, MasterDataType oDataType, string[] arrBarcode = null)
        {
            int iRow = 0;
            string sbarcode = null;

            List<object> lstValues = new List<object>();

            TemplateFields oTempField = new TemplateFields();

            oTempField.FieldId = iFieldId;
            oTempField.Name = sFieldName;
            oTempField.DataType = oDataType;
            // Fields of the small textbox type (Unit and Item here) are tied to the InvUnit help
            // lookup; all other fields get -1.
            oTempField.MasterType = oDataType == MasterDataType.SMALL_TEXTBOX ? (int)HelpIds.InvUnit : (int)TriState.Minus; // -1 indicates not a query field 

            if (arrBarcode != null && arrBarcode.Length > 0)
            {
                for (iRow = 0; iRow < arrBarcode.Length; iRow++)
                {
                    //Remove * symbol
                    sbarcode = arrBarcode[iRow].Replace("*", "");

                    lstValues.Add(sbarcode);
                }
            }
            else if (m_objTransaction != null)
            {
                for (iRow = 0; iRow < m_objTransaction.BodyData.Length; iRow++)
                {
                    // One value per body row, including non-item rows, so value indexes line up
                    // with body row indexes.
                    lstValues.Add(GlobalPref.GetBodyValue(oTempField.FieldId, oTempField.DataType, oTempField.MasterType, m_objTransaction, iRow));
                }
            }
            else
            {
                lstValues.Add(0);
            }
            oTempField.Values = lstValues.ToArray();

            return oTempField;
        }


        /// <summary>
        /// Reloads favorites on every call and keeps them for SaveRecent. Returns the layout of the
        /// first entry matching company, user and voucher type, or -1 when favorites or entries are
        /// missing.
        /// </summary>
        private int ReadRecentLayout(int iVoucherType)
        {
            // read settings
            m_objFavorites = FConvert.ReadFavorites();

            if (m_objFavorites != null && m_objFavorites.DefaultView != null)
            {
                for (int iRow = 0; iRow < m_objFavorites.DefaultView.Length; iRow++)
                {
                    if (m_objFavorites.DefaultView[iRow].CompanyId == CurrentData.get().CompanyId &&
                         m_objFavorites.DefaultView[iRow].UserId == CurrentData.get().UserId &&
                         m_objFavorites.DefaultView[iRow].VoucherType == iVoucherType)
                    {
                        return m_objFavorites.DefaultView[iRow].PrintBarcodeLayoutId;
                    }
                }
            }

            return -1;
        }

        private void SaveRecent()
        {
            bool bFlag = false;
            int iRow = 0;
            DefualtVoucherView objDefVchView = null;
            List<DefualtVoucherView> objlDFV = null;

            // Only -1 is excluded here; btnPrint_Click already requires an ID above 0 before
            // calling.
            if (!(m_optLayout.SelectedID == -1))
            {
                objDefVchView = new DefualtVoucherView();
                objDefVchView.CompanyId = CurrentData.get().CompanyId;
                objDefVchView.UserId = CurrentData.get().UserId;
                objDefVchView.VoucherType = m_iVoucherType;
                objDefVchView.PrintBarcodeLayoutId = m_optLayout.SelectedID;

                // create new if not found
                if (m_objFavorites == null)
                {
                    m_objFavorites = new UserFavorites();
                }

                // Attach print settings
                if (m_objFavorites.DefaultView == null || m_objFavorites.DefaultView.Length == 0)
                {
                    m_objFavorites.DefaultView = new DefualtVoucherView[] { objDefVchView };
                }

                // Updates the first matching entry in place, leaving entries of other companies,
                // users and voucher types alone.
                for (iRow = 0; iRow < m_objFavorites.DefaultView.Length; iRow++)
                {
                    if (m_objFavorites.DefaultView[iRow].CompanyId == CurrentData.get().CompanyId &&
                        m_objFavorites.DefaultView[iRow].UserId == CurrentData.get().UserId &&
                        m_objFavorites.DefaultView[iRow].VoucherType == m_iVoucherType)
                    {
                        m_objFavorites.DefaultView[iRow].PrintBarcodeLayoutId = m_optLayout.SelectedID;
                        bFlag = true;
                        break;
                    }
                }

                // Other companied!
                if (!bFlag)
                {
                    objlDFV = new List<DefualtVoucherView>();
                    objlDFV.AddRange(m_objFavorites.DefaultView);
                    objlDFV.Add(objDefVchView);
                    m_objFavorites.DefaultView = objlDFV.ToArray();
                    bFlag = true;
                }

                // Write to settings
                if (bFlag)
                {
                    FConvert.WriteFavorites(m_objFavorites);
                }
            }
        }

        private void rdoFVoucher_Click(object sender, RoutedEventArgs e)
        {
            // Voucher mode needs no input, so the manual options, grid and select-all box are all
            // hidden.
            grdOptions.Visibility = Visibility.Hidden;

            fgrdItemSeletion.Visibility =
            chkSelectAll.Visibility = Visibility.Hidden;
        }

        private void rdoFManual_Click(object sender, RoutedEventArgs e)
        {
            fgrdItemSeletion.Visibility = Visibility.Collapsed;
            chkSelectAll.Visibility = System.Windows.Visibility.Hidden;
            grdOptions.Visibility = Visibility.Visible;
            // A count of 0 would be raised to 1 anyway; this shows that default to the user.
            if (txtInputQty.Text == "0") txtInputQty.Text = "1";
        }

        private void rdoFItemSelection_Click(object sender, RoutedEventArgs e)
        {
            int iRow = 0;
            int iTotalItem = 0;
            // Requires TransactionData to be set. For transfer vouchers, only the first half of
            // the body rows is listed.
            int iTotalRow = global::Focus.Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType) ? m_objTransaction.BodyData.Length / 2 : m_objTransaction.BodyData.Length;

            fgrdItemSeletion.Visibility = Visibility.Visible;
            chkSelectAll.Visibility = Visibility.Visible;

            grdOptions.Visibility = Visibility.Collapsed;

            // Bind fieldis
            for (iRow = 0; iRow < iTotalRow; iRow++)
            {
                // First pass counts rows with sales data, so the grid can be sized and bound
                // before cells are filled.
                if (m_objTransaction.BodyData[iRow].Sales != null)
                    iTotalItem++;
            }

            fgrdItemSeletion.GridRows = iTotalItem;
            fgrdItemSeletion.DataBind();

            int iItemRow = 0;

            // Second pass fills product and absolute quantity. Grid rows follow body order,
            // skipping rows without sales data.
            for (iRow = 0; iRow < iTotalRow; iRow++)
            {
                if (m_objTransaction.BodyData[iRow].Sales != null)
                {
                    fgrdItemSeletion.SetCellText(iItemRow, PRODCUCT_ID, m_objTransaction.BodyData[iRow].Sales.Product, true);
                    fgrdItemSeletion.SetCellText(iItemRow, PRODUCT_QTY, Math.Abs(m_objTransaction.BodyData[iRow].Sales.Quantity), true);
                    iItemRow++;
                }
            }


            fgrdItemSeletion.UpdateLayout();
            fgrdItemSeletion.InvalidateVisual();

        }

        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only acts while the grid is shown.
            if (fgrdItemSeletion.Visibility == Visibility.Visible)
            {
                int iItemRow = 0;
                // Uses the same row range and sales-data filter as rdoFItemSelection_Click, so
                // each tick lands on the matching grid row.
                int iTotalRow = global::Focus.Common.DataStructs.FConvert.IsItTransfer(m_iVoucherType) ? m_objTransaction.BodyData.Length / 2 : m_objTransaction.BodyData.Length;

                for (int iRow = 0; iRow < iTotalRow; iRow++)
                {
                    if (m_objTransaction.BodyData[iRow].Sales != null)
                    {
                        fgrdItemSeletion.SetCellText(iItemRow, SELECT_COLUMN, chkSelectAll.IsChecked == true, true);
                        iItemRow++;
                    }
                }

                fgrdItemSeletion.InvalidateVisual();
            }
        }


        /// <summary>
        /// Columns are added in the order the SELECT_COLUMN, PRODCUCT_ID and PRODUCT_QTY indexes
        /// expect. Only the product column is a master lookup.
        /// </summary>
        private void BindHeaderItesmSelection()
        {
            fgrdItemSeletion.AddColumnToGrid(GetGridColumn("Select", GridColumnType.Data, ColumnDataType.BOOL, false, false, true, -1, null));
            fgrdItemSeletion.AddColumnToGrid(GetGridColumn("Product", GridColumnType.Master, ColumnDataType.ALPHA_NUMERIC, false, false, false, (int)HelpIds.Product, null));
            fgrdItemSeletion.AddColumnToGrid(GetGridColumn("Quantity", GridColumnType.Default, ColumnDataType.NUMERIC, false, false, true, -1, null));

            fgrdItemSeletion.RowHeaderVisible = true;

            fgrdItemSeletion.DataBind();
        }


        private GridColumnDetails GetGridColumn(string sHeader, GridColumnType colType, ColumnDataType oDataType, bool bReadOnly, bool bHidden, bool bFrozen, int iMasterTypeId, string sMasterFilter)
        {
            GridColumnDetails oColumnDetails = new GridColumnDetails();
            oColumnDetails.HeaderText = sHeader;
            oColumnDetails.ColumnType = GridColumnType.Default;

            // A positive master ID makes the column a master lookup with the given filter, and
            // DataType is left unset. Otherwise the data type is applied directly.
            if (iMasterTypeId > 0)
            {
                oColumnDetails.OptType = OptionControlType.Master;
                oColumnDetails.MasterTypeId = iMasterTypeId;
                oColumnDetails.Filter = sMasterFilter;
            }
            else
            {
                oColumnDetails.DataType = oDataType;
            }
            oColumnDetails.ColumnType = colType;

            oColumnDetails.ReadOnly = bReadOnly;
            oColumnDetails.Frozen = bFrozen;
            oColumnDetails.Hidden = bHidden;

            // Numeric columns take their decimal places from the quantity rounding preference;
            // other columns get 0.
            oColumnDetails.Precision = (oDataType == ColumnDataType.NUMERIC ? (int)CurrentData.get().GetPreferenceValue(PreferenceCategories.QTY_ROUND, 0) : 0);
            // Width depends on the passed data type even for master columns. The Product column
            // passes alpha-numeric, so it gets 150. The bool Select column gets 70, and the
            // numeric Quantity column gets 80.
            oColumnDetails.Width = (oDataType == ColumnDataType.BOOL ? 70 : (oDataType == ColumnDataType.ALPHA_NUMERIC ? 150 : 80));

            oColumnDetails.ColumnAlignment = oDataType == ColumnDataType.NUMERIC ? ColumnAlignment.Right : ColumnAlignment.Left;
            return oColumnDetails;
        }
        #endregion

    }
}
