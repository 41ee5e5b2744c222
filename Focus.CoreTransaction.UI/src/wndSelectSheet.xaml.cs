/*
 * Shows a list of id/name pairs in a popup and hands the chosen pair back to the caller. Each list
 * item displays a name and carries its id in Tag. Selecting or double-clicking an item copies that
 * id into SelectedIndex and the name into SelectedText. OK sets DialogResult to true and close
 * sets it to false; the caller reads the two properties afterwards.
 */
using Focus.Common.DataStructs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Focus.CoreTransaction.UI
{
    public partial class wndSelectSheet : FControls.FPopupWindow
    {
        public wndSelectSheet()
        {
            InitializeComponent();
        }

        public wndSelectSheet(IdNamePair[] arrIdNamePair)
        {
            InitializeComponent();
            AddItems(arrIdNamePair);
        }

        private void AddItems(IdNamePair[] arrIdNamePair)
        {
            try
            {
                // A null or empty array adds no items and shows no error.
                if (arrIdNamePair != null && arrIdNamePair.Length > 0)
                {
                    for (int i = 0; i < arrIdNamePair.Length; i++)
                    {
                        ListBoxItem li = new ListBoxItem();
                        li.Content = arrIdNamePair[i].Name;
                        li.Tag = arrIdNamePair[i].ID;
                        lstTablesName.Items.Add(li);
                    }
                }

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Holds the chosen item's ID taken from its Tag, not its position in the list, and stays 0
        /// until an item is selected.
        /// </summary>
        public int SelectedIndex { get; set; }
        public string SelectedText { get; set; }

       

        private void lstTablesName_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstTablesName.SelectedItem != null)
            {
                SelectedIndex = Convert.ToInt32((lstTablesName.SelectedItem as ListBoxItem).Tag);
                SelectedText = (lstTablesName.SelectedItem as ListBoxItem).Content.ToString();
            }

        }

        /// <summary>
        /// Keeps both properties matched to the highlighted item, so OK returns it even without a
        /// double-click.
        /// </summary>
        private void lstTablesName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstTablesName.SelectedItem != null)
            {
                SelectedIndex = Convert.ToInt32((lstTablesName.SelectedItem as ListBoxItem).Tag);
                SelectedText = (lstTablesName.SelectedItem as ListBoxItem).Content.ToString();
            }

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
