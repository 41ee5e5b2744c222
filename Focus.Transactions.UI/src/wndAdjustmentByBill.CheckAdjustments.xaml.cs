/*
 * Validates how much of an amount is spread over bills in the adjustment-by-bill popup, in either
 * base or transaction currency. CheckAdjustments reads the amount-to-adjust box for the active
 * currency mode and compares it with the fgAdjustment grid total less the on-account and
 * new-reference amounts. For installment references it also checks the new-reference amount
 * against the fgInstallment grid total. On any failure it warns, disables btnOk and returns false.
 * TruncateDecimal cuts a value to a number of decimal places without rounding.
 */
using System;
using System.Windows;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Transitionals;
using System.Windows.Controls;
using Focus.RD.DataStructs;
using Focus.Export;
namespace Focus.Transactions.UI
{
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        #region User Defined

        /// <summary>
        /// Returns true when no check fails. It returns false after a warning or after any
        /// exception, whose message is shown instead.
        /// </summary>
        private bool CheckAdjustments()
        {
            try
            {
                // Base-currency mode uses the base-currency boxes and grid columns. The else
                // branch uses the transaction-currency ones.
                if (bMaintainInInvoiceCurrency==false)
                {
                    // An empty box is written back as "0", so the parse below succeeds and the
                    // user sees the zero.
                    if (tbAmountToAdjustInBaseCurrencyValue.Text == "")
                        tbAmountToAdjustInBaseCurrencyValue.Text = "0";
                    // Both checks are skipped when nothing is to be adjusted, including zero or
                    // negative input.
                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) > 0)
                    {
                        // This fails when the rounded grid total, less on-account and
                        // new-reference, exceeds the amount to adjust. For example, amount 100,
                        // grid 120, on-account 10, new-ref 5 gives 100 - 105 = -5, which is below
                        // zero, so it warns.
                        if ( 
                            Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) -
                            
                            Convert.ToDecimal
                            (
                                 DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal
                                (
                                    Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency"))
                                    -
                                    Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text)
                                    -
                                    Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text)

                              )

                             )<0)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"),this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);                          
                            btnOk.IsEnabled = false;
                            return false;
                        }
                        
                        // The installment grid's base-currency total must equal the new-reference
                        // amount exactly.
                        if ((m_objReferenceType == ReferenceType.Installment) && (Convert.ToDecimal(txtNewref.Text) != Convert.ToDecimal(fgInstallment.GetTotal("mBATDBaseCurrency"))))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalInstallmentsAmountCannotBeDifferentFromNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                            btnOk.IsEnabled = false;
                            return false;
                        }
                    }
                }
                else
                {
                    if (tbAmtToAdjInTransCurrencyValue.Text == "")
                        tbAmtToAdjInTransCurrencyValue.Text = "0";
                    if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) > 0)
                    {
                      // Unlike the base branch, only the grid total is rounded, using the
                      // transaction currency's round-off, rounding type and decimal places. The
                      // two box values are then subtracted unrounded.
                      if (
                            Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) -
                            Convert.ToDecimal

                            (
                                DecimalPrecisionVal.GetDecimalValueWithNoOfDecimal
                                (
                                    Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")),
                                     m_TransactionCurrency.GeneralRoundOff,
                                          (RoundingType)m_TransactionCurrency.RoundingType,
                                          m_TransactionCurrency.NoofDecimals       
                                ) 
                                -
                                Convert.ToDecimal(txtOnAccountTranCurr.Text == string.Empty ? "0" : txtOnAccountTranCurr.Text) -
                                Convert.ToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text)
                            ) < 0) 
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                            btnOk.IsEnabled = false;
                            return false;
                        }

                        // Both sides are formatted with the same currency rounding before
                        // comparison, so values that differ only beyond the currency's decimals
                        // count as equal.
                        if ((m_objReferenceType == ReferenceType.Installment) && DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewrefTranCurr.Text), m_TransactionCurrency.GeneralRoundOff,(RoundingType) m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals) != DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(fgInstallment.GetTotal("mBATDBillCurrency")),m_TransactionCurrency.GeneralRoundOff,(RoundingType) m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalInstallmentsAmountCannotBeDifferentFromNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                            btnOk.IsEnabled = false;
                            return false;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
                return false;
            }
            return true;
        }
        #endregion


        #region Event Handlers

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            OK();
        }

        /// <summary>
        /// Cuts toward zero rather than rounding. For example, 12.3456 with precision 2 gives step
        /// 100, then 1234.56 truncated to 1234, then 12.34. A value of -12.345 gives -12.34.
        /// </summary>
        private decimal TruncateDecimal(decimal value, int precision)
        {
            decimal step = (decimal)Math.Pow(10, precision);
            decimal tmp = Math.Truncate(step * value);
            return tmp / step;
        }

        #endregion
    }
}
