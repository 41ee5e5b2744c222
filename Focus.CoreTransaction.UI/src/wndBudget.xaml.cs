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
            // Empty or non-numeric text makes Convert.ToDecimal throw, and nothing here catches
            // it. A negative value keeps the window open and leaves m_dBudgetValue unchanged.
            if (Convert.ToDecimal((txtBudget.Text)) < 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("Budget_ValueShouldNotNegative").ToString());
                return;
            }
            m_dBudgetValue = Convert.ToDecimal((txtBudget.Text));
            this.DialogResult = true;
            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs after construction, so a value the caller puts in m_dBudgetValue before
            // showing the window prefills the box; otherwise it shows 0.
            txtBudget.Text = m_dBudgetValue.ToString();
            txtBudget.Focus();
        }

    }
}
