/*
 * Builds and prints barcode labels for either the lines of stored documents or a picked set of
 * products, using a chosen document type and label layout. The constructor sets up the pickers and
 * hosts a product tree. The Preview and Print buttons run DoAction, which asks the server for the
 * matching items and works out how many labels each line gets. It then stores a Transaction in
 * m_objTransaction, either loaded from a document or built from products, for the label designer
 * to use. CallWindow and PrintBarcode pass that transaction, the label counts and the field groups
 * from GetVoucherFields to wndInvoiceDesigner, so those calls only have data after DoAction has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Focus.Transactions.DataStructs;
using Focus.Common;
using Focus.Masters.UI;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.Printing.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndproductlabel.xaml
    /// </summary>
    public partial class wndProductLabel : Grid
    {
        /// <summary>
        /// Holds the transaction that labels are drawn from. DoAction sets it, and the designer
        /// calls, GetVoucherFields, GetTemplateField and AddFormulaField read it. It stays null
        /// until the first successful DoAction and keeps its last value for later New and Edit
        /// clicks.
        /// </summary>
        Transaction m_objTransaction;
        /// <summary>
        /// IDs of the products ticked in the tree when printing by product. DoAction rebuilds it on
        /// every run; it is left empty in document mode, so GetVoucherFields only asks for product
        /// barcodes when it has entries.
        /// </summary>
        List<int> m_arrSelectedProducts;

        public wndProductLabel()
        {
            // InitializeComponent must run first so the named controls exist before their lookup
            // tables are set.
            InitializeComponent();
            // The document-type picker lists voucher types from the table for the current company
            // and language.
            optDocType.TableView = FConvert.GetVoucherTable(CurrentData.get().CompanyId,CurrentData.get().LanguageId);
            // The layout table name gets the company's suffix, so each company reads its own
            // layout table.
            optLayoutName.TableView = "cCore_InvoiceLayout" + FConvert.GetSuffix(CurrentData.get().CompanyId);
            LoadTree();
        }
        
        /// <summary>
        /// Puts a product master tree in report-view mode into optProduct, with its selection tree
        /// shown and its view selector hidden; DoAction and btnSelectAll_Click later read and drive
        /// it through SelectedMasters and SelectAllMasters.
        /// </summary>
        private void LoadTree()
        {
            UIElement uiElement = null;
            uiElement = new ucMasterHome();
            (uiElement as ucMasterHome).IsReportView = true;
            (uiElement as ucMasterHome).MasterTypeId = (int)MasterType.Product;
            (uiElement as ucMasterHome).VerticalAlignment = VerticalAlignment.Stretch;
            (uiElement as ucMasterHome).HorizontalAlignment = HorizontalAlignment.Stretch;
            (uiElement as ucMasterHome).ShowSelectTree = Visibility.Visible;
            (uiElement as ucMasterHome).ShowSelectView = Visibility.Collapsed;
            optProduct.Child = uiElement;
            // Places the tree in the first column of its grid host.
            Grid.SetColumn(uiElement, 0);
        }

        /// <summary>
        /// Once a document type is chosen, the layout list is narrowed to that report ID with
        /// sub-report 1. This matches the SubReportID = 1 that CallWindow and PrintBarcode pass to
        /// the designer.
        /// </summary>
        private void optDocType_LostFocus(object sender, RoutedEventArgs e)
        {
            if (optDocType.SelectedID > 0)
                optLayoutName.Filter = string.Format("iReportId = {0} AND iSubReportId = 1", optDocType.SelectedID);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Assumes this grid sits directly in an FMDITabItem whose parent is an FMDITab; the
            // casts throw if it is hosted anywhere else.
            FControls.FMDITabItem tab = (FControls.FMDITabItem)this.Parent;
            ((FControls.FMDITab)((FControls.FMDITabItem)this.Parent).Parent).RemoveTabItem(tab);
        }

        /// <summary>
        /// Switches the inputs between the two sources. Document mode uses the number range and
        /// quantity options, and product mode uses the product tree, its fixed quantity box and
        /// Select All.
        /// </summary>
        private void rbtnGrpPrintFrom_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnDocument.IsChecked == true)
            {
                txtFromRange.IsEnabled = true;
                txtToRange.IsEnabled = true;
                chkInputQty.IsEnabled = true;
                // The typed document quantity is only editable when row quantities are not being
                // used, the same rule chkInputQty_Click applies.
                txtDocInputQuanity.IsEnabled = chkInputQty.IsChecked == true ? false : true;
                optProduct.IsEnabled = false;
                txtProInPutQty.IsEnabled = false;
                chkSelectAll.IsEnabled = false;
            }
            else
            {
                txtFromRange.IsEnabled = false;
                txtToRange.IsEnabled = false;
                chkInputQty.IsEnabled = false;
                txtDocInputQuanity.IsEnabled = false;
                optProduct.IsEnabled = true;
                txtProInPutQty.IsEnabled = true;
                chkSelectAll.IsEnabled = true;
            }
        }

        /// <summary>
        /// A layout must be chosen before previewing; if none is, the layout label turns red as a
        /// cue and nothing else happens.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            if (optLayoutName.SelectedID > 0)
            {
                lblLayout.Foreground = System.Windows.Media.Brushes.Black;
                DoAction(false);
            }
            else
                lblLayout.Foreground = System.Windows.Media.Brushes.Red;
        }

        /// <summary>
        /// Same layout check as Preview, but DoAction is asked to print directly.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (optLayoutName.SelectedID > 0)
            {
                lblLayout.Foreground = System.Windows.Media.Brushes.Black;
                DoAction(true);
            }
            else
                lblLayout.Foreground = System.Windows.Media.Brushes.Red;
        }

        /// <summary>
        /// Gets the items for the current selection, builds m_objTransaction and a per-line list of
        /// label counts, then prints or previews. Any exception, including a quantity box that is
        /// not a whole number, is caught and shown in a message box.
        /// </summary>
        private void DoAction(bool bIsPrint)
        {
            int i = 0;
            int iTotalLabel = 0;
            int iLabels = 0;
            int iTemp = 0;
            List<int> arrLabels = null;
            Output oOutPut = null;
            IdNamePair[] arrIdNamePair = null;
            IdNamePair[] arrSelectedProduct = null;
            try
            {
                // The tree selection is read in both modes, but product IDs are only collected
                // when printing by product; in document mode an empty ID list goes to the server.
                arrSelectedProduct = (optProduct.Child as ucMasterHome).SelectedMasters;

                m_arrSelectedProducts = new List<int>();
                if (rbtnProduct.IsChecked == true)
                {
                    for (i = 0; i < arrSelectedProduct.Length; i++)
                        m_arrSelectedProducts.Add(arrSelectedProduct[i].ID);
                }

                // The callers already check this, so the guard only matters if DoAction is reached
                // another way.
                if (optLayoutName.SelectedID > 0)
                {
                    // The server filters by document type, the from/to range text and the product
                    // IDs. Its result is an IdNamePair array whose IDs are product IDs in product
                    // mode and transaction IDs in document mode.
                    oOutPut = GlobalPref.CallServeRequest(
                        new object[] { 
                        TransMethods.GetProductsForBarCode,
                        optDocType.SelectedID,
                        txtFromRange.Text,
                        txtToRange.Text,
                        m_arrSelectedProducts.ToArray(),
                        GlobalPref.strSessionId});

                    if (oOutPut.ReturnData != null)
                    {
                        arrIdNamePair = (IdNamePair[])oOutPut.ReturnData;
                        arrLabels = new List<int>();

                        if (rbtnProduct.IsChecked == true)
                        {
                            // In product mode there are no stored documents, so one transaction is
                            // built in memory with a row per returned product.
                            m_objTransaction = GetProductWiseTransaction(arrIdNamePair);

                            for (i = 0; i < arrIdNamePair.Length; i++)
                            {
                                // Each product gets the same typed quantity, raised to at least 1.
                                // For example, three products with "0" typed give counts [1,1,1]
                                // and a total of 3, while "2" gives [2,2,2] and 6.
                                iTemp = Convert.ToInt32(txtProInPutQty.Text);
                                iTemp = (iTemp <= 0) ? 1 : iTemp;
                                iTotalLabel += iTemp;
                                arrLabels.Add(iTemp);
                            }
                        }
                        else
                        {
                            for (i = 0; i < arrIdNamePair.Length; i++)
                            {
                                arrLabels.Clear();
                                iTotalLabel = 0;

                                // Loads the full document for each returned transaction ID so its
                                // body rows can be counted.
                                m_objTransaction = General.LoadVoucherById(optDocType.SelectedID, arrIdNamePair[i].ID, LoadTransactionBy.TransactionID, -1);

                                for (iLabels = 0; iLabels < m_objTransaction.BodyData.Length; iLabels++)
                                {
                                    if (m_objTransaction.BodyData[iLabels].Sales != null)
                                    {
                                        // With chkInputQty ticked each sales row uses its own
                                        // quantity as a positive number (-3 gives 3 labels);
                                        // otherwise every row uses the typed document quantity.
                                        // Values of zero or less become 1, and rows without sales
                                        // data add no entry.
                                        iTemp = (chkInputQty.IsChecked == true) ? System.Math.Abs(Convert.ToInt32(m_objTransaction.BodyData[iLabels].Sales.Quantity)) : Convert.ToInt32(txtDocInputQuanity.Text);
                                        iTemp = (iTemp <= 0) ? 1 : iTemp;
                                        iTotalLabel += iTemp;
                                        arrLabels.Add(iTemp);
                                    }
                                }
                            }
                        }
                        // Printing goes ahead even when no items were returned, while preview only
                        // opens the designer when at least one item came back.
                        if (bIsPrint)
                            PrintBarcode(arrLabels.ToArray(), iTotalLabel);
                        if (!bIsPrint && arrIdNamePair.Length != 0)
                            CallWindow(ClickButton.Preview, arrLabels.ToArray(), iTotalLabel);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private IdNamePair[]  GetSelectedProductLabelData()
        {
            Output oOutPut = null;
            IdNamePair[] arrIdNamePair = null;
            IdNamePair[] arrSelectedProduct = (optProduct.Child as ucMasterHome).SelectedMasters;

            List<int> arrSelectedProducts = new List<int>();
            for (int i = 0; i < arrSelectedProduct.Length; i++)
                arrSelectedProducts.Add(arrSelectedProduct[i].ID);

            if (optLayoutName.SelectedID > 0)
            {
                oOutPut = GlobalPref.CallServeRequest(
                    new object[] { 
                        TransMethods.GetProductsForBarCode,
                        optDocType.SelectedID,
                        txtFromRange.Text,
                        txtToRange.Text,
                        arrSelectedProducts.ToArray(),
                        GlobalPref.strSessionId});

                if (oOutPut.ReturnData != null)
                {
                    arrIdNamePair = (IdNamePair[])oOutPut.ReturnData;
                }
            }

            return arrIdNamePair;
        }
        /// <summary>
        /// Builds an unsaved transaction with one sales row per product. Each pair's ID becomes the
        /// product, its Tag the unit, and the typed product quantity the row quantity, all in the
        /// base currency. A non-numeric quantity or Tag throws and reaches DoAction's catch.
        /// </summary>
        private Transaction GetProductWiseTransaction(IdNamePair[] arrProductId)
        {
            List<TransBody> arrBodyData = new List<TransBody>();
            Transaction objTransaction = new Transaction();
            // Marked as not being edited, since this transaction exists only to feed the label
            // layout.
            objTransaction.Header.Flags.Editing = false;

            for (int i = 0; i < arrProductId.Length; i++)
            {
                arrBodyData.Add(
                new TransBody()
                {
                    Sales = new TransSales() { Product = arrProductId[i].ID, Quantity = Convert.ToInt32(txtProInPutQty.Text), Unit = Convert.ToInt32(arrProductId[i].Tag) },
                    CurrencyId = CurrentData.get().GetPreferenceValue(PreferenceCategories.Miscellaneous, (int)MiscPreferences.BaseCurrency),
                });
            }

            objTransaction.BodyData = arrBodyData.ToArray();

            return objTransaction;
        }

        /// <summary>
        /// Creating a layout only needs a document type; CallWindow skips loading a layout for New,
        /// so no label counts are passed.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (optDocType.SelectedID > 0)
                CallWindow(ClickButton.New, null, 1);
        }

        /// <summary>
        /// Editing needs both an existing layout and its document type, since CallWindow loads that
        /// layout into the designer.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (optLayoutName.SelectedID > 0 && optDocType.SelectedID > 0)
                CallWindow(ClickButton.Modify, null, 1);
        }

        private void chkInputQty_Click(object sender, RoutedEventArgs e)
        {
            if (chkInputQty.IsChecked == true)
                txtDocInputQuanity.IsEnabled = false;
            else
                txtDocInputQuanity.IsEnabled = true;
        }

        /// <summary>
        /// Selects or clears every product in the tree and flips the checkbox caption to offer the
        /// opposite action next.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (chkSelectAll.IsChecked == true)
            {
                (optProduct.Child as ucMasterHome).SelectAllMasters(true);
                chkSelectAll.Content = "Unselect All";
            }
            else
            {
                (optProduct.Child as ucMasterHome).SelectAllMasters(false);
                chkSelectAll.Content = "Select All";
            }
        }

        /// <summary>
        /// Opens the label designer as a modal dialog for the current document type and whatever
        /// m_objTransaction holds. For Modify and Preview it loads the chosen layout and passes the
        /// label counts; only Preview sets the display to screen.
        /// </summary>
        private void CallWindow(ClickButton oEvent, int[] arrLabels, int iTotalLabel)
        {
            Focus.Printing.UI.wndInvoiceDesigner objwndRptTempSetting = new Focus.Printing.UI.wndInvoiceDesigner();

            if (m_objTransaction != null)
                objwndRptTempSetting.TranData = m_objTransaction;
            objwndRptTempSetting.HeaderGroups = this.GetVoucherFields();
            objwndRptTempSetting.ReportType = ReportList.LabelDesigner;
            objwndRptTempSetting.ReportID = optDocType.SelectedID;
            objwndRptTempSetting.SubReportID = 1;
            objwndRptTempSetting.ModuleType = Module.Transactions;

            if (oEvent != ClickButton.New)
            {
                objwndRptTempSetting.Layout = new ComboData(optLayoutName.SelectedID, optLayoutName.Text);
                objwndRptTempSetting.LoadLayout(true, false);
                objwndRptTempSetting.TotalLabels = arrLabels;
                objwndRptTempSetting.TotalLabel = iTotalLabel;
            }

            if (oEvent == ClickButton.Preview)
                objwndRptTempSetting.DisplayType = DisplayWindow.Screen;

            objwndRptTempSetting.ShowDialog();
        }
        /// <summary>
        /// Prints without showing the designer: it sets up the same report, loads the chosen layout
        /// with the transaction, fields and label counts, and then fires the designer's Print click
        /// event.
        /// </summary>
        private void PrintBarcode(int[] arrLabels, int iTotalLabel)
        {
            Focus.Printing.UI.wndInvoiceDesigner objwndRptTempSetting = new Focus.Printing.UI.wndInvoiceDesigner();

            if (m_objTransaction != null)
                objwndRptTempSetting.TranData = m_objTransaction;
            objwndRptTempSetting.ReportType = ReportList.LabelDesigner;
            objwndRptTempSetting.ReportID = optDocType.SelectedID;
            objwndRptTempSetting.SubReportID = 1;
            objwndRptTempSetting.ModuleType = Module.Transactions;

            objwndRptTempSetting.Layout = new ComboData(optLayoutName.SelectedID, optLayoutName.Text);
            objwndRptTempSetting.LoadLayout(true, false);
            objwndRptTempSetting.TranData = m_objTransaction;
            objwndRptTempSetting.HeaderGroups = this.GetVoucherFields();
            objwndRptTempSetting.TotalLabels = arrLabels;
            objwndRptTempSetting.TotalLabel = iTotalLabel;
            objwndRptTempSetting.ExecuteClickEvent(global::Focus.Printing.UI.ClickEvent.Print);
        }

        /// <summary>
        /// Returns the field groups the label layout can bind to. The first is a "Barcode" group of
        /// row fields, one field per barcode template (at most five) and a formula field. The
        /// header and body groups from wndVoucherLayout for the same document type and transaction
        /// follow it.
        /// </summary>
        private List<HeaderGroup> GetVoucherFields()
        {
            IdNamePair[] arrBodyRowId = null;
            byte iDecimalPlace = 0;
            List<IdValuePair> arrUnit = null;
            HeaderGroup objNewGroup = null;
            List<HeaderGroup> arrResult = null;
            List<TemplateFields> arrFields = null;

            arrResult = new List<HeaderGroup>();

            objNewGroup = new HeaderGroup();
            objNewGroup.MasterId = 2;
            objNewGroup.GroupName = "Barcode";
            arrFields = new List<TemplateFields>();
            // The flag is set around the GetTemplateField calls below and cleared once the barcode
            // group's fields are built.
            GlobalPref.IsDontConvertField = true;

            arrFields.Add(GetTemplateField((int)TransBody_RW.intQty, "Quantity", MasterDataType.Decimal));
            arrFields.Add(GetTemplateField((int)TransBody_RW.intAltQty, "Alternate Quantity", MasterDataType.Decimal));
            arrFields.Add(GetTemplateField((int)TransBody_RW.intGrossValue, "Gross", MasterDataType.Decimal));
            arrFields.Add(GetTemplateField((int)TransBody_RW.intRate, "Rate", MasterDataType.Decimal));
            arrFields.Add(GetTemplateField((int)TransInvoice_RW.intRMANo, "RMA No", MasterDataType.String));
            arrFields.Add(GetTemplateField((int)TransInvoice_RW.intBatchNo, "Batch No", MasterDataType.String));
            arrFields.Add(GetTemplateField((int)TransBody_RW.intUnitName, "Unit", MasterDataType.String));
            arrFields.Add(GetTemplateField((int)TransBody_RW.intItemName, "Item", MasterDataType.Product));

            BarCodeTemplate[] arrTemplate = (BarCodeTemplate[])GlobalPref.CallServeRequestCommon(new object[] { CommonMethods.GetBarCodeTemplates, CurrentData.get().CompanyId }).ReturnData;
            // With one empty entry as the default, each template field still gets a single value:
            // GetTemplateField's length check skips the trimming for an empty string.
            string[] arrBarcodeText = { string.Empty };
            
            // Barcode text comes from the loaded document only in document mode. Otherwise it
            // comes from the selected products, if any were collected by the last DoAction.
            if (m_objTransaction != null && rbtnProduct.IsChecked == false)
            {
                arrBarcodeText = (string[])GlobalPref.CallServeRequestCommon(new object[] { CommonMethods.GenerateTransBarCode, new Transaction[] { m_objTransaction }, CurrentData.get().CompanyId }).ReturnData;
            }
            else if (m_arrSelectedProducts != null && m_arrSelectedProducts.Count > 0)
            {
                arrBarcodeText = (string[])GlobalPref.CallServeRequestCommon(new object[] { CommonMethods.GenerateProductBarCode, m_arrSelectedProducts.ToArray(), CurrentData.get().CompanyId }).ReturnData;
            }

            // Only the first five templates become fields, each showing the same generated barcode
            // list.
            for (int i = 0; i < arrTemplate.Length && i < 5; i++)
            {
                arrFields.Add(GetTemplateField(arrTemplate[i].TemplateId, string.Format("Barcode [{0}]", arrTemplate[i].TemplateName), MasterDataType.String, arrBarcodeText));
            }

            arrFields.Add(AddFormulaField());
            GlobalPref.IsDontConvertField = false;

            objNewGroup.Fields = arrFields.ToArray();

            arrResult.Add(objNewGroup);

            // The voucher layout helper works on the same document type and transaction, so its
            // header and body fields line up with the label data.
            wndVoucherLayout oVoucher = new wndVoucherLayout();
            oVoucher.VoucherType = optDocType.SelectedID;
            oVoucher.Transaction = m_objTransaction;
            arrResult.AddRange(oVoucher.GetVoucherFields("Header", InvoiceFieldType.HeaderFields, null, null, -1, false, null));
            arrResult.AddRange(oVoucher.GetVoucherFields("Body", InvoiceFieldType.BodyFields, arrBodyRowId, null, iDecimalPlace, false, arrUnit));

            return arrResult;
        }

        /// <summary>
        /// The formula field carries the whole current transaction as its single value, which may
        /// be null if DoAction has not run.
        /// </summary>
        private TemplateFields AddFormulaField()
        {
            TemplateFields oNewField = new TemplateFields() { FieldId = 111, Name = "Formula", DataType = MasterDataType.Decimal, Values = new object[1] };
            oNewField.Values[0] = m_objTransaction;
            return oNewField;
        }

        /// <summary>
        /// Fills a field's values in one of three ways. It uses cleaned barcode strings when given,
        /// one body value per transaction row when a transaction exists, and a single 0 when
        /// neither is available.
        /// </summary>
        private TemplateFields GetTemplateField(int iFieldId, string sFieldName, MasterDataType oDataType, string[] arrBarcode = null)
        {
            int i = 0;
            string sBarcode = null;
            List<object> arrValues = new List<object>();
            TemplateFields oNewField = new TemplateFields();
            oNewField.FieldId = iFieldId;
            oNewField.Name = sFieldName;
            oNewField.DataType = oDataType;
            // Only product-typed fields get the product master type; every other field uses -1.
            oNewField.MasterType = (oDataType == MasterDataType.Product) ? (int)MasterType.Product : -1;

            if (arrBarcode != null && arrBarcode.Length > 0)
            {
                for (i = 0; i < arrBarcode.Length; i++)
                {
                    // Each barcode has every "*" and "^" removed and then loses its first
                    // character, so "x*AB^C" becomes "xABC" and then "ABC".
                    sBarcode = arrBarcode[i].Replace("*", "");
                    sBarcode = sBarcode.Replace("^", "");
                    if (sBarcode.Length > 0)
                        sBarcode = sBarcode.Substring(1);
                    arrValues.Add(sBarcode);
                }
            }
            else if (m_objTransaction != null)
            {
                // One value per body row, looked up by this field's ID and type, so field values
                // line up with the rows the label counts were built from.
                for (i = 0; i < m_objTransaction.BodyData.Length; i++)
                    arrValues.Add(GlobalPref.GetBodyValue(oNewField.FieldId, oNewField.DataType, oNewField.MasterType, this.m_objTransaction, i, 0, 0));
            }
            else
                arrValues.Add(0);

            oNewField.Values = arrValues.ToArray();

            return oNewField;
        }
    }
}
