/*
 * Runs a dialog in which the user picks one of five budget creation methods, plus a percentage and
 * an increase or decrease direction. When OK passes validation, the choice is stored in the public
 * fields iMethodType, dPerc and IsIncrease, and DialogResult is set to true. Changing the method
 * enables or disables the percentage and direction controls.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Focus.CoreTransaction.BusinessObjects;
using Focus.Data;
using FControls;
using Focus.Common.DataStructs;
using System.Linq;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndCreateBudget.xaml
    /// </summary>
    /// 
    public partial class wndCreateBudget : Window
    {

        /// <summary>
        /// Holds the five combo entries with Ids 1 to 5. Those Ids are compared against
        /// BudgetCreationMethod values, so they must keep matching that enum's numbers. Each Name
        /// comes from the resource lookup, which falls back to the key itself.
        /// </summary>
        private Method[] objMethod;

        public Int16 iMethodType;
        public decimal dPerc;
        public bool IsIncrease;
        int[] m_arrActionId;

        public wndCreateBudget(int[] arrActionId)
        {
            InitializeComponent();
            m_arrActionId = arrActionId;
            objMethod = new Method[5];
            objMethod[0] = new Method { Id = 1, Name = GlobalPref.GetResourceValueResx("cmbonPreviousBudget").ToString() };
            objMethod[1] = new Method { Id = 2, Name = GlobalPref.GetResourceValueResx("cmbonPreviousActuals").ToString() };
            objMethod[2] = new Method { Id = 3, Name = GlobalPref.GetResourceValueResx("cmbActuals").ToString() };
            objMethod[3] = new Method { Id = 4, Name = GlobalPref.GetResourceValueResx("cmbStraightline").ToString() };
            objMethod[4] = new Method { Id = 5, Name = GlobalPref.GetResourceValueResx("cmbAppropriate").ToString() };
            cmbMethod.DisplayMemberPath = "Name";
            cmbMethod.SelectedValuePath = "Id";
            cmbMethod.ItemsSource = objMethod;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An empty or non-positive percentage is rejected only for the two "plus" methods;
            // other methods may pass 0. Non-numeric text is treated like an empty box.
            decimal dValue;
            bool bParsed = decimal.TryParse(txtBudget.Text.Trim(), out dValue);
            // For example, the text "abc" combined with a straight-line method passes this check
            // and ends up with dPerc set to 0.
            if (!bParsed || dValue <= 0)
            {
                if (Convert.ToInt16(cmbMethod.SelectedValue) == (int)BudgetCreationMethod.SamePeriodLastYearBudgetPlus || Convert.ToInt16(cmbMethod.SelectedValue) == (int)BudgetCreationMethod.SamePeriodLastYearActualPlus)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterCorrectValue").ToString());
                    return;
                }
            }
            iMethodType = Convert.ToInt16(cmbMethod.SelectedValue);
            dPerc = bParsed ? dValue : 0;
            // IsChecked is a nullable bool; a null value converts to false, which counts as a
            // decrease.
            IsIncrease = Convert.ToBoolean(rdoIncrease.IsChecked);
            this.DialogResult = true;
        }

        private void cmbMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedValue converts to 0, which matches none of these methods, so the
            // percentage controls are enabled.
            if (Convert.ToInt16(cmbMethod.SelectedValue) == (int)BudgetCreationMethod.SamePeriodLastYearActual || Convert.ToInt16(cmbMethod.SelectedValue) == (int)BudgetCreationMethod.StraightLine || Convert.ToInt16(cmbMethod.SelectedValue) == (int)BudgetCreationMethod.ShowAppropriateHistory)
            {
                rdoIncrease.IsEnabled = false;
                rdoDecrease.IsEnabled = false;
                txtBudget.IsEnabled = false;
                lblPercOn.IsEnabled = false;
                lblBudget.IsEnabled = false;
            }
            else
            {
                rdoIncrease.IsEnabled = true;
                rdoDecrease.IsEnabled = true;
                txtBudget.IsEnabled = true;
                lblPercOn.IsEnabled = true;
                lblBudget.IsEnabled = true;
            }
        }

        bool LoadActions(MenuActions ActionId)
        {
            // Returns true if the action id appears at least once among the ids the dialog was
            // built with.
            return m_arrActionId.Where(p => p == (int)ActionId).Count() > 0;
        }
        /// <summary>
        /// used to control the enable and view state of buttons basing on the privileges
        /// </summary>
        private void EnableDisableButtons()
        {
            // The OK button is enabled only when CreateBudget is among the action ids.
            btnOk.IsEnabled = LoadActions(MenuActions.CreateBudget);
        }

        private class Method
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
