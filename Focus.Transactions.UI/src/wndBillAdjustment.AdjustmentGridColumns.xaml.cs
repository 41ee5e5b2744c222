/*
 * Builds the bill-adjustment grid fgAdjustment from scratch, binds it to the pending bills, and
 * then sizes and centres the window to fit the columns it shows. Each column's visibility is set
 * from form state read here: the reference type, the account and product flags, the
 * base-currency-only and invoice-currency flags, local currency with m_iFATagId, the
 * cboAdjustBills index and the narration flag. A running width, dClueSize, grows as the columns
 * are added and later sets the window width. The order matters: every column is added first, then
 * the handlers are wired, then the data is bound and the totals refreshed, and only then is the
 * window placed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;
using Focus.MRP.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBillAdjustment.xaml
    /// </summary>
    public partial class wndBillAdjustment : FPopupWindow
    {
        /// <summary>
        /// Can be run again on the same window, because it clears the grid's columns first and
        /// detaches each event handler before it attaches it again. All visibility checks read
        /// fields and cboAdjustBills as they stand at the moment of the call, so those must be set
        /// before it runs.
        /// </summary>
        private void CreateAdjustmentGridColumns()
        {
            // Any exception from column setup, binding or sizing is caught below and shown as a
            // message box. In that case the grid keeps whatever columns were added before the
            // failure, and the window is not resized.
            try
            {
                // Running window width. It starts at 105 and grows by the Width of each column
                // treated as shown. For example, with only the always-shown columns up to the due
                // date, it reaches 105 + 40 (Select) + 100 (document no.) + 70 (due date) = 315
                // before the tag column.
                double dClueSize = 105.00;
                // Clearing first keeps a repeat call from adding a second copy of every column.
                fgAdjustment.Columns.Clear();

                GridColumnDetails colSelect = new GridColumnDetails();
                colSelect.Hidden = true;
                colSelect.DataType = ColumnDataType.LargeInt;
                colSelect.ColumnType = GridColumnType.CheckBox;
                colSelect.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                colSelect.DataPropertyname = "Select";
                colSelect.Name = "colSelect";
                // The final Hidden value is the one that counts, so the Select checkbox column is
                // shown. Its 40 is added to the width just below.
                colSelect.Hidden = false;
                colSelect.Width = 40;
                fgAdjustment.AddColumnToGrid(colSelect);
                dClueSize += 40;
                // Six key columns follow: iCode, iBodyId, iRef, iRefType, iARTag and iAPTag. They
                // are bound to the row data but stay hidden and add nothing to dClueSize.
                GridColumnDetails colCode = new GridColumnDetails();
                colCode.Hidden = true;
                colCode.DataType = ColumnDataType.Int;
                colCode.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                colCode.DataPropertyname = "iCode";
                colCode.Name = "iCode";
                colCode.Hidden = true;
                fgAdjustment.AddColumnToGrid(colCode);

                GridColumnDetails colBodyId = new GridColumnDetails();
                colBodyId.Hidden = true;
                colBodyId.DataType = ColumnDataType.Int;
                colBodyId.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                colBodyId.DataPropertyname = "iBodyId";
                colBodyId.Name = "iBodyId";
                colBodyId.Hidden = true;
                fgAdjustment.AddColumnToGrid(colBodyId);

                GridColumnDetails colRef = new GridColumnDetails();
                colRef.Hidden = true;
                colRef.DataType = ColumnDataType.Nvarchar;
                colRef.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                colRef.DataPropertyname = "iRef";
                colRef.Name = "iRef";
                colRef.Hidden = true;
                fgAdjustment.AddColumnToGrid(colRef);

                GridColumnDetails colRefType = new GridColumnDetails();
                colRefType.Hidden = true;
                colRefType.DataType = ColumnDataType.Bit;
                colRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                colRefType.DataPropertyname = "iRefType";
                colRefType.Name = "iRefType";
                colRefType.Hidden = true;
                fgAdjustment.AddColumnToGrid(colRefType);

                GridColumnDetails colARTag = new GridColumnDetails();
                colARTag.Hidden = true;
                colARTag.DataType = ColumnDataType.Int;
                colARTag.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                colARTag.DataPropertyname = "iARTag";
                colARTag.Name = "iARTag";
                colARTag.Hidden = true;
                colARTag.DataType = ColumnDataType.Int;
                fgAdjustment.AddColumnToGrid(colARTag);

                GridColumnDetails colAPTag = new GridColumnDetails();
                colAPTag.Hidden = true;
                colAPTag.DataType = ColumnDataType.Int;
                colAPTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                colAPTag.DataPropertyname = "iAPTag";
                colAPTag.Name = "iAPTag";
                colAPTag.Hidden = true;
                colAPTag.DataType = ColumnDataType.Int;
                fgAdjustment.AddColumnToGrid(colAPTag);
                // The document number is the first visible text column. It is read-only and adds
                // 100 to the width.
                GridColumnDetails colReference = new GridColumnDetails();
                colReference.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                colReference.DataPropertyname = "sReference";
                colReference.Name = "sReference";
                colReference.DataType = ColumnDataType.String;
                colReference.Width = 100;
                colReference.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(colReference);
                dClueSize += 100;
                // The due-date column pairs GridColumnType.Date with an Int data type, so the
                // bound dDueDate value is an integer that the grid displays as a date.
                GridColumnDetails colDueDate = new GridColumnDetails();
                colDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                colDueDate.DataPropertyname = "dDueDate";
                colDueDate.Name = "dDueDate";
                colDueDate.ColumnType = GridColumnType.Date;
                colDueDate.DataType = ColumnDataType.Int;
                colDueDate.ReadOnly = true;
                colDueDate.Width = 70;
                fgAdjustment.AddColumnToGrid(colDueDate);
                dClueSize += 70;
                // The reference-tag lookup takes its header from m_strAgainstRefTagName and its
                // master type from m_iAgainstRefMasterTypeId. It stores iMasterId and displays
                // sName.
                GridColumnDetails colTag = new GridColumnDetails();
                colTag.HeaderText = m_strAgainstRefTagName;
                colTag.ColumnType = GridColumnType.TextBoxWithOption;
                colTag.DisplayColumn = "sName";
                colTag.PrimaryColumn = "iMasterId";
                colTag.DataPropertyname = "iTag";
                colTag.OptType = OptionControlType.Master;
                colTag.DataType = ColumnDataType.Int;
                colTag.MasterTypeId = m_iAgainstRefMasterTypeId;
                colTag.Name = "iTag";
                colTag.Width = 90;
                colTag.ReadOnly = true;

                // Only the TagAgainstReference reference type shows the tag column. Every other
                // type hides it and leaves the width unchanged.
                if (m_objReferenceType != ReferenceType.TagAgainstReference)
                    colTag.Hidden = true;
                else
                    dClueSize += 90;

                fgAdjustment.AddColumnToGrid(colTag);

                // The account lookup is read-only and shown only when m_bAccountAgainstRef is set.
                // Customizable = false is applied whether or not the column is shown.
                GridColumnDetails colAccount = new GridColumnDetails();
                colAccount.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                colAccount.ColumnType = GridColumnType.TextBoxWithOption;
                colAccount.DisplayColumn = "sName";
                colAccount.PrimaryColumn = "iMasterId";
                colAccount.DataPropertyname = "iAccount";
                colAccount.OptType = OptionControlType.Master;
                colAccount.DataType = ColumnDataType.Int;
                colAccount.MasterTypeId = (int)MasterType.Account;
                colAccount.Name = "iAccount";
                colAccount.Width = 90;
                colAccount.ReadOnly = true;
                if (!m_bAccountAgainstRef)
                    colAccount.Hidden = true;
                else
                    dClueSize += 90;
                // This is set after the visibility branch, so it applies in both cases.
                colAccount.Customizable = false;
                fgAdjustment.AddColumnToGrid(colAccount);

                // The product lookup follows the same pattern as the account column, but is gated
                // by m_bProductAgainstRef and uses the Product master type.
                GridColumnDetails colProduct = new GridColumnDetails();
                colProduct.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                colProduct.ColumnType = GridColumnType.TextBoxWithOption;
                colProduct.DisplayColumn = "sName";
                colProduct.PrimaryColumn = "iMasterId";
                colProduct.DataPropertyname = "iProduct";
                colProduct.OptType = OptionControlType.Master;
                colProduct.DataType = ColumnDataType.Int;
                colProduct.MasterTypeId = (int)MasterType.Product;
                colProduct.Name = "iProduct";
                colProduct.Width = 90;
                colProduct.ReadOnly = true;
                if (!m_bProductAgainstRef)
                    colProduct.Hidden = true;
                else
                    dClueSize += 90;
                colProduct.Customizable = false;
                fgAdjustment.AddColumnToGrid(colProduct);

                // The currency column is the only editable non-amount column here.
                GridColumnDetails colCurrencyId = new GridColumnDetails();
                // With base-currency-only on, or invoice currency not maintained, it is a plain
                // integer text box. Otherwise it is a lookup on vCore_CurrencyExchange that stores
                // iCurrencyId and displays sCurrencyCode.
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                {
                    colCurrencyId.ColumnType = GridColumnType.TextBox;
                    colCurrencyId.DataType = ColumnDataType.Int;
                }
                else
                {
                    colCurrencyId.ColumnType = GridColumnType.TextBoxWithOption;
                    colCurrencyId.OptType = OptionControlType.Table;
                    colCurrencyId.DataType = ColumnDataType.Int;
                    colCurrencyId.TableView = "vCore_CurrencyExchange";
                    colCurrencyId.PrimaryColumn = "iCurrencyId";
                    colCurrencyId.DisplayColumn = "sCurrencyCode";
                }
                colCurrencyId.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                colCurrencyId.DataPropertyname = "iCurrencyId";
                colCurrencyId.Name = "iCurrencyId";
                colCurrencyId.ReadOnly = false;
                colCurrencyId.Width = 50;
                // The same condition that picks the plain text box also hides the column. So the
                // lookup form is the only one a user can ever see.
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colCurrencyId.Hidden = true;
                else
                    dClueSize += 50;
                fgAdjustment.AddColumnToGrid(colCurrencyId);

                // Columns colBATDConversionRate, colBATDBillCurrency, colBAIDConversionRate, colBAIDInvoiceCurrency and colExchangeDifference all share the same show condition: base-currency-only
                // is off and invoice currency is maintained. Keep them in step so the group
                // headers line up.
                GridColumnDetails colBATDConversionRate = new GridColumnDetails();
                // Conversion-rate columns show 6 decimal places. The amount columns instead use
                // DecimalPrecisionVal.GetDecimalPrescison().
                colBATDConversionRate.DataType = ColumnDataType.Float;
                colBATDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBATDConversionRate.DataPropertyname = "mBATDConversionRate";
                colBATDConversionRate.Width = 90;
                colBATDConversionRate.ColumnType = GridColumnType.TextBox;
                colBATDConversionRate.ReadOnly = true;
                colBATDConversionRate.Name = "mBATDConversionRate";
                colBATDConversionRate.Precision = 6;
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colBATDConversionRate.Hidden = true;
                else
                {
                    // The group header is set only when the column is shown. Hidden currency
                    // columns therefore carry no group label.
                    colBATDConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                    dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(colBATDConversionRate);

                // The original amount is always shown and always counted, adding 90 to the width.
                // It totals at the grid footer.
                GridColumnDetails colOriginalAmount = new GridColumnDetails();
                colOriginalAmount.DataType = ColumnDataType.Float;
                colOriginalAmount.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                colOriginalAmount.DataPropertyname = "OriginalAmount";
                colOriginalAmount.Width = 90;
                colOriginalAmount.ColumnType = GridColumnType.TextBox;
                colOriginalAmount.ReadOnly = true;
                colOriginalAmount.Name = "OriginalAmount";
                colOriginalAmount.ShowTotal = true;
                colOriginalAmount.Hidden = false;
                colOriginalAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // This test differs from the hide test used by the currency columns. It is false
                // only when base-currency-only is on and invoice currency is not maintained.
                // Trace: base-only off with invoice currency not maintained gives true here, so
                // the column is grouped even though the conversion-rate and bill-currency columns
                // beside it are hidden.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colOriginalAmount.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                fgAdjustment.AddColumnToGrid(colOriginalAmount);
                dClueSize += 90;

                // The bill-currency amount on the transaction date follows the shared show
                // condition. When shown, it adds 100 to the width.
                GridColumnDetails colBATDBillCurrency = new GridColumnDetails();
                colBATDBillCurrency.DataType = ColumnDataType.Float;
                colBATDBillCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colBATDBillCurrency.DataPropertyname = "mBATDBillCurrency";
                colBATDBillCurrency.Width = 100;
                colBATDBillCurrency.ColumnType = GridColumnType.TextBox;
                colBATDBillCurrency.ReadOnly = true;
                colBATDBillCurrency.Name = "mBATDBillCurrency";
                colBATDBillCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colBATDBillCurrency.Hidden = true;
                else
                {
                    colBATDBillCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                    dClueSize += 100;
                }
                fgAdjustment.AddColumnToGrid(colBATDBillCurrency);

                // The base-currency amount is always shown and counted, and it has a footer total.
                GridColumnDetails colBATDBaseCurrency = new GridColumnDetails();
                colBATDBaseCurrency.DataType = ColumnDataType.Float;
                // When the group header below is not set, the column's own header uses the group
                // label instead. This keeps the meaning visible in base-only mode.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    colBATDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                colBATDBaseCurrency.DataPropertyname = "mBATDBaseCurrency";
                colBATDBaseCurrency.Width = 100;
                colBATDBaseCurrency.ColumnType = GridColumnType.TextBox;
                colBATDBaseCurrency.DataType = ColumnDataType.Float;
                colBATDBaseCurrency.ReadOnly = true;
                colBATDBaseCurrency.Name = "mBATDBaseCurrency";
                colBATDBaseCurrency.ShowTotal = true;
                colBATDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colBATDBaseCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");

                fgAdjustment.AddColumnToGrid(colBATDBaseCurrency);
                dClueSize += 100;

                // The local-currency lookup starts hidden. It is then shown only when
                // bUseLocalCurrency is true and m_iFATagId is above zero.
                GridColumnDetails mBATDLocalCurrency = new GridColumnDetails();
                mBATDLocalCurrency.ColumnType = GridColumnType.TextBoxWithOption;
                mBATDLocalCurrency.OptType = OptionControlType.Table;
                mBATDLocalCurrency.Hidden = true;
                mBATDLocalCurrency.DataType = ColumnDataType.Int;
                mBATDLocalCurrency.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mBATDLocalCurrency.DataPropertyname = "iLocalCurrencyId";
                mBATDLocalCurrency.Name = "iLocalCurrencyId";
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mBATDLocalCurrency.Hidden = false;
                }
                else
                {
                    mBATDLocalCurrency.Hidden = true;
                }
                // Like the invoice currency column, it stores iCurrencyId and displays
                // sCurrencyCode from vCore_CurrencyExchange.
                mBATDLocalCurrency.TableView = "vCore_CurrencyExchange";
                mBATDLocalCurrency.PrimaryColumn = "iCurrencyId";
                mBATDLocalCurrency.DisplayColumn = "sCurrencyCode";
                mBATDLocalCurrency.Width = 120;
                mBATDLocalCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                // The 120 is added outside the visibility branch above.
                dClueSize += 120;
                fgAdjustment.AddColumnToGrid(mBATDLocalCurrency);

                // The local conversion rate on the transaction date uses the local-currency show
                // test and 6 decimal places.
                GridColumnDetails mBATDLocalConversionRate = new GridColumnDetails();
                mBATDLocalConversionRate.DataType = ColumnDataType.Float;
                mBATDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                mBATDLocalConversionRate.DataPropertyname = "mBATDLocalConversionRate";
                mBATDLocalConversionRate.Width = 150;
                mBATDLocalConversionRate.ColumnType = GridColumnType.TextBox;
                mBATDLocalConversionRate.ReadOnly = true;
                mBATDLocalConversionRate.Name = "mBATDLocalConversionRate";
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mBATDLocalConversionRate.Hidden = false;
                }
                else
                {
                    mBATDLocalConversionRate.Hidden = true;
                }
                mBATDLocalConversionRate.Precision = 6;
                mBATDLocalConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dClueSize += 150;
                fgAdjustment.AddColumnToGrid(mBATDLocalConversionRate);

                // Despite its variable name, this column holds an amount: a Float bound to
                // mBATDLocalCurrency, with a footer total.
                GridColumnDetails mBATDLocalCurrencyName = new GridColumnDetails();
                mBATDLocalCurrencyName.DataType = ColumnDataType.Float;
                mBATDLocalCurrencyName.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mBATDLocalCurrencyName.DataPropertyname = "mBATDLocalCurrency";
                mBATDLocalCurrencyName.Width = 150;
                mBATDLocalCurrencyName.ColumnType = GridColumnType.TextBox;
                mBATDLocalCurrencyName.ReadOnly = true;
                mBATDLocalCurrencyName.Name = "mBATDLocalCurrency";
                mBATDLocalCurrencyName.ShowTotal = true;
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mBATDLocalCurrencyName.Hidden = false;
                }
                else
                {
                    mBATDLocalCurrencyName.Hidden = true;
                }
                mBATDLocalCurrencyName.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                mBATDLocalCurrencyName.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                dClueSize += 150;
                fgAdjustment.AddColumnToGrid(mBATDLocalCurrencyName);

                // From here the columns are grouped under the invoice-date header. The conversion
                // rate and invoice-currency amount follow the shared multi-currency show
                // condition.
                GridColumnDetails colBAIDConversionRate = new GridColumnDetails();
                colBAIDConversionRate.DataType = ColumnDataType.Float;
                colBAIDConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                colBAIDConversionRate.DataPropertyname = "mBAIDConversionRate";
                colBAIDConversionRate.Width = 90;
                colBAIDConversionRate.ColumnType = GridColumnType.TextBox;
                colBAIDConversionRate.ReadOnly = true;
                colBAIDConversionRate.Name = "mBAIDConversionRate";
                colBAIDConversionRate.Precision = 6;
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colBAIDConversionRate.Hidden = true;
                else
                {
                    colBAIDConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                    dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(colBAIDConversionRate);

                // The invoice-currency amount on the invoice date is the widest of the
                // shared-condition columns, adding 115 when shown.
                GridColumnDetails colBAIDInvoiceCurrency = new GridColumnDetails();
                colBAIDInvoiceCurrency.DataType = ColumnDataType.Float;
                colBAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                colBAIDInvoiceCurrency.DataPropertyname = "mBAIDInvoiceCurrency";
                colBAIDInvoiceCurrency.Width = 115;
                colBAIDInvoiceCurrency.ColumnType = GridColumnType.TextBox;
                colBAIDInvoiceCurrency.ReadOnly = true;
                colBAIDInvoiceCurrency.ShowTotal = true;
                colBAIDInvoiceCurrency.Name = "mBAIDInvoiceCurrency";
                colBAIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colBAIDInvoiceCurrency.Hidden = true;
                else
                {
                    colBAIDInvoiceCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                    dClueSize += 115;
                }
                fgAdjustment.AddColumnToGrid(colBAIDInvoiceCurrency);

                // The local conversion rate on the invoice date shares the local-currency show
                // test with the other local columns.
                GridColumnDetails mBAIDLocalConversionRate = new GridColumnDetails();
                mBAIDLocalConversionRate.DataType = ColumnDataType.Float;
                mBAIDLocalConversionRate.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                mBAIDLocalConversionRate.DataPropertyname = "mBAIDLocalConversionRate";
                mBAIDLocalConversionRate.Width = 150;
                mBAIDLocalConversionRate.ColumnType = GridColumnType.TextBox;
                mBAIDLocalConversionRate.ReadOnly = true;
                mBAIDLocalConversionRate.Name = "mBAIDLocalConversionRate";
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mBAIDLocalConversionRate.Hidden = false;
                }
                else
                {
                    mBAIDLocalConversionRate.Hidden = true;
                }
                mBAIDLocalConversionRate.Precision = 6;
                dClueSize += 150;
                mBAIDLocalConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                fgAdjustment.AddColumnToGrid(mBAIDLocalConversionRate);

                // The local amount on the invoice date is a Float bound to mBAIDLocalCurrency and
                // has a footer total.
                GridColumnDetails mBAIDLocalCurrencyName = new GridColumnDetails();
                mBAIDLocalCurrencyName.DataType = ColumnDataType.Float;
                mBAIDLocalCurrencyName.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mBAIDLocalCurrencyName.DataPropertyname = "mBAIDLocalCurrency";
                mBAIDLocalCurrencyName.Width = 150;
                mBAIDLocalCurrencyName.ColumnType = GridColumnType.TextBox;
                mBAIDLocalCurrencyName.ReadOnly = true;
                mBAIDLocalCurrencyName.Name = "mBAIDLocalCurrency";
                mBAIDLocalCurrencyName.ShowTotal = true;
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mBAIDLocalCurrencyName.Hidden = false;
                }
                else
                {
                    mBAIDLocalCurrencyName.Hidden = true;
                }
                mBAIDLocalCurrencyName.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                dClueSize += 150;
                mBAIDLocalCurrencyName.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                fgAdjustment.AddColumnToGrid(mBAIDLocalCurrencyName);

                // This is the first editable amount column, holding the adjustment in base
                // currency. Its edits are handled through the CellLeave handler wired further
                // down.
                GridColumnDetails colAAIDBaseCurrency = new GridColumnDetails();
                colAAIDBaseCurrency.DataType = ColumnDataType.Float;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    colAAIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                colAAIDBaseCurrency.DataPropertyname = "mAAIDBaseCurrency";
                colAAIDBaseCurrency.Width = 100;
                colAAIDBaseCurrency.ColumnType = GridColumnType.TextBox;
                // With ReadOnly false, users type the amount here. Its companion columns stay
                // read-only.
                colAAIDBaseCurrency.ReadOnly = false;
                colAAIDBaseCurrency.ShowTotal = true;
                colAAIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAIDBaseCurrency.Name = "mAAIDBaseCurrency";
                // cboAdjustBills works as a switch. Index 1 hides the adjustment columns (mAAIDBaseCurrency, mAAIDInvoiceCurrency,
                // mAAIDLocalCurrency), and index 0 hides the advance columns (mAAdIDBaseCurrency, mAAdIDInvoiceCurrency,
                // mAAdIDLocalCurrency). Adding a third index would show both sets.
                if (cboAdjustBills.SelectedIndex == 1)
                    colAAIDBaseCurrency.Hidden = true;
                else
                    dClueSize += 100;
                // Grouping uses the same test as the transaction-date base column. In the
                // base-only case the column's own header already reads Adjustment Amount.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAIDBaseCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                fgAdjustment.AddColumnToGrid(colAAIDBaseCurrency);

                // The bill-currency part of the adjustment is read-only and has no footer total.
                GridColumnDetails colAAIDInvoiceCurrency = new GridColumnDetails();
                colAAIDInvoiceCurrency.DataType = ColumnDataType.Float;
                colAAIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colAAIDInvoiceCurrency.DataPropertyname = "mAAIDInvoiceCurrency";
                colAAIDInvoiceCurrency.Width = 90;
                colAAIDInvoiceCurrency.ColumnType = GridColumnType.TextBox;
                colAAIDInvoiceCurrency.ReadOnly = true;
                colAAIDInvoiceCurrency.ShowTotal = false;
                colAAIDInvoiceCurrency.Name = "mAAIDInvoiceCurrency";
                colAAIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAIDInvoiceCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                // Two gates apply in turn. Mode 1 hides it outright. Any other mode still hides it
                // unless multi-currency columns are in use, and only then adds 90. Trace: index 0
                // with base-only on gives hidden and no width.
                if (cboAdjustBills.SelectedIndex == 1)
                    colAAIDInvoiceCurrency.Hidden = true;
                else
                {
                    if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                        colAAIDInvoiceCurrency.Hidden = true;
                    else
                        dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(colAAIDInvoiceCurrency);

                // The local-currency part of the adjustment starts from the local-currency test,
                // then the mode check below can hide it.
                GridColumnDetails mAAIDLocalCurrencyName = new GridColumnDetails();
                mAAIDLocalCurrencyName.DataType = ColumnDataType.Float;
                mAAIDLocalCurrencyName.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mAAIDLocalCurrencyName.DataPropertyname = "mAAIDLocalCurrency";
                mAAIDLocalCurrencyName.Width = 150;
                mAAIDLocalCurrencyName.ColumnType = GridColumnType.TextBox;
                mAAIDLocalCurrencyName.ReadOnly = true;
                mAAIDLocalCurrencyName.Name = "mAAIDLocalCurrency";
                mAAIDLocalCurrencyName.ShowTotal = true;
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mAAIDLocalCurrencyName.Hidden = false;
                }
                else
                {
                    mAAIDLocalCurrencyName.Hidden = true;
                }
                mAAIDLocalCurrencyName.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // Mode 1 hides it whatever the local-currency result above. Other modes count its
                // 150.
                if (cboAdjustBills.SelectedIndex == 1)
                    mAAIDLocalCurrencyName.Hidden = true;
                else
                    dClueSize += 150;
                mAAIDLocalCurrencyName.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                fgAdjustment.AddColumnToGrid(mAAIDLocalCurrencyName);

                // The advance adjustment in base currency is the second editable amount column. It
                // mirrors colAAIDBaseCurrency, but it is shown only when the adjust mode is not 0.
                GridColumnDetails colAAdIDBaseCurrency = new GridColumnDetails();
                // As with the adjustment column, the header becomes the group label itself when no
                // group header is set.
                colAAdIDBaseCurrency.DataType = ColumnDataType.Float;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAdIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    colAAdIDBaseCurrency.HeaderText = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                colAAdIDBaseCurrency.DataPropertyname = "mAAdIDBaseCurrency";
                colAAdIDBaseCurrency.Width = 100;
                colAAdIDBaseCurrency.ColumnType = GridColumnType.TextBox;
                colAAdIDBaseCurrency.ReadOnly = false;
                colAAdIDBaseCurrency.ShowTotal = true;
                colAAdIDBaseCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                colAAdIDBaseCurrency.Name = "mAAdIDBaseCurrency";
                // This is the inverse of the adjustment columns' test. Mode 0 hides the advance
                // columns, and any other index shows them.
                if (cboAdjustBills.SelectedIndex == 0)
                    colAAdIDBaseCurrency.Hidden = true;
                else
                    dClueSize += 100;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAdIDBaseCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(colAAdIDBaseCurrency);

                // The bill-currency part of the advance adjustment is gated only by the adjust
                // mode, not by the multi-currency flags.
                GridColumnDetails colAAdIDInvoiceCurrency = new GridColumnDetails();
                colAAdIDInvoiceCurrency.DataType = ColumnDataType.Float;
                colAAdIDInvoiceCurrency.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                colAAdIDInvoiceCurrency.DataPropertyname = "mAAdIDInvoiceCurrency";
                colAAdIDInvoiceCurrency.Width = 90;
                colAAdIDInvoiceCurrency.ColumnType = GridColumnType.TextBox;
                colAAdIDInvoiceCurrency.ReadOnly = true;
                colAAdIDInvoiceCurrency.Name = "mAAdIDInvoiceCurrency";
                colAAdIDInvoiceCurrency.ShowTotal = false;
                colAAdIDInvoiceCurrency.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (cboAdjustBills.SelectedIndex == 0)
                    colAAdIDInvoiceCurrency.Hidden = true;
                else
                    dClueSize += 90;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    colAAdIDInvoiceCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(colAAdIDInvoiceCurrency);

                // This is a local-currency amount bound to mAAdIDLocalCurrency. It is the only
                // local column that also checks m_bBaseCurrencyOnly.
                GridColumnDetails mAAdIDInvoiceCurrencyName = new GridColumnDetails();
                mAAdIDInvoiceCurrencyName.DataType = ColumnDataType.Float;
                mAAdIDInvoiceCurrencyName.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                mAAdIDInvoiceCurrencyName.DataPropertyname = "mAAdIDLocalCurrency";
                mAAdIDInvoiceCurrencyName.Width = 150;
                mAAdIDInvoiceCurrencyName.ColumnType = GridColumnType.TextBox;
                mAAdIDInvoiceCurrencyName.ReadOnly = true;
                mAAdIDInvoiceCurrencyName.Name = "mAAdIDLocalCurrency";
                mAAdIDInvoiceCurrencyName.ShowTotal = true;
                mAAdIDInvoiceCurrencyName.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // It is shown only when all three hold: local currency is active with m_iFATagId
                // above zero, the adjust mode is not 0, and base-currency-only is off. Any other
                // combination hides it, and the width is added only in the shown case.
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    if (cboAdjustBills.SelectedIndex == 0)
                    {
                        mAAdIDInvoiceCurrencyName.Hidden = true;
                    }
                    else
                    {
                        if (m_bBaseCurrencyOnly == true)
                        {
                            mAAdIDInvoiceCurrencyName.Hidden = true;
                        }
                        else
                        {
                            dClueSize += 150;
                        }
                    }

                }
                else
                {
                    mAAdIDInvoiceCurrencyName.Hidden = true;
                }
                mAAdIDInvoiceCurrencyName.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(mAAdIDInvoiceCurrencyName);

                // The exchange difference follows the shared multi-currency show condition and has
                // a footer total.
                GridColumnDetails colExchangeDifference = new GridColumnDetails();
                colExchangeDifference.DataType = ColumnDataType.Float;
                colExchangeDifference.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                colExchangeDifference.DataPropertyname = "mExchangeDifference";
                colExchangeDifference.Width = 90;
                colExchangeDifference.ColumnType = GridColumnType.TextBox;
                colExchangeDifference.ReadOnly = true;
                colExchangeDifference.Name = "mExchangeDifference";
                colExchangeDifference.ShowTotal = true;
                colExchangeDifference.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    colExchangeDifference.Hidden = true;
                else
                    dClueSize += 90;

                fgAdjustment.AddColumnToGrid(colExchangeDifference);

                // The local exchange difference uses the local-currency show test. Its width is
                // not added to dClueSize.
                GridColumnDetails mLocalExchangeDiff = new GridColumnDetails();
                mLocalExchangeDiff.DataType = ColumnDataType.Float;
                mLocalExchangeDiff.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference");
                mLocalExchangeDiff.DataPropertyname = "mLocalExchangeDiff";
                mLocalExchangeDiff.Width = 90;
                mLocalExchangeDiff.ColumnType = GridColumnType.TextBox;
                mLocalExchangeDiff.ReadOnly = true;
                mLocalExchangeDiff.Name = "mLocalExchangeDiff";
                mLocalExchangeDiff.ShowTotal = true;
                mLocalExchangeDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (bUseLocalCurrency == true && m_iFATagId > 0)
                {
                    mLocalExchangeDiff.Hidden = false;
                }
                else
                {
                    mLocalExchangeDiff.Hidden = true;
                }
                fgAdjustment.AddColumnToGrid(mLocalExchangeDiff);

                // The narration is a free-text column, editable since ReadOnly is not set. It is
                // shown and counted for 200 only when m_bEnterNarration is set.
                GridColumnDetails colNarration = new GridColumnDetails();
                colNarration.DataType = ColumnDataType.String;
                colNarration.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                colNarration.DataPropertyname = "sNarration";
                colNarration.Width = 200;
                colNarration.ColumnType = GridColumnType.String;
                colNarration.Name = "sNarration";
                if (!m_bEnterNarration)
                    colNarration.Hidden = true;
                else
                    dClueSize += 200;
                fgAdjustment.AddColumnToGrid(colNarration);

                // This key column is bound to iYearId. It stays hidden and is not counted in the
                // width.
                GridColumnDetails colYearId = new GridColumnDetails();
                colYearId.Hidden = true;
                colYearId.DataType = ColumnDataType.Bit;
                colYearId.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                colYearId.DataPropertyname = "iYearId";
                colYearId.Name = "iRefType";
                colYearId.Hidden = true;
                fgAdjustment.AddColumnToGrid(colYearId);

                // Row headers with serial numbers number each bill row.
                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;
                // Detaching before attaching leaves exactly one subscription per handler, even
                // when this method runs more than once. Removing a handler that was never attached
                // does nothing.
                fgAdjustment.CellLeave -= new FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CheckedChanged -= new FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.GotFocus -= new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.DoubleClick -= new FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                // Users cannot add rows, so the grid holds only the pending bills it is bound to.
                fgAdjustment.AllowUserToAddRows = false;
                // An empty pending list still binds an empty array. It then hides Select All and
                // disables the grid, so nothing can be picked.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Collapsed;
                    fgAdjustment.IsEnabled = false;
                }
                else
                {
                    // With bills present, the grid is bound and enabled and Select All is shown.
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    // Focus goes to row 0, column 7. Counting columns in the order they are added
                    // above, index 7 is the document-number column. Adding or removing a column
                    // before it moves this target.
                    fgAdjustment.FocusCell(0, 7);
                }
                // Totals are refreshed after binding, so the ShowTotal columns sum the rows just
                // bound.
                fgAdjustment.RefreshTotals();
                fgAdjustment.AlternateRowsBackColor = Brushes.Beige;
                // The width is capped at the work-area width. For example, a running total of 2100
                // on a 1920-wide work area gives 1920.
                dClueSize = dClueSize > SystemParameters.WorkArea.Width ? SystemParameters.WorkArea.Width : dClueSize;
                this.Width = dClueSize;
                // The window is centred on the primary screen. For example, (1920 − 1200) / 2 =
                // 360 for Left. Top uses the window's current Height, which this method does not
                // change.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                fgAdjustment.InvalidateArrange();
            }
            catch (Exception e)
            {
                // Only the exception message is shown. The method then returns normally, with no
                // rethrow.
                MessageBox.Show(e.Message);
            }
        }
    }
}
