/*
 * Builds the whole control tree of the grdPreferences grid in code and attaches the class's event
 * handlers to it. InitializeComponent gives the grid its own NameScope, puts a TabControl in it,
 * then calls one builder per tab in a fixed order: company, miscellaneous, voucher mapping,
 * provisional assessment, integration, e-way bill, e-invoice and returns. It ends with a footer
 * label and two buttons. Each builder creates its TabItem, adds it to the TabControl and fills it
 * through Named, which sets an element's Name and registers it in the grid's scope, and Place,
 * which also appends the element to a panel's Children. Every created control is kept in an
 * internal field. All those fields stay null until InitializeComponent has run, so nothing may
 * read them before then.
 */
using FControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DradeVel.UI
{
    public partial class grdPreferences : Grid
    {
        #region Layout Controls

        /// <summary>
        /// After InitializeComponent this holds the grid itself, because Named(this, ...) returns
        /// its argument; the grid is registered under that name in its own NameScope, alongside its
        /// children.
        /// </summary>
        internal grdPreferences grdGSTPreferences;
        /// <summary>
        /// Root TabControl of the screen. The eight builders each add one TabItem to it, so the tab
        /// order on screen is the order of the Build calls in InitializeComponent.
        /// </summary>
        internal TabControl GSTPreferences;

        // Company
        internal TabItem tabMain;
        /// <summary>
        /// Content of tabMain. It receives stpMult, holding chkMultiEntity and foptMultiEntity, and
        /// then CompGrid, which holds every other company section.
        /// </summary>
        internal Grid HeaderGrid;
        internal StackPanel stpMult;
        internal CheckBox chkMultiEntity;
        internal FOptionControl foptMultiEntity;
        internal Grid CompGrid;
        internal Label lblCompany;
        internal Grid CompanyDetailsGrid;
        internal Label lblCompName;
        internal FTextBox ftxtCompName;
        internal Label lblLegalName;
        internal FTextBox ftxtLegalName;
        internal Label lblCompGSTIN;
        internal FTextBox ftxtCompGSTIN;
        internal Button btndaman;
        internal Label lblCompGSTINRegDate;
        internal FDateTimePicker fdtpCompGSTINRegDate;
        internal Label lblCompOldTIN;
        internal FTextBox ftxtCompOldTIN;
        internal Label lblCompStateName;
        internal FOptionControl foptState;
        internal Button btndau;
        internal FTextBox txtOLDGSTIN;
        internal FTextBox txtOLDStatename;
        internal FTextBox txtOLDStateCode;
        internal Label lblCompStateCode;
        internal FTextBox ftxtCompStateCode;
        internal Label lblCompPIN;
        internal FTextBox ftxtCompPIN;
        internal Label lblCompLYGTurnover;
        internal FTextBox ftxtCompLastFYTurnover;
        internal Label lblCompAprJunTurnover;
        internal FTextBox ftxtCompAprJunTurnover;
        internal Label lblCompPAN;
        internal FTextBox ftxtCompPAN;
        internal Label lblCompTaxPayersType;
        internal FComboBox fcboTaxPayersType;
        internal Label lblCompBankDetails;
        internal Grid CompanyBankDetailsGrid;
        internal Label lblCompBankName;
        internal FTextBox ftxtCompBankName;
        internal Label lblCompBankBranch;
        internal FTextBox ftxtCompBankBranch;
        internal Label lblCompBankAcctNo;
        internal FTextBox ftxtCompBankAcctNo;
        internal FTextBox ftxtBranchIFSC;
        internal FTextBox ftxtUPIID;
        internal GroupBox gbShippingDetails;
        internal Label lblShippingDetails;
        internal StackPanel spShippingDetails;
        internal RadioButton rbShipAddrAccountsMaster;
        internal RadioButton rbShipAddrSeparateMaster;
        internal FOptionControl foptShipAddrSeparateMaster;
        internal CheckBox chkShipMasterValidateGSTIN;
        internal RadioButton rbShipAddrVoucherLevel;
        internal StackPanel TypeofSignature;
        internal Label lblSignatureType;
        internal RadioButton rbDSC;
        internal RadioButton rbEVC;
        internal Label lblPANNumber;
        internal FTextBox ftxtPAN;
        internal RadioButton rbESign;
        internal Label lblAadharNumber;
        internal FTextBox ftxtAadharNumber;
        internal StackPanel ISD;
        internal Label lblISD;
        internal CheckBox chkISD;
        internal Label lblISDGSTIN;
        internal FTextBox ftxtISDGSTIN;

        // Miscellaneous
        internal TabItem tabMiscellaneous;
        internal Grid MiscellaneousGrid;
        internal Label lblEcomTIN;
        internal RadioButton rbECommSeparateMaster;
        internal FOptionControl foptECommSeparateMaster;
        internal RadioButton rbeTINExtraField;
        internal FTextBox ftxteTINExtraField;
        internal CheckBox chkEnableSectionNineFive;
        internal Label lblB2CData;
        internal RadioButton rbB2CMonthWise;
        internal RadioButton rbB2CDateWise;
        internal CheckBox chkAutoUpdate;
        internal Label lblTime;
        internal FTimePickerControl ftpkrUpdateTime;
        /// <summary>
        /// Besides the daily controls, this grid also holds chkRCMMonthly, lblRCMMonthlyAppDate,
        /// cmbRCMMonthlyAppDate and btnRCMMonthly, so changing its Visibility affects both the
        /// daily and the monthly rows.
        /// </summary>
        internal Grid RCMDailyGrid;
        internal CheckBox chkRCMDaily;
        internal Label lblRCMDailyAppDate;
        internal FDateTimePicker fdtpRCMDailyAppDate;
        internal Button btnRCMDaily;
        internal CheckBox chkRCMMonthly;
        internal Label lblRCMMonthlyAppDate;
        internal FComboBox cmbRCMMonthlyAppDate;
        internal Button btnRCMMonthly;
        internal CheckBox chkReportUOM;
        internal CheckBox chkInvNoValidate;
        internal CheckBox chkVoucherValidation;
        internal CheckBox chkvalidategstin;
        internal FComboBox cmbCNDNDelinkDate;
        internal CheckBox chkEligibilityCapGoods;
        internal FGrid fgEligibleCapitalGoodsTaxes;
        internal Grid MiscellaneousLeftGrid;
        internal CheckBox chkeInvHSNWise;
        internal CheckBox chkbQRCodeforB2C;
        internal CheckBox chkbItemtypeHSNcode;
        internal CheckBox chkEmailJSON;
        internal CheckBox chkDonotshowpopup;

        // Voucher Mapping
        internal TabItem tabVoucherMapping;
        /// <summary>
        /// This grid and its three buttons sit in a Grid that BuildVoucherMappingTab creates as a
        /// local. That container has no field and no registered name, so FindName cannot reach it.
        /// </summary>
        internal FGrid fgVoucherMapping;
        internal Button btnVMNew;
        internal Button btnVMEdit;
        internal Button btnVMDelete;

        // Provisional Assessment
        internal TabItem tabProvAssessment;
        internal Grid ProvisionalAssessmentGrid;
        internal CheckBox chkProvAssessment;
        internal Grid ProvAssessmentGrid;
        internal Label lblProvAssOrderNo;
        internal FTextBox ftxtProvAssOrderNo;
        internal Label lblProducts;
        internal FOptionControl foptProduct;
        internal Button btnProvAssAdd;
        internal Label lblProvAssOrderDate;
        internal FDateTimePicker fdtpProvAssOrderDate;
        internal Label lblProvAssListOfProdcuts;
        internal ListView listviewProvAssProducts;
        internal Label lblProvAssWef;
        internal FDateTimePicker fdtpProvAssWef;
        internal Label lblProvAssWet;
        internal FDateTimePicker fdtpProvAssWet;
        internal CheckBox chkExtendProvAssessment;
        internal Grid ExtendProvAssessmentGrid;
        internal Label lblExtendProvAssWef;
        internal FDateTimePicker fdtpExtendProvAssWef;
        internal Label lblExtendProvAssWet;
        internal FDateTimePicker fdtpExtendProvAssWet;
        internal FGrid fgProvAssessment;
        internal Button btnProvAssNew;
        internal Button btnProvAssSave;
        internal Button btnProvAssEdit;
        internal Button btnProvAssDelete;

        // Integration
        internal TabItem tabIntegration;
        internal Grid IntegrationHeaderGrid;
        internal Grid IntegrationCompGrid;
        internal Grid IntegrationGrid;
        internal Label lblInUserName;
        internal FTextBox ftxtInUserName;
        internal Label lblInContactPersonName;
        internal FTextBox ftxtInContactPersonName;
        internal Label lblInMobileNo;
        internal FTextBox ftxtInMobileNo;
        internal Label lblInPhoneNo;
        internal FTextBox ftxtInPhoneNo;
        internal Label lblInAddress;
        internal FTextBox ftxtInAddress;
        internal Label lblInAddress1;
        internal FTextBox ftxtInAddress1;
        internal Label lblCity;
        internal FOptionControl foptCity;
        internal Label lblInDistrict;
        internal FTextBox ftxtInDistrict;
        internal Label lblInEmail;
        internal FTextBox ftxtInEmail;
        internal Label lblInPIN;
        internal FTextBox ftxtInPIN;

        // E-WayBill
        internal TabItem tabeWayBill;
        internal Grid eWayBillGrid;
        internal CheckBox chkeWayBillShowContent;
        internal CheckBox chkeWayBillVouchers;
        internal CheckBox chkExpImpPointPIN;
        internal FOptionControl foptExpImpPointPIN;
        internal CheckBox chkEWBEINVValues;
        internal RadioButton rbeWayBillNone;
        internal RadioButton rbeWayBillSendSMS;
        /// <summary>
        /// Each of these three panels wraps a label and its input box. Setting Visibility on the
        /// panel shows or hides both together.
        /// </summary>
        internal StackPanel paneleWayBillMobileNo;
        internal Label lbleWayBillMobileNo;
        internal FTextBox ftxteWayBillMobileNo;
        internal RadioButton rbeWayBillOnline;
        internal StackPanel paneleWayBillOnlineUser;
        internal Label lbleWayBillUsername;
        internal FTextBox ftxteWayBillUsername;
        internal StackPanel paneleWayBillOnlinePassword;
        internal Label lbleWayBillPassword;
        internal FPasswordBox ftxteWayBillPassword;
        internal GroupBox gbEWBCredentials;
        internal Label lblEWBCredentials;
        internal FGrid fgEWBCredentials;
        internal StackPanel spEWBCredentials;
        internal Button btnEWBMasterValidate;

        // E-Invoice
        internal TabItem tabeInvoice;
        internal StackPanel spEInvoice;
        internal CheckBox chkEInvoice;
        internal StackPanel spDispatchDetails;
        internal RadioButton rbnEInvDisCompDetails;
        internal RadioButton rbnEInvDisSeparateMaster;
        internal FOptionControl foptEInvDisSeparateMaster;
        internal Grid eInvoiceGrid;
        /// <summary>
        /// spEInvSingleEntity and spEInvMultiEntity are both children of eInvoiceGrid, added in
        /// that order. The matching pair for the returns tab, spReturnsSingleEntity and
        /// spReturnsMultiEntity, is built the same way under ReturnsGrid.
        /// </summary>
        internal StackPanel spEInvSingleEntity;
        internal StackPanel paneleInvoiceUserName;
        internal Label lbleInvUsername;
        internal FTextBox ftxteInvUsername;
        internal StackPanel paneleInvoicePassword;
        internal Label lbleInvPassword;
        internal FPasswordBox ftxteInvPassword;
        internal StackPanel spEInvMultiEntity;
        internal GroupBox gbEInvMultiEntity;
        internal Label lblEInvMultiEntity;
        internal FGrid fgEInvMultiEntity;
        internal FGrid fgEInvoiceVMapping;
        internal StackPanel spEInvVMButtons;
        internal Button btnEInvVMNew;
        internal Button btnEInvVMEdit;
        internal Button btnEInvVMDelete;

        // Returns
        internal TabItem tabReturns;
        internal StackPanel spReturns;
        internal CheckBox chkReturns;
        internal Grid ReturnsGrid;
        internal StackPanel spReturnsSingleEntity;
        internal StackPanel panelReturnsUserName;
        internal Label lblReturnsUsername;
        internal FTextBox ftxtReturnsUsername;
        internal Button btnReturnsValidate;
        internal Button btnReturnsDelete;
        internal StackPanel panelReturnsUserNameDesc;
        internal Label lblReturnsUserNameDesc;
        internal StackPanel spReturnsMultiEntity;
        internal GroupBox gReturnsMultiEntity;
        internal FGrid fgReturnsMultiEntity;
        internal StackPanel panelMEReturnsUserNameDesc;
        internal Label lblMEReturnsUserNameDesc;

        // Footer
        internal Label lblVersion;
        /// <summary>
        /// btnSave and btnClose are added straight to the grid after all eight tabs, so they sit
        /// outside the TabControl and stay reachable whichever tab is selected.
        /// </summary>
        internal Button btnSave;
        internal Button btnClose;

        #endregion

        #region Layout

        /// <summary>
        /// Builds the preference screen controls and wires their events.
        /// </summary>
        public void InitializeComponent()
        {
            NameScope.SetNameScope(this, new NameScope());
            grdGSTPreferences = Named(this, "grdGSTPreferences");

            GSTPreferences = Place(this, new TabControl(), "GSTPreferences");
            GSTPreferences.SelectionChanged += GSTPreferences_SelectionChanged;

            BuildCompanyTab();
            BuildMiscellaneousTab();
            BuildVoucherMappingTab();
            BuildProvAssessmentTab();
            BuildIntegrationTab();
            BuildeWayBillTab();
            BuildeInvoiceTab();
            BuildReturnsTab();

            lblVersion = Place(this, new Label(), "lblVersion");

            btnSave = Place(this, new Button(), "btnSave");
            btnSave.Click += btnSave_Click;

            btnClose = Place(this, new Button(), "btnClose");
            btnClose.Click += btnClose_Click;
        }

        /// <summary>
        /// Fills the first tab. Like every builder, it starts by adding to GSTPreferences.Items, so
        /// it must run after InitializeComponent has created GSTPreferences; called earlier, that
        /// field is null and the Items access throws a NullReferenceException.
        /// </summary>
        private void BuildCompanyTab()
        {
            // TabItem is not a Panel, so it is registered with Named and attached through
            // Items.Add rather than Place.
            tabMain = Named(new TabItem(), "tabMain");
            GSTPreferences.Items.Add(tabMain);

            HeaderGrid = Named(new Grid(), "HeaderGrid");
            // A TabItem's Content holds one element. HeaderGrid is that root, and everything else
            // on the tab is placed beneath it.
            tabMain.Content = HeaderGrid;

            stpMult = Place(HeaderGrid, new StackPanel(), "stpMult");
            chkMultiEntity = Place(stpMult, new CheckBox(), "chkMultiEntity");
            // The handler is attached to Click, not Checked. Click is raised when the user toggles
            // the box, both when ticking and when unticking it, but not when IsChecked is set from
            // code. Loading a saved value into this box therefore does not run
            // chkMultiEntity_Checked.
            chkMultiEntity.Click += chkMultiEntity_Checked;
            foptMultiEntity = Place(stpMult, new FOptionControl(), "foptMultiEntity");

            CompGrid = Place(HeaderGrid, new Grid(), "CompGrid");
            lblCompany = Place(CompGrid, new Label(), "lblCompany");

            #region Company Details

            // Controls go into this grid as label and input pairs. Children order is the order of
            // these Place calls.
            CompanyDetailsGrid = Place(CompGrid, new Grid(), "CompanyDetailsGrid");
            lblCompName = Place(CompanyDetailsGrid, new Label(), "lblCompName");
            ftxtCompName = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompName");
            lblLegalName = Place(CompanyDetailsGrid, new Label(), "lblLegalName");
            ftxtLegalName = Place(CompanyDetailsGrid, new FTextBox(), "ftxtLegalName");
            lblCompGSTIN = Place(CompanyDetailsGrid, new Label(), "lblCompGSTIN");
            // ftxtTextBox_LostKeyboardFocus is shared by seven boxes: ftxtCompGSTIN,
            // ftxtCompOldTIN, ftxtCompPAN, ftxtPAN, ftxtAadharNumber, ftxtInEmail and
            // ftxtReturnsUsername. Any per-field behaviour has to be chosen from the sender. The
            // cast subscribes to the event as declared on UIElement.
            ftxtCompGSTIN = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompGSTIN");
            ((UIElement)ftxtCompGSTIN).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            btndaman = Place(CompanyDetailsGrid, new Button(), "btndaman");
            btndaman.Click += btndaman_Click;
            lblCompGSTINRegDate = Place(CompanyDetailsGrid, new Label(), "lblCompGSTINRegDate");
            fdtpCompGSTINRegDate = Place(CompanyDetailsGrid, new FDateTimePicker(), "fdtpCompGSTINRegDate");
            lblCompOldTIN = Place(CompanyDetailsGrid, new Label(), "lblCompOldTIN");
            // This box gets two handlers. TextChanged runs on every edit, including Text
            // assignments from code. LostKeyboardFocus runs once when focus leaves. Typing two
            // characters and pressing Tab runs ftxtCompOldTIN_TextChanged twice and then the
            // shared focus handler once.
            ftxtCompOldTIN = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompOldTIN");
            ((UIElement)ftxtCompOldTIN).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            ((TextBoxBase)ftxtCompOldTIN).TextChanged += ftxtCompOldTIN_TextChanged;
            lblCompStateName = Place(CompanyDetailsGrid, new Label(), "lblCompStateName");
            foptState = Place(CompanyDetailsGrid, new FOptionControl(), "foptState");
            // foptState is the only FOptionControl on this screen whose SelectedIDChanged is
            // observed; the other option controls are handled on LostFocus or have no handler
            // here.
            foptState.SelectedIDChanged += foptState_SelectedIDChanged;
            btndau = Place(CompanyDetailsGrid, new Button(), "btndau");
            // btndau reuses btndaman_Click. A click on either button reaches the same handler,
            // which can tell them apart only through the sender.
            btndau.Click += btndaman_Click;
            // txtOLDGSTIN, txtOLDStatename and txtOLDStateCode are placed in CompanyDetailsGrid
            // but get no event handlers in this layout code.
            txtOLDGSTIN = Place(CompanyDetailsGrid, new FTextBox(), "txtOLDGSTIN");
            txtOLDStatename = Place(CompanyDetailsGrid, new FTextBox(), "txtOLDStatename");
            txtOLDStateCode = Place(CompanyDetailsGrid, new FTextBox(), "txtOLDStateCode");
            lblCompStateCode = Place(CompanyDetailsGrid, new Label(), "lblCompStateCode");
            ftxtCompStateCode = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompStateCode");
            lblCompPIN = Place(CompanyDetailsGrid, new Label(), "lblCompPIN");
            // ftxtPIN_TextChanged also serves ftxtInPIN on the integration tab, so the handler
            // receives text changes from both PIN boxes.
            ftxtCompPIN = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompPIN");
            ((TextBoxBase)ftxtCompPIN).TextChanged += ftxtPIN_TextChanged;
            lblCompLYGTurnover = Place(CompanyDetailsGrid, new Label(), "lblCompLYGTurnover");
            // Each turnover box has its own TextChanged handler, unlike the PIN and mobile number
            // boxes, which share theirs.
            ftxtCompLastFYTurnover = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompLastFYTurnover");
            ((TextBoxBase)ftxtCompLastFYTurnover).TextChanged += ftxtCompLastFYTurnover_TextChanged;
            lblCompAprJunTurnover = Place(CompanyDetailsGrid, new Label(), "lblCompAprJunTurnover");
            ftxtCompAprJunTurnover = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompAprJunTurnover");
            ((TextBoxBase)ftxtCompAprJunTurnover).TextChanged += ftxtCompAprJunTurnover_TextChanged;
            lblCompPAN = Place(CompanyDetailsGrid, new Label(), "lblCompPAN");
            ftxtCompPAN = Place(CompanyDetailsGrid, new FTextBox(), "ftxtCompPAN");
            ((UIElement)ftxtCompPAN).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            lblCompTaxPayersType = Place(CompanyDetailsGrid, new Label(), "lblCompTaxPayersType");
            // FComboBox converts to Selector, as the cast on cmbRCMMonthlyAppDate shows.
            // Selector.SelectionChanged is a bubbling routed event, so a change in this combo also
            // reaches GSTPreferences_SelectionChanged on the enclosing TabControl. That handler
            // receives combo changes as well as tab changes and can separate them only by the
            // event's source.
            fcboTaxPayersType = Place(CompanyDetailsGrid, new FComboBox(), "fcboTaxPayersType");

            #endregion Company Details

            #region Bank Details

            // The bank section is added to CompGrid after the company details grid, with its own
            // label and nested grid.
            lblCompBankDetails = Place(CompGrid, new Label(), "lblCompBankDetails");
            CompanyBankDetailsGrid = Place(CompGrid, new Grid(), "CompanyBankDetailsGrid");
            lblCompBankName = Place(CompanyBankDetailsGrid, new Label(), "lblCompBankName");
            ftxtCompBankName = Place(CompanyBankDetailsGrid, new FTextBox(), "ftxtCompBankName");
            lblCompBankBranch = Place(CompanyBankDetailsGrid, new Label(), "lblCompBankBranch");
            ftxtCompBankBranch = Place(CompanyBankDetailsGrid, new FTextBox(), "ftxtCompBankBranch");
            lblCompBankAcctNo = Place(CompanyBankDetailsGrid, new Label(), "lblCompBankAcctNo");
            ftxtCompBankAcctNo = Place(CompanyBankDetailsGrid, new FTextBox(), "ftxtCompBankAcctNo");
            ftxtBranchIFSC = Place(CompanyBankDetailsGrid, new FTextBox(), "ftxtBranchIFSC");
            ftxtUPIID = Place(CompanyBankDetailsGrid, new FTextBox(), "ftxtUPIID");

            #endregion Bank Details

            #region Shipping Details

            // GroupBox is a ContentControl, not a Panel. Its header label and content panel are
            // therefore registered with Named and assigned to Header and Content, instead of being
            // placed.
            gbShippingDetails = Place(CompGrid, new GroupBox(), "gbShippingDetails");
            lblShippingDetails = Named(new Label(), "lblShippingDetails");
            gbShippingDetails.Header = lblShippingDetails;
            spShippingDetails = Named(new StackPanel(), "spShippingDetails");
            gbShippingDetails.Content = spShippingDetails;
            rbShipAddrAccountsMaster = Place(spShippingDetails, new RadioButton(), "rbShipAddrAccountsMaster");
            // The three shipping radio buttons share spShippingDetails as parent and have no
            // GroupName set here, so WPF treats them as one group, in which ticking one unticks
            // the others. All three Click events go to rbShipAddrSeparateMaster_Checked. Click is
            // raised even on a button that is already checked, so the handler runs on every click
            // and must read which button is checked.
            rbShipAddrAccountsMaster.Click += rbShipAddrSeparateMaster_Checked;
            rbShipAddrSeparateMaster = Place(spShippingDetails, new RadioButton(), "rbShipAddrSeparateMaster");
            rbShipAddrSeparateMaster.Click += rbShipAddrSeparateMaster_Checked;
            // LostFocus is a bubbling routed event, so foptShipAddrSeparateMaster_LostFocus also
            // runs when a focused element inside this option control loses focus, not only when
            // the control as a whole does.
            foptShipAddrSeparateMaster = Place(spShippingDetails, new FOptionControl(), "foptShipAddrSeparateMaster");
            ((UIElement)foptShipAddrSeparateMaster).LostFocus += foptShipAddrSeparateMaster_LostFocus;
            chkShipMasterValidateGSTIN = Place(spShippingDetails, new CheckBox(), "chkShipMasterValidateGSTIN");
            rbShipAddrVoucherLevel = Place(spShippingDetails, new RadioButton(), "rbShipAddrVoucherLevel");
            rbShipAddrVoucherLevel.Click += rbShipAddrSeparateMaster_Checked;

            #endregion Shipping Details

            #region Signature

            // rbDSC, rbEVC and rbESign share this panel and so form one radio group. lblPANNumber
            // and ftxtPAN follow rbEVC, and lblAadharNumber and ftxtAadharNumber follow rbESign,
            // in the same stacking order.
            TypeofSignature = Place(CompGrid, new StackPanel(), "TypeofSignature");
            lblSignatureType = Place(TypeofSignature, new Label(), "lblSignatureType");
            rbDSC = Place(TypeofSignature, new RadioButton(), "rbDSC");
            // rbSignatureType_Checked is wired to Click on all three signature buttons. It runs
            // only on user clicks, not when IsChecked is set from code while settings are loaded.
            rbDSC.Click += rbSignatureType_Checked;
            rbEVC = Place(TypeofSignature, new RadioButton(), "rbEVC");
            rbEVC.Click += rbSignatureType_Checked;
            lblPANNumber = Place(TypeofSignature, new Label(), "lblPANNumber");
            ftxtPAN = Place(TypeofSignature, new FTextBox(), "ftxtPAN");
            ((UIElement)ftxtPAN).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            rbESign = Place(TypeofSignature, new RadioButton(), "rbESign");
            rbESign.Click += rbSignatureType_Checked;
            lblAadharNumber = Place(TypeofSignature, new Label(), "lblAadharNumber");
            // As with ftxtCompOldTIN, this box has both the shared focus handler and its own
            // TextChanged handler.
            ftxtAadharNumber = Place(TypeofSignature, new FTextBox(), "ftxtAadharNumber");
            ((UIElement)ftxtAadharNumber).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            ((TextBoxBase)ftxtAadharNumber).TextChanged += ftxtAadharNumber_TextChanged;

            #endregion Signature

            #region ISD

            ISD = Place(CompGrid, new StackPanel(), "ISD");
            lblISD = Place(ISD, new Label(), "lblISD");
            chkISD = Place(ISD, new CheckBox(), "chkISD");
            // chkISD_Checked is wired to Click, so it runs on both ticking and unticking by the
            // user, and not on programmatic changes.
            chkISD.Click += chkISD_Checked;
            lblISDGSTIN = Place(ISD, new Label(), "lblISDGSTIN");
            ftxtISDGSTIN = Place(ISD, new FTextBox(), "ftxtISDGSTIN");

            #endregion ISD
        }

        /// <summary>
        /// Fills the second tab. Most controls go straight into MiscellaneousGrid. The daily and
        /// monthly controls go into the nested RCMDailyGrid, and a last set of check boxes goes
        /// into MiscellaneousLeftGrid, which is added at the end.
        /// </summary>
        private void BuildMiscellaneousTab()
        {
            tabMiscellaneous = Named(new TabItem(), "tabMiscellaneous");
            GSTPreferences.Items.Add(tabMiscellaneous);

            MiscellaneousGrid = Named(new Grid(), "MiscellaneousGrid");
            tabMiscellaneous.Content = MiscellaneousGrid;

            lblEcomTIN = Place(MiscellaneousGrid, new Label(), "lblEcomTIN");
            // Radio buttons with no GroupName are grouped by parent. rbECommSeparateMaster,
            // rbeTINExtraField, rbB2CMonthWise and rbB2CDateWise all have MiscellaneousGrid as
            // parent, so unless a GroupName is given to them elsewhere, they form a single group.
            // Only the first two are wired here, both to rbEComeTIN_Click.
            rbECommSeparateMaster = Place(MiscellaneousGrid, new RadioButton(), "rbECommSeparateMaster");
            rbECommSeparateMaster.Click += rbEComeTIN_Click;
            foptECommSeparateMaster = Place(MiscellaneousGrid, new FOptionControl(), "foptECommSeparateMaster");
            ((UIElement)foptECommSeparateMaster).LostFocus += foptECommSeparateMaster_LostFocus;
            rbeTINExtraField = Place(MiscellaneousGrid, new RadioButton(), "rbeTINExtraField");
            rbeTINExtraField.Click += rbEComeTIN_Click;
            ftxteTINExtraField = Place(MiscellaneousGrid, new FTextBox(), "ftxteTINExtraField");
            chkEnableSectionNineFive = Place(MiscellaneousGrid, new CheckBox(), "chkEnableSectionNineFive");
            lblB2CData = Place(MiscellaneousGrid, new Label(), "lblB2CData");
            rbB2CMonthWise = Place(MiscellaneousGrid, new RadioButton(), "rbB2CMonthWise");
            rbB2CDateWise = Place(MiscellaneousGrid, new RadioButton(), "rbB2CDateWise");
            chkAutoUpdate = Place(MiscellaneousGrid, new CheckBox(), "chkAutoUpdate");
            // Unlike Click, Checked is raised whenever IsChecked changes to true, including from
            // code. Setting IsChecked = true while loading runs chkAutoUpdate_Checked. Setting it
            // to true when it is already true raises nothing.
            chkAutoUpdate.Checked += chkAutoUpdate_Checked;
            chkAutoUpdate.Unchecked += chkAutoUpdate_Unchecked;
            lblTime = Place(MiscellaneousGrid, new Label(), "lblTime");
            // ftpkrUpdateTime has no handler here; its value is only available by reading the
            // control.
            ftpkrUpdateTime = Place(MiscellaneousGrid, new FTimePickerControl(), "ftpkrUpdateTime");

            #region RCM

            RCMDailyGrid = Place(MiscellaneousGrid, new Grid(), "RCMDailyGrid");
            chkRCMDaily = Place(RCMDailyGrid, new CheckBox(), "chkRCMDaily");
            // chkRCMDaily has separate Checked and Unchecked handlers, so each direction of the
            // change reaches its own method, including changes made from code.
            chkRCMDaily.Checked += chkRCMDaily_Checked;
            chkRCMDaily.Unchecked += chkRCMDaily_Unchecked;
            lblRCMDailyAppDate = Place(RCMDailyGrid, new Label(), "lblRCMDailyAppDate");
            fdtpRCMDailyAppDate = Place(RCMDailyGrid, new FDateTimePicker(), "fdtpRCMDailyAppDate");
            btnRCMDaily = Place(RCMDailyGrid, new Button(), "btnRCMDaily");
            btnRCMDaily.Click += btnRCMDaily_Click;
            chkRCMMonthly = Place(RCMDailyGrid, new CheckBox(), "chkRCMMonthly");
            // chkRCMMonthly is wired like chkRCMDaily, with one handler per direction.
            chkRCMMonthly.Checked += chkRCMMonthly_Checked;
            chkRCMMonthly.Unchecked += chkRCMMonthly_Unchecked;
            lblRCMMonthlyAppDate = Place(RCMDailyGrid, new Label(), "lblRCMMonthlyAppDate");
            // cmbRCMMonthlyAppDate_SelectionChanged runs first, because handlers on the source
            // element come before those on its ancestors. The event then bubbles on to
            // GSTPreferences_SelectionChanged unless a handler marks it Handled.
            cmbRCMMonthlyAppDate = Place(RCMDailyGrid, new FComboBox(), "cmbRCMMonthlyAppDate");
            ((Selector)cmbRCMMonthlyAppDate).SelectionChanged += cmbRCMMonthlyAppDate_SelectionChanged;
            btnRCMMonthly = Place(RCMDailyGrid, new Button(), "btnRCMMonthly");
            btnRCMMonthly.Click += btnRCMMonthly_Click;

            #endregion RCM

            chkReportUOM = Place(MiscellaneousGrid, new CheckBox(), "chkReportUOM");
            chkInvNoValidate = Place(MiscellaneousGrid, new CheckBox(), "chkInvNoValidate");
            chkVoucherValidation = Place(MiscellaneousGrid, new CheckBox(), "chkVoucherValidation");
            chkvalidategstin = Place(MiscellaneousGrid, new CheckBox(), "chkvalidategstin");
            // Only Checked is wired for chkvalidategstin. Unticking it runs no handler from this
            // file, so its cleared state is seen only by reading IsChecked.
            chkvalidategstin.Checked += chkvalidategstin_Checked;
            // cmbCNDNDelinkDate has no handler of its own, but its SelectionChanged still bubbles
            // to GSTPreferences_SelectionChanged.
            cmbCNDNDelinkDate = Place(MiscellaneousGrid, new FComboBox(), "cmbCNDNDelinkDate");
            chkEligibilityCapGoods = Place(MiscellaneousGrid, new CheckBox(), "chkEligibilityCapGoods");
            // chkEligibilityCapGoods_Click runs on user clicks in both directions.
            // fgEligibleCapitalGoodsTaxes is placed right after it in the same grid.
            chkEligibilityCapGoods.Click += chkEligibilityCapGoods_Click;
            fgEligibleCapitalGoodsTaxes = Place(MiscellaneousGrid, new FGrid(), "fgEligibleCapitalGoodsTaxes");

            MiscellaneousLeftGrid = Place(MiscellaneousGrid, new Grid(), "MiscellaneousLeftGrid");
            chkeInvHSNWise = Place(MiscellaneousLeftGrid, new CheckBox(), "chkeInvHSNWise");
            // Like chkvalidategstin, chkeInvHSNWise and chkbQRCodeforB2C have only Checked wired,
            // so unticking either runs no handler here.
            chkeInvHSNWise.Checked += chkeInvHSNWise_Checked;
            chkbQRCodeforB2C = Place(MiscellaneousLeftGrid, new CheckBox(), "chkbQRCodeforB2C");
            chkbQRCodeforB2C.Checked += chkbQRCodeforB2C_Checked;
            chkbItemtypeHSNcode = Place(MiscellaneousLeftGrid, new CheckBox(), "chkbItemtypeHSNcode");
            chkEmailJSON = Place(MiscellaneousLeftGrid, new CheckBox(), "chkEmailJSON");
            chkDonotshowpopup = Place(MiscellaneousLeftGrid, new CheckBox(), "chkDonotshowpopup");
        }

        /// <summary>
        /// Fills the voucher mapping tab with a grid and New, Edit and Delete buttons, each with
        /// its own Click handler.
        /// </summary>
        private void BuildVoucherMappingTab()
        {
            tabVoucherMapping = Named(new TabItem(), "tabVoucherMapping");
            GSTPreferences.Items.Add(tabVoucherMapping);

            // This container is created without Named, so it gets no name or field. Only the
            // controls placed inside it are registered.
            Grid voucherMappingGrid = new Grid();
            tabVoucherMapping.Content = voucherMappingGrid;

            fgVoucherMapping = Place(voucherMappingGrid, new FGrid(), "fgVoucherMapping");
            btnVMNew = Place(voucherMappingGrid, new Button(), "btnVMNew");
            btnVMNew.Click += btnVMNew_Click;
            btnVMEdit = Place(voucherMappingGrid, new Button(), "btnVMEdit");
            btnVMEdit.Click += btnVMEdit_Click;
            btnVMDelete = Place(voucherMappingGrid, new Button(), "btnVMDelete");
            btnVMDelete.Click += btnVMDelete_Click;
        }

        /// <summary>
        /// Fills the provisional assessment tab. chkProvAssessment comes first. ProvAssessmentGrid
        /// holds the entry fields, with ExtendProvAssessmentGrid nested inside it. fgProvAssessment
        /// and its four buttons follow in the outer grid.
        /// </summary>
        private void BuildProvAssessmentTab()
        {
            tabProvAssessment = Named(new TabItem(), "tabProvAssessment");
            GSTPreferences.Items.Add(tabProvAssessment);

            ProvisionalAssessmentGrid = Named(new Grid(), "ProvisionalAssessmentGrid");
            tabProvAssessment.Content = ProvisionalAssessmentGrid;

            chkProvAssessment = Place(ProvisionalAssessmentGrid, new CheckBox(), "chkProvAssessment");
            // chkProvAssessment_Click is attached to Click, so it reacts to user toggling only,
            // not to IsChecked set from code.
            chkProvAssessment.Click += chkProvAssessment_Click;

            ProvAssessmentGrid = Place(ProvisionalAssessmentGrid, new Grid(), "ProvAssessmentGrid");
            lblProvAssOrderNo = Place(ProvAssessmentGrid, new Label(), "lblProvAssOrderNo");
            // This box uses LostFocus, not the LostKeyboardFocus used by the company boxes.
            // LostFocus tracks logical focus, which WPF keeps when the user switches to another
            // window. Switching windows therefore runs LostKeyboardFocus handlers but not
            // ftxtProvAssOrderNo_LostFocus.
            ftxtProvAssOrderNo = Place(ProvAssessmentGrid, new FTextBox(), "ftxtProvAssOrderNo");
            ((UIElement)ftxtProvAssOrderNo).LostFocus += ftxtProvAssOrderNo_LostFocus;
            lblProducts = Place(ProvAssessmentGrid, new Label(), "lblProducts");
            // foptProduct has no handler here; btnProvAssAdd_Click is the reaction point for this
            // row.
            foptProduct = Place(ProvAssessmentGrid, new FOptionControl(), "foptProduct");
            btnProvAssAdd = Place(ProvAssessmentGrid, new Button(), "btnProvAssAdd");
            btnProvAssAdd.Click += btnProvAssAdd_Click;
            lblProvAssOrderDate = Place(ProvAssessmentGrid, new Label(), "lblProvAssOrderDate");
            fdtpProvAssOrderDate = Place(ProvAssessmentGrid, new FDateTimePicker(), "fdtpProvAssOrderDate");
            lblProvAssListOfProdcuts = Place(ProvAssessmentGrid, new Label(), "lblProvAssListOfProdcuts");
            // ListView is a Selector, so a selection change in this list also bubbles up to
            // GSTPreferences_SelectionChanged.
            listviewProvAssProducts = Place(ProvAssessmentGrid, new ListView(), "listviewProvAssProducts");
            lblProvAssWef = Place(ProvAssessmentGrid, new Label(), "lblProvAssWef");
            fdtpProvAssWef = Place(ProvAssessmentGrid, new FDateTimePicker(), "fdtpProvAssWef");
            ((UIElement)fdtpProvAssWef).LostFocus += fdtpDatePicker_LostFocus;
            lblProvAssWet = Place(ProvAssessmentGrid, new Label(), "lblProvAssWet");
            fdtpProvAssWet = Place(ProvAssessmentGrid, new FDateTimePicker(), "fdtpProvAssWet");
            ((UIElement)fdtpProvAssWet).LostFocus += fdtpDatePicker_LostFocus;
            chkExtendProvAssessment = Place(ProvAssessmentGrid, new CheckBox(), "chkExtendProvAssessment");
            // chkExtendProvAssessment_Click is attached to Click, so it runs on user clicks in
            // either direction.
            chkExtendProvAssessment.Click += chkExtendProvAssessment_Click;

            // Nested inside ProvAssessmentGrid, so collapsing ProvAssessmentGrid also hides these
            // extension date controls, whatever their own Visibility.
            ExtendProvAssessmentGrid = Place(ProvAssessmentGrid, new Grid(), "ExtendProvAssessmentGrid");
            lblExtendProvAssWef = Place(ExtendProvAssessmentGrid, new Label(), "lblExtendProvAssWef");
            fdtpExtendProvAssWef = Place(ExtendProvAssessmentGrid, new FDateTimePicker(), "fdtpExtendProvAssWef");
            ((UIElement)fdtpExtendProvAssWef).LostFocus += fdtpDatePicker_LostFocus;
            lblExtendProvAssWet = Place(ExtendProvAssessmentGrid, new Label(), "lblExtendProvAssWet");
            fdtpExtendProvAssWet = Place(ExtendProvAssessmentGrid, new FDateTimePicker(), "fdtpExtendProvAssWet");
            ((UIElement)fdtpExtendProvAssWet).LostFocus += fdtpDatePicker_LostFocus;

            // The grid and the New, Save, Edit and Delete buttons go into the outer
            // ProvisionalAssessmentGrid. They stay visible when ProvAssessmentGrid is hidden.
            fgProvAssessment = Place(ProvisionalAssessmentGrid, new FGrid(), "fgProvAssessment");
            btnProvAssNew = Place(ProvisionalAssessmentGrid, new Button(), "btnProvAssNew");
            btnProvAssNew.Click += btnProvAssNew_Click;
            btnProvAssSave = Place(ProvisionalAssessmentGrid, new Button(), "btnProvAssSave");
            btnProvAssSave.Click += btnProvAssSave_Click;
            btnProvAssEdit = Place(ProvisionalAssessmentGrid, new Button(), "btnProvAssEdit");
            btnProvAssEdit.Click += btnProvAssEdit_Click;
            btnProvAssDelete = Place(ProvisionalAssessmentGrid, new Button(), "btnProvAssDelete");
            btnProvAssDelete.Click += btnProvAssDelete_Click;
        }

        /// <summary>
        /// Fills the integration tab. Three grids are nested, IntegrationHeaderGrid holding
        /// IntegrationCompGrid holding IntegrationGrid, and every field goes into the innermost
        /// one.
        /// </summary>
        private void BuildIntegrationTab()
        {
            tabIntegration = Named(new TabItem(), "tabIntegration");
            GSTPreferences.Items.Add(tabIntegration);

            IntegrationHeaderGrid = Named(new Grid(), "IntegrationHeaderGrid");
            tabIntegration.Content = IntegrationHeaderGrid;
            IntegrationCompGrid = Place(IntegrationHeaderGrid, new Grid(), "IntegrationCompGrid");
            IntegrationGrid = Place(IntegrationCompGrid, new Grid(), "IntegrationGrid");

            lblInUserName = Place(IntegrationGrid, new Label(), "lblInUserName");
            ftxtInUserName = Place(IntegrationGrid, new FTextBox(), "ftxtInUserName");
            lblInContactPersonName = Place(IntegrationGrid, new Label(), "lblInContactPersonName");
            ftxtInContactPersonName = Place(IntegrationGrid, new FTextBox(), "ftxtInContactPersonName");
            lblInMobileNo = Place(IntegrationGrid, new Label(), "lblInMobileNo");
            // ftxtInMobileNo_TextChanged also serves ftxteWayBillMobileNo on the e-way bill tab,
            // so it receives edits from both mobile number boxes.
            ftxtInMobileNo = Place(IntegrationGrid, new FTextBox(), "ftxtInMobileNo");
            ((TextBoxBase)ftxtInMobileNo).TextChanged += ftxtInMobileNo_TextChanged;
            lblInPhoneNo = Place(IntegrationGrid, new Label(), "lblInPhoneNo");
            ftxtInPhoneNo = Place(IntegrationGrid, new FTextBox(), "ftxtInPhoneNo");
            lblInAddress = Place(IntegrationGrid, new Label(), "lblInAddress");
            ftxtInAddress = Place(IntegrationGrid, new FTextBox(), "ftxtInAddress");
            lblInAddress1 = Place(IntegrationGrid, new Label(), "lblInAddress1");
            ftxtInAddress1 = Place(IntegrationGrid, new FTextBox(), "ftxtInAddress1");
            lblCity = Place(IntegrationGrid, new Label(), "lblCity");
            // foptCity has no handler attached here.
            foptCity = Place(IntegrationGrid, new FOptionControl(), "foptCity");
            lblInDistrict = Place(IntegrationGrid, new Label(), "lblInDistrict");
            ftxtInDistrict = Place(IntegrationGrid, new FTextBox(), "ftxtInDistrict");
            lblInEmail = Place(IntegrationGrid, new Label(), "lblInEmail");
            // ftxtInEmail joins the shared ftxtTextBox_LostKeyboardFocus handler used by the
            // company and returns boxes.
            ftxtInEmail = Place(IntegrationGrid, new FTextBox(), "ftxtInEmail");
            ((UIElement)ftxtInEmail).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            lblInPIN = Place(IntegrationGrid, new Label(), "lblInPIN");
            // Shares ftxtPIN_TextChanged with ftxtCompPIN on the company tab.
            ftxtInPIN = Place(IntegrationGrid, new FTextBox(), "ftxtInPIN");
            ((TextBoxBase)ftxtInPIN).TextChanged += ftxtPIN_TextChanged;
        }

        /// <summary>
        /// Fills the e-way bill tab. It has option check boxes, three radio buttons each followed
        /// by its own panels, and a credentials group box with a validate button below it.
        /// </summary>
        private void BuildeWayBillTab()
        {
            tabeWayBill = Named(new TabItem(), "tabeWayBill");
            GSTPreferences.Items.Add(tabeWayBill);

            eWayBillGrid = Named(new Grid(), "eWayBillGrid");
            tabeWayBill.Content = eWayBillGrid;

            chkeWayBillShowContent = Place(eWayBillGrid, new CheckBox(), "chkeWayBillShowContent");
            // The same method handles Checked and Unchecked, so chkeWayBillShowContent_Checked
            // runs on both transitions and has to read IsChecked to know which one happened.
            chkeWayBillShowContent.Checked += chkeWayBillShowContent_Checked;
            chkeWayBillShowContent.Unchecked += chkeWayBillShowContent_Checked;
            chkeWayBillVouchers = Place(eWayBillGrid, new CheckBox(), "chkeWayBillVouchers");
            // chkeWayBillVouchers follows the same pattern, with one handler for both directions.
            chkeWayBillVouchers.Checked += chkeWayBillVouchers_Checked;
            chkeWayBillVouchers.Unchecked += chkeWayBillVouchers_Checked;
            chkExpImpPointPIN = Place(eWayBillGrid, new CheckBox(), "chkExpImpPointPIN");
            // chkExpImpPointPIN uses separate Checked and Unchecked handlers instead of one shared
            // method.
            chkExpImpPointPIN.Checked += chkExpImpPointPIN_Checked;
            chkExpImpPointPIN.Unchecked += chkExpImpPointPIN_Unchecked;
            // foptExpImpPointPIN_LostFocus is attached through the bubbling LostFocus event, so it
            // also runs when an element inside the option control loses focus.
            foptExpImpPointPIN = Place(eWayBillGrid, new FOptionControl(), "foptExpImpPointPIN");
            ((UIElement)foptExpImpPointPIN).LostFocus += foptExpImpPointPIN_LostFocus;
            chkEWBEINVValues = Place(eWayBillGrid, new CheckBox(), "chkEWBEINVValues");

            // rbeWayBillNone, rbeWayBillSendSMS and rbeWayBillOnline share eWayBillGrid as parent
            // and form one group. Each has its own handler on both Checked and Unchecked. With
            // rbeWayBillSendSMS selected, clicking rbeWayBillOnline runs two handlers:
            // rbeWayBillSendSMS_Checked for the button losing its check and
            // rbeWayBillOnline_Checked for the one gaining it.
            rbeWayBillNone = Place(eWayBillGrid, new RadioButton(), "rbeWayBillNone");
            rbeWayBillNone.Checked += rbeWayBillNone_Checked;
            rbeWayBillNone.Unchecked += rbeWayBillNone_Checked;
            rbeWayBillSendSMS = Place(eWayBillGrid, new RadioButton(), "rbeWayBillSendSMS");
            rbeWayBillSendSMS.Checked += rbeWayBillSendSMS_Checked;
            rbeWayBillSendSMS.Unchecked += rbeWayBillSendSMS_Checked;

            paneleWayBillMobileNo = Place(eWayBillGrid, new StackPanel(), "paneleWayBillMobileNo");
            lbleWayBillMobileNo = Place(paneleWayBillMobileNo, new Label(), "lbleWayBillMobileNo");
            // Reuses ftxtInMobileNo_TextChanged from the integration tab.
            ftxteWayBillMobileNo = Place(paneleWayBillMobileNo, new FTextBox(), "ftxteWayBillMobileNo");
            ((TextBoxBase)ftxteWayBillMobileNo).TextChanged += ftxtInMobileNo_TextChanged;

            rbeWayBillOnline = Place(eWayBillGrid, new RadioButton(), "rbeWayBillOnline");
            rbeWayBillOnline.Checked += rbeWayBillOnline_Checked;
            rbeWayBillOnline.Unchecked += rbeWayBillOnline_Checked;

            paneleWayBillOnlineUser = Place(eWayBillGrid, new StackPanel(), "paneleWayBillOnlineUser");
            lbleWayBillUsername = Place(paneleWayBillOnlineUser, new Label(), "lbleWayBillUsername");
            ftxteWayBillUsername = Place(paneleWayBillOnlineUser, new FTextBox(), "ftxteWayBillUsername");

            paneleWayBillOnlinePassword = Place(eWayBillGrid, new StackPanel(), "paneleWayBillOnlinePassword");
            lbleWayBillPassword = Place(paneleWayBillOnlinePassword, new Label(), "lbleWayBillPassword");
            // The password goes into an FPasswordBox, unlike the username, which uses an FTextBox.
            ftxteWayBillPassword = Place(paneleWayBillOnlinePassword, new FPasswordBox(), "ftxteWayBillPassword");

            gbEWBCredentials = Place(eWayBillGrid, new GroupBox(), "gbEWBCredentials");
            lblEWBCredentials = Named(new Label(), "lblEWBCredentials");
            gbEWBCredentials.Header = lblEWBCredentials;
            // The credentials grid becomes the GroupBox Content rather than a panel child, so it
            // is registered with Named alone. fgEWBCredentials_RowDeleting is raised by the grid
            // when a row is being deleted.
            fgEWBCredentials = Named(new FGrid(), "fgEWBCredentials");
            fgEWBCredentials.RowDeleting += fgEWBCredentials_RowDeleting;
            gbEWBCredentials.Content = fgEWBCredentials;

            spEWBCredentials = Place(eWayBillGrid, new StackPanel(), "spEWBCredentials");
            // btnEWBMasterValidate sits in its own panel, spEWBCredentials, below the credentials
            // group box.
            btnEWBMasterValidate = Place(spEWBCredentials, new Button(), "btnEWBMasterValidate");
            btnEWBMasterValidate.Click += btnEWBMasterValidate_Click;
        }

        /// <summary>
        /// Fills the e-invoice tab. Its root is a StackPanel, so sections stack top to bottom in
        /// Place order: the enable box, dispatch details, the credentials grid, the voucher mapping
        /// grid and its buttons.
        /// </summary>
        private void BuildeInvoiceTab()
        {
            tabeInvoice = Named(new TabItem(), "tabeInvoice");
            GSTPreferences.Items.Add(tabeInvoice);

            spEInvoice = Named(new StackPanel(), "spEInvoice");
            tabeInvoice.Content = spEInvoice;

            chkEInvoice = Place(spEInvoice, new CheckBox(), "chkEInvoice");
            // chkEInvoice_Checked handles both Checked and Unchecked and must read IsChecked to
            // tell them apart.
            chkEInvoice.Checked += chkEInvoice_Checked;
            chkEInvoice.Unchecked += chkEInvoice_Checked;

            #region Dispatch Details

            spDispatchDetails = Place(spEInvoice, new StackPanel(), "spDispatchDetails");
            rbnEInvDisCompDetails = Place(spDispatchDetails, new RadioButton(), "rbnEInvDisCompDetails");
            rbnEInvDisSeparateMaster = Place(spDispatchDetails, new RadioButton(), "rbnEInvDisSeparateMaster");
            // Only rbnEInvDisSeparateMaster is wired. Choosing rbnEInvDisCompDetails, its sibling
            // in spDispatchDetails, unchecks it, and that Unchecked event runs
            // rbnEInvDisSeparateMaster_Checked. The handler therefore sees both choices.
            rbnEInvDisSeparateMaster.Checked += rbnEInvDisSeparateMaster_Checked;
            rbnEInvDisSeparateMaster.Unchecked += rbnEInvDisSeparateMaster_Checked;
            // foptEInvDisSeparateMaster_LostFocus is attached through the bubbling LostFocus
            // event, so it also fires for focus leaving elements inside the option control.
            foptEInvDisSeparateMaster = Place(spDispatchDetails, new FOptionControl(), "foptEInvDisSeparateMaster");
            ((UIElement)foptEInvDisSeparateMaster).LostFocus += foptEInvDisSeparateMaster_LostFocus;

            #endregion Dispatch Details

            #region Credentials

            // eInvoiceGrid holds the single-entity panel, with username and password, followed by
            // the multi-entity group box.
            eInvoiceGrid = Place(spEInvoice, new Grid(), "eInvoiceGrid");

            spEInvSingleEntity = Place(eInvoiceGrid, new StackPanel(), "spEInvSingleEntity");
            paneleInvoiceUserName = Place(spEInvSingleEntity, new StackPanel(), "paneleInvoiceUserName");
            lbleInvUsername = Place(paneleInvoiceUserName, new Label(), "lbleInvUsername");
            ftxteInvUsername = Place(paneleInvoiceUserName, new FTextBox(), "ftxteInvUsername");
            paneleInvoicePassword = Place(spEInvSingleEntity, new StackPanel(), "paneleInvoicePassword");
            lbleInvPassword = Place(paneleInvoicePassword, new Label(), "lbleInvPassword");
            ftxteInvPassword = Place(paneleInvoicePassword, new FPasswordBox(), "ftxteInvPassword");

            spEInvMultiEntity = Place(eInvoiceGrid, new StackPanel(), "spEInvMultiEntity");
            gbEInvMultiEntity = Place(spEInvMultiEntity, new GroupBox(), "gbEInvMultiEntity");
            lblEInvMultiEntity = Named(new Label(), "lblEInvMultiEntity");
            gbEInvMultiEntity.Header = lblEInvMultiEntity;
            // As on the e-way bill tab, the multi-entity grid is the GroupBox Content, so it is
            // registered with Named. Its RowDeleting event goes to fgEInvMultiEntity_RowDeleting.
            fgEInvMultiEntity = Named(new FGrid(), "fgEInvMultiEntity");
            fgEInvMultiEntity.RowDeleting += fgEInvMultiEntity_RowDeleting;
            gbEInvMultiEntity.Content = fgEInvMultiEntity;

            #endregion Credentials

            #region Voucher Mapping

            // The e-invoice voucher mapping grid and its button panel come last in the tab's
            // stack. The New, Edit and Delete buttons each have their own Click handler.
            fgEInvoiceVMapping = Place(spEInvoice, new FGrid(), "fgEInvoiceVMapping");
            spEInvVMButtons = Place(spEInvoice, new StackPanel(), "spEInvVMButtons");
            btnEInvVMNew = Place(spEInvVMButtons, new Button(), "btnEInvVMNew");
            btnEInvVMNew.Click += btnEInvVMNew_Click;
            btnEInvVMEdit = Place(spEInvVMButtons, new Button(), "btnEInvVMEdit");
            btnEInvVMEdit.Click += btnEInvVMEdit_Click;
            btnEInvVMDelete = Place(spEInvVMButtons, new Button(), "btnEInvVMDelete");
            btnEInvVMDelete.Click += btnEInvVMDelete_Click;

            #endregion Voucher Mapping
        }

        /// <summary>
        /// Fills the returns tab. It has the same layout as the e-invoice credentials: an enable
        /// box, then ReturnsGrid holding a single-entity panel and a multi-entity panel.
        /// </summary>
        private void BuildReturnsTab()
        {
            tabReturns = Named(new TabItem(), "tabReturns");
            GSTPreferences.Items.Add(tabReturns);

            spReturns = Named(new StackPanel(), "spReturns");
            tabReturns.Content = spReturns;

            chkReturns = Place(spReturns, new CheckBox(), "chkReturns");
            // chkReturns_Checked handles both directions and must read IsChecked.
            chkReturns.Checked += chkReturns_Checked;
            chkReturns.Unchecked += chkReturns_Checked;

            ReturnsGrid = Place(spReturns, new Grid(), "ReturnsGrid");

            spReturnsSingleEntity = Place(ReturnsGrid, new StackPanel(), "spReturnsSingleEntity");
            panelReturnsUserName = Place(spReturnsSingleEntity, new StackPanel(), "panelReturnsUserName");
            lblReturnsUsername = Place(panelReturnsUserName, new Label(), "lblReturnsUsername");
            ftxtReturnsUsername = Place(panelReturnsUserName, new FTextBox(), "ftxtReturnsUsername");
            ((UIElement)ftxtReturnsUsername).LostKeyboardFocus += ftxtTextBox_LostKeyboardFocus;
            btnReturnsValidate = Place(panelReturnsUserName, new Button(), "btnReturnsValidate");
            btnReturnsValidate.Click += btnReturnsValidate_Click;
            btnReturnsDelete = Place(panelReturnsUserName, new Button(), "btnReturnsDelete");
            btnReturnsDelete.Click += btnReturnsDelete_Click;
            panelReturnsUserNameDesc = Place(spReturnsSingleEntity, new StackPanel(), "panelReturnsUserNameDesc");
            lblReturnsUserNameDesc = Place(panelReturnsUserNameDesc, new Label(), "lblReturnsUserNameDesc");

            spReturnsMultiEntity = Place(ReturnsGrid, new StackPanel(), "spReturnsMultiEntity");
            gReturnsMultiEntity = Place(spReturnsMultiEntity, new GroupBox(), "gReturnsMultiEntity");
            // fgReturnsMultiEntity is the GroupBox Content. It raises
            // fgReturnsMultiEntity_RowDeleting when a row is deleted and
            // fgReturnsMultiEntity_Click on its own Click event. The description label below it is
            // placed in a separate panel.
            fgReturnsMultiEntity = Named(new FGrid(), "fgReturnsMultiEntity");
            fgReturnsMultiEntity.RowDeleting += fgReturnsMultiEntity_RowDeleting;
            fgReturnsMultiEntity.Click += fgReturnsMultiEntity_Click;
            gReturnsMultiEntity.Content = fgReturnsMultiEntity;
            panelMEReturnsUserNameDesc = Place(spReturnsMultiEntity, new StackPanel(), "panelMEReturnsUserNameDesc");
            lblMEReturnsUserNameDesc = Place(panelMEReturnsUserNameDesc, new Label(), "lblMEReturnsUserNameDesc");
        }

        /// <summary>
        /// Gives the element its name and registers it so it can be found by name.
        /// </summary>
        private T Named<T>(T element, string name) where T : FrameworkElement
        {
            // Name is set before registering so that the element's Name and its registered key
            // agree.
            element.Name = name;
            // RegisterName on this grid stores the element in the NameScope that
            // InitializeComponent attaches, so FindName on the grid returns it. Registering a name
            // already in that scope throws an ArgumentException, so every name string in this file
            // must be unique. A second "btnSave" would stop InitializeComponent partway, leaving
            // later fields null.
            RegisterName(name, element);
            // Returning the element lets each caller create it, register it and store it in its
            // field in one statement.
            return element;
        }

        /// <summary>
        /// Names the element and adds it to the given panel.
        /// </summary>
        private T Place<T>(Panel parent, T element, string name) where T : FrameworkElement
        {
            // Named runs first, so a duplicate name throws before the element is added to the
            // panel.
            Named(element, name);
            // Only Panel subclasses such as Grid and StackPanel can be parents here. Children.Add
            // throws if the element already has a logical parent, so each element may be placed
            // only once. Elements that go into Content, Header or Items use Named alone.
            parent.Children.Add(element);
            // Returning the element makes Place usable in the same assignment pattern as Named.
            return element;
        }

        #endregion
    }
}
