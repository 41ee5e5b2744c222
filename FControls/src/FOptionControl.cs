using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using FControls.OptionControl;

namespace FControls
{
    /// <summary>
    /// The look-up box for masters and table rows: typing in it asks the option service for the
    /// rows whose name starts with the text (GetOptionValueData, rows of ID, Name, Code, Alias and
    /// then the MandatoryFields values, split by FConvert.SPLIT_CHAR) and the chosen row becomes
    /// SelectedID / Text. F2 (or ShowSearch) opens the search window.
    /// </summary>
    public class FOptionControl : UserControl
    {
        public delegate void MasterEditEventHandler(object sender, MasterEditEventArgs e);

        public delegate void MasterReportEventHandler(object sender, MasterEditEventArgs e);

        /// <summary>
        /// How a field shows its value: NumericWithText takes the value as plain text (the field
        /// behaviour number the text box's NumericWithTextBox has).
        /// </summary>
        public enum FOptionControlType
        {
            Normal = 0,
            NumericWithText = 11,
        }

        /// <summary>
        /// Raised when Ctrl+F3 asks for the report of the selected master.
        /// </summary>
        public event MasterReportEventHandler MasterReportOpening;

        /// <summary>
        /// Raised when F3 asks to edit the selected master.
        /// </summary>
        public event MasterEditEventHandler MasterEditing;

        /// <summary>
        /// Raised when the control loses the keyboard focus.
        /// </summary>
        public event OptionEventHandler Leave;

        /// <summary>
        /// Raised when the user picks a row (from the list or the search window); setting
        /// SelectedID in code does not raise it.
        /// </summary>
        public event OptionEventHandler SelectedIDChanged;

        public ComboBox comboCtrl;

        private const int FETCH_LIMIT = 100;
        private readonly Dictionary<int, string[]> m_dicRows = new Dictionary<int, string[]>();
        private int m_iSelectedId;
        private long m_lSelectedId;
        private bool m_bLoading;
        private System.Windows.Media.Brush m_brBorder;

        public FOptionControl()
        {
            comboCtrl = new ComboBox();
            comboCtrl.IsEditable = true;
            comboCtrl.IsTextSearchEnabled = false;
            comboCtrl.DisplayMemberPath = "Name";
            comboCtrl.SelectionChanged += comboCtrl_SelectionChanged;
            comboCtrl.AddHandler(TextBox.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(comboCtrl_TextChanged));
            comboCtrl.PreviewKeyDown += comboCtrl_PreviewKeyDown;
            Content = comboCtrl;
            LostKeyboardFocus += FOptionControl_LostKeyboardFocus;
            DisplayColumn = "sName";
            PrimaryColumn = "iMasterId";
        }

        #region Properties
        public OptionControlType OptionType { get; set; }
        public int MasterTypeId { get; set; }
        public string MasterName { get; set; }
        public string TableView { get; set; }
        public string DisplayColumn { get; set; }
        public string PrimaryColumn { get; set; }
        public string Filter { get; set; }
        public GroupType IncludeGroups { get; set; }
        public bool ShowInactive { get; set; }
        public long AccTypes { get; set; }
        public bool CheckClosing { get; set; }
        public bool UseRestriction { get; set; }
        public bool UseAttribute { get; set; }
        public bool IsBarCodeMode { get; set; }
        public bool IsFGridColumn { get; set; }
        public bool LoadColumns { get; set; }

        /// <summary>
        /// A condition added to Filter for the rows offered (e.g. "a.iMasterId in (1,2)").
        /// </summary>
        public string ExtraFilter { get; set; }

        /// <summary>
        /// The group whose members are offered (0: any).
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// The groups whose members are offered (null: any).
        /// </summary>
        public int[] Groups { get; set; }

        /// <summary>
        /// The value the look-up's rows depend on (the product of a unit look-up, the tag of a
        /// tag look-up).
        /// </summary>
        public int Param { get; set; }

        /// <summary>
        /// The default unit of the product in Param (a unit look-up).
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// The id is kept as a long (SelectedIdLong).
        /// </summary>
        public bool UseLong { get; set; }

        /// <summary>
        /// A box left empty shows a red border.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Text typed and left without choosing a row selects the row of exactly that name.
        /// </summary>
        public bool SelectExactMatch { get; set; }

        /// <summary>
        /// The id selected before the current one.
        /// </summary>
        public int LastSelectedID { get; private set; }

        /// <summary>
        /// Set by the grid when a key typed in the cell opened the control, so the key starts the text.
        /// </summary>
        public bool InputKey { get; set; }

        /// <summary>
        /// The data read with a bar code (in bar-code mode); the grid reads and clears it.
        /// </summary>
        public IdValuePair[] BarCodeData { get; set; }

        /// <summary>
        /// The extra columns (joined by FConvert.SEPARATOR) whose values come with each row.
        /// </summary>
        public string MandatoryFields { get; set; }

        /// <summary>
        /// The MandatoryFields values of the selected row (string[]).
        /// </summary>
        public object MandatoryValues { get; set; }

