namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2A screen's members no piece holds: its connector to its XAML (grdMainGSTR2A.xaml), as
    /// the XAML compiler writes it (its main piece already declares the named elements, so the
    /// compiler's own output, which would declare them again, is dropped from the build (015's
    /// project) and this copy builds), and the table of a list its GSTR-2 upload sends.
    /// </summary>
    public partial class grdMainGSTR2A : System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Focus.Company.UI;component/grdmaingstr2a.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.GSTR2A = ((DradeVel.UI.grdMainGSTR2A)(target));
            this.GSTR2A.Loaded += new System.Windows.RoutedEventHandler(this.GSTR2A_Loaded);
            return;
            case 2:
            this.grdRibbon = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.RBTabGSTR2A = ((FControls.FTabRibbon)(target));
            this.RBTabGSTR2A.OnClick += new FControls.OnRBtnClick(this.RBTabGSTR2A_OnClick);
            return;
            case 4:
            this.lblMultyentity = ((System.Windows.Controls.Label)(target));
            return;
            case 5:
            this.foptMultyEntiyTag = ((FControls.FOptionControl)(target));
            return;
            case 6:
            this.lblAsonMonth = ((System.Windows.Controls.Label)(target));
            return;
            case 7:
            this.cmbMonths = ((FControls.FComboBox)(target));
            return;
            case 8:
            this.pnlForPeriod = ((System.Windows.Controls.Border)(target));
            return;
            case 9:
            this.spForPeriod = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 10:
            this.chkForPeriod = ((System.Windows.Controls.CheckBox)(target));
            this.chkForPeriod.Checked += new System.Windows.RoutedEventHandler(this.chkForPeriod_Checked);

            this.chkForPeriod.Unchecked += new System.Windows.RoutedEventHandler(this.chkForPeriod_Checked);
            return;
            case 11:
            this.lblFrom = ((System.Windows.Controls.Label)(target));
            return;
            case 12:
            this.fdtpFrom = ((FControls.FDateTimePicker)(target));
            return;
            case 13:
            this.lblTo = ((System.Windows.Controls.Label)(target));
            return;
            case 14:
            this.fdtpTo = ((FControls.FDateTimePicker)(target));
            return;
            case 15:
            this.expPurchaseMetrics = ((System.Windows.Controls.Expander)(target));
            return;
            case 16:
            this.lblInvoicesAccts = ((System.Windows.Controls.Label)(target));
            return;
            case 17:
            this.txtInvAccts = ((FControls.FTextBox)(target));
            return;
            case 18:
            this.lblInvoicesGSTR2A = ((System.Windows.Controls.Label)(target));
            return;
            case 19:
            this.txtInvGSTR2A = ((FControls.FTextBox)(target));
            return;
            case 20:
            this.lblVendGSTR2A = ((System.Windows.Controls.Label)(target));
            return;
            case 21:
            this.txtVendGSTR2A = ((FControls.FTextBox)(target));
            return;
            case 22:
            this.lblMismatchedinvoices = ((System.Windows.Controls.Label)(target));
            return;
            case 23:
            this.txtMismatchedInvoices = ((FControls.FTextBox)(target));
            return;
            case 24:
            this.lblMismatchedVend = ((System.Windows.Controls.Label)(target));
            return;
            case 25:
            this.txtMismatchedVendors = ((FControls.FTextBox)(target));
            return;
            case 26:
            this.lblInvRevCharge = ((System.Windows.Controls.Label)(target));
            return;
            case 27:
            this.txtInvRevCharge = ((FControls.FTextBox)(target));
            return;
            case 28:
            this.lblInvITCReversal = ((System.Windows.Controls.Label)(target));
            return;
            case 29:
            this.txtInvITCRev = ((FControls.FTextBox)(target));
            return;
            case 30:
            this.fgPurchaseMetrics = ((FControls.FGrid)(target));
            return;
            case 31:
            this.tcTotalGrids = ((System.Windows.Controls.TabControl)(target));
            return;
            case 32:
            this.tabitemMatchedData = ((System.Windows.Controls.TabItem)(target));
            return;
            case 33:
            this.cmbMatchedActions = ((FControls.FComboBox)(target));
            return;
            case 34:
            this.btnMatchedAction = ((System.Windows.Controls.Button)(target));
            this.btnMatchedAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 35:
            this.fgMatchedData = ((FControls.FGrid)(target));
            this.fgMatchedData.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 36:
            this.rectEditable = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 37:
            this.btnSettingMatched = ((System.Windows.Controls.Button)(target));
            this.btnSettingMatched.Click += new System.Windows.RoutedEventHandler(this.btnSetting_Click);
            return;
            case 38:
            this.btnMatchedExcel = ((System.Windows.Controls.Button)(target));
            this.btnMatchedExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 39:
            this.btnMatchedSave = ((System.Windows.Controls.Button)(target));
            this.btnMatchedSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 40:
            this.tabitemMismatchedData = ((System.Windows.Controls.TabItem)(target));
            return;
            case 41:
            this.cmbMismatchedActions = ((FControls.FComboBox)(target));
            return;
            case 42:
            this.btnMismatchedAction = ((System.Windows.Controls.Button)(target));
            this.btnMismatchedAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 43:
            this.fgMismatchedData = ((FControls.FGrid)(target));
            this.fgMismatchedData.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 44:
            this.rectMismatched = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 45:
            this.btnSettingMismatched = ((System.Windows.Controls.Button)(target));
            this.btnSettingMismatched.Click += new System.Windows.RoutedEventHandler(this.btnSetting_Click);
            return;
            case 46:
            this.btnMismatchedExcel = ((System.Windows.Controls.Button)(target));
            this.btnMismatchedExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 47:
            this.btnMismatchedSave = ((System.Windows.Controls.Button)(target));
            this.btnMismatchedSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 48:
            this.tabitemDNAAccounts = ((System.Windows.Controls.TabItem)(target));
            return;
            case 49:
            this.cmbDNAAccountsActions = ((FControls.FComboBox)(target));
            return;
            case 50:
            this.btnAccountsAction = ((System.Windows.Controls.Button)(target));
            this.btnAccountsAction.Click += new System.Windows.RoutedEventHandler(this.btnDNAAccountsNotify_Click);
            return;
            case 51:
            this.fgDNAAccounts = ((FControls.FGrid)(target));
            this.fgDNAAccounts.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 52:
            this.btnSettingDNAAccounts = ((System.Windows.Controls.Button)(target));
            this.btnSettingDNAAccounts.Click += new System.Windows.RoutedEventHandler(this.btnSetting_Click);
            return;
            case 53:
            this.btnDNAAccountsExcel = ((System.Windows.Controls.Button)(target));
            this.btnDNAAccountsExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 54:
            this.tabitemDAAccounts = ((System.Windows.Controls.TabItem)(target));
            return;
            case 55:
            this.cmbDAAccountsActions = ((FControls.FComboBox)(target));
            return;
            case 56:
            this.btnDAAccountsAction = ((System.Windows.Controls.Button)(target));
            this.btnDAAccountsAction.Click += new System.Windows.RoutedEventHandler(this.btnDNAAccountsNotify_Click);
            return;
            case 57:
            this.fgDAAccounts = ((FControls.FGrid)(target));
            this.fgDAAccounts.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 58:
            this.btnSettingDAAccounts = ((System.Windows.Controls.Button)(target));
            this.btnSettingDAAccounts.Click += new System.Windows.RoutedEventHandler(this.btnSetting_Click);
            return;
            case 59:
            this.btnDAAccountsExcel = ((System.Windows.Controls.Button)(target));
            this.btnDAAccountsExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 60:
            this.tabitemImports = ((System.Windows.Controls.TabItem)(target));
            return;
            case 61:
            this.cmbImportsAction = ((FControls.FComboBox)(target));
            return;
            case 62:
            this.btnImportsAction = ((System.Windows.Controls.Button)(target));
            this.btnImportsAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 63:
            this.fgImports = ((FControls.FGrid)(target));
            this.fgImports.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 64:
            this.btnImportsSave = ((System.Windows.Controls.Button)(target));
            this.btnImportsSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 65:
            this.btnImportsExcel = ((System.Windows.Controls.Button)(target));
            this.btnImportsExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 66:
            this.tabitemReverseCharge = ((System.Windows.Controls.TabItem)(target));
            return;
            case 67:
            this.cmbReverseChargeAction = ((FControls.FComboBox)(target));
            return;
            case 68:
            this.btnReverseChargeAction = ((System.Windows.Controls.Button)(target));
            this.btnReverseChargeAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 69:
            this.fgReverseCharge = ((FControls.FGrid)(target));
            this.fgReverseCharge.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 70:
            this.btnReverseChargeSave = ((System.Windows.Controls.Button)(target));
            this.btnReverseChargeSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 71:
            this.btnReverseChargeExcel = ((System.Windows.Controls.Button)(target));
            this.btnReverseChargeExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 72:
            this.tabitemNilRatedData = ((System.Windows.Controls.TabItem)(target));
            return;
            case 73:
            this.cmbNilRatedDataAction = ((FControls.FComboBox)(target));
            return;
            case 74:
            this.btnNilRatedDataAction = ((System.Windows.Controls.Button)(target));
            this.btnNilRatedDataAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 75:
            this.fgNilRatedData = ((FControls.FGrid)(target));
            this.fgNilRatedData.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 76:
            this.btnNilRatedDataSave = ((System.Windows.Controls.Button)(target));
            this.btnNilRatedDataSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 77:
            this.btnNilRatedDataExcel = ((System.Windows.Controls.Button)(target));
            this.btnNilRatedDataExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 78:
            this.tabitemAdvPaymentsRCMsupplies = ((System.Windows.Controls.TabItem)(target));
            return;
            case 79:
            this.cmbAdvPaymentsRCMsuppliesAction = ((FControls.FComboBox)(target));
            return;
            case 80:
            this.btnAdvPaymentsRCMsuppliesAction = ((System.Windows.Controls.Button)(target));
            this.btnAdvPaymentsRCMsuppliesAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 81:
            this.fgAdvPaymentsRCMsupplies = ((FControls.FGrid)(target));
            this.fgAdvPaymentsRCMsupplies.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 82:
            this.btnAdvPaymentsRCMsuppliesSave = ((System.Windows.Controls.Button)(target));
            this.btnAdvPaymentsRCMsuppliesSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 83:
            this.btnAdvPaymentsRCMsuppliesExcel = ((System.Windows.Controls.Button)(target));
            this.btnAdvPaymentsRCMsuppliesExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 84:
            this.tabitemAdvadjustedRCMSupplies = ((System.Windows.Controls.TabItem)(target));
            return;
            case 85:
            this.cmbAdvadjustedRCMSuppliesAction = ((FControls.FComboBox)(target));
            return;
            case 86:
            this.btnAdvadjustedRCMSuppliesAction = ((System.Windows.Controls.Button)(target));
            this.btnAdvadjustedRCMSuppliesAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 87:
            this.fgAdvadjustedRCMSupplies = ((FControls.FGrid)(target));
            this.fgAdvadjustedRCMSupplies.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 88:
            this.btnAdvadjustedRCMSuppliesSave = ((System.Windows.Controls.Button)(target));
            this.btnAdvadjustedRCMSuppliesSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 89:
            this.btnAdvadjustedRCMSuppliesExcel = ((System.Windows.Controls.Button)(target));
            this.btnAdvadjustedRCMSuppliesExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 90:
            this.tabitemITCReversal = ((System.Windows.Controls.TabItem)(target));
            return;
            case 91:
            this.cmbITCReversalAction = ((FControls.FComboBox)(target));
            return;
            case 92:
            this.btnITCReversalAction = ((System.Windows.Controls.Button)(target));
            this.btnITCReversalAction.Click += new System.Windows.RoutedEventHandler(this.btnAction_Click);
            return;
            case 93:
            this.fgITCReversal = ((FControls.FGrid)(target));
            this.fgITCReversal.Click += new FControls.FGrid.ClickEventHandler(this.fgDetailedViewData_Click);
            return;
            case 94:
            this.btnITCReversalSave = ((System.Windows.Controls.Button)(target));
            this.btnITCReversalSave.Click += new System.Windows.RoutedEventHandler(this.btnSaveFalg_Click);
            return;
            case 95:
            this.btnITCReversalExcel = ((System.Windows.Controls.Button)(target));
            this.btnITCReversalExcel.Click += new System.Windows.RoutedEventHandler(this.btnExportExcel_Click);
            return;
            case 96:
            this.lblStausMsg = ((System.Windows.Controls.Label)(target));
            return;
            case 97:
            this.pbStatus = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 98:
            this.lblStausPercent = ((System.Windows.Controls.Label)(target));
            return;
            }
            this._contentLoaded = true;
        }

        /// <summary>One column per public property of T, one row per item (BL_General's).</summary>
        private System.Data.DataTable ToDataTable<T>(System.Collections.Generic.List<T> items)
        {
            return objBLGen.ToDataTable(items);
        }
    }
}
