/*
 * Runs a paged screen for discounting cheques with banks. LoadData sends the bank, customer and
 * optional date filters plus the page number to the CoreTransactions service and keeps the result,
 * and SetData rebuilds the grid columns from the returned customization list and binds the
 * returned rows. The user ticks rows and edits the discount, bank and margin cells, or applies one
 * bank and margin to all ticked rows at once, while cell-leave handlers fetch customer discount
 * limits and reset amounts that break them. btnSave_Click checks preferences and per-bank limits,
 * then sends one posting entry per ticked row and reloads. Every refresh calls LoadData before
 * SetData, and all of them share element 0 of the returned array.
 */
namespace Focus.CoreTransaction.UI
{
    using FControls;
    using Focus.Common.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using Focus.Conn;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;

    public partial class wndChequeDiscounting : Grid
    {
        /// <summary>
        /// Column definitions from the last load. SetData builds columns only from entries whose
        /// Exist flag is set, so a null value here gives an empty grid layout.
        /// </summary>
        private GridCustomization[] m_arrAllFields;
        /// <summary>
        /// Result of GetChequeDiscountingDetails. Only element 0 is ever read: its DataArray feeds
        /// the grid, its lstBanks supplies bank limits to btnSave_Click and its
        /// lstTreeCustomization supplies the columns. It keeps its previous value when a load
        /// returns no data.
        /// </summary>
        private ChequeDiscountingData[] arrChequeDiscountingDetails;
        /// <summary>
        /// List form of the last non-empty result; btnCustomize_Click reads the customization of
        /// its first entry. An empty result resets it to an empty list, and a service message
        /// leaves it unchanged.
        /// </summary>
        public List<ChequeDiscountingData> m_lstChequeDiscounting;
        /// <summary>
        /// Last cell entered with non-negative indexes, recorded by grdData_CellEnter and read by
        /// grdData_PreviewKeyUp.
        /// </summary>
        private int iCurrentRowIndex;
        private int iCurrentColumnIndex;
        /// <summary>
        /// Counts Tab presses on the margin column of the last row; the second one moves focus out
        /// of the grid and resets it to 0.
        /// </summary>
        private int iTabCount;
        /// <summary>
        /// Margin account from the cheque discounting preferences, read once in the constructor. A
        /// value of zero or less blocks any positive margin in grdData_CellLeave and
        /// btnApply_Click, and the value is copied into every posting entry on save.
        /// </summary>
        private int iMarginAccId;
        /// <summary>
        /// Set to the same value as m_iPageNo whenever the pager moves.
        /// </summary>
        private int m_iCurrentPage;
        /// <summary>
        /// Transaction ids of ticked rows, kept without duplicates by grdData_CheckedChanged.
        /// </summary>
        private List<long> lstTransactionIds = new List<long>();
        public bool bShowScreen { get; set; } = true;
        /// <summary>
        /// One-based page number sent to the server. The filter button resets it to 1, and the
        /// pager sets it from its zero-based page index.
        /// </summary>
        private int m_iPageNo = 1;
        /// <summary>
        /// Used only to turn the total row count returned by the server into a page count. For
        /// example, 45 rows give ceil(45 / 20) = 3 pages.
        /// </summary>
        private int m_iRowsPerPage = 20;

