/*
 * Lets the user pick which voucher columns are visible, by editing the Hidden flags of the
 * ColumnDetails array passed in through VoucherFields. On load it builds one check box per column
 * with a positive Tag inside lstColumns, and each click writes the box's state back to the
 * matching column. Apply only returns with a true result, so the caller reads the changes from
 * VoucherFields. Save and Apply also sends the visible columns to the server for the current user,
 * keyed by VoucherType and ViewId. The caller must set these properties before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Focus;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherCustomizeColumn.xaml
    /// </summary>
    public partial class wndVoucherCustomizeColumnNOTINUSE : FPopupWindow
    {
        private int m_iVoucherType;
        private int m_iViewId;
        /// <summary>
        /// Shared with the caller: check box clicks change Hidden on these entries in place rather
        /// than on a copy.
        /// </summary>
        private ColumnDetails[] m_arrColumns;


        public wndVoucherCustomizeColumnNOTINUSE()
        {
            InitializeComponent();
        }

        public int VoucherType
        {
            get
            {
                return m_iVoucherType;
            }
            set
            {
                m_iVoucherType = value;
            }
        }

        public int ViewId
        {
            get
            {
                return m_iViewId;
            }
            set
            {
                m_iViewId = value;
            }
        }

        public ColumnDetails[] VoucherFields
        {
            get
            {
                return m_arrColumns;
            }
            set
            {
                m_arrColumns = value;
            }
        }

        //WPF works well with binding than with manual linking of data
        //But Still we need to write manual code to get the information related to all controls
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            int i = 0;
            CheckBox objCheckBox=null;

            // With no columns set, the panel keeps whatever the XAML gave it.
            if (m_arrColumns != null)
            {
                lstColumns.Children.Clear();
                for (i = 0; i < m_arrColumns.Length; i++)
                {
                    // Only a Tag that converts to an integer above zero gets a check box; a column
                    // tagged 0 is left out and keeps its Hidden value.
                    if (Convert.ToInt32(m_arrColumns[i].Tag) > 0)
                    {
                        objCheckBox = new CheckBox();
                        objCheckBox.Name = m_arrColumns[i].Name;
                        objCheckBox.Content = m_arrColumns[i].HeaderText;
                        objCheckBox.Tag = m_arrColumns[i].Tag;
                        // A ticked box means a visible column, so the state is the inverse of
                        // Hidden.
                        objCheckBox.IsChecked = !m_arrColumns[i].Hidden;
                        objCheckBox.Click += new RoutedEventHandler(objCheckBox_Click);
                        lstColumns.Children.Add(objCheckBox);
                    }
                }
            }
        }

        private void objCheckBox_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_arrColumns.Length; i++)
            {
                // The Tag copied onto the box on load links it back to its column; the loop stops
                // at the first match.
                if (m_arrColumns[i].Tag == (sender as CheckBox).Tag)
                {
                    // IsChecked is nullable, so only true counts as visible and both null and
                    // false hide the column.
                    m_arrColumns[i].Hidden = !((sender as CheckBox).IsChecked == true);
                    break;
                }
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved here; the edited flags stay in VoucherFields for the caller.
            DialogResult = true;
        }

        private void btnSaveAndApply_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            Output objOutput = null;
            GridFieldInfo objColumn = null;
            List<GridFieldInfo> arrColumns = null;

            arrColumns = new List<GridFieldInfo>();
            // Visible columns are sent in array order, with FieldId taken from Tag and the width
            // truncated, so 85.7 becomes 85.
            for (i = 0; i < m_arrColumns.Length; i++)
            {
                if (!m_arrColumns[i].Hidden)
                {
                    objColumn = new GridFieldInfo();
                    objColumn.FieldId = Convert.ToInt32(m_arrColumns[i].Tag);
                    objColumn.FieldName = m_arrColumns[i].Name;
                    objColumn.HeaderText = m_arrColumns[i].HeaderText;
                    objColumn.DataType = m_arrColumns[i].DataType;
                    objColumn.ColumnWidth = (int)m_arrColumns[i].Width;
                    arrColumns.Add(objColumn);
                }
            }
            
            // If every column is hidden, no request is sent, but the window still closes with a
            // true result.
            if (arrColumns != null && arrColumns.Count >0)    
            {
                objOutput = GlobalPref.CallServeRequest(TransMethods.SaveVoucherHeaderFields, m_iVoucherType, m_iViewId, CurrentData.get().UserId, arrColumns.ToArray());
                // A non-empty Message is traced as an error; otherwise any non-empty ReturnData is
                // shown as a warning in the status bar.
                if (objOutput.Message != null && objOutput.Message.Length > 0)
                    GlobalPref.TraceError(objOutput.Message);
                else if (!string.IsNullOrEmpty(Convert.ToString(objOutput.ReturnData)))
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, "Error occured in saving customized fields", Convert.ToString(objOutput.ReturnData));
               }
            // Set whatever the save returned, so the caller cannot tell from the result whether
            // saving failed.
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller to ignore the flags, though clicks have already
            // changed them.
            DialogResult = false;
            Close();
        }
    }
}
