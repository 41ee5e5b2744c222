/*
 * Spreads each selected budget account's amount over monthly or weekly columns of a grid, starting
 * from the accounting date, or a year later for a next-year budget. The constructor gets the
 * week-start setting through a service call, builds the period columns with BindSplitBudgetColumn,
 * fills the rows with SplitBudgetValue and then loads the method and split combos. Two shared
 * arrays hold the working state: objBudget carries each account's Value and SplitValue, and
 * arrObjArrayDataSource holds the rows bound to the grid. The refresh button asks the
 * CoreTransaction service for figures based on the chosen method, writes them into objBudget and
 * redraws through one of the CaliculateBudget overloads or SplitBudgetValue. Editing a period cell
 * recomputes that row's total, and OK sets DialogResult to true, leaving the edited data in the
 * public fields.
 */
namespace Focus.CoreTransaction.UI
{
    #region NameSpaceReferences

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Focus.Common;
    using Focus.Common.DataStructs;


    using FControls;

    using Focus.TranSettings.DataStructs;

    using Transactions.UI;

    using Focus.CoreTransaction.DataStructs;
    using System.Data.Linq.SqlClient;
    using System.Linq;
    using Focus.Conn;
    using Preferences = Focus.TranSettings.DataStructs.Preference;
    #endregion
    /// <summary>
    /// Represents the Split Budget
    /// </summary>
    public partial class wndSplitBudget : FPopupWindow
    {
        #region DataMembers

        /// <summary>
        /// Sized to 12 or 52 by BindSplitBudgetColumn, depending on whether monthly or weekly
        /// columns are being drawn.
        /// </summary>
        object[] objCol = null;
        /// <summary>
        /// Items of the method combo. BindComboDetails decides which IDs are offered, and ID 0 is a
        /// blank entry that IsValid rejects.
        /// </summary>
        IDName[] objMethod = null;
        /// <summary>
        /// Items of the split combo, where ID 2 means weekly columns and ID 1 means monthly
        /// columns.
        /// </summary>
        IDName[] objSplit = null;
        /// <summary>
        /// The accounts being split. Each entry's Value is the row total and its SplitValue holds
        /// one amount per period column; entries are found by the MasterId in the grid's hidden
        /// first column.
        /// </summary>
        public BudgetPlanningDetails[] objBudget = null;
        /// <summary>
        /// True when the budget is for the next year. It moves the column dates forward one year
        /// and is sent to the service as 1 or 0.
        /// </summary>
        bool bYearType = false;
        /// <summary>
        /// Year id passed in by the caller. A positive value makes BindComboDetails offer every
        /// method.
        /// </summary>
        int m_byear;
        /// <summary>
        /// One object array per budget row, bound to the grid: index 0 is MasterId, 1 is Account, 2
        /// is Value, then one period amount per date column, stored as a string.
        /// </summary>
        public object[][] arrObjArrayDataSource;
        /// <summary>
        /// Number of objBudget entries whose SplitType is "Weekly". Any such entry makes the window
        /// open with weekly columns.
        /// </summary>
        int iRecords;
        decimal dAmt;
        /// <summary>
        /// Budget tag id, forwarded unchanged to the GetCalculatedBudgetplan request.
        /// </summary>
        int m_iBudgetTagId;
        short iSplitType;
        /// <summary>
        /// Week-start day code as returned by the service. BindSplitBudgetColumn maps 0 to Sunday
        /// and 2 to 7 to Monday through Saturday.
        /// </summary>
        int iWeekStartsFrom;
        /// <summary>
        /// Split type in force at the last refresh. The split methods compare it with the split
        /// combo, so Yearly rows use their stored SplitValue only when the refreshed values were
        /// computed for the split now shown.
        /// </summary>
        int iType;
        decimal dPerc;
        /// <summary>
        /// Action ids granted to the caller, searched by LoadActions.
        /// </summary>
        int[] m_iActionId;

        #endregion

        #region Method

        /// <summary>
        /// Initializes a new instance of the wndSplitBudget class
        /// </summary>
        /// <param name="obj">Array of selected accounts</param>
        /// <param name="bYear">Determines whether the budget is for the next year</param>
        /// <param name="iBudgetTagId">Budget Tag Id</param>
        public wndSplitBudget(BudgetPlanningDetails[] obj, bool bYear, int iBudgetTagId,int[] arrActionIds,int iYearId)
        {
            InitializeComponent();
            m_iActionId = arrActionIds;
            m_byear = iYearId;
            // Reads the week-start preference from the company preferences kept in the application
            // properties.
            iWeekStartsFrom = Preferences.GetValue((CompanyPreferences)Application.Current.Properties["Preference"], PreferenceCategories.HomeLedger, (int)HomePreference.Week_Start_From);
            Output objOut = new Output();
            // The preference value is sent to the service and replaced by its reply, so all later
            // code uses the service's day code.
            objOut = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction, new object[]{CoreTransactionsMethods.DefaultSettingsMethods,iWeekStartsFrom});
            iWeekStartsFrom = Convert.ToInt16(objOut.ReturnData);
            objBudget = obj;
            // One slot per account; SplitBudgetValue fills each slot with a row array.
            arrObjArrayDataSource = new object[obj.Length][];
            bYearType = bYear;
            m_iBudgetTagId = iBudgetTagId;
            // Increase is the default direction for the percentage applied by
            // CaliculateBudget(List).
            rdoIncrease.IsChecked =true;
            //For getting the split of accounts
            iRecords = (from p in objBudget.OfType<BudgetPlanningDetails>()
                        where p.SplitType == "Weekly"
                        select p).ToArray().Length;
            // Any weekly account switches the grid to weekly columns; otherwise monthly columns
            // are drawn.
            if (iRecords > 0)
                BindSplitBudgetColumn(false);
            else
                BindSplitBudgetColumn(true);
            // The columns must exist before this call, because it sizes every row from the column
            // count and parses the date column names.
            SplitBudgetValue();

