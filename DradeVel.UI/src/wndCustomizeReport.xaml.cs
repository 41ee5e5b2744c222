/*
 * Shows the current company's GSTR1 field mappings as an ordered list, lets the user move entries
 * up or down, and saves that order. The constructor loads and filters the mappings into the shared
 * Fields collection, which the list view is bound to. The up and down handlers reorder Fields in
 * place. OK reads the list in its displayed order, checks it, saves it and sets bBtnClick so the
 * caller can tell a save happened. Escape is hooked up on Loaded to close the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Input;

using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndCustomizeReport.xaml
    /// </summary>
    public partial class wndCustomizeReport : FPopupWindow
    {
        #region Variables and Constructor
        /// <summary>
        /// Read once when the window is built; Convert.ToInt32 turns a missing CompId property
        /// (null) into 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);

        /// <summary>
        /// Passed by ref to the business-layer calls, which put their failure text here for the
        /// message boxes.
        /// </summary>
        string sError = string.Empty;

        BL_General objBLGen = new BL_General();
        BLGSTR1 objBLG1 = new BLGSTR1();
        BLPreferences objBlPref = new BLPreferences();

        /// <summary>
        /// Backing collection for the list view; the move handlers change it, and OK saves the
        /// displayed order of its items.
        /// </summary>
        private ObservableCollection<GSTFieldsMapping> Fields;
        /// <summary>
        /// Set to true only after a successful save, so the opener can tell OK from Cancel or
        /// Escape.
        /// </summary>
        public bool bBtnClick = false;

        public wndCustomizeReport()
        {
            try
            {
                InitializeComponent();
                BindingColumnsForListView();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " wndCustomizeReport : " + ex.Message.ToString());
            }
        }

        #endregion Variables and Constructor


        


        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown += new KeyEventHandler(HandleKeys);
      
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Swaps the selected item with the one above it, e.g. index 3 moves to 2; index 0 or no
        /// selection (-1) does nothing.
        /// </summary>
        void btnUP_Click(object sender, RoutedEventArgs e)
        {
            GSTFieldsMapping item = listviewCustomizeRpt.SelectedItem as GSTFieldsMapping;
            int iCurrentIndex = listviewCustomizeRpt.SelectedIndex;
            if (iCurrentIndex > 0)
            {
                Fields.RemoveAt(iCurrentIndex);
                Fields.Insert(iCurrentIndex - 1, item);
                listviewCustomizeRpt.ItemsSource = Fields;
            }
        }

        /// <summary>
        /// Moves the selected item one place down, e.g. index 2 of 5 becomes 3; the last item or no
        /// selection does nothing.
        /// </summary>
        void btnDown_Click(object sender, RoutedEventArgs e)
        {
            GSTFieldsMapping item = listviewCustomizeRpt.SelectedItem as GSTFieldsMapping;
            int iCurrentIndex = listviewCustomizeRpt.SelectedIndex;
            if (iCurrentIndex > -1)
            {
                if (iCurrentIndex < Fields.Count - 1)
                {
                    // Remove drops the first entry equal to item, then the item is put back one
                    // place past its old index.
                    Fields.Remove(item);
                    Fields.Insert(iCurrentIndex + 1, item);
                    listviewCustomizeRpt.ItemsSource = Fields;
                }
            }
        }

        private enum MoveDirection
        {
            Up = -1,
            Down = 1
        }
        private void MoveListViewItems(ListView sourceListView, MoveDirection direction)
        {
            int offset = (int)direction;
            foreach (GSTRReportBody item in sourceListView.Items)
            {
                int index = sourceListView.SelectedIndex;
                int targetIndex = index + offset;

                if (targetIndex >= sourceListView.Items.Count) targetIndex = 0;
                else if (targetIndex < 0) targetIndex = sourceListView.Items.Count + offset;

                sourceListView.Items.RemoveAt(index);
                sourceListView.Items.Insert(targetIndex, item.sCaption);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string sMsg = string.Empty;

                List<GSTFieldsMapping> objCus = new List<GSTFieldsMapping>();

                // Items are gathered in on-screen order, so the order saved is the order the user
                // arranged.
                foreach (var item in listviewCustomizeRpt.Items)
                {
                    var obj = (GSTFieldsMapping)item;
                    objCus.Add((GSTFieldsMapping)item);
                }
                // At least one entry must have a column other than an empty string; otherwise the
                // save is refused and focus returns to the list.
                if (objCus.Where(x => x.sColumn != string.Empty).Count() == 0)
                {

                    FMessageBox.Show("Fields seleciton is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    listviewCustomizeRpt.Focus();
                    return;
                }

                // A positive return value counts as success; zero or less shows sError and leaves
                // the window open so the user can retry.
                int iRetVal = objBLG1.SaveCustomization(iCompId, objCus, ref sError);

                if (iRetVal > 0)
                {
                    FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    bBtnClick = true;
                }
                else
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                this.Close();
            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + "btnOk_Click : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Keeps the Vtype and VNo checkboxes ticked by setting them checked again after any click.
        /// </summary>
        private void chkFileds_Click(object sender, RoutedEventArgs e)
        {
            string detailsrowId = (sender as CheckBox).Content.ToString();

            if (detailsrowId == "Vtype" || detailsrowId == "VNo")
            (sender as CheckBox).IsChecked = true;
        }

        void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void BindingColumnsForListView()
        {
            try
            {
                // A null result means the lookup failed, and sError holds the reason.
                List<GSTFieldsMapping> objCus = objBlPref.GetVoucherMappingDataByRetrunName(iCompId, "GSTR1", ref sError);

                if (objCus == null)
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Keeps entries flagged iHBSFM == 1, plus three named fields that stay whatever
                // their flag.
                objCus = objCus.Where(x => x.iHBSFM == 1 || x.sFocusFieldName == "Customer/Vendor" || x.sFocusFieldName == "Sales Account/Pur Account" || x.sFocusFieldName == "GSTIN").ToList();
                // If a field name appears more than once, only the first entry with that name is
                // kept.
                objCus = objCus.GroupBy(x => new { x.sFocusFieldName }).Select(y => y.First()).ToList();
                objCus = objCus.Where(x => !string.IsNullOrWhiteSpace(x.sFocusFieldName)).ToList();
                // OrderBy is stable, so entries with the same iHBSFM keep their earlier order;
                // lower values come first, so flag-1 entries follow the others.
                objCus = objCus.OrderBy(x => x.iHBSFM).ToList();
                // Drops the four input-tax fields by name so they are never shown or saved.
                objCus = objCus.Where(x => x.sFocusFieldName != "CGSTInp" && x.sFocusFieldName != "SGSTInp" && x.sFocusFieldName != "IGSTInp" && x.sFocusFieldName != "CessInp").ToList();

                Fields = new ObservableCollection<GSTFieldsMapping>(objCus);

                if (listviewCustomizeRpt != null)
                {
                    // An empty result leaves ItemsSource unset, so the list shows nothing.
                    if (Fields.Count > 0)
                    {
                        listviewCustomizeRpt.ItemsSource = Fields;

                        // The selected value is the parameter name, while the list shows the field
                        // name.
                        listviewCustomizeRpt.SelectedValuePath = "sParameterName";
                        listviewCustomizeRpt.DisplayMemberPath = "sFocusFieldName";

                    }
                }
                else
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + "BindingColumnsForListView : " + ex.Message.ToString());
            }
        }

    }
}