        /// <summary>
        /// Builds the screen and loads the first page with no date filter, because both date
        /// pickers are unchecked before LoadData runs. Any exception is shown on the status bar
        /// instead of escaping the constructor.
        /// </summary>
        public wndChequeDiscounting()
        {
            try
            {
                this.InitializeComponent();
                // Unchecking both dates makes LoadData send 0 for the start and end dates.
                this.dtpStartDate.IsChecked = false;
                this.dtpEndingDate.IsChecked = false;
                this.LoadData();
                this.SetData();
                this.lblSelectBank.Content = GlobalPref.GetResourceValueResx("CheqDisc_PDCRecBank").ToString();
                // The header margin box takes the decimal places of the default currency.
                this.txtMarginAmt.DecimalPrecision = GlobalPref.DefCurrency.NoofDecimals;

                CompanyPreferences compPreferences = (CompanyPreferences)Application.Current.Properties["Preference"];
                // Because the value is read only here, a preference changed while the screen is
                // open is not seen until a new instance is created.
                this.iMarginAccId = Preference.GetValue(compPreferences, PreferenceCategories.ChequeDiscounting, (int)ChequeDiscountingPrefs.MarginAccountingCode);
            }
            catch (Exception ex)
            {
                this.SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Closes the screen by removing the hosting tab item from its tab control. This expects
        /// the grid to sit directly inside an FMDITabItem whose parent is an FMDITab; any other
        /// host makes a cast throw, and the error is shown instead.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FMDITabItem parent = (FMDITabItem)base.Parent;
                ((FMDITab)parent.Parent).RemoveTabItem(parent);
            }
            catch (Exception exception)
            {
                this.SetValidationMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Validates the ticked rows and posts them as cheque discounting entries. The checks run
        /// in a fixed order, and the first one that fails shows its message and stops the save:
        /// something is ticked, every ticked row has a positive discount, the discount account and
        /// voucher type preferences are set, and each bank's total stays within its limits. Only
        /// then is one PostingData built per ticked row and sent in a single
        /// SaveChequeDiscountingPostings request, after which the page reloads.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Column 0 of each row in the grid's array source holds its tick flag.
                if (((object[][])grdData.ArrayDataSource).Where(p => Convert.ToBoolean(p[0])).ToArray().Count() <= 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoVchr").ToString());
                    return;
                }

                // Column 10 is the discount amount; a ticked row with zero or a negative value
                // stops the save.
                if (((object[][])grdData.ArrayDataSource).Where(p => Convert.ToBoolean(p[0]) && Convert.ToDecimal(p[10]) <= 0).ToArray().Length > 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_PlzEnterAmtSelectdVouch").ToString());
                    return;
                }

                Decimal iBankDiscountLimit = 0;
                Output arrValues = null;
                CompanyPreferences compPreferences = (CompanyPreferences)Application.Current.Properties["Preference"];
                // Only a positive preference value counts as set; zero or less stops the save with
                // its own message.
                Int32 iPRVPreference = Preference.GetValue(compPreferences, PreferenceCategories.ChequeDiscounting, (int)ChequeDiscountingPrefs.PDCDiscAccountingCode);

                if (iPRVPreference <= 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelPDCDiscAccPref").ToString());
                    return;
                }

                // The voucher type preference is checked the same way, after the account
                // preference.
                Int32 iPRVType = Preference.GetValue(compPreferences, PreferenceCategories.ChequeDiscounting, (int)ChequeDiscountingPrefs.PDCDiscAccFinYearTypePref);

                if (iPRVType <= 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelPDCDiscVoucherTypePref").ToString());
                    return;
                }

                // Ticked rows with a positive discount. After the check above, this is every
                // ticked row.
                Object[][] arrPdcSelected = ((object[][])grdData.ArrayDataSource).Where(p => Convert.ToBoolean(p[0]) && Convert.ToDecimal(p[10]) > 0).ToArray();
                Output arrValues1 = new Output();
                List<IdNamePair> bankDiscLimitsOfAllBanks = new List<IdNamePair>();
                // Per-bank values whose Tag is later subtracted from each bank's limit. A null
                // output is treated as an empty list, so nothing is subtracted.
                arrValues1 = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.getAvailableBankDiscountLimits);
                bankDiscLimitsOfAllBanks = arrValues1 != null ? (List<IdNamePair>)arrValues1.ReturnData : new List<IdNamePair>();

                // Groups the same rows by the bank chosen in column 11, whose OptionData primary
                // member carries the bank id.
                var groupByBankSelectedPdc = ((object[][])grdData.ArrayDataSource).Where(p => Convert.ToBoolean(p[0]) && Convert.ToDecimal(p[10]) > 0).GroupBy(p => ((FGrid.OptionData)p[11]).objPrimaryMember).ToList();
                foreach (var objBank in groupByBankSelectedPdc)
                {
                    // A bank's limit is the Tag of its entry in lstBanks, read as a decimal. A
                    // bank missing from that list gets 0, so any positive total fails the check
                    // below.
                    iBankDiscountLimit = arrChequeDiscountingDetails[0].lstBanks.Where(p => p.ID == Convert.ToInt32(objBank.Key)).Select(q => Convert.ToDecimal(q.Tag)).FirstOrDefault();

                    // Sums column 10 over the selected rows of this bank. For example, discounts
                    // of 30,000 and 20,000 give 50,000.
                    var totBankPdcAmt = Convert.ToDecimal(arrPdcSelected.Where(p => Convert.ToDecimal(p[10]) > 0 && Convert.ToInt32(((FGrid.OptionData)p[11]).objPrimaryMember) == Convert.ToInt32(objBank.Key)).Sum(q => Convert.ToDecimal(q[10])));

                    // The first check compares the total with the full limit.
                    if (iBankDiscountLimit < totBankPdcAmt)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_TotDiscLimExceedingBank").ToString());
                        return;
                    }

                    // The second check uses what remains after subtracting this bank's Tag from
                    // the service list. With a limit of 100,000 and 60,000 returned there, 40,000
                    // remains, so a total of 50,000 fails and the message quotes 40,000 and the
                    // bank name.
                    iBankDiscountLimit = iBankDiscountLimit - bankDiscLimitsOfAllBanks.Where(p => p.ID == Convert.ToInt32(objBank.Key)).Select(p => Convert.ToDecimal(p.Tag)).FirstOrDefault();

                    if (iBankDiscountLimit < totBankPdcAmt)
                    {
                        SetValidationMessage(true, string.Format(GlobalPref.GetResourceValueResx("CheqDisc_TotDiscLimExceedingBank").ToString() + " " + iBankDiscountLimit + " " + string.Format(GlobalPref.GetResourceValueResx("CheqDisc_ofTheBank").ToString() + " " + arrChequeDiscountingDetails[0].lstBanks.Where(p => p.ID == Convert.ToInt32(objBank.Key)).Select(q => q.Name).FirstOrDefault())));
                        return;
                    }
                }

                // User, log and language ids are set once on the envelope; per-row values go in
                // Data.
                ChequeDiscountingPostingData pdcPostingDets = new ChequeDiscountingPostingData();
                pdcPostingDets.UserId = GlobalPref.UserId;
                pdcPostingDets.LogId = GlobalPref.LogId;
                pdcPostingDets.LanguageId = GlobalPref.LanguageId;

