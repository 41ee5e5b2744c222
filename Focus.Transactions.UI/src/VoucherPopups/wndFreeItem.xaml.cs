/*
 * Lets the user spread a fixed quantity of free items over a list of item names. On load, each
 * name gets a generated grid row with a checkbox, a label and a disabled two-decimal numeric box.
 * Ticking a box enables its quantity field and unticking disables it; both reset the field to 0.
 * OK checks that every item is ticked when the type is 2, and that the entered quantities add up
 * exactly to the required total. It then leaves them in Qty for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class wndFreeItem : FPopupWindow
    {

        /// <summary>
        /// Parallel to m_lstCheck and m_lstItems: index i in each refers to the same item, which
        /// the checkbox handlers rely on.
        /// </summary>
        private List<FTextBox> m_lstControls = new List<FTextBox>();

        private List<CheckBox> m_lstCheck = new List<CheckBox>();

        private List<string> m_lstItems;
        private decimal m_dQty;
        private int m_iType;

        /// <summary>
        /// One entry per item, in list order, sized by the parameterised constructor; a field left
        /// empty yields 0.
        /// </summary>
        public decimal[] Qty;

        public wndFreeItem()
        {
            InitializeComponent();
        }

        public wndFreeItem(List<string> lstItems, decimal dQty, int iType)
        {
            m_lstItems = lstItems;
            m_dQty = dQty;
            Qty = new decimal[m_lstItems.Count];
            m_iType = iType;
            InitializeComponent();
            // Shows the required total in the title; for example, a quantity of 3 appends [Select
            // 3].
            this.Title = this.Title + String.Format(" [Select {0}]", dQty);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_lstCheck.Count; i++)
            {
                // With type 2 every item must be ticked; other types allow any subset.
                if (m_iType == 2)
                {
                    if (m_lstCheck[i].IsChecked == false)
                    {
                        FMessageBox.Show("All items from the list must be selected", "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }

            decimal dTotal = 0;

            for (int i = 0; i < m_lstControls.Count; i++)
            {
                if (m_lstControls[i].Text != string.Empty)
                {
                    Qty[i] = Convert.ToDecimal(m_lstControls[i].Text);
                    dTotal = dTotal + Qty[i];
                }
                else
                {
                    Qty[i] = 0;
                }
            }

            // The sum must match exactly: for a required 3, entries of 1 and 2 pass, while 1 and 1
            // show the message and keep the window open.
            if (dTotal != m_dQty)
            {
                FMessageBox.Show(String.Format("Total free items should be {0}", m_dQty), "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            DialogResult = true;

            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Setup grid
            if (m_lstItems != null && m_lstItems.Count > 0)
            {
                // A null or empty list builds no rows, so OK then succeeds only if the required
                // quantity is 0.
                for (int i = 0; i < m_lstItems.Count; i++)
                {
                    //rows
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(27);

                    grdContent.RowDefinitions.Add(row);

                    //Check box
                    CheckBox oCheck = new CheckBox();
                    oCheck.Checked += new RoutedEventHandler(Chk_Checked);
                    oCheck.Unchecked += new RoutedEventHandler(Chk_Unchecked);
                    oCheck.VerticalAlignment = VerticalAlignment.Center;
                    oCheck.HorizontalAlignment = HorizontalAlignment.Center;

                    // Generated controls start at row i + 1, so the first item lands in row 1.
                    Grid.SetRow(oCheck, i + 1);
                    Grid.SetColumn(oCheck, 1);

                    m_lstCheck.Add(oCheck);
                    grdContent.Children.Add(oCheck);

                    //label
                    Label oLabel = new Label();
                    oLabel.Content = m_lstItems[i];
                    oLabel.Height = 23;
                    oLabel.VerticalAlignment = VerticalAlignment.Center;

                    Grid.SetRow(oLabel, i + 1);
                    Grid.SetColumn(oLabel, 3);

                    grdContent.Children.Add(oLabel);

                    //text
                    FTextBox oControl = new FTextBox();
                    oControl.TextBoxType = FTextBox.FTextBoxType.NumBox;
                    oControl.IsEnabled = false;
                    oControl.DecimalPrecision = 2;
                    oControl.Height = 23;
                    oControl.VerticalAlignment = VerticalAlignment.Center;

                    Grid.SetRow(oControl, i + 1);
                    Grid.SetColumn(oControl, 5);

                    m_lstControls.Add(oControl);
                    grdContent.Children.Add(oControl);
                }
            }
        }

        private void Chk_Unchecked(object sender, RoutedEventArgs e)
        {
            int i = 0;
            CheckBox oCheck = sender as CheckBox;

            // Finds the sender's index in m_lstCheck to reach the matching quantity box.
            for (i = 0; i < m_lstCheck.Count; i++)
            {
                if (m_lstCheck[i] == oCheck)
                {
                    break;
                }
            }

            m_lstControls[i].IsEnabled = false;
            // Resetting to 0 removes the item's quantity from the total that OK checks.
            m_lstControls[i].FText = "0";
        }

        private void Chk_Checked(object sender, RoutedEventArgs e)
        {
            int i = 0;
            CheckBox oCheck = sender as CheckBox;

            for (i = 0; i < m_lstCheck.Count; i++)
            {
                if (m_lstCheck[i] == oCheck)
                {
                    break;
                }
            }

            m_lstControls[i].IsEnabled = true;
            m_lstControls[i].FText = "0";
        }
    }
}
