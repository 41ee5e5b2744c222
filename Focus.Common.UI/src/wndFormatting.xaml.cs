/*
 * A popup that edits a list of conditional formatting rules (_Format), each holding filter
 * conditions, a target column, label text, a serialized font, an optional image and two flags. The
 * caller sets Columns, which feeds both the column combo and the filter grid, and sets Conditions
 * before the window loads. On load, each rule becomes a ListBoxItem whose Tag is the rule itself.
 * m_objCondition and lstPrevSelectedItem track the rule being edited. Changing the selection, or
 * pressing OK, first validates and writes back that rule through AddFilter and GetProperties. OK
 * then rebuilds m_arrCondition from the list items and closes with DialogResult true.
 */
namespace Focus.Common.UI {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Focus.Common.DataStructs;
    using Focus.RD.DataStructs;
    using FControls;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for wndFormatting.xaml
    /// </summary>
	public partial class wndFormatting : FPopupWindow
	{
        #region Members

        /// <summary>
        /// Holds the rules given through Conditions and, after OK, the rules read back from the
        /// list items. It is created in the constructor.
        /// </summary>
        List<_Format> m_arrCondition;
        /// <summary>
        /// Id/name pairs built from Columns. They are shared with the filter grid and used by
        /// GetFieldName to turn a field id into its alias.
        /// </summary>
        IdNamePair[] m_arrFilterDataSource;
        /// <summary>
        /// The rule shown in the editors. It is replaced by the selected item's Tag on each
        /// selection and written to by btnFont_Click and GetProperties.
        /// </summary>
        _Format m_objCondition;

        /// <summary>
        /// The item whose rule was being edited before the latest selection. Empty Content is the
        /// "no previous item" marker, so the first selection does no validation.
        /// </summary>
        ListBoxItem lstPrevSelectedItem = new ListBoxItem() { Content = "" };
        #endregion

        #region Interface members

        /// <summary>
        /// The getter returns a new array copy of the list. The setter clears and refills the
        /// existing list instead of replacing it.
        /// </summary>
        public _Format[] Conditions
        {
            get { return m_arrCondition.ToArray(); }
            set
            {
                if (m_arrCondition != null)
                    m_arrCondition.Clear();
                m_arrCondition.AddRange(value);
            }
        }