                List<PostingData> lstPostingData = new List<PostingData>();
                for (Int32 i = 0; i < arrPdcSelected.Count(); i++)
                {
                    // Reads fixed positions of the row array: 11 bank, 10 discount, 2 transaction
                    // id, 13 margin, 14 post-on date and 15 discounted account. These positions
                    // have to match the order in which SetData laid out the columns from the
                    // customization list. The margin account is the same for every entry.
                    PostingData pdcPostingData = new PostingData()
                    {
                        CustAccId = Convert.ToInt32(((FGrid.OptionData)arrPdcSelected[i][11]).objPrimaryMember),
                        Amount = Convert.ToDecimal(arrPdcSelected[i][10]),
                        TransactionId = Convert.ToInt64(arrPdcSelected[i][2]),
                        MarginAccId = iMarginAccId,
                        MarginAmount = Convert.ToDecimal(arrPdcSelected[i][13]),
                        PostOnDate = Convert.ToInt32(arrPdcSelected[i][14]),
                        iPDCDiscountedAC = Convert.ToInt32(arrPdcSelected[i][15])
                    };
                    lstPostingData.Add(pdcPostingData);
                }

                pdcPostingDets.Data = lstPostingData;

                // The service returns a bool in ReturnData. True is shown as success and false as
                // an error, both with the service message.
                arrValues = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SaveChequeDiscountingPostings, pdcPostingDets);
                SetValidationMessage(!(bool)arrValues.ReturnData, arrValues.Message);
                // Reloads the current page and rebuilds the grid whether the save succeeded or
                // not.
                this.LoadData();
                this.SetData();
            }
            catch (Exception exception)
            {
                this.SetValidationMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Applies the filters starting from the first page, because a filter change can leave
        /// fewer pages than the current page number.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_iPageNo = 1;
                this.LoadData();
                this.SetData();
            }
            catch (Exception exception)
            {
                this.SetValidationMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Builds the filter from the bank, the customer and the checked dates, asks the service
        /// for one page of rows, and stores the result in arrChequeDiscountingDetails and
        /// m_arrAllFields. It neither lays out columns nor binds rows; SetData does that.
        /// </summary>
        private void LoadData()
        {
            try
            {
                ChequeDiscounting objChequeDiscounting = new ChequeDiscounting();
                objChequeDiscounting.iBankId = this.opcBank.SelectedID;
                objChequeDiscounting.iCustAccId = this.opcCustomer.SelectedID;
                // An unchecked date is sent as 0.
                if (this.dtpStartDate.IsChecked)
                {
                    objChequeDiscounting.iStartDate = this.dtpStartDate.Date;
                }
                else
                {
                    objChequeDiscounting.iStartDate = 0;
                }
                if (this.dtpEndingDate.IsChecked)
                {
                    objChequeDiscounting.iEndDate = this.dtpEndingDate.Date;
                }
                else
                {
                    objChequeDiscounting.iEndDate = 0;
                }

                // The range check runs only when both dates are set. A reversed range shows a
                // message and returns before any request, leaving the earlier data in place.
                if (objChequeDiscounting.iStartDate != 0 && objChequeDiscounting.iEndDate != 0 && objChequeDiscounting.iStartDate > objChequeDiscounting.iEndDate)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_EndDateGrtrThenStartDate").ToString());
                    return;
                }

                // m_iPageNo is sent with the filter, so the server returns only that page; Status
                // carries the total row count used for paging.
                Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetChequeDiscountingDetails, objChequeDiscounting, GlobalPref.UserId, GlobalPref.CompId, m_iPageNo, GlobalPref.LogId);

                // Only a non-null result clears the grid and replaces the stored data and columns;
                // a null result keeps the previous array.
                if (objOutput.ReturnData != null)
                {
                    grdData.Clear();
                    grdData.Reset();
                    m_arrAllFields = null;
                    arrChequeDiscountingDetails = (ChequeDiscountingData[])objOutput.ReturnData;
                    m_arrAllFields = arrChequeDiscountingDetails[0].lstTreeCustomization.ToArray();
                    // Status is cast to int and divided as a decimal, so the ceiling rounds a
                    // partial last page up.
                    int pagecount = (int)Math.Ceiling((decimal)(int)objOutput.Status / m_iRowsPerPage);
                    fPager.TotalPage = System.Convert.ToUInt32(pagecount);
                }

                // A service message takes priority and is shown as an error; in that case
                // m_lstChequeDiscounting is not updated.
                if (objOutput.Message != string.Empty)
                { 
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, objOutput.Message, objOutput.Message);
                }
                else if (arrChequeDiscountingDetails != null && arrChequeDiscountingDetails.Count() > 0)
                {
                    m_lstChequeDiscounting = arrChequeDiscountingDetails.ToList();
                }
                else
                {
                    // An empty result shows an information message and resets the public list to
                    // empty.
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstChequeDiscounting = new List<ChequeDiscountingData>();
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the grid columns from the customization entries whose Exist flag is set, in
        /// their given order, then binds element 0's DataArray. Each column's ArrayIndex is its
        /// position in that filtered list. The fixed positions used elsewhere (0, 2, 10, 11, 13,
        /// 14, 15) therefore depend on the fields arriving in a matching order.
        /// </summary>
        private void SetData()
        {
            string str = "";
            MasterDataType mtCustomDataType;

            // A null customization list gives no columns.
            GridCustomization[] arrActualFields = (this.m_arrAllFields != null) ? (from p in this.m_arrAllFields
                                                                                   where p.Exist
                                                                                   select p).ToArray<GridCustomization>() : new GridCustomization[0];

            GridColumnDetails GridColsAdd = new GridColumnDetails();

            // Existing columns are removed so that repeated refreshes do not stack duplicate
            // columns.
            if (this.grdData.Columns != null)
            {
                this.grdData.Columns.Clear();
            }

            for (int i = 0; i < arrActualFields.Length; i++)
            {
                if (arrActualFields[i].Exist)
                {
                    str = arrActualFields[i].FieldName;
                    switch (str)
                    {
                        // The tick column, the only boolean column. The save, apply and check
                        // handlers read it at position 0.
                        case "bSelected":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "bSelected",
                                HeaderText = GlobalPref.GetResourceValueResx("BRS_lblSelect"),
                                ColumnType = GridColumnType.CheckBox,
                                DataType = ColumnDataType.Boolean,
                                Width = 80,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Key columns stay in the row but are hidden and read-only. GetText by
                        // name still reads them, as the handlers do for iTransactionId and
                        // iCustAccId.
                        case "iHeaderId":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "HeaderId",
                                HeaderText = arrActualFields[i].HeaderText,
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Integer,
                                ReadOnly = true,
                                Width = 0,
                                Hidden = true,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "iTransactionId":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "iTransactionId",
                                HeaderText = arrActualFields[i].HeaderText,
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Long,
                                ReadOnly = true,
                                Width = 0,
                                Hidden = true,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "iCustAccId":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "iCustAccId",
                                HeaderText = arrActualFields[i].HeaderText,
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Integer,
                                ReadOnly = true,
                                Width = 0,
                                Hidden = true,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Visible text columns fall back to a default width when the stored width
                        // is 0: 200 for the customer, 150 for the voucher, date and cheque
                        // columns, and 100 for the numeric ones.
                        case "CustomerAC":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                DataPropertyname = "CustomerAC",
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("PDCGrid_CustAcc").ToString(),
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.String,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 200 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "sVoucherNo":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                DataPropertyname = "VoucherNo",
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("gdIOVoucherNo").ToString(),
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.String,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 150 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "MaturityDate":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                DataPropertyname = "MaturityDate",
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("MaturityDate").ToString(),
                                ColumnType = GridColumnType.DateTime,
                                DataType = ColumnDataType.String,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 150 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "sChequeNo":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                DataPropertyname = "sChequeNo",
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("BRS_lblChequeNo").ToString(),
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.String,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 150 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Amount and Limit are read-only decimals shown with the default
                        // currency's decimal places. grdData_CellLeave and btnApply_Click compare
                        // the discount against both.
                        case "Amount":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("gdIOAmt").ToString(),
                                DataPropertyname = "Amount",
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Decimal,
                                ColumnAlignment = ColumnAlignment.Right,
                                Precision = GlobalPref.DefCurrency.NoofDecimals,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 100 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        case "Limit":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("lblDiscountLimit").ToString(),
                                DataPropertyname = "Limit",
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Decimal,
                                ColumnAlignment = ColumnAlignment.Right,
                                Precision = GlobalPref.DefCurrency.NoofDecimals,
                                ReadOnly = true,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 100 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // The only editable money column. grdData_KeyDown limits typing here to
                        // digits and a point, and the value is checked against Limit and Amount
                        // when the cell is left.
                        case "DiscAmount":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("lblDiscountAmount").ToString(),
                                DataPropertyname = "DiscAmount",
                                ColumnType = GridColumnType.NumericUpDown,
                                DataType = ColumnDataType.Decimal,
                                ColumnAlignment = ColumnAlignment.Right,
                                ReadOnly = false,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 100 : arrActualFields[i].Width,
                                Sort = true,
                                Precision = GlobalPref.DefCurrency.NoofDecimals
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Bank picker with a fixed width of 150. Leaving it triggers the limit
                        // lookup in grdData_CellLeave, and btnSave_Click groups ticked rows by its
                        // value.
                        case "iBankAccId":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "iBankAccId",
                                HeaderText = GlobalPref.GetResourceValueResx("lblBank_PDC").ToString(),
                                ColumnType = GridColumnType.OptionField,
                                OptType = OptionControlType.CurrentFinancialYear,
                                MasterTypeId = 1,
                                DataType = ColumnDataType.Integer,
                                Width = 150
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // The margin account column is hidden; the margin account that gets posted
                        // comes from the preference.
                        case "MarginAccId":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "MarginAccId",
                                HeaderText = GlobalPref.GetResourceValueResx("lblMarginAC").ToString(),
                                ColumnType = GridColumnType.OptionField,
                                OptType = OptionControlType.CurrentFinancialYear,
                                MasterTypeId = 1,
                                DataType = ColumnDataType.Integer,
                                Width = 150,
                                ReadOnly = true,
                                Hidden = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // The margin is held as a percentage and kept below 100 by
                        // grdData_CellLeave and btnApply_Click.
                        case "MarginAmount":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("LC_MarginAmt").ToString(),
                                DataPropertyname = "MarginAmount",
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Percentage,
                                ColumnAlignment = ColumnAlignment.Right,
                                ReadOnly = false,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 100 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Editable date that becomes the PostOnDate of each posting entry.
                        case "PostOnDate":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                DataPropertyname = "PostOnDate",
                                Name = str,
                                HeaderText = GlobalPref.GetResourceValueResx("chkPostOn_PDC").ToString(),
                                ColumnType = GridColumnType.DateTime,
                                DataType = ColumnDataType.String,
                                ReadOnly = false,
                                Hidden = false,
                                Width = arrActualFields[i].Width == 0 ? 150 : arrActualFields[i].Width,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Hidden account filled from the first customer limit entry whenever a
                        // bank is chosen, and posted as iPDCDiscountedAC.
                        case "iPDCDiscountedAC":
                            GridColsAdd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                DataPropertyname = "iPDCDiscountedAC",
                                HeaderText = arrActualFields[i].HeaderText,
                                ColumnType = GridColumnType.TextBox,
                                DataType = ColumnDataType.Integer,
                                ReadOnly = true,
                                Width = 0,
                                Hidden = true,
                                Sort = true
                            };
                            this.grdData.AddColumnToGrid(GridColsAdd);
                            break;
                        // Any other field becomes a read-only string column whose control type
                        // follows its master data type. Boolean, Message, Rate and Double give
                        // NumericUpDown; Currency, Unit and Guid give DateTime; everything else
                        // gives a Label. The stored width is used as it is.
                        default:
                            mtCustomDataType = (MasterDataType)arrActualFields[i].DataType;
                            var test = new GridColumnDetails();

                            GridColumnDetails objGrd = new GridColumnDetails
                            {
                                ArrayIndex = i,
                                Name = str,
                                HeaderText = arrActualFields[i].HeaderText
                            };
                            GridColumnDetails details4 = objGrd;
                            GridColumnDetails details5 = test;

                            GridColumnType type = ((mtCustomDataType == MasterDataType.Boolean) || (mtCustomDataType == MasterDataType.Message)) ? GridColumnType.NumericUpDown : (((mtCustomDataType == MasterDataType.Rate) || (mtCustomDataType == MasterDataType.Double)) ? GridColumnType.NumericUpDown : ((((mtCustomDataType == MasterDataType.Currency) || (mtCustomDataType == MasterDataType.Unit)) || (mtCustomDataType == MasterDataType.Guid)) ? GridColumnType.DateTime : GridColumnType.Label));
                            GridColumnType resolver = type;
                            details5.ColumnType = type;
                            details4.ColumnType = resolver;
                            objGrd.DataType = ColumnDataType.String;
                            objGrd.ReadOnly = true;
                            objGrd.Width = arrActualFields[i].Width;
                            objGrd.Sort = true;
                            this.grdData.AddColumnToGrid(objGrd);
                            break;

                    } // End of Switch Statement

                } //End of If Statement

            }
            // The row set is fixed: the user can neither add nor delete rows.
            this.grdData.AllowUserToAddRows = false;
            this.grdData.AllowUserToDeleteRows = false;
            this.grdData.CellSelection = true;
            this.grdData.RowHeaderVisible = true;
            this.grdData.ShowSerialNumber = false;
            this.grdData.ShowCheckBox = true;
            // Clear and Reset drop the previous rows before binding. DataBind runs once with no
            // source, and again after the source is set.
            this.grdData.Clear();
            this.grdData.Reset();
            this.grdData.DataBind();
            // With no data loaded yet, the grid keeps its columns and has no rows.
            if (this.arrChequeDiscountingDetails != null)
            {
                // The source is assigned only when the page has rows, but GridRows is set either
                // way, so an empty page shows zero rows.
                if (((object[][])this.arrChequeDiscountingDetails[0].DataArray).Length > 0)
                {
                    this.grdData.ArrayDataSource = this.arrChequeDiscountingDetails[0].DataArray;
                    this.grdData.DataBind();
                }
                this.grdData.GridRows = ((object[][])this.arrChequeDiscountingDetails[0].DataArray).Length;
            }
        }

        /// <summary>
        /// Replaces element 0's row array with a copy sorted by column 3 converted to text. The
        /// grid is not rebound here, so the new order appears only when DataArray is next bound by
        /// SetData.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                List<object[]> List_Grid = new List<object[]>();
                arrChequeDiscountingDetails[0].DataArray = (from a in ((object[][])this.arrChequeDiscountingDetails[0].DataArray)
                                                            orderby Convert.ToString(a[3])
                                                            select a).ToArray<object[]>();
                for (int i = 0; i < ((object[][])this.arrChequeDiscountingDetails[0].DataArray).Length; i++)
                {
                    object[] objGridRow = ((object[][])this.arrChequeDiscountingDetails[0].DataArray)[i];
                    string input = Convert.ToString(objGridRow[6]);
                }
            }
            catch (Exception ex)
            {
                this.SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Every piece of user feedback goes through here: bIsError picks the error or success
        /// icon, and the same text fills both message arguments of the status bar.
        /// </summary>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, strMsg, strMsg);
            }
        }

        /// <summary>
        /// Opens the column customization dialog on the first loaded entry's fields. When the user
        /// saves, the new list is stored locally and sent to the CoreTransactions service with the
        /// company id, and the page is reloaded so SetData lays out the columns again. With no rows
        /// loaded, indexing the empty list throws and the error goes to the status bar.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndGridCustomize objCustomize = new wndGridCustomize(this.m_lstChequeDiscounting[0].lstTreeCustomization.ToArray(), false)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                objCustomize.ShowDialog();
                if (objCustomize.DialogResultSave)
                {
                    this.m_lstChequeDiscounting[0].lstTreeCustomization = objCustomize.GridCustomizationProp.ToList<GridCustomization>();

                    Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SaveCashDisbursementGridCutomization, objCustomize.GridCustomizationProp.ToList<GridCustomization>(), false, GlobalPref.CompId);

                    this.LoadData();
                    this.SetData();
                }
            }
            catch (Exception exception)
            {
                this.SetValidationMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Tracks ticked transactions by id when column 0 changes. A tick adds the id once, an
        /// untick removes it, and unticking an id not in the list does nothing.
        /// </summary>
        private void grdData_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 0)
                {
                    Int64 iTransactionId = Convert.ToInt64(this.grdData.GetText(e.RowIndex, "iTransactionId"));
                    if (e.Checked)
                    {
                        if (!lstTransactionIds.Contains(iTransactionId))
                        {
                            lstTransactionIds.Add(iTransactionId);
                        }
                    }
                    else
                    {
                        lstTransactionIds.Remove(iTransactionId);
                    }
                }
            }
            catch (Exception exception)
            {
                this.SetValidationMessage(true, exception.Message);
            }
        }

        /// <summary>
        /// Validates the cell just left and fills related cells, depending on which column it was.
        /// </summary>
        private void grdData_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "DiscAmount")
                {
                    Decimal iAmount = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "Amount"));
                    Decimal iLimit = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "Limit"));
                    Decimal iDiscAmt = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "DiscAmount"));

                    // The limit is checked before the amount, so only one message appears. For
                    // example, with Amount 10,000, Limit 8,000 and a discount of 9,000, the limit
                    // message shows and the discount is reset to 0.
                    if (iDiscAmt > iLimit)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_DiscAmtCannotGrtrDiscLimit").ToString());
                        grdData.SetCellText(e.RowIndex, "DiscAmount", 0);
                    }
                    else if (iDiscAmt > iAmount)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_DiscAmtCannotGrtrAmt").ToString());
                        grdData.SetCellText(e.RowIndex, "DiscAmount", 0);
                    }
                }
                else if (e.ColumnName == "iBankAccId")
                {
                    // Asks CoreMasters for the customer discount limits of the bank just chosen in
                    // this row.
                    Output CustDiscountArray = Connection.CallServeRequest(ServiceType.CoreMasters, CoreMastersMethods.getCustomerDiscLimitDets, grdData.GetValue(e.RowIndex, e.ColumnIndex));
                    List<PDCCustomerDiscount> CustomerLimiDetailstLst = new List<PDCCustomerDiscount>();
                    CustomerLimiDetailstLst = ((PDCCustomerDiscount[])CustDiscountArray.ReturnData).ToList();
                    // With no entries, the bank gives no limit, so both Limit and DiscAmount
                    // become 0.
                    if (CustomerLimiDetailstLst.Count() <= 0)
                    {
                        grdData.SetCellText(e.RowIndex, "Limit", 0);
                        grdData.SetCellText(e.RowIndex, "DiscAmount", 0);
                    }
                    else if (CustomerLimiDetailstLst[0].dontAllowCustomerLimit)
                    {
                        // When the first entry's dontAllowCustomerLimit flag is set, its
                        // CustomerLimit applies to the row whatever the customer.
                        grdData.SetCellText(e.RowIndex, "Limit", CustomerLimiDetailstLst[0].CustomerLimit);
                    }
                    else
                    {
                        // Otherwise the limit comes from the entry matching the row's hidden
                        // customer account, or is 0 when none matches.
                        PDCCustomerDiscount objDetails = CustomerLimiDetailstLst.Where(q => q.CustomerAccountId == Convert.ToInt32(grdData.GetText(e.RowIndex, "iCustAccId"))).FirstOrDefault();
                        grdData.SetCellText(e.RowIndex, "Limit", objDetails == null ? 0 : objDetails.CustomerLimit);
                    }
                    Decimal iAmount = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "Amount"));
                    Decimal iLimit = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "Limit"));
                    Decimal iDiscAmt = Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "DiscAmount"));

                    // A discount already entered is cleared if the new limit or the cheque amount
                    // no longer covers it.
                    if (iDiscAmt > iAmount || iDiscAmt > iLimit)
                    {
                        grdData.SetCellText(e.RowIndex, "DiscAmount", 0);
                    }

                    // The discounted account comes from the first entry, or is 0 when there are no
                    // entries.
                    if (CustomerLimiDetailstLst.Count > 0)
                    {
                        grdData.SetCellText(e.RowIndex, "iPDCDiscountedAC", CustomerLimiDetailstLst[0].DiscountedAC);
                    }
                    else
                    {
                        grdData.SetCellText(e.RowIndex, "iPDCDiscountedAC", 0);
                    }
                }
                else if (e.ColumnName == "MarginAmount")
                {
                    // A positive margin without a margin account preference only shows a message;
                    // the entered value stays in the cell.
                    if (Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "MarginAmount")) > 0 && iMarginAccId <= 0)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelMarginAccInPref").ToString());
                        return;
                    }
                    // A margin of 100 or more is reset to 0.
                    if (Convert.ToDecimal(this.grdData.GetText(e.RowIndex, "MarginAmount")) >= 100)
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_MarginAmtGrtThan100").ToString());
                        grdData.SetCellText(e.RowIndex, "MarginAmount", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Resets the filters, empties the grid and sets the header margin to 0.00 without
        /// contacting the server. arrChequeDiscountingDetails keeps the last loaded data until the
        /// next load.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.opcBank.SelectedID = 0;
                this.opcCustomer.SelectedID = 0;
                this.dtpEndingDate.IsChecked = false;
                this.dtpStartDate.IsChecked = false;
                this.grdData.Clear();
                this.grdData.Reset();
                this.grdData.GridRows = 0;
                this.txtMarginAmt.Text = "0.00";
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Builds a two-sided body line. Code takes the debit account and Book the credit account,
        /// and the amounts array holds the debit and its negation, so 500 gives {500, -500}. The
        /// same array instance is assigned to OriginalAmounts and Amounts, and the due date is
        /// today in the user's calendar type.
        /// </summary>
        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, int iFATag, int iInvTag)
        {
            Decimal[] mAmount = { 0m, 0m };
            TransBody objBody = new TransBody
            {
                Code = iDebitAcc
            };

            mAmount[0] = mDebitAmt;

            objBody.Book = iCreditAcc;
            mAmount[1] = mAmount[0] * -1;
            objBody.OriginalAmounts = mAmount;
            objBody.Amounts = mAmount;
            objBody.FATag = iFATag;
            objBody.InvTag = iInvTag;
            objBody.DueDate = (int)new Date().GetToday(GlobalPref.CalenderType);
            return objBody;
        }

        /// <summary>
        /// Builds a voucher header with the given type, date and document number, entered by the
        /// current user, with the UpdateFA flag set.
        /// </summary>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, string strReassignedVNo)
        {
            TransHeader objHeader = new TransHeader();
            VoucherFlags objFlags = new VoucherFlags { UpdateFA = true };

            objHeader.Flags = objFlags;
            objHeader.DocNo = strReassignedVNo;
            objHeader.VoucherType = iVoucherType;
            objHeader.Date = iDate;
            objHeader.EnteredBy = GlobalPref.UserId;

            return objHeader;
        }

        /// <summary>
        /// Changing the filter bank clears the customer and both dates, so a new bank starts with
        /// no customer or date filter. The grid reloads only when the filter button is pressed.
        /// </summary>
        private void opcBank_SelectedIDChanged(object sender, OptionArgs o)
        {
            try
            {
                this.opcCustomer.SelectedID = 0;
                this.dtpEndingDate.IsChecked = false;
                this.dtpStartDate.IsChecked = false;
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Copies the header bank and margin onto every ticked row. It needs a bank or a nonzero
        /// margin. With a bank, each ticked row gets that bank in column 11, a limit from the
        /// bank's customer limits and the discounted account in column 15, and its discount is
        /// reset to 0 if no longer covered. The header margin is then written to column 13 of each
        /// ticked row.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes when a bank is picked or the margin box is nonzero. Convert.ToDecimal
                // throws on text that is not a number, and that error goes to the status bar.
                if (this.optChangeBank.SelectedID <= 0 && Convert.ToDecimal(txtMarginAmt.Text) == 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelDiscBank").ToString());
                    return;
                }

                // The limits are fetched once for the chosen bank, before the tick check.
                Output CustDiscountArray = Connection.CallServeRequest(ServiceType.CoreMasters, CoreMastersMethods.getCustomerDiscLimitDets, this.optChangeBank.SelectedID);
                List<PDCCustomerDiscount> CustomerLimiDetailstLst = new List<PDCCustomerDiscount>();
                CustomerLimiDetailstLst = ((PDCCustomerDiscount[])CustDiscountArray.ReturnData).ToList();
                if (((object[][])grdData.ArrayDataSource).Where(p => Convert.ToBoolean(p[0])).ToArray().Count() <= 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelAnyVouchToApplyDiscBank").ToString());
                    return;
                }
                object[][] arrData = (object[][])grdData.ArrayDataSource;

                for (Int32 i = 0; i < arrData.Length; i++)
                {
                    if (Convert.ToBoolean(arrData[i][0]))
                    {
                        if (optChangeBank.SelectedID > 0)
                        {
                            // Applies the same limit rules as a bank change in grdData_CellLeave,
                            // here to row i.
                            if (CustomerLimiDetailstLst.Count() <= 0)
                            {
                                grdData.SetCellText(i, "Limit", 0);
                                grdData.SetCellText(i, "DiscAmount", 0);
                            }
                            else if (CustomerLimiDetailstLst[0].dontAllowCustomerLimit)
                            {
                                grdData.SetCellText(i, "Limit", CustomerLimiDetailstLst[0].CustomerLimit);
                            }
                            else
                            {
                                PDCCustomerDiscount objDetails = CustomerLimiDetailstLst.Where(q => q.CustomerAccountId == Convert.ToInt32(grdData.GetText(i, "iCustAccId"))).FirstOrDefault();
                                grdData.SetCellText(i, "Limit", objDetails == null ? 0 : objDetails.CustomerLimit);
                            }
                            Decimal iAmount = Convert.ToDecimal(this.grdData.GetText(i, "Amount"));
                            Decimal iLimit = Convert.ToDecimal(this.grdData.GetText(i, "Limit"));
                            Decimal iDiscAmt = Convert.ToDecimal(this.grdData.GetText(i, "DiscAmount"));

                            if (iDiscAmt > iAmount || iDiscAmt > iLimit)
                            {
                                grdData.SetCellText(i, "DiscAmount", 0);
                            }

                            // Column 11 is the bank option cell that btnSave_Click groups by.
                            grdData.SetCellText(i, 11, (optChangeBank.SelectedID <= 0 ? opcBank.SelectedID : optChangeBank.SelectedID), true);
                            if (CustomerLimiDetailstLst.Count > 0)
                            {
                                // Column 15 is the hidden discounted account that btnSave_Click
                                // reads.
                                grdData.SetCellText(i, 15, (optChangeBank.SelectedID > 0 ? CustomerLimiDetailstLst[0].DiscountedAC : Convert.ToInt32(grdData.GetText(i, "iPDCDiscountedAC"))), true);
                            }
                            else
                            {
                                grdData.SetCellText(i, 15, 0, true);
                            }
                        }
                        // A positive margin is checked inside the loop. A failed check returns at
                        // the first ticked row, after that row's bank values are already written.
                        if (Convert.ToDecimal(txtMarginAmt.Text) > 0)
                        {
                            if (iMarginAccId <= 0)
                            {
                                SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_SelMarginAccInPref").ToString());
                                return;
                            }
                            if (Convert.ToDecimal(txtMarginAmt.Text) >= 100)
                            {
                                SetValidationMessage(true, GlobalPref.GetResourceValueResx("CheqDisc_MarginAmtGrtThan100").ToString());
                                return;
                            }
                            grdData.SetCellText(i, 13, Convert.ToDecimal(txtMarginAmt.Text), true);
                        }
                        else
                        {
                            // Zero or a negative margin is written as it is, so applying with a
                            // margin of 0 clears the margin of every ticked row.
                            grdData.SetCellText(i, 13, Convert.ToDecimal(txtMarginAmt.Text), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Remembers the cell just entered for the Tab handling in grdData_PreviewKeyUp; negative
        /// indexes are ignored.
        /// </summary>
        private void grdData_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                if ((e.RowIndex >= 0) && (e.ColumnIndex >= 0))
                {
                    iCurrentRowIndex = e.RowIndex;
                    iCurrentColumnIndex = e.ColumnIndex;
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// The pager reports a zero-based page, so page index 2 loads server page 3; the grid is
        /// then reloaded and rebuilt for that page.
        /// </summary>
        private void fPager_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            try
            {
                m_iPageNo = Convert.ToInt32(e.CurrentPage + 1);
                m_iCurrentPage = m_iPageNo;
                LoadData();
                SetData();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Counts Tab key-ups while the current cell is column 13 of the last row; on the second
        /// one, focus jumps to the Clear button and the count restarts. Other keys and cells do not
        /// reset the count, so earlier Tabs there still count.
        /// </summary>
        private void grdData_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if ((e.Key == Key.Tab) && (Convert.ToInt32(((object[][])grdData.ArrayDataSource).Length) - 1 == iCurrentRowIndex) && (iCurrentColumnIndex == 13))
                {
                    ++iTabCount;
                    if (iTabCount == 2)
                    {
                        this.btnClear.Focus();
                        iTabCount = 0;
                    }
                }
            }
            catch (Exception exc)
            {
                SetValidationMessage(true, exc.Message);
            }
        }

        /// <summary>
        /// Tests grdData.CurrentColumnIndex, so the filter covers the discount and margin columns
        /// only while the customization keeps them at positions 10 and 13.
        /// </summary>
        private void grdData_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Columns 10 (discount amount) and 13 (margin) accept only digits and a decimal
                // point, plus Backspace, Delete, the arrow keys and Tab for editing and
                // navigation. Every other key is swallowed here.
                if ((this.grdData.CurrentColumnIndex == 10) || (this.grdData.CurrentColumnIndex == 13))
                {
                    if ((!((e.Key >= Key.D0) && (e.Key <= Key.D9)) && !((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))) && ((e.Key != Key.Decimal) && (e.Key != Key.OemPeriod))
                        && (e.Key != Key.Back) && (e.Key != Key.Delete) && (e.Key != Key.Tab)
                        && (e.Key != Key.Left) && (e.Key != Key.Right) && (e.Key != Key.Up) && (e.Key != Key.Down))
                    {
                        // Marking the event handled stops the key from reaching the cell. The
                        // minus key is not in the allowed set, so a negative value cannot be typed
                        // in these columns.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetValidationMessage(true, ex.Message);
            }
        }
    }
}
