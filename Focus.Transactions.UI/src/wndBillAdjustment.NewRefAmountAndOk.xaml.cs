/*
 * Part of the bill adjustment popup that works out the new-reference and on-account amounts and
 * manages the pending-bill list offered for adjustment. FilterPendingOrders rebuilds
 * m_lstPendingBills from m_arrPendingBills through FillPendingOrders according to the two combo
 * boxes. ClaculateNewReferenceAmount applies the earlier adjustments in m_arrAdjustedReferences to
 * whatever that list holds, fills empty amount boxes and drops settled bills.
 * GetAdjustedAmountAgainstNewRef and GetAlreadyAjustmentVouchers both ask the server for vouchers
 * already adjusted against a body id: the first fills the balance labels and the second lists the
 * vouchers in a popup. CheckAdjustments tests the entered amounts against the grid totals and
 * disables btnOk when they do not fit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Microsoft.Win32;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndBillAdjustment.xaml
	/// </summary>
	public partial class wndBillAdjustment : FControls.FPopupWindow, IComponentConnector
	{
		#region Private Functions

		/// <summary>
		/// Totals the new-reference amount, takes the on-account amount from
		/// m_arrAdjustedReferences, and applies each adjusted reference to the pending bill with
		/// the same iRef. Entries for the filtered customer and body are handled in the first
		/// block, and its continue keeps them out of the general loop below. All other entries go
		/// only to the general loop. Any exception is caught and shown as a message, such as a zero
		/// mBAIDConversionRate in the division or non-numeric text in the amount boxes.
		/// </summary>
		private void ClaculateNewReferenceAmount()
		{
			try
			{
				decimal m_mAdjustment = 0;
                decimal m_mOnAccountAdjustment = 0;
				if (m_arrAdjustedReferences != null)
				{
					for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
					{
						if (m_arrAdjustedReferences[i] != null)
						{
                            // A filter body id of 0 accepts entries from every body, but the
                            // customer must still match iCode.
                            if (m_objBillFilter.iBodyId == m_arrAdjustedReferences[i].iBodyId || m_objBillFilter.iBodyId == 0)
                            {
                                if (m_objBillFilter.iCustomerId == m_arrAdjustedReferences[i].iCode)
                                {
                                    if (m_arrAdjustedReferences[i].iRefType == (int)ReferenceType.NewRef)
                                    {
                                        // Only NewRef rows marked CurrentRow count toward the
                                        // new-reference total; other NewRef rows are skipped
                                        // without touching any pending bill.
                                        if (m_arrAdjustedReferences[i].CurrentRow)
                                            m_mAdjustment = m_mAdjustment + m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                        else
                                            continue;
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == (int)ReferenceType.OnAccount)
                                    {
                                        // Assigned rather than added, so when several on-account
                                        // entries qualify, the last one in the array wins.
                                        m_mOnAccountAdjustment = m_arrAdjustedReferences[i].mBATDBaseCurrency;
                                    }
                                    else if (m_arrAdjustedReferences[i].iRefType == 2)
                                    {
                                        // bChangeIndex is set only when the pending list is empty
                                        // at this point, and iChangeIndexCount counts each entry
                                        // that arrives that way; a non-empty list clears the flag.
                                        if (m_lstPendingBills.Count == 0)
                                        {
                                            bChangeIndex = true;
                                            iChangeIndexCount++;
                                        }
                                        else
                                        {
                                            bChangeIndex = false;
                                        }
                                        for (int j = 0; j < m_lstPendingBills.Count; j++)
                                        {
                                            if (m_lstPendingBills[j].iRef == m_arrAdjustedReferences[i].iRef)
                                            {
                                                // For a current row the adjustment is added to the
                                                // bill's adjusted base amount, and the other
                                                // currencies are derived from it. Example: an
                                                // existing 200 plus 300 gives 500 base. With
                                                // mBAIDConversionRate 50 that is 10 in invoice
                                                // currency, and with mBAIDLocalConversionRate 2 it
                                                // is 20 local. With mBATDConversionRate 48 the
                                                // exchange difference is (50 - 48) × 10 = 20.
                                                if (m_arrAdjustedReferences[i].CurrentRow)
                                                {
                                                    m_lstPendingBills[j].Select = true;
                                                    m_lstPendingBills[j].mAAIDBaseCurrency = (m_lstPendingBills[j].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mAAIDBaseCurrency);
                                                    m_lstPendingBills[j].mAAIDInvoiceCurrency = m_lstPendingBills[j].mAAIDBaseCurrency / m_lstPendingBills[j].mBAIDConversionRate;
                                                    m_lstPendingBills[j].mAAIDLocalCurrency = m_lstPendingBills[j].mAAIDInvoiceCurrency * m_lstPendingBills[j].mBAIDLocalConversionRate;
                                                    m_lstPendingBills[j].mExchangeDifference = (m_lstPendingBills[j].mBAIDConversionRate - m_lstPendingBills[j].mBATDConversionRate) * m_lstPendingBills[j].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[j].mLocalExchangeDiff = (m_lstPendingBills[j].mBAIDLocalConversionRate - m_lstPendingBills[j].mBATDLocalConversionRate) * m_lstPendingBills[j].mAAIDInvoiceCurrency;

                                                    m_lstPendingBills[j].sNarration = m_arrAdjustedReferences[i].sNarration;
                                                }
                                                else
                                                {
                                                    // For a row that is not current, its adjustment is
                                                    // taken off the bill's balances, and the row's
                                                    // exchange differences are added back to the base
                                                    // and local figures.
                                                    m_lstPendingBills[j].mBATDBaseCurrency = m_lstPendingBills[j].mBATDBaseCurrency - m_arrAdjustedReferences[i].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mExchangeDifference;
                                                    m_lstPendingBills[j].mBATDBillCurrency = m_lstPendingBills[j].mBATDBillCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[j].mBATDLocalCurrency = m_lstPendingBills[j].mBATDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency + m_arrAdjustedReferences[i].mLocalExchangeDiff;
                                                    m_lstPendingBills[j].mBAIDInvoiceCurrency = m_lstPendingBills[j].mBAIDInvoiceCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                                    m_lstPendingBills[j].mBAIDLocalCurrency = m_lstPendingBills[j].mBAIDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency + m_arrAdjustedReferences[i].mLocalExchangeDiff;
                                                }
                                            }
                                        }
                                    }
                                    // Every matched-customer entry of any reference type ends
                                    // here, so none of them reaches the general loop below.
                                    continue;
                                }
                            }
                            // Entries from another body or another customer are still applied to
                            // any pending bill with the same iRef.
                            for (int iBill = 0; iBill < m_lstPendingBills.Count; iBill++)
                            {
                                if (m_lstPendingBills[iBill].iRef == m_arrAdjustedReferences[i].iRef)
                                {
                                    if (m_arrAdjustedReferences[i].CurrentRow)
                                    {
                                        m_lstPendingBills[iBill].Select = true;
                                        m_lstPendingBills[iBill].mAAIDBaseCurrency = (m_lstPendingBills[iBill].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mAAIDBaseCurrency);
                                        m_lstPendingBills[iBill].mAAIDInvoiceCurrency = m_lstPendingBills[iBill].mAAIDBaseCurrency / m_lstPendingBills[iBill].mBAIDConversionRate;
                                        m_lstPendingBills[iBill].mAAIDLocalCurrency = m_lstPendingBills[iBill].mAAIDInvoiceCurrency * m_lstPendingBills[iBill].mBAIDLocalConversionRate;
                                        m_lstPendingBills[iBill].mExchangeDifference = (m_lstPendingBills[iBill].mBAIDConversionRate - m_lstPendingBills[iBill].mBATDConversionRate) * m_lstPendingBills[iBill].mAAIDInvoiceCurrency;
                                        m_lstPendingBills[iBill].mLocalExchangeDiff = (m_lstPendingBills[iBill].mBAIDLocalConversionRate - m_lstPendingBills[iBill].mBATDLocalConversionRate) * m_lstPendingBills[iBill].mAAIDInvoiceCurrency;

                                        m_lstPendingBills[iBill].sNarration = m_arrAdjustedReferences[i].sNarration;
                                    }

                                    // This mirrors the branch above, but the local figures are
                                    // reduced differently than in the matched-customer path.
                                    if (!m_arrAdjustedReferences[i].CurrentRow)
                                    {
                                        m_lstPendingBills[iBill].mBATDBaseCurrency = m_lstPendingBills[iBill].mBATDBaseCurrency - m_arrAdjustedReferences[i].mAAIDBaseCurrency + m_arrAdjustedReferences[i].mExchangeDifference;
                                        m_lstPendingBills[iBill].mBATDBillCurrency = m_lstPendingBills[iBill].mBATDBillCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                        m_lstPendingBills[iBill].mBAIDInvoiceCurrency = m_lstPendingBills[iBill].mBAIDInvoiceCurrency - m_arrAdjustedReferences[i].mAAIDInvoiceCurrency;
                                        m_lstPendingBills[iBill].mBAIDLocalCurrency = m_lstPendingBills[iBill].mBAIDLocalCurrency - m_arrAdjustedReferences[i].mAAIDLocalCurrency;
                                    }
                                }
                            }
						}
					}
				}
                // A box is filled only when it is empty or zero, so an amount already present is
                // kept; totals are shown as absolute values.
                if (Convert.ToDecimal(txtNewref.Text == "" ? "0" : txtNewref.Text) == 0)
                {
                    txtNewref.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_mAdjustment));
                }
                if (Convert.ToDecimal(txtOnAccount.Text == "" ? "0" : txtOnAccount.Text) == 0)
                {
                    txtOnAccount.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_mOnAccountAdjustment));
                }

				// Bills whose base balance formats to zero at the configured precision are
				// dropped; with two decimals, for example, 0.004 becomes 0 and the bill is
				// removed. j is stepped back after RemoveAt so that the element shifting into slot
				// j is not skipped.
				for (int j = 0; j < m_lstPendingBills.Count; j++)
				{
					if (Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_lstPendingBills[j].mBATDBaseCurrency))) == 0)
					{
						m_lstPendingBills.RemoveAt(j);
						j--;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Sums the amounts of vouchers already adjusted against the filter's body id and shows
		/// that sum and the remaining balance of the new reference. Unlike
		/// ClaculateNewReferenceAmount, this method does not map empty txtNewref text to 0 and has
		/// no catch, so txtNewref must already hold a number.
		/// </summary>
		private void GetAdjustedAmountAgainstNewRef()
		{
			decimal m_mAdjustment = decimal.Zero;
			Output retVal = GlobalPref.CallServeRequest(TransMethods.GetAdjustedVouchersAgainstReference, m_objBillFilter.iBodyId);
			arrAdjustedVouchers = (AdjustedVouchers[])retVal.ReturnData;
			if (arrAdjustedVouchers != null && arrAdjustedVouchers.Length > 0)
			{
				for (int i = 0; i < arrAdjustedVouchers.Length; i++)
				{
					m_mAdjustment = m_mAdjustment + arrAdjustedVouchers[i].AdjustedAmount;
				}

				tbNewRefAmountAdjValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_mAdjustment));
				// The balance is the new-reference amount less the absolute adjusted total, e.g.
				// 1000 - 150 = 850. The same absolute total is kept in txtNewref.Tag.
				tbNewRefBalAmountValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(txtNewref.Text) - Math.Abs(m_mAdjustment));
				txtNewref.Tag = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Math.Abs(m_mAdjustment));  
   
			}

			// This is also true when the server returns no vouchers, so the adjustment border is
			// hidden then too.
			if (m_mAdjustment == 0)
			{
				brdAdjBrd.Visibility = Visibility.Collapsed;
			}
			// Fires only when the new-reference amount is 0 and a positive total has already been
			// adjusted against it, e.g. 150 against 0. The window then closes with DialogResult
			// false.
			if (m_mAdjustment > Convert.ToDecimal(txtNewref.Text) && Convert.ToDecimal(txtNewref.Text) == 0)
			{
				FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotChangeVendor"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
				this.DialogResult = false;
				this.Close();
			}

		}

		/// <summary>
		/// Shows a scrollable 500 by 200 popup at the mouse position over fgAdjustment, listing
		/// each voucher already adjusted against iBodyId with its adjusted amount. Nothing is shown
		/// when the server returns an empty array. Because StaysOpen is false, a click outside the
		/// popup closes it.
		/// </summary>
		private void GetAlreadyAjustmentVouchers(int iBodyId)
		{
			AdjustedVouchers[] voucherData = (AdjustedVouchers[])GlobalPref.CallServeRequest(
					TransMethods.GetAdjustedVouchersAgainstReference, iBodyId).ReturnData;
			if (voucherData.Length == 0)
				return;

			Popup popup = new Popup();
			popup.PopupAnimation = PopupAnimation.Fade;
			popup.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
			popup.PlacementTarget = fgAdjustment;
			popup.StaysOpen = false;
			popup.AllowsTransparency = true;
			popup.Width = 500;
			popup.Height = 200;
			ScrollViewer scr = new ScrollViewer();
			scr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

			RGrid grid = new RGrid();
			grid.Columns.Add(new ColumnDetails { HeaderText = "Voucher No", Width = 200 });
			grid.Columns.Add(new ColumnDetails { HeaderText = "Adjusted Amount", Width = 200 });
			// Row i of the grid matches voucher i because one row is added before each pair of
			// cells is set. The amount uses plain ToString rather than the decimal-precision
			// formatting used elsewhere.
			for (int i = 0; i < voucherData.Length; i++)
			{
				grid.AddRows(1);
				grid.SetCellText(i, 0, voucherData[i].VoucherNo);
				grid.SetCellText(i, 1, voucherData[i].AdjustedAmount.ToString());
			}
			scr.Content = grid;
			popup.Child = scr;
			popup.IsOpen = true;
		}

		/// <summary>
		/// Rebuilds m_lstPendingBills from m_arrPendingBills, keeping only reference types up to
		/// OnAccount; when m_arrPendingBills is null, the list is left as it was. Today's date
		/// comes from the configured calendar type and is compared with each bill's due date.
		/// </summary>
		private void FilterPendingOrders()
		{
			try
			{
				if (m_arrPendingBills != null)
				{
					Date objToday = new Date();
					objToday = objToday.GetToday(GlobalPref.CalType);
					m_lstPendingBills.Clear();
					for (int i = 0; i < m_arrPendingBills.Length; i++)
					{
						if (m_arrPendingBills[i].iRefType <= (int)ReferenceType.OnAccount)
						{
							// The branches are tried in order, so the adjust-bills choice is
							// checked first: index 0 takes NewRef bills and index 1 takes
							// OnAccount bills. A bill that misses both can still be kept by
							// cboShowBills, where index 1 keeps bills due today or later and index
							// 2 keeps overdue ones. For example, with cboAdjustBills at 0 and
							// cboShowBills at 1, an OnAccount bill due later is still listed. Each
							// bill is added at most once.
							if (cboAdjustBills.SelectedIndex == 0 && m_arrPendingBills[i].iRefType == (int)ReferenceType.NewRef)
							{
								this.FillPendingOrders(i);
							}
							else if (cboAdjustBills.SelectedIndex == 1 && m_arrPendingBills[i].iRefType == (int)ReferenceType.OnAccount)
							{
								this.FillPendingOrders(i);
							}
							else if (m_arrPendingBills[i].dDueDate >= objToday.Value && cboShowBills.SelectedIndex == 1)
							{
								this.FillPendingOrders(i);
							}
							else if (m_arrPendingBills[i].dDueDate < objToday.Value && cboShowBills.SelectedIndex == 2)
							{
								this.FillPendingOrders(i);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Appends the pending bill at iBillLoop to m_lstPendingBills; an index outside the array
		/// raises an exception that is shown as a message.
		/// </summary>
		private void FillPendingOrders(int iBillLoop)
		{
			try
			{
				BillAdjustment m_objAdjustedBills = new BillAdjustment();
				m_objAdjustedBills = m_arrPendingBills[iBillLoop];
				m_lstPendingBills.Add(m_objAdjustedBills);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Returns false and disables btnOk when the amounts do not fit, and returns true
		/// otherwise. A zero or negative amount to adjust skips both checks and also returns true.
		/// A conversion failure, such as empty txtNewref text in the installment check, is shown as
		/// a message and returns false.
		/// </summary>
		private bool CheckAdjustments()
		{
			try
			{
				// Empty text is written back as "0" so that the conversions below do not fail on
				// it.
				if (tbAmountToAdjustInBaseCurrencyValue.Text == "")
				{
					tbAmountToAdjustInBaseCurrencyValue.Text = "0";
				}

				if (Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) > 0)
				{
					// The grid's adjusted total plus the on-account and new-reference amounts must
					// not exceed the amount to adjust. Example: 1000 - 600 - 300 - 200 = -100, so
					// the check fails.
					if ((Convert.ToDecimal(tbAmountToAdjustInBaseCurrencyValue.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")))
					- (Convert.ToDecimal(txtOnAccount.Text == string.Empty ? "0" : txtOnAccount.Text))
					- (Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text)) < 0)
					{
						FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalAdjustmentAmountCannotBeGreaterThanAvailableAdjustmentAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
						btnOk.IsEnabled = false;
						return false;
					}

					// For an installment reference, the installment grid's base-currency total
					// must equal the new-reference amount exactly.
					if (m_objReferenceType == ReferenceType.InstRef && Convert.ToDecimal(txtNewref.Text) != Convert.ToDecimal(fgInstallment.GetTotal("mBATDBaseCurrency")))
					{
						FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTotalInstallmentsAmountCannotBeDifferentFromNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
						btnOk.IsEnabled = false;
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			return true;
		}
		#endregion

		#region Form Events

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			OK();
		}

		#endregion
	}
}
