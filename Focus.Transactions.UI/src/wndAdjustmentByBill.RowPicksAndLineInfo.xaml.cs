/*
 * Picks an amount into the selected row of the bill-adjustment grid fgAdjustment and fills in that
 * row's invoice, local and native columns from its conversion rates. In advance mode the pick is
 * capped by what is left of the new-reference amount; otherwise it is capped by the amount still
 * to adjust. Entering a cell stores the row in m_iPickAmountControl and the column in m_iColIndex,
 * rebuilds m_lstPendingBills from the grid and refreshes the line panel, so PickAdjustments1 and
 * DisplayLineInfo read that shared state. Leaving the new-reference boxes converts between base
 * and transaction currency through m_objBillFilter.dRate. NewRefLostFocus then checks the entry
 * and re-runs the advance, assignment, instalment and PickNewRef steps.
 */
#region Using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.TranSettings.DataStructs;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Forms;
using Focus.CoreMasters.DataStructs;
using System.Windows.Controls.Primitives;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.UI;
using Focus.Common;
using Focus.Common.DataStructs;

using Focus.Common.UI;
using Focus.Security.DataStructs;
using Transitionals;
using Focus.Pos.UI;
using Focus.Pos.BusinessObjects;
using Focus.Printing.UI;
using Focus.Masters.DataStructs;
using Focus.Transactions.UI;
using Focus.MRP.DataStructs;


