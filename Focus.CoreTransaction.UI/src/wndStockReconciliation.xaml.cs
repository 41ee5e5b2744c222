/*
 * Builds a stock reconciliation screen as a WPF Grid. The constructor stores the caller's
 * permitted action IDs, then builds the reconciliation grid's columns, fills the field-mapping
 * combos, points the voucher lookups at year- and language-specific SQL, seeds the advanced filter
 * with four default fields and a date-equals-today condition, and subscribes to page changes.
 * Column building reads the current state of chkByBatch, chkByBin and objReconcileType, so which
 * columns exist and which are hidden depends on when it runs. Every setup step throws into the
 * constructor's single catch, so one failure skips all the steps after it. Button rights are
 * checked against the stored action IDs through LoadActions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.XPath;
using FocusWpfControls;
using Focus.Common;
using Focus.Common.DataStructs;
using FControls;
using Focus.RD.DataStructs;
using Focus.RD.UI;
using Focus.CoreTransaction.UI;
using Focus.Transactions.UI;
using Focus.Transactions.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Excel = Microsoft.Office.Interop.Excel;
using FilterClass = FControls.FilterClass;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndStockReconciliation.xaml
    /// </summary>
    public partial class wndStockReconciliation : Grid
    {
        /// <summary>
        /// Control references used by the methods below: CreateColumnsForGridStockReconciliation
        /// reads chkByBatch and chkByBin, ScreenSettings configures the four voucher lookups and
        /// the FA tag pair, and the constructor subscribes to fpageNavigation.
        /// </summary>
        internal RadioButton rdImport;
        internal RadioButton rdFocusVoucher;
        internal RadioButton rdManual;
        internal CheckBox chkByBatch;
        internal CheckBox chkByBin;
        internal CheckBox chkShowZero;
        internal Label lblFATag;
        internal FOptionControl foptFATag;
        internal Grid grdFilePathVisual;
        internal TextBox txtFilePath;
        internal Button btnLoadFilePath;
        internal Grid grdMainControl;
        /// <summary>
        /// cmbExistingField and cmbInvTagField are filled by LoadProductCombo with ID 0 for the
        /// code entry and ID 1 for the name entry.
        /// </summary>
        internal ComboBox cmbExistingField;
        internal ComboBox cmbChosenFieldForProd;
        internal ComboBox cmbChosenFieldForQuantity;
        internal ComboBox cmbInvTagField;
        internal ComboBox cmbChosenFieldForInvTag;
        internal ComboBox cmbChosenFieldForUnit;
        internal Label lblBatchMapping;
        internal ComboBox cmbChosenFieldForBatch;
        internal Label lblExpiryDateMapping;
        internal ComboBox cmbChosenFieldForExpiryDate;
        internal Label lblBinMapping;
        internal ComboBox cmbChosenFieldForBin;
        internal Grid grdVoucherVisual;
        internal FOptionControl optVoucherType;
        internal FOptionControl optVoucherNum;
        internal wndFilterAdv objFilterAdv;
        internal Label lblShowVisual;
        internal StackPanel spItemsVisual;
        internal RadioButton rdoAllItems;
        internal RadioButton rdoMisMatchItems;
        internal StackPanel spButtonVisual;
        internal Button btnRefresh;
        internal Button btnLoadStock;
        internal Expander expVoucherSelection;
        internal Label lblPhyStock;
        internal FOptionControl optPhyStock_Voucher;
        internal Label lblPhyPostingDt;
        internal FDateTimePicker dtpPhyStockPostingDt;
        internal FOptionControl optStockExcess_Voucher;
        internal Label lblExcessPostingDt;
        internal FDateTimePicker dtpExcessStockPostingDt;
        internal FOptionControl optStockLess_Voucher;
        internal Label lblShortPostingDt;
        internal FDateTimePicker dtpShortageStockPostingDt;
        internal FGrid grdStockReconciliation;
        internal Button btnPostDiffandStock;
        internal CheckBox chkPostAll;
        internal Button btnSelectAll;
        internal Button btnUnselectAll;
        internal Button btnExportToExcel;
        internal Button btnPostPhysicalStock;
        internal Button btnPostDiff;
        internal Button btnCancel;
        internal FPageNavigation fpageNavigation;

        DataTable table = new DataTable();
        DataTable table1 = new DataTable();

        public bool btnSelectAllVal = true;
        string m_strSheetName = string.Empty;

        /// <summary>
        /// Column building adds the Bins column only when this equals
        /// PhysicalBinStockVsFocusAndPost, so changing it has no visible effect until the columns
        /// are built again.
        /// </summary>
        private ReconcileType objReconcileType = ReconcileType.PhysicalStockVsFocusAndPost;//Default
        /// <summary>
        /// The rights list that LoadActions searches; it is set once in the constructor and must
        /// not be null, because the LINQ Where call in LoadActions throws on a null source.
        /// </summary>
        private int[] m_arrActionIDs;
        /// <summary>
        /// Paging state: the screen starts on page 1 with 20 rows per page.
        /// </summary>
        private int m_iPageNo = 1;
        private int m_iRowsPerPage = 20;
        private int m_iCurrentPage;
        private int m_TotalRecordsCount;
        /// <summary>
        /// All these lists start empty rather than null, so they can be enumerated before any data
        /// is loaded.
        /// </summary>
        private List<StockReconciliationDetails> m_lstStockRecDet = new List<StockReconciliationDetails>();
        private List<StockReconciliationDetails> m_lstStockRecDet_FocusVchr = new List<StockReconciliationDetails>();
        private List<StockReconciliationDetails> m_lstSelectedStockRecDet = new List<StockReconciliationDetails>();
        private List<StockReconciliationDetails> m_lstSelectedStockRecDetForExport = new List<StockReconciliationDetails>();

        private bool m_bSelectAllForExport;

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private List<string> m_lstRemovedFromConvertAll = new List<string>();

        /// <summary>
        /// arrActionId holds the action IDs the current user may perform; LoadActions tests each
        /// button's right against it.
        /// </summary>
        public wndStockReconciliation(int[] arrActionId)
        {
            // Must run first, because every setup call below reads or writes the screen's
            // controls.
            InitializeComponent();
            m_arrActionIDs = arrActionId;
            // An exception in any step below is shown in an error box and the constructor still
            // returns, so the steps after the failing one never run and the screen stays partly
            // configured.
            try
            {
                // Columns are built before anything else touches the grid, and their visibility
                // follows chkByBatch and chkByBin as they stand now. This call also binds a
                // one-row placeholder source.
                CreateColumnsForGridStockReconciliation();
                LoadProductCombo();
                ScreenSettings();
                SetFilterSource();
                // Subscribed only after the grid and filter are set up, so a page change cannot
                // reach a grid that has no columns yet.
                fpageNavigation.PageChanged += new FPageNavigation.PageChangedEventHandler(fpageNavigation_PageChanged);
                MakeGridColumnsReadOnly(true);

                // Uses the same null-or-empty test on InvTagName that hides the InvTagId grid
                // column.
                if (GlobalPref.Pref.InvTagName == null || GlobalPref.Pref.InvTagName == "")
                {
                    // Collapses columns 9 and 11 of the main control grid to zero width. These
                    // indexes are positional, so adding or removing column definitions before them
                    // in the markup changes which controls get hidden.
                    grdMainControl.ColumnDefinitions[9].Width = new GridLength(0);
                    grdMainControl.ColumnDefinitions[11].Width = new GridLength(0);
                }
            }
            catch (Exception er)
            {
                FMessageBox.Show(er.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks whether the user rights are given to the functionalities.
        /// </summary>
        /// <param name="iActionId"> Action Id of the given functionality </param>
        private bool LoadActions(int iActionId)
        {
            // Counts how many entries match, and any count above zero grants the right, so
            // duplicate IDs do no harm. For example, with IDs {5, 12, 12}, LoadActions(12) counts
            // 2 and returns true, while LoadActions(7) counts 0 and returns false.
            Int32 iActionCount = m_arrActionIDs.Where(p => p == iActionId).Count();
            return iActionCount > 0;

        }

        /// <summary>
        /// This method sets the state of the buttons based on the roles of the users
        /// </summary>
        private void EnableDisableButtons()
        {
            // Refresh needs the Reconciliation right, and Export to Excel needs the Export right.
            this.btnRefresh.IsEnabled = LoadActions((int) ActionID.Reconciliation);
            this.btnExportToExcel.IsEnabled = LoadActions((int) ActionID.Export);

            // Both posting buttons depend on the same PostBatchVoucher right, so granting it
            // enables both and withholding it disables both.
            this.btnPostDiff.IsEnabled = LoadActions((int)ActionID.PostBatchVoucher);
            this.btnPostPhysicalStock.IsEnabled = LoadActions((int)ActionID.PostBatchVoucher);
        }

        /// <summary>
        /// Gives the advanced filter four default fields: date, inventory tag, product group and
        /// product. It then pre-applies a condition that the date equals today.
        /// </summary>
        private void SetFilterSource()
        {
            // The inventory tag's master type ID, read from the product master preferences. It is
            // used both to look up field 2's header and as that field's MasterTypeId.
            int iTagId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.ProductMaster, (int)ProductPrefWords.InvTag);
               
               
                
            // Failures in building the filter are reported here and do not reach the constructor's
            // catch.
            try
            {
                // Field Ids 1 to 4 are the keys that AdvanceFilterQuery's FieldId refers to.
                // Renumbering them breaks the default date condition set below.
                FilterClass.DynamicFilterFields[] objDynamicFilterFields = new FilterClass.DynamicFilterFields[] 
                {

                    new FilterClass.DynamicFilterFields ()
                    {
                        // Field 1 defaults to today's date in the configured calendar type. Field
                        // 2's header is the name of the master whose ID equals iTagId, or null if
                        // none matches, since FirstOrDefault is used. Fields 2, 3 and 4 default to
                        // "-1". Field 3 filters bGroup = 1, so it lists only product groups, while
                        // fields 2 and 4 filter bGroup = 0.
                        Id = 1,FieldHeader = GlobalPref.GetResourceValueResx("headCtStckDt_SR").ToString(),
                        FieldName = "iDate", IsDefault = true,ControlType = FilterClass.FilterControlType.DateTimePicker,MasterDataType = MasterDataType.DateTime,
                        Value= new Date().GetToday(GlobalPref.CalenderType).Value.ToString()
                    },
                    
                    
                    new FilterClass.DynamicFilterFields ()
                    {
                      Id = 2, FieldHeader = GlobalPref.Master.Where(p => p.ID == iTagId).Select(p => p.Name).FirstOrDefault(),
                      FieldName = "iInvTag",  IsDefault = true,ControlType = FilterClass.FilterControlType.OptionControl,
                      OptionControlSettings = new FilterClass.OptionControlDet ()
                        {
                          OptionType = OptionControlType.Masters,MasterTypeId = iTagId, Filter = "bGroup = " + 0 ,
                        },
                      Value="-1" 
                    },

                    new FilterClass.DynamicFilterFields ()
                    {
                      Id = 3, FieldHeader = GlobalPref.GetResourceValueResx("headCtPrdGrp_SR").ToString(),
                      FieldName = "iParentId", IsDefault = true,ControlType = FilterClass.FilterControlType.OptionControl,
                      OptionControlSettings = new FilterClass.OptionControlDet ()
                        {
                          OptionType = OptionControlType.FocusLookup,PrimaryColumn = "iMasterId",TableOrViewName = "vmCore_Product",
                          DisplayColumn = "sName",  Filter = "bGroup = " + 1 ,
                        },
                      Value="-1"
                    },  
               
                    new FilterClass.DynamicFilterFields ()
                    {
                      Id = 4, FieldHeader = GlobalPref.GetResourceValueResx("lblProduct").ToString(),
                      FieldName = "iProduct", IsDefault = true,ControlType = FilterClass.FilterControlType.OptionControl,
                      OptionControlSettings = new FilterClass.OptionControlDet ()
                        {
                          OptionType = OptionControlType.FocusLookup,
                         TableOrViewName = "vmCore_Product",PrimaryColumn = "iMasterId",
                          DisplayColumn = "sName", Filter = "bGroup = " + 0 ,},
                      Value="-1"
                    },
                    
                };

                // The data source is assigned before the query, and the query's FieldId = 1 binds
                // to the date field defined above, with the Equal operator and today's date as its
                // value.
                objFilterAdv.FilterDataSource = objDynamicFilterFields;
                objFilterAdv.AdvanceFilterQuery = new AdvanceFilterQuery[]
                {
                    new AdvanceFilterQuery()
                    {FieldId=1,CompareWith =0,Conjunction=0,Operator=(int)TaxationCommon.Operator.Equal,iValue=new Date().GetToday(GlobalPref.CalenderType).Value}
                };
            }
            catch (Exception er)
            {
                // Shown locally, so the constructor goes on to subscribe to paging even if the
                // filter setup fails.
                FMessageBox.Show(er.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// This method sets the properties and sources of Grids,filter controls,option controls and calendar controls used in the form
        /// </summary>
        private void ScreenSettings()
        {
            // Voucher type lookup: PrimaryColumn iVoucherType is the value the control returns,
            // and sLName is the text the user sees.
            optVoucherType.OptionType = OptionControlType.FocusLookup;
            // {0} is the year ID derived from the company, which picks the year-specific voucher
            // tables, and {1} is the current language. ISNULL makes sLName fall back to the base
            // sName when no translated name exists. The same SQL is repeated for three more
            // lookups below, so a change must be made in all four places.
            optVoucherType.TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Join
                                        (
	                                        SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_{0} v1 
	                                        Left Join 
	                                        (
		                                        SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
	                                        ) l
	                                        On v1.iVoucherType = l.iVoucherId
                                        )a
                                        ON v.iVoucherType = a.iVT ", FConvert.GetYearId(GlobalPref.CompId), GlobalPref.LanguageId);
            optVoucherType.DisplayColumn = "sLName";
            optVoucherType.PrimaryColumn = "iVoucherType";
            // Lists only vouchers flagged bInventory = 1 and bUpdateInv = 0. string.Format with no
            // arguments returns the text unchanged.
            optVoucherType.Filter = string.Format("bInventory = 1 and bUpdateInv = 0");

            // Voucher number lookup over the same year's header table: it returns iHeaderId and
            // displays sVoucherNo.
            optVoucherNum.OptionType = OptionControlType.FocusLookup;
            optVoucherNum.TableView = string.Format("tCore_Header_{0}", FConvert.GetYearId(GlobalPref.CompId)); ;
            optVoucherNum.DisplayColumn = "sVoucherNo";
            optVoucherNum.PrimaryColumn = "iHeaderId";
            optVoucherNum.Filter = string.Format("iVoucherType = {0}", 0);


            //   Physical Stock Update Voucher Type
            optPhyStock_Voucher.OptionType = OptionControlType.FocusLookup;
            // Uses the same localized voucher-name SQL as optVoucherType.
            optPhyStock_Voucher.TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Join
                                        (
	                                        SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_{0} v1 
	                                        Left Join 
	                                        (
		                                        SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
	                                        ) l
	                                        On v1.iVoucherType = l.iVoucherId
                                        )a
                                        ON v.iVoucherType = a.iVT ", FConvert.GetYearId(GlobalPref.CompId), GlobalPref.LanguageId);
            optPhyStock_Voucher.DisplayColumn = "sLName";
            optPhyStock_Voucher.PrimaryColumn = "iVoucherType";
            // Masks iVoucherType with the value in {0} and accepts a voucher if the result equals
            // any of the nine values in {1} to {9}. It then excludes the single exact type in
            // {10}. The result reads "((iVoucherType & 65280) = 3328 or ... ) and iVoucherType <>
            // 1023". Adding another allowed value means adding a placeholder and renumbering the
            // last one.
            optPhyStock_Voucher.Filter = string.Format("((iVoucherType & {0}) = {1} or (iVoucherType & {0}) = {2} or (iVoucherType & {0}) = {3} or " +
                                                    "(iVoucherType & {0}) = {4} or (iVoucherType & {0}) = {5} or (iVoucherType & {0}) = {6} or " +
                                                    "(iVoucherType & {0}) = {7} or (iVoucherType & {0}) = {8} or (iVoucherType & {0}) = {9}) and iVoucherType <> {10}", 65280, 3328, 6144, 
                                                    5632, 1792, 768, 2560, 1280, 6400, 512, 1023);
            
            
                                                   
                                                    
            // The lookup for the excess-stock voucher type uses the same localized SQL.
            optStockExcess_Voucher.OptionType = OptionControlType.FocusLookup;
            optStockExcess_Voucher.TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Join
                                        (
	                                        SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_{0} v1 
	                                        Left Join 
	                                        (
		                                        SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
	                                        ) l
	                                        On v1.iVoucherType = l.iVoucherId
                                        )a
                                        ON v.iVoucherType = a.iVT ", FConvert.GetYearId(GlobalPref.CompId), GlobalPref.LanguageId);
            optStockExcess_Voucher.DisplayColumn = "sLName";
            optStockExcess_Voucher.PrimaryColumn = "iVoucherType";
            // Uses the same mask as the physical stock filter but accepts only the single result
            // 2048.
            optStockExcess_Voucher.Filter = string.Format("(iVoucherType & {0}) = {1}", 65280, 2048);

            
            
            
            
            // The lookup for the shortage voucher type uses the same localized SQL.
            optStockLess_Voucher.OptionType = OptionControlType.FocusLookup;
            optStockLess_Voucher.TableView = string.Format(@"cCore_Vouchers_{0} v 
                                Join
                                        (
	                                        SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_{0} v1 
	                                        Left Join 
	                                        (
		                                        SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_{0} WHERE iLanguageId = {1}
	                                        ) l
	                                        On v1.iVoucherType = l.iVoucherId
                                        )a
                                        ON v.iVoucherType = a.iVT ", FConvert.GetYearId(GlobalPref.CompId), GlobalPref.LanguageId);
            optStockLess_Voucher.DisplayColumn = "sLName";
            optStockLess_Voucher.PrimaryColumn = "iVoucherType";
            // Uses the same mask again, this time accepting only the result 5376.
            optStockLess_Voucher.Filter = string.Format("(iVoucherType & {0}) = {1}", 65280, 5376);
            
            // The FA tag's master type ID comes from the product master preferences. Zero or a
            // negative value means the tag is not defined.
            int iFATagId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.ProductMaster, (int)ProductPrefWords.FaTag);
            // ScreenSettings has no try of its own. If no master has this ID, First() throws
            // InvalidOperationException, which reaches the constructor's catch and skips the
            // filter setup and paging subscription.
            if (iFATagId > 0 && GlobalPref.Master != null)
            {
                String sFATagName = GlobalPref.Master.Where(p => p.ID == iFATagId).Select(p => p.Name).First();
                // Points foptFATag at the FA tag master so it lists that master's records, and
                // shows the master's name as the label.
                foptFATag.MasterTypeId = iFATagId;
                lblFATag.Content = sFATagName;
            }
            else
            {
                // FA Tag not defined
                lblFATag.Visibility = Visibility.Collapsed;
                foptFATag.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This method loads the combos on the screen.
        /// </summary>
        private void LoadProductCombo()
        {
            try
            {
                // SelectedValuePath is ID, so cmbExistingField.SelectedValue is 0 to match
                // products by code and 1 to match by name. Code is the default.
                cmbExistingField.ItemsSource = new IdNamePair[] 
                {
                    new IdNamePair (){ ID = 0, Name = GlobalPref.GetResourceValueResx("cmbCtPrdCode_SR").ToString()},
                    new IdNamePair (){ ID = 1, Name = GlobalPref.GetResourceValueResx("cmbCtPrdName_SR").ToString()}
                };
                cmbExistingField.DisplayMemberPath = "Name";
                cmbExistingField.SelectedValuePath = "ID";
                // Set after the paths, so the value 0 resolves against the ID property and selects
                // the code entry.
                cmbExistingField.SelectedValue = 0;

                // The entry names add the literal suffixes " Code" and " Name" to InvTagName
                // rather than using resource strings. If InvTagName is null, string concatenation
                // gives just " Code" and " Name".
                cmbInvTagField.ItemsSource = new IdNamePair[] 
                {
                    new IdNamePair (){ ID = 0, Name = GlobalPref.Pref.InvTagName + " Code"}, 
                    new IdNamePair (){ ID = 1, Name = GlobalPref.Pref.InvTagName + " Name"}
                };
                cmbInvTagField.DisplayMemberPath = "Name";
                cmbInvTagField.SelectedValuePath = "ID";
                cmbInvTagField.SelectedValue = 0;

            }
            catch (Exception er)
            {
                // Errors are shown locally, so a failure here does not stop ScreenSettings and the
                // later setup steps.
                FMessageBox.Show(er.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// This method creates the columns for gvdStockReconciliation grid.It is also used to create columns after the export to excel.
        /// </summary>
        private void CreateColumnsForGridStockReconciliation()
        {
            // The number of decimal places for quantity columns is read outside the try, so
            // anything this line throws reaches the caller instead of this method's message box.
            // Cost and rate columns use the default currency's decimals instead.
            Int32 iValue = Convert.ToInt32(Preference.GetValue((CompanyPreferences)Application.Current.Properties["Preference"], PreferenceCategories.Transactions, (int)TransactionsPrefWords.DecimalPlaces));
            
            
            try
            {
                GridColumnDetails objGridColumnDetails;

                // Clearing first lets the method run again and rebuild the column set, rather than
                // appending a duplicate of every column.
                grdStockReconciliation.Columns.Clear();

                // The Select checkbox column comes first and binds to the row's boolean Select
                // property.
                objGridColumnDetails = new GridColumnDetails ()
                { HeaderText = GlobalPref.GetResourceValueResx("headCtSelect_SR").ToString(),
                    DataPropertyname = "Select", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.BooleanType,Width=40};
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);
                
                // The serial number column is read-only and named colSNo.
                objGridColumnDetails = new GridColumnDetails()
                    {
                        HeaderText = GlobalPref.GetResourceValueResx("headCtSNo_SR").ToString(),
                        DataPropertyname = "SNo",Name="colSNo", ColumnType = GridColumnType.Editable, DataType = ColumnDataType.String,ReadOnly=true,Width=35
                    };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // Product picker over master type 2, including groups as given by
                // GroupType.TrackCollection. It requires iDefaultBaseUnit from the selected
                // product.
                objGridColumnDetails = new GridColumnDetails()
                    {
                        HeaderText = GlobalPref.GetResourceValueResx("headCtPrd_SR").ToString(),
                        DataPropertyname = "ProductId",Width=200, ColumnType = GridColumnType.Product,DataType = ColumnDataType.Numeric,OptType = OptionControlType.Masters,MasterTypeId = 2, IncludeGroups = GroupType.TrackCollection,
                        MandatoryFields = "iDefaultBaseUnit"
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // Hidden ID column for the unit master (type 11). It shares its header text with
                // the visible read-only UnitName column below, so only one "Unit" column shows.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdUnit").ToString(),
                    DataPropertyname = "Unit",Width=100,
                    ColumnType = GridColumnType.Product,
                    DataType = ColumnDataType.Numeric, OptType= OptionControlType.Masters, MasterTypeId = 11, PrimaryColumn = "iMasterId", DisplayColumn = "sName",
                        Hidden=true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdUnit").ToString(),
                    DataPropertyname = "UnitName", Width = 100,
                    ColumnType = GridColumnType.Editable,
                        DataType = ColumnDataType.String,ReadOnly=true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);


                // Quantity is editable because no ReadOnly is set. Like the other quantity
                // columns, it rounds to the decimal-places preference.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdQuantity").ToString(), DataPropertyname = "fQuantity",Width=120,
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.Decimal,Precision =iValue
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // PhysicalStock is created read-only. FocusQuantity and Difference below are
                // created editable.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("headCtPhyStc_SR").ToString(),
                    DataPropertyname = "PhysicalStock",Width=120,
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.Decimal, Precision = iValue, ReadOnly =true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("headCtFcQty_SR").ToString(),
                    DataPropertyname = "FocusQuantity",Width=120,
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.Decimal, Precision = iValue
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("headCtDiff_SR").ToString(),
                    DataPropertyname = "Difference",Width=100,
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.Decimal, Precision = iValue
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // ProductCode and ProductName have no header and stay hidden, keeping those
                // properties in the grid's column set without showing them.
                objGridColumnDetails = new GridColumnDetails()
                {                    
                    DataPropertyname = "ProductCode",
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.String, Hidden = true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    DataPropertyname = "ProductName",
                    ColumnType = GridColumnType.Editable, DataType = ColumnDataType.String, Hidden = true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                

                // When no inventory tag name is set, this column gets an empty header and is
                // hidden. The same test collapses the tag mapping columns in the constructor.
                objGridColumnDetails = new GridColumnDetails()
                {
                    
                    HeaderText = GlobalPref.Pref.InvTagName == null || GlobalPref.Pref.InvTagName == ""  ? "" : GlobalPref.Pref.InvTagName ,DataPropertyname = "InvTagId", Width=150,
                    ColumnType = GridColumnType.Product, 
                    DataType = ColumnDataType.Numeric, 
                    OptType = OptionControlType.Masters, 
                    MasterTypeId = GlobalPref.Pref.InvTag, 
                    ReadOnly=true, 
                    Hidden = (GlobalPref.Pref.InvTagName == null || GlobalPref.Pref.InvTagName == "" )
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // Adds a separate Bins column only in bin reconciliation mode, and only when the
                // inventory tag is not itself the Bin master. This avoids showing the same master
                // twice, so the column count depends on both settings.
                if (objReconcileType == ReconcileType.PhysicalBinStockVsFocusAndPost && GlobalPref.Pref.InvTag != (Int32)ProductPrefIds.Bin)
                {
                    objGridColumnDetails = new GridColumnDetails()
                    {
                        HeaderText = "Bins",
                        DataPropertyname = "BinId",
                        Width = 200,
                        ColumnType = GridColumnType.Product,
                        DataType = ColumnDataType.Numeric,
                        OptType = OptionControlType.Masters,
                        MasterTypeId = (Int32)ProductPrefIds.Bin,
                        ReadOnly = true
                    };
                    grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);
                }
                // IsChecked is a nullable bool, so "== true" treats both unchecked and
                // indeterminate (null) as hidden. This column is shown only while chkByBatch is
                // ticked.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("Batch").ToString(),
                    DataPropertyname = "BatchNo",
                    Width = 125,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = chkByBatch.IsChecked == true ? false : true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);
                // Follows the same rule, based on chkByBin.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("Bin").ToString(),
                    DataPropertyname = "Bin",
                    Width = 125,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = chkByBin.IsChecked == true ? false : true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);
                // Average cost, total cost, selling rate and total sales value are all read-only
                // and round to the default currency's decimal places.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdAverageCost").ToString(),
                    DataPropertyname = "AverageCost",
                    Width = 100,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.Decimal, 
                    ReadOnly = true,
                    Precision =  GlobalPref.DefCurrency.NoofDecimals,
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdTotalCost").ToString(),
                    DataPropertyname = "TotalCost",
                    Width = 100,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.Decimal, 
                    ReadOnly = true,
                    Precision =  GlobalPref.DefCurrency.NoofDecimals,
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdSellingRate").ToString(),
                    DataPropertyname = "Rate",
                    Width = 100,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.Decimal, 
                    ReadOnly = true,
                    Precision =  GlobalPref.DefCurrency.NoofDecimals,
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("grdTotalSaleValue").ToString(),
                    DataPropertyname = "TotalSalesValue",
                    Width = 100,
                    ColumnType = GridColumnType.Editable,
                    DataType = ColumnDataType.Decimal, 
                    ReadOnly = true,
                    Precision =  GlobalPref.DefCurrency.NoofDecimals,
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                // Expiry date is an editable date column. Like BatchNo, it is shown only when
                // chkByBatch is ticked.
                objGridColumnDetails = new GridColumnDetails()
                {
                    HeaderText = GlobalPref.GetResourceValueResx("lblExpiryDate").ToString(),
                    DataPropertyname = "ExpiryDate",
                    Name = "colExpiryDate",
                    Width = 100,
                    ColumnType = GridColumnType.Date,
                    DataType = ColumnDataType.Numeric,
                    ReadOnly = false,
                    Precision =  GlobalPref.DefCurrency.NoofDecimals,
                    Hidden = chkByBatch.IsChecked == true ? false : true
                };
                grdStockReconciliation.AddColumnToGrid(objGridColumnDetails);

                grdStockReconciliation.CellLeave += new FGrid.CellLeaveEventHandler(grdStockReconciliation_CellLeave);

                // Row headers are shown, and users cannot add rows, so rows come only from the
                // bound data source.
                grdStockReconciliation.RowHeaderVisible = true;
                grdStockReconciliation.AllowUserToAddRows = false;

                // The last step, done after all columns exist: it binds a one-element array
                // holding a default StockReconciliationDetails, so the grid starts with one blank
                // row rather than no rows.
                grdStockReconciliation.DataSource = new StockReconciliationDetails[1] { new StockReconciliationDetails() };
            }
            catch (Exception er)
            {
                // Errors in building the columns are shown here, so the constructor still goes on
                // to load the combos and screen settings.
                FMessageBox.Show(er.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
