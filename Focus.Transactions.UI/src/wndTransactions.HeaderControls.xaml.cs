/*
 * Builds the transaction window's header area from the voucher field definitions in m_arrFields,
 * creating a label and an input control for each visible field and laying them out on tabbed
 * grids. Fields with no group name go onto the first, pre-existing tab. Each distinct group name
 * gets a new tab whose grid has a nine-column layout, and on every grid the fields fill a left
 * slot and then a right slot before moving two grid rows down. Every built field is recorded in
 * m_lstHeaderFields, and some positions in that list are saved into index fields for later
 * lookups. In view mode a final pass attaches system fields to the option controls of their master
 * type and groups them in m_lstInfoFields.
 */
using System;
using DataType = Focus.Common.DataStructs.DataType;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.UI;
using Focus.Pos.BusinessObjects;
using System.Threading;
using Timer = System.Timers.Timer;
using Focus.Export;
using Focus.TranSettings.UI;
using Focus.Masters.DataStructs;
using System.Windows.Interop;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region CreateHeaderControls

        /// <summary>
        /// Reads m_arrFields, tbHeader, dtDate and several voucher settings, and writes
        /// m_lstHeaderFields, m_lstInfoFields, the header index fields and flags such as
        /// m_bUpdateFA and m_bHeaderIssues. tbHeader must already hold a tab at index 0 whose
        /// content is a ScrollViewer wrapping a Grid, because the layout loop casts item 0 that way
        /// just as it does the tabs created here.
        /// </summary>
        private void CreateHeaderControls()
        {
            DateTime DefaultDate = new FDateTime().NowFDateTime(CalendarType.Gregorian);
            int defaultlongdate = (int)new FDateTime().NowLong(CalendarType.Gregorian);

            VWVoucherFields[] arrHeaderFields = null;
            List<string> lstGroups = null;

            // The lists are emptied before they are refilled, so the indexes later taken from
            // m_lstHeaderFields.Count start counting from zero.
            m_lstHeaderFields.Clear();
            m_lstInfoFields.Clear();
            m_lstBillwiseData.Clear();

            #region Create Visible Controls
            // Only fields not flagged hidden take part in the layout, and every later step,
            // including the view-mode pass, works from this filtered array.
            if (m_arrFields != null)
                arrHeaderFields = m_arrFields.Where(x => x.bHidden == false).ToArray();
            else
            {
                // With no field definitions there is nothing to lay out, so a warning goes to the
                // status bar and the method returns with the lists just cleared and no controls
                // created.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("ErrorLoadingHeader"), "");
                return;
            }

            // if multiple tabs are there
            lstGroups = new List<string>();
            // The empty entry stands for the default tab, so lstGroups[i] and tbHeader.Items[i]
            // refer to the same tab. Group names found below are appended in the order they first
            // appear.
            lstGroups.Add("");  // tab default
            for (int i = 1; i < arrHeaderFields.Length; i++)
            {
                // A tab is created only the first time a non-empty group name is seen, so all
                // fields that share a group name land on one tab.
                if (!string.IsNullOrEmpty(arrHeaderFields[i].sGroupName) && lstGroups.Where(x => x == arrHeaderFields[i].sGroupName).ToArray().Length == 0)
                {
                    // new group
                    lstGroups.Add(arrHeaderFields[i].sGroupName);
                    TabItem tbi = new TabItem();
                    ScrollViewer sc = new ScrollViewer();
                    Grid gr = new Grid();
                    // The columns are a margin, the left label, a gap, the left control, two gaps,
                    // the right label, a gap and the right control. Labels go into columns 1 and 6
                    // and controls into 3 and 8, which is why the placement code maps label column
                    // 1 to control column 3 and label column 6 to control column 8.
                    ColumnDefinition coldef = new ColumnDefinition(); coldef.Width = new GridLength(12d); //0
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(150, GridUnitType.Star); coldef.MinWidth = 100; coldef.MaxWidth = 150; //1
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(17d); coldef.MaxWidth = 25; // 2
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(200, GridUnitType.Star); coldef.MinWidth = 120; coldef.MaxWidth = 200; //3
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(0, GridUnitType.Star); coldef.MinWidth = 25; coldef.MaxWidth = 25; //4
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(25d); //5
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(150, GridUnitType.Star); coldef.MinWidth = 100; coldef.MaxWidth = 150; //6
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(17d); coldef.MaxWidth = 25; //7
                    gr.ColumnDefinitions.Add(coldef);
                    coldef = new ColumnDefinition(); coldef.Width = new GridLength(200, GridUnitType.Star); coldef.MinWidth = 120; coldef.MaxWidth = 200; //8
                    gr.ColumnDefinitions.Add(coldef);
                    // A new grid starts with a 3-unit top margin, an auto-height content row at
                    // index 1 and a 5-unit spacer. The layout loop appends further content/spacer
                    // pairs, so content sits on odd row indices and moving to the next line means
                    // adding 2 to the row.
                    RowDefinition rowdef = new RowDefinition(); rowdef.Height = new GridLength(3d);
                    gr.RowDefinitions.Add(rowdef);
                    rowdef = new RowDefinition(); rowdef.Height = new GridLength(0, GridUnitType.Auto);
                    gr.RowDefinitions.Add(rowdef);
                    rowdef = new RowDefinition(); rowdef.Height = new GridLength(5d);
                    gr.RowDefinitions.Add(rowdef);
                    tbi.Header = arrHeaderFields[i].sGroupName;
                    sc.Content = gr;
                    tbi.Content = sc;
                    // Tabs are added in the same order as lstGroups, which keeps the two indexable
                    // side by side in the layout loop.
                    tbHeader.Items.Add(tbi);
                }
            }

            // The focus handler for the shared dtDate control is attached here regardless of
            // whether the date is placed. Its LostKeyboardFocus handler is attached only when the
            // date is actually laid out.
            dtDate.GotFocus += new RoutedEventHandler(dtpGeneric_GotFocus);
            for (int iTab = 0; iTab < lstGroups.Count; iTab++)
            {
                // This relies on each tab's content being a ScrollViewer that holds a Grid. That
                // holds for the tabs built above and is required of the pre-existing default tab.
                Grid gr = (Grid)((ScrollViewer)((TabItem)tbHeader.Items[iTab]).Content).Content;
                // The default tab takes every field with no group name. Every other tab takes
                // only the fields of its own group.
                VWVoucherFields[] arrGeneric = arrHeaderFields.Where(x => iTab == 0 ? string.IsNullOrEmpty(x.sGroupName) : x.sGroupName == lstGroups[iTab]).ToArray();
                // Fields with an id of at least 128 in this tab's group are counted here only to
                // size the grid. They also belong to arrGeneric and are built there like any other
                // field.
                VWVoucherFields[] arrPiecework = arrHeaderFields.Where(x => x.iFieldId >= 128 && x.sGroupName == lstGroups[iTab]).ToArray();
                Label lbl;
                bool bDate = false;
                // The built-in date is used only on the default tab, and only when that tab's
                // second field has id 2. That field is then shown through the existing dtDate
                // control instead of a new one.
                if (iTab == 0 && arrGeneric.Length >= 2)
                {
                    bDate = arrGeneric[1].iFieldId == 2;
                }
                #region tab
                int iRows = 0;
                for (int i = 0; i < arrPiecework.Length; i++)
                {
                    // Each counted field adds its column span times its row span, with a zero or
                    // negative span counted as 1. Example: a field spanning 2 columns and 3 rows
                    // plus a plain field gives 2×3 + 1×1 = 7.
                    iRows += (arrPiecework[i].iColSpan > 0 ? arrPiecework[i].iColSpan : 1) * (arrPiecework[i].iRowSpan > 0 ? arrPiecework[i].iRowSpan : 1);
                }

                // Adds ceil(iRows/2) − 1 + 15 pairs of an auto content row and a 5-unit spacer,
                // which is spare room that the trim after the field loop removes again. With iRows
                // = 7 that is 4 − 1 + 15 = 18 pairs, or 36 rows. With no counted fields it is 0 −
                // 1 + 15 = 14 pairs.
                for (int i = (Convert.ToInt32(Math.Ceiling(iRows / 2.0) - 1) + 15); i > 0; i--)
                {
                    RowDefinition rowdef = new RowDefinition(); rowdef.Height = new GridLength(0, GridUnitType.Auto);
                    gr.RowDefinitions.Add(rowdef);
                    rowdef = new RowDefinition(); rowdef.Height = new GridLength(5d);
                    gr.RowDefinitions.Add(rowdef);
                }

                if (bDate)
                {
                    // The read-only setting of the date field decides whether dtDate can be
                    // edited.
                    dtDate.IsEnabled = !arrGeneric[1].bReadOnly;
                    lbl = new Label();
                    // The date label goes into the right label column of row 1. View mode shows
                    // the field's caption, and edit mode shows the localized "Date" text.
                    lbl.Content = m_bView ? arrGeneric[1].sCaption : GlobalPref.GetResourceValueResx("Date");
                    Grid.SetRow(lbl, 1); Grid.SetColumn(lbl, 6);
                    gr.Children.Add(lbl);
                    // A definition is made up here with the Date generic id, the name "Date" and
                    // the Date data type, so the date becomes the first entry of m_lstHeaderFields
                    // whenever bDate holds. Code reading that list then finds it like any other
                    // header field.
                    m_lstHeaderFields.Add(new HeaderFieldProperties(new VWVoucherFields { iFieldId = Convert.ToInt16(GenericFields.Date), sFieldName = "Date", iDataTypeId = Convert.ToByte(MasterDataType.Date) }, dtDate, lbl));
                    Grid.SetRow(dtDate, 1); Grid.SetColumn(dtDate, 8);
                    gr.Children.Add(dtDate);
                    dtDate.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(dtpGeneric_LostKeyboardFocus);
                }
                // Records grid cells already covered by a multi-row text box. ID is the content
                // row and Tag is the control column (3 or 8). Later fields check this list so they
                // are not placed on top of that box.
                List<IdNamePair> lstUsedButton = new List<IdNamePair>();
                int iField = 0, iCol = 0, row = 0;
                int defcol = 0;
                // The preference is read only for sales-type vouchers, choosing the customer or
                // supplier setting by m_bInwardsDoc. Otherwise defcol stays 0, which no master
                // option can match, because master mode requires a master type id above 0.
                if (m_bSalesType)
                    defcol = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Brand, (m_bInwardsDoc ? BrandPreferences.DefaultCustomerShowInvetoryMaster : BrandPreferences.DefaultSupplierShowInvetoryMaster));
                // The default tab skips its first field, or its first two when the date took index
                // 1, and starts on row 3 because row 1 holds the date. Other tabs start at their
                // first field on row 1. iCol 1 means the left slot and 6 the right slot.
                iField = (iTab == 0 ? (bDate ? 2 : 1) : 0);
                row = (iTab == 0 ? 3 : 1);
                iCol = 1;
                while (iField < arrGeneric.Length)
                {
                    // A Func field builds nothing and only sets m_bUpdateFA. A skipped field adds
                    // no entry to m_lstHeaderFields and does not advance the row or column, so the
                    // next field takes the same slot.
                    if (arrGeneric[iField].iFieldId == (int)VTFIELDID.Func)
                    {
                        m_bUpdateFA = true;
                        iField++;
                        continue;
                    }
                    // A letter-of-credit field is laid out only when m_bLCInInf is set.
                    if (!m_bLCInInf && arrGeneric[iField].iFieldId == (int)VTFIELDID.LC)
                    {
                        iField++;
                        continue;
                    }
                    if (FConvert.IsItTransfer(m_iVoucherType) && arrGeneric[iField].iMasterTypeId == GlobalPref.Pref.InvTag &&
                        (arrGeneric[iField].iFieldId & (int)ExtraFieldType.ExtraInfo) == 0 && arrGeneric[iField].iFieldId != (int)VTFIELDID.FromBinId && arrGeneric[iField].iFieldId != (int)VTFIELDID.ToBinId)      // don't create Lable/Control for normal only extra info create
                    {
                        iField++;
                        continue;
                    }

                    // m_bHeaderIssues is only ever set here, never cleared, so it keeps any
                    // earlier value when no to-bin field is present.
                    if (arrGeneric[iField].iFieldId == (int)VTFIELDID.ToBinId)
                        m_bHeaderIssues = true;

                    lbl = new Label();
                    // The caption is chosen in order. First, a "~InvTag~" placeholder is replaced
                    // by the name of the first inventory-tag master; for example, "Select
                    // ~InvTag~" with that master named X becomes "Select X". Next, a caption of
                    // exactly "~FATag~" becomes the first FA-tag master's name. Next, in edit
                    // mode, a normal Option field with a master type above 1 shows that master's
                    // name. Otherwise the caption is used in view mode or for extra-info fields,
                    // and the localized text for sFieldName is used in all other cases.
                    if (arrGeneric[iField].sCaption.Contains("~InvTag~") && GlobalPref.Pref.InvTag > 0)
                        lbl.Content = arrGeneric[iField].sCaption.Replace("~InvTag~", GlobalPref.Masters.Where(x => x.DataType == DataType.InvTags).ToArray()[0].Name);
                    else if (arrGeneric[iField].sCaption == "~FATag~")
                        lbl.Content = GlobalPref.Masters.Where(x => x.DataType == DataType.FATags).ToArray()[0].Name;
                    else if (!m_bView && (arrGeneric[iField].iFieldId & (int)ExtraFieldType.ExtraInfo) == 0 && arrGeneric[iField].iDataTypeId == Convert.ToInt32(MasterDataType.Option) && arrGeneric[iField].iMasterTypeId > 1)
                        lbl.Content = GlobalPref.Masters.Where(x => x.ID == arrGeneric[iField].iMasterTypeId).ToArray()[0].Name;
                    else
                        lbl.Content = m_bView ? arrGeneric[iField].sCaption : (((arrGeneric[iField].iFieldId & (int)ExtraFieldType.ExtraInfo) > 0) ? arrGeneric[iField].sCaption : GlobalPref.GetResourceValueResx(arrGeneric[iField].sFieldName));

                    // The label name is the field name run through GetValidName with a "lbl"
                    // prefix, so labels can be found by name.
                    lbl.Name = "lbl" + FConvert.GetValidName(arrGeneric[iField].sFieldName);
                    try
                    {
                        // The label font comes from a serialized FontClass. A FontWeight of 1
                        // gives bold and anything else regular. A FontStyle of 1 gives italic, 2
                        // gives oblique, and anything else normal.
                        if (arrGeneric[iField].biFont != null && arrGeneric[iField].biFont.Length > 0)
                        {
                            FontClass fc = FConvert.ByteArrayToObject(arrGeneric[iField].biFont) as FontClass;
                            if (fc != null)
                            {
                                lbl.FontFamily = new FontFamily(fc.FontFamily);
                                lbl.FontSize = fc.FontSize;
                                lbl.FontWeight = (fc.FontWeight == 1 ? FontWeights.Bold : FontWeights.Regular);
                                lbl.FontStyle = (fc.FontStyle == 1 ? FontStyles.Italic : (fc.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal));
                                lbl.Foreground = new SolidColorBrush { Color = FControls.generalMethods.ConvertToColor(fc.Foreground) };
                                lbl.Background = new SolidColorBrush { Color = FControls.generalMethods.ConvertToColor(fc.Background) };
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    lbl.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                    // A field spanning columns needs a whole line, so if the current slot is the
                    // right one, the field moves to the left slot of the next line. Example: after
                    // a field at (5,1) the slot is (5,6), so a two-column field starts at (7,1).
                    if (arrGeneric[iField].iColSpan > 1 && iCol != 1)
                    {
                        row += 2;
                        iCol = 1;
                    }
                    // A single pass over the covered cells. If the control cell of the current
                    // slot (iCol + 2 gives 3 or 8) is covered on this row, a column-spanning field
                    // moves down a line, a left-slot field moves right, and a right-slot field
                    // goes to the next line's left slot. A column-spanning field that starts on
                    // the left also moves down when the right control cell of the row is covered.
                    // Example: a text box spanning 3 rows at (3,1) covers (5,3) and (7,3), so a
                    // field arriving at (5,1) moves to (5,6).
                    for (int i = 0; i < lstUsedButton.Count; i++)
                    {
                        if (lstUsedButton[i].ID == row && Convert.ToInt32(lstUsedButton[i].Tag) == (iCol + 2))
                        {
                            if (arrGeneric[iField].iColSpan > 1)
                            {
                                row += 2;
                            }
                            else if (iCol == 1)
                                iCol = 6;
                            else
                            {
                                iCol = 1;
                                row += 2;
                            }
                        }
                        else if (lstUsedButton[i].ID == row && iCol == 1 && arrGeneric[iField].iColSpan > 1 && Convert.ToInt32(lstUsedButton[i].Tag) == 8)
                        {
                            row += 2;
                        }
                    }
                    Grid.SetRow(lbl, arrGeneric[iField].bHidden ? 0 : row); Grid.SetColumn(lbl, arrGeneric[iField].bHidden ? 0 : iCol);
                    gr.Children.Add(lbl);
                    // Each case creates one control, sets its name, its enabled state from
                    // bReadOnly and its visibility, hooks shared generic handlers, and adds it to
                    // gr last. The entry stored after the switch depends on it being the last
                    // child. The control column is 3 for the left slot and 8 for the right slot.
                    switch (arrGeneric[iField].iDataTypeId)
                    {
                        #region set up controls
                        case (int)MasterDataType.Document:
                        case (int)MasterDataType.Image:
                            FDocumentControl dc = new FDocumentControl();

                            dc.Name = arrGeneric[iField].sFieldName;
                            // The same control serves both data types, and IsDocument tells it
                            // which one it holds: true for Document and false for Image.
                            dc.IsDocument = (arrGeneric[iField].iDataTypeId == Convert.ToInt32(MasterDataType.Document) ? true : false);
                            dc.IsEnabled = !arrGeneric[iField].bReadOnly;
                            dc.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            dc.ToolTip = arrGeneric[iField].sToolTip;
                            dc.onDocumentChanged += new FControls.DocumentChanged(DcGeneric_onDocumentChanged);

                            Grid.SetRow(dc, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(dc, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(dc);
                            break;
                        case (int)MasterDataType.DateTime:
                            // A date-time picker with a fixed day/month/year hour:minute:second
                            // display format. bClearDate decides whether it may stay blank.
                            FDateTimePicker dtp = new FDateTimePicker();
                            dtp.BlankDate = arrGeneric[iField].bClearDate;
                            dtp.Name = arrGeneric[iField].sFieldName;
                            dtp.IsEnabled = !arrGeneric[iField].bReadOnly;
                            dtp.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            dtp.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            dtp.ToolTip = arrGeneric[iField].sToolTip;
                            dtp.DateFormat = enDateFormat.MonthYearDay;
                            dtp.CustomFormat = "dd/MM/yyyy HH:mm:ss";
                            Grid.SetRow(dtp, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(dtp, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(dtp);
                            dtp.GotFocus += new RoutedEventHandler(dtpGeneric_GotFocus);
                            dtp.LostFocus += new RoutedEventHandler(dtpGeneric_LostFocus);
                            break;
                        case (int)MasterDataType.Boolean:
                            // The check box shows the caption itself, so it takes the label column
                            // and the separate label is removed from the grid. The label is still
                            // stored with the field's entry after the switch.
                            CheckBox chk = new CheckBox();
                            chk.Margin = new Thickness(5, 0, 0, 0);
                            chk.Name = arrGeneric[iField].sFieldName;
                            chk.Content = m_bView ? arrGeneric[iField].sCaption : (((arrGeneric[iField].iFieldId & (int)ExtraFieldType.ExtraInfo) > 0) ? arrGeneric[iField].sCaption : GlobalPref.GetResourceValueResx(arrGeneric[iField].sFieldName));
                            chk.IsEnabled = !arrGeneric[iField].bReadOnly;
                            chk.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            chk.Checked += new RoutedEventHandler(chkGeneric_Checked);
                            chk.Unchecked += new RoutedEventHandler(chkGeneric_Unchecked);
                            chk.GotFocus += new RoutedEventHandler(chkGeneric_GotFocus);
                            chk.LostFocus += new RoutedEventHandler(chkGeneric_LostFocus);
                            Grid.SetRow(chk, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(chk, arrGeneric[iField].bHidden ? 0 : iCol);
                            gr.Children.Remove(lbl);
                            gr.Children.Add(chk);
                            break;
                        case (int)MasterDataType.Date:
                            FDateTimePicker dtGeneric = new FDateTimePicker();
                            dtGeneric.Name = FConvert.GetValidName(arrGeneric[iField].sFieldName);
                            dtGeneric.IsEnabled = !arrGeneric[iField].bReadOnly;
                            dtGeneric.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            dtGeneric.BlankDate = arrGeneric[iField].bClearDate;
                            // The picker starts at date value 0 until a value is loaded into it.
                            dtGeneric.Date = 0;
                            dtGeneric.GotFocus += new RoutedEventHandler(dtpGeneric_GotFocus);
                            dtGeneric.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(dtpGeneric_LostKeyboardFocus);
                            dtGeneric.LostFocus += new RoutedEventHandler(dtpGeneric_LostFocus);
                            Grid.SetRow(dtGeneric, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(dtGeneric, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(dtGeneric);
                            // m_lstHeaderFields.Count before this field's entry is added is the
                            // index that entry will get at the end of this pass. The field name is
                            // compared to "ilrdate" and "lrdate" without regard to case.
                            if (arrGeneric[iField].sFieldName.ToLower() == "ilrdate" || arrGeneric[iField].sFieldName.ToLower() == "lrdate")
                            {
                                m_iLRDate = Convert.ToInt16(m_lstHeaderFields.Count);
                            }
                            else if (arrGeneric[iField].iFieldId == (int)VTFIELDID.DueDate)
                            {
                                m_iHeaderDueDateIndex = Convert.ToInt16(m_lstHeaderFields.Count);
                            }
                            break;
                        case (int)MasterDataType.Time:
                            // A time picker aligned to the top of its cell. No handlers are
                            // attached to it here.
                            FTimePickerControl tmClock = new FTimePickerControl();
                            tmClock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            tmClock.Name = arrGeneric[iField].sFieldName;
                            tmClock.IsEnabled = !arrGeneric[iField].bReadOnly;
                            tmClock.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            Grid.SetRow(tmClock, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(tmClock, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(tmClock);
                            break;
                        case (int)MasterDataType.Option:
                            FOptionControl ocOption = new FOptionControl();
                            ocOption.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            ocOption.Name = FConvert.GetValidName(arrGeneric[iField].sFieldName);
                            ocOption.Leave += new OptionEventHandler(optGeneric_Leave);
                            ocOption.GotFocus += new RoutedEventHandler(optGeneric_GotFocus);

                            // A positive master type id makes this a master picker. Otherwise it
                            // is a table picker configured by field id below.
                            if (arrGeneric[iField].iMasterTypeId > 0)
                            {
                                // When this master type equals the preferred default column, it is
                                // remembered in m_iPricebookTag.
                                if (arrGeneric[iField].iMasterTypeId == defcol)
                                    m_iPricebookTag = defcol;
                                ocOption.OptionType = OptionControlType.Master;
                                ocOption.MasterTypeId = arrGeneric[iField].iMasterTypeId;
                                ocOption.IsMandatory = arrGeneric[iField].bMandatory;
                                ocOption.AccTypes = arrGeneric[iField].AccTypes;
                                ocOption.CheckClosing = true;
                                ocOption.SelectExactMatch = true;
                                ocOption.MasterEditing += new FControls.FOptionControl.MasterEditEventHandler(optGeneric_MasterEditing);
                                ocOption.MasterReportOpening += new FControls.FOptionControl.MasterReportEventHandler(optGeneric_MasterReportOpening);
                                // The label's Tag carries the master type id, the field's Tag
                                // converted to an integer string (null when there is none) and the
                                // option control. The label becomes bold and clickable, so its
                                // mouse handlers can reach the master behind it.
                                lbl.Tag = new IdNamePair(arrGeneric[iField].iMasterTypeId, arrGeneric[iField].Tag == null ? null : Convert.ToInt32(arrGeneric[iField].Tag).ToString(), ocOption);
                                lbl.MouseLeftButtonDown += new MouseButtonEventHandler(lblGeneric_MouseLeftButtonDown);
                                lbl.MouseEnter += new MouseEventHandler(lblGeneric_MouseEnter);
                                lbl.MouseLeave += new MouseEventHandler(lblGeneric_MouseLeave);
                                lbl.FontWeight = FontWeights.Bold;

                                // Restriction is switched off for the to-bin field, and for
                                // extra-info fields when the MarkExtraInfoFieldsMandatory
                                // preference is above 0.
                                if (arrGeneric[iField].iFieldId == (int)VTFIELDID.ToBinId)
                                    ocOption.UseRestriction = false;
                                else if ((arrGeneric[iField].iFieldId & (int)ExtraFieldType.ExtraInfo) > 0 && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Voucher, VoucherPreferences.MarkExtraInfoFieldsMandatory) > 0)
                                {
                                    ocOption.UseRestriction = false;
                                }
                                if (arrGeneric[iField].iMasterTypeId == (int)MasterTypes.Account)
                                {
                                    // For accounts, the NoOverwriting flag also switches
                                    // restriction off. MandatoryFields is then overwritten with a
                                    // fixed comma-separated list, followed by each account
                                    // dependency master name that is non-empty and does not end in
                                    // "__".
                                    if ((m_objVoucherSettings.Misc.MiscFlag & (ulong)VTMMiscFlag.NoOverwriting) > 0)
                                        ocOption.UseRestriction = false;
                                    ocOption.MandatoryFields = "iCreditDays,fCreditLimit,iPaymentTerms,iAccountTypeId,iDefaultCurrency,sCode";
                                    if (m_objVoucherSettings.Documents.AccountDepandencyMaster != null)
                                    {
                                        for (int j = 0; j < m_objVoucherSettings.Documents.AccountDepandencyMaster.Length; j++)
                                        {
                                            if (!string.IsNullOrEmpty(m_objVoucherSettings.Documents.AccountDepandencyMaster[j].Name) && !m_objVoucherSettings.Documents.AccountDepandencyMaster[j].Name.EndsWith("__"))
                                                ocOption.MandatoryFields += string.Format(",{0}", m_objVoucherSettings.Documents.AccountDepandencyMaster[j].Name);
                                        }
                                    }
                                    // With PostVAT on, the field with id 4 also requests
                                    // ReverseCharge and TRN.
                                    if (m_objVoucherSettings.Misc.PostVAT && arrGeneric[iField].iFieldId == 4)
                                    {
                                        ocOption.MandatoryFields += ",ReverseCharge,TRN";
                                    }

                                    // The account filter is set only when the field defines one.
                                    if (!string.IsNullOrEmpty(arrGeneric[iField].sFilterCondition))
                                        ocOption.Filter = arrGeneric[iField].sFilterCondition;
                                }
                                else
                                {
                                    // For Other Master Options For Master Other Master Types which Can be Child of it
                                    if (m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length > 0)
                                    {
                                        // Only the first VoucherMasters entry's dependent list is
                                        // consulted. A dependent is added when its Tag equals this
                                        // master type, its ID is positive and its name does not
                                        // end in "__". A name is skipped if the list already
                                        // contains that text.
                                        IdNamePair[] arrDependent = m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster;
                                        if (arrDependent != null && arrDependent.Length > 0)
                                        {
                                            for (int j = 0; j < arrDependent.Length; j++)
                                            {
                                                if ((int)arrDependent[j].Tag == arrGeneric[iField].iMasterTypeId && arrDependent[j].ID > 0 && !arrDependent[j].Name.EndsWith("__"))
                                                {
                                                    if (string.IsNullOrEmpty(ocOption.MandatoryFields))
                                                        ocOption.MandatoryFields = arrDependent[j].Name;
                                                    else if (!ocOption.MandatoryFields.Contains(arrDependent[j].Name))
                                                        ocOption.MandatoryFields += string.Format(",{0}", arrDependent[j].Name);
                                                }
                                            }
                                        }
                                    }
                                    // Making a dependency of FA on Currency
                                    if (arrGeneric[iField].iMasterTypeId == GlobalPref.Pref.FATag)
                                    {
                                        // FA-tag fields also request iCurrencyId, once. When
                                        // GlobalPref.Country is "OMN" and PostVAT is on,
                                        // iVATDate_Val is appended as well.
                                        if (string.IsNullOrEmpty(ocOption.MandatoryFields))
                                            ocOption.MandatoryFields = "iCurrencyId";
                                        else if (!ocOption.MandatoryFields.Contains("iCurrencyId"))
                                            ocOption.MandatoryFields += ",iCurrencyId";
                                        if (GlobalPref.Country == "OMN" && m_objVoucherSettings.Misc.PostVAT)
                                            ocOption.MandatoryFields += ",iVATDate_Val";
                                    }
                                    if (arrGeneric[iField].iMasterTypeId == GlobalPref.Pref.InvTag)
                                    {
                                        // Inventory-tag fields always request bDontMaintainBin,
                                        // either as the first name or appended after a comma.
                                        if (ocOption.MandatoryFields == string.Empty)
                                            ocOption.MandatoryFields = "bDontMaintainBin";
                                        else
                                            ocOption.MandatoryFields += ",bDontMaintainBin";

                                        // The module bits are read from
                                        // Application.Current.Properties["ModulesImplemented"].
                                        // When the PTS or CRM bit is set, the to-bin field also
                                        // requests iDefaultShippingFloor.
                                        if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)Modules.PTS) > 0 || (Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)Modules.CRM) > 0)
                                        {
                                            if (arrGeneric[iField].iFieldId == (int)VTFIELDID.ToBinId)
                                                ocOption.MandatoryFields += ",iDefaultShippingFloor";
                                        }
                                        // Only the class bits of the voucher type are compared, so
                                        // every production-order variant also requests
                                        // iDefaultreceivingFloor.
                                        if ((m_iVoucherType & (int)VoucherClasses.ClassMask) == (int)VoucherClasses.ProductionOrder)
                                            ocOption.MandatoryFields += ",iDefaultreceivingFloor";
                                    }
                                    // No OverWrite
                                    if ((m_objVoucherSettings.Misc.MiscFlag & (ulong)VTMMiscFlag.NoOverwritingMasters) > 0)
                                        ocOption.UseRestriction = false;
                                }
                            }
                            else
                            {
                                // Table pickers are configured by field id. An id with no case
                                // below leaves the table view, columns and filter unset.
                                ocOption.OptionType = OptionControlType.Table;
                                switch ((VTFIELDID)arrGeneric[iField].iFieldId)
                                {
                                    case VTFIELDID.Currency:    // Currency
                                        ocOption.IsMandatory = true;
                                        ocOption.TableView = "vCore_CurrencyExchange";
                                        ocOption.PrimaryColumn = "iCurrencyId";
                                        ocOption.DisplayColumn = "sCurrencyCode";
                                        ocOption.MandatoryFields = "fExchangeRate,iNoOfDecimals,fGeneralRoundOff,iRoundingType";
                                        // For base currency m_iBaseCurrency, the inner query finds
                                        // each currency's latest effective date not after the
                                        // header date. Joining back keeps just that rate row per
                                        // currency. The date is dtDate's value at build time and
                                        // is formatted into the string once.
                                        ocOption.Filter = string.Format(@"vCore_CurrencyExchange a
                                                                    join
                                                                    (
                                                                        select  iBaseCurrencyId, iCurrencyId iCurrId, MAX(iEffectiveDate) iDate from vCore_CurrencyExchange
                                                                        where iBaseCurrencyId = {0} and iEffectiveDate <= {1}
                                                                        group by iBaseCurrencyId, iCurrencyId
                                                                    )curr
                                                                    on a.iBaseCurrencyId = curr.iBaseCurrencyId and a.iCurrencyId = curr.iCurrId and a.iEffectiveDate = curr.iDate"
                                                                     , m_iBaseCurrency, (new FDateTime(new Date(dtDate.Date, GlobalPref.CalType), GlobalPref.CalType)).Value);
                                        break;
                                    case VTFIELDID.LC:  // Letter Of Credit
                                        ocOption.TableView = "mCore_LetterOfCredit";
                                        ocOption.PrimaryColumn = "iLetterOfCreditId";
                                        ocOption.DisplayColumn = "sLCNumber";
                                        // There are three filter forms: sales orders, other sales
                                        // documents, and non-sales documents. The transaction type
                                        // is 1 when m_bInwardsDoc is set and 0 otherwise, and the
                                        // expiry date must not be before dtDate's date.
                                        ocOption.Filter = FConvert.IsItSales(m_iVoucherType) ?
                                                                    (FConvert.IsItOrder(m_iVoucherType) ? string.Format("iStatusID=4 and iTransactionType={0} and iExpiryDate >= {1}", (m_bInwardsDoc? 1 : 0), dtDate.Date) : string.Format("iStatusID not in (2,5) and iTransactionType={0} and iExpiryDate >= {1}", (m_bInwardsDoc ? 1 : 0), dtDate.Date))
                                                                    : string.Format("iStatusID not in (2,5) and iExpiryDate >= {0}", dtDate.Date);
                                        break;
                                    case VTFIELDID.Terms:   // Payment Terms
                                        ocOption.TableView = "mCore_PaymentTerms";
                                        ocOption.PrimaryColumn = "iPaymentTermId";
                                        ocOption.DisplayColumn = "sPaymentCode";
                                        ocOption.MandatoryFields = "iDueDateType,iDueDateValue";
                                        ocOption.Filter = "bMarkDeleted=0";
                                        // When m_iPickCreditDaysFrom is 1, the terms picker is
                                        // enabled only if the PickCreditDaysFromAccuntMaster
                                        // preference equals 1. The read-only step below never
                                        // re-enables it.
                                        if (m_iPickCreditDaysFrom == 1)
                                            ocOption.IsEnabled = (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.CompanyOperations, CompanyOperationsPreferences.PickCreditDaysFromAccuntMaster) == 1);
                                        break;
                                    case VTFIELDID.ProdOrderNo:      // ProdOrderNo
                                        // The view name ends with the year id of the current
                                        // company, so each year reads its own production orders.
                                        ocOption.TableView = "vMrp_ProdOrder_" + FConvert.GetYearId(GlobalPref.iCompId);
                                        ocOption.PrimaryColumn = "iProdOrderId";
                                        ocOption.DisplayColumn = "sProdOrderNo";
                                        ocOption.MandatoryFields = "fQuantity,iDueDate,iItem,iVariantId";
                                        // The whole voucher type, not its class bits, is compared
                                        // with ProductionReceiving to choose between the two
                                        // order-status ranges.
                                        if (m_iVoucherType == (int)VoucherClasses.ProductionReceiving)
                                            ocOption.Filter = "iOrderStatus BETWEEN 3 AND 4";
                                        else
                                            ocOption.Filter = "iOrderStatus BETWEEN 2 AND 3";
                                        ocOption.IsMandatory = arrGeneric[iField].bMandatory;
                                        ocOption.UseLong = true;
                                        break;
                                    case VTFIELDID.ProcessId:     // ProcessId
                                        ocOption.TableView = "vMRP_Process_" + FConvert.GetYearId(GlobalPref.iCompId);
                                        ocOption.PrimaryColumn = "iProcessId";
                                        ocOption.DisplayColumn = "sProcessName";
                                        ocOption.IsMandatory = arrGeneric[iField].bMandatory;
                                        ocOption.UseLong = false;
                                        break;
                                }
                            }

                            // Read-only is applied only to a picker that is still enabled, so a
                            // picker disabled above stays disabled. Records-class vouchers disable
                            // every option picker.
                            if (ocOption.IsEnabled)
                                ocOption.IsEnabled = !arrGeneric[iField].bReadOnly;
                            if ((m_iVoucherType & (int)VoucherClasses.ClassMask) == ((int)VoucherClasses.Records))
                                ocOption.IsEnabled = false;

                            ocOption.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            ocOption.SelectedIDChanged += new OptionEventHandler(optGeneric_SelectedIDChanged);
                            Grid.SetRow(ocOption, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(ocOption, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(ocOption);
                            break;
                        case (int)MasterDataType.Combobox:
                            IdNamePair[] arrCombo = null;
                            FComboBox cmbGeneric = new FComboBox();
                            cmbGeneric.Name = arrGeneric[iField].sFieldName;
                            cmbGeneric.IsEnabled = !arrGeneric[iField].bReadOnly;
                            cmbGeneric.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            if (arrGeneric[iField].iFieldId == (int)VTFIELDID.ExpiryDays)
                            {
                                // Expiry-days fields get two fixed items with ids 0 and 1. This is
                                // the only combo box here that gets a SelectionChanged handler.
                                arrCombo = new IdNamePair[2] { new IdNamePair(0, GlobalPref.GetResourceValueResx("Issues")), new IdNamePair(1, GlobalPref.GetResourceValueResx("Receipts")) };
                                cmbGeneric.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(CmbGeneric_SelectionChanged);
                            }
                            else
                            {
                                // sDefaultValue holds "id,name" pairs. Example: "1,Red,2,Blue"
                                // gives two items, and "1,A,2" gives one item because the unpaired
                                // last part is ignored. Pairs with an empty id are skipped and
                                // leave empty slots at the end of the array.
                                string[] arr = arrGeneric[iField].sDefaultValue.Split(new char[] { ',' });
                                arrCombo = new IdNamePair[arr.Length / 2];
                                for (int j = 0, k = 0; j + 1 < arr.Length; j += 2)
                                {
                                    if (arr[j].Length > 0)
                                        arrCombo[k++] = new IdNamePair(Convert.ToInt32(arr[j]), arr[j + 1]);
                                }
                            }
                            cmbGeneric.IsMandatory = arrGeneric[iField].bMandatory;
                            cmbGeneric.ItemsSource = arrCombo;
                            // Items are IdNamePair objects, so the selected value is the ID and
                            // the shown text is the Name.
                            cmbGeneric.SelectedValuePath = "ID";
                            cmbGeneric.DisplayMemberPath = "Name";
                            Grid.SetRow(cmbGeneric, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(cmbGeneric, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(cmbGeneric);
                            cmbGeneric.LostFocus += new RoutedEventHandler(cmbGeneric_LostFocus);
                            cmbGeneric.GotFocus += new RoutedEventHandler(cmbGeneric_GotFocus);
                            cmbGeneric.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(cmbGeneric_PreviewLostKeyboardFocus);
                            break;
                        case (int)MasterDataType.Array:
                            // Each comma-separated part of sDefaultValue becomes a plain string
                            // item. Example: "A,B,C" gives three items, and the selected value is
                            // the string itself.
                            string[] strCombo = arrGeneric[iField].sDefaultValue.Split(new char[] { ',' });
                            FComboBox cmbBoth = new FComboBox();
                            cmbBoth.Name = arrGeneric[iField].sFieldName;
                            cmbBoth.IsEnabled = !arrGeneric[iField].bReadOnly;
                            cmbBoth.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            cmbBoth.IsMandatory = arrGeneric[iField].bMandatory;
                            cmbBoth.ItemsSource = strCombo;
                            Grid.SetRow(cmbBoth, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(cmbBoth, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(cmbBoth);
                            cmbBoth.LostFocus += new RoutedEventHandler(cmbGeneric_LostFocus);
                            cmbBoth.GotFocus += new RoutedEventHandler(cmbGeneric_GotFocus);
                            cmbBoth.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(cmbGeneric_PreviewLostKeyboardFocus);
                            break;
                        case (int)MasterDataType.List:
                            // A table picker whose table, key column, display column and filter
                            // all come from the field's external-table settings.
                            FOptionControl txtList = new FOptionControl();
                            txtList.Name = arrGeneric[iField].sFieldName;
                            txtList.Leave += new OptionEventHandler(optGeneric_Leave);
                            txtList.GotFocus += new RoutedEventHandler(optGeneric_GotFocus);
                            txtList.OptionType = OptionControlType.Table;
                            txtList.TableView = arrGeneric[iField].sExternalTableName;
                            txtList.PrimaryColumn = arrGeneric[iField].sExternalValueMember;
                            txtList.DisplayColumn = arrGeneric[iField].sExternalDisplayMember;
                            txtList.Filter = arrGeneric[iField].sFilterCondition;
                            txtList.IsEnabled = !arrGeneric[iField].bReadOnly;
                            txtList.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                            txtList.SelectedIDChanged += new OptionEventHandler(optGeneric_SelectedIDChanged);
                            Grid.SetRow(txtList, arrGeneric[iField].bHidden ? 0 : row);
                            Grid.SetColumn(txtList, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                            gr.Children.Add(txtList);
                            break;
                        case (int)MasterDataType.Money:
                        case (int)MasterDataType.Label:
                        case (int)MasterDataType.TextMulti:
                        default:
                            // iBehaviour 1 gives a password box, 2 an option control over past
                            // header values, and 3 an auto-completing text box. Any other value
                            // gives a plain text box.
                            if (arrGeneric[iField].iBehaviour == 1)                     // Password
                            {
                                FPasswordBox pwGeneric = new FPasswordBox();
                                // A default value starting with "#" is not shown as text. Any
                                // other default value fills the box.
                                if (!arrGeneric[iField].sDefaultValue.StartsWith("#"))
                                    pwGeneric.Text = arrGeneric[iField].sDefaultValue;
                                pwGeneric.WaterMarkText = arrGeneric[iField].sBannerText;
                                pwGeneric.IsMandatory = arrGeneric[iField].bMandatory;

                                pwGeneric.ToolTip = arrGeneric[iField].sToolTip;
                                pwGeneric.Name = arrGeneric[iField].sFieldName;
                                pwGeneric.IsEnabled = !arrGeneric[iField].bReadOnly;
                                pwGeneric.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                                // System fields are disabled even when not marked read-only.
                                if ((arrGeneric[iField].iFieldId & (int)ExtraFieldType.System) > 0)
                                    pwGeneric.IsEnabled = false;

                                pwGeneric.LostFocus += new RoutedEventHandler(txtPWGeneric_LostFocus);
                                pwGeneric.GotFocus += new RoutedEventHandler(txtPWGeneric_GotFocus);
                                pwGeneric.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txtPWGeneric_PreviewLostKeyboardFocus);
                                pwGeneric.PreviewGotKeyboardFocus += new KeyboardFocusChangedEventHandler(txtPWGeneric_PreviewGotKeyboardFocus);
                                Grid.SetRow(pwGeneric, arrGeneric[iField].bHidden ? 0 : row);
                                Grid.SetColumn(pwGeneric, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                                gr.Children.Add(pwGeneric);
                            }
                            else if (arrGeneric[iField].iBehaviour == 2)                // Header
                            {
                                FOptionControl ocHeader = new FOptionControl();
                                ocHeader.Name = arrGeneric[iField].sFieldName;
                                ocHeader.OptionType = OptionControlType.Control;
                                // Suggestions come from the header data table for this voucher
                                // type and company year, shown by this field's own column. Partial
                                // matches are accepted.
                                ocHeader.TableView = string.Format("tCore_HeaderData{0}_{1}", m_iVoucherType, FConvert.GetYearId(GlobalPref.iCompId));
                                ocHeader.ToolTip = arrGeneric[iField].sToolTip;
                                ocHeader.SelectExactMatch = false;
                                ocHeader.DisplayColumn = arrGeneric[iField].sFieldName;
                                if (!arrGeneric[iField].sDefaultValue.StartsWith("#"))
                                    ocHeader.Text = arrGeneric[iField].sDefaultValue;
                                ocHeader.IsMandatory = arrGeneric[iField].bMandatory;
                                ocHeader.IsEnabled = !arrGeneric[iField].bReadOnly;
                                ocHeader.Visibility = arrGeneric[iField].bHidden ? Visibility.Hidden : Visibility.Visible;
                                if ((arrGeneric[iField].iFieldId & (int)ExtraFieldType.System) > 0)
                                    ocHeader.IsEnabled = false;
                                ocHeader.Leave += new OptionEventHandler(optGeneric_Leave);
                                Grid.SetRow(ocHeader, arrGeneric[iField].bHidden ? 0 : row);
                                Grid.SetColumn(ocHeader, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                                gr.Children.Add(ocHeader);
                            }
                            else
                            {
                                FTextBox txtGeneric = new FTextBox();
                                txtGeneric.AutoComplete = (arrGeneric[iField].iBehaviour == 3);
                                // Casing codes: 1 upper, 2 lower, 3 first letter capital, 4 each
                                // word capital. Any other value leaves the default casing.
                                if (arrGeneric[iField].iCharacterCasing != 0)
                                {
                                    switch (arrGeneric[iField].iCharacterCasing)
                                    {
                                        case 1:
                                            txtGeneric.CharacterCasing = CharacterCasing.Upper;
                                            break;
                                        case 2:
                                            txtGeneric.CharacterCasing = CharacterCasing.Lower;
                                            break;
                                        case 3:
                                            txtGeneric.FCharacterCasing = FTextBox.FCharCasing.FirstCapital;
                                            break;
                                        case 4:
                                            txtGeneric.FCharacterCasing = FTextBox.FCharCasing.WordsCapital;
                                            break;
                                    }
                                }

                                if (!arrGeneric[iField].sDefaultValue.StartsWith("#"))
                                    txtGeneric.FText = arrGeneric[iField].sDefaultValue;
                                txtGeneric.WaterMarkText = arrGeneric[iField].sBannerText;
                                txtGeneric.IsMandatory = arrGeneric[iField].bMandatory;

                                txtGeneric.ToolTip = arrGeneric[iField].sToolTip;
                                txtGeneric.Name = FConvert.GetValidName(arrGeneric[iField].sFieldName);
                                txtGeneric.IsEnabled = !arrGeneric[iField].bReadOnly;
                                txtGeneric.Visibility = arrGeneric[iField].bHidden ? Visibility.Collapsed : Visibility.Visible;
                                // Spell check is only ever turned on here, never off.
                                if (arrGeneric[iField].bSpellCheck)
                                    txtGeneric.SpellCheck.IsEnabled = arrGeneric[iField].bSpellCheck;

                                if ((arrGeneric[iField].iFieldId & (int)ExtraFieldType.System) > 0)
                                    txtGeneric.IsEnabled = false;

                                // The Numeric, Integer and Percent data types map to matching box
                                // types. Every other type, including Money, Label and multi-line
                                // text, becomes plain text.
                                txtGeneric.TextBoxType = (arrGeneric[iField].iDataTypeId == Convert.ToInt32(MasterDataType.Numeric) ? FTextBox.FTextBoxType.Numeric
                                                           : (arrGeneric[iField].iDataTypeId == Convert.ToInt32(MasterDataType.Integer) ? FTextBox.FTextBoxType.Integer
                                                           : (arrGeneric[iField].iDataTypeId == Convert.ToInt32(MasterDataType.Percent) ? FTextBox.FTextBoxType.Percentage : FTextBox.FTextBoxType.Text)));
                                if (txtGeneric.TextBoxType == FTextBox.FTextBoxType.Numeric)
                                {
                                    // Exchange-rate fields always get 10 decimals. Minimum and
                                    // maximum are applied only when non-zero, so a 0 leaves the
                                    // control's own limit in place.
                                    txtGeneric.DecimalPrecision = (arrGeneric[iField].iFieldId == (int)VTFIELDID.Exchange || arrGeneric[iField].iFieldId == (int)VTFIELDID.LocExchange) ? 10 : arrGeneric[iField].iNoDecimal;
                                    if (arrGeneric[iField].dMinimumValue != 0)
                                        txtGeneric.MinValue = arrGeneric[iField].dMinimumValue;
                                    if (arrGeneric[iField].dMaximumValue != 0)
                                        txtGeneric.MaxValue = arrGeneric[iField].dMaximumValue;
                                }
                                // The length limit is applied only to plain text. Numeric, integer
                                // and percentage boxes ignore iMaxSize.
                                if (txtGeneric.TextBoxType == FTextBox.FTextBoxType.Text)
                                    txtGeneric.MaxLength = arrGeneric[iField].iMaxSize;

                                txtGeneric.LostFocus += new RoutedEventHandler(txtGeneric_LostFocus);
                                txtGeneric.GotFocus += new RoutedEventHandler(txtGeneric_GotFocus);
                                txtGeneric.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txtGeneric_PreviewLostKeyboardFocus);
                                txtGeneric.PreviewGotKeyboardFocus += new KeyboardFocusChangedEventHandler(txtGeneric_PreviewGotKeyboardFocus);

                                Grid.SetRow(txtGeneric, arrGeneric[iField].bHidden ? 0 : row); Grid.SetColumn(txtGeneric, arrGeneric[iField].bHidden ? 0 : (iCol == 1 ? 3 : 8));
                                // A column span stretches the box over columns 3–8. Setting iCol
                                // to 6 and stepping the row back 2 sets up the end-of-loop step,
                                // so the next field starts on the following line. Example at row
                                // 5: row becomes 3, then 5 in the branch below, then 7 at the end
                                // of the loop.
                                if (arrGeneric[iField].iColSpan > 1 || arrGeneric[iField].iRowSpan > 1)
                                {
                                    if (arrGeneric[iField].iColSpan > 1)
                                    {
                                        Grid.SetColumnSpan(txtGeneric, 6);
                                        iCol = 6;
                                        row = row - 2;
                                    }
                                    if (arrGeneric[iField].iRowSpan > 1)
                                    {
                                        // A row span of n covers 2n − 1 grid rows, including the
                                        // spacers between them. Example: n = 3 covers 5 rows at 5
                                        // × 24 = 120 units high. Scroll bit 0x01 enables the
                                        // horizontal bar and bit 0x02 the vertical bar.
                                        txtGeneric.Height = ((arrGeneric[iField].iRowSpan * 2) - 1) * 24;
                                        txtGeneric.AcceptsReturn = true;
                                        txtGeneric.TextWrapping = arrGeneric[iField].bWordWrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
                                        txtGeneric.HorizontalScrollBarVisibility = (arrGeneric[iField].iScrollBar & 0x01) > 0 ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
                                        txtGeneric.VerticalScrollBarVisibility = (arrGeneric[iField].iScrollBar & 0x02) > 0 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
                                        Grid.SetRowSpan(txtGeneric, (arrGeneric[iField].iRowSpan * 2) - 1);

                                        if (arrGeneric[iField].iColSpan <= 1)
                                        {
                                            // A single-column box records the content rows it
                                            // covers below its own line, in its own control
                                            // column. Example: at row 3 in the right slot with n =
                                            // 3 it adds (5,8) and (7,8). The row is not advanced,
                                            // so the other slot of those lines stays usable.
                                            for (int j = 0, k = 0; j < arrGeneric[iField].iRowSpan - 1; j++, k += 2)
                                            {
                                                lstUsedButton.Add(new IdNamePair { ID = (row + 2) + k, Tag = (iCol == 1 ? 3 : 8) });
                                            }
                                        }
                                        else
                                        {
                                            // A box spanning both columns and rows owns whole
                                            // lines, so the row moves past it. Example: start row
                                            // 3, n = 3 gives 1, then 7, then 9 after the
                                            // end-of-loop step, and the box covers rows 3–7.
                                            row += arrGeneric[iField].iRowSpan * 2;
                                        }
                                    }
                                    else
                                    {
                                        row += 2;
                                    }
                                }

                                gr.Children.Add(txtGeneric);
                                // These indexes use the same Count-before-Add rule as the date
                                // indexes, so they point at this field's entry.
                                if (arrGeneric[iField].iFieldId == (int)VTFIELDID.Exchange)
                                {
                                    m_iHeaderExchangeIndex = m_lstHeaderFields.Count;
                                }
                                else if (arrGeneric[iField].iFieldId == (int)VTFIELDID.LocExchange)
                                {
                                    m_iHeaderLocExchangeIndex = m_lstHeaderFields.Count;
                                }
                            }
                            break;
                    }
                        #endregion
                    // The last child of gr is the control just created, or the check box for
                    // Boolean fields. The label is always stored with it, even when it was removed
                    // from the grid.
                    m_lstHeaderFields.Add(new HeaderFieldProperties(arrGeneric[iField], gr.Children[gr.Children.Count - 1], lbl));
                    if (!arrGeneric[iField].bHidden)
                    {
                        // Slots alternate left and right, and the row advances only after the
                        // right slot. Example: (3,1) → (3,6) → (5,1).
                        iCol = iCol == 1 ? 6 : 1;
                        if (iCol == 1)
                        {
                            row += 2;
                        }
                    }
                    iField++;
                }

                // If the last field spans rows, the rows it covers are kept. This assumes the tab
                // has at least one field, since iField − 1 indexes the array.
                if (arrGeneric[iField - 1].iRowSpan > 1)
                    row += arrGeneric[iField - 1].iRowSpan * 2 - 1;
                // Removes every row after index row. Example: row 9 in a grid of 40 rows removes
                // 30 rows starting at index 10, leaving rows 0–9.
                gr.RowDefinitions.RemoveRange(row + 1, gr.RowDefinitions.Count - row - 1);
                #endregion
            }

            #endregion

            // The second row of grdScreen gets a fixed height of 120 units for the header area
            // once all tabs are built.
            grdScreen.RowDefinitions[1].Height = new GridLength(120);
            // View mode only: each system field is linked to the option control of its master, and
            // its formula is added to that control's requested fields.
            if (m_bView)
            {
                for (int i = 0; i < arrHeaderFields.Length; i++)
                {
                    // Only fields with the System bit that are not Option fields are linked.
                    if ((arrHeaderFields[i].iFieldId & (int)ExtraFieldType.System) == 0 || arrHeaderFields[i].iDataTypeId == Convert.ToInt32(MasterDataType.Option))
                        continue;
                    int iGridCol;
                    int iMaster = arrHeaderFields[i].iMasterTypeId;
                    iGridCol = 0;
                    // For a non-account master, the owner is the first header entry with the same
                    // master type and the Option data type. For accounts, it is the entry with the
                    // Account field id. If nothing matches, iGridCol stays 0.
                    if (iMaster != (int)MasterTypes.Account)
                    {
                        for (int j = 0; j < m_lstHeaderFields.Count; j++)
                        {
                            if (m_lstHeaderFields[j].MasterTypeId == iMaster && m_lstHeaderFields[j].DataTypeId == Convert.ToInt32(MasterDataType.Option))
                            {
                                iGridCol = j;
                                break;
                            }
                        }
                    }
                    else if (iMaster == (int)MasterTypes.Account)
                    {
                        for (int j = 0; j < m_lstHeaderFields.Count; j++)
                        {
                            if (m_lstHeaderFields[j].FieldId == (int)VTFIELDID.Account)
                            {
                                iGridCol = j;
                                break;
                            }
                        }
                    }

                    // The formula is added only if it is not already one of the comma-separated
                    // names. The owner entry's control is cast to FOptionControl.
                    if (string.IsNullOrEmpty(((FOptionControl)m_lstHeaderFields[iGridCol].Control).MandatoryFields))
                        ((FOptionControl)m_lstHeaderFields[iGridCol].Control).MandatoryFields = arrHeaderFields[i].sFormula;
                    else if ((((FOptionControl)m_lstHeaderFields[iGridCol].Control).MandatoryFields.Split(new char[] { ',' })).Where(x => x == arrHeaderFields[i].sFormula).ToArray().Length == 0)
                        ((FOptionControl)m_lstHeaderFields[iGridCol].Control).MandatoryFields += "," + arrHeaderFields[i].sFormula;

                    // Info fields are grouped per owning control index. Each one records i − 1
                    // together with the field's formula.
                    InfoColumns[] arrCol = m_lstInfoFields.Where(x => x.ColId == iGridCol).ToArray();
                    if (arrCol.Length > 0)
                    {
                        arrCol[0].InfoFields.Add(new IdNamePair(i - 1, arrHeaderFields[i].sFormula));
                        for (int j = 0; j < m_lstInfoFields.Count; j++)
                        {
                            if (m_lstInfoFields[j].ColId == iGridCol)
                            {
                                // The updated entry is written back at its matching position, so
                                // the list holds the change whether InfoColumns entries are copied
                                // or shared.
                                m_lstInfoFields[j] = arrCol[0];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The first info field of a control starts a new group. This relies on
                        // InfoFields being an empty list right after construction.
                        InfoColumns icNew = new InfoColumns();
                        icNew.ColId = iGridCol;
                        icNew.InfoFields.Add(new IdNamePair(i - 1, arrHeaderFields[i].sFormula));
                        m_lstInfoFields.Add(icNew);
                    }
                }
            }
        }

        #endregion
    }
}
