/*
 * Manages a bill adjustment popup's installment schedule and its tag-wise breakup grid. The
 * breakup grid's columns are rebuilt from m_arrBreakupByTag, and the bound rows decide which tag,
 * account and product columns are shown. When the installment count box loses focus, the count is
 * bounded, then CalculeteInstalments splits the new-reference amount into dated rows in
 * m_arrInstallments and binds them to fgInstallment. The smallest allowed count is the number of
 * paid installments, which CalculateMinimumNoofInstallments keeps in txtNoInstallment.Tag. When an
 * installment amount cell is left, the grid's total is checked against the balance still open on
 * the new reference, and the amount is converted to invoice currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Masters.DataStructs;
using System.Windows.Baml2006;
using Focus.TranSettings.DataStructs;
using System.Windows.Documents;
using Focus.Common.UI;
using FWC = FocusWpfControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// This window allows to adjust bills. The amount to be adjusted will be given, and the amount to be
    /// adjusted by business partner will also be given. The adjusted amount will be displayed.
    /// </summary>
    public partial class wndBillAdjustment : FPopupWindow
    {
        /// <summary>
        /// Acts only when the cell left is in the mBATDBaseCurrency column; edits to other columns
        /// pass through untouched. It checks the column total against the unadjusted new-reference
        /// balance and then corrects or converts the edited row.
        /// </summary>
        private void fgInstallment_CellLeave(object Sndr, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // Open balance is the new-reference amount (an empty box counts as 0) minus the
                // fgAdjustment total of mAAdIDBaseCurrency. For example, a new reference of 1000
                // with 200 already adjusted leaves 800.
                Decimal remAmountToBeAdjusted = Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAdIDBaseCurrency"));
                if (e.ColumnName == "mBATDBaseCurrency")
                {
                    // The whole installment column is checked, not just this row. With 800 open,
                    // rows of 500 and 350 total 850 and take this branch.
                    if (Convert.ToDecimal(fgInstallment.GetTotal("mBATDBaseCurrency")) > remAmountToBeAdjusted)
                    {
                        // Inside the over-balance case, a row set below the amount already
                        // adjusted against it is put back to that adjusted amount. The method then
                        // returns, so the row's invoice-currency amount is not recomputed.
                        if (Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mBATDBaseCurrency")) < Convert.ToDecimal(fgInstallment.GetText(e.RowIndex, "mAAIDBaseCurrency")))
                        {
                            // MessageBoxImage.Hand shows the error (stop) icon, the same one used
                            // by every validation message in this file.
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeLessThanAlreadyAdjustedAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", fgInstallment.GetText(e.RowIndex, "mAAIDBaseCurrency"));
                            return;
                        }
                        else
                        {
                            // The row's amount is not below what was already adjusted, so the
                            // overflow comes from this edit; the row is zeroed.
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInstallmentsAmountCannotBeGreaterThanAvailableBalanceOfNewReferenceAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            // The cell is cleared by index and again by name. Both calls address
                            // the same cell, because this branch only runs for the
                            // mBATDBaseCurrency column.
                            fgInstallment.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                            fgInstallment.SetCellText(e.RowIndex, "mBATDBaseCurrency", 0);
                        }
                    }
                    else
                    {
                        fgInstallment.SetCellText(e.RowIndex, "mBAIDInvoiceCurrency", Convert.ToDouble(fgInstallment[e.RowIndex, e.ColumnIndex]) / Convert.ToDouble(tbConversionRateValue.Text));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any conversion failure, such as non-numeric text in txtNewref or the rate box,
                // ends here as a plain message box. Cells already set earlier in the method keep
                // their new values.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Creates the grid columns for tag wise breakup.
        /// </summary>
        private void CreateTagWiseBreakupGridColumns()
        {
            // m_arrBreakupByTag must not be null here, because Length is read without a check and
            // this method has no catch.
            bool bIsProduct = false;
            bool bIsTag = false;
            // Every breakup row is scanned. One row with a positive product or tag is enough to
            // treat the whole breakup as having products or tags.
            for (int iIndex = 0; iIndex < m_arrBreakupByTag.Length; iIndex++)
            {
                if (m_arrBreakupByTag[iIndex].iProduct > 0)
                {
                    bIsProduct = true;
                }
                if (m_arrBreakupByTag[iIndex].iTag > 0)
                {
                    bIsTag = true;
                }
            }
            // This can only turn m_bProductNewRef off, never on. The field stays true only if some
            // row carries a product, and the change persists for later uses of the field.
            if (m_bProductNewRef)
                m_bProductNewRef = bIsProduct;
            // With no master type for the new-reference tag, the tag column stays hidden even when
            // rows carry tag ids.
            if (m_iNewRefMasterTypeId == 0)
                bIsTag = false;
            // Clearing first lets this method be called again without adding duplicate columns.
            fgTagWiseBreakUp.Columns.Clear();

            //Hidden
            GridColumnDetails theCode = new GridColumnDetails();
            // The hidden columns still bind row keys through DataPropertyname, so those values
            // stay with each grid row without being displayed.
            theCode.Hidden = true;
            theCode.DataType = ColumnDataType.Integer;
            theCode.HeaderText = GlobalPref.GetResourceValueResx("colCode");
            theCode.DataPropertyname = "iCode";
            theCode.Name = "iCode";
            theCode.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theCode);

            GridColumnDetails theRefID = new GridColumnDetails();
            theRefID.Hidden = true;
            theRefID.DataType = ColumnDataType.Integer;
            theRefID.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
            theRefID.DataPropertyname = "iBodyId";
            theRefID.Name = "iBodyId";
            theRefID.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theRefID);

            GridColumnDetails theRef = new GridColumnDetails();
            theRef.Hidden = true;
            theRef.DataType = ColumnDataType.Char;
            theRef.HeaderText = GlobalPref.GetResourceValueResx("colRef");
            theRef.DataPropertyname = "iRef";
            theRef.Name = "iRef";
            theRef.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theRef);

            GridColumnDetails theRefType = new GridColumnDetails();
            theRefType.Hidden = true;
            theRefType.DataType = ColumnDataType.Byte;
            theRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
            theRefType.DataPropertyname = "iRefType";
            theRefType.Name = "iRefType";
            theRefType.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theRefType);

            GridColumnDetails theCurrencyId = new GridColumnDetails();
            theCurrencyId.Hidden = true;
            theCurrencyId.DataType = ColumnDataType.Integer;
            theCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
            theCurrencyId.DataPropertyname = "iCurrencyId";
            theCurrencyId.Name = "iCurrencyId";
            theCurrencyId.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theCurrencyId);

            GridColumnDetails theARTag = new GridColumnDetails();
            theARTag.Hidden = true;
            theARTag.DataType = ColumnDataType.Integer;
            theARTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
            theARTag.DataPropertyname = "iARTag";
            theARTag.Name = "iARTag";
            theARTag.Hidden = true;
            theARTag.DataType = ColumnDataType.Integer;
            fgTagWiseBreakUp.AddColumnToGrid(theARTag);

            GridColumnDetails theAPTag = new GridColumnDetails();
            theAPTag.Hidden = true;
            theAPTag.DataType = ColumnDataType.Integer;
            theAPTag.HeaderText = GlobalPref.GetResourceValueResx("colCode");
            theAPTag.DataPropertyname = "iAPTag";
            theAPTag.Name = "iAPTag";
            theAPTag.Hidden = true;
            theAPTag.DataType = ColumnDataType.Integer;
            fgTagWiseBreakUp.AddColumnToGrid(theAPTag);


            //Non-Editable
            GridColumnDetails theReference = new GridColumnDetails();
            // The document number column is marked read-only and is also hidden.
            theReference.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
            theReference.DataPropertyname = "sReference";
            theReference.Name = "sReference";
            theReference.Width = 150;
            theReference.ReadOnly = true;
            theReference.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theReference);

            GridColumnDetails theDueDate = new GridColumnDetails();
            theDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
            theDueDate.DataPropertyname = "dDueDate";
            theDueDate.DataType = ColumnDataType.Integer;
            theDueDate.Name = "dDueDate";
            // DateRange sets how the grid edits dDueDate; the column is read-only, so due dates
            // change only through CalculeteInstalments.
            theDueDate.ColumnType = GridColumnType.DateRange;
            theDueDate.ReadOnly = true;
            theDueDate.Width = 150;
            fgTagWiseBreakUp.AddColumnToGrid(theDueDate);


            // The tag column takes its header from m_strNewRefTagName and looks up masters of type
            // m_iNewRefMasterTypeId. It stores iMasterId and shows sName, and it is visible only
            // when the scan above found a tagged row.
            GridColumnDetails theTag = new GridColumnDetails();
            theTag.HeaderText = m_strNewRefTagName;
            theTag.ColumnType = GridColumnType.TextBoxButton;
            theTag.DisplayColumn = "sName";
            theTag.PrimaryColumn = "iMasterId";
            theTag.DataPropertyname = "iTag";
            theTag.OptType = OptionControlType.MASTER;
            theTag.DataType = ColumnDataType.Integer;
            theTag.MasterTypeId = m_iNewRefMasterTypeId;
            theTag.Name = "iTag";
            theTag.Width = 150;
            theTag.ReadOnly = true;
            theTag.Hidden = !bIsTag;
            fgTagWiseBreakUp.AddColumnToGrid(theTag);

            GridColumnDetails theAccount = new GridColumnDetails();
            theAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
            theAccount.ColumnType = GridColumnType.TextBoxButton;
            theAccount.DisplayColumn = "sName";
            theAccount.PrimaryColumn = "iMasterId";
            theAccount.DataPropertyname = "iAccount";
            theAccount.OptType = OptionControlType.MASTER;
            theAccount.DataType = ColumnDataType.Integer;
            // The account lookup uses the fixed master type id 1 and is shown only when
            // m_bAccountNewRef is set.
            theAccount.MasterTypeId = 1;
            theAccount.Name = "iAccount";
            theAccount.Width = 150;
            theAccount.ReadOnly = true;
            if (!m_bAccountNewRef)
                theAccount.Hidden = true;
            theAccount.Customizable = false;
            fgTagWiseBreakUp.AddColumnToGrid(theAccount);

            GridColumnDetails theProduct = new GridColumnDetails();
            theProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
            theProduct.ColumnType = GridColumnType.TextBoxButton;
            theProduct.DisplayColumn = "sName";
            theProduct.PrimaryColumn = "iMasterId";
            theProduct.DataPropertyname = "iProduct";
            theProduct.OptType = OptionControlType.MASTER;
            theProduct.DataType = ColumnDataType.Integer;
            // The product lookup uses the fixed master type id 2. It is shown only when
            // m_bProductNewRef survived the product scan at the top of the method.
            theProduct.MasterTypeId = 2;
            theProduct.Name = "iProduct";
            theProduct.Width = 150;
            theProduct.ReadOnly = true;
            if (!m_bProductNewRef)
                theProduct.Hidden = true;
            theProduct.Customizable = false;
            fgTagWiseBreakUp.AddColumnToGrid(theProduct);

            GridColumnDetails theConvRate = new GridColumnDetails();
            theConvRate.DataType = ColumnDataType.Decimal;
            theConvRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            theConvRate.DataPropertyname = "mBATDConversionRate";
            theConvRate.Width = 150;
            theConvRate.ColumnType = GridColumnType.Formatted;
            theConvRate.ReadOnly = true;
            theConvRate.Name = "mBATDConversionRate";
            theConvRate.Hidden = true;
            // Conversion rate columns keep 6 decimals, while amount columns use the configured
            // precision from DecimalPrecisionVal.
            theConvRate.Precision = 6;
            // The conversion rate, bill currency and base currency columns share the same test.
            // They are grouped under one header when the setting is not base-currency-only or
            // amounts are kept in invoice currency.
            if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
            {
                theConvRate.Hidden = false;
                theConvRate.GroupHeader = "Bill Amount Transaction Date";
            }
            else
            {
                theConvRate.Hidden = true;
            }
            fgTagWiseBreakUp.AddColumnToGrid(theConvRate);

            GridColumnDetails theBillCurrency = new GridColumnDetails();
            theBillCurrency.DataType = ColumnDataType.Decimal;
            theBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
            theBillCurrency.DataPropertyname = "mBATDBillCurrency";
            theBillCurrency.Width = 150;
            theBillCurrency.ColumnType = GridColumnType.Formatted;
            theBillCurrency.ReadOnly = true;
            theBillCurrency.Name = "mBATDBillCurrency";
            theBillCurrency.Hidden = true;
            theBillCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
            {
                theBillCurrency.Hidden = false;
                theBillCurrency.GroupHeader = "Bill Amount Transaction Date";
            }
            else
            {
                theBillCurrency.Hidden = true;
            }
            fgTagWiseBreakUp.AddColumnToGrid(theBillCurrency);
            GridColumnDetails theBaseCurrency = new GridColumnDetails();


            theBaseCurrency.DataType = ColumnDataType.Decimal;
            theBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
            theBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
            theBaseCurrency.Width = 150;
            theBaseCurrency.ColumnType = GridColumnType.Formatted;
            theBaseCurrency.ReadOnly = true;
            theBaseCurrency.Name = "mBATDBaseCurrency";
            // The base currency amount is always visible and totalled. Its condition below only
            // adds the group header, whereas the two columns before it are hidden when the
            // condition fails.
            theBaseCurrency.ShowTotal = true;
            theBaseCurrency.Hidden = false;
            theBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
            {
                theBaseCurrency.Hidden = false;
                theBaseCurrency.GroupHeader = "Bill Amount Transaction Date";
            }
            fgTagWiseBreakUp.AddColumnToGrid(theBaseCurrency);

            FControls.GridColumnDetails theLocalCcyId = new FControls.GridColumnDetails();
            theLocalCcyId.ColumnType = FControls.GridColumnType.TextBoxButton;
            theLocalCcyId.OptType = OptionControlType.CMB_DB_OPTION;
            theLocalCcyId.DataType = FControls.ColumnDataType.Integer;
            theLocalCcyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
            theLocalCcyId.DataPropertyname = "iLocalCurrencyId";
            theLocalCcyId.Name = "iLocalCurrencyId";
            // All three local currency columns (currency, rate and amount) appear only when local
            // currency is used and m_iFATagId is positive.
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                theLocalCcyId.Hidden = false;
            }
            else
            {
                theLocalCcyId.Hidden = true;
            }
            // The currency picker reads the vCore_CurrencyExchange view, stores iCurrencyId and
            // displays sCurrencyCode.
            theLocalCcyId.TableView = "vCore_CurrencyExchange";
            theLocalCcyId.PrimaryColumn = "iCurrencyId";
            theLocalCcyId.DisplayColumn = "sCurrencyCode";
            theLocalCcyId.Width = 50;
            theLocalCcyId.GroupHeader = "Bill Amount Transaction Date";
            fgTagWiseBreakUp.AddColumnToGrid(theLocalCcyId);

            GridColumnDetails theLocalconvrate = new GridColumnDetails();
            theLocalconvrate.DataType = ColumnDataType.Decimal;
            theLocalconvrate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            theLocalconvrate.DataPropertyname = "mBATDLocalConversionRate";
            theLocalconvrate.Width = 150;
            theLocalconvrate.ColumnType = GridColumnType.Formatted;
            theLocalconvrate.ReadOnly = true;
            theLocalconvrate.Name = "mBATDLocalConversionRate";
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                theLocalconvrate.Hidden = false;
            }
            else
            {
                theLocalconvrate.Hidden = true;
            }
            theLocalconvrate.Precision = 6;
            theLocalconvrate.GroupHeader = "Bill Amount Transaction Date";
            fgTagWiseBreakUp.AddColumnToGrid(theLocalconvrate);

            GridColumnDetails theLocalCurrency = new GridColumnDetails();
            theLocalCurrency.DataType = ColumnDataType.Decimal;
            theLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
            theLocalCurrency.DataPropertyname = "mBATDLocalCurrency";
            theLocalCurrency.Width = 150;
            theLocalCurrency.ColumnType = GridColumnType.Formatted;
            theLocalCurrency.ReadOnly = true;
            theLocalCurrency.Name = "mBATDLocalCurrency";
            theLocalCurrency.ShowTotal = true;
            if (bUseLocalCurrency && m_iFATagId > 0)
            {
                theLocalCurrency.Hidden = false;
            }
            else
            {
                theLocalCurrency.Hidden = true;
            }
            theLocalCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            theLocalCurrency.GroupHeader = "Bill Amount Transaction Date";
            fgTagWiseBreakUp.AddColumnToGrid(theLocalCurrency);

            GridColumnDetails theInvoiceConvRate = new GridColumnDetails();
            theInvoiceConvRate.DataType = ColumnDataType.Decimal;
            theInvoiceConvRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
            theInvoiceConvRate.DataPropertyname = "mBAIDConversionRate";
            theInvoiceConvRate.Width = 150;
            theInvoiceConvRate.ColumnType = GridColumnType.Formatted;
            theInvoiceConvRate.ReadOnly = true;
            theInvoiceConvRate.Name = "mBAIDConversionRate";
            // From here on, the invoice-currency, adjusted-amount and exchange-difference columns
            // are always hidden. They are still bound, so their row values are kept.
            theInvoiceConvRate.Hidden = true;
            theInvoiceConvRate.Precision = 6;
            fgTagWiseBreakUp.AddColumnToGrid(theInvoiceConvRate);

            GridColumnDetails theInvCurrency = new GridColumnDetails();
            theInvCurrency.DataType = ColumnDataType.Decimal;
            theInvCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            theInvCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
            theInvCurrency.Width = 150;
            theInvCurrency.ColumnType = GridColumnType.Formatted;
            theInvCurrency.ReadOnly = true;
            theInvCurrency.ShowTotal = true;
            theInvCurrency.Name = "mBAIDInvoiceCurrency";
            theInvCurrency.Hidden = true;
            theInvCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theInvCurrency);

            GridColumnDetails theAmountAdjustedBase = new GridColumnDetails();
            theAmountAdjustedBase.DataType = ColumnDataType.Decimal;
            theAmountAdjustedBase.DataPropertyname = "mAAIDBaseCurrency";
            theAmountAdjustedBase.Width = 150;
            theAmountAdjustedBase.ColumnType = GridColumnType.Formatted;
            theAmountAdjustedBase.ReadOnly = false;
            theAmountAdjustedBase.ShowTotal = true;
            theAmountAdjustedBase.Name = "mAAIDBaseCurrency";
            theAmountAdjustedBase.Hidden = true;
            theAmountAdjustedBase.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theAmountAdjustedBase);

            GridColumnDetails theAmountAdjustedInvCurrency = new GridColumnDetails();
            theAmountAdjustedInvCurrency.DataType = ColumnDataType.Decimal;
            theAmountAdjustedInvCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            theAmountAdjustedInvCurrency.DataPropertyname = "mAAIDInvoiceCurrency";
            theAmountAdjustedInvCurrency.Width = 150;
            theAmountAdjustedInvCurrency.ColumnType = GridColumnType.Formatted;
            theAmountAdjustedInvCurrency.ReadOnly = true;
            theAmountAdjustedInvCurrency.ShowTotal = false;
            theAmountAdjustedInvCurrency.Name = "mAAIDInvoiceCurrency";
            theAmountAdjustedInvCurrency.Hidden = true;
            theAmountAdjustedInvCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theAmountAdjustedInvCurrency);

            GridColumnDetails theAdvanceAdjustedBase = new GridColumnDetails();
            theAdvanceAdjustedBase.DataType = ColumnDataType.Decimal;
            theAdvanceAdjustedBase.DataPropertyname = "mAAdIDBaseCurrency";
            theAdvanceAdjustedBase.Width = 150;
            theAdvanceAdjustedBase.ColumnType = GridColumnType.Formatted;
            theAdvanceAdjustedBase.ReadOnly = false;
            theAdvanceAdjustedBase.ShowTotal = false;
            theAdvanceAdjustedBase.Name = "mAAdIDBaseCurrency";
            theAdvanceAdjustedBase.Hidden = true;
            theAdvanceAdjustedBase.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theAdvanceAdjustedBase);

            GridColumnDetails theAdvanceAdjustedInvCurrency = new GridColumnDetails();
            theAdvanceAdjustedInvCurrency.DataType = ColumnDataType.Decimal;
            theAdvanceAdjustedInvCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
            theAdvanceAdjustedInvCurrency.DataPropertyname = "mAAdIDInvoiceCurrency";
            theAdvanceAdjustedInvCurrency.Width = 150;
            theAdvanceAdjustedInvCurrency.ColumnType = GridColumnType.Formatted;
            theAdvanceAdjustedInvCurrency.ReadOnly = true;
            theAdvanceAdjustedInvCurrency.Name = "mAAdIDInvoiceCurrency";
            theAdvanceAdjustedInvCurrency.ShowTotal = false;
            theAdvanceAdjustedInvCurrency.Hidden = true;
            theAdvanceAdjustedInvCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theAdvanceAdjustedInvCurrency);

            GridColumnDetails theExchDiff = new GridColumnDetails();
            theExchDiff.DataType = ColumnDataType.Decimal;
            theExchDiff.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
            theExchDiff.DataPropertyname = "mExchangeDifference";
            theExchDiff.Width = 150;
            theExchDiff.ColumnType = GridColumnType.Formatted;
            theExchDiff.ReadOnly = true;
            theExchDiff.Name = "mExchangeDifference";
            theExchDiff.ShowTotal = false;
            theExchDiff.Hidden = true;
            theExchDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theExchDiff);

            GridColumnDetails theNarration = new GridColumnDetails();
            theNarration.DataType = ColumnDataType.Decimal;
            theNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
            theNarration.DataPropertyname = "sNarration";
            theNarration.Width = 250;
            theNarration.ColumnType = GridColumnType.NoEdit;
            theNarration.Name = "sNarration";
            theNarration.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theNarration);

            //Hidden
            GridColumnDetails theYearId = new GridColumnDetails();
            theYearId.Hidden = true;
            theYearId.DataType = ColumnDataType.Byte;
            theYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
            theYearId.DataPropertyname = "iYearId";
            theYearId.Name = "iRefType";
            theYearId.Hidden = true;
            fgTagWiseBreakUp.AddColumnToGrid(theYearId);

            GridColumnDetails theOriginalAmount = new GridColumnDetails();
            theOriginalAmount.DataType = ColumnDataType.Decimal;
            // The header is a literal rather than a resource string. The column is hidden but
            // still totalled.
            theOriginalAmount.HeaderText = "OriginalAmount";
            theOriginalAmount.DataPropertyname = "OriginalAmount";
            theOriginalAmount.Width = 150;
            theOriginalAmount.ColumnType = GridColumnType.Formatted;
            theOriginalAmount.ReadOnly = true;
            theOriginalAmount.Name = "OriginalAmount";
            theOriginalAmount.ShowTotal = true;
            theOriginalAmount.Hidden = true;
            theOriginalAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
            fgTagWiseBreakUp.AddColumnToGrid(theOriginalAmount);

            // The grid is bound only after every column is defined, so each row of
            // m_arrBreakupByTag fills its columns by property name.
            fgTagWiseBreakUp.RowHeaderVisible = true;
            fgTagWiseBreakUp.ShowSerialNumber = true;
            fgTagWiseBreakUp.DataSource = m_arrBreakupByTag;
            fgTagWiseBreakUp.AlternateRowsBackColor = System.Windows.Media.Brushes.Beige;
        }

        #region New Ref Installments
        
        /// <summary>
        /// Installment will be added/removed  based on the No of Installments which was entered by the user.
        /// </summary>
        /// <param name="sender">Object of the control that raised the event,</param>
        /// <param name="e">Event arguments.</param>
        private void txtNoInstallment_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box is treated as one installment before any numeric check.
            if (txtNoInstallment.Text == "")
            {
                txtNoInstallment.Text = "1";

            }
            // From here the text is assumed to be an integer; otherwise Convert.ToInt32 throws
            // FormatException. A single installment forces frequency index 3, which
            // CalculeteInstalments steps by one month.
            if (Convert.ToInt32(txtNoInstallment.Text) == 1)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRecuranceFrequencyCheck"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                cmbRecFrequency.SelectedIndex = 3;
            }
            // The count may not exceed the new-reference amount rounded to a whole number.
            // Math.Round uses banker's rounding, so 12.5 becomes 12 and 12.6 becomes 13, and a
            // count of 20 against 12.6 is cut to 13. This check applies only to counts up to 600.
            if (txtNewref.Text != string.Empty && Convert.ToInt32(txtNoInstallment.Text) > Math.Round(Convert.ToDecimal(txtNewref.Text)) && Convert.ToInt32(txtNoInstallment.Text) <= 600)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoOfInstallmentsCannotExceedAmount"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtNoInstallment.Text = Math.Round(Convert.ToDecimal(txtNewref.Text)).ToString();
            }
            else if (Convert.ToInt32(txtNoInstallment.Text) > 600)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoOfInstallmentsCannotExceed600"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtNoInstallment.Text = "600";
            }
            // Tag holds the number of installments already paid, set by
            // CalculateMinimumNoofInstallments. A Tag that was never set converts to 0, so there
            // is then no floor.
            if (Convert.ToInt16(txtNoInstallment.Tag) > Convert.ToInt16(txtNoInstallment.Text == "" ? "1" : txtNoInstallment.Text))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoOfInstallmentsCannotBeLessThanTheAlreadyAdjustedInstallments"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Below the paid count, the text reverts to that count and the method returns
                // without recalculating, so the grid keeps its previous schedule.
                txtNoInstallment.Text = Convert.ToInt16(txtNoInstallment.Tag).ToString();
                return;

            }
            // Recalculation runs only after all the bounds above have been applied to the text.
            CalculeteInstalments();
        }

        /// <summary>
        /// Calculate Minimum Required No of Installments
        /// </summary>   
        private void CalculateMinimumNoofInstallments()
        {
            int instalcount = 0;
            int minInstallment = 0;
            // The server returns the count of paid installments for the bill's body id. That count
            // becomes the lowest value txtNoInstallment_LostFocus accepts.
            minInstallment = Convert.ToInt32((GlobalPref.CallServeRequest(TransMethods.RowCountOfInstallmentsPaid, m_objBillFilter.iBodyId)).ReturnData);
            txtNoInstallment.Tag = minInstallment;
            // An empty box defaults to one installment.
            if (instalcount == 0 && txtNoInstallment.Text == "")
            {
                txtNoInstallment.Text = "1";
            }
            else if (instalcount > 0)
            {
                txtNoInstallment.Text = Convert.ToString(instalcount);
            }
            else
            {
                if (Convert.ToDecimal(txtNoInstallment.Text) == Decimal.Zero)
                {
                    txtNoInstallment.Text = Convert.ToString(instalcount);
                }
            }
        }

        /// <summary>
        /// Calculets the instalments, and populates the installment grid.
        /// </summary>
        private void CalculeteInstalments()
        {
            try
            {
                // Index 0 has no stepping rule of its own, so it is replaced by the monthly index
                // 3.
                if (cmbRecFrequency.SelectedIndex == 0)
                {
                    cmbRecFrequency.SelectedIndex = 3;
                }
                // A count of empty or "0" becomes 1, which keeps the division below from dividing
                // by zero.
                if (txtNoInstallment.Text == "" || txtNoInstallment.Text == "0")
                {
                    txtNoInstallment.Text = "1";
                }

                BillAdjustment objBillAdjustment;

                Decimal remAmountToBeAdjusted = default(Decimal);
                Decimal currentInstallmentAmount = default(Decimal);

                // Open balance is the new-reference amount minus the fgAdjustment total of
                // mAAIDBaseCurrency.
                remAmountToBeAdjusted = Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text) - Convert.ToDecimal(fgAdjustment.GetTotal("mAAIDBaseCurrency"));
                // Each installment gets an equal share of the open balance. For example, 900 over
                // 3 gives 300 each.
                currentInstallmentAmount = remAmountToBeAdjusted / Convert.ToInt32(Math.Ceiling(Convert.ToDouble(txtNoInstallment.Text)));
                // The running amount is reset to the full new-reference amount. Each non-final row
                // subtracts its rounded share from it, and the last row takes whatever remains.
                remAmountToBeAdjusted = Convert.ToDecimal(txtNewref.Text == string.Empty ? "0" : txtNewref.Text);
                // Scheduling starts on the date in dtDueDate, so the first installment falls on
                // that date.
                Date calculatedDueDate = new Date(dtDueDate.Date, GlobalPref.CalType);

                List<BillAdjustment> objBillAdjustmentList = new List<BillAdjustment>();
                int iNoOfInstal = 1;

                // A fractional count such as "2.5" makes Convert.ToInt32 throw. The catch below
                // then shows the error and leaves the grid unchanged.
                iNoOfInstal = Convert.ToInt32(txtNoInstallment.Text);
                int iTempIndex = 0;

                // With an existing schedule, the old frequency is inferred from the gap between
                // the first two due dates. A single installment is assumed to be 30 days apart.
                if (m_arrInstallments != null)
                {
                    //Checking the installment Date Interval
                    int intervalGap = 0;
                    if (m_arrInstallments.Length > 1)
                    {
                        Date dtFirstDue = new Date(m_arrInstallments[0].dDueDate, GlobalPref.CalType);
                        Date dtSecondDue = new Date(m_arrInstallments[1].dDueDate, GlobalPref.CalType);
                        intervalGap = dtSecondDue - dtFirstDue;
                    }
                    else
                    {
                        intervalGap = 30;
                    }
                    int iCboFreq = 0;
                    // Gaps of 7–14 days map to index 1 and 15–21 days to index 2. A gap of 22 days
                    // or more maps to index 3, because 21 already matched the previous band. Gaps
                    // under 7 days leave 0, which never equals a real selection after the reset
                    // above.
                    if (intervalGap >= 7 && intervalGap <= 14)
                    {
                        iCboFreq = 1;
                    }
                    else if (intervalGap >= 15 && intervalGap <= 21)
                    {
                        iCboFreq = 2;
                    }
                    else if (intervalGap >= 21)
                    {
                        iCboFreq = 3;
                    }
                    // When the chosen frequency differs from the inferred one and the count does
                    // not exceed the existing rows, the first iNoOfInstal rows are re-dated in
                    // place. iTempIndex then ends at iNoOfInstal, so the building loop below adds
                    // no rows.
                    if ((iCboFreq != cmbRecFrequency.SelectedIndex) && iNoOfInstal <= m_arrInstallments.Length) //No of record should always be greater than or equal to already inserted installment record
                    {
                        for (iTempIndex = 0; iTempIndex < iNoOfInstal; iTempIndex++)
                        {
                            m_arrInstallments[iTempIndex].dDueDate = calculatedDueDate.Value;
                            if (cmbRecFrequency.SelectedIndex == 1)
                            {
                                // The same stepping rule is used in both loops: index 1 steps 7
                                // days, index 2 steps 15 days, and every other index steps one
                                // calendar month.
                                calculatedDueDate = calculatedDueDate.Add(7, DateAdd.Day);
                            }
                            else if (cmbRecFrequency.SelectedIndex == 2)
                            {
                                calculatedDueDate = calculatedDueDate.Add(15, DateAdd.Day);
                            }
                            else if (cmbRecFrequency.SelectedIndex == 3)
                            {
                                calculatedDueDate = calculatedDueDate.Add(1, DateAdd.Month);
                            }
                            else
                            {
                                calculatedDueDate = calculatedDueDate.Add(1, DateAdd.Month);
                            }
                        }
                    }
                }
                //Check whether old installment list retrive from DB or New installment list
                if (m_arrInstallments != null && Convert.ToInt32(txtNoInstallment.Text) == m_arrInstallments.Length && Convert.ToDecimal(fgInstallment.GetTotal("mAAIDBaseCurrency")) == remAmountToBeAdjusted)
                {
                }
                else
                {
                    // The loop starts at iTempIndex, which is 0 unless rescheduling ran above.
                    // Starting from 0, it builds a complete new schedule.
                    for (; iTempIndex < iNoOfInstal; iTempIndex++)
                    {
                        objBillAdjustment = new BillAdjustment();
                        objBillAdjustment.sReference = "";
                        objBillAdjustment.iBodyId = 0;
                        objBillAdjustment.iRefType = 0;
                        // The reference, currency, tag, account, product and code are all copied
                        // from the first breakup row, so m_arrBreakupByTag needs at least one row.
                        objBillAdjustment.iRef = m_arrBreakupByTag[0].iRef;
                        objBillAdjustment.iCurrencyId = m_arrBreakupByTag[0].iCurrencyId;

                        // Every row except the last gets the share rounded to configured
                        // precision. For example, 1000 over 3 at two decimals gives 333.33 for the
                        // first two rows.
                        if (iTempIndex < Convert.ToInt32(txtNoInstallment.Text) - 1)
                        {
                            objBillAdjustment.mBATDBaseCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(currentInstallmentAmount));
                            // The bill-currency amount is the rounded base amount divided by the
                            // conversion rate. A zero rate throws DivideByZeroException for
                            // decimals, and the catch below handles it.
                            objBillAdjustment.mBATDBillCurrency = Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(currentInstallmentAmount)) / Convert.ToDecimal(tbConversionRateValue.Text);
                            remAmountToBeAdjusted = remAmountToBeAdjusted - Convert.ToDecimal(DecimalPrecisionVal.GetDecimalStringValueWithNoOfDecimal(currentInstallmentAmount));
                        }
                        else
                        {
                            // The last row absorbs the rounding remainder. Continuing the example,
                            // 1000 − 666.66 leaves 333.34.
                            objBillAdjustment.mBATDBaseCurrency = remAmountToBeAdjusted;
                            objBillAdjustment.mBATDBillCurrency = remAmountToBeAdjusted / Convert.ToDecimal(tbConversionRateValue.Text);
                            remAmountToBeAdjusted = default(Decimal);
                        }

                        // The due date is assigned before it is advanced, so row n falls n steps
                        // after the start date.
                        objBillAdjustment.dDueDate = calculatedDueDate.Value;
                        objBillAdjustment.iTag = m_arrBreakupByTag[0].iTag;
                        objBillAdjustment.iAccount = m_arrBreakupByTag[0].iAccount;
                        objBillAdjustment.iProduct = m_arrBreakupByTag[0].iProduct;

                        objBillAdjustment.iCode = m_arrBreakupByTag[0].iCode;

                        objBillAdjustment.mBATDConversionRate = Convert.ToDecimal(tbConversionRateValue.Text);
                        // Local currency values come from the default currency. The local amount
                        // is the bill amount times the local rate, so a bill amount of 150 at 1.5
                        // gives 225.
                        objBillAdjustment.iLocalCurrencyId = ((DefaultCurrency)m_DefaultCurrency).CurrencyId;
                        objBillAdjustment.mBATDLocalConversionRate = Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        objBillAdjustment.mBATDLocalCurrency = objBillAdjustment.mBATDBillCurrency * Convert.ToDecimal(tbLocalConversionRateValue.Text);
                        objBillAdjustment.sNarration = "";

                        objBillAdjustmentList.Add(objBillAdjustment);
                        if (cmbRecFrequency.SelectedIndex == 1)
                        {
                            calculatedDueDate = calculatedDueDate.Add(7, DateAdd.Day);
                        }
                        else if (cmbRecFrequency.SelectedIndex == 2)
                        {
                            calculatedDueDate = calculatedDueDate.Add(15, DateAdd.Day);
                        }
                        else if (cmbRecFrequency.SelectedIndex == 3)
                        {
                            calculatedDueDate = calculatedDueDate.Add(1, DateAdd.Month);
                        }
                        else
                        {
                            calculatedDueDate = calculatedDueDate.Add(1, DateAdd.Month);
                        }
                    }
                    // The array is replaced only when rows were built. After in-place rescheduling
                    // the list is empty, so the re-dated array is kept.
                    if (objBillAdjustmentList.ToArray().Length != 0)
                    {
                        m_arrInstallments = objBillAdjustmentList.ToArray();
                    }
                }
                // The grid is rebound in every path, including when the existing rows were kept,
                // so it always shows the current m_arrInstallments.
                fgInstallment.DataSource = m_arrInstallments;
                fgInstallment.DataBind();
            }
            catch (Exception ex)
            {
                // Failures from empty or zero conversion rate text, or a non-integer count, land
                // here. m_arrInstallments keeps its earlier value unless the replacement above had
                // already happened.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion
    }
}