            // Loads both combos. The split value this sets is replaced just below.
            BindComboDetails();
            //For getting the split of accounts
            if (iRecords > 0)
            {
                // Detaching the handler keeps the assignment from rebuilding the columns that were
                // just drawn; 2 matches the weekly layout chosen above.
                cmbSplit.SelectionChanged -= new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
                cmbSplit.SelectedValue = 2;
                cmbSplit.SelectionChanged += new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
            }
            else
            {
                // 1 selects monthly, matching the monthly columns drawn above, again without
                // firing the handler.
                cmbSplit.SelectionChanged -= new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
                cmbSplit.SelectedValue = 1;
                cmbSplit.SelectionChanged += new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
            }
           // When breaking up the existing amount is selected at start-up, the method, action and
           // refresh controls stay disabled until rdoCreateNewBudget_Checked enables them.
           if (rdoBreakUpExistingBudgetAmt.IsChecked == true)
            {
                grpMethod.IsEnabled = false;
                grpMethod.IsEnabled = false;
                grpAction.IsEnabled = false;
                btnRefresh.IsEnabled = false;
            }


          
        }

        /// <summary>
        /// Binds the combo fields with the values
        /// </summary>
        private void BindComboDetails()
        {
            // A positive year id offers all five methods.
            if (m_byear > 0)
            {
                objMethod = new IDName[] 
                        {
                            new IDName() { ID = 0, Name = "" },
                            new IDName() { ID = 1, Name = GlobalPref.GetResourceValueResx("cmbonPreviousBudget").ToString() },  
                            new IDName() { ID = 2, Name = GlobalPref.GetResourceValueResx("cmbonPreviousActuals").ToString() }, 
                            new IDName() { ID = 3, Name = GlobalPref.GetResourceValueResx("cmbActuals").ToString() },
                            new IDName() { ID = 4, Name = GlobalPref.GetResourceValueResx("cmbStraightline").ToString() }, 
                            new IDName() { ID = 5, Name = GlobalPref.GetResourceValueResx("cmbAppropriate").ToString()}			              
                        };
            }
            else if (m_byear == 0 && objBudget[0].year==1)
            {
                // With no year id, the full list is still offered when the first account's year
                // field is 1.
                objMethod = new IDName[] 
                        {
                            new IDName() { ID = 0, Name = "" },
                            new IDName() { ID = 1, Name = GlobalPref.GetResourceValueResx("cmbonPreviousBudget").ToString() },  
                            new IDName() { ID = 2, Name = GlobalPref.GetResourceValueResx("cmbonPreviousActuals").ToString() }, 
                            new IDName() { ID = 3, Name = GlobalPref.GetResourceValueResx("cmbActuals").ToString() },
                            new IDName() { ID = 4, Name = GlobalPref.GetResourceValueResx("cmbStraightline").ToString() }, 
                            new IDName() { ID = 5, Name = GlobalPref.GetResourceValueResx("cmbAppropriate").ToString()}			              
                        };
            }
            else
            {
                // Otherwise the entries with IDs 1 and 2 are left out, so btnRefresh can only run
                // methods 3 to 5 here.
                objMethod = new IDName[] 
                        {
                            new IDName() { ID = 0, Name = "" },
                            new IDName() { ID = 3, Name = GlobalPref.GetResourceValueResx("cmbActuals").ToString() }, 
                            new IDName() { ID = 4, Name = GlobalPref.GetResourceValueResx("cmbStraightline").ToString() }, 
                            new IDName() { ID = 5, Name = GlobalPref.GetResourceValueResx("cmbAppropriate").ToString()}			              
                        };
            }

            // Weekly is listed first with ID 2. The ID, not the position, is what
            // cmbSplit_SelectionChanged and the split methods test.
            objSplit = new IDName[]
                        {                            
                            new IDName() { ID = 2, Name =GlobalPref.GetResourceValueResx("cmbWeekly").ToString() }, 
                            new IDName() { ID = 1, Name = GlobalPref.GetResourceValueResx("cmbMonthly").ToString()}
                        };
            cmbMethod.ItemsSource = objMethod;
            cmbMethod.DisplayMemberPath = "Name";
            cmbMethod.SelectedValuePath = "ID";
            // ID 0 is the blank entry, so no method is selected until the user picks one.
            cmbMethod.SelectedValue = 0;
            cmbSplit.ItemsSource = objSplit;
            cmbSplit.DisplayMemberPath = "Name";
            cmbSplit.SelectedValuePath = "ID";
            cmbSplit.SelectionChanged -= new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
            // The handler is detached so that this assignment does not rebuild the grid.
            cmbSplit.SelectedValue = iRecords > 0 ? 1 : 0;
            cmbSplit.SelectionChanged += new SelectionChangedEventHandler(cmbSplit_SelectionChanged);
        }

