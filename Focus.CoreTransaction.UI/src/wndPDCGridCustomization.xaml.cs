/*
 * Lets the user choose, order and size the columns of a PDC grid in a popup with a single list
 * box. It works in two modes. Given selected GridFields, it loads banking and contra voucher
 * fields from the server and binds them as checkable items through ItemsSource. Given a
 * PDCGridCustomization array, it fills the list directly with FChkListBoxItem entries whose Tag
 * holds each column's settings. The up and down buttons reorder either kind of list, the width box
 * edits the selected entry's Tag, and OK turns the checked entries, in their shown order, back
 * into a PDCGridCustomization array kept in GridCustomizationProp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Collections.ObjectModel;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using FControls;
using Focus.TranSettings.DataStructs;
using Focus.Conn;
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndPDCGridCustomization.xaml
    /// </summary>
    public partial class wndPDCGridCustomization : FPopupWindow
    {
        /// <summary>
        /// Per-item settings stored in each FChkListBoxItem's Tag in the array mode;
        /// GetFieldCustomize and the width handlers cast the Tag back to LBITag, so it must stay of
        /// this type.
        /// </summary>
        public class LBITag
        {
            public string FieldName { get; set; }
            public string HeaderText { get; set; }
            public int Width { get; set; }
            public int ColumnIndex { get; set; }
            public int Allignment { get; set; }


        }

        #region Properties
        /// <summary>
        /// Backing list for the field mode; only the ObservableCollection constructor creates it,
        /// so it stays null in the array mode.
        /// </summary>
        private ObservableCollection<GridFields> m_Fields=null;
        internal ObservableCollection<GridFields> Fields
        {
            get { return m_Fields; }
            set { m_Fields = value; }
        }

        /// <summary>
        /// Fields already chosen by the caller; GetVoucherFields matches them by FieldId to
        /// pre-check entries, and null means nothing starts checked.
        /// </summary>
        private ObservableCollection<GridFields> m_SelectedFields=null;

        /// <summary>
        /// Source columns for the array mode, read once by CreateCustomizeList.
        /// </summary>
        private PDCGridCustomization[] m_arrGridCustomization;

        /// <summary>
        /// Set true only by the OK button, so a caller can tell a save from Cancel or from closing
        /// the window.
        /// </summary>
        public bool DialogResultSave { get; set; }
        public List<GridFields> lstFields;

        #endregion
        /// <summary>
        /// Field mode: InitializeComponent must run before GetVoucherFields, which binds
        /// lbColumnsList, and m_Fields must exist before the fetch adds to it.
        /// </summary>
        public wndPDCGridCustomization(ObservableCollection<GridFields> m_SelectedFields)
        {
            InitializeComponent();
            this.m_SelectedFields = m_SelectedFields;
            m_Fields = new ObservableCollection<GridFields>();
            GetVoucherFields();
        }
        /// <summary>
        /// Array mode: entries go straight into lbColumnsList.Items, so ItemsSource stays null and
        /// the up/down handlers take their Items branch.
        /// </summary>
        public wndPDCGridCustomization(PDCGridCustomization[] arrGridCustomization)
        {
            InitializeComponent();
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
        }

        public wndPDCGridCustomization(PDCGridCustomization[] arrGridCustomization, bool IsDefault)
        {
            InitializeComponent();
            m_arrGridCustomization = arrGridCustomization;
            CreateCustomizeList();
            this.Closing += new System.ComponentModel.CancelEventHandler(wndGridCustomize_Closing);
            // Computes the result right away, so GridCustomizationProp holds the starting checked
            // columns even if OK is never pressed.
            GridCustomizationProp= GetFieldCustomize();
        }

        /// <summary>
        /// Read by the caller after the window closes; set at construction in the two-argument
        /// array form or by OK.
        /// </summary>
        public PDCGridCustomization[] GridCustomizationProp { get; set; }
        public void GetVoucherFields()
        {
            try
            {
                List<VWVoucherFields> vTDetailsAdd = new List<VWVoucherFields>();
                VWVoucherFields[] vTDetailsDelete = null;
                bool bChecked = false;

                // A non-null Message aborts the load before anything is added to m_Fields.
                Output returnObject = Connection.CallServeRequest(ServiceType.Transaction, new object[] { TransMethods.GetVTDetailsField, VTTYPE.VTBanking, GlobalPref.CompId, 0 });
                if (returnObject.Message != null)
                {
                    FMessageBox.Show(returnObject.Message);
                    return;
                }

                if (returnObject.ReturnData != null)
                {
                    vTDetailsAdd = ((VWVoucherFields[])returnObject.ReturnData).ToList();
                    // Keeps a field only if its iFieldId has at least one of the four flag bits
                    // tested here; the contra list below is filtered the same way.
                    vTDetailsAdd = vTDetailsAdd.Where(p => (p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0).ToList();

                    returnObject = Connection.CallServeRequest(ServiceType.Transaction, new object[] { TransMethods.GetVTDetailsField, VTTYPE.VTContra, GlobalPref.CompId, 0 });
                    if (returnObject.Message != null)
                    {
                        FMessageBox.Show(returnObject.Message);
                        return;
                    }

                    vTDetailsDelete = (VWVoucherFields[])returnObject.ReturnData;
                    if (vTDetailsDelete != null)
                    {
                        //Keep only Header/Body/Tax Header/Tax Body fields
                        vTDetailsDelete = vTDetailsDelete.Where(p => (p.iFieldId & 16777216) > 0 || (p.iFieldId & 33554432) > 0 || (p.iFieldId & 67108864) > 0 || (p.iFieldId & 134217728) > 0).ToArray();
                    }
                    if (vTDetailsDelete != null)
                    {
                        // Merges contra fields by name: banking fields come first and win, so a
                        // contra field is added only when no banking field shares its sFieldName.
                        foreach (VWVoucherFields vTDelete in vTDetailsDelete)
                        {
                            if (vTDetailsAdd.Where(p => p.sFieldName == vTDelete.sFieldName).Count() <= 0)
                            {
                                vTDetailsAdd.Add(vTDelete);
                            }
                        }
                    }

                    foreach (VWVoucherFields vTa in vTDetailsAdd)
                    {
                        if (m_SelectedFields != null)
                        {
                            // Example: if m_SelectedFields holds a field with FieldId 5, the
                            // fetched field with iFieldId 5 starts checked.
                            bChecked = m_SelectedFields.Where(p => p.FieldId == vTa.iFieldId).Count() > 0 ? true : false;
                        }
                        else
                        {
                            bChecked = false;
                        }
                        m_Fields.Add(
                            new GridFields()
                            {
                                FieldId = vTa.iFieldId,
                                FieldName = vTa.sFieldName,
                                Caption = vTa.sCaption,
                                IsSelected = bChecked,
                                IsBody = vTa.bBody
                            }
                          );
                    }
                    // Binds a lazy filter over m_Fields that drops entries with an empty Caption;
                    // those stay in Fields but are never shown.
                    lbColumnsList.ItemsSource = Fields.Where(p => p.Caption != string.Empty);
                }
            }
            catch (Exception exc)
            {
                FMessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Snapshots the checked columns before closing, since GetFieldCustomize reads the live
        /// list box.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            GridCustomizationProp = GetFieldCustomize();
            DialogResultSave = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Moves the selected entry one place up. With ItemsSource bound, the new order lives in a
        /// fresh List that replaces ItemsSource, so m_Fields itself is not reordered; with Items
        /// filled directly, entries are moved in place.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lbColumnsList.ItemsSource != null)
                {
                    List<GridFields> lstFields = lbColumnsList.ItemsSource.OfType<GridFields>().ToList();
                    GridFields Source = null;
                    if (lbColumnsList.SelectedItem == null)
                    {
                        return;
                    }
                    // Index 0 has nothing above it.
                    if (lbColumnsList.SelectedIndex <= 0)
                        return;

                    //Get Selected Index
                    int source = lbColumnsList.SelectedIndex;
                    int destination = 0;
                    //Increment/Decrement based on move Up/ Down
                    destination = lbColumnsList.SelectedIndex - 1;

                    //Get Selected item
                    object destObject = lbColumnsList.Items[destination];
                    Source = lbColumnsList.SelectedItem as GridFields;

                    //Remove the item in the List at current selected index
                    if (Source != null)
                    {
                        // Example: with [A,B,C] and B at index 1 selected, removing index 1 gives
                        // [A,C] and inserting at 0 gives [B,A,C].
                        lstFields.RemoveAt(lbColumnsList.SelectedIndex);
                        lstFields.Insert(destination, Source);
                    }

                    //Add new items after move down/ up
                    lbColumnsList.ItemsSource = lstFields;
                }
                else if (lbColumnsList.SelectedItem != null)
                {
                    //Read only items cannot be moved
                    if ((lbColumnsList.SelectedItem as FChkListBoxItem).ReadOnly)
                    {
                        return;
                    }
                    int source = lbColumnsList.SelectedIndex;
                    // The entry above must not be read-only either, so a locked entry is never
                    // pushed down by this button.
                    if (source > 0 && !(lbColumnsList.Items[lbColumnsList.SelectedIndex - 1] as FChkListBoxItem).ReadOnly)
                    {
                        object o = lbColumnsList.Items[source];
                        lbColumnsList.Items.RemoveAt(source);
                        lbColumnsList.Items.Insert(source - 1, o);
                        // Reselecting the moved entry lets repeated clicks keep moving it.
                        lbColumnsList.SelectedIndex = source - 1;
                    }
                }
            }
            catch (Exception exc)
            {
                FMessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Same steps as btnUp_Click, one place down.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lbColumnsList.ItemsSource != null)
                {
                    List<GridFields> lstFields = lbColumnsList.ItemsSource.OfType<GridFields>().ToList();
                    GridFields Source = null;
                    if (lbColumnsList.SelectedItem == null)
                    {
                        return;
                    }
                    if (lbColumnsList.SelectedIndex < 0)
                        return;

                    //Get Selected Index
                    int source = lbColumnsList.SelectedIndex;
                    int destination = 0;
                    //Increment/Decrement based on move Up/ Down
                    destination = lbColumnsList.SelectedIndex + 1;

                    //Get Selected item
                    if (destination == lbColumnsList.Items.Count)
                    {
                        return;
                    }
                    object destObject = lbColumnsList.Items[destination];
                    Source = lbColumnsList.SelectedItem as GridFields;

                    //Remove the item in the List at current selected index
                    if (Source != null)
                    {
                        // Example: with [A,B,C] and A at index 0 selected, removing gives [B,C]
                        // and inserting at 1 gives [B,A,C].
                        lstFields.RemoveAt(lbColumnsList.SelectedIndex);
                        lstFields.Insert(destination, Source);
                    }

                    //Add new items after move down/ up
                    lbColumnsList.ItemsSource = lstFields;
                }
                else if (lbColumnsList.SelectedItem != null)
                {
                    //Read only items cannot be moved
                    if ((lbColumnsList.SelectedItem as FChkListBoxItem).ReadOnly)
                    {
                        return;
                    }
                    int source = lbColumnsList.SelectedIndex;
                    // On this path only the selected entry's ReadOnly flag is tested before the
                    // move.
                    if (source + 1 < lbColumnsList.Items.Count)
                    {
                        object o = lbColumnsList.Items[source];
                        lbColumnsList.Items.RemoveAt(source);
                        lbColumnsList.Items.Insert(source + 1, o);
                        lbColumnsList.SelectedIndex = source + 1;
                    }
                }
            }
            catch (Exception exc)
            {
                FMessageBox.Show(exc.Message);
            }
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.lbColumnsList.Focus();

        }

        private void wndGridCustomize_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including after OK, so the save outcome is visible only through
            // DialogResultSave.
            this.DialogResult = false;
        }

        private void CreateCustomizeList()
        {
            // Builds one FChkListBoxItem per column in array order; a null or empty array leaves
            // the list empty.
            if (m_arrGridCustomization != null && m_arrGridCustomization.Length > 0)
            {
                string ColumName = "";
                for (int i = 0; i < m_arrGridCustomization.Length; i++)
                {
                    FChkListBoxItem fChk = new FChkListBoxItem();
                    string name = m_arrGridCustomization[i].sFieldName;
                    // ColumName is assigned in the same iteration before the locking test below,
                    // so the cheque-number column locks itself.
                    if (m_arrGridCustomization[i].sFieldName == "sChequeNo" || m_arrGridCustomization[i].sFieldName == "ChequeNo")
                    {
                        ColumName = m_arrGridCustomization[i].sFieldName;
                    }

                   
                    // Exist sets the starting check state, which the two name tests below can
                    // override.
                    if (m_arrGridCustomization[i].Exist == true)
                    {
                        fChk.IsChecked = true;
                    }
                    else
                    {
                        fChk.IsChecked = false;
                    }

                    // These seven columns are forced on, hidden and read-only, so they always
                    // reach GetFieldCustomize's result while the user can neither see nor move
                    // them.
                    if (string.Compare(name, "iBodyId") == 0 || string.Compare(name, "iTransactionId") == 0 || string.Compare(name, "UpdateFA") == 0  || string.Compare(name, "iFaTag") == 0 || string.Compare(name, "CreditAccount") == 0 || string.Compare(name, "DebitAmt") == 0 || string.Compare(name, "DebitAccount") == 0)
                    {
                        fChk.IsChecked = true;
                        fChk.Visibility = System.Windows.Visibility.Collapsed;
                        fChk.ReadOnly = true;
                    }
                    // These columns stay visible but are forced on and read-only, so they cannot
                    // be unchecked or moved.
                    if (string.Compare(name, "sVoucherNo") == 0 || string.Compare(name, "iDueDate") == 0 || string.Compare(name, "CrAccount") == 0 || string.Compare(name, "CreditAmt") == 0 || string.Compare(name, "ReassignedVNo") == 0 || string.Compare(name, ColumName) == 0)
                    {
                        fChk.IsChecked = true;
                        fChk.ReadOnly = true;
                    }

                    LBITag objTag = new LBITag();
                    // ColumnIndex keeps the original array position; the output index is taken
                    // from the list position instead.
                    objTag.ColumnIndex = i;
                    objTag.FieldName = name;
                    objTag.HeaderText = m_arrGridCustomization[i].sHeaderText;
                    objTag.Width = m_arrGridCustomization[i].iWidth;
                    fChk.Tag = objTag;
                    fChk.Name = name;
                    fChk.Content = objTag.HeaderText ;
                    lbColumnsList.Items.Add(fChk);

                   
                }
            }
        }

        /// <summary>
        /// Walks the list in shown order and emits one entry per checked FChkListBoxItem, with
        /// iColumnIndex set to its list position; unchecked entries are skipped, so the indexes can
        /// have gaps. Example: A checked, B unchecked, C checked gives A at 0 and C at 2.
        /// </summary>
        private PDCGridCustomization[] GetFieldCustomize()
        {
            PDCGridCustomization objTag = new PDCGridCustomization();
            List<PDCGridCustomization> arrTag = new List<PDCGridCustomization>();
            try
            {
                for (int i = 0; i < lbColumnsList.Items.Count; i++)
                {
                    if (lbColumnsList.Items[i] is FChkListBoxItem && (lbColumnsList.Items[i] as FChkListBoxItem).IsChecked)
                    {
                        objTag = new PDCGridCustomization();
                        // An item without a Tag still adds an entry, left with default values.
                        if ((lbColumnsList.Items[i] as FChkListBoxItem).Tag != null)
                        {
                            objTag.iColumnIndex = i;
                            objTag.sFieldName = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).FieldName;
                            objTag.sHeaderText = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).HeaderText;
                            objTag.iWidth = ((lbColumnsList.Items[i] as FChkListBoxItem).Tag as LBITag).Width;
                        }
                        arrTag.Add(objTag);
                    }

                }

            }
            catch (Exception ex)
            {
                // After an exception, the entries built so far are still returned.
                MessageBox.Show(ex.Message);
            }
            return arrTag.ToArray();
        }


        /// <summary>
        /// Writes the typed width into the selected item's LBITag, where GetFieldCustomize later
        /// reads it; text that is not a whole number in the Int16 range throws and the catch shows
        /// the message. Unchecked items accept a width too.
        /// </summary>
        private void txtColWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lbColumnsList.SelectedItem is FChkListBoxItem && txtColWidth.Text.Length > 0)
                {
                    ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Width = Convert.ToInt16(txtColWidth.Text);
                }
                else if (lbColumnsList.SelectedItem == null)
                {
                    MessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectthecolumnfirst"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void lbColumnsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Shows the stored width for a checked item and 0 for an unchecked one; the 0 is
                // only displayed, and the Tag keeps its width.
                if (lbColumnsList.SelectedItem is FChkListBoxItem && lbColumnsList.SelectedIndex >= 0)
                {
                    if ((lbColumnsList.SelectedItem as FChkListBoxItem).Tag != null)
                    {
                        if ((lbColumnsList.SelectedItem as FChkListBoxItem).IsChecked == true)
                        {
                            txtColWidth.Text = "";
                            txtColWidth.Text =((lbColumnsList.SelectedItem as FChkListBoxItem).Tag as LBITag).Width.ToString();
                        }
                        else
                        {
                            txtColWidth.Text = "0";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
   }
}
