/*
 * Builds the installment schedule for a bill adjustment: the installment count typed by the user
 * is checked when its box loses focus, a server call supplies the minimum count, and
 * CalculeteInstalments splits the new reference amount into dated rows. Row amounts come from
 * GetInstallmentAmount and due dates from GetDueDateForInstallments; the rows go into
 * m_arrInstallments and are bound to fgInstallment. The count box's Tag holds the count of the
 * last build (or the server minimum). Together with iPreviousFrequency, it decides whether a call
 * simply rebinds the existing rows or rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Focus.Transactions.DataStructs;
using System.Windows.Controls;
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FControls.FPopupWindow
    {
        /// <summary>
        /// Checks the typed installment count, then recalculates. Convert.ToInt32 throws
        /// FormatException on non-numeric text, so only empty text is treated specially.
        /// </summary>
        private void txtNoInstallment_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((txtNoInstallment as TextBox).Text == "") { (txtNoInstallment as TextBox).Text = "1"; }
            // A count of 1 shows an error but does not stop the calculation; it only forces the
            // frequency to index 3, a one-month step.
            if (Convert.ToInt32((txtNoInstallment as TextBox).Text) == 1)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRecuranceFrequencyCheck"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);

                cmbRecFrequency.SelectedIndex = 3;
            }
            else if (Convert.ToInt32((txtNoInstallment as TextBox).Text) > 600)
            {
                // Counts above 600 are clamped to 600 and processing continues with the clamped
                // value.
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoOfInstallmentsCannotExceed600"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                (txtNoInstallment as TextBox).Text = "600";
            }
            // The floor is the number of current rows that already carry a previously adjusted
            // amount, since those rows cannot be dropped.
            iMinimumInstallments = Convert.ToInt16(m_arrInstallments.Where(p => p.dPreviousAdjustedAmount > 0).Count());
            if (iMinimumInstallments > Convert.ToInt16((txtNoInstallment as TextBox).Text == "" ? "1" : (txtNoInstallment as TextBox).Text))
            {
                // The box is reset to its Tag, the count of the last successful build, and no
                // recalculation happens.
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoOfInstallmentsCannotBeLessThanTheAlreadyAdjustedInstallments"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                (txtNoInstallment as TextBox).Text = Convert.ToInt16((txtNoInstallment as TextBox).Tag).ToString();
                return;
            }
            CalculeteInstalments();
        }
        /// <summary>
        /// Asks the server for the minimum count for the current bill body and stores it both in
        /// iMinimumInstallments and in the count box's Tag. CalculeteInstalments later compares
        /// that Tag with the text.
        /// </summary>
        private void CalculateMinimumNoofInstallments()
        {
            int iNoOfAdjustments = 0;

            Output outNoInstallments = GlobalPref.CallServeRequest(TransMethods.GetMinNooftargetInstallments, m_objBillFilter.iBodyId);
            iMinimumInstallments = Convert.ToInt32(outNoInstallments.ReturnData);

            (txtNoInstallment as TextBox).Tag = iMinimumInstallments;


            // iNoOfAdjustments stays 0 here, so an empty box is seeded with 1 and other text is
            // kept.
            if (iNoOfAdjustments == 0 && (txtNoInstallment as TextBox).Text == "")
            {
                (txtNoInstallment as TextBox).Text = "1";
            }
            else if (iNoOfAdjustments > 0)
            {
                (txtNoInstallment as TextBox).Text = iNoOfAdjustments.ToString();
            }
            else if (Convert.ToDecimal((txtNoInstallment as TextBox).Text) == 0)
            {
                (txtNoInstallment as TextBox).Text = iNoOfAdjustments.ToString();
            }
        }
        /// <summary>
        /// Returns one row's amount; every value is rounded with the transaction currency's rules
        /// before comparing. Example with two decimals, total 100 over 3 rows and no previous
        /// amounts: rows get 33.33 and 33.33, and the last row takes the remaining balance, 33.34.
        /// If row 0 had a previous amount of 50, it keeps 50; then row 1 gets 33.33 and row 2 gets
        /// 16.67.
        /// </summary>
        private decimal GetInstallmentAmount(decimal dTotalAmount, decimal dPreviousAdjustedAmountTC, int iNoOfInstallments, decimal dBalanceInstallmentAmount, bool bLastRow)
        {
            decimal dTotalInstallmentAmount = 0;

            // A previous adjusted amount larger than the even share wins, so an already adjusted
            // row is never reduced below it.
            if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dTotalAmount / iNoOfInstallments, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) >= Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dPreviousAdjustedAmountTC, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)))
            {
                // The last row takes whatever balance is left, absorbing rounding differences.
                if (bLastRow)
                {
                    dTotalInstallmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBalanceInstallmentAmount, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                }
                else if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBalanceInstallmentAmount, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)) > Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dTotalAmount / iNoOfInstallments, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)))
                {
                    // When the remaining balance is smaller than the even share, the row gets only
                    // that balance, so the total is not overrun.
                    dTotalInstallmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dTotalAmount / iNoOfInstallments, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                }
                else
                {
                    dTotalInstallmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dBalanceInstallmentAmount, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                }
            }
            else
            {
                dTotalInstallmentAmount = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dPreviousAdjustedAmountTC, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
            }
            return dTotalInstallmentAmount;
        }
        /// <summary>
        /// Normalises the count and frequency, then either rebinds the existing rows or rebuilds
        /// the schedule.
        /// </summary>
        private void CalculeteInstalments()
        {
            if (!bMaintainInInvoiceCurrency)
            {
                tbConversionRateValue.Text = "1";
            }
            // Index 0 has no date step, so it is replaced by the monthly frequency.
            if (cmbRecFrequency.SelectedIndex == 0)
            {
                cmbRecFrequency.SelectedIndex = 3;
            }

            #region MinimumInstallments
            if ((txtNoInstallment as TextBox).Text == "" || (txtNoInstallment as TextBox).Text == "0")
            {
                if (iMinimumInstallments > 0)
                {
                    (txtNoInstallment as TextBox).Text = iMinimumInstallments.ToString();
                }
                else
                {
                    (txtNoInstallment as TextBox).Text = "1";
                }
            }
            // After this block, iMinimumInstallments is the number of rows to build: the typed
            // count, or the floor if the typed count was lower.
            if (Convert.ToInt32((txtNoInstallment as TextBox).Text) < iMinimumInstallments)
            {
                (txtNoInstallment as TextBox).Text = iMinimumInstallments.ToString();
            }
            else
            {
                iMinimumInstallments = Convert.ToInt32((txtNoInstallment as TextBox).Text);
            }
            #endregion

            BillAdjustment eachInstallment = null;

            decimal dTotalAmount = 0;
            decimal dInstallmentAmount = 0;
            decimal dBalanceInstallmentAmount = 0;
            
            List<BillAdjustment> arrBillIns = new List<BillAdjustment>();

            dTotalAmount = Convert.ToDecimal((txtNewrefTranCurr as TextBox).Text == string.Empty ? "0" : (txtNewrefTranCurr as TextBox).Text);
            dBalanceInstallmentAmount = dTotalAmount;
            // If the count and the frequency are unchanged since the last build, rows are not
            // recomputed; a changed total then shows only in the balance label.
            if (Convert.ToDecimal((txtNoInstallment as TextBox).Tag) == Convert.ToDecimal((txtNoInstallment as TextBox).Text) && iPreviousFrequency == cmbRecFrequency.SelectedIndex)
            {
                if (m_arrAdjustedReferences != null)
                {
                    for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                    {
                        if (m_arrAdjustedReferences[i].iRefType == 0)
                        {
                            arrBillIns.Add(m_arrAdjustedReferences[i]);
                        }
                    }
                }

                // References of type 0 replace the grid rows only when there are fewer of them
                // than the requested count.
                if (iMinimumInstallments > arrBillIns.Count)
                {
                    m_arrInstallments = arrBillIns.ToList().ToArray();
                }
                else
                {
                    arrBillIns = m_arrInstallments.ToList();

                }

                fgInstallment.DataSource = m_arrInstallments;
                fgInstallment.DataBind();
                lblBalanceInstallmentAmount.Content = (dTotalAmount - Convert.ToDecimal(m_arrInstallments.Sum(p => p.mBATDBillCurrency))).ToString();
                (txtNoInstallment as TextBox).Tag = (txtNoInstallment as TextBox).Text;
                return;
            }

            // Recorded so that the next call can detect a frequency change.
            iPreviousFrequency = cmbRecFrequency.SelectedIndex;

            int iAssignedRows = 0;

            if (m_arrAdjustedReferences != null)
            {
                iAssignedRows = m_arrAdjustedReferences.Where(p => p.iRefType == 0).ToArray().Length;
            }
            Date DueDate = new Date(dtDueDate.Date, GlobalPref.CalType);
            for (int i = 0; i < iMinimumInstallments; i++)
            {
                eachInstallment = new BillAdjustment();
                
                // iAssignedRows is above 0 only when m_arrAdjustedReferences is non-null, so
                // arrAdjReference is set. The existing reference object is reused and updated in
                // place, keeping its previous adjusted amount as a lower bound.
                if (iAssignedRows > i)
                {
                    BillAdjustment[] arrAdjReference = null;
                    if (m_arrAdjustedReferences != null)
                    {
                        arrAdjReference = m_arrAdjustedReferences.Where(p => p.iRefType == 0).ToArray();
                    }
                    eachInstallment = arrAdjReference[i];
                    dInstallmentAmount = GetInstallmentAmount(dTotalAmount, arrAdjReference[i].dPreviousAdjustedAmount, iMinimumInstallments, dBalanceInstallmentAmount, i == (iMinimumInstallments - 1));
                }
                else
                {
                    dInstallmentAmount = GetInstallmentAmount(dTotalAmount, 0, iMinimumInstallments, dBalanceInstallmentAmount, i == (iMinimumInstallments - 1));
                }
                
                // The running balance passed to the next GetInstallmentAmount call shrinks by each
                // row's amount.
                dBalanceInstallmentAmount -= dInstallmentAmount;
                // The base amount uses the overload without currency arguments, unlike the bill
                // and local amounts.
                eachInstallment.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((dInstallmentAmount * Convert.ToDecimal(tbConversionRateValue.Text))));
                eachInstallment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(dInstallmentAmount, (double)(double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals)); 
                eachInstallment.dDueDate = DueDate.Value;
                // Every row copies its tag, account, product and code from the first breakup
                // entry, so m_arrBreakupByTag needs at least one element.
                eachInstallment.iTag = m_arrBreakupByTag[0].iTag;
                eachInstallment.iAccount = m_arrBreakupByTag[0].iAccount;
                eachInstallment.iProduct = m_arrBreakupByTag[0].iProduct;
                eachInstallment.iCode = m_arrBreakupByTag[0].iCode;
                eachInstallment.mBATDConversionRate = bMaintainInInvoiceCurrency ? Convert.ToDecimal(tbConversionRateValue.Text) : 1;
                eachInstallment.iLocalCurrencyId = m_LocalCurrency.CurrencyId;
                eachInstallment.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                // The local amount is the rounded bill amount times the local rate, rounded with
                // the local currency's rules.
                eachInstallment.mBATDLocalCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(eachInstallment.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text), (double)m_LocalCurrency.GeneralRoundOff, (RoundingType)m_LocalCurrency.RoundingType, m_LocalCurrency.NoofDecimals));
                eachInstallment.mNativeCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(eachInstallment.mBATDBillCurrency, (double)(double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals));
                eachInstallment.sNarration = "";
                arrBillIns.Add(eachInstallment);
                // Advances DueDate in place for the next row.
                GetDueDateForInstallments(ref DueDate);
                // When the balance reaches exactly zero, the loop stops, so fewer rows than
                // requested can be built. For example, with a total of 100 over 3 rows and a
                // reused row holding 100, only one row is built.
                if (dBalanceInstallmentAmount == 0)
                    break;
            }
            m_arrInstallments = arrBillIns.ToArray();
            fgInstallment.DataSource = m_arrInstallments;
            fgInstallment.DataBind();
            lblBalanceInstallmentAmount.Content = (dTotalAmount - Convert.ToDecimal(m_arrInstallments.Sum(p => p.mBATDBillCurrency))).ToString();
            (txtNoInstallment as TextBox).Tag = (txtNoInstallment as TextBox).Text;
        }

        /// <summary>
        /// Moves the caller's date forward by the selected frequency: index 1 adds 7 days, index 2
        /// adds 15 days, and index 3 or any other index adds one month.
        /// </summary>
        private void GetDueDateForInstallments(ref Date DueDate)
        {
            if ((cmbRecFrequency as ComboBox).SelectedIndex == 1)
            {
                DueDate = DueDate.Add(7, DateAdd.Day);
            }
            else if ((cmbRecFrequency as ComboBox).SelectedIndex == 2)
            {
                DueDate = DueDate.Add(15, DateAdd.Day);
            }
            else if ((cmbRecFrequency as ComboBox).SelectedIndex == 3)
            {
                DueDate = DueDate.Add(1, DateAdd.Month);
            }
            else
            {
                DueDate = DueDate.Add(1, DateAdd.Month);
            }
        }
    }
}