        public int SelectedID
        {
            get { return m_iSelectedId; }
            set { Select(value); }
        }

        public long SelectedIdLong
        {
            get { return m_lSelectedId; }
            set
            {
                m_lSelectedId = value;
                if (value <= int.MaxValue)
                    Select((int)value);
            }
        }

        public string Text
        {
            get { return comboCtrl.Text; }
            set { comboCtrl.Text = value; }
        }

        /// <summary>
        /// Shows the given id and name without asking the service.
        /// </summary>
        public IdNamePair IdName
        {
            set
            {
                if (value == null)
                {
                    Clear();
                    return;
                }
                m_iSelectedId = value.ID;
                m_lSelectedId = value.ID;
                SetText(value.Name);
            }
        }
        #endregion

        #region Methods
        public void Clear()
        {
            m_bLoading = true;
            comboCtrl.ItemsSource = null;
            comboCtrl.Text = string.Empty;
            m_bLoading = false;
            m_dicRows.Clear();
            m_iSelectedId = 0;
            m_lSelectedId = 0;
            MandatoryValues = null;
        }

        /// <summary>
        /// Adds a row given as its fields (ID first, then Name, Code, Alias, mandatory values).
        /// </summary>
        public void AddlstViewItem(string[] arrValues)
        {
            AddRow(arrValues);
            ShowRows(m_dicRows.Values);
        }

        /// <summary>
        /// Opens the search window on the given text, offering the rows of the look-up narrowed by
        /// the extra condition (null: none) too.
        /// </summary>
        public void OpenSearch(string strSearch, string strExtraFilter)
        {
            comboCtrl.Text = strSearch ?? string.Empty;
            string strFilter = ExtraFilter;
            if (!string.IsNullOrEmpty(strExtraFilter))
                ExtraFilter = string.IsNullOrEmpty(strFilter) ? strExtraFilter : strFilter + " and " + strExtraFilter;
            try
            {
                ShowSearch();
            }
            finally
            {
                ExtraFilter = strFilter;
            }
        }

        public void Focus1()
        {
            comboCtrl.Focus();
        }

        /// <summary>
        /// Opens the search window; the master chosen there becomes the selection.
        /// </summary>
        public void ShowSearch()
        {
            wndSearchPopup wndSearch = new wndSearchPopup(comboCtrl.Text);
            wndSearch.OptVals = GetOptionValues(comboCtrl.Text);
            wndSearch.Owner = Window.GetWindow(this);
            if (wndSearch.ShowDialog() == true)
            {
                Select(wndSearch.MasterId);
                OnSelectedIDChanged();
            }
        }

        /// <summary>
        /// Loads the rows of the given ids ahead of time, so selecting them later needs no request.
        /// </summary>
        public void Prefetch(List<int> lstIds)
        {
            AddRows(GlobalPref.CallServeRequest(CommonMethods.GetOptionValueData, GetOptionValues(string.Empty),
                GlobalPref.LanguageId, GlobalPref.AlternateLanguageId, GlobalPref.AlternateLanguageId) as string[], lstIds);
        }

        public async Task PrefetchAsync(List<int> lstIds)
        {
            AddRows(await GlobalPref.CallServeRequestAsync(new object[] { CommonMethods.GetOptionValueData, GetOptionValues(string.Empty),
                GlobalPref.LanguageId, GlobalPref.AlternateLanguageId, GlobalPref.AlternateLanguageId }) as string[], lstIds);
        }

        /// <summary>
        /// The selected row's value of the mandatory column at the given index, or null.
        /// </summary>
        public object GetMandatoryValue(byte iIndex)
        {
            string[] arrValues = MandatoryValues as string[];
            return arrValues != null && iIndex < arrValues.Length ? arrValues[iIndex] : null;
        }

        /// <summary>
        /// The selected row's value of the named mandatory column, or null.
        /// </summary>
        public object GetMandatoryValue(string strFieldName)
        {
            if (string.IsNullOrEmpty(MandatoryFields))
                return null;
            int iIndex = Array.FindIndex(MandatoryFields.Split(FConvert.SPLIT_CHAR),
                p => string.Equals(p.Trim(), strFieldName, StringComparison.OrdinalIgnoreCase));
            return iIndex < 0 ? null : GetMandatoryValue((byte)iIndex);
        }

        private OptionValues GetOptionValues(string strSearch)
        {
            OptionValues objValues = new OptionValues();
            objValues.optType = OptionType;
            objValues.TableView = TableView;
            objValues.PrimaryFieldName = PrimaryColumn;
            objValues.DisplayFieldName = DisplayColumn;
            objValues.MasterName = MasterName;
            objValues.FilterCondition = Filter;
            objValues.ExtraFilter = ExtraFilter;
            objValues.GroupId = GroupId;
            objValues.Groups = Groups;
            objValues.Param = Param;
            objValues.IncludeGroups = IncludeGroups;
            objValues.ShowInactive = ShowInactive;
            objValues.AccTypes = AccTypes;
            objValues.CheckClosing = CheckClosing;
            objValues.SearchOn = strSearch;
            objValues.Limit = FETCH_LIMIT;
            objValues.OptFields = new OptionFlds[] { new OptionFlds("sName", "Name"), new OptionFlds("sCode", "Code"), new OptionFlds("sAlias", "Alias") };
            return objValues;
        }