        /// <summary>
        /// Splits the ofset budget value based on the split type
        /// </summary>
        private void SplitBudgetValue()
        {
            // Rebuilds every row of arrObjArrayDataSource from objBudget and rebinds the grid. Any
            // exception, such as a SplitValue array shorter than the period columns, ends in a
            // message box.
            try
            {
                // The first three columns are MasterId, Account and Value; the rest are period
                // columns, for example 12 for monthly.
                short NoOFColums = Convert.ToInt16(fgrdSplitBudget.Columns.Count() - 3);

                decimal sum = 0;
                for (int i = 0; i < objBudget.Length; i++)
                {
                    arrObjArrayDataSource[i] = new object[fgrdSplitBudget.Columns.Count];
                    object obj = new object();
                    int[] arrIDate = new int[(int)NoOFColums];
                    decimal[] arrValues = new decimal[(int)NoOFColums];
                    arrObjArrayDataSource[i][0] = objBudget[i].MasterId;
                    arrObjArrayDataSource[i][1] = objBudget[i].Account;
                    arrObjArrayDataSource[i][2] = objBudget[i].Value;

                    // sum collects the rounded amounts already placed in this row, so the last
                    // column can take the remainder.
                    sum = 0;
                    for (int j = 3; j < fgrdSplitBudget.Columns.Count; j++)
                    {
                        // A Yearly account is spread evenly unless a refresh was run for the split
                        // now shown while a new budget is being created; in that case its
                        // SplitValue is used.
                        if (objBudget[i].SplitType == "Yearly" && (rdoCreateNewBudget.IsChecked == false || iType != Convert.ToInt32(cmbSplit.SelectedValue)))
                        {
                            // The last column takes Value minus the earlier rounded amounts, so
                            // the row adds up exactly. For example, 100 over 12 columns at 2
                            // decimals gives 8.33 eleven times, totalling 91.63, and 8.37 in the
                            // last column.
                            if (j == fgrdSplitBudget.Columns.Count - 1)
                                arrValues[j - 3] = System.Math.Round(objBudget[i].Value - sum, GlobalPref.DefCurrency.NoofDecimals);
                            else
                                arrValues[j - 3] = System.Math.Round((objBudget[i].Value / NoOFColums), GlobalPref.DefCurrency.NoofDecimals);
                        }
                        else if (objBudget[i].SplitType == "Yearly" && rdoCreateNewBudget.IsChecked == true)
                        {
                            arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], GlobalPref.DefCurrency.NoofDecimals);
                        }
                        else
                        {
                            // Weekly amounts cannot be placed in monthly columns, so a Weekly
                            // account shown monthly is spread evenly. Convert.ToInt32 turns a null
                            // selection into 0, so with nothing selected only the null test
                            // matches and SplitValue is used. An account that is neither Yearly
                            // nor Weekly, shown weekly, falls through to the even split.
                            if (Convert.ToInt32(cmbSplit.SelectedValue) == 1 && objBudget[i].SplitType == "Weekly")
                            {
                                if (j == fgrdSplitBudget.Columns.Count - 1)
                                    arrValues[j - 3] = System.Math.Round(objBudget[i].Value - sum, GlobalPref.DefCurrency.NoofDecimals);
                                else
                                    arrValues[j - 3] = System.Math.Round((objBudget[i].Value / NoOFColums), GlobalPref.DefCurrency.NoofDecimals);
                            }
                            else if (Convert.ToInt32(cmbSplit.SelectedValue) == 2 && objBudget[i].SplitType == "Weekly")
                                arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], GlobalPref.DefCurrency.NoofDecimals);
                            else if (cmbSplit.SelectedValue == null || Convert.ToInt32(cmbSplit.SelectedValue) == 1)
                                arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], GlobalPref.DefCurrency.NoofDecimals);
                            else
                                if (j == fgrdSplitBudget.Columns.Count - 1)
                                    arrValues[j - 3] = System.Math.Round(objBudget[i].Value - sum, GlobalPref.DefCurrency.NoofDecimals);
                                else
                                    arrValues[j - 3] = System.Math.Round((objBudget[i].Value / NoOFColums), GlobalPref.DefCurrency.NoofDecimals);
                        }

                        // Column names are the short date strings set by BindSplitBudgetColumn, so
                        // they parse back to dates under the same culture.
                        arrIDate[j - 3] = Date.DateToInt(Convert.ToDateTime(fgrdSplitBudget.GetColumnName(j)));
                        // Amounts go into the bound row as strings.
                        arrObjArrayDataSource[i][j] = arrValues[j - 3].ToString();

                        sum = sum + Convert.ToDecimal(arrValues[j - 3]);
                    }
                }

                // Assigning the array and then calling DataBind is what makes the grid show the
                // new values.
                fgrdSplitBudget.ArrayDataSource = arrObjArrayDataSource;
                fgrdSplitBudget.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);
            }

        }

        private void SplitBudgetValueForCreateBudget()
        {
            // Works like SplitBudgetValue, with three differences: only rows listed in the grid's
            // SelectedRowIndex are rebuilt, amounts are rounded to 5 places with no remainder
            // column, and column 2 keeps the account's Value. All other rows keep their previous
            // arrays.
            try
            {
                short NoOFColums = Convert.ToInt16(fgrdSplitBudget.Columns.Count() - 3);

                for (int i = 0; i < objBudget.Length; i++)
                {
                    // Row indexes are matched by comparing their string forms.
                    for (int k = 0; k < fgrdSplitBudget.SelectedRowIndex.Count(); k++)
                        if (fgrdSplitBudget.SelectedRowIndex[k].ToString() == i.ToString())
                        {

                            arrObjArrayDataSource[i] = new object[fgrdSplitBudget.Columns.Count];
                            object obj = new object();
                            int[] arrIDate = new int[(int)NoOFColums];
                            decimal[] arrValues = new decimal[(int)NoOFColums];
                            arrObjArrayDataSource[i][0] = objBudget[i].MasterId;
                            arrObjArrayDataSource[i][1] = objBudget[i].Account;
                            arrObjArrayDataSource[i][2] = objBudget[i].Value;


                            for (int j = 0; j < fgrdSplitBudget.Columns.Count; j++)
                            {
                                if (j > 2)
                                {
                                    // After btnRefresh sets iType to the current split, a Yearly
                                    // account with a new budget being created takes the SplitValue
                                    // that CaliculateBudget(List) has just stored.
                                    if (objBudget[i].SplitType == "Yearly" && (rdoCreateNewBudget.IsChecked == false || iType != Convert.ToInt32(cmbSplit.SelectedValue)))
                                    {
                                        // This even split has no remainder column: 100 over 12
                                        // columns gives 8.33333 each, totalling 99.99996.
                                        arrValues[j - 3] = System.Math.Round(objBudget[i].Value / NoOFColums, 5);
                                    }
                                    else if (objBudget[i].SplitType == "Yearly" && rdoCreateNewBudget.IsChecked == true)
                                    {
                                        arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], 5);
                                    }
                                    else
                                    {

                                        if (Convert.ToInt32(cmbSplit.SelectedValue) == 1 && objBudget[i].SplitType == "Weekly")
                                            arrValues[j - 3] = System.Math.Round(objBudget[i].Value / NoOFColums, 5);
                                        else if (Convert.ToInt32(cmbSplit.SelectedValue) == 2 && objBudget[i].SplitType == "Weekly")
                                            arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], 5);
                                        else if (cmbSplit.SelectedValue == null || Convert.ToInt32(cmbSplit.SelectedValue) == 1)
                                            arrValues[j - 3] = System.Math.Round(objBudget[i].SplitValue[j - 3], 5);
                                        else
                                                arrValues[j - 3] = System.Math.Round(objBudget[i].Value / NoOFColums, 5);
                                    }

                                    arrIDate[j - 3] = Date.DateToInt(Convert.ToDateTime(fgrdSplitBudget.GetColumnName(j)));
                                    arrObjArrayDataSource[i][j] = arrValues[j - 3].ToString();

                                }
                            }
                        }


                }

                fgrdSplitBudget.ArrayDataSource = arrObjArrayDataSource;
                fgrdSplitBudget.DataBind();
            }
            catch (Exception ex)
            {
                
                FMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Binds the grid straight to objBudget instead of the row arrays. Resetting to null first
        /// makes the assignment a change even when the same array is passed.
        /// </summary>
        private void RefreshGrid()
        {

            fgrdSplitBudget.DataSource = null;
            fgrdSplitBudget.DataSource = objBudget;
            fgrdSplitBudget.InvalidateVisual();
        
        }

        /// <summary>
        /// Binds the split budget column headings with the values 
        /// </summary>
        /// <param name="bIsMonth">True if budget of a month to be shown</param>
        private void BindSplitBudgetColumn(bool bIsMonth)
        {
            // Rebuilds all columns: three fixed columns, then one per month or one per week from
            // the accounting date, moved a year later when bYearType is set. Existing row values
            // are dropped, so callers follow this with SplitBudgetValue.
            fgrdSplitBudget.Columns.Clear();

            if (bIsMonth)
                objCol = new object[12];
            else
                objCol = new object[52];

            //column header bindings - custom header will bind dynamic date
            GridColumnDetails colDetails = new GridColumnDetails()
            {
                ArrayIndex = 0,
                DataPropertyname = "MasterId",
                Name = "MasterId",
                ReadOnly = true,
                Hidden = true,
                DataType = ColumnDataType.Integer,                    
                HeaderText = "MasterId"
            };

            // Hidden, so MasterId stays in cell 0 for the lookups by MasterId without being shown.
            fgrdSplitBudget.AddColumnToGrid(colDetails);

            colDetails = new GridColumnDetails()
            {
                ArrayIndex = 1,
                DataPropertyname = "Account",
                Name = "Account",
                Frozen = false,
                Width = 150d,
                IsMandatory = true,
                DataType = ColumnDataType.TextBox,
                HeaderText = GlobalPref.GetResourceValueResx("grdAccount_SB").ToString(),
                ReadOnly = true
            };

            fgrdSplitBudget.AddColumnToGrid(colDetails);

            colDetails = new GridColumnDetails()
            {
                ArrayIndex = 2,
                DataPropertyname = "Value",
                Name = "Value",
                Frozen = false,
                Width = 150d,
                IsMandatory = true,
                ReadOnly = true,
                DataType = ColumnDataType.NumericTextBox,
                HeaderText = GlobalPref.GetResourceValueResx("grdBudgetQty").ToString(),
                ColumnAlignment = ColumnAlignment.Right,
                Precision = GlobalPref.DefCurrency.NoofDecimals
            };

            fgrdSplitBudget.AddColumnToGrid(colDetails);
            // Codes other than 0 and 2 to 7 leave dayFrom null, and no day name matches null.
            string dayFrom;
            // Maps the week-start setting to a localized day name. The name is later compared with
            // the localized name of DayOfWeek.ToString().
            if (iWeekStartsFrom == 0)
                dayFrom = GlobalPref.GetResourceValueResx("Sunday").ToString();
            else if (iWeekStartsFrom == 2)
                dayFrom = GlobalPref.GetResourceValueResx("Monday").ToString();
            else if (iWeekStartsFrom == 3)
                dayFrom = GlobalPref.GetResourceValueResx("Tuesday").ToString();
            else if (iWeekStartsFrom == 4)
                dayFrom = GlobalPref.GetResourceValueResx("Wednesday").ToString();
            else if (iWeekStartsFrom == 5)
                dayFrom = GlobalPref.GetResourceValueResx("Thursday").ToString();
            else if (iWeekStartsFrom == 6)
                dayFrom = GlobalPref.GetResourceValueResx("Friday").ToString();
            else if (iWeekStartsFrom == 7)
                dayFrom = GlobalPref.GetResourceValueResx("Saturday").ToString();
            else
                dayFrom = null;

            Date accDate = new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType);
            DateTime dt = new DateTime(accDate.Year, accDate.Month, 1);


            // dateFrom is the first period start. For a next-year budget, both dates move forward
            // one year.
            DateTime dateFrom = (DateTime)(new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType));



            if (this.bYearType)
            {
                dt = dt.AddYears(1);
                dateFrom = dateFrom.AddYears(1);
            }

            // dateTo is the last day of the twelve-month span, one year less a day after dateFrom.
            DateTime dateTo = dateFrom.AddYears(1).AddDays(-1);

            DateTime dateFromWeek = dateFrom;
            DateTime dateToWeek = Convert.ToDateTime(null);

            // Weekly mode first finds the first date after dateFrom that falls on the week-start
            // day. For example, with dateFrom on a Wednesday and weeks starting on Monday, the
            // search lands five days later.
            if (!bIsMonth)
            {
                if (GlobalPref.GetResourceValueResx(dateFrom.DayOfWeek.ToString()).ToString() != dayFrom)
                {
                    dateFromWeek = dateFrom.AddDays(+1);
                    //the condition works if starting day of the week not found within one week
                    short indexRunCount = 0;
                    int iDaysChecked = 0;
                    // At most seven further days are tried, and indexRunCount becomes 1 when a
                    // match is found.
                    while (indexRunCount == 0 && iDaysChecked < 7)
                    {
                        if (GlobalPref.GetResourceValueResx(dateFromWeek.DayOfWeek.ToString()).ToString() == dayFrom)
                            indexRunCount = 1;
                        else
                        {
                            dateFromWeek = dateFromWeek.AddDays(+1);
                            iDaysChecked++;
                        }
                    }
                    // With no match, as when dayFrom is null, weeks start the day after dateFrom.
                    if (indexRunCount == 0)
                        dateFromWeek = dateFrom.AddDays(+1);
                }
                else
                    dateFromWeek = dateFrom;

                // The first weekly column, at index 3, is dateFrom itself and covers the days
                // before the first full week.
                colDetails = new GridColumnDetails()
                {
                    ArrayIndex = 3,
                    Name = dateFrom.ToShortDateString(),
                    DataType = ColumnDataType.NumericTextBox,
                    HeaderText = dateFrom.ToShortDateString(),
                    ColumnType = GridColumnType.UnboundNumeric,
                    ColumnAlignment = ColumnAlignment.Right,
                    Precision = GlobalPref.DefCurrency.NoofDecimals
                };

                fgrdSplitBudget.AddColumnToGrid(colDetails);
            }

            int colIndex = 0;
            //For assigming accounting date
            dateFrom = dateFromWeek;
            // Each pass adds the current period start as a column and then advances. Monthly mode
            // gets columns for dateFrom plus 0 to 11 months, since 12 months lands past dateTo.
            while (dateFrom < dateTo)
            {
                if (colIndex == 0)
                {
                    // The loop's first column goes to index 3 in monthly mode and index 4 in
                    // weekly mode, after the column added above.
                    colIndex = bIsMonth ? 3 : 4;
                    colDetails = new GridColumnDetails()
                    {
                        ArrayIndex = colIndex,
                        Name = dateFrom.ToShortDateString(),
                        DataType = ColumnDataType.NumericTextBox,
                        HeaderText = dateFrom.ToShortDateString(),
                        ColumnType = GridColumnType.UnboundNumeric,
                        ColumnAlignment = ColumnAlignment.Right,
                        Precision = GlobalPref.DefCurrency.NoofDecimals
                    };

                    fgrdSplitBudget.AddColumnToGrid(colDetails);
                }

                colIndex = colIndex + 1;


                string fieldname;
                if (bIsMonth)
                {
                    fieldname = dateFrom.AddMonths(1).ToShortDateString();
                    dateFrom = dateFrom.AddMonths(1);
                }
                else
                {
                    dateFrom = dateFrom.AddDays(7);
                    fieldname = dateFromWeek != Convert.ToDateTime(null) ? dateFrom.ToShortDateString() : dateFrom.ToShortDateString();
                    // dateToWeek keeps the last week start reached, which the block after the loop
                    // compares with dateTo.
                    dateToWeek = dateFrom;
                    dateFromWeek = Convert.ToDateTime(null);
                }
                //for the securityng of adding all the columns except last
                if (bIsMonth && dateFrom < dateTo)
                {
                    // A new column is made only while the advanced date is still before dateTo, so
                    // no column starts on or after the span's last day.
                    colDetails = new GridColumnDetails()
                    {
                        ArrayIndex = colIndex,
                        Name = fieldname,
                        DataType = ColumnDataType.NumericTextBox,
                        HeaderText = fieldname,
                        ColumnType = GridColumnType.UnboundNumeric,
                        ColumnAlignment = ColumnAlignment.Right,
                        Precision = GlobalPref.DefCurrency.NoofDecimals
                    };
                }
                else if (!bIsMonth && dateFrom < dateTo)
                {
                    colDetails = new GridColumnDetails()
                    {
                        ArrayIndex = colIndex,
                        Name = fieldname,
                        DataType = ColumnDataType.NumericTextBox,
                        HeaderText = fieldname,
                        ColumnType = GridColumnType.UnboundNumeric,
                        ColumnAlignment = ColumnAlignment.Right,
                        Precision = GlobalPref.DefCurrency.NoofDecimals
                    };
                }
                // Clearing colDetails after adding keeps a pass that creates no new details from
                // adding the previous column again.
                if (colDetails != null)
                {
                    fgrdSplitBudget.AddColumnToGrid(colDetails);
                    colDetails = null;
                }
            }
            //Add last column in weekly view
            if (!bIsMonth && dateToWeek < dateTo)
            {
                // Runs only when dateToWeek, the last week start reached, is before dateTo. It
                // walks day by day up to dateTo and adds that day as the final column.
                dateFrom = dateToWeek;
                while (dateFrom < dateTo)
                {
                    dateFrom = dateFrom.AddDays(+1);
                }
                string fieldname = dateFrom.ToShortDateString();
                colDetails = new GridColumnDetails()
                {
                    ArrayIndex = colIndex,
                    Name = fieldname,
                    DataType = ColumnDataType.NumericTextBox,
                    HeaderText = fieldname,
                    ColumnType = GridColumnType.UnboundNumeric,
                    ColumnAlignment = ColumnAlignment.Right,
                    Precision = GlobalPref.DefCurrency.NoofDecimals
                };
                fgrdSplitBudget.AddColumnToGrid(colDetails);
            }
            fgrdSplitBudget.RowHeaderVisible = true;
            fgrdSplitBudget.AllowUserToAddRows = false;

            // Placeholder rows, colIndex by colIndex, stay bound until SplitBudgetValue supplies
            // the real rows.
            object[][] DataSource = new object[colIndex][];

            for (int i = 0; i < colIndex; i++)
            {
                DataSource[i] = new object[colIndex];
            }

            fgrdSplitBudget.DataSource = null;
            fgrdSplitBudget.ArrayDataSource = DataSource;
            fgrdSplitBudget.DataBind();
            fgrdSplitBudget.CellSelection = true;

            // CellLeave is where edits to period cells update the row total and the account's
            // Value.
            fgrdSplitBudget.CellLeave += new FGrid.CellLeaveEventHandler(fgrdSplitBudget_CellLeave);
        }

        /// <summary>
        /// Splits the budget 
        /// </summary>
        /// <param name="lstSplitValue">List of values in which the budget needs to be split</param>
        public void CaliculateBudget(List<decimal> lstSplitValue)
        {
            
            // lstSplit collects the adjusted per-period amounts that become the account's new
            // SplitValue.
            List<decimal> lstSplit = new List<decimal>();
            decimal sum = 0;
            try
            {
                short NoOFColums = Convert.ToInt16(fgrdSplitBudget.Columns.Count() - 3);

                // The loop bound counts the accounts whose MasterId equals the current row's, and
                // i is then set to the current row. So with one match, the body runs once, for the
                // current row only.
                for (int i = 0; i < (from p in objBudget where p.MasterId==(Convert.ToInt32(fgrdSplitBudget[fgrdSplitBudget.CurrentRowIndex, 0])) select p).ToArray().Length; i++)
                {
                    i = fgrdSplitBudget.CurrentRowIndex;
                    // The row is reset to its three fixed cells. Its period cells are filled again
                    // by SplitBudgetValueForCreateBudget for selected rows.
                    arrObjArrayDataSource[i] = new object[fgrdSplitBudget.Columns.Count];
                    object obj = new object();
                    int[] arrIDate = new int[(int)NoOFColums];
                    decimal[] arrValue = new decimal[(int)NoOFColums];
                    arrObjArrayDataSource[i][0] = objBudget[i].MasterId;
                    arrObjArrayDataSource[i][1] = objBudget[i].Account;
                    arrObjArrayDataSource[i][2] = objBudget[i].Value;
                    //budget gets calculated for percentage
                    if (rdoIncrease.IsChecked == true)
                    {
                        for (int j = 0; j < fgrdSplitBudget.Columns.Count; j++)
                        {
                            if (j > 2)
                            {
                                // Increase applies txtBudget as a percentage: a base of 200 with
                                // 10 becomes 200 + 20 = 220, rounded to 5 places.
                                arrValue[j - 3] = System.Math.Round(Convert.ToDecimal(lstSplitValue[j - 3] + (lstSplitValue[j - 3] * Convert.ToDecimal(txtBudget.Text.Trim()) / 100)), 5);
                                lstSplit.Add(arrValue[j - 3]);
                                arrIDate[j - 3] = Date.DateToInt(Convert.ToDateTime(fgrdSplitBudget.GetColumnName(j)));
                                sum += arrValue[j - 3];
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < fgrdSplitBudget.Columns.Count; j++)
                        {
                            if (j > 2)
                            {
                                // A decrease that would go below zero, such as 150 percent of 200
                                // giving -100, stops the whole calculation before objBudget is
                                // changed and clears the percentage box.
                                if (System.Math.Round(lstSplitValue[j - 3] - (lstSplitValue[j - 3] * Convert.ToDecimal(txtBudget.Text.Trim()) / 100), 5) < 0)
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidPercent").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    txtBudget.Text = "";
                                    txtBudget.Focus();
                                    return;
                                }

                                arrValue[j - 3] = System.Math.Round(lstSplitValue[j - 3] - (lstSplitValue[j - 3] * Convert.ToDecimal(txtBudget.Text.Trim()) / 100), 5);
                                lstSplit.Add(arrValue[j - 3]);
                                arrIDate[j - 3] = Date.DateToInt(Convert.ToDateTime(fgrdSplitBudget.GetColumnName(j)));
                                sum += arrValue[j - 3];
                            }
                        }

                    }
                    // The Value cell shows the total of the adjusted amounts.
                    arrObjArrayDataSource[i][2] = sum;

                }

              
                
                // The new total and per-period amounts are written to the account with the current
                // row's MasterId, and the selected rows are then redrawn from them.
                objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[fgrdSplitBudget.CurrentRowIndex, 0]))).First().Value = sum;
                objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[fgrdSplitBudget.CurrentRowIndex, 0]))).First().SplitValue = lstSplit.ToArray();

                SplitBudgetValueForCreateBudget();

                

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Splits the budget evenly across the split columns
        /// </summary>
        public void CaliculateBudget()
        {
            decimal sum = 0;
            try
            {
                short NoOFColums = Convert.ToInt16(fgrdSplitBudget.Columns.Count() - 3);

                // Every account, not just the current row, is re-spread evenly from its Value. The
                // Value then becomes the sum of the rounded parts, so 100 over 12 columns becomes
                // 12 times 8.33333, a Value of 99.99996.
                for (int i = 0; i < objBudget.Length; i++)
                {
                    sum = 0;
                    arrObjArrayDataSource[i] = new object[fgrdSplitBudget.Columns.Count];
                    object obj = new object();
                    int[] arrIDate = new int[(int)NoOFColums];
                    decimal[] arrValues = new decimal[(int)NoOFColums];
                    arrObjArrayDataSource[i][0] = objBudget[i].MasterId;
                    arrObjArrayDataSource[i][1] = objBudget[i].Account;
                    arrObjArrayDataSource[i][2] = objBudget[i].Value;

                    {
                        for (int j = 0; j < fgrdSplitBudget.Columns.Count; j++)
                        {
                            if (j > 2)
                            {
                                arrValues[j - 3] = System.Math.Round(Convert.ToDecimal(objBudget[i].Value / (fgrdSplitBudget.Columns.Count - 3)), 5);
                                arrIDate[j - 3] = Date.DateToInt(Convert.ToDateTime(fgrdSplitBudget.GetColumnName(j)));
                                arrObjArrayDataSource[i][j] = arrValues[j - 3].ToString();
                                sum += arrValues[j - 3];
                            }
                        }
                        arrObjArrayDataSource[i][2] = sum;
                        objBudget[i].Value = sum;

                    }

                }

                fgrdSplitBudget.ArrayDataSource = arrObjArrayDataSource;
                fgrdSplitBudget.DataBind();

                
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks whether the entered valus are valid or not
        /// </summary>
        private bool IsValid()
        {
            try
            {
                // An empty, zero or negative percentage is rejected only for methods 1 and 2, the
                // ones that apply it. A non-numeric entry makes Convert.ToDecimal throw and lands
                // in the catch.
                if (txtBudget.Text.Trim() == string.Empty || Convert.ToDecimal(txtBudget.Text.Trim()) <= 0)
                {
                    if (Convert.ToInt16(cmbMethod.SelectedValue) == 1 || Convert.ToInt16(cmbMethod.SelectedValue) == 2)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterCorrectValue_SB").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

                // dPerc holds the percentage, or 0 when the box is empty.
                dPerc = txtBudget.Text.Trim() != String.Empty ? Convert.ToDecimal(txtBudget.Text.Trim()) : 0;

                if (fgrdSplitBudget.SelectedRowIndex == null)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectAccount").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else if (cmbMethod.SelectedIndex == -1 || cmbMethod.SelectedIndex == 0)
                {
                    // Index 0 is the blank entry, so it counts as no method chosen.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectMethod").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Any conversion error is reported with the no-account message and treated as
                // invalid.
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoAccSelected").ToString());
                return false;
            }
        }

        #endregion

        #region events
        private void cmbSplit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The figures for the previously selected row are cleared, because the grid is rebuilt
            // below.
            txtExistingBudgetAmt.Text = string.Empty;
            txtCurrentDistributedAmt.Text = string.Empty;
            if (cmbSplit.SelectedValue == null)
                return;
            // ID 2 is weekly; any other value draws monthly columns. SplitBudgetValue then refills
            // every row for the new layout.
            if ((int)cmbSplit.SelectedValue == 2)
            {
                fgrdSplitBudget.DataSource = null;
                BindSplitBudgetColumn(false);
                SplitBudgetValue();
            }
            else
            {
                fgrdSplitBudget.DataSource = null;
                BindSplitBudgetColumn(true);
                SplitBudgetValue();
            }
        }

         private void rdoCreateNewBudget_Checked(object sender, RoutedEventArgs e)
        {
            if (rdoCreateNewBudget.IsChecked == true)
            {
                grpAction.IsEnabled = true;
                grpMethod.IsEnabled = true;
                btnRefresh.IsEnabled = true;
            }
            else
                grpAction.IsEnabled = false;
          
        }

         private void rdoBreakUpExistingBudgetAmt_Checked(object sender, RoutedEventArgs e)
         {
             if (rdoBreakUpExistingBudgetAmt.IsChecked == true)
             {
                 // The null check covers the handler running before grpAction exists. The else
                 // branch re-enables only the action group and keeps the method group disabled.
                 if (grpAction != null)
                 {
                     grpAction.IsEnabled = false;
                     grpMethod.IsEnabled = false;
                     btnRefresh.IsEnabled = false;
                 }
             }
             else
             {
                 if (grpAction != null)
                    grpAction.IsEnabled = true;
                 grpMethod.IsEnabled = false;
             }

         }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true. The
            // edited amounts stay in the public objBudget and arrObjArrayDataSource.
            this.DialogResult = true;
        }

        void fgrdSplitBudget_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            // Only period columns, index 3 on, change the total. Empty cells convert to 0.
            if (e.ColumnIndex > 2)
            {

                decimal sum = 0;

                // Every period cell of the edited row is summed, not only the changed one.
                for (int j = 0; j < fgrdSplitBudget.Columns.Count(); j++)
                {
                    if (j > 2)
                        sum = sum + Convert.ToDecimal(fgrdSplitBudget[e.RowIndex, j]);
                }
                if (e.RowIndex >= 0)
                {
                    // The sum becomes the Value of the account found by the MasterId in cell 0 and
                    // is written into the Value cell. The grid's array is then taken back, so
                    // arrObjArrayDataSource holds the edited cells.
                    objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[e.RowIndex, 0]))).First().Value = sum;
                    txtCurrentDistributedAmt.Text = sum.ToString();
                    fgrdSplitBudget.SetCellText(e.RowIndex, 2, sum, true);
                    arrObjArrayDataSource = fgrdSplitBudget.ArrayDataSource;
                }
            

            }
                
        }

        /// <summary>
        /// Recalculates the ofset budget based on the split method
        /// </summary>        
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 marks the row and MasterId as not yet read.
                int iMasterId = -1, iRowIndex = -1;

                int iMethod = Convert.ToInt32(cmbMethod.SelectedValue);

                iRowIndex = fgrdSplitBudget.CurrentRowIndex;

                // The current row's MasterId identifies the account for the service request and
                // for the updates below.
                iMasterId = Convert.ToInt32(fgrdSplitBudget.GetText(iRowIndex, "MasterId"));

                iSplitType = Convert.ToInt16(cmbSplit.SelectedValue);

                short Increase = Convert.ToInt16(rdoIncrease.IsChecked == true);


                short IsNextYear = Convert.ToInt16(bYearType);



                // Validation runs after the grid reads above, so an exception from those reads
                // goes to the outer catch rather than to IsValid.
                if (!IsValid())
                    return;

                List<decimal> lst = new List<decimal>();

                DateTime date = (DateTime)(new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType));

                // The revision id of the first account is sent as the version for the request.
                short Version = Convert.ToInt16(objBudget[0].RevisionId);

                // Methods 4 and 5 are allowed only for a next-year budget.
                if (Convert.ToInt32(cmbMethod.SelectedValue) == 4 || Convert.ToInt32(cmbMethod.SelectedValue) == 5)
                {
                    if (IsNextYear == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNextYearBudget").ToString(), GlobalPref.GetResourceValueResx("wndSplitBudget").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                // Recording the split here tells the split methods that the Yearly accounts'
                // SplitValue now matches this split.
                iType = iSplitType;
                Output objOut = new Output();

                // The service returns figures for this account, tag, split type, method,
                // accounting date, version, week start and year flag. The cast expects a List of
                // decimal in ReturnData.
                lst =(List<decimal>) global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction, new object[]{CoreTransactionsMethods.GetCalculatedBudgetplan,iMasterId, m_iBudgetTagId,
                    iSplitType, Convert.ToInt16(cmbMethod.SelectedValue),
                    new Date(date.Year,date.Month,date.Day,GlobalPref.CalenderType).Value , Version,iWeekStartsFrom,IsNextYear }).ReturnData;


                // A missing or all-zero result is reported as no previous budget, and nothing
                // changes.
                if (lst == null || lst.Sum() == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPrevBudteIsNotExist").ToString(), GlobalPref.GetResourceValueResx("wndSplitBudget").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                


                if (Convert.ToInt32(cmbMethod.SelectedValue) == 4 && IsNextYear ==1)
                {
                    // Method 4 scales the first returned amount to a year: 600 with a month
                    // difference j of 4 gives 600 * 12 / 4 = 1800. The absolute value removes the
                    // sign of a negative j, and a j of 0 throws and is reported by the catch.
                    dAmt = lst[0];
                    if (lst[0] == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgActualamountiszero").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    int j = SqlMethods.DateDiffMonth(System.DateTime.Now, (DateTime)new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType));
                    dAmt = Math.Abs((dAmt * 12) / j);


                    objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[iRowIndex, 0]))).First().Value = dAmt;
                    // CaliculateBudget() then spreads every account evenly from its Value,
                    // including the one just set.
                    CaliculateBudget();
                }
                else if (Convert.ToInt32(cmbMethod.SelectedValue) == 5 && IsNextYear ==1)
                {
                    // Method 5 divides the account's LastYearActualValue by the product of the
                    // first two returned values: 1200 with 2 and 3 gives 200. Fewer than two
                    // values make the indexing throw.
                    dAmt = (from p in objBudget
                            where p.MasterId == iMasterId
                            select p).First().LastYearActualValue;

                    if (lst[0] == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgActualamountiszero").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    
                    dAmt = dAmt / (lst[0] * lst[1]);
                    objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[iRowIndex, 0]))).First().Value = dAmt;
                    CaliculateBudget();
                }
                else if (Convert.ToInt32(cmbMethod.SelectedValue) == 3)
                {
                    // Method 3 uses the returned per-period amounts directly as SplitValue, with
                    // their sum as Value, and SplitBudgetValue redraws all rows.
                    dAmt = lst.Sum();
                    if (dAmt == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgActualamountiszero").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[iRowIndex, 0]))).First().SplitValue = lst.ToArray();
                    objBudget.Where(p => p.MasterId == (Convert.ToInt32(fgrdSplitBudget[iRowIndex, 0]))).First().Value = lst.Sum();
                    SplitBudgetValue();
                }
                else if (lst.Count > 1)
                {
                    // Methods 1 and 2 with per-period results apply the percentage to each
                    // returned amount.
                    CaliculateBudget(lst);
                }
                else 
                {
                    // A single total is first spread evenly over the period columns, then the
                    // percentage is applied. For example, 1200 over 12 columns gives 100 each, and
                    // a 10 percent increase makes 110 each, 1320 in all.
                    decimal sum = lst.Sum();
                    lst = new List<decimal>();
                    decimal value = 0;
                    for (int i = 0; i < fgrdSplitBudget.Columns.Count - 3; i++)
                    {
                        value = sum / (fgrdSplitBudget.Columns.Count - 3);
                        lst.Add(value);
                    }
                    CaliculateBudget(lst);
                }


            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Handles the SelectionChanged event of the cmbMethod control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void cmbMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Methods 3 to 5 do not use the percentage, so its inputs are disabled.
            if (Convert.ToInt16(cmbMethod.SelectedValue) == 3 || Convert.ToInt16(cmbMethod.SelectedValue) == 4 || Convert.ToInt16(cmbMethod.SelectedValue) == 5)
            {                
                rdoIncrease.IsEnabled = false;
                rdoDecrease.IsEnabled = false;
                txtBudget.IsEnabled = false;
                lblOnBudget.IsEnabled = false;
            }
            else
            {
                rdoIncrease.IsEnabled = true;
                rdoDecrease.IsEnabled = true;
                txtBudget.IsEnabled = true;
                lblOnBudget.IsEnabled = true;
            }
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// Handle Methods For Increase And Decrease
        /// </summary>
        private void rdo_Checked(object sender, RoutedEventArgs e)
        {
            // Keeps at most one of increase and decrease checked; CaliculateBudget(List) reads
            // rdoIncrease to pick the direction.
            if (rdoIncrease.IsChecked == true)
            {
                rdoDecrease.IsChecked = false;
            }
            else if (rdoDecrease.IsChecked == true)
            {
                rdoIncrease.IsChecked = false;
            }
        }
        #endregion

        private void fgrdSplitBudget_RowSelectionChanged(object sender, FGrid.RowSelectionChangedEventArgs e)
        {
            // For the selected row, shows the Value cell and the first period cell, with 0 when
            // that period cell is empty.
            if (fgrdSplitBudget[e.RowIndex, 2] != null)
            {
                txtExistingBudgetAmt.Text = fgrdSplitBudget[e.RowIndex, 2].ToString();
                txtCurrentDistributedAmt.Text = fgrdSplitBudget[e.RowIndex, 3] != null ? fgrdSplitBudget[e.RowIndex, 3].ToString() : "0";

                decimal sum = 0;

                for (int j = 0; j < fgrdSplitBudget.Columns.Count(); j++)
                {
                    if (j > 2)
                        sum = sum + Convert.ToDecimal(fgrdSplitBudget[e.RowIndex, j]);
                }
            }
        }

        private void EnableDisableButtons()
        {
            // OK is enabled only if the caller's action ids include SaveBudgetPlan.
            btnOk.IsEnabled = LoadActions(MenuActions.SaveBudgetPlan);

        }

        /// <summary>
        /// Get the flag of the Particular Action
        /// </summary>
        /// <param name="ActionId"></param>
        /// <returns></returns>
        private bool LoadActions(MenuActions ActionId)
        {
            // True when any granted action id equals ActionId; an empty array gives false.
            return (from p in m_iActionId where p == (int)ActionId select p).Count() > 0;

        }
    }
}
