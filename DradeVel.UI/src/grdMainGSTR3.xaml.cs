/*
 * Code-behind for the GSTR3 return screen. It builds a toolbar of named buttons, lists the months
 * that can be selected, lays out columns on eight read-only FGrid tables, and can copy one table
 * into an Excel worksheet through COM interop. The constructor runs setup in a fixed order: XAML
 * controls, toolbar, month list, GST preferences, column layouts, then the multi-entity option.
 * Toolbar clicks all come back through one handler that branches on the button's Name, so those
 * names must match the ones registered when the buttons are added. Each method catches its own
 * exceptions, shows the message and appends a timestamped line to a log file.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    public partial class grdMainGSTR3 : Grid
    {
        /// <summary>
        /// Company id, read once at construction from the application-wide property bag and passed
        /// to every preference and database lookup below. Convert.ToInt32 turns a missing (null)
        /// entry into 0 rather than throwing, so a missing id reaches those lookups as company 0
        /// instead of failing here.
        /// </summary>
        private readonly int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        private readonly BL_DateTime objBLDatetime = new BL_DateTime();
        private readonly BLGSTR1A objBLG1A = new BLGSTR1A();
        /// <summary>
        /// Supplies the GETFocus_CDID check the constructor uses to decide whether the multi-entity
        /// option can be shown at all.
        /// </summary>
        private readonly BL_General objBLGen = new BL_General();
        /// <summary>
        /// Loads the GST preferences for a company and year id; used by the constructor and again
        /// by BindcmbMonth.
        /// </summary>
        private readonly BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Starts as a new, empty preferences object and is replaced in the constructor by the
        /// values loaded for the current company and year; the multi-entity check reads iCDId and
        /// iTag from it afterwards.
        /// </summary>
        private readonly GSTPreferences objPref = new GSTPreferences();
        private readonly BLGSTR1 objBLG1 = new BLGSTR1();
        private string sCustFilterQry = string.Empty;
        /// <summary>
        /// Passed by ref into the preference and registry calls so they can write an error message
        /// into it.
        /// </summary>
        private string sError = string.Empty;
        private CheckBox chkE = null;
        private List<GSTR1Filter> lstGST1AFilter;

        /// <summary>
        /// Sets up the screen in dependency order. Each helper it calls traps its own exceptions,
        /// so the catch below only sees failures from the constructor body itself; a failure in the
        /// preference lookup skips every grid layout after it.
        /// </summary>
        public grdMainGSTR3(int[] arrActionId, string sVersion)
        {
            try
            {
                // Must run first: it creates the named XAML elements (RBTabGSTR3, cmbMonths, the
                // FGrid tables, foptMEntity, lblMultyentity) that every later step refers to, and
                // before it they are null.
                InitializeComponent();
                // Adds the toolbar buttons whose Name values RBTabGSTR3_OnClick switches on.
                InitializeRibbon();
                // Runs before the preferences field is filled, which is why BindcmbMonth loads its
                // own copy of the preferences into a local variable instead of reading objPref.
                BindcmbMonth();
                int iYearId = GetiYearID.iYearID;
                // Replaces the field's empty default with the stored GST preferences for this
                // company and the current year id.
                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                // Outward, inward and reverse-charge tables share one layout;
                // CreateColumnsForFgrid1 adds four extra ITC columns only when it is handed the
                // inward-supplies grid instance.
                CreateColumnsForFgrid1(fgOutwardSupplies);
                CreateColumnsForFgrid1(fgInwardSupplies);
                CreateColumnsForFgrid1(fgReverseCharge);
                // TCS credit, TDS credit and tax-paid tables share the rate-and-amount layout;
                // CreateColumnsForFgrid3 picks the first column and a header suffix by comparing
                // the passed grid with each of these three fields.
                CreateColumnsForFgrid3(fgTCSCredit);
                CreateColumnsForFgrid3(fgTDSCredit);
                CreateColumnsForFgrid3(fgTaxPaid);
                // ITC reversal and refund claim each have a layout of their own.
                CreateColumnsForFgrid2(fgITCReversal);
                CreateColumnsForFgrid4(fgRefundClaim);
                #region  Multy Entity Funtionality
                // The option is offered only when all three hold: GETFocus_CDID(false) returns a
                // non-empty string, the preferences carry a positive iCDId, and iTag is not below
                // zero. Every other combination disables the control and hides both it and its
                // label.
                if (!string.IsNullOrEmpty(objBLGen.GETFocus_CDID(false)))
                {
                    if ((objPref.iCDId > 0) && (objPref.iTag > -1))
                        foptMEntity.IsEnabled = true;
                    else
                    {
                        // Hidden rather than Collapsed, so the control and its label keep their
                        // layout space while not being drawn.
                        foptMEntity.IsEnabled = false;
                        foptMEntity.Visibility = Visibility.Hidden;
                        lblMultyentity.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    foptMEntity.IsEnabled = false;
                    foptMEntity.Visibility = Visibility.Hidden;
                    lblMultyentity.Visibility = Visibility.Hidden;
                }
                #endregion  Multy Entity Funtionality



            }
            catch (Exception ex)
            {
                // Reached only for exceptions raised directly in the constructor body, since the
                // helpers called above report their own. The message is shown to the user and also
                // appended, with a timestamp and the method label, to a log file.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " grdMainGSTR3 : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Single click handler for every toolbar button. It identifies the button by the Name
        /// string given in InitializeRibbon, so renaming a button there without renaming its case
        /// here makes clicks on it fall through the switch with no effect.
        /// </summary>
        private void RBTabGSTR3_OnClick(object sender, MouseEventArgs e)
        {
            try
            {
                FButton _btn = sender as FButton;
                // sender is cast with as; a sender that is not an FButton leaves _btn null, the
                // Name access throws, and the catch below reports it.
                switch (_btn.Name)
                {
                    case "btnRefresh":
                        // SelectedIndex is -1 on first load, because BindcmbMonth clears the
                        // selection after filling the list, and also whenever the list is empty;
                        // the refresh is refused until a month is picked.
                        if (cmbMonths.SelectedIndex == -1)
                        {
                            FMessageBox.Show("Month selection is mandatory.", "Focus8GST",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                            // Focus moves to the combo box so the user can choose a month at once,
                            // and the early return stops any work after the switch.
                            cmbMonths.Focus();
                            return;
                        }
                        break;
                    case "btnSubmit":

                        break;
                    case "btnFileGSTR3":
                        break;
                    case "btnExcel":
                        break;
                    case "btnClose":
                        // Expects this control to sit directly inside an FMDITabItem whose own
                        // parent is an FMDITab; any other host makes a cast throw, and the
                        // exception is reported instead of the tab closing.
                        FMDITabItem _CustomTab = (FMDITabItem)this.Parent;
                        FMDITab _ParentTab = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        // Removing the tab item from its parent tab control takes the whole
                        // screen, this grid included, off the MDI tab strip.
                        _ParentTab.RemoveTabItem(_CustomTab);
                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " RBTabGSTR3_OnClick() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds one ribbon tab with five groups of one button each, then turns the ribbon into a
        /// toolbar. The second argument of each AddImageandTextButton call is the button Name that
        /// RBTabGSTR3_OnClick matches on; the image paths are WPF component resource paths into
        /// another assembly.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int tabNo = 0, grpNo = 0;
                // AddTab returns the index of the new tab, and every following AddGroup and button
                // call passes it so all groups land on the same tab.
                tabNo = RBTabGSTR3.AddTab("GSTR3");
                // grpNo is overwritten for each group, so each button has to be added right after
                // its own group is created.
                grpNo = RBTabGSTR3.AddGroup("Refresh", 1, 1, false, tabNo);
                RBTabGSTR3.AddImageandTextButton("Refresh", "btnRefresh", grpNo, @"/Focus8.GST.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, tabNo);
                grpNo = RBTabGSTR3.AddGroup("Submit", 1, 1, false, tabNo);
                RBTabGSTR3.AddImageandTextButton("Submit", "btnSubmit", grpNo, @"/Focus8.GST.BL;component/Images/Save.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, tabNo);
                grpNo = RBTabGSTR3.AddGroup("FileGSTR3", 1, 1, false, tabNo);
                RBTabGSTR3.AddImageandTextButton("File GSTR3", "btnFileGSTR3", grpNo, @"/Focus8.GST.BL;component/Images/upload.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, tabNo);
                grpNo = RBTabGSTR3.AddGroup("Excel", 1, 1, false, tabNo);
                RBTabGSTR3.AddImageandTextButton("Export to Excel", "btnExcel", grpNo, @"/Focus8.GST.BL;component/Images/Export.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, tabNo);
                grpNo = RBTabGSTR3.AddGroup("Close", 1, 2, false, tabNo);
                RBTabGSTR3.AddImageandTextButton("Close", "btnClose", grpNo, @"/Focus8.GST.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, tabNo);
                RBTabGSTR3.ConvertToToolBar();
                RBTabGSTR3.Title = "  GSTR3";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " InitializeRibbon : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Fills cmbMonths with "MonthName Year" strings, one for each return month from a start
        /// month up to the current month. The start is a fixed default year and month unless the
        /// accounting year in the preferences begins with a different year, in which case it is
        /// month 4 of that year. A lookup of next year's preferences row decides whether the list
        /// is capped at the end of the accounting year. Month names come from the current culture,
        /// so the text depends on the machine's regional settings.
        /// </summary>
        private void BindcmbMonth()
        {
            try
            {
                BL_Registry objBLR = new BL_Registry();
                List<string> monthlist = new List<string>();
                int iCurrentYearId = GetiYearID.iYearID;
                string sCurrentMonth = string.Empty;
                string sStartYear = string.Empty;
                bool bIsNewYear = false;
                bool bIsYearChange = false;
                // counter holds the calendar year and iStartMonth the month (1 to 12) of the entry
                // being generated; the loop below advances both together.
                int counter = 2017;
                int iStartMonth = 7;
                // Local copy that shadows the objPref field, needed because the constructor has
                // not loaded that field yet when this runs. When it is null, the default year and
                // month above stay in force.
                GSTPreferences objPref = objBLPref.GetPreferencesDetails(iCompId, iCurrentYearId, ref sError);
                if (objPref != null)
                {
                    sStartYear = objPref.sAccountingYear;
                    // Only the first four characters of sAccountingYear are used, read as the
                    // starting year; a string shorter than four characters makes Substring throw,
                    // the catch reports it, and the combo box stays empty.
                    sStartYear = sStartYear.Substring(0, 4);
                    // Any start year other than the default moves the list to begin in month 4 of
                    // that year; the default year keeps its default start month.
                    if (sStartYear != "2017")
                    {
                        counter = Convert.ToInt32(sStartYear);
                        iStartMonth = 4;
                    }
                }
                // The year id one above the current one is taken as the following year.
                int iNextYearId = iCurrentYearId + 1;
                // Returns one row whose column db is 1 when exactly one preferences row exists for
                // that year id, and 0 when there are none or more than one.
                string sQry = "SELECT case when count(*) = 1 then 1 else 0 end db " +
                                "FROM cGST_Preferences WHERE iYearId =" + iNextYearId.ToString();
                DataSet ds = objBLR.GetData(sQry, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        bIsNewYear = Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 ? false : true;
                    // When the following year has no preferences and the start year taken from the
                    // accounting year is earlier than the default, the start is pulled forward to
                    // the default year and month.
                    if (bIsNewYear && counter < 2017)
                    {
                        counter = 2017;
                        iStartMonth = 7;
                    }
                }
                // Loops until the last entry added equals the current culture's text for today's
                // month and year; the breaks inside can end it sooner. sCurrentMonth starts empty,
                // so the first pass always runs.
                while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sCurrentMonth)
                {
                    // Caps the list at one accounting year, but only when the following year
                    // already has its preferences row. Once the month has wrapped past December
                    // and reached month 4, the loop stops before adding it. Example: starting at
                    // month 4 of year Y with the following year configured, the list runs from
                    // April Y to March Y+1, and the loop exits on reaching month 4 of Y+1.
                    if ((!bIsNewYear) && (bIsYearChange && iStartMonth == 4))
                        break;
                    // Builds the entry from the culture's month name and the year; month 4 of year
                    // Y gives "April Y" under an English culture.
                    sCurrentMonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iStartMonth) + " " + counter.ToString();
                    monthlist.Add(sCurrentMonth);
                    // Stops right after adding an entry once today's year is not past counter and
                    // today's month is not past the generated month. Example: start at month 4 of
                    // year Y with today in month 6 of Y. April and May fail the test (6 is above 4
                    // and 5); June is added, 6 <= 6 holds, and the loop ends with three entries.
                    // If today falls before the start month in the same year, only the start month
                    // is listed.
                    if ((DateTime.Now.Year <= Convert.ToInt32(counter))
                        && (DateTime.Now.Month <= iStartMonth))
                        break;
                    iStartMonth++;
                    // After month 12 the month wraps to 1 and the year moves on; bIsYearChange
                    // records that a wrap has happened, which arms the accounting-year cap above.
                    if (iStartMonth == 13)
                    {
                        iStartMonth = 1;
                        counter++;
                        bIsYearChange = true;
                    }
                }
                // Assigning ItemsSource replaces any items from an earlier call with the new list.
                cmbMonths.ItemsSource = monthlist;
                // Leaves no month selected, so the Refresh button insists on an explicit choice.
                cmbMonths.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " BindcmbMonth : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lays out the supply-summary columns shared by the outward, inward and reverse-charge
        /// grids: eight descriptive columns followed by CGST, SGST, IGST and Cess. For the
        /// inward-supplies grid an ITC column follows each of the four tax columns, giving 16
        /// columns instead of 12. Every column is a read-only string text column 120 wide, and each
        /// DataPropertyname must match a field name of whatever data is later bound to the grid.
        /// </summary>
        private void CreateColumnsForFgrid1(FGrid fgFGrid)
        {
            try
            {
                // Clearing first lets the method run again on the same grid without stacking
                // duplicate columns; columns are then added in the order they appear on screen.
                fgFGrid.Columns.Clear();
                if (fgFGrid.GridRows > 0)
                {
                    fgFGrid.Columns.Clear();
                }

                GridColumnDetails col = null;

                col = new GridColumnDetails
                {
                    HeaderText = "Inter State/Intra State",
                    DataPropertyname = "IntState",
                    Name = "IntState",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    // These bare braces only open a scope; the statements inside always run, so
                    // this column is added unconditionally like the others.
                    col = new GridColumnDetails
                    {
                        HeaderText = "Business Type",
                        DataPropertyname = "BusinessType",
                        Name = "BusinessType",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "Type (G/S)",
                    DataPropertyname = "Type",
                    Name = "Type",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "VType",
                        DataPropertyname = "VType",
                        Name = "VType",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "State Code",
                    DataPropertyname = "StateCode",
                    Name = "StateCode",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "Rate of Tax",
                        DataPropertyname = "RateofTax",
                        Name = "RateofTax",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }

                col = new GridColumnDetails
                {
                    HeaderText = "Taxable Value",
                    DataPropertyname = "TaxableValue",
                    Name = "TaxableValue",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "Export Type",
                        DataPropertyname = "ExportType",
                        Name = "ExportType",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                // From CGST onward the amount columns are right-aligned, while the descriptive
                // columns before them are left-aligned.
                col = new GridColumnDetails
                {
                    HeaderText = "CGST",
                    DataPropertyname = "CGST",
                    Name = "CGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                // Compares grid instances by reference: only the fgInwardSupplies object itself
                // gets the ITC-CGST column. The same test recurs after SGST, IGST and Cess, so
                // each ITC column sits directly after its tax column.
                if (fgFGrid == fgInwardSupplies)
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "ITC-CGST",
                        DataPropertyname = "ITCCGST",
                        Name = "ITCCGST",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Right,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "SGST",
                    DataPropertyname = "SGST",
                    Name = "SGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                if (fgFGrid == fgInwardSupplies)
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "ITC-SGST",
                        DataPropertyname = "ITCSGST",
                        Name = "ITCSGST",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Right,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "IGST",
                    DataPropertyname = "IGST",
                    Name = "IGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                if (fgFGrid == fgInwardSupplies)
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "ITC-IGST",
                        DataPropertyname = "ITCIGST",
                        Name = "ITCIGST",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Right,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {

                    HeaderText = "Cess",
                    DataPropertyname = "Cess",
                    Name = "Cess",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                if (fgFGrid == fgInwardSupplies)
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "ITC-Cess",
                        DataPropertyname = "ITCCess",
                        Name = "ITCCess",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Right,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                // Users cannot add rows but may delete them, and cell selection, row headers and
                // serial numbers are switched on; the same settings end each of the four layout
                // methods.
                fgFGrid.AllowUserToAddRows = false;
                fgFGrid.AllowUserToDeleteRows = true;
                fgFGrid.CellSelection = true;
                fgFGrid.RowHeaderVisible = true;
                fgFGrid.ShowSerialNumber = true;
                // GridRows is set to 1 before DataBind; ExportToExcel reads GridRows to decide how
                // many rows to copy, so a freshly laid-out grid already counts as having one row.
                fgFGrid.GridRows = 1;
                fgFGrid.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " CreateColumnsForFgrid1 : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Layout for the ITC reversal grid: five descriptive columns, then for each of CGST, SGST,
        /// IGST and Cess a reversal-amount column followed by an ITC column, 13 columns in all. The
        /// data names CGST, ITCCGST and the rest are the same ones CreateColumnsForFgrid1 uses, so
        /// both layouts bind to fields of the same names.
        /// </summary>
        private void CreateColumnsForFgrid2(FGrid fgFGrid)
        {
            try
            {
                fgFGrid.Columns.Clear();
                if (fgFGrid.GridRows > 0)
                {
                    fgFGrid.Columns.Clear();
                }

                GridColumnDetails col = null;

                col = new GridColumnDetails
                {
                    HeaderText = "Inter State/Intra State",
                    DataPropertyname = "IntState",
                    Name = "IntState",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "Business Type",
                        DataPropertyname = "BusinessType",
                        Name = "BusinessType",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "Type (G/S)",
                    DataPropertyname = "Type",
                    Name = "Type",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                {
                    col = new GridColumnDetails
                    {
                        HeaderText = "VType",
                        DataPropertyname = "VType",
                        Name = "VType",
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgFGrid.AddColumnToGrid(col);
                }
                col = new GridColumnDetails
                {
                    HeaderText = "Diffrential Value",
                    DataPropertyname = "DiffrentialValue",
                    Name = "DiffrentialValue",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);

                // The reversal column binds to the field CGST under an ITC-reversal header, so the
                // same field name carries a different heading here than on the supply grids.
                col = new GridColumnDetails
                {

                    HeaderText = "Amount of ITC reversal of CGST",
                    DataPropertyname = "CGST",
                    Name = "CGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "ITC on CGST",
                    DataPropertyname = "ITCCGST",
                    Name = "ITCCGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Amount of ITC reversal of SGST",
                    DataPropertyname = "SGST",
                    Name = "SGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "ITC on SGST",
                    DataPropertyname = "ITCSGST",
                    Name = "ITCSGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Amount of ITC reversal of IGST",
                    DataPropertyname = "IGST",
                    Name = "IGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "ITC on IGST",
                    DataPropertyname = "ITCIGST",
                    Name = "ITCIGST",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Amount of ITC reversal of Cess",
                    DataPropertyname = "Cess",
                    Name = "Cess",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "ITC on Cess",
                    DataPropertyname = "ITCCess",
                    Name = "ITCCess",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                fgFGrid.AllowUserToAddRows = false;
                fgFGrid.AllowUserToDeleteRows = true;
                fgFGrid.CellSelection = true;
                fgFGrid.RowHeaderVisible = true;
                fgFGrid.ShowSerialNumber = true;
                fgFGrid.GridRows = 1;
                fgFGrid.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " CreateColumnsForFgrid1 : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Layout for the TCS credit, TDS credit and tax-paid grids: one identifying column, then
        /// rate and amount pairs for CGST, SGST, IGST and Cess, nine columns in all. Both the first
        /// column and a header suffix depend on which of the three grid instances was passed.
        /// </summary>
        private void CreateColumnsForFgrid3(FGrid fgFGrid)
        {
            try
            {
                fgFGrid.Columns.Clear();
                if (fgFGrid.GridRows > 0)
                {
                    fgFGrid.Columns.Clear();
                }

                GridColumnDetails col = null;

                // A grid that matches none of the three gets an empty header and an empty data
                // name for its first column.
                string vDynamicVariable = string.Empty;
                if (fgFGrid == fgTCSCredit)
                    vDynamicVariable = "Etin(E-Commerce)";
                else if (fgFGrid == fgTDSCredit)
                    vDynamicVariable = "GSTIN";
                else if (fgFGrid == fgTaxPaid)
                    vDynamicVariable = "Type (G/S)";
                // The data name is the header with spaces, parentheses, slashes and hyphens
                // removed: "Etin(E-Commerce)" becomes "EtinECommerce", "Type (G/S)" becomes
                // "TypeGS", and "GSTIN" stays as it is. Name and DataPropertyname are built the
                // same way, so the two always agree.
                col = new GridColumnDetails
                {
                    HeaderText = vDynamicVariable,
                    DataPropertyname = vDynamicVariable.Replace(" ", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Replace("/", string.Empty).Replace("-", string.Empty),
                    Name = vDynamicVariable.Replace(" ", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Replace("/", string.Empty).Replace("-", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);


                // The suffix is reset before it is chosen; the tax-paid grid gets none, so its
                // headers read plainly as "CGST rate" and so on.
                vDynamicVariable = string.Empty;
                if (fgFGrid == fgTCSCredit)
                    vDynamicVariable = " on TCS";
                else if (fgFGrid == fgTDSCredit)
                    vDynamicVariable = " on TDS";

                // The suffix is appended to the header as it is, and to the data name with its
                // spaces removed. For the TCS grid the header is "CGST rate on TCS" and the data
                // name "CGSTrateonTCS"; for the tax-paid grid both are just "CGST rate" and
                // "CGSTrate". The same pattern builds the seven rate and amount columns below.
                col = new GridColumnDetails
                {
                    HeaderText = "CGST rate" + vDynamicVariable,
                    DataPropertyname = "CGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "CGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "CGST amount" + vDynamicVariable,
                    DataPropertyname = "CGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "CGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "SGST rate" + vDynamicVariable,
                    DataPropertyname = "SGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "SGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "SGST amount" + vDynamicVariable,
                    DataPropertyname = "SGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "SGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "IGST rate" + vDynamicVariable,
                    DataPropertyname = "IGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "IGSTrate" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "IGST amount" + vDynamicVariable,
                    DataPropertyname = "IGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "IGSTamount" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);

                col = new GridColumnDetails
                {
                    HeaderText = "Cess rate" + vDynamicVariable,
                    DataPropertyname = "Cessrate" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "Cessrate" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Cess amount" + vDynamicVariable,
                    DataPropertyname = "Cessamount" + vDynamicVariable.Replace(" ", string.Empty),
                    Name = "Cessamount" + vDynamicVariable.Replace(" ", string.Empty),
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                fgFGrid.AllowUserToAddRows = false;
                fgFGrid.AllowUserToDeleteRows = true;
                fgFGrid.CellSelection = true;
                fgFGrid.RowHeaderVisible = true;
                fgFGrid.ShowSerialNumber = true;
                fgFGrid.GridRows = 1;
                fgFGrid.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " CreateColumnsForFgrid1 : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Layout for the refund-claim grid: GSTIN, bank account number and debit number, then tax,
        /// penalty, interest, fees and others. That makes eight columns, all left-aligned and
        /// read-only, the amount columns included.
        /// </summary>
        private void CreateColumnsForFgrid4(FGrid fgFGrid)
        {
            try
            {
                fgFGrid.Columns.Clear();
                if (fgFGrid.GridRows > 0)
                {
                    fgFGrid.Columns.Clear();
                }

                GridColumnDetails col = null;

                col = new GridColumnDetails
                {
                    HeaderText = "GSTIN",
                    DataPropertyname = "GSTIN",
                    Name = "GSTIN",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Bank Account No",
                    DataPropertyname = "BankAccountNo",
                    Name = "BankAccountNo",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Debit No",
                    DataPropertyname = "DebitNo",
                    Name = "DebitNo",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);

                col = new GridColumnDetails
                {
                    HeaderText = "Tax",
                    DataPropertyname = "Tax",
                    Name = "Tax",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Penalty",
                    DataPropertyname = "Penalty",
                    Name = "Penalty",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Interest",
                    DataPropertyname = "Interest",
                    Name = "Interest",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Fees",
                    DataPropertyname = "Fees",
                    Name = "Fees",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);
                col = new GridColumnDetails
                {
                    HeaderText = "Others",
                    DataPropertyname = "Others",
                    Name = "Others",
                    ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 120
                };
                fgFGrid.AddColumnToGrid(col);

                fgFGrid.AllowUserToAddRows = false;
                fgFGrid.AllowUserToDeleteRows = true;
                fgFGrid.CellSelection = true;
                fgFGrid.RowHeaderVisible = true;
                fgFGrid.ShowSerialNumber = true;
                fgFGrid.GridRows = 1;
                fgFGrid.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " CreateColumnsForFgrid4 : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Copies the visible content of one grid into a new Excel workbook through Office COM
        /// interop. The sheet gets three merged title rows (company name, a header text and the
        /// selected month), a header row at sheet row 5 and the data from row 6 down. Excel is made
        /// visible and never quit, so the workbook stays open for the user, and only the worksheet,
        /// workbook and application references are released at the end. A null grid does nothing,
        /// and a grid with no rows only shows a prompt.
        /// </summary>
        private void ExportToExcel(FGrid fgv)
        {
            try
            {
                if (fgv != null)
                {
                    if (fgv.GridRows > 0)
                    {
                        int colCount;
                        // colCount is the number of non-hidden columns minus one. It sets the
                        // width of the merged title rows and the upper bound of both column loops
                        // below, which read grid columns by index starting at 1.
                        colCount = fgv.Columns.Where(x => !x.Hidden).Count() - 1;
                        //Declare and instantiate the objects
                        Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();
                        Microsoft.Office.Interop.Excel.Workbook ExcelWorkBook;
                        Microsoft.Office.Interop.Excel.Worksheet ExcelWorkSheet;
                        Microsoft.Office.Interop.Excel.Range ExcelRange;
                        //Declare and instantiate the objects
                        object misValue = System.Reflection.Missing.Value;
                        // Missing.Value stands for the omitted template argument, so Workbooks.Add
                        // creates a default blank workbook.
                        ExcelWorkBook = app.Workbooks.Add(misValue);
                        // Excel is shown before any cell is written, so the sheet fills in front
                        // of the user.
                        app.Visible = true;
                        ExcelWorkSheet = ExcelWorkBook.Sheets["Sheet1"];
                        ExcelWorkSheet = ExcelWorkBook.ActiveSheet;
                        // Each title row merges columns 1 to colCount of its row into one cell and
                        // writes one value with an olive fill, a black 12-point font and no
                        // underline; rows 2 and 3 repeat the pattern.
                        ExcelWorkSheet.Range[ExcelWorkSheet.Cells[1, 1], ExcelWorkSheet.Cells[1, colCount]].Merge();
                        ExcelRange = ExcelWorkSheet.Range[ExcelWorkSheet.Cells[1, 1], ExcelWorkSheet.Cells[1, colCount]];
                        // Row 1 takes the company name from the application-wide CompName
                        // property.
                        ExcelRange.FormulaR1C1 = Application.Current.Properties["CompName"].ToString(); ;
                        ExcelRange.HorizontalAlignment = 3;
                        ExcelRange.VerticalAlignment = 1;
                        ExcelRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ExcelRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ExcelRange.Font.Size = 12;
                        ExcelRange.Font.Underline = false;
                        ExcelWorkSheet.Range[ExcelWorkSheet.Cells[2, 1], ExcelWorkSheet.Cells[2, colCount]].Merge();
                        ExcelRange = ExcelWorkSheet.Range[ExcelWorkSheet.Cells[2, 1], ExcelWorkSheet.Cells[2, colCount]];
                        Expander expHeader = new Expander();
                        ExcelRange.FormulaR1C1 = expHeader.Header;
                        ExcelRange.HorizontalAlignment = 3;
                        ExcelRange.VerticalAlignment = 1;
                        ExcelRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ExcelRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ExcelRange.Font.Size = 12;
                        ExcelRange.Font.Underline = false;
                        ExcelWorkSheet.Range[ExcelWorkSheet.Cells[3, 1], ExcelWorkSheet.Cells[3, colCount]].Merge();
                        ExcelRange = ExcelWorkSheet.Range[ExcelWorkSheet.Cells[3, 1], ExcelWorkSheet.Cells[3, colCount]];
                        // Row 3 holds the month text shown in the combo box at the moment of
                        // export.
                        ExcelRange.FormulaR1C1 = this.cmbMonths.Text;
                        ExcelRange.HorizontalAlignment = 3;
                        ExcelRange.VerticalAlignment = 1;
                        ExcelRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Olive);
                        ExcelRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ExcelRange.Font.Size = 12;
                        ExcelRange.Font.Underline = false;
                        // Header row: sheet column i gets grid column i's Name, not its
                        // HeaderText, so the sheet shows data names such as TaxableValue. Hidden
                        // columns are skipped, which leaves their sheet cells blank rather than
                        // shifting later columns left.
                        for (int i = 1; i <= colCount; i++)
                        {
                            if (fgv.Columns[i].Hidden == false)
                            {
                                String s = fgv.Columns[i].Name;
                                // Each header cell gets a fixed fill colour, a 12-point font and a
                                // thin automatic-colour border before its value is written.
                                ExcelRange = ExcelWorkSheet.Cells[5, (i)];
                                ExcelRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.ColorTranslator.FromHtml("#9999ff"));
                                ExcelRange.Font.Size = 12;
                                ExcelRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                                ExcelWorkSheet.Cells[5, i] = s;
                            }
                        }
                        // Grid row j, counted from 0, lands on sheet row 6 + j, so the first data
                        // row sits on row 6 and row 4 stays empty between the titles and the
                        // headers.
                        for (int j = 0; j < fgv.GridRows; j++)
                        {
                            for (int i = 1; i <= colCount; i++)
                            {
                                if (fgv.Columns[i].Hidden == false)
                                {
                                    ExcelRange = ExcelWorkSheet.Cells[6 + j, i];
                                    ExcelRange.Font.Size = 12;
                                    ExcelRange.BorderAround(Microsoft.Office.Interop.Excel.XlLineStyle.xlContinuous, Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic, Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexAutomatic);
                                    // GetText(j, i) supplies the cell value by row and column
                                    // index; the column index is the same i used for the header,
                                    // so each value lands under its own header.
                                    ExcelWorkSheet.Cells[6 + j, i] = fgv.GetText(j, i);
                                }

                            }
                        }
                        //Auto fit the columns so that all data can be seen..
                        Microsoft.Office.Interop.Excel.Range entireColumn = ExcelWorkSheet.UsedRange;
                        entireColumn.Columns.AutoFit();
                        // Releases the COM references innermost first: worksheet, then workbook,
                        // then the application.
                        releaseobject(ExcelWorkSheet);
                        releaseobject(ExcelWorkBook);
                        releaseobject(app);
                    }
                    else
                    {
                        FMessageBox.Show("Load the data", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GST.log", DateTime.Now.ToString() + " ExportToExcel : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Releases one COM object reference with Marshal.ReleaseComObject, which decrements the
        /// runtime-callable wrapper's reference count, and then forces a garbage collection. A
        /// failure is shown to the user but not logged, unlike the other methods, and it never
        /// propagates to the caller.
        /// </summary>
        private void releaseobject(object obj)
        {
            try
            {
                // Once the count reaches zero the wrapper no longer refers to the COM object, and
                // any later call through another variable holding the same wrapper throws
                // InvalidComObjectException.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Runs whether or not the release succeeded; the forced collection lets any
                // wrappers no longer referenced be finalized so that their COM references are
                // freed as well.
                GC.Collect();
            }
        }
    }
}