        private void AddRows(string[] arrRows, List<int> lstIds)
        {
            if (arrRows == null)
                return;
            foreach (string strRow in arrRows)
            {
                string[] arrFields = strRow.Split(FConvert.SPLIT_CHAR);
                int iId;
                if (int.TryParse(arrFields[0], out iId) && (lstIds == null || lstIds.Contains(iId)))
                    AddRow(arrFields);
            }
        }

        private void AddRow(string[] arrFields)
        {
            int iId;
            if (arrFields == null || arrFields.Length == 0 || !int.TryParse(arrFields[0], out iId))
                return;
            m_dicRows[iId] = arrFields;
        }

        private void ShowRows(IEnumerable<string[]> rows)
        {
            m_bLoading = true;
            string strText = comboCtrl.Text;
            comboCtrl.ItemsSource = rows.Select(p => new IdNamePair(Convert.ToInt32(p[0]), p.Length > 1 ? p[1] : string.Empty, p)).ToList();
            comboCtrl.Text = strText;
            m_bLoading = false;
        }

        /// <summary>
        /// Selects the row of the id, asking the service for it when it is not loaded; 0 clears.
        /// </summary>
        private void Select(int iId)
        {
            if (iId != m_iSelectedId)
                LastSelectedID = m_iSelectedId;
            m_iSelectedId = iId;
            m_lSelectedId = iId;
            if (iId == 0)
            {
                MandatoryValues = null;
                SetText(string.Empty);
                return;
            }
            string[] arrFields;
            if (!m_dicRows.TryGetValue(iId, out arrFields))
            {
                Prefetch(new List<int> { iId });
                m_dicRows.TryGetValue(iId, out arrFields);
            }
            MandatoryValues = arrFields != null && arrFields.Length > 4 ? arrFields.Skip(4).ToArray() : null;
            SetText(arrFields != null && arrFields.Length > 1 ? arrFields[1] : string.Empty);
        }

        private void OnSelectedIDChanged()
        {
            if (SelectedIDChanged != null)
                SelectedIDChanged(this, new OptionArgs());
        }

        private void SetText(string strText)
        {
            m_bLoading = true;
            comboCtrl.Text = strText;
            m_bLoading = false;
        }
        #endregion

        #region Events
        private void comboCtrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bLoading || !comboCtrl.IsKeyboardFocusWithin)
                return;
            string strText = comboCtrl.Text;
            m_dicRows.Clear();
            AddRows(GlobalPref.CallServeRequest(CommonMethods.GetOptionValueData, GetOptionValues(strText),
                GlobalPref.LanguageId, GlobalPref.AlternateLanguageId, GlobalPref.AlternateLanguageId) as string[], null);
            ShowRows(m_dicRows.Values);
            comboCtrl.IsDropDownOpen = m_dicRows.Count > 0;
        }

        private void comboCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IdNamePair objItem = comboCtrl.SelectedItem as IdNamePair;
            if (m_bLoading || objItem == null)
                return;
            Select(objItem.ID);
            OnSelectedIDChanged();
        }

        private void comboCtrl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                ShowSearch();
                e.Handled = true;
            }
            else if (e.Key == Key.F3 && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                if (MasterReportOpening != null)
                    MasterReportOpening(this, new MasterEditEventArgs(MasterTypeId, m_iSelectedId, comboCtrl.Text));
                e.Handled = true;
            }
            else if (e.Key == Key.F3 && MasterEditing != null)
            {
                MasterEditing(this, new MasterEditEventArgs(MasterTypeId, m_iSelectedId, comboCtrl.Text));
                e.Handled = true;
            }
        }

        private void FOptionControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsKeyboardFocusWithin)
                return;
            string[] arrFields;
            if (SelectExactMatch && m_iSelectedId == 0 && comboCtrl.Text.Trim().Length > 0)
            {
                string[][] arrMatches = m_dicRows.Values.Where(p => p.Length > 1 && string.Equals(p[1], comboCtrl.Text.Trim(), StringComparison.OrdinalIgnoreCase)).ToArray();
                if (arrMatches.Length == 1)
                {
                    Select(Convert.ToInt32(arrMatches[0][0]));
                    OnSelectedIDChanged();
                }
            }
            if (m_brBorder == null)
                m_brBorder = BorderBrush;
            BorderBrush = IsMandatory && m_iSelectedId == 0 && m_lSelectedId == 0 ? System.Windows.Media.Brushes.Red : m_brBorder;
            // Text typed without choosing a row keeps the last selection's name.
            if (m_iSelectedId != 0 && m_dicRows.TryGetValue(m_iSelectedId, out arrFields) && arrFields.Length > 1)
                SetText(arrFields[1]);
            if (Leave != null)
                Leave(this, new OptionArgs());
        }
        #endregion
    }
}
