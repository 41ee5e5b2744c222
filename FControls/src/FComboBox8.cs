/*
 * Lists ID/name pairs fetched page by page from a server call. The first page loads when the box
 * gets focus with no data, and pressing Down on the last item asks for the next page. Each request
 * passes the ID column, name column and table, plus the selected item's Name when paging onward.
 * Results are appended to the list bound as ItemsSource, and a reply shorter than ten items stops
 * further paging.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FControls
{
    public class FComboBox8 : ComboBox
    {
        /// <summary>
        /// Set once a page comes back short; nothing in this class clears it, so paging stops for
        /// the control's lifetime.
        /// </summary>
        bool m_bEndOfFile;

        public string TableName
        {
            get;
            set;
        }

        public string IdColumn
        {
            get;
            set;
        }

        public string NameColumn
        {
            get;
            set;
        }

        List<Focus.Common.DataStructs.IdNamePair> m_arrData = new List<Focus.Common.DataStructs.IdNamePair>();

        public FComboBox8()
            : base()
        {
            DisplayMemberPath = "Name";
            SelectedValuePath = "ID";
            ItemsSource = m_arrData;
            GotFocus += FComboBox8_GotFocus;
            PreviewKeyDown += FComboBox8_PreviewKeyDown;
        }

        private void FComboBox8_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With an empty list SelectedIndex is -1 and Items.Count - 1 is also -1, so Down
            // triggers a load here too; SelectedItem is then null and the fourth argument stays
            // empty.
            if (e.Key == Key.Down && !m_bEndOfFile && SelectedIndex >= Items.Count - 1)
            {
                LoadData(true);
            }
        }

        private void FComboBox8_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_arrData.Count == 0)
            {
                LoadData(false);
            }
        }

        private void LoadData(bool bFetchNext)
        {
            string[] arr = {
                           IdColumn,
                           NameColumn,
                           TableName,
                           string.Empty
                       };
            if (bFetchNext && SelectedItem != null)
            {
                arr[3] = ((SelectedItem as Focus.Common.DataStructs.IdNamePair).Name);
            }
            try
            {
                var arrResult = (Focus.Common.DataStructs.IdNamePair[])GlobalPref.CallServeRequest(global::Focus.Common.DataStructs.CommonMethods.cmGetListItems, arr);
                if (arrResult.Length < 10)
                {
                    m_bEndOfFile = true;
                }
                m_arrData.AddRange(arrResult);
                // m_arrData is a plain List that raises no change notifications, so the view must
                // be refreshed to show appended items.
                Items.Refresh();

            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
            }

        }

        private void HandleException(string strMessage)
        {
        }
    }
}
