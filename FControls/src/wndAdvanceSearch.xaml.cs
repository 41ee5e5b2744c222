/*
 * Shows a search dialog whose input controls are built at load time according to iType. On Search,
 * it turns the filled-in entries into an AND-joined condition string left in the public field
 * strQry. Window_Loaded picks the builder: BomLoadControls (BomTest's fixed fields plus server
 * extras), MasterLoadControls (server field definitions grouped into one tab per table) or
 * CalShiftLoadControls (two text boxes with no tabs). btnSearch_Click runs the matching reader,
 * which must visit controls in creation order, because alCtrl, artxt and arrMaster are matched to
 * controls by position. The window closes once strQry is non-empty, or after the user agrees to
 * leave without one; Cancel clears strQry first.
 */
using System;
using System.Collections;
using Focus.Common.DataStructs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Text;

namespace FControls
{
    /// <summary>
    /// Interaction Logic For wndAdvanceSearch...
    /// </summary>
    public partial class wndAdvanceSearch
    {
        //For Storing ControlInfo in a collection...
        public class CtrlInfo
        {
            public Control Ctrl; //Stores The Control	
            /// <summary>
            /// GotoBomSearch reads this as 0 = TextBox, 1 = ComboBox, 2 = CheckBox and 3 =
            /// DatePicker, and casts Ctrl to that type, so the two must agree.
            /// </summary>
            public ushort iCtrlType; //Stores Control Type (TextBox / ComboBox / CheckBox / Datetimepicker )
            public ushort iDataType; //Stores DataType...(For Query Purpose)
            /// <summary>
            /// Holds an alias-qualified column followed by "=", such as "x.szName=", and the
            /// formatted value is appended straight after it.
            /// </summary>
            public string szName; //Stores Display Text...(For Query Purpose)
        };

        /// <summary>
        /// Passed as-is to the QueryFields server request in MasterLoadControls. It must be set
        /// before the window loads when iType is 3.
        /// </summary>
        public OptionValues optVals;
        /// <summary>
        /// Chooses the mode in Window_Loaded, btnSearch_Click and Search_Shown: 0 builds the BOM
        /// search, 3 the master search and 2 the shift search. 1 and other values build nothing,
        /// and Search then returns without closing.
        /// </summary>
        public int iType;
        private Label[] arlbl;
        /// <summary>
        /// Captions for the BOM controls, kept index-parallel with alCtrl: BomTest grows both
        /// together, and BomLoadControls labels alCtrl entry i with artxt[i].
        /// </summary>
        public string[] artxt;

        /// <summary>
        /// CtrlInfo entries in display order. Filled only by BomTest and read back by GotoBomSearch
        /// in the same order.
        /// </summary>
        private ArrayList alCtrl;
        /// <summary>
        /// After MasterLoadControls runs, this holds the field definitions grouped by table, in the
        /// same order as the non-label controls it created. GotoMasterSearch indexes it with a
        /// running counter, so the two must not drift apart.
        /// </summary>
        MasterStruct[] arrMaster = null;

        /// <summary>
        /// The search result. Holds conditions joined by AND, with no WHERE keyword and no table
        /// list. It is empty when nothing was chosen or when building failed.
        /// </summary>
        public string strQry;
        /// <summary>
        /// Created only by CalShiftLoadControls, so they are null in the other modes, and the iType
        /// 2 branch of btnSearch_Click depends on that builder having run.
        /// </summary>
        TextBox txtShiftName = null, txtNoShifts = null;
        /// <summary>
        /// Receives the message of each exception caught in this class and is overwritten each
        /// time. GotoBomSearch also stores a combo index here; the code in this class never
        /// displays it.
        /// </summary>
        private string strMsg = "";

        /// <summary>
        /// Shared scratch references for the grid being built. MakeRows appends to whatever tabGrd
        /// currently points at, so callers must assign the grid first. GotoMasterSearch reuses
        /// tabGrd while reading.
        /// </summary>
        private TabItem tabPage;
        private Grid tabGrd;
        private ScrollViewer svr;
        private ColumnDefinition colDef;
        private RowDefinition rowDef;

        /// <summary>
        /// Constructor...
        /// </summary>
        public wndAdvanceSearch()
        {
            this.InitializeComponent();
            // CalShiftLoadControls later switches this to CenterOwner for the shift form.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        //Search Button Click to go to search based on type...
        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each case leaves its result in strQry. Cases 1 and default return here, so the
            // window stays open and strQry keeps its earlier value.
            switch (iType)
            {
                case 0:	//For Searching BomInfo Master...
                    GotoBomSearch();
                    break;
                case 3:	//For Searching Masters...
                    GotoMasterSearch();
                    break;
                case 2: //For Searching Calender...
                    {
                        StringBuilder szBuilder = new StringBuilder();
                        // These text boxes exist only after CalShiftLoadControls, which
                        // Window_Loaded calls for the same iType 2.
                        string szSNm = txtShiftName.Text.Trim();
                        string szSCnt = txtNoShifts.Text.Trim();
                        int iNumShifts;
                        if (szSNm != "")
                        {
                            szBuilder.Append("szName = '");
                            // Doubling each apostrophe keeps the typed name inside one quoted
                            // literal: O'Neil becomes 'O''Neil'.
                            szBuilder.Append(szSNm.Replace("'", "''"));
                            szBuilder.Append("' AND ");
                        }
                        // The shift count is added only if it parses as an int. The parsed value
                        // is only checked; the typed text itself is appended. Text that does not
                        // parse (for example, one too large for int) drops the condition silently.
                        if (szSCnt != "" && int.TryParse(szSCnt, out iNumShifts))
                        {
                            szBuilder.Append("iNumShifts =");
                            szBuilder.Append(szSCnt);
                            szBuilder.Append(" AND ");
                        }
                        strQry = szBuilder.ToString();
                        // Every condition ends with " AND ", so cutting four characters removes
                        // "AND " and Trim removes the space left before it. Example: "szName = 'A'
                        // AND " becomes "szName = 'A'". With no conditions the builder is empty
                        // and this step is skipped.
                        if (strQry.Length >= 4)
                            strQry = strQry.Substring(0, strQry.Length - 4);
                        strQry = strQry.Trim();
                        break;
                    }
                case 1: //Std Time Estimation...
                    return;
                default:
                    return;
            }
            // An empty result asks before closing. Choosing No keeps the dialog open so the user
            // can enter criteria.
            if (string.IsNullOrEmpty(strQry) || strQry.Trim() == string.Empty)
            {
                if (MessageBox.Show("Do you want to exit without any search", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    this.Close();
            }
            else
                this.Close();
        }

        //Close Form...
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before closing so that a cancelled dialog leaves no criteria in the public
            // result.
            strQry = "";
            this.Close();
        }

        //On form load load all control...
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Items are cleared so that the tabs added by the builders below are the only ones
            // present.
            tabMasterControl.Items.Clear();

            switch (iType)
            {
                case 0:	//BomInfo Search...
                    BomLoadControls();
                    break;
                case 3:	//MasterInfo Search...
                    MasterLoadControls();
                    break;
                case 2:	//Work Shift Form...
                    // CalShiftLoadControls also removes the tab control from Layout, and lays out
                    // its own grid in its place.
                    tabMasterControl.Visibility = Visibility.Hidden;
                    CalShiftLoadControls();
                    break;
                case 1: //Std Time Estimation...
                    break;
            }
        }