        /// <summary>
        /// Write-only property. A null value is ignored and keeps the earlier columns.
        /// </summary>
        public _Column[] Columns
        {
            set
            {
                if (value != null)
                {
                    cmbSetColumn.ItemsSource = value;
                    // Each column becomes IdNamePair(FieldId, AliasName), with its data type id
                    // and SubParentId as master info, so the grid offers the same fields as the
                    // combo.
                    m_grdAdvanced.FilterDataSource = m_arrFilterDataSource = value.Select(p => new IdNamePair(p.FieldId, p.AliasName, new TranSettings.DataStructs.TranMasterInfo() { DataType = (int)p.DataTypeId, MasterType = p.SubParentId })).ToArray();
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates the working list and a blank rule, so handlers that read m_objCondition before
        /// any selection have an object to work with.
        /// </summary>
        public wndFormatting()
        {
            this.InitializeComponent();
            m_arrCondition = new List<_Format>();
            m_objCondition = new _Format();
        }

        #region Events

        /// <summary>
        /// Binds the combo by FieldId/AliasName and fills the list with one item per rule, coloured
        /// with that rule's font foreground. Every incoming rule must carry a serialized FontClass,
        /// because it is deserialized without a null check.
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            cmbSetColumn.SelectedValuePath = "FieldId";
            cmbSetColumn.DisplayMemberPath = "AliasName";

            //Load Acive Default Filters in the List control
            List<ListBoxItem> lstSource = new List<ListBoxItem>();
            for (int i = 0; i < m_arrCondition.Count; i++)
            {
                FontClass objFont = (FontClass)m_arrCondition[i].Font.ByteArrayToObject();
                System.Windows.Media.SolidColorBrush haha = new System.Windows.Media.SolidColorBrush();
                haha.Color = generalMethods.ConvertToColor(objFont.Foreground);
                // Tag keeps the rule object itself, which is why OK reads the rules back from the
                // items.
                lstSource.Add(new ListBoxItem() { Content = GetFilterString(m_arrCondition[i].Conditions), Tag = m_arrCondition[i], Foreground = haha });
            }
            lstFiltertxt.ItemsSource = lstSource.ToArray();
            lstFiltertxt.DisplayMemberPath = "Content";
        }

        /// <summary>
        /// Get Filter string from filterObject
        /// </summary>
        /// <param name="arrFilter"></param>
        /// <returns></returns>
        private string GetFilterString(_Filter[] arrFilter)
        {
            if (arrFilter != null)
            {
                m_grdAdvanced.FilterSource = arrFilter;
                string s = m_grdAdvanced.grdAdvanced.DisplayFilterText + ".";
                m_grdAdvanced.clear();
                return s;
            }
            else
                return null;
        }

        /// <summary>
        /// Searches m_arrFilterDataSource linearly for the alias of a field. If Columns was never
        /// set or the id is absent, it falls back to the id's digits, so 17 gives "17".
        /// </summary>
        private string GetFieldName(int iFieldId)
        {
            int i = 0;
            if (m_arrFilterDataSource != null)
            {
                for (i = 0; i < m_arrFilterDataSource.Length; i++)
                {
                    if (m_arrFilterDataSource[i].ID == iFieldId)
                        return m_arrFilterDataSource[i].Name;
                }
            }
            return iFieldId.ToString();
        }

        /// <summary>
        /// Takes the current selection as the item being edited and, if there is one, validates and
        /// stores it through AddFilter. A failed check leaves the window open with the error shown.
        /// Items still labelled "New" are skipped, because GetProperties replaces that label with
        /// filter text once a rule is saved.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            lstPrevSelectedItem = lstFiltertxt.SelectedItem as ListBoxItem;
            bool bRet = true;
            if (lstPrevSelectedItem != null)
                bRet = AddFilter();
            if (bRet)
            {
                m_arrCondition.Clear();
                for (int x = 0; x < lstFiltertxt.Items.Count; x++)
                {
                    if ((lstFiltertxt.Items[x] as ListBoxItem).Content.ToString() != "New")
                    {
                        m_arrCondition.Add((_Format)((lstFiltertxt.Items[x] as ListBoxItem).Tag as _Format));
                    }
                }

                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false to the caller.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// Reads the whole chosen file into memory and passes the bytes to SetImage, which shows
        /// the preview and keeps the bytes in imgPreview.Tag for GetProperties.
        /// </summary>
        private void btnBrowseImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                FileStream theFile = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                byte[] data = new byte[theFile.Length];
                // A file longer than int.MaxValue bytes makes Convert.ToInt32 throw here.
                theFile.Read(data, 0, Convert.ToInt32(theFile.Length));
                theFile.Close();
                SetImage(data);
            }
        }

        /// <summary>
        /// Opens the font dialog, pre-filled with the current rule's font when it has one. On OK,
        /// stores the selected column, the label text and the serialized font on m_objCondition,
        /// then refreshes the editors.
        /// </summary>
        private void btnFont_Click(object sender, RoutedEventArgs e)
        {
            FControls.wndFontDialog frm = new wndFontDialog();
            if (m_objCondition != null)
            {
                if (m_objCondition.Font != null)
                {
                    m_objCondition.SetColumnId = Convert.ToInt32(cmbSetColumn.SelectedValue);
                    m_objCondition.LabelText = txtFontPreview.Text;
                    frm.FontClass = (FontClass)m_objCondition.Font.ByteArrayToObject();
                }
            }
            if (frm.ShowDialog() == true)
            {
                m_objCondition.SetColumnId = Convert.ToInt32(cmbSetColumn.SelectedValue);
                m_objCondition.LabelText = txtFontPreview.Text;
                m_objCondition.Font = frm.FontClass.ObjectToByteArray();
                // SetProperties also reloads the rule's filters into the grid and resets the
                // combo, image and checkboxes from the rule.
                SetProperties();
            }
        }

        /// <summary>
        /// Validates the rule being edited: it needs a font and at least one filter row in the
        /// grid. If either is missing, the error text is shown and false is returned. On success,
        /// GetProperties copies the editors into the rule and its list item.
        /// </summary>
        private bool AddFilter()
        {
            if (m_objCondition.Font != null)
            {
                if (m_grdAdvanced.FilterSource != null && m_grdAdvanced.FilterSource.Length > 0)
                {
                    this.GetProperties();
                    return true;
                }
                else
                    return this.SetError("At least one condition should be select");
            }
            else
                return this.SetError("Must Select font");
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Decodes the bytes as a bitmap and shows it, keeping the raw bytes in imgPreview.Tag.
        /// Null input or fewer than two bytes clears only the preview image and leaves Tag as it
        /// was.
        /// </summary>
        private void SetImage(byte[] arrSourceData)
        {
            if (arrSourceData != null && arrSourceData.Length > 1)
            {
                System.Windows.Media.Imaging.BitmapImage bmi = new System.Windows.Media.Imaging.BitmapImage();
                bmi.BeginInit();
                bmi.StreamSource = new MemoryStream(arrSourceData);
                // Setting only the decode width keeps the aspect ratio and limits the memory used
                // by large images.
                bmi.DecodePixelWidth = 200;
                bmi.EndInit();
                imgPreview.Source = bmi;
                imgPreview.Tag = arrSourceData;
            }
            else
            {
                imgPreview.Source = null;
            }
        }

        /// <summary>
        /// Pushes m_objCondition into the editors. If the rule or its font is missing, it first
        /// gets a default font, so the later steps always have a FontClass to read. Any exception
        /// is reported in a message box rather than passed on.
        /// </summary>
        private void SetProperties()
        {
            try
            {
                FontClass objFontClass = null;

                if (m_objCondition == null)
                {
                    m_objCondition = new _Format();
                    m_objCondition.Conditions = new _Filter[0];
                    objFontClass = FConvert.GetDefaultFont();
                    m_objCondition.Font = objFontClass.ObjectToByteArray();
                }
                else if (m_objCondition.Font == null)
                {
                    // When the font is missing, a non-null filter list is replaced by an empty
                    // one, while a null list stays null.
                    if (m_objCondition.Conditions != null)
                        m_objCondition.Conditions = new _Filter[0];
                    objFontClass = FConvert.GetDefaultFont();
                    m_objCondition.Font = objFontClass.ObjectToByteArray();
                }
                else
                    objFontClass = (FontClass)m_objCondition.Font.ByteArrayToObject();

                cmbSetColumn.SelectedValue = m_objCondition.SetColumnId;
                txtFontPreview.Text = m_objCondition.LabelText;

                txtFontPreview.FontFamily = new System.Windows.Media.FontFamily(objFontClass.FontFamily);
                txtFontPreview.FontSize = objFontClass.FontSize;
                // FontWeight 0 maps to Normal and any other value to Bold. FontStyle 2 maps to
                // Oblique, 1 to Italic, and anything else to Normal.
                txtFontPreview.FontWeight = objFontClass.FontWeight == 0 ? FontWeights.Normal : FontWeights.Bold;
                txtFontPreview.FontStyle = objFontClass.FontStyle == 2 ? FontStyles.Oblique : objFontClass.FontStyle == 1 ? FontStyles.Italic : FontStyles.Normal;
                // Only one decoration is applied, chosen in the order baseline, overline,
                // underline, strikethrough. For example, UnderLine and StrikeThrough both set
                // gives Underline.
                txtFontPreview.TextDecorations = objFontClass.BaseLine ? TextDecorations.Baseline : objFontClass.OverLine ? TextDecorations.OverLine : objFontClass.UnderLine ? TextDecorations.Underline : objFontClass.StrikeThrough ? TextDecorations.Strikethrough : null;
                System.Windows.Media.SolidColorBrush haha = new System.Windows.Media.SolidColorBrush();
                haha.Color = generalMethods.ConvertToColor(objFontClass.Foreground);
                txtFontPreview.Foreground = haha;

                SetImage(m_objCondition.LabelImage);
                chkDoneUseAbsolute.IsChecked = m_objCondition.DontUseAbsoluteValue;
                chkApplyOnColumn.IsChecked = m_objCondition.IsApplyOnColumn;
                if (m_objCondition.Conditions != null)
                {
                    //Foreach condition of a column, adding all the filters in advancedreportfilter control
                    int i = 0;
                    _Filter objFilter = null;
                    List<_Filter> lstFilter = new List<_Filter>();
                    // Copies each filter field by field into new _Filter objects, so the grid
                    // receives copies and not the rule's own array elements.
                    for (i = 0; i < m_objCondition.Conditions.Length; i++)
                    {
                        objFilter = new _Filter();
                        objFilter.FieldId = m_objCondition.Conditions[i].FieldId;
                        objFilter.SubParentId = m_objCondition.Conditions[i].SubParentId;
                        objFilter.ParentId = m_objCondition.Conditions[i].ParentId;
                        objFilter.Operator = m_objCondition.Conditions[i].Operator;
                        objFilter.CompareWith = m_objCondition.Conditions[i].CompareWith;
                        objFilter.CompareValue = m_objCondition.Conditions[i].CompareValue;
                        objFilter.Conjuction = m_objCondition.Conditions[i].Conjuction;
                        objFilter.DataType = m_objCondition.Conditions[i].DataType;
                        lstFilter.Add(objFilter);
                    }
                    m_grdAdvanced.FilterSource = lstFilter.ToArray();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error : {0} ", ex.Message), "Set Properties");
            }
        }



        /// <summary>
        /// Copies the grid filters and the editor values back into m_objCondition, then updates the
        /// matching list item with the new filter text, the rule and its font colour. It does
        /// nothing when nothing is selected, and returns false on any exception.
        /// </summary>
        private bool GetProperties()
        {
            try
            {
                if (lstFiltertxt.SelectedItem != null)
                {
                    List<_Filter> lstFilter = new List<_Filter>();
                    _Filter objFilter = null;
                    int i = 0;
                    //Adding Grid filters to _Format object
                    for (i = 0; i < m_grdAdvanced.FilterSource.Length; i++)
                    {
                        objFilter = new _Filter();
                        objFilter.FieldId = m_grdAdvanced.FilterSource[i].FieldId;
                        objFilter.SubParentId = m_grdAdvanced.FilterSource[i].SubParentId;
                        objFilter.ParentId = m_grdAdvanced.FilterSource[i].ParentId;
                        objFilter.Operator = m_grdAdvanced.FilterSource[i].Operator;
                        objFilter.CompareWith = m_grdAdvanced.FilterSource[i].CompareWith;
                        // CompareValue is stored as text through Convert.ToString.
                        objFilter.CompareValue = Convert.ToString(m_grdAdvanced.FilterSource[i].CompareValue);
                        objFilter.Conjuction = m_grdAdvanced.FilterSource[i].Conjuction;
                        objFilter.DataType = m_grdAdvanced.FilterSource[i].DataType;
                        lstFilter.Add(objFilter);
                    }
                    m_objCondition.Conditions = lstFilter.ToArray();
                    m_objCondition.LabelText = txtFontPreview.Text;
                    m_objCondition.SetColumnId = Convert.ToInt32(cmbSetColumn.SelectedValue);
                    // For SetColumnId -2, the selected column's Formula is saved too.
                    // lstFiltertxt_SelectionChanged later reselects the combo entry by that
                    // formula rather than by id.
                    if (m_objCondition.SetColumnId == -2 && cmbSetColumn.SelectedItem != null)
                    {
                        m_objCondition.Formula = ((_Column)cmbSetColumn.SelectedItem).Formula;
                    }
                    m_objCondition.LabelImage = imgPreview.Tag == null ? null : (byte[])imgPreview.Tag;
                    m_objCondition.DontUseAbsoluteValue = chkDoneUseAbsolute.IsChecked == true;
                    m_objCondition.IsApplyOnColumn = chkApplyOnColumn.IsChecked == true;
                    // The font is already set at this point, because AddFilter checks it before
                    // calling.
                    FontClass objFont = (FontClass)m_objCondition.Font.ByteArrayToObject();
                    System.Windows.Media.SolidColorBrush haha = new System.Windows.Media.SolidColorBrush();
                    haha.Color = generalMethods.ConvertToColor(objFont.Foreground);
                    for (i = 0; i < lstFiltertxt.Items.Count; i++)
                    {
                        // Content is compared as an object reference against the previously
                        // selected item, so the item being left is updated and not the newly
                        // selected one.
                        if ((lstFiltertxt.Items[i] as ListBoxItem).Content == lstPrevSelectedItem.Content)
                        {
                            (lstFiltertxt.Items[i] as ListBoxItem).Content = m_grdAdvanced.grdAdvanced.DisplayFilterText;
                            (lstFiltertxt.Items[i] as ListBoxItem).Tag = m_objCondition;
                            (lstFiltertxt.Items[i] as ListBoxItem).Foreground = haha;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the message in txtError and returns false, so callers can return its result
        /// directly.
        /// </summary>
        private bool SetError(string sError)
        {
            this.txtError.Visibility = System.Windows.Visibility.Visible;
            this.txtError.Text = sError;
            return false;
        }

        /// <summary>
        /// Clears the grid and editors and hides the error. The rule objects and m_objCondition are
        /// left untouched.
        /// </summary>
        private void Reset()
        {
            m_grdAdvanced.clear();
            cmbSetColumn.SelectedIndex = -1;
            txtFontPreview.Text = "";
            imgPreview.Source = null;
            this.txtError.Visibility = System.Windows.Visibility.Collapsed;
            this.txtError.Text = "";
        }

        /// <summary>
        /// Before switching, the rule being left is saved through AddFilter when a previous item
        /// exists and the rule has a font or is a "New" item. If that fails, the selection is put
        /// back so the user must correct the rule first. Otherwise the newly selected rule becomes
        /// m_objCondition and is loaded into the editors.
        /// </summary>
        private void lstFiltertxt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool bRet = true;
            if (m_objCondition.Font != null || lstPrevSelectedItem.Content.ToString() == "New")
            {
                if (lstPrevSelectedItem.Content.ToString() != "")
                    bRet = this.AddFilter();
            }
            if (bRet)
            {
                grdFltrCondition.IsEnabled = true;
                this.txtError.Text = "";
                if (lstFiltertxt.SelectedItem != null)
                {
                    lstPrevSelectedItem = lstFiltertxt.SelectedItem as ListBoxItem;
                    m_objCondition = (lstFiltertxt.SelectedItem as ListBoxItem).Tag as _Format;
                    // A rule added with New has a null Font here until the font is set through
                    // btnFont, so the default preview colour is kept for it.
                    FontClass objFont = m_objCondition.Font == null ? null : (FontClass)m_objCondition.Font.ByteArrayToObject();

                    this.txtFontPreview.Foreground = System.Windows.Media.Brushes.Black;
                    if (objFont != null)
                    {
                        System.Windows.Media.SolidColorBrush haha = new System.Windows.Media.SolidColorBrush();
                        haha.Color = generalMethods.ConvertToColor(objFont.Foreground);
                        this.txtFontPreview.Foreground = haha;
                    }
                    m_grdAdvanced.clear();
                    m_grdAdvanced.FilterSource = m_objCondition.Conditions;

                    this.txtFontPreview.Text = m_objCondition.LabelText;
                    // A rule with SetColumnId -2 and a saved formula is reselected by comparing
                    // each combo item's Formula. All other rules are reselected through
                    // SelectedValue, which is FieldId.
                    if (m_objCondition.SetColumnId == -2 && !string.IsNullOrEmpty(m_objCondition.Formula))
                    {
                        for (int i = 0; i < cmbSetColumn.Items.Count; i++)
                        {
                            if (((_Column)cmbSetColumn.Items[i]).Formula == m_objCondition.Formula)
                            {
                                cmbSetColumn.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        cmbSetColumn.SelectedValue = m_objCondition.SetColumnId;
                    }
                    imgPreview.Tag = m_objCondition.LabelImage == null ? null : m_objCondition.LabelImage;
                    this.SetImage((byte[])imgPreview.Tag);
                    chkDoneUseAbsolute.IsChecked = m_objCondition.DontUseAbsoluteValue;
                    chkApplyOnColumn.IsChecked = m_objCondition.IsApplyOnColumn;
                }
            }
            else
            {
                // Resetting SelectedItem raises this handler again, this time with the restored
                // item.
                lstFiltertxt.SelectedItem = lstPrevSelectedItem;
            }
        }

        /// <summary>
        /// Appends a "New" item holding a blank rule with no font, then rebuilds ItemsSource as a
        /// new array. Assigning null first makes the list rebind to the new array.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            List<ListBoxItem> lstSource = new List<ListBoxItem>();
            if (lstFiltertxt.ItemsSource != null)
            {
                ListBoxItem[] arrLst = (ListBoxItem[])lstFiltertxt.ItemsSource;
                lstSource.AddRange(arrLst);
            }
            lstSource.Add(new ListBoxItem() { Content = "New", Tag = new _Format() });
            this.lstFiltertxt.ItemsSource = null;
            this.lstFiltertxt.ItemsSource = lstSource.ToArray();
        }

        /// <summary>
        /// Removes the selected rule from m_arrCondition and rebuilds the list without any item
        /// sharing its Tag. It then clears the editors and resets lstPrevSelectedItem to the empty
        /// marker, so the next selection does not try to save the deleted rule.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lstFiltertxt.SelectedItem != null)
            {
                m_arrCondition.Remove((_Format)((lstFiltertxt.SelectedItem as ListBoxItem).Tag as _Format));
                List<ListBoxItem> lstSource = new List<ListBoxItem>();
                ListBoxItem[] arrLst = (ListBoxItem[])lstFiltertxt.ItemsSource;

                for (int i = 0; i < arrLst.Length; i++)
                {
                    if (arrLst[i].Tag != (lstFiltertxt.SelectedItem as ListBoxItem).Tag)
                        lstSource.Add(arrLst[i]);
                }
                this.lstFiltertxt.ItemsSource = null;
                this.lstFiltertxt.ItemsSource = lstSource.ToArray();
                this.Reset();
                lstPrevSelectedItem = new ListBoxItem() { Content = "" };
            }
        }

        /// <summary>
        /// The apply-on-column checkbox is enabled only when the rule's SetColumnId is -2 or
        /// positive, or the combo's selected value is positive. A rule id of 0 with no combo
        /// selection keeps it disabled.
        /// </summary>
        private void cmbSetColumn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            chkApplyOnColumn.IsEnabled = false;
            if (m_objCondition.SetColumnId == -2 || m_objCondition.SetColumnId > 0 || (cmbSetColumn.SelectedValue != null && Convert.ToInt32(cmbSetColumn.SelectedValue) > 0))
            {
                chkApplyOnColumn.IsEnabled = true;
            }
        }
        #endregion
    }
}
