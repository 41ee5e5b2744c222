/*
 * Searches option values on the server for the text typed in txtSerch, shows the hits in
 * lstSearcItem and returns the chosen row's ID through MasterId. The caller must set OptVals
 * before the window loads, since loading, searching and sorting all read it. LoadData fills the
 * search settings and fetches raw rows into arrVal, and SetData sorts and parses those rows into
 * OptionSearhData items. Clicking a column header re-sorts the same rows without asking the server
 * again. Enter runs the search from the text box and acts as OK elsewhere.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using System;
using System.Windows.Input;

namespace FControls.OptionControl
{
    /// <summary>
    /// Interaction logic for wndSearchPopup.xaml
    /// </summary>
    public partial class wndSearchPopup : FPopupWindow
    {
        #region Properties
        public OptionValues OptVals
        {
            get { return m_optVals; }
            set { m_optVals = value; }
        }

        public int MasterId
        {
            get { return m_iMasterId; }
            set { m_iMasterId = value; }
        }
        #endregion

        private int m_iMasterId;
        private OptionValues m_optVals;
        private string m_strSearch;

        #region CTOR
        public wndSearchPopup()
        {
            InitializeComponent();
            txtSerch.Focus();
            // Items show their Name and yield their ID as the selected value.
            lstSearcItem.DisplayMemberPath = "Name";
            lstSearcItem.SelectedValuePath = "ID";
        }

        public wndSearchPopup(string strSearch)
        {
            InitializeComponent();
            txtSerch.Focus();
            lstSearcItem.DisplayMemberPath = "Name";
            lstSearcItem.SelectedValuePath = "ID";
            // Kept for the Loaded handler, which runs it as the first search.
            this.m_strSearch = strSearch;
            
        }
        #endregion

        #region Events
        private void txtSerch_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, OK does nothing and the window stays open.
            if (lstSearcItem.SelectedItems.Count > 0)
            {
                OptionSearhData itm = lstSearcItem.SelectedItem as OptionSearhData;
                MasterId = itm.ID;
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Index of the tab-separated field used to sort arrVal, taken from the clicked header's
        /// Tag.
        /// </summary>
        private byte m_iColInd = 1;//Default First Column In Sorting
        private bool m_bDesc = false;
        /// <summary>
        /// Raw rows from the last server search, kept so header clicks can re-sort without a new
        /// request.
        /// </summary>
        private string[] arrVal;

        void lvUsersColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader clmnHeader = sender as GridViewColumnHeader;

            // Clicking the current sort column flips the order, and clicking another column sorts
            // it ascending. Example: with column 1 ascending, a click on 1 gives descending,
            // another click on 1 gives ascending, and a click on 2 gives column 2 ascending.
            m_bDesc = (m_iColInd == Convert.ToByte(clmnHeader.Tag) && !m_bDesc);

            m_iColInd = Convert.ToByte(clmnHeader.Tag);

            SetData();
        }    
        #endregion

        #region Methods
        public void LoadData()
        {            
            lstSearcItem.Items.Clear();
            // An empty box leaves the list cleared and makes no request.
            if (!string.IsNullOrEmpty(txtSerch.Text))
            {
                if (m_optVals.optType == OptionControlType.Grid || m_optVals.optType == OptionControlType.Report)
                {
                    // For Grid and Report types the text gets a '#' prefix when Search All is
                    // checked and '$' otherwise, and it is matched over name, code and alias.
                    m_optVals.SearchOn = (chkSearchAll.IsChecked == true ? "#" : "$") + txtSerch.Text;

                    m_optVals.OptFields = new OptionFlds[3];
                    m_optVals.OptFields[0] = new OptionFlds("sName", "Name");
                    m_optVals.OptFields[1] = new OptionFlds("sCode", "Code");
                    m_optVals.OptFields[2] = new OptionFlds("sAlias", "Alias");
                }
                else
                {
                    m_optVals.SearchOn = txtSerch.Text;
                }
                m_optVals.Limit = 100;

                arrVal = GlobalPref.CallServeRequest(CommonMethods.GetOptionValueData, m_optVals, GlobalPref.LanguageId, GlobalPref.AlternateLanguageId, GlobalPref.AlternateLanguageId) as string[];
                SetData();
            }
        }

        public void SetData()
        {
            int iCountSearch = 0;
            string[] arrStr;
            int iLimit = m_optVals.Limit;
            OptionSearhData itmSearch = null;
            lstSearcItem.Items.Clear();
            m_optVals.Limit = iLimit;

            List<OptionFlds> lstOptFlds = new List<OptionFlds>();
            // AddRange throws if OptFields is null, so for types other than Grid and Report the
            // caller's OptVals must already carry fields.
            lstOptFlds.AddRange(m_optVals.OptFields);
            m_optVals.OptFields = lstOptFlds.ToArray();
            
            if(arrVal != null && arrVal.Length >= 1)
            {
                if (m_bDesc)
                {
                    // Sorting compares the field as text, so '10' sorts before '9'.
                    arrVal = (from p in arrVal orderby p.Split('\t')[m_iColInd] descending select p).ToArray();
                }
                else
                {
                    arrVal = (from p in arrVal orderby p.Split('\t')[m_iColInd] select p).ToArray();
                }
                for (iCountSearch = 0; iCountSearch < arrVal.Length; iCountSearch++)
                {
                    string strItem = arrVal[iCountSearch];
                    {
                        itmSearch = new OptionSearhData();
                        // Each row is split into ID, Name, Code and Alias in that order, and ID
                        // must parse as an integer.
                        arrStr = strItem.Split(FConvert.SPLIT_CHAR);
                        itmSearch.ID = Convert.ToInt32(arrStr[0]);
                        itmSearch.Name = Convert.ToString(arrStr[1]);
                        itmSearch.Code = Convert.ToString(arrStr[2]);
                        itmSearch.Alias = Convert.ToString(arrStr[3]);

                        lstSearcItem.Items.Add(itmSearch);
                    }
                }
            }
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult or MasterId.
            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A search string handed to the constructor is put in the box and searched at once, as
            // if Refresh were clicked.
            if (m_strSearch != string.Empty)
            {
                txtSerch.Text = m_strSearch;
                this.btnRefresh_Click(this.btnRefresh,new RoutedEventArgs());
            }
            // The Search All prefix only applies to Grid and Report, so the checkbox is hidden for
            // Combo.
            if (m_optVals.optType == OptionControlType.Combo)
            {
                chkSearchAll.Visibility = Visibility.Hidden;
            }
        }

        private void FPopupWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs a search; anywhere else it behaves like OK.
            if (e.Key == Key.Enter)
            {
                if (txtSerch.IsKeyboardFocused == true)
                {
                    this.btnRefresh_Click(this.btnRefresh, new RoutedEventArgs());
                }
                else
                {
                    this.btnOk_Click(this.btnOk,new RoutedEventArgs());   
                }      

            }

        }
    }
}
