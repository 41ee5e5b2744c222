/*
 * Closes a POS day. The constructor loads posting, outlet and misc preferences from the POS
 * service, then fetches the open day-in record and keeps its ids, opening cash and sales figures
 * in fields that later handlers read. The cashier enters drawer, card, denomination, stock and
 * wastage figures. Review builds an EOD object and shows a summary window, while Post refreshes
 * the card rows and runs SaveDayEnd. SaveDayEnd builds the same EOD object, posts difference and
 * wastage vouchers, then saves the record and may export a sales file. Server amounts come from a
 * fixed 20-row request that is read back by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.ServiceModel;
using FControls;
using Focus.CoreTransaction.UI;
using Focus.Conn;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using FocusWpfControls;
using Focus.CoreTransaction.UI.PosService;
using VoucherDetails = Focus.CoreTransaction.DataStructs.VoucherDetails;

namespace Focus.CoreTransaction.UI
{
    public partial class wndDayEnd : Grid
    {
        /// <summary>
        /// Card-wise rows built by GetUpdatedCardDetails from grdCardWiseAmount. SaveDayEnd filters
        /// this list without a null check, so btnPost_Click calls GetUpdatedCardDetails first. That
        /// call leaves at least an empty list here.
        /// </summary>
        private List<Summary> m_lstSummary;
        /// <summary>
        /// Inventory and FA tag preference ids, read once when the control is created.
        /// PostWastageVoucher compares the two. When they match, the FA tag is the outlet id;
        /// otherwise it is the outlet's AccountTag.
        /// </summary>
        int m_iInvTagId = Convert.ToInt32(global::Focus.TranSettings.DataStructs.Preference.GetValue(
                                    GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.Transactions, (int)Common.DataStructs.Controls.TransactionPreferences.InventoryTags));
        int m_iFATagId = Convert.ToInt32(global::Focus.TranSettings.DataStructs.Preference.GetValue(
                                    GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.Transactions, (int)Common.DataStructs.Controls.TransactionPreferences.FATags));
        /// <summary>
        /// When true, FillBodyDetails and PostJournalVoucher stamp each body row with the local
        /// currency id and rate and multiply the amounts by that rate. The flag is also passed to
        /// the day-in query.
        /// </summary>
        bool bLocalCurrency = Convert.ToBoolean(global::Focus.TranSettings.DataStructs.Preference.GetValue(
            GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.MasterPOS, (int)Common.DataStructs.Controls.PreferencesMiscOthersTabMain.TransactionCurrency));
        /// <summary>
        /// Folder for the exported sales file. SaveDayEnd joins it to the file name with a
        /// backslash, and both summary windows receive it.
        /// </summary>
        private string strCSVFilePath = string.Empty;
        /// <summary>
        /// Opening cash from the day-in record. It is the first term of the closing cash formula in
        /// PrefillDayEndDtls and GetVoucherAndAccountDtls.
        /// </summary>
        decimal m_iOpenCashBal = 0;
        /// <summary>
        /// These sales figures are copied from the day-in record in GetDayInDetails.
        /// GetVoucherAndAccountDtls passes them into the EOD object unchanged.
        /// </summary>
        decimal m_CompSalesVal = 0;
        decimal m_VoidSalesVal = 0;
        decimal m_DinInVal = 0;
        decimal m_TakeAwayVal = 0;
        decimal m_HomeDeliveryVal = 0;
        decimal m_TotalQtySold = 0;
        decimal m_TotalDiscount = 0;
        /// <summary>
        /// Filled only by tbiEOD_Selected, by summing card rows whose CardType is exactly "Debit"
        /// or "Credit". They stay zero if that tab never loads card data.
        /// </summary>
        decimal m_DebitCardAmt;
        decimal m_CreditCardAmt;
        /// <summary>
        /// Transaction ids from the day-in record. The opening id limits the server amount queries
        /// to this day's transactions, and both ids are written back into the EOD object.
        /// </summary>
        long m_lClosingTransId = 0;
        long m_OpeningTransId = 0;
        /// <summary>
        /// Reply to the 20-row voucher/account request. Element n answers request row n, so the
        /// index constants in the amount formulas depend on the order in which the request is
        /// built.
        /// </summary>
        VoucherDetails[] arrVoucherDetails;
        Focus.Pos.BusinessObjects.PreferencesPostingTab objPreferencesPostingTab;
        Focus.Pos.BusinessObjects.PreferencesOutletTabMain objOutletMain;
        /// <summary>
        /// EODAppliesTo of 1 gives false and any other value gives true. For example, 2 gives true.
        /// The flag is sent to the day-in and card amount queries.
        /// </summary>
        bool m_bEODType = false;
        private int m_iEODId = 0;
        private int m_iFirstCashInId = 0;
        /// <summary>
        /// Numeric format string built from the default currency, e.g. "F2" for 2 decimals.
        /// PrefillDayEndDtls uses it to format the text boxes it fills.
        /// </summary>
        string strNofoDecimals = "F" + GlobalPref.DefCurrency.NoofDecimals;
        /// <summary>
        /// Set inside GetOutletsTabPreferences from the outlet's EOD print format and handed to
        /// both summary windows.
        /// </summary>
        short m_iPrintTemplate = 0;
        int iNoOfDecimals;
        /// <summary>
        /// From PostEODIfAmountTallied. TrnsHeader combines it with the cash difference to decide
        /// the voucher's UpdateFA flag.
        /// </summary>
        bool m_bPostAmoutisTaild = false;
        /// <summary>
        /// Credit card account and journal voucher type from preferences. They are sent to the card
        /// amount query and passed on to the summary windows.
        /// </summary>
        int m_iCode = 0;
        int m_iVoucherType = 0;
        private string m_strCurrencyIds = string.Empty;
        Focus.Pos.BusinessObjects.PreferencesMiscOthrsTab m_objPreferencesMiscOthrsTab;
        /// <summary>
        /// Report exported after a successful save. No export happens unless this is above zero.
        /// </summary>
        int EODReportId = 0;
        bool bGenerateOutletTotSalesAtEODToFile = false;
        /// <summary>
        /// Set as a side effect of GetOutletsTabPreferences, so the constructor can only read it
        /// after that call returns.
        /// </summary>
        bool m_bPrefillDayEnd = false;
        private int m_DayInDate = 0;
        private int m_DayInTime = 0;
        /// <summary>
        /// Rates fetched for the base currency in GetDayInDetails. btnReview_Click and
        /// btnPost_Click use them to convert each denomination total into drawer cash.
        /// </summary>
        private ExchangeRateBody[] m_arrExchangeRateBody;
        private int m_iBaseCurrency;
        /// <summary>
        /// The user recorded on every voucher and on the day-end save. It is either the id passed
        /// by an external caller or the logged-in user.
        /// </summary>
        int m_DayEndUserId = 0;
        int m_TotalNoOfInvoice = 0;
        public bool Saved { get; set; }
        /// <summary>
        /// Bound to the denomination group box. GetDayInDetails sets its header text, and
        /// Window_Loaded sets its enable flags.
        /// </summary>
        private DayInPreferences objPref = new DayInPreferences();
        private List<IdNamePair> lstFooterDetails = new List<IdNamePair>();
        /// <summary>
        /// OnPost is raised after a review or a save only when the control was built as an external
        /// call and a handler is attached.
        /// </summary>
        bool m_ExternalCall = false;
        public event ExternalEODCall OnPost;
        /// <summary>
        /// Makes the Window_Loaded setup run once. Loaded can fire again when the control is
        /// re-attached to the visual tree, for example on tab switches.
        /// </summary>
        bool bIsFirst = true;
        /// <summary>
        /// Copy of the outlet's EODCaptureWastage setting, assigned at the end of the constructor
        /// and passed to both summary windows.
        /// </summary>
        public bool bEODCaptureWastage = false;
        string m_StartBillNo = "";
        string m_EndBillNo = "";

        #region Initialize

        /// <summary>
        /// Order matters here: the grids are set up first, then preferences are loaded, then the
        /// day-in record, then the optional prefill. GetDayInDetails reads objOutletMain, and
        /// PrefillDayEndDtls reads the ids and opening cash that GetDayInDetails stores.
        /// </summary>
        public wndDayEnd(bool bExternalCall, int iOutletId, int iCounterId, int iDayEndUserId)
		{
			this.InitializeComponent();
            // The control counts as external only when both the flag is set and a positive user id
            // is supplied. In any other case it falls back to the logged-in user, even if
            // bExternalCall is true.
            if (bExternalCall == true && iDayEndUserId > 0)
            {
                m_ExternalCall = true;
                m_DayEndUserId = iDayEndUserId;

                // The passed outlet and counter are used only when no outlet is set yet. An outlet
                // already set in GlobalPref wins over the arguments.
                if (GlobalPref.OutletID <= 0)
                {
                    GlobalPref.OutletID = iOutletId;
                    GlobalPref.CounterID = iCounterId;
                }
            }
            else
            {
                m_DayEndUserId = GlobalPref.UserId;
            }
            this.Saved = false;
            // Preferences
            StockEntryGridColumns();
            WastageEntryGridColumns();
            objPreferencesPostingTab = GetPostingTabPrefs();
            // Besides returning the outlet preferences, this call sets m_iPrintTemplate and
            // m_bPrefillDayEnd. The out argument writes the same template field a second time.
            objOutletMain = GetOutletsTabPreferences(GlobalPref.OutletID, out m_iPrintTemplate);
            m_bEODType = (objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true);
            m_bPostAmoutisTaild = objOutletMain.OutletGeneralTab.PostEODIfAmountTallied;
            strCSVFilePath = objOutletMain.OutletGeneralTab.OutletTotSalesAtEODFilePath;
            bGenerateOutletTotSalesAtEODToFile = objOutletMain.OutletGeneralTab.GenerateOutletTotSalesAtEODToFile;
            m_iCode = objOutletMain.OutletAccountsTab.CreditCardAccnt;
            m_iVoucherType = objPreferencesPostingTab.JournalVoucher;
            // Returns 0 if the service reports failure or throws.
            iNoOfDecimals = NumberOfDecimals(GlobalPref.OutletID);
            EODReportId = objOutletMain.OutletGeneralTab.EODReportId;
            m_objPreferencesMiscOthrsTab = GetPreferencesMiscOthrsTab();
            // Must follow the preference loads. When the server returns no day-in data, this call
            // disables Review, Post and Clear.
            GetDayInDetails();
            if (m_bPrefillDayEnd == true)
            {
                PrefillDayEndDtls();
            }

            bEODCaptureWastage = objOutletMain.OutletGeneralTab.EODCaptureWastage;
        }

        /// <summary>
        /// Builds only the XAML visual tree. Preferences, grids and day-in fields stay at their
        /// default values.
        /// </summary>
        public wndDayEnd(bool bPrint)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stock grid columns by index: 0 product picker, 1 quantity, 2 hidden unit.
        /// grdStockEntry_CellLeave writes to index 2, so the order must not change.
        /// </summary>
        void StockEntryGridColumns()
        {
            GridColumnDetails objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = GlobalPref.GetResourceValueResx("gdProduct").ToString();
            objGridStockEntryCol.Name = "colProduct";
            objGridStockEntryCol.ColumnType = GridColumnType.OptionControl;
            objGridStockEntryCol.OptType = Common.DataStructs.OptionControlType.Product;
            objGridStockEntryCol.DataType = ColumnDataType.Int;
            objGridStockEntryCol.MasterTypeId = Convert.ToInt32(Common.DataStructs.MasterType.Product);
            objGridStockEntryCol.DataPropertyname = "ProductId";
            // The same key that grdStockEntry_CellLeave passes to GetMandatoryValue to read the
            // chosen product's default base unit.
            objGridStockEntryCol.MandatoryFields = "iDefaultBaseUnit";
            objGridStockEntryCol.Width = 200;
            this.grdStockEntry.Columns.Add(objGridStockEntryCol);

            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = GlobalPref.GetResourceValueResx("gdQuantity").ToString();
            objGridStockEntryCol.Name = "colQuantity";
            // Binds to the StockEntryStruct member Quntity, the name RefreshGrid and
            // btnClear_Click also set. Renaming one side breaks the binding.
            objGridStockEntryCol.DataPropertyname = "Quntity";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBox;
            objGridStockEntryCol.DataType = ColumnDataType.Decimal;
            this.grdStockEntry.Columns.Add(objGridStockEntryCol);

            // Column 2 holds the unit that grdStockEntry_CellLeave fills from the product's
            // default base unit.
            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = "UnitId";
            objGridStockEntryCol.Name = "UnitId";
            objGridStockEntryCol.DataPropertyname = "UnitId";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBlock;
            objGridStockEntryCol.DataType = ColumnDataType.Int;
            objGridStockEntryCol.Hidden = true;
            this.grdStockEntry.Columns.Add(objGridStockEntryCol);
            
            // Leaves the grid with one blank row.
            RefreshGrid();
        }

        /// <summary>
        /// Wastage grid columns by index: 0 product, 1 stock quantity, 2 wastage quantity, 3 hidden
        /// rate, 4 hidden product code. grdWastageEntry_CellLeave reads and writes these by
        /// position.
        /// </summary>
        void WastageEntryGridColumns()
        {
            GridColumnDetails objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = GlobalPref.GetResourceValueResx("gdProduct").ToString();
            objGridStockEntryCol.Name = "colProduct";
            objGridStockEntryCol.ColumnType = GridColumnType.OptionControl;
            objGridStockEntryCol.OptType = Common.DataStructs.OptionControlType.Product;
            objGridStockEntryCol.DataType = ColumnDataType.Int;
            objGridStockEntryCol.MasterTypeId = Convert.ToInt32(Common.DataStructs.MasterType.Product);
            objGridStockEntryCol.DataPropertyname = "ProductId";
            objGridStockEntryCol.MandatoryFields = "iDefaultBaseUnit";
            // Limits the product picker to items whose bPerishableItem flag is 1.
            objGridStockEntryCol.Filter = "bPerishableItem = 1";
            objGridStockEntryCol.AutoComplete = true;
            objGridStockEntryCol.Width = 200;
            this.grdWastageEntry.Columns.Add(objGridStockEntryCol);
            
            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = GlobalPref.GetResourceValueResx("gdQuantity").ToString();
            objGridStockEntryCol.Name = "colQuantity";
            objGridStockEntryCol.DataPropertyname = "Quantity";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBlock;
            objGridStockEntryCol.DataType = ColumnDataType.Decimal;
            // Read-only because grdWastageEntry_CellLeave fills it from the server's stock figure
            // for the chosen product.
            objGridStockEntryCol.ReadOnly = true;
            this.grdWastageEntry.Columns.Add(objGridStockEntryCol);
            
            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = GlobalPref.GetResourceValueResx("gdWQuantity").ToString();
            objGridStockEntryCol.Name = "colWQuantity";
            // WQuantity is the quantity PostWastageVoucher posts. grdWastageEntry_CellLeave
            // rejects values above the stock in column 1.
            objGridStockEntryCol.DataPropertyname = "WQuantity";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBlock;
            objGridStockEntryCol.DataType = ColumnDataType.Decimal;
            this.grdWastageEntry.Columns.Add(objGridStockEntryCol);

            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = "Rate";
            objGridStockEntryCol.Name = "Rate";
            objGridStockEntryCol.DataPropertyname = "Rate";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBlock;
            objGridStockEntryCol.DataType = ColumnDataType.Decimal;
            objGridStockEntryCol.Hidden = true;
            this.grdWastageEntry.Columns.Add(objGridStockEntryCol);

            objGridStockEntryCol = new GridColumnDetails();
            objGridStockEntryCol.HeaderText = "ProductCode";
            objGridStockEntryCol.Name = "ProductCode";
            objGridStockEntryCol.DataPropertyname = "ProductCode";
            objGridStockEntryCol.ColumnType = GridColumnType.TextBlock;
            objGridStockEntryCol.DataType = ColumnDataType.String;
            objGridStockEntryCol.Hidden = true;
            this.grdWastageEntry.Columns.Add(objGridStockEntryCol);

            this.grdWastageEntry.CellSelection = true;
            
            RefreshWastageGrid();
        }

        /// <summary>
        /// Seeds one all-zero row. SaveDayEnd attaches stock entries only when the data source
        /// holds more than one row, so this row on its own never reaches the EOD object.
        /// </summary>
        void RefreshGrid()
        {
            try
            {
                StockEntryStruct objStock = new StockEntryStruct();
                objStock.ProductId = 0;
                objStock.Quntity = 0;
                objStock.UnitId = 0;

                ArrayList Lst = new ArrayList();
                Lst.Add(objStock);

                // ArrayList.ToArray gives an object[], the type SaveDayEnd and btnReview_Click
                // cast DataSource back to.
                grdStockEntry.DataSource = Lst.ToArray();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Seeds one all-zero wastage row. PostWastageVoucher drops rows whose ProductId is 0, so a
        /// blank row that does get posted adds no body line.
        /// </summary>
        void RefreshWastageGrid()
        {
            try
            {
                WastageEntryStruct objStock = new WastageEntryStruct();
                objStock.ProductId = 0;
                objStock.Quantity = 0;
                objStock.WQuantity = 0;
                objStock.Rate = 0;
                objStock.UnitId = 0;

                ArrayList Lst = new ArrayList();
                Lst.Add(objStock);

                grdWastageEntry.DataSource = Lst.ToArray();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Summary

        /// <summary>
        /// Rebuilds m_lstSummary from the card-wise grid. The reported Amount and DiffAmount are
        /// formatted with the default currency's decimals, while CardAmount is converted without a
        /// format. For example, with 2 decimals an Amount of 150.5 becomes "150.50". Later code
        /// parses these strings back with Convert.ToDecimal.
        /// </summary>
        public void GetUpdatedCardDetails()
        {
            try
            {
                // Reset first, so an unbound grid or an empty grid yields an empty list rather
                // than rows left over from an earlier call.
                m_lstSummary = new List<Summary>();
                var arrSummaryList = new List<CardWiseAmount>();
                if (grdCardWiseAmount.ItemsSource != null)
                {
                    // OfType keeps only CardWiseAmount items and skips anything else in the
                    // source.
                    arrSummaryList = grdCardWiseAmount.ItemsSource.OfType<CardWiseAmount>().ToList<CardWiseAmount>();
                    if (arrSummaryList != null && arrSummaryList.Count() >= 1)
                    {
                        // EodDiffAcc and BankAccId may be 0 here. PostJournalVoucher and
                        // PostCreditNoteVoucher then fall back to the outlet's EOD difference and
                        // credit card accounts.
                        m_lstSummary = arrSummaryList.ConvertAll(p => new Summary
                        {
                            MasterId = Convert.ToInt32(p.MasterId),
                            ActualAmount = Convert.ToString(p.CardAmount),
                            ReportedAmount = p.Amount.ToString("f" + GlobalPref.DefCurrency.NoofDecimals),
                            DiffAmount = p.DiffAmount.ToString("f" + GlobalPref.DefCurrency.NoofDecimals),
                            Type = Convert.ToString(p.CardName),
                            EodDiffAcc = Convert.ToInt32(p.EodDiffAccId),
                            BankAccId = Convert.ToInt32(p.BankAccId)
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Asks the server for the open day-in record of this user, counter, outlet and location.
        /// It copies the record's fields into members that GetVoucherAndAccountDtls later writes
        /// into the EOD object. An error message ends the call with the fields unchanged and the
        /// buttons still enabled.
        /// </summary>
        public void GetDayInDetails()
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetDayInDetailsForDayEnd,
                    m_bEODType, m_DayEndUserId, GlobalPref.CounterID, Convert.ToInt32(GlobalPref.OutletID), GlobalPref.LocationId, bLocalCurrency);
                if (objOutput.Message != string.Empty)
                {
                    FControls.FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (objOutput.ReturnData != null)
                {
                    DayInStruct objdaystrt = (DayInStruct)objOutput.ReturnData;
                    txtVourcherNo.Text = objdaystrt.VoucherRefNo;
                    txtCounter.Text = objdaystrt.CounterName != string.Empty ? objdaystrt.CounterName : "";
                    m_iEODId = objdaystrt.EODId;
                    m_iOpenCashBal = Convert.ToDecimal(objdaystrt.OpeningBalance);
                    m_lClosingTransId = Convert.ToInt64(objdaystrt.ClosingTransId);
                    m_OpeningTransId = Convert.ToInt64(objdaystrt.TransactionId);
                    m_iFirstCashInId = Convert.ToInt32(objdaystrt.FirstCashInId);
                    m_DayInDate = objdaystrt.StartDate;
                    m_DayInTime = objdaystrt.StartTime;
                    m_VoidSalesVal = objdaystrt.VoidItemVal;
                    m_CompSalesVal = objdaystrt.CompItemVal;
                    m_DinInVal = objdaystrt.DineIn;
                    m_TakeAwayVal = objdaystrt.TakeAway;
                    m_HomeDeliveryVal = objdaystrt.HomeDelivery;
                    m_StartBillNo = objdaystrt.StartBillNo;
                    m_EndBillNo = objdaystrt.EndBillNo;
                    m_TotalNoOfInvoice = objdaystrt.TotalNoOfInvoice;
                    m_TotalQtySold = objdaystrt.TotalQtySold;
                    m_TotalDiscount = objdaystrt.TotalDiscount;
                    lstFooterDetails = objdaystrt.lstFooterDetails;
                    // Builds the denomination grid rows, numbered from 1 in server order. Each
                    // Total is rounded away from zero to the default currency decimals, so with 2
                    // decimals 10.125 becomes 10.13.
                    if (objOutletMain.OutletGeneralTab.AllowMultipleCurrencies)
                    {
                        List<DenominationStruct> ll = new List<DenominationStruct>();
                        int count = 1;
                        string strCurrencyName = string.Empty;
                        if (objdaystrt.CurrencyDetails != null)
                        {
                            foreach (DenominationStruct objDenom in objdaystrt.CurrencyDetails)
                            {
                                ll.Add(new DenominationStruct
                                {
                                    CurrencyId = objDenom.CurrencyId,
                                    Currencyname = objDenom.Currencyname,
                                    Count = count,
                                    Total = Decimal.Round(objDenom.Total, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero),
                                    IsBaseCurrency = objDenom.IsBaseCurrency
                                });
                                count = count + 1;
                            }
                        }
                        
                        grdDenominationDetails.ItemsSource = ll;
                        try
                        {
                            // If CurrencyDetails is null, has no base currency or has more than
                            // one, the exception is caught and the base currency becomes 0. If the
                            // first lookup throws, the name lookup is skipped and the header falls
                            // back to plain "Amount".
                            m_iBaseCurrency = objdaystrt.CurrencyDetails.Where(p => p.IsBaseCurrency == true).SingleOrDefault().CurrencyId;
                            strCurrencyName = objdaystrt.CurrencyDetails.Where(p => p.IsBaseCurrency == true).SingleOrDefault().Currencyname;
                        }
                        catch
                        {
                            m_iBaseCurrency = 0;
                        }

                        // When this runs from the constructor, Window_Loaded has not assigned
                        // EnableDenomination yet, so the flag still holds the DayInPreferences
                        // initial value. The base currency name is shown only when that flag is
                        // set.
                        if (objOutletMain.OutletGeneralTab.AllowMultipleCurrencies && objPref.EnableDenomination)
                        {
                            objPref.HeaderText = strCurrencyName == string.Empty ? "Amount" : "Amount ( " + strCurrencyName + " )";
                        }
                        else
                        {
                            objPref.HeaderText = strCurrencyName == string.Empty ? "Amount" : "Amount";
                        }

                        //Getting Exchange Rate
                        long currentTime = new FDateTime().NowLong(GlobalPref.CalenderType);
                        // Rates are requested for m_iBaseCurrency as of now in the configured
                        // calendar, even when the base lookup above fell back to 0. An error
                        // message stops here and leaves m_arrExchangeRateBody unset.
                        Output objOutput2 = Connection.CallServeRequest(ServiceType.CoreMaster,
                            CoreMastersMethods.GetExchangeRates, m_iBaseCurrency, currentTime);
                        if (objOutput2.Message != string.Empty)
                        {
                            FControls.FMessageBox.Show(objOutput2.Message);
                            return;
                        }
                        m_arrExchangeRateBody = (ExchangeRateBody[])objOutput2.ReturnData;
                    }
                }
                else
                {
                    // With no day-in data there is nothing to close, so the three actions that
                    // read day-in fields are turned off.
                    btnReview.IsEnabled = false;
                    btnPost.IsEnabled = false;
                    btnClear.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Function for making debit / credit entries for shortage / exccess of cash in drawer
        /// </summary>
        /// <param name="dDiffAmt"></param>
        /// <param name="lstSummary"></param>
        /// <returns></returns>
        public bool PostJournalVoucher(decimal dDiffAmt, List<Summary> lstSummary)
        {
            // The header flags depend on the cash difference only: TrnsHeader is given dDiffAmt
            // for the whole voucher, including its card rows.
            Transaction objTransaction = new Transaction();
            List<TransBody> lstObjTransBody = new List<TransBody>();
            objTransaction.Header = TrnsHeader(dDiffAmt);

            List<TransBody> lstTransBody = new List<TransBody>();
            // Cash difference rows use book 1. For example, if dDiffAmt is 20, the EOD difference
            // row gets original amounts [-20, 20] and the cash row gets [20, -20], because
            // FillBodyDetails negates into index 0.
            if (dDiffAmt != 0)
            {
                lstTransBody.Add(FillBodyDetails(objOutletMain.OutletAccountsTab.EODDiffAccnt, 1, dDiffAmt, dDiffAmt));
                lstTransBody.Add(FillBodyDetails(objOutletMain.OutletAccountsTab.CashAccnt, 1, -dDiffAmt, -dDiffAmt));
            }

            if (lstSummary != null && lstSummary.Count >0)
            {
                // Stays 1 unless bLocalCurrency is set, in which case each row below multiplies
                // its original amounts by the local currency rate.
                decimal dExchageRate = 1;
                List<IdNamePair> tags = new List<IdNamePair>
                {
                    new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Outlet, Tag = GlobalPref.OutletID},
                    new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Counter, Tag= GlobalPref.CounterID}
                };


                TransBody[] objTransBody = new TransBody[2];
                // Each card difference adds a pair of rows. For a DiffAmount of "35.00", the
                // difference account row gets [-35, 35] and the bank row gets [35, -35]. Zero
                // account ids fall back to the outlet's EOD difference and credit card accounts.
                for (int m = 0; m < lstSummary.Count; m++)
                {
                    TransBody objtransBody1 = new TransBody();
                    if (bLocalCurrency)
                    {
                        objtransBody1.CurrencyId = Pos.UI.ProxyLayer.LocalCurrency.CurrencyId;
                        objtransBody1.ExchangeRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
                        dExchageRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
                    }
                    objtransBody1.Book = 1;
                    objtransBody1.Code = (lstSummary[m].EodDiffAcc == 0 ? objOutletMain.OutletAccountsTab.EODDiffAccnt : lstSummary[m].EodDiffAcc);
                    objtransBody1.OriginalAmounts[0] = Convert.ToDecimal(lstSummary[m].DiffAmount) * -1;
                    objtransBody1.OriginalAmounts[1] = objtransBody1.OriginalAmounts[0] * -1;
                    objtransBody1.Amounts[0] = (objtransBody1.OriginalAmounts[0]) * dExchageRate;
                    objtransBody1.Amounts[1] = (objtransBody1.OriginalAmounts[1]) * dExchageRate;
                    objtransBody1.FATag = GlobalPref.OutletID;
                    objtransBody1.InvTag = GlobalPref.OutletID;
                    objtransBody1.Tags = tags.ToArray();
                    lstTransBody.Add(objtransBody1);

                    TransBody objTransBody2 = new TransBody();
                    if (bLocalCurrency)
                    {
                        objTransBody2.CurrencyId = Pos.UI.ProxyLayer.LocalCurrency.CurrencyId;
                        objTransBody2.ExchangeRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
                        dExchageRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
                    }
                    objTransBody2.Book = 1;
                    objTransBody2.Code = (lstSummary[m].BankAccId == 0 ? objOutletMain.OutletAccountsTab.CreditCardAccnt : lstSummary[m].BankAccId);
                    objTransBody2.OriginalAmounts[0] = Convert.ToDecimal(lstSummary[m].DiffAmount);
                    objTransBody2.OriginalAmounts[1] = objTransBody2.OriginalAmounts[0] * -1;
                    objTransBody2.Amounts[0] = (objTransBody2.OriginalAmounts[0]) * dExchageRate;
                    objTransBody2.Amounts[1] = (objTransBody2.OriginalAmounts[1]) * dExchageRate;
                    objTransBody2.Tags = tags.ToArray();
                    objTransBody2.FATag = GlobalPref.OutletID;
                    objTransBody2.InvTag = GlobalPref.OutletID;
                    lstTransBody.Add(objTransBody2);
                }
            }

            objTransaction.Header = TrnsHeader(dDiffAmt);
            objTransaction.BodyData = lstTransBody.ToArray();
            // Posting Journal Voucher
            bool bRetValue = true;

            // With a zero cash difference and no card rows, the body list is empty, nothing is
            // sent, and the method returns true.
            if (lstTransBody != null && lstTransBody.Count > 0)
            {
                VoucherPostStatus vPostStatus = (VoucherPostStatus)Connection.CallServeRequest(ServiceType.Transaction,
                                TransMethods.SaveTransSales, objTransaction, m_DayEndUserId).ReturnData;
                // The caller relies on this flag. A false value makes SaveDayEnd stop before
                // anything else is saved.
                bRetValue = vPostStatus.Posted;
                if (vPostStatus.Posted == true)
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPostedSuccessfully").ToString(),
                            GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgErrorPosting").ToString(),
                            GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            return bRetValue;
        }

        /// <summary>
        /// Posts the cash difference as one transaction, then each card difference as its own
        /// transaction. Every transaction carries a single body row from FillBodyDetails. The
        /// returned flag is the Posted value of the last transaction sent, or true if none was
        /// sent.
        /// </summary>
        public bool PostCreditNoteVoucher(decimal dDiffAmt, List<Summary> lstCardWiseDiffAmt)
        {
            Transaction objTransaction = new Transaction();
            List<TransBody> lstTransBody = new List<TransBody>();
            objTransaction.Header = TrnsHeader(dDiffAmt);
            VoucherPostStatus vPostStatus = null;
            bool bRetValue = true;
            if (dDiffAmt != 0)
            {
                // Here the second FillBodyDetails argument, the book, is the outlet cash account,
                // so the one row holds both accounts.
                lstTransBody.Add(FillBodyDetails(objOutletMain.OutletAccountsTab.EODDiffAccnt, objOutletMain.OutletAccountsTab.CashAccnt, dDiffAmt, dDiffAmt));//debit / credit
                objTransaction.BodyData = lstTransBody.ToArray();

                vPostStatus = (VoucherPostStatus)Connection.CallServeRequest(ServiceType.Transaction,
                                                TransMethods.SaveTransSales, objTransaction, m_DayEndUserId).ReturnData;
                bRetValue = vPostStatus.Posted;
            }

            // Without card rows, bCardPosted turns false. A failed cash-only post then shows no
            // message here, and SaveDayEnd reports the failure from the false return value
            // instead.
            bool bCardPosted = true;
            if (lstCardWiseDiffAmt != null && lstCardWiseDiffAmt.Count > 0)
            {
                for (int i = 0; i < lstCardWiseDiffAmt.Count; i++)
                {
                    objTransaction = new Transaction();
                    lstTransBody = new List<TransBody>();
                    // Card vouchers also use the cash difference for their header, so UpdateFA
                    // follows the cash result and not the card amount.
                    objTransaction.Header = TrnsHeader(dDiffAmt);
                    // Posting Journal Voucher
                    lstTransBody.Add(FillBodyDetails((lstCardWiseDiffAmt[i].EodDiffAcc == 0 ? objOutletMain.OutletAccountsTab.EODDiffAccnt : lstCardWiseDiffAmt[i].EodDiffAcc),
                        (lstCardWiseDiffAmt[i].BankAccId != 0 ? lstCardWiseDiffAmt[i].BankAccId : objOutletMain.OutletAccountsTab.CreditCardAccnt),
                        Convert.ToDecimal(lstCardWiseDiffAmt[i].DiffAmount), Convert.ToDecimal(lstCardWiseDiffAmt[i].DiffAmount)));//debit / credit
                    objTransaction.BodyData = lstTransBody.ToArray();

                    vPostStatus = (VoucherPostStatus)Connection.CallServeRequest(ServiceType.Transaction,
                                                    TransMethods.SaveTransSales, objTransaction, m_DayEndUserId).ReturnData;
                    bRetValue = vPostStatus.Posted;
                }
            }
            else
            {
                bCardPosted = false;
            }

            // The success message depends on the last post made. The error message is shown only
            // when card rows were processed.
            if (vPostStatus != null && vPostStatus.Posted == true)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPostedSuccessfully").ToString(),
                            GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (bCardPosted == true)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgErrorPosting").ToString(),
                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return bRetValue;
        }

        /// <summary>
        /// Builds one inventory voucher of type EODWastagePostingVoucher that updates both FA and
        /// inventory. Each grid row becomes a sales line for the wasted quantity at the grid rate,
        /// booked to the outlet's wastage account against its stock account.
        /// </summary>
        public bool PostWastageVoucher(WastageEntryStruct[] arrWastageEntry)
        {
            Transaction objTransaction = new Transaction();
            List<TransBody> lstTransBody = new List<TransBody>();
            TransHeader objtrnhed = new TransHeader();
            VoucherFlags objflg = new VoucherFlags();

            objflg.UpdateFA = true;
            objflg.UpdateInv = true;
            objtrnhed.Flags = objflg;
            objtrnhed.VoucherType = objPreferencesPostingTab.EODWastagePostingVoucher;
            objtrnhed.Date = dtpDate.Date;
            objtrnhed.EnteredBy = m_DayEndUserId;

            objTransaction.Header = objtrnhed;

            // Drops rows without a product, such as the blank seed row from RefreshWastageGrid.
            arrWastageEntry = arrWastageEntry.Where(p => p.ProductId > 0).ToArray();

            for (int i = 0; i < arrWastageEntry.Length; i++)
            {
                List<IdNamePair> tags = new List<IdNamePair>();
                TransBody objTranBodyNew = new TransBody();

                TransSales TrnSale = new TransSales();
                TrnSale.Product = arrWastageEntry[i].ProductId;
                // WQuantity, grid column 2, is posted as both the entered and the base quantity.
                // The rate comes from hidden column 3, filled in grdWastageEntry_CellLeave.
                TrnSale.BaseQuantity = TrnSale.Quantity = arrWastageEntry[i].WQuantity;
                TrnSale.OrigRate = arrWastageEntry[i].Rate;
                objTranBodyNew.Sales = TrnSale;
                objTranBodyNew.InvTag = GlobalPref.OutletID;
                objTranBodyNew.FATag = m_iInvTagId == m_iFATagId ? GlobalPref.OutletID : objOutletMain.OutletAccountsTab.AccountTag;
                objTranBodyNew.Book = objOutletMain.OutletAccountsTab.EODWastageAccnt;
                objTranBodyNew.Code = objOutletMain.OutletAccountsTab.EODStockAccnt;
                tags.Add(new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Outlet, Tag = GlobalPref.OutletID });
                tags.Add(new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Counter, Tag = GlobalPref.CounterID });
                objTranBodyNew.Tags = tags.ToArray();

                lstTransBody.Add(objTranBodyNew);
            }

            objTransaction.BodyData = lstTransBody.ToArray();

            // Posting Journal Voucher
            VoucherPostStatus vPostStatus = (VoucherPostStatus)Connection.CallServeRequest(ServiceType.Transaction,
                                                TransMethods.SaveTransSales, objTransaction, m_DayEndUserId).ReturnData;

            // A null status is treated the same as a failed post.
            if (vPostStatus == null || vPostStatus.Posted == false)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgErrorPosting").ToString(),
                            GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Accounting entries for day end and update the values for overall summary in the Day In table
        /// </summary>
        void SaveDayEnd()
        {
            try
            {
                // A non-empty message means the user is asked to confirm with OK or Cancel before
                // anything is posted.
                string strMsG = string.Empty;
                EOD objDayEndSummary = GetVoucherAndAccountDtls();
                // Asks only when expected cash sales differ from the drawer entry and that entry
                // is blank or zero. For example, with CashSales 300 and a blank drawer field the
                // difference is 300 and the entry is 0, so the user is asked. A drawer entry of
                // 250 does not prompt.
                if ((objDayEndSummary.CashSales - Convert.ToDecimal(txtCashInDrawer.Text.Trim() == string.Empty ? 0
                    : Convert.ToDecimal(txtCashInDrawer.Text.Trim()))) != 0)
                {
                    if ((Convert.ToDecimal(txtCashInDrawer.Text.Trim() == string.Empty ? 0 : Convert.ToDecimal(txtCashInDrawer.Text.Trim()))) == 0)
                    {
                        strMsG = GlobalPref.GetResourceValueResx("msgProceedQ").ToString();
                    }
                }

                // When any card row shows a positive difference while some row was reported as 0,
                // the user is asked the same question.
                if (strMsG == string.Empty && m_lstSummary.Where(p => Convert.ToDecimal(p.DiffAmount) > 0).Count() > 0)
                {
                    if (m_lstSummary.Where(p => Convert.ToDecimal(p.ReportedAmount) == 0).Count() > 0)
                        strMsG = GlobalPref.GetResourceValueResx("msgProceedQ").ToString();
                }

                // The single card amount field is checked only when card-wise breakup is off,
                // because otherwise that field is hidden.
                if (strMsG == string.Empty && !objOutletMain.OutletGeneralTab.AllowCardWiseBreakUpInEOD)
                {
                    if (objDayEndSummary.CardAmount - Convert.ToDecimal(txtCardAmount.Text.Trim() == string.Empty ? 0 : Convert.ToDecimal(txtCardAmount.Text.Trim())) != 0)
                    {
                        if ((Convert.ToDecimal(txtCardAmount.Text.Trim() == string.Empty ? 0 : Convert.ToDecimal(txtCardAmount.Text.Trim()))) == 0)
                            strMsG = GlobalPref.GetResourceValueResx("msgProceedQ").ToString();
                    }
                }

                if (strMsG != string.Empty)
                    if (MessageBox.Show(strMsG, GlobalPref.GetResourceValueResx("wndEOD").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                        return;

                // The wastage account and voucher settings are checked before any voucher is
                // posted, so a missing setting stops the day end with nothing posted.
                if (objOutletMain.OutletGeneralTab.EODCaptureWastage)
                {
                    if (objOutletMain.OutletAccountsTab.EODStockAccnt <= 0 || objOutletMain.OutletAccountsTab.EODWastageAccnt <= 0)
                    {
                        Saved = false;
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgWPostingisfailed").ToString(), 
                            GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), 
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                if (objOutletMain.OutletGeneralTab.EODCaptureWastage && objPreferencesPostingTab.EODWastagePostingVoucher <= 0)
                {
                    Saved = false;
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgWPostingisfailed").ToString(), 
                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // DiffCashBal is the computed closing cash minus the drawer entry. A failed
                // difference post stops before stock, wastage or the day-end record are saved.
                if (!PostVoucher(objDayEndSummary.DiffCashBal, m_lstSummary))
                {
                    Saved = false;
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgPostingisfaile").ToString(), 
                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // More than one row is required, so the blank seed row alone is not sent.
                if ((object[])grdStockEntry.DataSource != null && ((object[])grdStockEntry.DataSource).Count() > 1)
                {
                    objDayEndSummary.StockEntry = ((object[])grdStockEntry.DataSource).OfType<StockEntryStruct>().ToArray();
                }

                if (objOutletMain.OutletGeneralTab.EODCaptureWastage && (object[])grdWastageEntry.DataSource != null && ((object[])grdWastageEntry.DataSource).Count() > 1)
                {
                    objDayEndSummary.WastageEntry = ((object[])grdWastageEntry.DataSource).OfType<WastageEntryStruct>().ToArray();
                    // Wastage is posted after the difference voucher and before the day-end record
                    // is saved.
                    PostWastageVoucher(objDayEndSummary.WastageEntry);
                }

                //For Currency
                if (grdDenominationDetails.ItemsSource != null)
                {
                    objDayEndSummary.CurrencyDetails = grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray();
                }

                if (objDayEndSummary != null)
                {
                    objDayEndSummary.LocationId = GlobalPref.LocationId;
                    // The bool argument repeats the EODAppliesTo rule used for m_bEODType.
                    Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SaveDayEndInfo,
                        objDayEndSummary, objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false: true, m_DayEndUserId, GlobalPref.CounterID);
                    
                    if (objOutput.Message != string.Empty)
                    {
                        FControls.FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), 
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        // Only a true result counts as saved. Any other result leaves Saved
                        // unchanged and the inputs editable.
                        if (Convert.ToBoolean(objOutput.ReturnData) == true)
                        {
                            this.Saved = true;
                            EODData = objDayEndSummary;

                            // The export runs only after a successful save. Both message branches
                            // return before the summary window and the input lock below.
                            if (bGenerateOutletTotSalesAtEODToFile == true)
                            {
                                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetOutletTotSalesAtEODReportValue,
                                        m_DayEndUserId, GlobalPref.LocationId, GlobalPref.OutletID, GlobalPref.CounterID);

                                if (objOutput.Message != string.Empty & (int)objOutput.Status == -1)
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_DayEnd").ToString() + objOutput.Message,
                                            GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                                if (objOutput.Message != string.Empty)
                                {
                                    FControls.FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), 
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                                if (objOutput.ReturnData != null)
                                {
                                    try
                                    {
                                        // The server returns file-name parts whose last element is
                                        // the extension. Every part has the extension text
                                        // replaced by a dot plus the extension, and the parts are
                                        // then joined. For example, ["OUT1_", "csv"] gives
                                        // "OUT1_.csv", saved under strCSVFilePath. Any export
                                        // exception shows an information message, and the saved
                                        // day end stands.
                                        if (((string[])objOutput.ReturnData).Count() > 0 && EODReportId > 0)
                                        {
                                            string strFileName = string.Empty;

                                            Focus.RD.DataStructs.RepRecord objRec = new Focus.RD.DataStructs.RepRecord
                                            {
                                                RowsPerPage = 30,
                                                EndingDate = Common.DataStructs.Date.DateToInt(new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType)),
                                                StartingDate = Common.DataStructs.Date.DateToInt(new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType)),
                                                ReportId = Convert.ToUInt32(EODReportId),
                                                SourceType = global::Focus.RD.DataStructs.DataSourceType.RdToExcel,
                                            };
                                            Focus.RD.UI.ExportData obj = new Focus.RD.UI.ExportData(objRec);

                                            string[] ArrExtenstion = ((string[])objOutput.ReturnData);
                                            string strExtension = ArrExtenstion.Last().ToString();

                                            ArrExtenstion = ArrExtenstion.Select(p => p.Replace(strExtension, "." + strExtension)).ToArray();

                                            foreach (var s in ArrExtenstion)
                                                if (s != null)
                                                    strFileName += s;

                                            strFileName = string.Format("{0}\\{1}", strCSVFilePath, strFileName);
                                            obj.ExportToCSV(strFileName);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSaleRprtError").ToString(), 
                                            GlobalPref.GetResourceValueResx("wndEOD").ToString(), 
                                            MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                }
                            }

                            // The fourth argument is false here and true from btnReview_Click.
                            if (!objOutletMain.OutletGeneralTab.DontShowEODSummaryScreen)
                            {
                                wndEODSummary objEODSummary = new wndEODSummary(objDayEndSummary, m_iOpenCashBal,
                                objOutletMain.OutletGeneralTab.AllowEODToBeAborted, false, objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true, 
                                m_iPrintTemplate, m_OpeningTransId, m_iCode, m_iVoucherType,
                                objOutletMain.OutletGeneralTab.AllowCardWiseBreakUpInEOD, strCSVFilePath, bGenerateOutletTotSalesAtEODToFile, EODReportId,
                                objOutletMain.OutletGeneralTab.AllowMultipleCurrencies, m_DayEndUserId, bEODCaptureWastage);
                                objEODSummary.ShowDialog();
                            }
                            
                            // Locking the inputs and disabling Post keeps this screen from posting
                            // the same day end twice.
                            txtCardAmount.IsReadOnly = true;
                            txtCashInDrawer.IsReadOnly = true;
                            txtCuponAmount.IsReadOnly = true;
                            txtGVoucherAmount.IsReadOnly = true;
                            btnPost.IsEnabled = false;

                            if (m_ExternalCall && OnPost != null)
                                OnPost(Saved, EODData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Saved = false;
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Getting the posting tab details
        /// </summary>
        /// <returns></returns>
        public Focus.Pos.BusinessObjects.PreferencesPostingTab GetPostingTabPrefs()
        {
            // Opens a WCF client on PosEndPoint with the "wsHttpPos" endpoint configuration. It
            // returns an empty PreferencesPostingTab when the service does not acknowledge
            // success, and null after showing the exception message.
            Focus.Pos.BusinessObjects.PreferencesPostingTab prefPostingTab = new Focus.Pos.BusinessObjects.PreferencesPostingTab();
            Focus.Pos.BusinessObjects.Preferences objPreferences = new Focus.Pos.BusinessObjects.Preferences();

            EndpointAddress _address = new EndpointAddress(GlobalPref.PosEndPoint);
            PosServicesClient _prefClient = new PosServicesClient("wsHttpPos", _address);
            RequestPreferences prefRequest = new RequestPreferences();
            ResponsePreferences prefResponse = new ResponsePreferences();

            _prefClient.Open();
            try
            {
                prefRequest.AccessToken = "";
                prefRequest.CompanyID = GlobalPref.CompId;
                prefResponse = _prefClient.GetPostingTabPrefs(prefRequest);
                if (prefResponse.Acknowledge == AcknowledgeType.Success)
                {
                    prefPostingTab = prefResponse.Preference.PrefPostingTab;
                }

                _prefClient.Close();

                return prefPostingTab;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Getting the Outlet Tab preferences
        /// </summary>
        /// <param name="OutletID"></param>
        /// <param name="iTemplateId"></param>
        /// <returns></returns>
        public Focus.Pos.BusinessObjects.PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID, out short iTemplateId)
        {
            // Requests the outlet tab for OutletID. On success it also sets m_iPrintTemplate and
            // m_bPrefillDayEnd. On a non-success reply it returns an empty object with template 0.
            // On an exception it returns null with template 0.
            Focus.Pos.BusinessObjects.PreferencesPostingTab prefPostingTab = new Focus.Pos.BusinessObjects.PreferencesPostingTab();
            Focus.Pos.BusinessObjects.Preferences objPreferences = new Focus.Pos.BusinessObjects.Preferences();

            EndpointAddress _address = new EndpointAddress(GlobalPref.PosEndPoint);
            PosServicesClient _prefClient = new PosServicesClient("wsHttpPos", _address);
            ResponsePreferences prefResponse = new ResponsePreferences();
            RequestPreferences prefRequest = new RequestPreferences();
            Focus.Pos.BusinessObjects.PreferencesOutletTabMain objOutletMain = new Focus.Pos.BusinessObjects.PreferencesOutletTabMain();

            _prefClient.Open();
            try
            {

                objPreferences.OutletId = OutletID;

                prefRequest.AccessToken = "";
                prefRequest.CompanyID = GlobalPref.CompId;
                prefRequest.Preference = objPreferences;

                prefResponse = _prefClient.GetOutletTabPrefsByOutletID(prefRequest);
                if (prefResponse.Acknowledge == AcknowledgeType.Success)
                {
                    m_iPrintTemplate = Convert.ToInt16(prefResponse.Preference.PrefOutletTab.OutletPrintFormatsTab.EOD);
                    m_bPrefillDayEnd = Convert.ToBoolean(prefResponse.Preference.PrefOutletTab.OutletGeneralTab.PrefillPaymentDetails);
                    iTemplateId = m_iPrintTemplate;
                    objOutletMain = prefResponse.Preference.PrefOutletTab;
                }
                else
                {
                    iTemplateId = 0;
                }
                _prefClient.Close();
                return objOutletMain;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                iTemplateId = 0;
                return null;
            }
        }

        /// <summary>
        /// Asks the POS service for the outlet's number of decimals. Any failure yields 0, and an
        /// exception also shows a message naming this method.
        /// </summary>
        int NumberOfDecimals(int _OutletId)
        {
            int ret = 0;
            try
            {
                EndpointAddress _address = new EndpointAddress(GlobalPref.PosEndPoint);
                PosServicesClient _prefClient = new PosServicesClient("wsHttpPos", _address);
                RequestCommonPos _request = new RequestCommonPos();
                ResponseCommonPos _response = new ResponseCommonPos();

                _prefClient.Open();
                _request.CompanyID = GlobalPref.CompId;
                _request.AccessToken = string.Empty;
                _request.CommonPosData = new Focus.Pos.BusinessObjects.CommonPos
                {
                    OutletId = _OutletId
                };

                _response = _prefClient.GetNumberOfDecimals(_request);

                if (_response.Acknowledge == AcknowledgeType.Success)
                {
                    return _response.CommonPosData.NoOfDecimals;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " - Method: NumberOfDecimals");
                return ret;
            }
        }

        /// <summary>
        /// Method for Prefill day end details to the form.
        /// </summary>
        void PrefillDayEndDtls()
        {
            if (objPreferencesPostingTab != null)
            {
                List<VoucherDetails> ldDayEndVouchers = new List<VoucherDetails>();
                // Insert at increasing indexes from 0 behaves like Add. The index written on each
                // row is the position the reply is read from.
                ldDayEndVouchers.Insert(0, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(1, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.GiftVoucher, 
                    Account =objOutletMain.OutletAccountsTab.CouponAccnt, 
                    Amount = 0 });

                ldDayEndVouchers.Insert(2, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CreditNoteVoucher, 
                    Account = 0, 
                    Amount = 0});

                ldDayEndVouchers.Insert(3, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CreditNoteVoucher, 
                    Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales, 
                    Amount = 0});

                ldDayEndVouchers.Insert(4, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CreditCardAccnt, 
                    Amount = 0 });

                ldDayEndVouchers.Insert(5, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.GiftVoucher,
                    Account = objOutletMain.OutletAccountsTab.CreditCardAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(6, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.GiftVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(7, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(8, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(9, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CouponAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(10, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher, 
                    Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales,
                    Amount = 0});

                ldDayEndVouchers.Insert(11, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashInVoucher, 
                    Account = objOutletMain.OutletAccountsTab.CashAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(12, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashOutVoucher,
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(13, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.POSVoucher, 
                    Account = objOutletMain.OutletAccountsTab.RoundOffAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(14, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashOutVoucher,
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(15, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.PreOrderVoucher,
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(16, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher, 
                    Account = objOutletMain.OutletAccountsTab.DiscAccnt,
                    Amount = 0});

                ldDayEndVouchers.Insert(17, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher,
                    Account = objOutletMain.OutletAccountsTab.CashAccnt, 
                    Amount = 0});

                ldDayEndVouchers.Insert(18, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                    Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales, 
                    Amount = 0});

                ldDayEndVouchers.Insert(19, new VoucherDetails(){
                    VoucherType = objPreferencesPostingTab.JournalVoucher,
                    Account = objOutletMain.OutletAccountsTab.PointsAccount, 
                    Amount = 0});

                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetTransactionAmounts, ldDayEndVouchers.ToArray(),
                                        objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false: true, m_DayEndUserId, GlobalPref.CounterID, m_OpeningTransId, GlobalPref.OutletID, m_iFirstCashInId,
                                        Convert.ToInt32(objPreferencesPostingTab.POSVoucher), Convert.ToInt32(objPreferencesPostingTab.PreOrderVoucher), true, Convert.ToInt32(GlobalPref.LocationId));
                if (objOutput.ReturnData != null)
                {
                    arrVoucherDetails = (VoucherDetails[])objOutput.ReturnData;

                    decimal dCash = 0.0M;
                    decimal dDiscVchBal = 0.0M;
                    decimal dGiftVoch = 0.0M;
                    decimal dCuponVch = 0.0M;
                    decimal dChequ = 0.0M;

                    // Drawer cash is opening cash plus rows 11, 15 and 0, minus rows 12, 8, 13 and
                    // 14. For example, with opening 1000, [11]=200, [15]=50, [0]=3000, [12]=100,
                    // [8]=80, [13]=2 and [14]=500, the result is 3568, shown as "3568.00" with 2
                    // decimals.
                    dCash = m_iOpenCashBal + arrVoucherDetails[11].Amount + arrVoucherDetails[15].Amount + arrVoucherDetails[0].Amount
                            - arrVoucherDetails[12].Amount - arrVoucherDetails[8].Amount - arrVoucherDetails[13].Amount - arrVoucherDetails[14].Amount;
                    txtCashInDrawer.Text = dCash.ToString(strNofoDecimals);

                    dDiscVchBal = arrVoucherDetails[16].Amount;
                    txtDVAmount.Text = dDiscVchBal.ToString(strNofoDecimals);

                    dGiftVoch = arrVoucherDetails[1].Amount;
                    txtGVoucherAmount.Text = dGiftVoch.ToString(strNofoDecimals);

                    dCuponVch = arrVoucherDetails[6].Amount;
                    txtCuponAmount.Text = dCuponVch.ToString(strNofoDecimals);

                    dChequ = arrVoucherDetails[4].Amount;
                    txtCardAmount.Text = dChequ.ToString(strNofoDecimals);
                }
            }
        }

        /// <summary>
        /// Getting voucher and account details for EOD
        /// </summary>
        /// <returns></returns>
        public EOD GetVoucherAndAccountDtls()
        {
            try
            {
                EOD objdayEndSummary = null;
                if (objPreferencesPostingTab != null)
                {
                    List<VoucherDetails> ldDayEndVouchers = new List<VoucherDetails>();

                    ldDayEndVouchers.Insert(0, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });//CashSales

                    ldDayEndVouchers.Insert(1, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.GiftVoucher,
                        Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                        Amount = 0
                    });//GVSales

                    ldDayEndVouchers.Insert(2, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CreditNoteVoucher,
                        Account = 0,
                        Amount = 0
                    });//CreditSales

                    ldDayEndVouchers.Insert(3, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CreditNoteVoucher,
                        Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales,
                        Amount = 0
                    });//CRN

                    ldDayEndVouchers.Insert(4, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.CreditCardAccnt,
                        Amount = 0
                    });//Card

                    ldDayEndVouchers.Insert(5, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.GiftVoucher,
                        Account = objOutletMain.OutletAccountsTab.CreditCardAccnt,
                        Amount = 0
                    });

                    ldDayEndVouchers.Insert(6, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.GiftVoucher,
                        Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                        Amount = 0
                    });//Cupon

                    ldDayEndVouchers.Insert(7, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                        Amount = 0
                    });

                    ldDayEndVouchers.Insert(8, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });//CashSalesReturn

                    ldDayEndVouchers.Insert(9, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                        Account = objOutletMain.OutletAccountsTab.CouponAccnt,
                        Amount = 0
                    });//CouponVchSalesReturn

                    ldDayEndVouchers.Insert(10, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                        Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales,
                        Amount = 0
                    });//CreditSalesReturn

                    ldDayEndVouchers.Insert(11, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashInVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });//Cash In

                    ldDayEndVouchers.Insert(12, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashOutVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });//Cash Out

                    ldDayEndVouchers.Insert(13, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.POSVoucher,
                        Account = objOutletMain.OutletAccountsTab.RoundOffAccnt,
                        Amount = 0
                    });//Round of

                    ldDayEndVouchers.Insert(14, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashOutVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });

                    ldDayEndVouchers.Insert(15, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.PreOrderVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0

                    });

                    ldDayEndVouchers.Insert(16, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.DiscAccnt,
                        Amount = 0
                    });

                    ldDayEndVouchers.Insert(17, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.CashAccnt,
                        Amount = 0
                    });

                    ldDayEndVouchers.Insert(18, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.CashSalesReturnVoucher,
                        Account = objOutletMain.OutletAccountsTab.DebitAccntForCrditSales,
                        Amount = 0
                    });//CreditNote

                    ldDayEndVouchers.Insert(19, new VoucherDetails()
                    {
                        VoucherType = objPreferencesPostingTab.JournalVoucher,
                        Account = objOutletMain.OutletAccountsTab.PointsAccount,
                        Amount = 0
                    });//PointRedemption

                    Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetTransactionAmounts, ldDayEndVouchers.ToArray(),
                                            objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true, m_DayEndUserId, GlobalPref.CounterID, m_OpeningTransId, GlobalPref.OutletID,
                                            m_iFirstCashInId, Convert.ToInt32(objPreferencesPostingTab.POSVoucher), Convert.ToInt32(objPreferencesPostingTab.PreOrderVoucher), true, Convert.ToInt32(GlobalPref.LocationId));
                    
                    if (objOutput.ReturnData != null)
                    {
                        arrVoucherDetails = (VoucherDetails[])objOutput.ReturnData;

                        objdayEndSummary = new EOD();

                        if (grdDenominationDetails.ItemsSource != null)
                        {
                            objdayEndSummary.CurrencyDetails = grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray();
                        }
                        // Blank boxes count as 0. Text that is not a number throws, so the outer
                        // catch shows the message and returns null.
                        objdayEndSummary.CashInDrawer = Convert.ToDecimal(txtCashInDrawer.Text.Trim() != string.Empty ? Convert.ToDecimal(txtCashInDrawer.Text.Trim()) : 0.0M);
                        objdayEndSummary.GiftVoucherAmount = Convert.ToDecimal(txtGVoucherAmount.Text.Trim() != string.Empty ? Convert.ToDecimal(txtGVoucherAmount.Text.Trim()) : 0.0M);
                        objdayEndSummary.CardAmount = Convert.ToDecimal(txtCardAmount.Text.Trim() != string.Empty ? Convert.ToDecimal(txtCardAmount.Text.Trim()) : 0.0M);
                        objdayEndSummary.CuponAmount = Convert.ToDecimal(txtCuponAmount.Text.Trim() != string.Empty ? Convert.ToDecimal(txtCuponAmount.Text.Trim()) : 0.0M);
                        objdayEndSummary.CheqAmount = Convert.ToDecimal(txtCheqAmount.Text.Trim() != string.Empty ? Convert.ToDecimal(txtCheqAmount.Text.Trim()) : 0.0M);
                        objdayEndSummary.DVReptAmt = Convert.ToDecimal(txtDVAmount.Text.Trim() != string.Empty ? Convert.ToDecimal(txtDVAmount.Text.Trim()) : 0.0M);
                        objdayEndSummary.lstSummary = (m_lstSummary != null ? m_lstSummary : null);

                        // Row 15 feeds both CashSales and PreOrderCashSales, and NetSales below
                        // adds both properties.
                        objdayEndSummary.CashSales = arrVoucherDetails[0].Amount + arrVoucherDetails[15].Amount;
                        objdayEndSummary.VoucherSales = arrVoucherDetails[1].Amount;
                        objdayEndSummary.CreditSales = arrVoucherDetails[2].Amount;
                        objdayEndSummary.CardSales = arrVoucherDetails[4].Amount;
                        objdayEndSummary.CuponSales = arrVoucherDetails[6].Amount;
                        objdayEndSummary.CashChange = arrVoucherDetails[17].Amount;
                        objdayEndSummary.CreditNoteRedemption = arrVoucherDetails[3].Amount;

                        objdayEndSummary.CashSalesReturn = arrVoucherDetails[8].Amount;
                        objdayEndSummary.CuponSalesReturn = arrVoucherDetails[9].Amount;
                        objdayEndSummary.CreditSalesReturn = arrVoucherDetails[10].Amount;

                        objdayEndSummary.CashIn = arrVoucherDetails[11].Amount;
                        objdayEndSummary.CashOut = arrVoucherDetails[12].Amount;
                        objdayEndSummary.RoundOfAmount = arrVoucherDetails[13].Amount;
                        objdayEndSummary.DiscVoucherBal = arrVoucherDetails[16].Amount;
                        objdayEndSummary.CreditNoteIssue = arrVoucherDetails[18].Amount;
                        objdayEndSummary.PointsRedemption = arrVoucherDetails[19].Amount;

                        // Same closing cash formula as PrefillDayEndDtls, so the prefilled drawer
                        // value gives a zero difference unless the cashier changes it.
                        objdayEndSummary.CloseCashBal = m_iOpenCashBal + arrVoucherDetails[11].Amount + arrVoucherDetails[15].Amount + arrVoucherDetails[0].Amount
                                                        - arrVoucherDetails[12].Amount - arrVoucherDetails[8].Amount - arrVoucherDetails[13].Amount - arrVoucherDetails[14].Amount;

                        // For example, a CloseCashBal of 3568 with 3550 in the drawer gives 18.
                        // SaveDayEnd passes that to PostVoucher as the cash difference.
                        objdayEndSummary.DiffCashBal = objdayEndSummary.CloseCashBal - (txtCashInDrawer.Text.Trim() != string.Empty ? Convert.ToDecimal(txtCashInDrawer.Text.Trim()) : 0.0M);

                        objdayEndSummary.ConfmCashBal = true;
                        objdayEndSummary.DayOut = true;
                        objdayEndSummary.EndDate = dtpDate.Date;
                        objdayEndSummary.EndTime = tpTime.Time;
                        objdayEndSummary.LastCashInId = 0;
                        objdayEndSummary.EODId = m_iEODId;
                        objdayEndSummary.OpeningBalance = m_iOpenCashBal;
                        objdayEndSummary.TransactionId = m_OpeningTransId;
                        objdayEndSummary.ClosingTransId = m_lClosingTransId;
                        objdayEndSummary.CashCollection = Convert.ToDecimal(arrVoucherDetails[14].Amount);
                        objdayEndSummary.PreOrderCashSales = Convert.ToDecimal(arrVoucherDetails[15].Amount);
                        objdayEndSummary.StartDate = m_DayInDate;
                        objdayEndSummary.StartTime = m_DayInTime;

                        objdayEndSummary.VoucherRefNo = txtVourcherNo.Text;
                        objdayEndSummary.VoidItemVal = m_VoidSalesVal;
                        objdayEndSummary.CompItemVal = m_CompSalesVal;
                        objdayEndSummary.DineIn = m_DinInVal;
                        objdayEndSummary.TakeAway = m_TakeAwayVal;
                        objdayEndSummary.HomeDelivery = m_HomeDeliveryVal;
                        objdayEndSummary.StartBillNo = m_StartBillNo;
                        objdayEndSummary.EndBillNo = m_EndBillNo;
                        objdayEndSummary.TotalNoOfInvoice = m_TotalNoOfInvoice;
                        objdayEndSummary.TotalQtySold = m_TotalQtySold;
                        objdayEndSummary.TotalDiscount = m_TotalDiscount;
                        // These stay zero unless tbiEOD_Selected has loaded card-wise data.
                        objdayEndSummary.CreditCardAmt = m_CreditCardAmt;
                        objdayEndSummary.DebitCardAmt = m_DebitCardAmt;
                        objdayEndSummary.NetSales = objdayEndSummary.CardSales + objdayEndSummary.CashSales + objdayEndSummary.PreOrderCashSales +
                                                    objdayEndSummary.CheqAmount + objdayEndSummary.CreditNoteIssue + objdayEndSummary.GiftVoucherAmount +
                                                    objdayEndSummary.PointsRedemption + objdayEndSummary.DiscVoucherBal + objdayEndSummary.CreditSales;

                        // The count of cash sales return vouchers comes from row 8's VoucherCount
                        // rather than its amount.
                        objdayEndSummary.SalesReturnCount = arrVoucherDetails[8].VoucherCount;
                        objdayEndSummary.lstFooterDetails = lstFooterDetails;
                        if (objOutletMain.OutletGeneralTab.AllowMultipleCurrencies)
                        {
                            // With multiple currencies, the currency-wise breakdown comes from row
                            // 17.
                            objdayEndSummary.lstCurrencyWiseStruct = arrVoucherDetails[17].lstCurrencyWiseStruct;
                        }
                    }
                    else
                    {
                        FControls.FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), 
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }
                }
                return objdayEndSummary;
            }            
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Method to do the accounting entries
        /// </summary>
        /// <param name="iDiffAmount"></param>
        /// <param name="lstCardWiseDiffAmt"></param>
        /// <returns></returns>
        public bool PostVoucher(decimal iDiffAmount, List<Summary> lstCardWiseDiffAmt)
        {
            try
            {
                int iVoucherType = Pos.UI.PosCommon.GetVoucherType(objPreferencesPostingTab.EODVoucher);
                if (lstCardWiseDiffAmt != null)
                {
                    lstCardWiseDiffAmt = lstCardWiseDiffAmt.Where(p => Convert.ToDecimal(p.DiffAmount) != 0).ToList<Summary>();
                }
                bool bRetValue = true;
                switch (iVoucherType)
                {
                    case (int)VoucherType.JournalVoucherOnPosting:
                        bRetValue = PostJournalVoucher(iDiffAmount, lstCardWiseDiffAmt);
                        break;

                    case (int)VoucherType.CreditNoteVoucher:
                        bRetValue = PostCreditNoteVoucher(iDiffAmount, lstCardWiseDiffAmt);
                        break;
                }

                return bRetValue;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Method for filling the details for transaction body
        /// </summary>
        /// <param name="iCode"></param>
        /// <param name="iBookNo"></param>
        /// <param name="mAmount1"></param>
        /// <param name="mAmount2"></param>
        /// <returns></returns>
        private TransBody FillBodyDetails(int iCode, int iBookNo, decimal mAmount1, decimal mAmount2)
        {
            // Stays 1 unless bLocalCurrency is set.
            decimal dExchageRate = 1;
            TransBody objTranBody = new TransBody();
            TransBody objTranBody1 = new TransBody();
            if (bLocalCurrency)
            {
                objTranBody.CurrencyId = Pos.UI.ProxyLayer.LocalCurrency.CurrencyId;
                objTranBody.ExchangeRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
                dExchageRate = Pos.UI.ProxyLayer.LocalCurrency.CompDefCurExceRate;
            }

            objTranBody.Code = iCode;
            objTranBody.Book = iBookNo;
            // The amount is stored negated in index 0 and as given in index 1, then both are
            // scaled by the rate. For example, with a rate of 0.5 and mAmount1 of 20, the original
            // amounts are [-20, 20] and the scaled amounts are [-10, 10].
            objTranBody.OriginalAmounts[0] = -mAmount1;
            objTranBody.OriginalAmounts[1] = mAmount1;
            objTranBody.Amounts[0] = (objTranBody.OriginalAmounts[0]) * dExchageRate;
            objTranBody.Amounts[1] = (objTranBody.OriginalAmounts[1]) * dExchageRate;

            List<IdNamePair> tags = new List<IdNamePair>();
            // Re-reads the FA tag preference on each call. When it is the outlet field, the FA tag
            // is the outlet id; otherwise it is the outlet's AccountTag.
            if (Convert.ToInt32(global::Focus.TranSettings.DataStructs.Preference.GetValue(
                                        GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.Transactions, (int)Common.DataStructs.Controls.TransactionPreferences.FATags)) == (int)Common.DataStructs.SaleFields.Outlet)
            {
                objTranBody.FATag = GlobalPref.OutletID;
            }
            else
            {
                objTranBody.FATag = objOutletMain.OutletAccountsTab.AccountTag;
            }
            objTranBody.InvTag = GlobalPref.OutletID;

            tags.Add(new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Outlet, Tag = GlobalPref.OutletID });
            tags.Add(new IdNamePair { ID = (int)Common.DataStructs.SaleFields.Counter, Tag = GlobalPref.CounterID });
            objTranBody.Tags = tags.ToArray();

            return objTranBody;
        }

        /// <summary>
        /// Method for filling the transaction header details
        /// </summary>
        /// <param name="dDiffAmt"></param>
        /// <returns></returns>
        private TransHeader TrnsHeader(decimal dDiffAmt)
        {
            try
            {
                bool bUpdateFA = false;
                TransHeader objtrnhed = new TransHeader();
                VoucherFlags objflg = new VoucherFlags();

                // UpdateFA truth table: with post-if-tallied on, a zero difference gives true.
                // With it off, a non-zero difference gives true. The other two combinations give
                // false. For example, if the setting is on and the difference is 18, the flag is
                // false.
                if (m_bPostAmoutisTaild == true && dDiffAmt == 0)
                {
                    bUpdateFA = true;
                }
                else if (m_bPostAmoutisTaild == false && dDiffAmt != 0)
                {
                    bUpdateFA = true;
                }
                else
                {
                    bUpdateFA = false;
                }

                objflg.UpdateFA = bUpdateFA;
                objtrnhed.Flags = objflg;
                objtrnhed.VoucherType = objPreferencesPostingTab.EODVoucher;
                objtrnhed.Date = dtpDate.Date;
                objtrnhed.EnteredBy = m_DayEndUserId;

                return objtrnhed;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Runs the same wastage checks and drawer conversion as Post, then builds the EOD object
        /// and shows it in the summary window. This handler posts nothing itself. Saved is copied
        /// from the summary window after it closes, and an external caller is notified only if the
        /// object was built.
        /// </summary>
        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objOutletMain.OutletGeneralTab.EODCaptureWastage)
                {
                    if (objOutletMain.OutletAccountsTab.EODStockAccnt <= 0 || objOutletMain.OutletAccountsTab.EODWastageAccnt <= 0)
                    {
                        MessageBox.Show(GlobalPref.GetResourceValueResx("msgWPostingisfailed").ToString(),
                            GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                if (objOutletMain.OutletGeneralTab.EODCaptureWastage && objPreferencesPostingTab.EODWastagePostingVoucher <= 0)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgWPostingisfailed").ToString(),
                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                decimal dCal = 0;
                // Drawer cash is the sum of each currency total times its rate. For example, a
                // base currency total of 1000 with no rate entry uses rate 1, and 20 units at rate
                // 3.75 add 75, giving 1075. A non-base currency with a positive total and no rate
                // aborts with an error. With a zero total it simply adds 0.
                if (objOutletMain.OutletGeneralTab.AllowMultipleCurrencies)
                {
                    if (grdDenominationDetails.ItemsSource != null)
                    {
                        for (int i = 0; i < grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray().Length; i++)
                        {
                            decimal dExchageRate = 1;
                            try
                            {
                                dExchageRate = m_arrExchangeRateBody.Where(p => p.CurrencyId == grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].CurrencyId).SingleOrDefault().Rate;
                            }
                            catch
                            {
                                dExchageRate = 1;
                                if (grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Total > 0 &&
                                    grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].IsBaseCurrency == false)
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoExRate").ToString() + grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Currencyname,
                                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            dCal += grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Total * dExchageRate;
                        }
                    }
                    // Written with default decimal formatting rather than the default currency
                    // format.
                    txtCashInDrawer.Text = dCal.ToString();
                }

                GetUpdatedCardDetails();
                var objDayEndSummary = GetVoucherAndAccountDtls();

                // Wastage rows are shown in the summary but not posted here.
                if (objOutletMain.OutletGeneralTab.EODCaptureWastage && (object[])grdWastageEntry.DataSource != null && ((object[])grdWastageEntry.DataSource).Count() > 1)
                {
                    objDayEndSummary.WastageEntry = ((object[])grdWastageEntry.DataSource).OfType<WastageEntryStruct>().ToArray();
                }

                EODData = objDayEndSummary;
                if (objDayEndSummary != null)
                {
                    bool bEODType = true;
                   
                    wndEODSummary objEODSummary = new wndEODSummary(objDayEndSummary, m_iOpenCashBal, objOutletMain.OutletGeneralTab.AllowEODToBeAborted, 
                        bEODType, objOutletMain.OutletGeneralTab.EODAppliesTo == 1 ? false : true, m_iPrintTemplate, m_OpeningTransId,
                        m_iCode, m_iVoucherType, objOutletMain.OutletGeneralTab.AllowCardWiseBreakUpInEOD, strCSVFilePath,
                        bGenerateOutletTotSalesAtEODToFile, EODReportId, objOutletMain.OutletGeneralTab.AllowMultipleCurrencies, m_DayEndUserId, bEODCaptureWastage);
                    objEODSummary.ShowDialog();
                    this.Saved = objEODSummary.Saved;
                }
                else
                    return;


                if (m_ExternalCall && OnPost != null)
                    OnPost(Saved, EODData);
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        /// <summary>
        /// The EOD object from the last review or save, handed to OnPost.
        /// </summary>
        public EOD EODData { get; set; }

        /// <summary>
        /// When the product cell is left, a zero product shows a prompt. Otherwise the product's
        /// default base unit is copied into hidden column 2. An empty unit value leaves that column
        /// as it was.
        /// </summary>
        private void grdStockEntry_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 0)
                {
                    if (grdStockEntry.GetValue(e.RowIndex, e.ColumnIndex) == 0)
                    {
                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPlzSelectProduct").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        return;
                    }
                    else
                    {
                        string mandatory = "iDefaultBaseUnit";

                        if (Convert.ToString((e.Control as FControls.FOptionControl).GetMandatoryValue(mandatory)) == "")
                        {
                            return;
                        }

                        string UnitID = Convert.ToString((e.Control as FControls.FOptionControl).GetMandatoryValue(mandatory));

                        grdStockEntry.SetCellText(e.RowIndex, 2, UnitID, true);

                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// One-time layout setup based on outlet preferences. It runs after the constructor, so
        /// preferences and day-in fields are already loaded when it reads them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bIsFirst)
            {
                try
                {
                    txtCashierName.Text = GlobalPref.UserName;
                    txtCashierName.Tag = m_DayEndUserId;

                    txtPreOrderCashIn.Visibility = System.Windows.Visibility.Hidden;
                    lblPreOrderCashIn.Visibility = System.Windows.Visibility.Hidden;

                    objPref.EnableDenomination = m_objPreferencesMiscOthrsTab.MaintnCashDen;
                    objPref.EnableMultiCurrency = objOutletMain.OutletGeneralTab.AllowMultipleCurrencies;

                    // With multiple currencies, drawer cash is computed from the denomination grid
                    // at review or post, so manual entry is turned off.
                    if (objPref.EnableMultiCurrency)
                    {
                        txtCashInDrawer.IsEnabled = false;
                    }

                    grpDenominationDtls.DataContext = objPref;

                    this.MainGrid.DataContext = objOutletMain.OutletGeneralTab;

                    // When the day end may be aborted, only Review is offered, and posting happens
                    // through the summary window. Otherwise only Post is offered.
                    if (objOutletMain.OutletGeneralTab.AllowEODToBeAborted == true)
                        btnPost.Visibility = System.Windows.Visibility.Hidden;
                    else
                        btnReview.Visibility = System.Windows.Visibility.Hidden;

                    // With card-wise breakup on, card amounts come from the card grid, so the
                    // single card amount field is hidden. SaveDayEnd also skips its check in that
                    // case.
                    if (objOutletMain.OutletGeneralTab.AllowCardWiseBreakUpInEOD == true)
                    {
                        lblCardAmount.Visibility = System.Windows.Visibility.Hidden;
                        txtCardAmount.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        lblCardAmount.Visibility = System.Windows.Visibility.Visible;
                        txtCardAmount.Visibility = System.Windows.Visibility.Visible;
                    }
                    bIsFirst = false;
                }
                catch (Exception ex)
                {
                    FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Recomputes drawer cash from denominations in the same way as btnReview_Click, then
        /// refreshes m_lstSummary before SaveDayEnd reads it. That order is required because
        /// SaveDayEnd filters the list without a null check.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                decimal dCal = 0;
                if (objOutletMain.OutletGeneralTab.AllowMultipleCurrencies)
                {
                    if (grdDenominationDetails.ItemsSource != null)
                    {
                        for (int i = 0; i < grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray().Length; i++)
                        {
                            decimal dExchageRate = 1;
                            try
                            {
                                dExchageRate = m_arrExchangeRateBody.Where(p => p.CurrencyId == grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].CurrencyId).SingleOrDefault().Rate;
                            }
                            catch
                            {
                                dExchageRate = 1;
                                if (grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Total > 0 &&
                                    grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].IsBaseCurrency == false)
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoExRate").ToString() + grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Currencyname,
                                        GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            dCal += grdDenominationDetails.ItemsSource.OfType<DenominationStruct>().ToArray()[i].Total * dExchageRate;
                        }
                    }
                    txtCashInDrawer.Text = dCal.ToString();
                }

                GetUpdatedCardDetails();
                SaveDayEnd();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Works only when this Grid is the direct content of a TabItem inside a TabControl;
        /// otherwise the casts throw.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            TabItem parentTab = (TabItem)this.Parent;
            (((TabItem)this.Parent).Parent as TabControl).Items.Remove(parentTab);
        }

        /// <summary>
        /// Clears the typed amounts, resets the stock grid to one blank row, zeroes the reported
        /// card amounts and denomination totals, and clears the running card total.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtCheqAmount.Text = txtCuponAmount.Text = txtCashInDrawer.Text = txtCardAmount.Text = string.Empty;
                txtGVoucherAmount.Text = string.Empty;
                txtDVAmount.Text = string.Empty;
                grdStockEntry.DataSource = new StockEntryStruct[] { new StockEntryStruct() { ProductId = 0, Quntity = 0, UnitId = 0 } };

                if (grdCardWiseAmount.ItemsSource != null)
                {
                    List<CardWiseAmount> lst =grdCardWiseAmount.ItemsSource.OfType<CardWiseAmount>().ToList<CardWiseAmount>();

                    for (int i = 0; i < lst.Count; i++)
                        lst[i].Amount = 0;

                    // Setting ItemsSource to null first makes the DataGrid drop its rows before
                    // the updated list is bound, so the zeroed amounts are displayed.
                    grdCardWiseAmount.ItemsSource = null;
                    grdCardWiseAmount.ItemsSource = lst;
                }

                if (grdDenominationDetails.ItemsSource != null)
                {
                    foreach (DenominationStruct objDenominationStruct in grdDenominationDetails.ItemsSource)
                    {
                        objDenominationStruct.Total = 0;
                        objDenominationStruct.SelectedDenominations = null;
                    }
                }

                lblTotal.Content = "";
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Selected is a routed event that can also arrive from nested selectable items, so the
        /// tab's own IsSelected is checked. Card data loads only when card-wise breakup is enabled.
        /// </summary>
        private void tbiEOD_Selected(object sender, RoutedEventArgs e)
        {
            if (tbiEOD.IsSelected == true)
            {
                if (objOutletMain.OutletGeneralTab.AllowCardWiseBreakUpInEOD)
                {
                    try
                    {
                        // The column count check stops the editable reported-amount column from
                        // being added on every selection. Its DisplayIndex of 2 is the index
                        // grdCardWiseAmount_CellEditEnding reacts to.
                        if (grdCardWiseAmount.Columns.Count <= 5)
                        {
                            Pos.UI.ExtendedTextColumn numberTxtCol = new Pos.UI.ExtendedTextColumn
                            {
                                HorizontalAlignment = HorizontalAlignment.Right,
                                IsReadOnly = false,
                                Visibility = Visibility.Visible,
                                Header = GlobalPref.GetResourceValueResx("gdRptAmount").ToString(),
                                Binding = new Binding("Amount"),
                                DisplayIndex = 2,
                                ElementStyle = (Style)this.TryFindResource("RightAlignStyle"),
                                Width = new DataGridLength(150)
                            };
                            this.grdCardWiseAmount.Columns.Add(numberTxtCol);
                        }

                        int iPreOrderVoucher = objPreferencesPostingTab.PreOrderVoucher;
                        int iposVoucher = objPreferencesPostingTab.POSVoucher;

                        Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetCardTransactionAmounts,
                                           m_bEODType, m_DayEndUserId, GlobalPref.OutletID, GlobalPref.CounterID, m_OpeningTransId, m_iCode,
                                           m_iVoucherType, iposVoucher, iPreOrderVoucher,Convert.ToInt32(GlobalPref.LocationId));
                        if (objOutput.Message != string.Empty && objOutput.Message.Length > 0)
                        {
                            MessageBox.Show(objOutput.Message, "Day End", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        if (objOutput.ReturnData != null)
                        {
                            var arrSummaryList1 = (List<CardWiseAmount>)objOutput.ReturnData;

                            if (arrSummaryList1.Count() > 0)
                            {
                                // The debit and credit totals match CardType exactly, so any other
                                // spelling or type counts toward neither.
                                m_DebitCardAmt = arrSummaryList1.Where(p => p.CardType == "Debit").Sum(q => q.CardAmount);
                                m_CreditCardAmt = arrSummaryList1.Where(p => p.CardType == "Credit").Sum(q => q.CardAmount);

                                // Server rows sharing card name, type, difference account, bank
                                // account and master id are merged, with CardAmount summed. For
                                // example, two Visa rows of 100 and 50 become one row of 150.
                                var arrSummaryList = arrSummaryList1.GroupBy<CardWiseAmount, Tuple<string, string, int, int, int>>(t => new
                                        Tuple<string, string, int, int, int>(t.CardName, t.CardType, t.EodDiffAccId, t.BankAccId, t.MasterId))
                                        .Select(grp => new CardWiseAmount
                                        {
                                            CardType = grp.Key.Item2,
                                            CardName = grp.Key.Item1,
                                            CardAmount = grp.Sum(t => t.CardAmount),
                                            EodDiffAccId = grp.Key.Item3,
                                            BankAccId = grp.Key.Item4,
                                            MasterId = grp.Key.Item5
                                        }).ToList();

                                for (int k = 0; k < arrSummaryList.Count; k++)
                                {
                                    // The difference starts equal to the expected card amount,
                                    // because no reported amount has been entered yet.
                                    arrSummaryList[k].DiffAmount = arrSummaryList[k].CardAmount;
                                }
                                lblTotal.Content = string.Empty;
                                grdCardWiseAmount.ItemsSource = arrSummaryList.OfType<CardWiseAmount>().ToArray();

                                lblTotal.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                    return;
            }
        }

        /// <summary>
        /// Returns the voucher's field definitions, or null after showing a message if the call
        /// throws.
        /// </summary>
        Focus.TranSettings.DataStructs.VWVoucherFields[] GetVoucherFieldsByVoucherType(int iVoucherType)
        {
            Focus.TranSettings.DataStructs.VWVoucherFields[] arrVouchers = null;
            try
            {
                arrVouchers = (Focus.TranSettings.DataStructs.VWVoucherFields[])Connection.CallServeRequest(ServiceType.Transaction, TransMethods.FetchVouchrFieldsByVouchertype, iVoucherType).ReturnData;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorGettingFields").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return arrVouchers;
        }

        /// <summary>
        /// Edit Ending Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdCardWiseAmount_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.Column.DisplayIndex == 2)
                {
                    if (e.Row.Item != null)
                    {
                        CardWiseAmount objLoadChargeStruct = e.Row.Item as CardWiseAmount;
                        var list = grdCardWiseAmount.ItemsSource.OfType<CardWiseAmount>().ToList();
                        TextBox textBox = e.EditingElement as TextBox;

                        lblTotal.Content = ((list.Sum(x => x.Amount) - objLoadChargeStruct.Amount) + Convert.ToDecimal(textBox.Text)).ToString("f" + GlobalPref.DefCurrency.NoofDecimals);

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Focuses and selects the clicked editable cell before the DataGrid handles the click. In
        /// full-row mode it selects the containing row instead.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                DataGrid dataGrid = FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks up the visual tree starting with the element itself and returns the first T found.
        /// The walk ends with null at the root or at any parent that is not a UIElement.
        /// </summary>
        static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Opens the denominations dialog for the selected currency row with its current
        /// selections. Afterwards it stores the chosen denominations and the dialog total, rounded
        /// away from zero to the default decimals, so 123.455 becomes 123.46 with 2 decimals. The
        /// rate stays 1 on both branches. With no row selected, the null dereference is caught and
        /// its message shown.
        /// </summary>
        private void btnDeno_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DenominationStruct denoStruct = (DenominationStruct)this.grdDenominationDetails.SelectedItem;
                decimal dExchageRate = 1;
                wndDenominations wndDeno = new wndDenominations(Convert.ToInt32(denoStruct.CurrencyId), denoStruct.SelectedDenominations, dExchageRate);

                FocusWpfControls.FocusWindow wndDenoWindow = new FocusWpfControls.FocusWindow
                {
                    Title = GlobalPref.GetResourceValueResx("lblDenominations") + denoStruct.Currencyname,
                    Content = wndDeno,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    Height = 300,
                    Width = 500
                };
                wndDenoWindow.ShowDialog();
                denoStruct.SelectedDenominations = wndDeno.m_SelectedDenominations;
                if (wndDeno.bIsExchangeRateApplied == true)
                {
                    dExchageRate = 1;
                }
                denoStruct.Total = Decimal.Round(wndDeno.m_TotalAmount * dExchageRate, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Get Preferences Misc Others Tab
        /// </summary>
        /// <returns></returns>
        public Focus.Pos.BusinessObjects.PreferencesMiscOthrsTab GetPreferencesMiscOthrsTab()
        {
            // The client is not opened explicitly; WCF opens it on the first call. The finally
            // block aborts a faulted channel and closes any other. Nulling the locals there does
            // not change the object already chosen as the return value. Any exception returns
            // null.
            EndpointAddress _address = new EndpointAddress(GlobalPref.PosEndPoint);
            PosServicesClient _prefClient = new PosServicesClient("wsHttpPos", _address);
            Focus.Pos.BusinessObjects.PreferencesMiscOthrsTab objprefMiscOthersTab = new Focus.Pos.BusinessObjects.PreferencesMiscOthrsTab();
            ResponsePreferences prefResponse = new ResponsePreferences();
            RequestPreferences prefRequest = new RequestPreferences();

            try
            {
                prefRequest.AccessToken = "";
                prefRequest.CompanyID = GlobalPref.CompId;

                prefResponse = _prefClient.GetMiscOthrsTabPrefs(prefRequest);
                if (prefResponse.Acknowledge == AcknowledgeType.Success)
                {
                    objprefMiscOthersTab = prefResponse.Preference.PrefMiscOthersTab;
                }
                return objprefMiscOthersTab;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (_prefClient.State == CommunicationState.Faulted)
                    _prefClient.Abort();
                else
                    _prefClient.Close();
                objprefMiscOthersTab = null;
                prefResponse = null;
                prefRequest = null;
            }
        }
        /// <summary>
        /// Leaving the product cell loads today's stock for that product: quantity into column 1,
        /// unit rate as value divided by quantity into column 3 (only when quantity is above 0),
        /// and the product text into column 4. For example, a value of 500 over 20 units gives 25.
        /// </summary>
        private void grdWastageEntry_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                int iDate = new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType).Value;

                Output objOutput = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.GetStockEntry,
                    grdWastageEntry.GetValue(e.RowIndex, e.ColumnIndex), iDate, false, 0, 0L, 0.0M);
                if (objOutput.ReturnData != null)
                {
                    StockData objStockData = (StockData)objOutput.ReturnData;
                    decimal dDecQty = Convert.ToDecimal(objStockData.Quantity);

                    if (objStockData.Quantity > 0)
                    {
                        grdWastageEntry.SetCellText(e.RowIndex, 3, objStockData.Value / objStockData.Quantity, true);
                    }
                    grdWastageEntry.SetCellText(e.RowIndex, 1, objStockData.Quantity, true);
                    grdWastageEntry.SetCellText(e.RowIndex, 4, grdWastageEntry.GetText(e.RowIndex, e.ColumnIndex), true);
                }
            }
            else if (e.ColumnIndex == 2)
            {
                // Leaving the wastage cell checks it against stock. For example, 25 against a
                // stock of 20 shows the message and resets the cell to 0.
                if (Convert.ToDecimal(grdWastageEntry.GetText(e.RowIndex, 1)) < Convert.ToDecimal(grdWastageEntry.GetText(e.RowIndex, e.ColumnIndex)))
                {
                    MessageBox.Show("Wastage qty can not be greater than available stock");
                    grdWastageEntry.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                }
            }
        }
    }
}
