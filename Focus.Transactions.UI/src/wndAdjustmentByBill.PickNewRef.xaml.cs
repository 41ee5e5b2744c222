/*
 * Fills the unassigned part of a bill adjustment into either the new-reference field or the
 * on-account field, whichever is editable. The remainder is the amount to adjust minus the grid's
 * adjusted total, minus the other field, minus a miscellaneous adjustment amount. When
 * bMaintainInInvoiceCurrency is false the work is done in base currency and the
 * transaction-currency value is the base value divided by the bill filter's rate; otherwise it is
 * done in transaction currency and the base value is multiplied back by that rate.
 * AssignAdjustmentValues runs afterwards, and exceptions are shown as a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Focus.Masters;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.MRP;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Security;
using Focus.Masters.BusinessObjects;
using Focus.Security.DataStructs;
using FControls;
using Focus.RD.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Transactions.UI;
using Focus.Masters.UI;
using Focus.Common.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow, IComponentConnector
    {

        /// <summary>
        /// Chooses the target box by enabled state: if the new-reference box is enabled it gets the
        /// remainder, otherwise the on-account box does. Text is parsed with Convert.ToDecimal, so
        /// a non-numeric entry throws and ends up in the catch below.
        /// </summary>
        private void PickNewRef()
        {
            try
            {
                // Under Breakup By, new reference and on account cannot both hold amounts. Any
                // positive on-account value in either currency zeroes both new-reference boxes and
                // returns before AssignAdjustmentValues is reached.
                if (m_objReferenceType == ReferenceType.BreakupBy && (Convert.ToDecimal(txtOnAccount.Text) > 0 || Convert.ToDecimal(txtOnAccountTranCurr.Text) > 0))
                {
                    MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                    txtNewref.Text = "0";
                    txtNewrefTranCurr.Text = "0";
                    return;
                }
                
                if (!bMaintainInInvoiceCurrency)
                {
                    if (txtNewref.IsEnabled)
                    {
                        // A negative amount to adjust leaves every field unchanged.
                        if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) >= 0)
                        {
                            // The remainder is rounded before the sign test, and an empty
                            // on-account box counts as zero. Example: amount 1000, grid total 600,
                            // on account 150, miscellaneous 50 gives 200, which becomes the new
                            // reference. If the subtractions exceed the amount, nothing is
                            // written.
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text) - m_dMisAdjAmount))) >= 0)
                            {
                                txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text) - m_dMisAdjAmount);
                                // Takes the absolute value of base divided by dRate, rounded with
                                // the transaction currency's round-off, rounding type and
                                // decimals. For example, 200 at rate 4 gives 50. A zero rate
                                // throws here and is reported by the catch.
                                txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs((Convert.ToDecimal(txtNewref.Text) / m_objBillFilter.dRate)), Convert.ToDouble(((DefaultCurrency)m_TransactionCurrency).GeneralRoundOff), (RoundingType)Convert.ToInt32(((DefaultCurrency)m_TransactionCurrency).RoundingType), ((DefaultCurrency)m_TransactionCurrency).NoofDecimals);
                                // For instalment references, the new-reference amount is then
                                // spread across instalments.
                                if (m_objReferenceType == ReferenceType.Instalments)
                                {
                                    CalculeteInstalments();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) >= 0)
                        {
                            // Mirrors the branch above with the roles swapped: the new-reference
                            // value is subtracted and the remainder goes to on account.
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - m_dMisAdjAmount))) >= 0)
                            {
                                txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) - Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - m_dMisAdjAmount);
                                // Unlike the new-reference branch, this value is not made absolute
                                // before rounding.
                                txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(txtOnAccount.Text) / m_objBillFilter.dRate), Convert.ToDouble(((DefaultCurrency)m_TransactionCurrency).GeneralRoundOff), (RoundingType)Convert.ToInt32(((DefaultCurrency)m_TransactionCurrency).RoundingType), ((DefaultCurrency)m_TransactionCurrency).NoofDecimals);

                            }
                        }
                    }
                }
                else
                {
                    if (txtNewrefTranCurr.IsEnabled)
                    {
                        if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) >= 0)
                        {
                            // The grid's native-currency total is subtracted only when
                            // cboAdjustBills.Tag is 0. Example: amount 500, Tag 0, grid 300, on
                            // account 0 and no miscellaneous amount gives 200.
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - (Convert.ToInt16(cboAdjustBills.Tag) == 0 ? Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) : 0) - Convert.ToDecimal(txtOnAccountTranCurr.Text == string.Empty ? "0" : txtOnAccountTranCurr.Text) - m_dMisAdjAmountTranCurr))) >= 0)
                            {
                                txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - (Convert.ToInt16(cboAdjustBills.Tag) == 0 ? Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) : 0) - Convert.ToDecimal(txtOnAccountTranCurr.Text == string.Empty ? "0" : txtOnAccountTranCurr.Text) - m_dMisAdjAmountTranCurr, Convert.ToDouble(((DefaultCurrency)m_TransactionCurrency).GeneralRoundOff), (RoundingType)Convert.ToInt32(((DefaultCurrency)m_TransactionCurrency).RoundingType), ((DefaultCurrency)m_TransactionCurrency).NoofDecimals);
                                // When the new reference covers the whole transaction-currency
                                // amount, the displayed base amount is copied instead of being
                                // multiplied by the rate. This keeps the base figures equal when
                                // rounding would otherwise leave a small difference.
                                if (Convert.ToDecimal(txtNewrefTranCurr.Text)==Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text))
                                {
                                    txtNewref.Text = txtblkAmounttobeadjust.Text;
                                }
                                else
                                {
                                    txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewrefTranCurr.Text) * m_objBillFilter.dRate);
                                }
                              
                                if (m_objReferenceType == ReferenceType.Instalments)
                                {
                                    CalculeteInstalments();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) >= 0)
                        {
                            // Here the grid total is subtracted without the cboAdjustBills.Tag
                            // condition used in the new-reference branch.
                            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) - Convert.ToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr))) >= 0)
                            {
                                txtOnAccountTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mNativeCurrency")) - Convert.ToDecimal(txtNewrefTranCurr.Text == string.Empty ? "0" : txtNewrefTranCurr.Text) - m_dMisAdjAmountTranCurr, Convert.ToDouble(((DefaultCurrency)m_TransactionCurrency).GeneralRoundOff), (RoundingType)Convert.ToInt32(((DefaultCurrency)m_TransactionCurrency).RoundingType), ((DefaultCurrency)m_TransactionCurrency).NoofDecimals);
                                // Base on-account equals the rounded transaction value times
                                // dRate, formatted with the default precision.
                                txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Convert.ToDecimal(txtOnAccountTranCurr.Text) * m_objBillFilter.dRate));
                            }
                        }
                    }
                }



                // This runs whenever the code gets past the Breakup By check, even if the
                // remainder was negative and no field changed.
                AssignAdjustmentValues();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Fields assigned before the failure keep
                // their new values.
                FocusTransactionsMessageBox.ShowMessage(ex.Message.ToString());
            }
        }
    }
}