        //Goto Master Serach Form...
        void GotoMasterSearch()
        {
            // szCur is the table of the last condition added. Because arrMaster is grouped by
            // table, comparing against it alone is enough to add each table name to alTName once.
            string szCur = null;
            ArrayList alQry = new ArrayList();
            ArrayList alTName = new ArrayList();
            // Counts non-label controls visited, which is the position of each control's
            // definition in arrMaster.
            int iIndex = 0;
            foreach (TabItem tab in this.tabMasterControl.Items)
            {
                // Relies on the layout from MasterLoadControls: each tab holds a ScrollViewer
                // whose content is the field Grid.
                tabGrd = (tab.Content as ScrollViewer).Content as Grid;
                foreach (Control Ctrl in tabGrd.Children)
                {
                    // Each field was added as a Label followed by its input control, so skipping
                    // labels leaves controls in arrMaster order. The counter advances before any
                    // skip, so a skipped field still consumes its entry.
                    if (Ctrl.GetType() != typeof(Label))
                    {
                        // Only the first 15 entries received controls, and the counter stops with
                        // the last control, so entries past 15 are never read.
                        MasterStruct mstr = arrMaster[iIndex++];
                        Int16 iCtrlEvent = mstr.DisplayControlId;
                        switch (iCtrlEvent)
                        {
                            case 2:
                                {
                                    // A combo with no selection (-1) adds no condition. Otherwise
                                    // the zero-based position of the item in the DefaultValue list
                                    // is the value.
                                    int iSel = ((ComboBox)Ctrl).SelectedIndex;
                                    if (iSel >= 0)
                                    {
                                        // For linked fields, the selected text and the
                                        // LinkMasterId are sent to the GenerateHashValue server
                                        // request, and its result, cast to int, replaces the
                                        // index.
                                        if (mstr.LinkMasterId != -1)
                                        {
                                            string szSubMstName = ((ComboBox)Ctrl).SelectedItem.ToString();
                                            iSel = (int)GlobalPref.CallServeRequest(CommonMethods.GenerateHashValue, szSubMstName, mstr.LinkMasterId);

                                        }
                                        // Produces a condition such as "Orders.Status=2": table
                                        // and field joined by a dot, with the number unquoted.
                                        string szRes = mstr.TableName + "." + mstr.FieldName + "=" + iSel.ToString();
                                        alQry.Add(szRes);
                                        // Every branch adds the table name right after its
                                        // condition, so alTName is non-empty exactly when alQry
                                        // is.
                                        if (szCur != mstr.TableName)
                                        {
                                            szCur = mstr.TableName;
                                            alTName.Add(szCur);
                                        }
                                    }
                                    break;
                                }
                            case 3:
                                {
                                    try
                                    {
                                        // A default that cannot be read as a date, or an empty
                                        // picker, lands in the catch and falls through, so the
                                        // field is still sent as a criterion if a date is picked.
                                        DateTime dt = Convert.ToDateTime(mstr.DefaultValue);
                                        // Both sides use dd/MM/yyyy, so only the day is compared
                                        // and the time is ignored. The '/' in a .NET custom format
                                        // prints as the current culture's date separator.
                                        string szDt = dt.ToString("dd/MM/yyyy");
                                        Nullable<DateTime> dtInst = (Ctrl as DatePicker).SelectedDate;
                                        dt = dtInst.Value;
                                        string szDtN = dt.ToString("dd/MM/yyyy");
                                        // A picked date equal to the field's default is not a
                                        // criterion. The continue moves on to the next child
                                        // control, not the next switch case.
                                        if (szDt == szDtN)
                                            continue;
                                    }
                                    catch (Exception exI)
                                    {
                                        strMsg = exI.Message;
                                    }
                                    // This second read runs after the catch too, so an empty
                                    // picker adds no condition.
                                    Nullable<DateTime> dtInst1 = (Ctrl as DatePicker).SelectedDate;
                                    if (dtInst1 == null)
                                        break;
                                    DateTime dt1 = dtInst1.Value;
                                    string szVal = dt1.ToString("dd/MM/yyyy");
                                    szVal = "'" + szVal + "'";
                                    szVal = mstr.TableName + "." + mstr.FieldName + "=" + szVal;
                                    alQry.Add(szVal);
                                    if (szCur != mstr.TableName)
                                    {
                                        szCur = mstr.TableName;
                                        alTName.Add(szCur);
                                    }
                                    break;
                                }
                            case 4:
                                {
                                    try
                                    {
                                        // The box is compared with the default parsed as a bool. A
                                        // default that Convert.ToBoolean cannot parse throws, and
                                        // the box is then always sent.
                                        Nullable<bool> isCh = ((CheckBox)Ctrl).IsChecked;
                                        bool bIsCh = Convert.ToBoolean(mstr.DefaultValue);
                                        // An unchanged box is skipped. A null IsChecked never
                                        // matches, so it falls through and is sent as 0.
                                        if (isCh == bIsCh && isCh != null)
                                            continue;
                                    }
                                    catch (Exception exI)
                                    {
                                        strMsg = exI.Message;
                                    }
                                    // Any state other than checked, including null, is written as
                                    // 0, otherwise 1.
                                    UInt16 isGenCheched = 0;
                                    Nullable<bool> isGenChecked = ((CheckBox)Ctrl).IsChecked;
                                    if (isGenChecked == true)
                                        isGenCheched = 1;
                                    string szVal = mstr.TableName + "." + mstr.FieldName + "=" + isGenCheched.ToString();
                                    alQry.Add(szVal);
                                    if (szCur != mstr.TableName)
                                    {
                                        szCur = mstr.TableName;
                                        alTName.Add(szCur);
                                    }
                                    break;
                                }
                            case 0:
                            case 1:
                            case 7:
                                {
                                    // Default types 0, 1 and 7 are the text boxes created in
                                    // MasterLoadControls, and they start out holding DefaultValue.
                                    string szVal = ((TextBox)Ctrl).Text;
                                    // Text left at its default, or blank, adds no condition.
                                    if (szVal == mstr.DefaultValue || szVal.Trim() == "")
                                        continue;
                                    iCtrlEvent = mstr.DataTypeId;
                                    switch (iCtrlEvent)
                                    {
                                        case 1:
                                        case 5:
                                        case 12:
                                            double dNum;
                                            // For data types 1, 5 and 12, text that parses as an
                                            // invariant-culture float stays unquoted, so "12.5" is
                                            // sent as 12.5. Anything else is quoted like a string.
                                            if (!double.TryParse(szVal, NumberStyles.Float, CultureInfo.InvariantCulture, out dNum))
                                                szVal = "'" + szVal.Replace("'", "''") + "'";
                                            break;
                                        default:
                                            // All other data types are quoted, with apostrophes
                                            // doubled: ab'c becomes 'ab''c'.
                                            szVal = "'" + szVal.Replace("'", "''") + "'";
                                            break;
                                    }
                                    // The condition repeats the table name, so columns from
                                    // different tables stay distinct when the conditions are
                                    // joined.
                                    szVal = mstr.TableName + "." + mstr.FieldName + "=" + szVal;
                                    alQry.Add(szVal);
                                    if (szCur != mstr.TableName)
                                    {
                                        szCur = mstr.TableName;
                                        alTName.Add(szCur);
                                    }
                                    break;
                                }
                            case 9:
                                {
                                    try
                                    {
                                        // Uses the full default ToString of both values, time
                                        // included. A null SelectedDate prints as an empty string,
                                        // so an empty picker never matches the default.
                                        DateTime dt = Convert.ToDateTime(mstr.DefaultValue);
                                        string szDt = dt.ToString();
                                        Nullable<DateTime> dtIn = (Ctrl as DatePicker).SelectedDate;
                                        string szDtN = dtIn.ToString();
                                        // As with type 3, a date left at the default is skipped by
                                        // moving to the next child control.
                                        if (szDt == szDtN)
                                            continue;
                                    }
                                    catch (Exception exI)
                                    {
                                        strMsg = exI.Message;
                                    }

                                    Nullable<DateTime> dtInil = (Ctrl as DatePicker).SelectedDate;
                                    if (dtInil == null)
                                        break;
                                    // The date is reduced to midnight and sent as its Ticks count,
                                    // so each day is a multiple of 864000000000 (ticks per day)
                                    // and later days are larger.
                                    DateTime dt1 = dtInil.Value.Date;
                                    long lInTicks = dt1.Ticks;
                                    string szVal = lInTicks.ToString();
                                    szVal = mstr.TableName + "." + mstr.FieldName + "=" + szVal;
                                    alQry.Add(szVal);
                                    if (szCur != mstr.TableName)
                                    {
                                        szCur = mstr.TableName;
                                        alTName.Add(szCur);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }

            // alQry and alTName are filled together, so with no criteria both are empty. Indexing
            // alTName at 0 below then throws, and the catch leaves strQry empty.
            string szFromCase = " From ";
            try
            {
                int iFromItem;
                for (iFromItem = 0; iFromItem < alTName.Count - 1; iFromItem++)
                {
                    szFromCase += (String)alTName[iFromItem] + ",";
                }
                szFromCase += (String)alTName[iFromItem];
                szFromCase = "";
                strQry = "";
                int iWhrItem;
                // Joins all conditions but the last with "  AND  " and appends the last with two
                // trailing spaces. Example: "T.a=1" and "T.b='x'" give "T.a=1  AND  T.b='x'  ".
                for (iWhrItem = 0; iWhrItem < alQry.Count - 1; iWhrItem++)
                {
                    szFromCase = (String)alQry[iWhrItem] + "  AND  ";
                    strQry += szFromCase;
                }
                szFromCase = (String)alQry[iWhrItem] + "  ";
                strQry += szFromCase;
            }
            catch (Exception exc)
            {
                // Any failure while joining, including the empty case, returns an empty result.
                // btnSearch_Click then offers to exit without a search.
                strQry = string.Empty;
                strMsg = exc.Message;
            }
        }

        //Goto BomInfo Search From...
        void GotoBomSearch()
        {
            // The result is rebuilt from scratch on each Search click.
            strQry = "";
            // alCtrl keeps the order from BomTest: the fixed fields first, then the header extras
            // from the server.
            object[] ar = (CtrlInfo[])alCtrl.ToArray(typeof(CtrlInfo));
            foreach (CtrlInfo ctrl in ar)
            {
                string szValue = null;
                // Only text boxes give text here. Other control types read their own value in
                // their case.
                if (ctrl.Ctrl.GetType() == typeof(TextBox))
                    szValue = ((TextBox)ctrl.Ctrl).Text;

                switch (ctrl.iCtrlType)
                {
                    case 0: //Text...
                        {
                            if (szValue != "")
                            {
                                ValueforQry(ctrl.iDataType, ref szValue);
                                // A condition on the variant name also excludes rows whose
                                // z.szName is 'Default'. The trailing " AND " is trimmed at the
                                // end, like every other condition.
                                if (ctrl.szName.Contains("z.szName="))
                                    strQry = strQry + ctrl.szName + szValue + " AND z.szName<>'Default' AND ";
                                else
                                    strQry = strQry + ctrl.szName + szValue + " AND ";
                            }
                            break;
                        }
                    case 1: //ComboBox...
                        {
                            // The combo value is the selected position. Index 0 is a real value,
                            // and -1 (no selection) adds nothing.
                            if (((ComboBox)ctrl.Ctrl).SelectedIndex >= 0)
                            {
                                UInt16 iSel = (UInt16)((ComboBox)ctrl.Ctrl).SelectedIndex;
                                strMsg = iSel.ToString();
                                ValueforQry(ctrl.iDataType, ref strMsg);
                                // The index is appended unquoted. The formatted copy left in
                                // strMsg is not used.
                                strQry = strQry + ctrl.szName + iSel.ToString() + " AND ";
                            }
                            break;
                        }
                    case 2: //CheckBox...
                        {
                            // Only a checked box adds "=1"; an unchecked box adds no condition, so
                            // this cannot search for false.
                            if (((CheckBox)ctrl.Ctrl).IsChecked.Value)
                            {
                                strQry = strQry + ctrl.szName + "1 AND ";
                            }
                            break;
                        }
                    case 3: //Datetime Picker...
                        {
                            // A date picker with a date adds a criterion, matched as the tick count
                            // of the selected date at midnight.
                            Nullable<DateTime> dtIn = (ctrl.Ctrl as DatePicker).SelectedDate;
                            if (dtIn == null)
                                break;
                            DateTime dt = dtIn.Value.Date;
                            szValue = dt.Ticks.ToString();
                            if (szValue != "")
                            {
                                // The tick string is numeric, so it is only quoted if the data
                                // type selects one of the quoting cases in ValueforQry.
                                ValueforQry(ctrl.iDataType, ref szValue);
                                strQry = strQry + ctrl.szName + szValue + " AND ";
                            }
                            break;
                        }
                }
            }
            try
            {
                // Every condition ends in " AND ". After Trim the text ends in " AND", and the
                // four removed characters are exactly that. Example: "x.szCode='A1' AND " becomes
                // "x.szCode='A1'".
                strQry = strQry.Trim();
                if (!string.IsNullOrEmpty(strQry))
                    strQry = strQry.Substring(0, strQry.Length - 4);
            }
            catch (Exception exc)
            {
                strMsg = exc.Message;
            }
        }

        //Loading Controls for Workshift / Std Time Estimation...
        void CalShiftLoadControls()
        {
            // The shift form does not use tabs, so the tab control leaves the layout and the grid
            // built here takes its place.
            Layout.Children.Remove(this.tabMasterControl);
            // Five columns, zero-based: 0 is a 10px margin, 1 the captions (100*), 2 a 5px gap, 3
            // the inputs (130*), 4 a 10* margin. The rows are 5px, 40px, 5px, 40px and a 5*
            // filler, so fields sit in rows 1 and 3.
            tabGrd = new Grid();
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(10);
            tabGrd.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(100, GridUnitType.Star);
            tabGrd.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(5);
            tabGrd.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(130, GridUnitType.Star);
            tabGrd.ColumnDefinitions.Add(colDef);
            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(10, GridUnitType.Star);
            tabGrd.ColumnDefinitions.Add(colDef);

            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(5);
            tabGrd.RowDefinitions.Add(rowDef);
            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(40);
            tabGrd.RowDefinitions.Add(rowDef);
            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(5);
            tabGrd.RowDefinitions.Add(rowDef);
            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(40);
            tabGrd.RowDefinitions.Add(rowDef);
            rowDef = new RowDefinition();
            rowDef.Height = new GridLength(5, GridUnitType.Star);
            tabGrd.RowDefinitions.Add(rowDef);

            // Places the new grid in row 1, column 1 of the Layout grid.
            Grid.SetRow(tabGrd, 1);
            Grid.SetColumn(tabGrd, 1);

            Label labelSNm = new Label();
            txtShiftName = new TextBox();
            Label labelSCt = new Label();
            txtNoShifts = new TextBox();

            labelSNm.Name = "label1";
            TextBlock tblShiftName = new TextBlock();
            tblShiftName.TextWrapping = TextWrapping.Wrap;
            tblShiftName.Text = "Shift Name";
            labelSNm.VerticalAlignment = VerticalAlignment.Center;
            labelSNm.Content = tblShiftName;
            Grid.SetColumn(labelSNm, 1);
            Grid.SetRow(labelSNm, 1);
            tabGrd.Children.Add(labelSNm);
            txtShiftName.Name = "txtShiftName";
            txtShiftName.TabIndex = 1;
            txtShiftName.MaxHeight = 25;
            Grid.SetColumn(txtShiftName, 3);
            Grid.SetRow(txtShiftName, 1);
            tabGrd.Children.Add(txtShiftName);

            labelSCt.Name = "label2";
            TextBlock tblNoofShifts = new TextBlock();
            tblNoofShifts.TextWrapping = TextWrapping.Wrap;
            tblNoofShifts.Text = "Number Of Shifts";
            labelSCt.VerticalAlignment = VerticalAlignment.Center;
            labelSCt.Content = tblNoofShifts;
            Grid.SetColumn(labelSCt, 1);
            Grid.SetRow(labelSCt, 3);
            tabGrd.Children.Add(labelSCt);
            txtNoShifts.Name = "txtNoShifts";
            // Limits typing in the count box to digits. btnSearch_Click still checks the text with
            // int.TryParse.
            txtNoShifts.PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
            txtNoShifts.TabIndex = 2;
            txtNoShifts.MaxHeight = 25;
            Grid.SetColumn(txtNoShifts, 3);
            Grid.SetRow(txtNoShifts, 3);
            tabGrd.Children.Add(txtNoShifts);

            // Fixed size for two fields. Other modes keep the size set elsewhere.
            this.Width = 394;
            this.Height = 167;
            this.Layout.Children.Add(tabGrd);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        //Making New Rows...
        void MakeRows()
        {
            // Adds one 5px spacer row and one field row capped at 40px to the current tabGrd. The
            // field row's index is two more than the previous one, which is why callers add 2 to
            // iRow.
            for (int iIndex = 0; iIndex < 2; iIndex++)
            {
                rowDef = new RowDefinition();
                if (iIndex % 2 == 0)
                    rowDef.Height = new GridLength(5);
                else
                {
                    rowDef.Height = new GridLength(40, GridUnitType.Star);
                    rowDef.MaxHeight = 40;
                }
                tabGrd.RowDefinitions.Add(rowDef);
            }
        }

        //Loading Masters For Search...
        void MasterLoadControls()
        {
            // The server returns the searchable field definitions for optVals. The code below
            // assumes a non-null array.
            arrMaster = (MasterStruct[])GlobalPref.CallServeRequest(CommonMethods.QueryFields, optVals);
            //Sorting The Elements Based Upon Table Name First...
            ArrayList arrTableNames = new ArrayList();
            ArrayList alSorted = new ArrayList();
            string szCur = String.Empty;
            // Collects table names in the order they first appear, adding each name only the
            // first time it is seen.
            foreach (MasterStruct mstr in arrMaster)
            {
                if (szCur != mstr.TableName && !arrTableNames.Contains(mstr.TableName))
                {
                    szCur = mstr.TableName;
                    arrTableNames.Add(szCur);
                }
            }
            // Reorders the definitions by table in first-appearance order, keeping each table's
            // internal order. Example: tables A, B, A become A, A, B. This gives each table one
            // contiguous tab.
            string[] arrStr = arrTableNames.ToArray(typeof(string)) as string[];
            foreach (string szTName in arrStr)
            {
                foreach (MasterStruct mstr in arrMaster)
                {
                    if (szTName == mstr.TableName)
                    {
                        alSorted.Add(mstr);
                    }
                }
            }
            // The grouped order is stored back into arrMaster, so GotoMasterSearch sees
            // definitions in the same order as the controls.
            arrMaster = alSorted.ToArray(typeof(MasterStruct)) as MasterStruct[];
            //End of Sorting...

            //Making Teh Dynamic Controls according to Table Names...
            szCur = "";
            // iRow and iCol are zero-based grid positions: captions go in columns 1, 5 and 9, and
            // inputs in columns 3, 7 and 11.
            int iRow = 1, iCol = 1, iCount = 0;
            foreach (MasterStruct mstr in arrMaster)
            {
                // iCount counts the entries given controls; at most 15 entries get controls.
                if (iCount == 15)
                    break;
                iCount++;

                // A new table starts a new tab. Grouping ensures no table opens twice.
                if (szCur != mstr.TableName)
                {
                    szCur = mstr.TableName;
                    // The tab header is the part after the last '_', so "x_y_Item" gives "Item". A
                    // name with no '_' is used whole.
                    string[] arrPath = szCur.Split('_');
                    string szTabName = arrPath[arrPath.Length - 1];
                    tabPage = new TabItem();
                    tabPage.Name = "tabPage" + szTabName;
                    tabPage.Padding = new Thickness(3);
                    tabPage.Header = szTabName;
                    tabMasterControl.Items.Add(tabPage);
                    svr = new ScrollViewer();
                    svr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    svr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    tabGrd = new Grid();
                    // Creates 13 columns, zero-based 0 to 12. Even indexes are 5px gaps. Indexes
                    // 1, 5 and 9 are 100* caption columns, and 3, 7 and 11 are 130* input columns.
                    for (int iIter = 1; iIter <= 13; iIter++)
                    {
                        colDef = new ColumnDefinition();
                        if (iIter % 2 == 1)
                            colDef.Width = new GridLength(5);
                        else
                        {
                            if (iIter % 2 == 0 && iIter % 4 == 0)
                                colDef.Width = new GridLength(130, GridUnitType.Star);
                            else
                                colDef.Width = new GridLength(100, GridUnitType.Star);
                        }
                        tabGrd.ColumnDefinitions.Add(colDef);
                    }

                    // Row 0 is a 5px spacer and row 1 is the first field row, capped at 40px.
                    // MakeRows adds further pairs.
                    for (int iIter = 0; iIter < 2; iIter++)
                    {
                        rowDef = new RowDefinition();
                        if (iIter % 2 == 0)
                            rowDef.Height = new GridLength(5);
                        else
                        {
                            rowDef.Height = new GridLength(40, GridUnitType.Star);
                            rowDef.MaxHeight = 40;
                        }
                        tabGrd.RowDefinitions.Add(rowDef);
                    }
                    svr.Content = tabGrd;
                    tabPage.Content = svr;
                    // Layout restarts at the top-left of each new tab.
                    iCol = 1;
                    iRow = 1;
                }
                // Each field moves iCol by 4 (caption at iCol, input at iCol + 2). After three
                // fields iCol is 13, so this wraps to a new row: 1, 5, 9, then 13 triggers
                // MakeRows and iRow goes from 1 to 3.
                if (iCol >= 11)
                {
                    MakeRows();
                    iRow += 2;
                    iCol = 1;
                }
                Label lblColDes = new Label();
                TextBlock tblHdr = new TextBlock();
                tblHdr.Text = mstr.FieldCaption;
                tblHdr.TextWrapping = TextWrapping.Wrap;
                lblColDes.Content = tblHdr;
                lblColDes.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetColumn(lblColDes, iCol);
                Grid.SetRow(lblColDes, iRow);
                // Adding Captions of Control in Web to Control Panel....
                tabGrd.Children.Add(lblColDes);

                Control ctrl = null;
                // The input goes two columns right of its caption, skipping the 5px gap.
                iCol += 2;
                Int16 iCtrlType = mstr.DisplayControlId;
                switch (iCtrlType)
                {
                        // For Creating Text Box....
                    case 0:
                    case 1:
                        ctrl = new TextBox();
                        ((TextBox)ctrl).Text = mstr.DefaultValue;
                        iCtrlType = mstr.DataTypeId;
                        switch (iCtrlType)
                        {
                            case 1:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
                                break;
                            case 5:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(doubleKeyInput);
                                break;
                            case 12:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
                                break;
                        }
                        break;
                        // For Creating ComboBox....
                    case 2:
                        {
                            // A combo default is a comma-separated item list, so "Open,Closed"
                            // gives two items. GotoMasterSearch sends the selected position, not
                            // the text.
                            string[] arrComboVal = mstr.DefaultValue.Split(',');
                            
                            ctrl = new ComboBox();

                            foreach (string szNm in arrComboVal)
                                ((ComboBox)ctrl).Items.Add(szNm);
                            break;
                        }
                        // For Creating Date Picker....
                    case 3:
                        // The picker starts at today. When the field's default is also today,
                        // GotoMasterSearch treats an untouched picker as unchanged and skips it.
                        ctrl = new DatePicker();
                        ((DatePicker)ctrl).SelectedDateFormat = DatePickerFormat.Short;
                        try
                        {
                            ((DatePicker)ctrl).SelectedDate = DateTime.Today;
                        }
                        catch (Exception exI)
                        {
                            strMsg = exI.Message;
                        }
                        break;
                        // For Creating Check Box....
                    case 4:
                        ctrl = new CheckBox();
                        // A default that does not parse as a bool leaves the box at its initial
                        // state and records the message.
                        try
                        {
                            ((CheckBox)ctrl).IsChecked = Convert.ToBoolean(mstr.DefaultValue);
                        }
                        catch (Exception exI)
                        {
                            strMsg = exI.Message;
                        }
                        ctrl.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    // Built the same way as types 0 and 1, with the same key filters for data
                    // types 1, 5 and 12.
                    case 7:
                        ctrl = new TextBox();
                        ((TextBox)ctrl).Text = mstr.DefaultValue;
                        iCtrlType = mstr.DataTypeId;
                        switch (iCtrlType)
                        {
                            case 1:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
                                break;
                            case 5:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(doubleKeyInput);
                                break;
                            case 12:
                                ((TextBox)ctrl).PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
                                break;
                        }
                        break;
                    // Uses the long date format. GotoMasterSearch sends this type as a tick count,
                    // not as date text.
                    case 9:
                        ctrl = new DatePicker();
                        ((DatePicker)ctrl).SelectedDateFormat = DatePickerFormat.Long;
                        ((DatePicker)ctrl).SelectedDate = DateTime.Today;
                        break;
                }
                // Caps each input at 25px, so it fits inside the 40px field row.
                ctrl.MaxHeight = 25;
                Grid.SetColumn(ctrl, iCol);
                Grid.SetRow(ctrl, iRow);
                // Adding Controls in Web to Control Panel....
                tabGrd.Children.Add(ctrl);
                // Moves past the input column and the gap after it, to where the next caption
                // goes.
                iCol += 2;
            }
        }

        //Number only Validation for TextBoxes...
        void IntKeyInput(object sender, TextCompositionEventArgs e)
        {
            // Convert.ToChar needs e.Text to be exactly one character. Setting Handled to true
            // stops the typed character from reaching the box.
            char chgtdKey = Convert.ToChar(e.Text);
            // Digits '0' to '9' and the character with code 0x02 are let through; everything else
            // is dropped.
            if ((chgtdKey >= '0' && chgtdKey <= '9') || (char)chgtdKey == 0x02)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        //Double Validation for TextBoxes...
        void doubleKeyInput(object sender, TextCompositionEventArgs e)
        {
            // The check uses the box's current text, not the caret position, so a second '.' is
            // refused anywhere in the text.
            char chgtdKey = Convert.ToChar(e.Text);
            string s = ((TextBox)sender).Text;
            // Once the text holds a '.', only digits and 0x02 are accepted: after "12.", typing
            // another "." is dropped.
            if (!string.IsNullOrEmpty(s) && s.Contains("."))
            {
                if ((chgtdKey >= '0' && chgtdKey <= '9') || (char)chgtdKey == 0x02)
                {
                    e.Handled = false;
                    return;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
            // Before any '.', digits, a single '.' and 0x02 are accepted.
            if ((chgtdKey >= '0' && chgtdKey <= '9') || (char)chgtdKey == '.' || (char)chgtdKey == 0x02)
            {
                e.Handled = false;
            }
            else
                e.Handled = true;
        }

        //Loading All Controls for the Bom...
        void BomLoadControls()
        {
            // BomTest must run first: it fills alCtrl with the controls and artxt with their
            // captions, both used below.
            BomTest();
            bool bIsOther = false;
            UInt16 iIndex = 0;
            int iRow = 1, iTbgInd = 1;
            tabPage = new TabItem();
            tabPage.Name = "tabPageGeneral";
            tabPage.Padding = new Thickness(3);
            tabPage.Header = "General";
            svr = new ScrollViewer();
            svr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            svr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            tabGrd = new Grid();
            // Uses the same 13-column, two-row grid as the master tabs: captions at columns 1, 5
            // and 9, inputs at 3, 7 and 11.
            for (int iIter = 1; iIter <= 13; iIter++)
            {
                colDef = new ColumnDefinition();
                if (iIter % 2 == 1)
                    colDef.Width = new GridLength(5);
                else
                {
                    if (iIter % 2 == 0 && iIter % 4 == 0)
                        colDef.Width = new GridLength(130, GridUnitType.Star);
                    else
                        colDef.Width = new GridLength(100, GridUnitType.Star);
                }
                tabGrd.ColumnDefinitions.Add(colDef);
            }
            for (int iIter = 0; iIter < 2; iIter++)
            {
                rowDef = new RowDefinition();
                if (iIter % 2 == 0)
                    rowDef.Height = new GridLength(5);
                else
                {
                    rowDef.Height = new GridLength(40, GridUnitType.Star);
                    rowDef.MaxHeight = 40;
                }
                tabGrd.RowDefinitions.Add(rowDef);
            }
            svr.Content = tabGrd;
            tabPage.Content = svr;
            iTbgInd = 1;
            iRow = 1;
            tabMasterControl.Items.Add(tabPage);
            // Iterates over the array copy of alCtrl, so the controls are placed in the order
            // BomTest created them.
            object[] ar = (CtrlInfo[])alCtrl.ToArray(typeof(CtrlInfo));
            foreach (CtrlInfo ctrl in ar)
            {
                // The 14 fixed fields (indexes 0 to 13) go on "General". From index 14, the server
                // extras go on a single "Others" tab; bIsOther stops a second tab from being made.
                if (iIndex > 13 && !bIsOther)
                {
                    bIsOther = true;
                    tabPage = new TabItem();
                    tabPage.Name = "tabPageOther";
                    tabPage.Padding = new Thickness(3);
                    tabPage.Header = "Others";
                    svr = new ScrollViewer();
                    svr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    svr.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    tabGrd = new Grid();
                    for (int iIter = 1; iIter <= 13; iIter++)
                    {
                        colDef = new ColumnDefinition();
                        if (iIter % 2 == 1)
                            colDef.Width = new GridLength(5);
                        else
                        {
                            if (iIter % 2 == 0 && iIter % 4 == 0)
                                colDef.Width = new GridLength(130, GridUnitType.Star);
                            else
                                colDef.Width = new GridLength(100, GridUnitType.Star);
                        }
                        tabGrd.ColumnDefinitions.Add(colDef);
                    }
                    for (int iIter = 0; iIter < 2; iIter++)
                    {
                        rowDef = new RowDefinition();
                        if (iIter % 2 == 0)
                            rowDef.Height = new GridLength(5);
                        else
                        {
                            rowDef.Height = new GridLength(40, GridUnitType.Star);
                            rowDef.MaxHeight = 40;
                        }
                        tabGrd.RowDefinitions.Add(rowDef);
                    }
                    svr.Content = tabGrd;
                    tabPage.Content = svr;
                    iTbgInd = 1;
                    iRow = 1;
                    tabMasterControl.Items.Add(tabPage);
                }

                // Wraps after three fields per row, as in MasterLoadControls: iTbgInd runs 1, 5,
                // 9, then 13 starts row iRow + 2.
                if (iTbgInd >= 11)
                {
                    MakeRows();
                    iTbgInd = 1;
                    iRow += 2;
                }
                Label lblColDes = new Label();
                TextBlock tblHdr = new TextBlock();
                // Needs artxt to hold a caption for every alCtrl entry. BomTest appends one for
                // each extra it adds.
                tblHdr.Text = artxt[iIndex];
                tblHdr.TextWrapping = TextWrapping.Wrap;
                lblColDes.Content = tblHdr;
                lblColDes.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetColumn(lblColDes, iTbgInd);
                Grid.SetRow(lblColDes, iRow);
                // Addin Captions of Control in Web to Control Panel....
                tabGrd.Children.Add(lblColDes);

                // The input goes two columns right of its caption, and the following += 2 moves on
                // to the next caption column.
                iTbgInd += 2;
                Control ctrl1 = ctrl.Ctrl;
                ctrl1.MaxHeight = 25;
                Grid.SetColumn(ctrl1, iTbgInd);
                Grid.SetRow(ctrl1, iRow);
                // Adding Controls in Web to Control Panel....
                tabGrd.Children.Add(ctrl1);
                iTbgInd += 2;
                iIndex++;
            }
        }

        //Temp Methods to Mask the Sql...
        void BomTest()
        {
            arlbl = new Label[10];
            for (int i = 0; i < arlbl.Length; i++)
            {
                arlbl[i] = new Label();
            }
            // The 14 captions match, in order, the 14 fixed CtrlInfo entries added below.
            artxt = new string[]{"Name", "VariantName", "Code", "Description", "Default", "Type", 
                            "FromDate", "ToDate", "Size", "ChangeNo", "ChangeDate", "ChangeDescription", 
                            "Version", "Authoriszed"};
            // A new list is made on each call, so the controls from an earlier call are not
            // carried over.
            alCtrl = new ArrayList();
            CtrlInfo c = null;

            c = new CtrlInfo();
            TextBox txtName = new TextBox();
            txtName.Name = "txt" + artxt[0];
            c.Ctrl = txtName;
            c.iCtrlType = 0;
            c.iDataType = (UInt16)DataType.String;
            // The "x." prefix marks fixed BOM columns, "z." the variant name and "y." the server
            // extras. The value is appended right after the "=".
            c.szName = "x.szName=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtVarName = new TextBox();
            txtVarName.Name = "txt" + artxt[1];
            c.Ctrl = txtVarName;
            c.iCtrlType = 0;
            c.iDataType = (UInt16)DataType.String;
            // GotoBomSearch checks for this exact text to add the exclusion of 'Default' variants.
            c.szName = "z.szName=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtCode = new TextBox();
            txtCode.Name = "txt" + artxt[2];
            c.Ctrl = txtCode;
            c.iCtrlType = 0;
            c.iDataType = (UInt16)DataType.String;
            c.szName = "x.szCode=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtDesc = new TextBox();
            txtDesc.Name = "txt" + artxt[3];
            c.Ctrl = txtDesc;
            c.iCtrlType = 0;
            c.iDataType = (UInt16)DataType.String;
            c.szName = "x.szDesc=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            CheckBox chkDef = new CheckBox();
            chkDef.Name = "chk" + artxt[4];
            chkDef.Content = "";
            c.Ctrl = chkDef;
            c.iCtrlType = 2;
            c.iDataType = (UInt16)DataType.Bool;
            c.szName = "x.bitDefault=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            ComboBox cmbType = new ComboBox();
            cmbType.Name = "cmb" + artxt[5];
            string[] szDisp ={ "Production", "Assembly", "Engineering", "Universa", 
                            "Plant Maintenance", "Sales & Distribution" };
            foreach (string val in szDisp)
            {
                cmbType.Items.Add(val);
            }
            c.Ctrl = cmbType;
            c.iCtrlType = 1;
            // Data type 0 is passed on to ValueforQry, which leaves the value unchanged unless 0
            // matches one of its DataType cases. The value is the index of the selected item.
            c.iDataType = 0;
            c.szName = "x.iType=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            DatePicker dtpFrm = new DatePicker();
            dtpFrm.Name = "dtp" + artxt[6];
            dtpFrm.SelectedDateFormat = DatePickerFormat.Short;
            // Round-trips today's date through short-date text, giving today at midnight.
            dtpFrm.SelectedDate = Convert.ToDateTime(DateTime.Today.ToShortDateString());
            c.Ctrl = dtpFrm;
            c.iCtrlType = 3;
            // The picker's value is sent as midnight ticks. Data type 2 only decides whether
            // ValueforQry quotes it.
            c.iDataType = 2;
            c.szName = "x.dtFrom=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            DatePicker dtpTo = new DatePicker();
            dtpTo.Name = "dtp" + artxt[7];
            dtpTo.SelectedDateFormat = DatePickerFormat.Short;
            dtpTo.SelectedDate = Convert.ToDateTime(DateTime.Today.ToShortDateString());
            c.Ctrl = dtpTo;
            c.iCtrlType = 3;
            c.iDataType = 2;
            c.szName = "x.dtTo=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtSize = new TextBox();
            txtSize.Name = "txt" + artxt[8];
            // Size, change number and version get the digit-only key filter.
            txtSize.PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
            c.Ctrl = txtSize;
            c.iCtrlType = 0;
            c.iDataType = 0;
            c.szName = "x.iSize=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtChNo = new TextBox();
            txtChNo.Name = "txt" + artxt[9];
            txtChNo.PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
            c.Ctrl = txtChNo;
            c.iCtrlType = 0;
            c.iDataType = 0;
            c.szName = "x.iChangeNo=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            DatePicker dptChng = new DatePicker();
            dptChng.Name = "dtp" + artxt[10];
            dptChng.SelectedDateFormat = DatePickerFormat.Short;
            dptChng.SelectedDate = Convert.ToDateTime(DateTime.Today.ToShortDateString());
            c.Ctrl = dptChng;
            c.iCtrlType = 3;
            c.iDataType = 2;
            c.szName = "x.dtChange=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtChDes = new TextBox();
            txtChDes.Name = "txt" + artxt[11];
            c.Ctrl = txtChDes;
            c.iCtrlType = 0;
            c.iDataType = (UInt16)DataType.String;
            c.szName = "x.szChangeDesc=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            TextBox txtVers = new TextBox();
            txtVers.Name = "txt" + artxt[12];
            txtVers.PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
            c.Ctrl = txtVers;
            c.iCtrlType = 0;
            c.iDataType = 0;
            c.szName = "x.iVersion=";
            alCtrl.Add(c);

            c = new CtrlInfo();
            CheckBox chkAuthorized = new CheckBox();
            chkAuthorized.Name = "chk" + artxt[13];
            chkAuthorized.Content = "";
            c.Ctrl = chkAuthorized;
            c.iCtrlType = 2;
            c.iDataType = (UInt16)DataType.Bool;
            c.szName = "x.bAuthorized=";
            alCtrl.Add(c);

            /*Adding Other Controls Information...*/
            BomExtra[] arr = GetDataFromServer();
            foreach (BomExtra ctrl in arr)
            {
                // Only extras marked IsHeader become search fields. Others are skipped.
                if (ctrl.IsHeader)
                {
                    c = new CtrlInfo();
                    c.iCtrlType = (UInt16)ctrl.CotrolType;
                    c.iDataType = (UInt16)ctrl.DataType;
                    // The column is "y." + FieldName + "Co" + "=", for example "y.ColorCo=" for
                    // FieldName "Color".
                    c.szName = "y." + GenColName(ctrl.FieldName) + "=";
                    String szDName = ctrl.FieldName;
                    // Grows artxt by one for each extra added, so it stays index-parallel with
                    // alCtrl.
                    Array.Resize(ref artxt, artxt.Length + 1);
                    artxt.SetValue(szDName, artxt.Length - 1);
                    Control cr = null;
                    switch (ctrl.CotrolType)
                    {
                        case 0:
                            {
                                cr = new TextBox();
                                cr.Name = "txt" + szDName;
                                // For extras, data type 0 gets the digit-only filter, 1 the
                                // decimal filter, and other types no key filter.
                                if (ctrl.DataType == 0)
                                    ((TextBox)cr).PreviewTextInput += new TextCompositionEventHandler(IntKeyInput);
                                else if (ctrl.DataType == 1)
                                    ((TextBox)cr).PreviewTextInput += new TextCompositionEventHandler(doubleKeyInput);
                                break;
                            }
                        case 1:
                            {
                                cr = new ComboBox();
                                cr.Name = "cmb" + szDName;
                                // Extra combo items are separated by ';', unlike the ',' used for
                                // master combos.
                                string[] arrComboFields = ctrl.Values.Split(';');
                                foreach (string szField in arrComboFields)
                                    ((ComboBox)cr).Items.Add(szField);
                                break;
                            }
                        case 2:
                            {
                                cr = new CheckBox();
                                cr.Name = "chk" + szDName;
                                break;
                            }
                        case 3:
                            {
                                cr = new DatePicker();
                                cr.Name = "dtp" + szDName;
                                ((DatePicker)cr).SelectedDateFormat = DatePickerFormat.Short;
                                ((DatePicker)cr).SelectedDate = Convert.ToDateTime(DateTime.Today.ToShortDateString());
                                break;
                            }
                    }
                    c.Ctrl = cr;
                    alCtrl.Add(c);
                }
            }
        }

        //For Converting Value To Query Specific...
        void ValueforQry(UInt16 index, ref string sNm)
        {
            // Formats sNm in place by data type. Types not listed leave it unchanged.
            switch (index)
            {
                case (int)DataType.Int:
                case (int)DataType.Double:
                case (int)DataType.Xml:
                case (int)DataType.Bool:
                    double dNum;
                    // For numeric-like types, text that parses as an invariant-culture float stays
                    // bare: "42" stays 42, while "abc" becomes 'abc'. A null value is left null.
                    if (sNm != null && !double.TryParse(sNm, NumberStyles.Float, CultureInfo.InvariantCulture, out dNum))
                        sNm = "'" + sNm.Replace("'", "''") + "'";
                    break;
                case (int)DataType.String:
                case (int)DataType.Text:
                case (int)DataType.FLOB:
                    // String-like values are always quoted, with apostrophes doubled: it's becomes
                    // 'it''s'. A null becomes '' because concatenating with null gives an empty
                    // string.
                    if (sNm != null)
                        sNm = sNm.Replace("'", "''");
                    sNm = "'" + sNm + "'";
                    break;
            }
        }

        //Changing Selection of the controls based upon the Search Type...
        void Search_Shown(object sender, EventArgs e)
        {
            // Gives keyboard focus to the first field in the BOM and master modes. It is guarded
            // by the null check, since alCtrl is filled only by BomTest.
            switch (iType)
            {
                case 0: //BomInfo Search...
                case 3: //MasterInfo Search...
                    if (alCtrl != null)
                        ((CtrlInfo)alCtrl[0]).Ctrl.Focus();
                    break;
                case 2: //Work Shift Form...
                case 1: //Std Time Estimation...
                    break;
            }
        }

        //Generate Resultant Col Name...
        string GenColName(string strFldName)
        {
            // The trimmed copy is not kept, so the name is returned exactly as passed in, with
            // "Co" added: "Color" gives "ColorCo".
            string str = strFldName;
            str.Trim();
            return (str + "Co");
        }

        //Retrive Data from Server...
        BomExtra[] GetDataFromServer()
        {
            BomExtra[] arrExtrPanel = null;
            try
            {
                // Asks the server for the extra BOM field definitions. BomTest iterates the array
                // without checking it for null.
                arrExtrPanel = (BomExtra[])GlobalPref.CallServeRequest(CommonMethods.BomExtra);
            }
            catch (Exception exC)
            {
                // On failure, returns a single entry whose FieldName carries the error message, so
                // callers always get an array.
                arrExtrPanel = new BomExtra[] { new BomExtra { FieldName = exC.Message } };
            }
            return arrExtrPanel;
        }
    }
}
