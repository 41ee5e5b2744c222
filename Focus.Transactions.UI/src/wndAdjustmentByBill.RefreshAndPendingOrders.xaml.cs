/*
 * Reloads pending bills for the adjustment-by-bill popup and rebuilds its adjustment, tag-breakup
 * and installment views. RefreshScreenData drives the work: it recalculates amounts, shows or
 * hides the local-currency conversion, gets pending bills through GetPendingOrders, drops adjusted
 * references whose tag is no longer in the filter, and then builds the grid for the current
 * m_objReferenceType. The helpers share fields rather than passing values:
 * m_arrAdjustedReferences, m_arrPendingBills, m_lstPendingBills, m_arrBreakupByTag and
 * m_arrInstallments are read or replaced in place. bChangeIndex, iChangeIndexCount and
 * cboAdjustBills.Tag let a refresh switch between the Against References and Advance modes. Most
 * methods catch exceptions and show the message in a message box.
 */
namespace Focus.Transactions.UI
{   
    using System;    
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;    
    using System.Windows.Controls;
    using Focus.Common;
    using Focus.Common.DataStructs;
    using System.Windows.Markup;
    using System.Data;
    using Focus.Transactions.DataStructs;
    using FControls;
    using TranSettings.DataStructs;

    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FPopupWindow  
    {
        #region Validation

        /// <summary>
        /// For references of type 2 or 5 with a positive tag and the same master type as the
        /// filter, removes each reference whose tag does not appear in
        /// m_objBillFilter.BreakUpFilter. The check runs only if at least one filter entry has a
        /// non-zero tag. For example, with filter tags {3, 7}, a reference tagged 4 is removed and
        /// one tagged 7 is kept. If every filter tag is 0, nothing is removed.
        /// </summary>
        private void RemoveChangedAgainstRefOnTagChange()
        {
            #region Remove Adjusted Reference which are not in Tag Filtering
            if (m_arrAdjustedReferences == null)
                return;

            // The array is copied into a list so entries can be removed by index, and the result
            // is written back to m_arrAdjustedReferences at the end.
            List<BillAdjustment> lstAdj = new List<BillAdjustment>();
            lstAdj.AddRange(m_arrAdjustedReferences);

            for (int iAdjustLoop = 0; iAdjustLoop < lstAdj.Count; iAdjustLoop++)
            {
                if (lstAdj[iAdjustLoop].iRefType == 2 ||
                    lstAdj[iAdjustLoop].iRefType == 5)
                {
                    if (lstAdj[iAdjustLoop].iTag > 0 && m_objBillFilter.BreakUpFilter != null)
                    {
                        for (int iLoop = 0; iLoop < m_objBillFilter.BreakUpFilter.Length; iLoop++)
                        {
                            if (m_objBillFilter.BreakUpFilter[iLoop].iTag != 0)
                            {
                                if (lstAdj.Count > 0)
                                {
                                    if (lstAdj[iAdjustLoop].iMasterTypeId == m_objBillFilter.iMasterTypeId)
                                    {
                                        // The count is zero only when no filter entry carries this
                                        // reference's tag.
                                        if ((m_objBillFilter.BreakUpFilter.Where(p => p.iTag == lstAdj[iAdjustLoop].iTag).Select(i => i.iTag).ToArray().Distinct()).Count() == 0)
                                        {
                                            // Stepping the index back after RemoveAt makes the
                                            // outer loop look again at the entry that moved into
                                            // this slot. The inner loop stops here, since this
                                            // entry is already removed.
                                            lstAdj.RemoveAt(iAdjustLoop);
                                            iAdjustLoop--;
                                            break;
                                        }                               
                                    }
                                }
                            }
                        }
                    }
                }
            }

            m_arrAdjustedReferences = lstAdj.ToArray();
            #endregion
        }

        /// <summary>
        /// Removes nothing. It sets m_bTagChanged to true at the first reference that has iRefType
        /// 1 or lower, a positive iRef and a non-zero previous adjusted amount, and whose tag has
        /// no row in m_arrBreakupByTag. The flag is never cleared here, and m_arrAdjustedReferences
        /// is rebuilt from an unchanged copy.
        /// </summary>
        private void CheckAdjustementsOnTagChanged()
        {
            #region Remove Adjusted Reference which are not in Tags.
            if (m_arrAdjustedReferences == null)
                return;

            List<BillAdjustment> lstAdj = new List<BillAdjustment>();
            lstAdj.AddRange(m_arrAdjustedReferences);

            for (int iAdjustLoop = 0; iAdjustLoop < lstAdj.Count; iAdjustLoop++)
            {
                if (lstAdj[iAdjustLoop].iRefType <= 1)
                {
                    if (lstAdj[iAdjustLoop].iRef > 0 && lstAdj[iAdjustLoop].dPreviousAdjustedAmount != 0)
                    {
                        if (m_arrBreakupByTag != null)
                        {
                            // A count of zero means no breakup-by-tag row carries this reference's
                            // tag.
                            if (((from p in m_arrBreakupByTag where p.iTag == lstAdj[iAdjustLoop].iTag select p).ToArray().Select(i => i.iTag).ToArray().Distinct()).Count() == 0)
                            {
                                m_bTagChanged = true;
                                break;
                            }
                        }
                    }
                }                
            }

            m_arrAdjustedReferences = lstAdj.ToArray();
            #endregion
        }

        #region RefreshScreenData

        private bool RefreshScreenData()
        {
            try
            {
                CalculateAdjustmentAmount();

                // The local-currency rows appear only when local currency is in use and m_iFATagId
                // is positive. Otherwise both rows are collapsed.
                if (bUseLocalCurrency && m_iFATagId > 0)
                {   
                    tbLocalConversionRateValue.Text = DecimalPrecisionVal.GetConversionStringValueWithNoOfDecimal(Convert.ToDecimal(m_LocalCurrency.ExchangeRate));
                    // The local amount is the transaction amount text multiplied by the exchange
                    // rate, then rounded with the local currency's round-off, rounding type and
                    // decimals. For example, 100 at a rate of 3.5 gives 350, formatted to
                    // NoofDecimals.
                    tbAmtToAdjInLocalCurrencyValue.Text = DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(Convert.ToDecimal(tbAmtToAdjInTransCurrencyValue.Text) * Convert.ToDecimal(m_LocalCurrency.ExchangeRate), ((DefaultCurrency)m_LocalCurrency).GeneralRoundOff, ((DefaultCurrency)m_LocalCurrency).RoundingType, ((DefaultCurrency)m_LocalCurrency).NoofDecimals);
                    grdLocalCurrConversionValue.Visibility = System.Windows.Visibility.Visible;
                    grdLocalCurrConversionRate.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    grdLocalCurrConversionValue.Visibility = System.Windows.Visibility.Collapsed;
                    grdLocalCurrConversionRate.Visibility = System.Windows.Visibility.Collapsed;
                }
                // If the tag cannot be assigned, the refresh stops before any pending bills are
                // loaded.
                if (!AssignARAPTag(false))
                    return false;

                FormBreakupByTagData(m_arrBreakupByTag);
                CheckAdjustementsOnTagChanged();

                // With no pending bills yet, they are fetched. With bills already loaded, they are
                // only filtered again when nothing is adjusted, and fetched again otherwise.
                if (m_arrPendingBills == null || m_arrPendingBills.Length == 0)
                {
                    GetPendingOrders();
                    if (m_arrPendingBills != null)
                    {
                        // Bills came back from the server, but none passed FilterPendingOrders, so
                        // the screen switches to the other mode.
                        if (m_arrPendingBills.Length != 0 && m_lstPendingBills.Count == 0)
                        {
                            bChangeIndex = true;
                            iChangeIndexCount++;
                            if (bChangeIndex && iChangeIndexCount <= 1)
                            {
                                iChangeIndexCount++;
                                // cboAdjustBills.Tag toggles between 0 and 1, and the new value
                                // decides which radio button gets checked.
                                cboAdjustBills.Tag = Convert.ToInt16(cboAdjustBills.Tag) == 0 ? 1 : 0;
                                if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                                {
                                    // RadioButton_Checked_1 is detached only from the button that
                                    // is not being set, and reattached right after. The Checked
                                    // handler of the button being checked is left as it is.
                                    cmbAdvanceAdjustments.Checked -= new RoutedEventHandler(RadioButton_Checked_1);
                                    cmbAgainstReferences.IsChecked = true;
                                    cmbAdvanceAdjustments.Checked += new RoutedEventHandler(RadioButton_Checked_1);
                                }
                                else
                                {
                                    cmbAgainstReferences.Checked -= new RoutedEventHandler(RadioButton_Checked_1);
                                    cmbAdvanceAdjustments.IsChecked = true;
                                    cmbAgainstReferences.Checked += new RoutedEventHandler(RadioButton_Checked_1);
                                }

                                bChangeIndex = false;
                                // Returns before any grid is built, so the views stay as they were
                                // for this call.
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    if (m_arrAdjustedReferences == null || m_arrAdjustedReferences.Length == 0)
                        FilterPendingOrders();
                    else
                        GetPendingOrders();
                }

                CheckForOnlyBaseCurrency();
                RemoveChangedAgainstRefOnTagChange();
                ClaculateNewReferenceAmount();
                GetAdjustedAmountAgainstNewRef();
                
                // bChangeIndex is cleared before the recursive call, so the nested refresh cannot
                // take this branch again.
                if (bChangeIndex && iChangeIndexCount <= 1)
                {
                    bChangeIndex = false;
                    RefreshScreenData();
                    return false;
                }
                CreateAdjustmentGridColumnsNew();
                // The adjusted and to-be-adjusted totals, in base and transaction currency, are
                // reset to zero before the grids are filled.
                txtblkAmountadjusted.Text = "0";
                txtblkAmountadjustedTranCurr.Text = "0";
                txtblkAmounttobeadjust.Text = "0";
                txtblkAmounttobeadjustTranCurr.Text = "0";
                if (m_objReferenceType == ReferenceType.Tag)//Tag
                {
                    // Adds the adjusted amounts into the tag rows, builds the tag columns, and
                    // then checks the adjustment against those totals.
                    GetBreakupByTag();
                    CreateTagWiseBreakupGridColumns();
                    CheckAdjustmentAmountWithBreakupByTag();
                }
                else if (m_objReferenceType == ReferenceType.Installment)
                {
                    GetInstallments();
                    CalculateMinimumNoofInstallments();
                    CreateInstallmentGridColumns();
                    if (m_arrAdjustedReferences != null)
                    {
                        // With exactly one adjusted reference, the installments are always
                        // recalculated rather than taken from m_arrInstallments.
                        if (m_arrAdjustedReferences.Length == 1)
                        {
                            CalculeteInstalments();
                        }
                        else
                        {
                            if (m_arrInstallments != null)
                            {
                                // The frequency index comes from the difference between the first
                                // two due dates, as returned by Date subtraction. A single
                                // installment counts as 30. For example, 10 selects index 1, 21
                                // selects index 2 (the earlier branch matches first), and 30
                                // selects index 3. A value below 7 leaves the selection unchanged.
                                int iDiff = 0;
                                if (m_arrInstallments.Length > 1)
                                {
                                    Date dtFirstDue = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                                    Date dtSecondDue = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                                    iDiff = dtSecondDue - dtFirstDue;
                                }
                                else
                                {
                                    iDiff = 30;
                                }
                                if (iDiff >= 7 && iDiff <= 14)
                                {
                                    cmbRecFrequency.SelectedIndex = 1;
                                }
                                else if (iDiff >= 15 && iDiff <= 21)
                                {
                                    cmbRecFrequency.SelectedIndex = 2;
                                }
                                else if (iDiff >= 21)
                                {
                                    cmbRecFrequency.SelectedIndex = 3;
                                }
                                
                                // Text and Tag both hold the installment count, so the shown value
                                // and the stored value start out the same.
                                txtNoInstallment.Text = m_arrInstallments.Length.ToString();
                                txtNoInstallment.Tag = m_arrInstallments.Length.ToString();
                       
                                fgInstallment.DataSource = m_arrInstallments;
                            }
                            else
                            {
                                CalculeteInstalments();
                            }
                        }
                    }
                    else if (m_arrInstallments == null)
                    {
                        CalculeteInstalments();
                    }
                    else
                    {
                        int iDiff = 0;
                        if (m_arrInstallments.Length > 1)
                        {
                            Date dtFirstDue = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                            Date dtSecondDue = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                            iDiff = dtSecondDue - dtFirstDue;
                        }
                        else
                        {
                            iDiff = 30;
                        }
                        if (iDiff >= 7 && iDiff <= 14)
                        {
                            cmbRecFrequency.SelectedIndex = 1;
                        }
                        else if (iDiff >= 15 && iDiff <= 21)
                        {
                            cmbRecFrequency.SelectedIndex = 2;
                        }
                        else if (iDiff >= 21)
                        {
                            cmbRecFrequency.SelectedIndex = 3;
                        }

                        txtNoInstallment.Text = m_arrInstallments.Length.ToString();
                        txtNoInstallment.Tag = m_arrInstallments.Length.ToString();
                     
                        fgInstallment.DataSource = m_arrInstallments;
                    }
                }

                AssignAdjustmentValues();
                // bAdComment becomes true when any adjusted reference is of installment type and
                // is marked as the current row. The combo is enabled for each reference checked
                // before that match.
                bool bAdComment = false;
                if (m_arrAdjustedReferences != null)
                {
                    if (m_arrAdjustedReferences.Length > 0)
                    {
                        for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                        {
                            if ((m_arrAdjustedReferences[i].iRefType == (int)ReferenceType.Installment) && (m_arrAdjustedReferences[i].CurrentRow == true))
                            {
                                bAdComment = true;
                                break;
                            }
                            else
                            {
                                cboAdjustBills.IsEnabled = true;
                            }
                        }
                    }
                }

                // In mode 0, a zero base-currency adjustment total together with bAdComment
                // enables the combo. If a switch is still pending, the mode is also flipped once.
                if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                {
                    if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) == 0 && bAdComment == true)
                    {
                        cboAdjustBills.IsEnabled = true;

                        if (bChangeIndex && iChangeIndexCount <= 1)
                        {
                            iChangeIndexCount++;
                            cboAdjustBills.Tag = Convert.ToInt16(cboAdjustBills.Tag) == 0 ? 1 : 0;
                            if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                            {
                                cmbAdvanceAdjustments.IsChecked = true; //Changes as the error was coming while selecting Advance in Against Reference(7236)
                            }
                            else
                            {
                                cmbAdvanceAdjustments.IsChecked = true;
                            }

                            bChangeIndex = false;
                        }
                    }
                }
                else
                {
                    // The mode 1 branch mirrors the mode 0 branch, checking Against References or
                    // Advance according to the toggled Tag.
                    if (Convert.ToInt16(cboAdjustBills.Tag) == 1)
                        if (Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency")) == 0 && bAdComment == true)
                        {
                            cboAdjustBills.IsEnabled = true;
                            if (bChangeIndex && iChangeIndexCount <= 1)
                            {
                                iChangeIndexCount++;
                                cboAdjustBills.Tag = Convert.ToInt16(cboAdjustBills.Tag) == 0 ? 1 : 0;
                                if (Convert.ToInt16(cboAdjustBills.Tag) == 0)
                                {
                                    cmbAgainstReferences.IsChecked = true;
                                }
                                else
                                {


                                    cmbAdvanceAdjustments.IsChecked = true;
                                }

                                bChangeIndex = false;
                            }
                        }
                }
                // Called last, after all grids and values for the current mode are set.
                PreFetchData();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Runs only when m_bExchRateChanged is set, and does not clear that flag. Each selected
        /// pending bill is deselected and then reselected through CheckedChanged, so its amounts
        /// are worked out again at the new rate. m_arrPendingBills must not be null here, since its
        /// Length is read without a check.
        /// </summary>
        private void ReCalculateOnExchangeRateChange()
        {
            if (!m_bExchRateChanged)
            {
                return;
            }
            bool bReCalculated = false;
            for (int iLoop = 0; iLoop < m_arrPendingBills.Length; iLoop++)
            {
                if (m_arrPendingBills[iLoop].Select == true)
                {
                    bReCalculated = true;
                    CheckedChanged("colSelect", iLoop, false, false);
                    CheckedChanged("colSelect", iLoop, true, false);
                }
            }
            // The grid layout is updated and redrawn only if at least one bill was recalculated.
            if (bReCalculated == true)
            {
                fgAdjustment.UpdateLayout();
                fgAdjustment.InvalidateVisual();
            }
        }        
        #endregion

        #region Get Pending Orders
        /// <summary>
        /// Fills m_objBillFilter from the screen state, asks the server for pending bills, filters
        /// them into m_lstPendingBills, and widens the transaction and local precisions to the
        /// largest decimals among the filtered bills.
        /// </summary>
        private void GetPendingOrders()
        {
            try
            {
                // Only the sign of dAmount is sent: 1 when m_bPositiveAmount is true, and -1
                // otherwise.
                if (m_bPositiveAmount)
                    m_objBillFilter.dAmount = 1;
                else
                    m_objBillFilter.dAmount = -1;

                m_objBillFilter.iShowBills = Convert.ToInt16(cboShowBills.Tag);
                m_objBillFilter.bPendingInvoice = true;
                m_objBillFilter.bMaintainInInvoiceCurrency = bMaintainInInvoiceCurrency;
                // When neither master type id is set, the request carries master type 0 and every
                // breakup filter tag is set to 0. Otherwise the against-reference master type is
                // used.
                if (m_iAgainstRefMasterTypeId == 0 && m_iNewRefMasterTypeId == 0)
                {
                    m_objBillFilter.iMasterTypeId = 0;
                    if (m_objBillFilter.BreakUpFilter != null)
                    for (int i = 0; i <= m_objBillFilter.BreakUpFilter.Length - 1; i++)
                    {
                        m_objBillFilter.BreakUpFilter[i].iTag = 0;
                        m_objBillFilter.iMasterTypeId = 0;
                    }
                }
                else
                    m_objBillFilter.iMasterTypeId = m_iAgainstRefMasterTypeId; 

                // ReturnData is cast to BillAdjustment[]. Any other type throws and ends up in the
                // catch block.
                Output objResult = (Output)GlobalPref.CallServeRequest(TransMethods.GetPendingBills, m_objBillFilter);

                m_arrPendingBills = (BillAdjustment[])(objResult.ReturnData);
                FilterPendingOrders();

                // Precision only grows here. For example, a current value of 2 with bills of 3 and
                // 2 decimals becomes 3.
                for (int i = 0; i < m_lstPendingBills.Count; i++)
                {
                    if (m_iPrecision < m_lstPendingBills[i].iNoOfDecimals)
                        m_iPrecision = m_lstPendingBills[i].iNoOfDecimals;

                    if (m_iLocalPrecision < m_lstPendingBills[i].iLocalNoOfDecimals)
                        m_iLocalPrecision = m_lstPendingBills[i].iLocalNoOfDecimals;
                }

                // With no filtered bills, both precisions fall back to the decimals of the
                // transaction currency and the local currency.
                if (m_lstPendingBills.Count == 0)
                {
                    m_iPrecision = ((DefaultCurrency)m_TransactionCurrency).NoofDecimals;
                    m_iLocalPrecision = ((DefaultCurrency)m_LocalCurrency).NoofDecimals;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region GetBreakupByTag

        /// <summary>
        /// For each adjusted reference of type 0, adds its mAAdIDBaseCurrency to the first breakup
        /// row with the same tag. Amounts are added to whatever the rows already hold, so each
        /// row's current value is the starting point. A null m_arrBreakupByTag throws inside the
        /// loop, and the error is shown in a message box.
        /// </summary>
        private void GetBreakupByTag()
        {
            try
            {
                Date dtDate = new Date();
                dtDate = dtDate.GetToday(GlobalPref.CalType);

                if (m_arrAdjustedReferences != null)
                {
                    if (m_arrAdjustedReferences.Length != 0)
                    {
                        for (int i = 0; i < m_arrAdjustedReferences.Length; i++)
                        {
                            if (m_arrAdjustedReferences[i] != null)
                            {
                                if (m_arrAdjustedReferences[i].iRefType == 0)
                                {
                                    for (int j = 0; j < m_arrBreakupByTag.Length; j++)
                                    {
                                        if (m_arrBreakupByTag[j].iTag == m_arrAdjustedReferences[i].iTag)
                                        {
                                            m_arrBreakupByTag[j].mAAdIDBaseCurrency = m_arrBreakupByTag[j].mAAdIDBaseCurrency + m_arrAdjustedReferences[i].mAAdIDBaseCurrency;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Forming grid by tag

        /// <summary>
        /// Builds installment rows only when more than one reference is adjusted, copying each
        /// reference of type 0 into a new BillAdjustment. If no row is produced, m_arrInstallments
        /// keeps its previous value.
        /// </summary>
        private void GetInstallments()
        {
            try
            {
                Date dtDate = new Date();
                dtDate = dtDate.GetToday(GlobalPref.CalType);

                List<BillAdjustment> lstAdj = new List<BillAdjustment>();

                if (m_arrAdjustedReferences != null)
                {
                    if (m_arrAdjustedReferences.Length > 1)
                    {
                        for (int j = 0; j < m_arrAdjustedReferences.Length; j++)
                        {
                            if (m_arrAdjustedReferences[j].iRefType == 0)
                            {
                                BillAdjustment objAdj = new BillAdjustment();
                                objAdj.sReference = m_arrAdjustedReferences[j].sReference;
                                objAdj.iBodyId = m_arrAdjustedReferences[j].iBodyId;
                                objAdj.iRefType = m_arrAdjustedReferences[j].iRefType;
                                objAdj.iRef = m_arrAdjustedReferences[j].iRef;
                                objAdj.mBATDBaseCurrency = m_arrAdjustedReferences[j].mBATDBaseCurrency;
                                objAdj.dDueDate = m_arrAdjustedReferences[j].dDueDate;
                                objAdj.iTag = m_arrAdjustedReferences[j].iTag;
                                objAdj.iAccount = m_arrAdjustedReferences[j].iAccount;
                                objAdj.iProduct = m_arrAdjustedReferences[j].iProduct;
                                objAdj.iCode = m_arrAdjustedReferences[j].iCode;
                                objAdj.mBATDConversionRate = m_arrAdjustedReferences[j].mBATDConversionRate;
                                objAdj.mBATDBillCurrency = m_arrAdjustedReferences[j].mBATDBillCurrency;
                                objAdj.mNativeCurrency = m_arrAdjustedReferences[j].mNativeCurrency;
                                // The local currency id and conversion rate come from the current
                                // screen, not from the stored reference. The rate text must parse
                                // as a decimal, or the copy stops and the error is shown.
                                objAdj.iLocalCurrencyId = ((DefaultCurrency)m_LocalCurrency).CurrencyId;
                                objAdj.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                                objAdj.mBATDLocalCurrency = m_arrAdjustedReferences[j].mBATDLocalCurrency;
                                objAdj.mAAIDBaseCurrency = m_arrAdjustedReferences[j].mAAIDBaseCurrency;
                                objAdj.sNarration = m_arrAdjustedReferences[j].sNarration;
                                objAdj.NegetiveAmount = m_arrAdjustedReferences[j].NegetiveAmount;

                                objAdj.dPreviousAdjustedAmount = m_arrAdjustedReferences[j].dPreviousAdjustedAmount;
                                objAdj.dPreviousAdjustedAmountTC = m_arrAdjustedReferences[j].dPreviousAdjustedAmountTC;
                                lstAdj.Add(objAdj);
                            }
                        }
                    }
                }

                if (lstAdj.ToArray().Length != 0)
                    m_arrInstallments = lstAdj.ToArray();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #endregion
    }
}