#endregion

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow
    {
        /// <summary>
        /// Writes a picked amount into the grid row at m_iPickAmountControl, so a row must already
        /// be selected. When cboAdjustBills.Tag is RefType.Advance it fills the mAAdID columns,
        /// mostly; otherwise it fills the mAAID columns. It then recalculates the amount to be
        /// adjusted from the column at m_iColIndex. The captions and line panel are refreshed only
        /// when the pick did not come from select-all.
        /// </summary>
        private void PickAdjustments1()
        {
            decimal dTempTotAccRefAmt = 0;
            decimal dBillAmt = 0, dInvoiceAmt = 1;

            // With bMaintainInInvoiceCurrency the pick is the bill-currency balance and
            // dInvoiceAmt is the invoice-currency balance. Otherwise both come from
            // mBAIDInvoiceCurrency, so the full-pick test at the end compares against the same
            // starting figure. Example: bill balance 100 and invoice balance 500 give dBillAmt 100
            // and dInvoiceAmt 500.
            if (bMaintainInInvoiceCurrency)
            {
                dBillAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBATDBillCurrency"));      //--Invoice Currency
                dInvoiceAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency"));//--Transaction Currency
            }
            else
            {
                dBillAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency"));      //--Invoice Currency and  Transaction Currency
                dInvoiceAmt = dBillAmt;
            }

            // CurrencyRate divides a base amount into invoice currency, and BaseLocalRate
            // multiplies an invoice amount into local currency. Example: base 500 with
            // CurrencyRate 5 gives invoice 100, and BaseLocalRate 2 gives local 200.
            decimal CurrencyRate = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDConversionRate"));
            decimal BaseLocalRate = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDLocalConversionRate"));
            int iLineSelCurrID = Convert.ToInt32(fgAdjustment.GetText(m_iPickAmountControl, "iCurrencyId"));
            if (Convert.ToInt16(cboAdjustBills.Tag) == (int)RefType.Advance)
            {
                // Totals over all rows, including this row's current advance amounts in base and
                // invoice currency.
                decimal decBillTotAmt = Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency"));
                decimal decBillAdAmt = Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDInvoiceCurrency"));

                // The available balance is txtNewref minus tbNewRefAmountAdjValue, and an empty
                // txtNewref counts as 0. A pick from that balance is made only while the advance
                // total does not exceed it; otherwise the branch below this if-block runs.
                if (decBillTotAmt <= (Convert.ToDecimal((txtNewref.Text == string.Empty ? "0" : txtNewref.Text)) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text)))
                {
                    m_iColIndex = fgAdjustment.GetColumnIndex("mAAdIDBaseCurrency");

                    decimal RowBaseAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAdIDBaseCurrency"));
                    decimal RowTransactionAmt = 0, RowInvoiceAmt = 0;

                    // The remainder is the available balance minus the advance total. If the
                    // remainder is no larger than dBillAmt, the row receives at most the
                    // remainder; otherwise the row receives the full dBillAmt. Example: new ref
                    // 1000, already adjusted 200, advance total 300 gives remainder 500. With
                    // dBillAmt 800 the remainder path is taken.
                    if (Convert.ToDecimal(Convert.ToDecimal((txtNewref.Text == string.Empty ? "0" : txtNewref.Text)) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - decBillTotAmt) <= dBillAmt)
                    {
                        // A remainder of zero or less writes nothing to the row.
                        if ((Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - decBillTotAmt) > 0)
                        {


                            // When the remainder is larger than the row's invoice balance, the row
                            // takes its whole invoice balance in base currency and its
                            // bill-currency balance as the transaction amount. Otherwise it takes
                            // the remainder in both currencies, with the transaction remainder
                            // built from the TranCurr boxes and the invoice-currency advance
                            // total.
                            if ((Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - decBillTotAmt) > Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency")))
                            {
                                RowBaseAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency"));
                                RowTransactionAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBATDBillCurrency"));
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDBaseCurrency", RowBaseAmt);
                            }
                            else
                            {
                                RowBaseAmt = Convert.ToDecimal(txtNewref.Text) - Convert.ToDecimal(tbNewRefAmountAdjValue.Text) - decBillTotAmt;
                                RowTransactionAmt = Convert.ToDecimal(txtNewrefTranCurr.Text) - Convert.ToDecimal(tbNewRefAmountAdjValueTranCurr.Text) - decBillAdAmt;
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDBaseCurrency", RowBaseAmt);
                            }
                            // Same currency as the bill filter: the transaction amount goes
                            // straight into the invoice and native columns. With
                            // bMaintainInInvoiceCurrency, native is the transaction amount divided
                            // by dRate. Otherwise every column is derived from the base amount.
                            // Example: base 500, CurrencyRate 5, BaseLocalRate 2, dRate 50 give
                            // invoice 100, local 200 and native 10.
                            if (m_objBillFilter.iCurrencyId == iLineSelCurrID)
                            {
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDInvoiceCurrency", RowTransactionAmt);
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDLocalCurrency", RowTransactionAmt * BaseLocalRate);
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", RowTransactionAmt);//Direct Conversion
                            }
                            else if (bMaintainInInvoiceCurrency)
                            {
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDInvoiceCurrency", RowTransactionAmt);
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDLocalCurrency", RowTransactionAmt * BaseLocalRate);
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", RowTransactionAmt / m_objBillFilter.dRate);
                            }
                            else
                            {
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDInvoiceCurrency", (RowBaseAmt / CurrencyRate));
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDLocalCurrency", (RowBaseAmt / CurrencyRate) * BaseLocalRate);
                                fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", RowBaseAmt / m_objBillFilter.dRate);
                            }
                        }
                    }
                    else
                    {
                        // Full pick in base currency. When the currencies match, the invoice
                        // amount is the displayed transaction amount still to adjust plus this
                        // row's current invoice amount, which adds the row's own share back.
                        // Example: 40 still to adjust and 60 already on the row give 100. The
                        // discount is then cleared.
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDBaseCurrency", dBillAmt);
                        if (m_objBillFilter.iCurrencyId == iLineSelCurrID)
                        {
                            dTempTotAccRefAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAdIDInvoiceCurrency"));
                            dBillAmt = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + dTempTotAccRefAmt;
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDInvoiceCurrency", dBillAmt);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDLocalCurrency", dBillAmt * BaseLocalRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt);//Direct Conversion
                        }
                        else
                        {
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDInvoiceCurrency", dBillAmt / CurrencyRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDLocalCurrency", (dBillAmt / CurrencyRate) * BaseLocalRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt / m_objBillFilter.dRate);
                        }
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", 0);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", 0);
                    }
                   
                }
                else
                {
                    // Here the advance total already exceeds the available balance. A non-negative
                    // pick is still written to the advance base column, while the invoice, local
                    // and native figures are written to the mAAID columns. m_iColIndex keeps its
                    // earlier value, normally the column from the last cell entry.
                    if (dBillAmt >= 0)
                    {
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAdIDBaseCurrency", dBillAmt);
                        if (m_objBillFilter.iCurrencyId == iLineSelCurrID)
                        {
                            dTempTotAccRefAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAIDInvoiceCurrency"));
                            dBillAmt = Convert.ToDecimal(txtblkAmounttobeadjustTranCurr.Text) + dTempTotAccRefAmt;
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", dBillAmt);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", dBillAmt * BaseLocalRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt);//Direct Conversion
                        }
                        else
                        {
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", dBillAmt / CurrencyRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", (dBillAmt / CurrencyRate) * BaseLocalRate);
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt / m_objBillFilter.dRate);
                        }
                    }
                }
            }
            else
            {

                // Points m_iColIndex at the base adjustment column so that
                // CalculateAmountToBeAdjust works from it.
                m_iColIndex = fgAdjustment.GetColumnIndex("mAAIDBaseCurrency");

                // The cap applies only when the base amount to adjust is non-zero. The pick is
                // limited to the amount still to adjust plus the row's current base adjustment,
                // because the row's own amount is being replaced. Example: pick 800, still to
                // adjust 300, row holds 100 gives 400.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    dTempTotAccRefAmt = Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mAAIDBaseCurrency"));
                    if (dBillAmt >= Convert.ToDecimal(txtblkAmounttobeadjust.Text) + dTempTotAccRefAmt)
                    {
                        dBillAmt = Convert.ToDecimal(txtblkAmounttobeadjust.Text) + dTempTotAccRefAmt;
                    }
                }

                // A negative pick leaves the row unchanged, discounts included.
                if (dBillAmt >= 0)
                {
                    if (m_objBillFilter.iCurrencyId == iLineSelCurrID)
                    {
                        // When the pick equals the whole bill-currency balance, the base column
                        // copies the row's invoice balance text rather than dBillAmt. Native
                        // equals the pick directly because the currencies match.
                        if (Convert.ToDecimal(fgAdjustment.GetText(m_iPickAmountControl, "mBATDBillCurrency")) == dBillAmt)
                        {
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDBaseCurrency", fgAdjustment.GetText(m_iPickAmountControl, "mBAIDInvoiceCurrency"));
                        }
                        else
                        {
                            fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDBaseCurrency", dBillAmt);
                        }
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", dBillAmt / CurrencyRate);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", (dBillAmt / CurrencyRate) * BaseLocalRate);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt);
                    }
                    else
                    {
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDBaseCurrency", dBillAmt);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDInvoiceCurrency", dBillAmt / CurrencyRate);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mAAIDLocalCurrency", (dBillAmt / CurrencyRate) * BaseLocalRate);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "mNativeCurrency", dBillAmt / m_objBillFilter.dRate);
                    }
                    // The actual discount is granted only when the pick equals dInvoiceAmt,
                    // meaning the whole bill is taken. Any capped or partial pick clears both
                    // discount columns. Example: invoice 500 capped to 400 gives discount 0.
                    if (dInvoiceAmt == dBillAmt)
                    {
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmount"));
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", fgAdjustment.GetText(m_iPickAmountControl, "dActualDiscountAmountTC"));
                    }
                    else
                    {
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmount", 0);
                        fgAdjustment.SetCellText(m_iPickAmountControl, "dDiscountAmountTC", 0);
                    }
                }
            }
            // Uses the column named by m_iColIndex, which one of the branches above set or which
            // was left over from the last cell entry.
            string strInvoiceAmoutCol = fgAdjustment.Columns[m_iColIndex].Name;

            //To calculate AmountToAdjust

            CalculateAmountToBeAdjust(strInvoiceAmoutCol, m_iPickAmountControl, m_iColIndex);

            // During select-all the captions and line panel are not refreshed for each row.
            // Outside select-all, m_lstPendingBills must hold this row index.
            if (!bSelectAllClicked)
            {
                AssignLableCaptions();
                DisplayLineInfo(m_lstPendingBills[m_iPickAmountControl]);
            }
        }

        /// <summary>
        /// If the advance base total across the grid exceeds the whole txtNewref value (empty
        /// counts as 0), shows an error and zeroes the advance base, invoice, local and native
        /// columns on every row. Any exception is shown in a message box.
        /// </summary>
        private void AdvanceAdjustments()
        {
            try
            {
                if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency")) > Convert.ToDecimal(Convert.ToDecimal((txtNewref.Text == string.Empty ? "0" : txtNewref.Text))))
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdvanceAdjustmentAmountCannotBeMoreThanNewReferenceAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    for (int i = 0; i < fgAdjustment.GridRows; i++)
                    {
                        fgAdjustment.SetCellText(i, "mAAdIDBaseCurrency", 0);
                        fgAdjustment.SetCellText(i, "mAAdIDInvoiceCurrency", 0);
                        fgAdjustment.SetCellText(i, "mAAdIDLocalCurrency", 0);
                        fgAdjustment.SetCellText(i, "mNativeCurrency", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// To select the Department
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
        private void optDepartment_SelectedIDChanged(object sender, OptionArgs o)
        {
            // Copies the selected department ID into iTag of every instalment, then rebinds
            // fgInstallment so the grid shows the new values.
            try
            {
                for (int i = 0; i < m_arrInstallments.Length; i++)
                {
                    m_arrInstallments[i].iTag = optDepartment.SelectedID;
                }
                fgInstallment.DataSource = m_arrInstallments;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// This event is to select the current line for
        /// end user basing on the cell enter event
        /// </summary>

        /// <param name="Sndr"></param>
        /// <param name="e"></param>
        private void fgAdjustment_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
        {
            try
            {
                // Entries on a negative row index, such as a header, are ignored.
                if (e.RowIndex < 0)
                {
                    return;
                }
                // This row and column are the shared state later read by PickAdjustments1 and
                // DisplayLineInfo.
                m_iPickAmountControl = e.RowIndex;

                m_iColIndex = e.ColumnIndex;
                AssignLableCaptions();
                // Rebuilds the pending list from the grid's data source on every entry, keeping
                // only the BillAdjustment items.
                m_lstPendingBills = ((object[])this.fgAdjustment.DataSource).OfType<BillAdjustment>().ToList();
                DisplayLineInfo(m_lstPendingBills[e.RowIndex]);

                // m_dCurrCellValue holds the entered amount cell's value before editing, taken
                // from the matching property for the four amount columns and 0 for any other
                // column.
                if (m_lstPendingBills.Count > e.RowIndex)
                {
                    if (e.ColumnName == "mAAIDBaseCurrency")
                    {
                        m_dCurrCellValue = m_lstPendingBills[e.RowIndex].mAAIDBaseCurrency;
                    }
                    else if (e.ColumnName == "mAAIDInvoiceCurrency")
                    {
                        m_dCurrCellValue = m_lstPendingBills[e.RowIndex].mAAIDInvoiceCurrency;
                    }
                    else if (e.ColumnName == "mAAdIDBaseCurrency")
                    {
                        m_dCurrCellValue = m_lstPendingBills[e.RowIndex].mAAdIDBaseCurrency;
                    }
                    else if (e.ColumnName == "mAAdIDInvoiceCurrency")
                    {
                        m_dCurrCellValue = m_lstPendingBills[e.RowIndex].mAAdIDInvoiceCurrency;
                    }
                    else
                    {
                        m_dCurrCellValue = 0;
                    }
                }

                // Advance rows are read-only in the base adjustment column. Other rows become
                // editable there only when the cell already holds a positive amount. In every
                // other case e.ReadOnly is left as the grid supplied it. The advance column
                // follows the same positive-amount rule.
                if (e.ColumnName == "mAAIDBaseCurrency")
                {
                    if (m_lstPendingBills.Count > e.RowIndex)
                    {
                        if (m_lstPendingBills[e.RowIndex].iRefType == (int)RefType.Advance)
                        {

                            e.ReadOnly = true;
                        }
                        else if (Convert.ToDecimal(fgAdjustment.GetText(e.RowIndex, "mAAIDBaseCurrency")) > 0)
                        {
                            e.ReadOnly = false;
                        }
                    }
                }

                else if (e.ColumnName == "mAAdIDBaseCurrency")
                {
                    if (Convert.ToDecimal(fgAdjustment.GetText(e.RowIndex, "mAAdIDBaseCurrency")) > 0)
                    {
                        e.ReadOnly = false;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// To display the voucher wise information
        /// 
        /// </summary>
        /// <param name="objBillAdjustment"></param>
        private void DisplayLineInfo(Focus.Transactions.DataStructs.BillAdjustment objBillAdjustment)
        {
            // The AED labels show the entry's original transaction amount, base amount and rate.
            // The AAD labels show the bill balances and rates. The Adj labels show this row's
            // adjusted amounts for the mode in cboAdjustBills.Tag.
            lblAEDTranAmountValue.Text = objBillAdjustment.OriginalAmountTC.ToString();
            lblAEDBaseConversionValue.Text = objBillAdjustment.mBATDConversionRate.ToString();
            lblAEDBaseAmountValue.Text = objBillAdjustment.OriginalAmount.ToString();

            // Local figures appear only when bUseLocalCurrency is set and m_iFATagId is positive.
            // The local original amount is OriginalAmountTC times the local rate, rounded by the
            // row's local settings. Example: 100 times 2 gives 200.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                lblAEDLocalConversionValue.Text = objBillAdjustment.mBATDLocalConversionRate.ToString();
                lblAEDLocalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((objBillAdjustment.OriginalAmountTC * objBillAdjustment.mBATDLocalConversionRate),
                    (double)objBillAdjustment.dLocalGeneralRoundOff, (RoundingType)objBillAdjustment.iLocalRoundingType, objBillAdjustment.iLocalNoOfDecimals);
                lblAEDLocalAmountValue.Visibility = Visibility.Visible;
                lblAEDLocalConversionValue.Visibility = Visibility.Visible;
                lblAEDLocalConversionText.Visibility = Visibility.Visible;
                lblAADLocalConversionText.Visibility = Visibility.Visible;
                lblAADLocalConversionValue.Visibility = Visibility.Visible;
            }
            else
            {
                lblAEDLocalAmountValue.Visibility = Visibility.Collapsed;
                lblAEDLocalConversionValue.Visibility = Visibility.Collapsed;
                lblAEDLocalConversionText.Visibility = Visibility.Collapsed;
                lblAADLocalConversionText.Visibility = Visibility.Collapsed;
                lblAADLocalConversionValue.Visibility = Visibility.Collapsed;
            }

            lblAADTranAmountValue.Text = objBillAdjustment.mBATDBillCurrency.ToString();
            lblAADBaseConversionValue.Text = objBillAdjustment.mBAIDConversionRate.ToString();
            lblAADBaseAmountValue.Text = Convert.ToString(objBillAdjustment.mBAIDInvoiceCurrency);
            lblAADLocalConversionValue.Text = objBillAdjustment.mBAIDLocalConversionRate.ToString();
            lblAADLocalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mBAIDLocalCurrency, (double)objBillAdjustment.dLocalGeneralRoundOff, (RoundingType)objBillAdjustment.iLocalRoundingType, objBillAdjustment.iLocalNoOfDecimals);
            lblNativeAmountValue.Text = objBillAdjustment.mNativeExchangeRate.ToString();


            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                lblAADLocalConversionValue.Visibility = Visibility.Visible;
                lblAADLocalAmountValue.Visibility = Visibility.Visible;
            }
            else
            {
                lblAADLocalConversionValue.Visibility = Visibility.Collapsed;
                lblAADLocalAmountValue.Visibility = Visibility.Collapsed;
            }

            if (bDirectConversion)
            {
                lblNativeConversion.Visibility = Visibility.Visible;
                lblNativeAmountValue.Visibility = Visibility.Visible;
            }
            else
            {
                lblNativeConversion.Visibility = Visibility.Collapsed;
                lblNativeAmountValue.Visibility = Visibility.Collapsed;
            }

            // NewReference reads the mAAID columns and Advance reads the mAAdID columns; for any
            // other tag the Adj labels keep their previous text.
            if (Convert.ToInt16(cboAdjustBills.Tag) == (int)RefType.NewReference)//NewRef
            {

                lblAdjTranAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAIDInvoiceCurrency, (double)objBillAdjustment.dGeneralRoundOff, (RoundingType)objBillAdjustment.iRoundingType, objBillAdjustment.iNoOfDecimals);
                lblAdjBaseAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAIDBaseCurrency).ToString();

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    lblAdjLocalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAIDLocalCurrency, (double)objBillAdjustment.dLocalGeneralRoundOff, (RoundingType)objBillAdjustment.iLocalRoundingType, objBillAdjustment.iLocalNoOfDecimals);
                    lblAdjLocalAmountValue.Visibility = Visibility.Visible;
                }
                else
                {
                    lblAdjLocalAmountValue.Visibility = Visibility.Collapsed;
                    lblAADLocalConversionValue.Visibility = Visibility.Collapsed;
                }
            }

            else if (Convert.ToInt16(cboAdjustBills.Tag) == (int)RefType.Advance)
            {

                lblAdjTranAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAdIDInvoiceCurrency, (double)objBillAdjustment.dGeneralRoundOff, (RoundingType)objBillAdjustment.iRoundingType, objBillAdjustment.iNoOfDecimals);
                lblAdjBaseAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAdIDBaseCurrency).ToString();

                if (bUseLocalCurrency && m_iFATagId > 0)
                {
                    lblAdjLocalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mAAdIDLocalCurrency, (double)objBillAdjustment.dLocalGeneralRoundOff, (RoundingType)objBillAdjustment.iLocalRoundingType, objBillAdjustment.iLocalNoOfDecimals);
                    lblAdjLocalAmountValue.Visibility = Visibility.Visible;
                }
                else
                {
                    lblAdjLocalAmountValue.Visibility = Visibility.Collapsed;
                }
            }
            //Native Currency
            if (bMaintainInInvoiceCurrency)
            {
                lblNativeCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mNativeCurrency, (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals).ToString();
                lblNativeCurrencyValue.Visibility = Visibility.Visible;
                lblNativeCurrencyValue.Visibility = Visibility.Visible;
            }
            else
            {
                lblNativeCurrencyValue.Visibility = Visibility.Collapsed;
                lblNativeCurrencyValue.Visibility = Visibility.Collapsed;
            }

            lblExDiffTranAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mExchangeDifference);

            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                lblExDiffLocalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(objBillAdjustment.mLocalExchangeDiff, (double)objBillAdjustment.dLocalGeneralRoundOff, (RoundingType)objBillAdjustment.iLocalRoundingType, objBillAdjustment.iLocalNoOfDecimals);
                lblExDiffLocalAmountValue.Visibility = Visibility.Visible;
            }
            else
            {
                lblExDiffLocalAmountValue.Visibility = Visibility.Collapsed;
            }
            // The reference is read from the grid row at m_iPickAmountControl, so that index must
            // match objBillAdjustment for the voucher list to belong to the same bill.
            List<long> lstReferencs = new List<long>();
            lstReferencs.Add(Convert.ToInt64(fgAdjustment.GetText(m_iPickAmountControl, "iRef")));
            GetAlreadyAjustmentVouchers(lstReferencs.ToArray());
            this.grdAdjDisplay.Visibility = Visibility.Visible;
            this.grdAdjustedGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each new-reference box's Tag acts as a floor. Without bMaintainInInvoiceCurrency the
        /// base box is checked, and the transaction box is rebuilt as the absolute value of base
        /// divided by dRate. With it the transaction box is checked, and base is rebuilt as
        /// transaction times dRate. Example: Tag 1000 with dRate 50 restores base 1000 and
        /// transaction 20.
        /// </summary>
        private void NewRefLostFocus()
        {
            try
            {
                if (!bMaintainInInvoiceCurrency)
                {
                if (Convert.ToDecimal(txtNewref.Tag) > Convert.ToDecimal(txtNewref.Text))
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewref.Tag));
                        txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(Convert.ToDecimal(txtNewref.Text) / m_objBillFilter.dRate)
                        , (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                }
                }

                else
                {
                    if (Convert.ToDecimal(txtNewrefTranCurr.Tag) > Convert.ToDecimal(txtNewrefTranCurr.Text))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeLessThanAlreadyAdjustmentAmount"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal((Math.Abs(Convert.ToDecimal(txtNewrefTranCurr.Tag)))
                        , (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
                            txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewrefTranCurr.Text) * m_objBillFilter.dRate);
                    }
                }

                // Clears the selected row to -1 before the totals are reworked.
                m_iPickAmountControl = -1;

                // If the amount to adjust minus the grid base total, on-account and new reference
                // is negative, both new-reference boxes are reset to 0 and PickNewRef runs.
                // Example: 1000 − 700 − 100 − 300 = −100 triggers the reset.
                if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) != 0)
                {
                    if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) -
                        (Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text)) - Convert.ToDecimal(txtNewref.Text) < 0)
                    {
                        txtNewref.Text = "0";
                        txtNewrefTranCurr.Text = "0";
                        PickNewRef();
                    }
                }

                // Runs the advance limit check, assigns the adjustment values, recalculates
                // instalments for InstallmentName references, then runs PickNewRef, which can
                // therefore run twice in one pass.
                if (Convert.ToInt16(cboAdjustBills.Tag) == (int)RefType.Advance)
                {
                    AdvanceAdjustments();
                }


                AssignAdjustmentValues();
                if (m_objReferenceType == ReferenceType.InstallmentName)
                {
                    CalculeteInstalments();
                }
                PickNewRef();
            }
            catch (Exception b)
            {
                System.Windows.MessageBox.Show(b.Message);
            }
        }

        /// <summary>
        /// An empty box sets both currencies to 0. For NewReference, a positive new reference
        /// together with a positive on-account zeroes both new-reference boxes and returns without
        /// NewRefLostFocus. Otherwise transaction is the absolute value of base divided by dRate,
        /// rounded by transaction-currency settings. Example: 500 divided by 50 gives 10.
        /// </summary>
        private void txtNewref_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtNewref.Text.Trim().Length == 0)
            {
                txtNewref.Text = "0";
                txtNewrefTranCurr.Text = "0";
            }
            else
            {
                if (m_objReferenceType == ReferenceType.NewReference)
                {
                    if (txtOnAccount.Text.Trim().Length > 0 &&
                        Convert.ToDecimal(txtOnAccount.Text) > 0 && Convert.ToDecimal(txtNewref.Text) > 0)
                    {
                        System.Windows.MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                        txtNewref.Text = "0";
                        txtNewrefTranCurr.Text = "0";
                        return;
                    }
                }

                    txtNewrefTranCurr.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(Convert.ToDecimal(txtNewref.Text) / m_objBillFilter.dRate)
                    , (double)m_TransactionCurrency.GeneralRoundOff, (RoundingType)m_TransactionCurrency.RoundingType, m_TransactionCurrency.NoofDecimals);
            }
            NewRefLostFocus();

        }

        /// <summary>
        /// Mirrors the base-box handler using the transaction-currency on-account box. When the
        /// entry equals the full transaction amount to adjust, base copies the base amount to
        /// adjust exactly. Otherwise base is transaction times dRate at default precision. Example:
        /// 10 times 50 gives 500.
        /// </summary>
        private void txtNewrefTranCurr_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtNewrefTranCurr.Text.Trim().Length == 0)
            {
                txtNewref.Text = "0";
                txtNewrefTranCurr.Text = "0";
            }
            else
            {
                if (m_objReferenceType == ReferenceType.NewReference)
                {
                    if (txtOnAccountTranCurr.Text.Trim().Length > 0 &&
                        Convert.ToDecimal(txtOnAccountTranCurr.Text) > 0 && Convert.ToDecimal(txtNewrefTranCurr.Text) > 0)
                    {
                        System.Windows.MessageBox.Show("When Breakup By tag is enabled use can enter either in New Referene or On Account no both");
                        txtNewref.Text = "0";
                        txtNewrefTranCurr.Text = "0";
                        return;
                    }
                }
                if (Convert.ToDecimal(txtNewrefTranCurr.Text) == Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text))
                {
                    txtNewref.Text = tbAmountToAdjustInBaseCurrencyValue.Text;
                }
                else
                {
                    txtNewref.Text = Convert.ToString(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewrefTranCurr.Text) * m_objBillFilter.dRate));
                }
            }
            NewRefLostFocus();
        }
    }
}
