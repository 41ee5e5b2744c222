/*
 * Prompts for a non-negative budget amount for a named account and returns it in m_dBudgetValue
 * with DialogResult true; Cancel returns false and leaves the value untouched. The decimal
 * precision of the input box comes from the default currency.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudget.xaml
    /// </summary>
    public partial class wndBudget : FPopupWindow
    {
        /// <summary>
        /// Can be preset by the caller before the window loads; only a valid OK overwrites it, and
        /// it starts at 0.
        /// </summary>
        public decimal m_dBudgetValue;

        public wndBudget(string strAccName)
        {
            this.InitializeComponent();
            txtAccount.Text = strAccName;
            txtBudget.DecimalPrecision = GlobalPref.DefCurrency.NoofDecimals;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            // Empty, non-numeric or negative text keeps the window open and leaves m_dBudgetValue
            // unchanged.
            decimal dValue;
            if (!decimal.TryParse(txtBudget.Text, out dValue))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterCorrectValue").ToString());
                return;
            }
            if (dValue < 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("Budget_ValueShouldNotNegative").ToString());
                return;
            }
            m_dBudgetValue = dValue;
            this.DialogResult = true;
            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on load, so a value preset by the caller after construction is still shown for
            // editing.
            txtBudget.Text = m_dBudgetValue.ToString();
            txtBudget.Focus();
        }

    }
}
