/*
 * Lets the user pick a product in optItem and then a value for each of up to five attributes, and
 * saves that choice through the server as a configured product whose returned id ends up in
 * MasterId. Setting SelectedId looks up a stored configuration, loads the product's attributes
 * with GetProdAttributes and preselects the stored values. GetProdAttributes lays attributes out
 * on grdMain by child index, pairing each label with the combo after it. It also disables OK until
 * cmbAttr1_SelectionChanged sees every needed combo filled. Choosing another product reloads the
 * attributes when optItem loses focus, and btnOk_Click sends the visible combo texts back in grid
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common.DataStructs;

namespace FControls.OptionControl
{
    /// <summary>
    /// Interaction logic for wndProductPopup.xaml
    /// </summary>
    public partial class wndProductPopup : FPopupWindow
    {
        #region Properties
        /// <summary>
        /// Id assigned through SelectedId; Cancel copies it into MasterId so the caller gets back
        /// the id it started with.
        /// </summary>
        private int m_iSelectedId;
        public int MasterId
        {
            get { return m_iMasterId; }
            set { m_iMasterId = value; }
        }
        private int m_iMasterId;
        /// <summary>
        /// Setting this calls the server, fills the product and combos, and may close the window if
        /// the stored product has no attributes. The stored value is the same id, because
        /// SetAttributes returns its argument.
        /// </summary>
        public int SelectedId
        {
            get { return m_iSelectedId; }
            set
            {
                m_iSelectedId = SetAttributes(value);
            }
        }

        /// <summary>
        /// Number of attribute headers laid out by the last GetProdAttributes, which is how many
        /// combos must have a selection before OK is enabled.
        /// </summary>
        private int m_iComboCount;
        /// <summary>
        /// Product id seen when optItem gained focus, compared on lost focus to skip reloading when
        /// nothing changed.
        /// </summary>
        private int m_iItemId;
        #endregion

        #region CTOR
        public wndProductPopup()
        {
            InitializeComponent();
            txtAttr1.Visibility = Visibility.Hidden;
            cmbAttr1.Visibility = Visibility.Hidden;
            txtAttr2.Visibility = Visibility.Hidden;
            cmbAttr2.Visibility = Visibility.Hidden;
            txtAttr3.Visibility = Visibility.Hidden;
            cmbAttr3.Visibility = Visibility.Hidden;
            txtAttr4.Visibility = Visibility.Hidden;
            cmbAttr4.Visibility = Visibility.Hidden;
            txtAttr5.Visibility = Visibility.Hidden;
            cmbAttr5.Visibility = Visibility.Hidden;
            // Base height with no attribute rows; GetProdAttributes starts again from here and
            // adds 25 per attribute.
            this.Height = 150;
        }
        #endregion

        #region Methods

        private void GetAttributes()
        {
            // Fetches the attribute list for the product now chosen in optItem, in the
            // header-then-values layout GetProdAttributes expects.
            IdNamePair[] arrAttributes = (IdNamePair[])GlobalPref.CallServeRequest(CommonMethods.GetProductAttributes, optItem.SelectedID,GlobalPref.iCompId);

            GetProdAttributes(arrAttributes);
        }


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            List<string> arrStrDesc = new List<string>();
            // Walks grid children in order, so descriptions come out in the order the combos sit
            // in grdMain, the same order SetAttributes reads them back. Hidden combos are skipped,
            // so an attribute with no values leaves no gap.
            for (int l=0; l<grdMain.Children.Count;l++)
            {
                if (grdMain.Children[l] is ComboBox)
                {
                    if((grdMain.Children[l] as ComboBox).Visibility == Visibility.Visible)
                    arrStrDesc.Add((grdMain.Children[l] as ComboBox).Text);
                }
            }

            // The server stores the product with these attribute texts and returns an id, which is
            // cast to int and handed to the caller through MasterId.
            object objID = GlobalPref.CallServeRequest(CommonMethods.AddToConfigureProductBom,optItem.SelectedID,arrStrDesc.ToArray(),GlobalPref.iCompId);
            MasterId = (int)objID;
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, so a caller reading MasterId after Cancel gets the id
            // originally assigned to SelectedId.
            MasterId = m_iSelectedId;
            this.Close();
        }

        private void optItem_GotFocus(object sender, RoutedEventArgs e)
        {
            m_iItemId = optItem.SelectedID;
        }

        private void optItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads only when the product actually changed, so tabbing through optItem keeps
                // the user's combo selections. Any exception from the lookup is caught and the
                // window stays open.
                if (optItem.SelectedID != m_iItemId)
                    GetAttributes();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Rebuilds the attribute area from a flat list where an entry whose Tag is -1 names an
        /// attribute and the entries after it are that attribute's values. Labels and combos are
        /// found by position in grdMain: child 2 is the first label, child 3 the first combo, and
        /// each later pair sits two further on. With no attributes, a selected product is saved at
        /// once with no descriptions and the window closes.
        /// </summary>
        private void GetProdAttributes(IdNamePair[] arrAttributes)
        {
            this.Height = 150;
            int iTextBlockRaw = 2;
            int iComboRaw = 3;
            // Resets state from any earlier product: the count, the height and all ten controls
            // are cleared before the new list is laid out.
            m_iComboCount = 0;
            txtAttr1.Visibility = Visibility.Hidden;
            cmbAttr1.Visibility = Visibility.Hidden;
            txtAttr2.Visibility = Visibility.Hidden;
            cmbAttr2.Visibility = Visibility.Hidden;
            txtAttr3.Visibility = Visibility.Hidden;
            cmbAttr3.Visibility = Visibility.Hidden;
            txtAttr4.Visibility = Visibility.Hidden;
            cmbAttr4.Visibility = Visibility.Hidden;
            txtAttr5.Visibility = Visibility.Hidden;
            cmbAttr5.Visibility = Visibility.Hidden;
            if (arrAttributes != null && arrAttributes.Length != 0)
            {
                // OK stays disabled until cmbAttr1_SelectionChanged finds every needed combo
                // chosen.
                btnOk.IsEnabled = false;
                cmbAttr1.Items.Clear();
                cmbAttr2.Items.Clear();
                cmbAttr3.Items.Clear();
                cmbAttr4.Items.Clear();
                cmbAttr5.Items.Clear();
                for (int i = 0; i < arrAttributes.Length; i++)
                {
                    // Example: [Color(-1), Red, Blue, Size(-1), S] labels child 2 with Color and
                    // puts Red and Blue in child 3. Size at i=3 then labels child 4 and moves the
                    // combo index to 5, where S goes. Height ends at 200 and m_iComboCount at 2.
                    if (Convert.ToInt32(arrAttributes[i].Tag) == -1)
                    {
                        (grdMain.Children[iTextBlockRaw] as TextBlock).Text = arrAttributes[i].Name;
                        (grdMain.Children[iTextBlockRaw] as TextBlock).Visibility = Visibility.Visible;
                        m_iComboCount++;
                        this.Height += 25;
                        iTextBlockRaw += 2;
                        // The first header leaves the combo index at 3 because that combo already
                        // pairs with child 2's label; each later header moves it to the next
                        // combo.
                        if (i > 0)
                            iComboRaw += 2;
                    }
                    else
                    {
                        // Each value becomes an item whose Tag holds its id. A combo becomes
                        // visible only once it has a value, so a header without values shows a
                        // label with no combo.
                        ComboBoxItem cmbItem = new ComboBoxItem();
                        cmbItem.Content = arrAttributes[i].Name;
                        cmbItem.Tag = arrAttributes[i].ID;
                        (grdMain.Children[iComboRaw] as ComboBox).Items.Add(cmbItem);
                        (grdMain.Children[iComboRaw] as ComboBox).Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                List<string> arrStrDesc = new List<string>();
                // Nothing to choose, so the bare product is saved straight away and the window
                // closes, but only when a product id above zero is selected.
                if (optItem.SelectedID > 0)
                {
                    object objID = GlobalPref.CallServeRequest(CommonMethods.AddToConfigureProductBom, optItem.SelectedID, arrStrDesc.ToArray(),GlobalPref.iCompId);
                    MasterId = (int)objID;
                    this.DialogResult = true;
                    this.Close();
                }
            }
            cmbAttr1.Focus();
        }
     
        /// <summary>
        /// Loads a stored configuration for iSelectedId: the server returns the product id first
        /// and then one attribute value text per combo. The product's attributes are laid out
        /// again, and each non-empty text is matched against the combo items by displayed content.
        /// No match leaves that combo unselected, and entries past the fifth are ignored. When
        /// nothing is stored, iSelectedId is treated as a plain product id and OK is enabled at
        /// once.
        /// </summary>
        private int SetAttributes(int iSelectedId)
        {
            string[] arrStrDesc = (string[])GlobalPref.CallServeRequest(CommonMethods.GetConfigureProductAttributeBom, iSelectedId,GlobalPref.iCompId);
            
            if (arrStrDesc != null && arrStrDesc.Length != 0)
            {
                optItem.SelectedID = Convert.ToInt32(arrStrDesc[0]);
                GetProdAttributes((IdNamePair[])GlobalPref.CallServeRequest(CommonMethods.GetProductAttributes, optItem.SelectedID,GlobalPref.iCompId));
                for (int i = 1; i < arrStrDesc.Length; i++)
                {
                    if (arrStrDesc[i].Length > 0)
                    {
                        // Position i in the stored array maps to cmbAttr i, matching the grid
                        // order btnOk_Click used when saving.
                        switch (i)
                        {
                            case 1:
                                for (int j = 0; j < cmbAttr1.Items.Count; j++)
                                {
                                    if (((cmbAttr1.Items[j] as ComboBoxItem).Content.ToString() == arrStrDesc[i]))
                                    {
                                        cmbAttr1.SelectedIndex = j;
                                        break;
                                    }
                                }
                                break;
                            case 2:
                                for (int j = 0; j < cmbAttr2.Items.Count; j++)
                                {
                                    if (((cmbAttr2.Items[j] as ComboBoxItem).Content.ToString() == arrStrDesc[i]))
                                    {
                                        cmbAttr2.SelectedIndex = j;
                                        break;
                                    }
                                }
                                break;
                            case 3:
                                for (int j = 0; j < cmbAttr3.Items.Count; j++)
                                {
                                    if (((cmbAttr3.Items[j] as ComboBoxItem).Content.ToString() == arrStrDesc[i]))
                                    {
                                        cmbAttr3.SelectedIndex = j;
                                        break;
                                    }
                                }
                                break;
                            case 4:
                                for (int j = 0; j < cmbAttr4.Items.Count; j++)
                                {
                                    if (((cmbAttr4.Items[j] as ComboBoxItem).Content.ToString() == arrStrDesc[i]))
                                    {
                                        cmbAttr4.SelectedIndex = j;
                                        break;
                                    }
                                }
                                break;
                            case 5:
                                for (int j = 0; j < cmbAttr5.Items.Count; j++)
                                {
                                    if (((cmbAttr5.Items[j] as ComboBoxItem).Content.ToString() == arrStrDesc[i]))
                                    {
                                        cmbAttr5.SelectedIndex = j;
                                        break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                optItem.SelectedID = iSelectedId;
                btnOk.IsEnabled = true;
            }
            // The input id is returned unchanged, so SelectedId keeps what the caller assigned
            // rather than the product id.
            return iSelectedId;
        }
        #endregion

        /// <summary>
        /// Enables OK once the first m_iComboCount combos are all visible with a selection. It
        /// never disables OK again, and counts outside 1 to 5 leave it as it is.
        /// </summary>
        private void cmbAttr1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (m_iComboCount)
            {
                case 1:
                    if (cmbAttr1.Visibility == Visibility.Visible && cmbAttr1.SelectedIndex > -1)
                    {
                        btnOk.IsEnabled = true;
                    }
                    break;
                case 2:
                    if (cmbAttr1.Visibility == Visibility.Visible && cmbAttr1.SelectedIndex > -1 &&
                         cmbAttr2.Visibility == Visibility.Visible && cmbAttr2.SelectedIndex > -1)
                    {
                        btnOk.IsEnabled = true;
                    }
                    break;
                case 3:
                    if (cmbAttr1.Visibility == Visibility.Visible && cmbAttr1.SelectedIndex > -1 &&
                         cmbAttr2.Visibility == Visibility.Visible && cmbAttr2.SelectedIndex > -1 &&
                         cmbAttr3.Visibility == Visibility.Visible && cmbAttr3.SelectedIndex > -1)
                    {
                        btnOk.IsEnabled = true;
                    }
                    break;
                case 4:
                    if (cmbAttr1.Visibility == Visibility.Visible && cmbAttr1.SelectedIndex > -1 &&
                         cmbAttr2.Visibility == Visibility.Visible && cmbAttr2.SelectedIndex > -1 &&
                         cmbAttr3.Visibility == Visibility.Visible && cmbAttr3.SelectedIndex > -1 &&
                         cmbAttr4.Visibility == Visibility.Visible && cmbAttr4.SelectedIndex > -1)
                    {
                        btnOk.IsEnabled = true;
                    }
                    break;
                case 5:
                    if (cmbAttr1.Visibility == Visibility.Visible && cmbAttr1.SelectedIndex > -1 &&
                         cmbAttr2.Visibility == Visibility.Visible && cmbAttr2.SelectedIndex > -1 &&
                         cmbAttr3.Visibility == Visibility.Visible && cmbAttr3.SelectedIndex > -1 &&
                         cmbAttr4.Visibility == Visibility.Visible && cmbAttr4.SelectedIndex > -1 &&
                         cmbAttr5.Visibility == Visibility.Visible && cmbAttr5.SelectedIndex > -1)
                    {
                        btnOk.IsEnabled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitializeComponent();
            // Starts in the product picker, so leaving it triggers the attribute load in
            // optItem_LostFocus.
            this.optItem.Focus();
        }
    }
}
