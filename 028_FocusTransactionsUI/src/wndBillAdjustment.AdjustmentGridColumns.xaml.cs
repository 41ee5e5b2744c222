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
        /// Builds every column of fgAdjustment from the window's currency, reference and
        /// adjust-mode flags, then binds m_lstPendingBills and sizes the window to fit the visible
        /// columns. Any exception is shown to the user as a message box and not rethrown.
        /// </summary>
        private void CreateAdjustmentGridColumns()
        {
            try
            {
                // Running window width. It starts at 105 for the row header, serial number and
                // window chrome, and each column that counts as visible adds its own width below.
                double dClueSize = 105.00;
                // Clearing first lets this method be called again, for example after the adjust
                // mode changes, without stacking a second set of columns.
                fgAdjustment.Columns.Clear();

                // Checkbox column for picking bills. It is the only leading column left visible,
                // so it takes grid index 0.
                GridColumnDetails f6 = new GridColumnDetails();
                f6.Hidden = true;
                f6.DataType = ColumnDataType.LargeInt;
                f6.ColumnType = GridColumnType.CheckBox;
                f6.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                f6.DataPropertyname = "Select";
                f6.Name = "colSelect";
                f6.Hidden = false;
                f6.Width = 40;
                fgAdjustment.AddColumnToGrid(f6);
                dClueSize += 40;
                // The six hidden key columns that follow (iCode, iBodyId, iRef, iRefType, iARTag,
                // iAPTag) take indexes 1 to 6. Adding or removing one shifts the index passed to
                // FocusCell further down.
                GridColumnDetails f = new GridColumnDetails();
                f.Hidden = true;
                f.DataType = ColumnDataType.Int;
                f.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                f.DataPropertyname = "iCode";
                f.Name = "iCode";
                f.Hidden = true;
                fgAdjustment.AddColumnToGrid(f);

                GridColumnDetails f1 = new GridColumnDetails();
                f1.Hidden = true;
                f1.DataType = ColumnDataType.Int;
                f1.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                f1.DataPropertyname = "iBodyId";
                f1.Name = "iBodyId";
                f1.Hidden = true;
                fgAdjustment.AddColumnToGrid(f1);

                GridColumnDetails f2 = new GridColumnDetails();
                f2.Hidden = true;
                f2.DataType = ColumnDataType.Nvarchar;
                f2.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                f2.DataPropertyname = "iRef";
                f2.Name = "iRef";
                f2.Hidden = true;
                fgAdjustment.AddColumnToGrid(f2);

                GridColumnDetails f3 = new GridColumnDetails();
                f3.Hidden = true;
                f3.DataType = ColumnDataType.Bit;
                f3.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                f3.DataPropertyname = "iRefType";
                f3.Name = "iRefType";
                f3.Hidden = true;
                fgAdjustment.AddColumnToGrid(f3);

                GridColumnDetails f4 = new GridColumnDetails();
                f4.Hidden = true;
                f4.DataType = ColumnDataType.Int;
                f4.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                f4.DataPropertyname = "iARTag";
                f4.Name = "iARTag";
                f4.Hidden = true;
                f4.DataType = ColumnDataType.Int;
                fgAdjustment.AddColumnToGrid(f4);

                GridColumnDetails f5 = new GridColumnDetails();
                f5.Hidden = true;
                f5.DataType = ColumnDataType.Int;
                f5.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                f5.DataPropertyname = "iAPTag";
                f5.Name = "iAPTag";
                f5.Hidden = true;
                f5.DataType = ColumnDataType.Int;
                fgAdjustment.AddColumnToGrid(f5);
                // sReference lands at column index 7, the cell that FocusCell(0, 7) targets once
                // the grid is bound.
                GridColumnDetails a1 = new GridColumnDetails();
                a1.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                a1.DataPropertyname = "sReference";
                a1.Name = "sReference";
                a1.DataType = ColumnDataType.String;
                a1.Width = 100;
                a1.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(a1);
                dClueSize += 100;
                GridColumnDetails a11 = new GridColumnDetails();
                a11.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                a11.DataPropertyname = "dDueDate";
                a11.Name = "dDueDate";
                a11.ColumnType = GridColumnType.Date;
                a11.DataType = ColumnDataType.Int;
                a11.ReadOnly = true;
                a11.Width = 70;
                fgAdjustment.AddColumnToGrid(a11);
                dClueSize += 70;
                // The against-reference tag column uses the header and master type supplied for
                // this window. It is shown and counted in the width only when the reference type
                // is TagAgainstReference.
                GridColumnDetails b1 = new GridColumnDetails();
                b1.HeaderText = m_strAgainstRefTagName;
                b1.ColumnType = GridColumnType.TextBoxWithOption;
                b1.DisplayColumn = "sName";
                b1.PrimaryColumn = "iMasterId";
                b1.DataPropertyname = "iTag";
                b1.OptType = OptionControlType.Master;
                b1.DataType = ColumnDataType.Int;
                b1.MasterTypeId = m_iAgainstRefMasterTypeId;
                b1.Name = "iTag";
                b1.Width = 90;
                b1.ReadOnly = true;

                if (m_objReferenceType != ReferenceType.TagAgainstReference)
                    b1.Hidden = true;
                else
                    dClueSize += 90;

                fgAdjustment.AddColumnToGrid(b1);

                // The account column is shown only when the account is part of the reference. It
                // is marked non-customizable, so it cannot be toggled from the grid settings.
                GridColumnDetails c1 = new GridColumnDetails();
                c1.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                c1.ColumnType = GridColumnType.TextBoxWithOption;
                c1.DisplayColumn = "sName";
                c1.PrimaryColumn = "iMasterId";
                c1.DataPropertyname = "iAccount";
                c1.OptType = OptionControlType.Master;
                c1.DataType = ColumnDataType.Int;
                c1.MasterTypeId = (int)MasterType.Account;
                c1.Name = "iAccount";
                c1.Width = 90;
                c1.ReadOnly = true;
                if (!m_bAccountAgainstRef)
                    c1.Hidden = true;
                else
                    dClueSize += 90;
                c1.Customizable = false;
                fgAdjustment.AddColumnToGrid(c1);

                GridColumnDetails d1 = new GridColumnDetails();
                d1.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                d1.ColumnType = GridColumnType.TextBoxWithOption;
                d1.DisplayColumn = "sName";
                d1.PrimaryColumn = "iMasterId";
                d1.DataPropertyname = "iProduct";
                d1.OptType = OptionControlType.Master;
                d1.DataType = ColumnDataType.Int;
                d1.MasterTypeId = (int)MasterType.Product;
                d1.Name = "iProduct";
                d1.Width = 90;
                d1.ReadOnly = true;
                if (!m_bProductAgainstRef)
                    d1.Hidden = true;
                else
                    dClueSize += 90;
                d1.Customizable = false;
                fgAdjustment.AddColumnToGrid(d1);

                // The currency column is a plain hidden textbox when only base currency is used or
                // invoice currency is not maintained. Otherwise it becomes a lookup on
                // vCore_CurrencyExchange keyed by iCurrencyId. Unlike the amount columns, it stays
                // editable.
                GridColumnDetails i = new GridColumnDetails();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                {
                    i.ColumnType = GridColumnType.TextBox;
                    i.DataType = ColumnDataType.Int;
                }
                else
                {
                    i.ColumnType = GridColumnType.TextBoxWithOption;
                    i.OptType = OptionControlType.Table;
                    i.DataType = ColumnDataType.Int;
                    i.TableView = "vCore_CurrencyExchange";
                    i.PrimaryColumn = "iCurrencyId";
                    i.DisplayColumn = "sCurrencyCode";
                }
                i.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                i.DataPropertyname = "iCurrencyId";
                i.Name = "iCurrencyId";
                i.ReadOnly = false;
                i.Width = 50;
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    i.Hidden = true;
                else
                    dClueSize += 50;
                fgAdjustment.AddColumnToGrid(i);

                // Columns j, l, m4, m5 and m all share the same show condition: base-currency-only
                // is off and invoice currency is maintained. Keep them in step so the group
                // headers line up.
                GridColumnDetails j = new GridColumnDetails();
                j.DataType = ColumnDataType.Float;
                j.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                j.DataPropertyname = "mBATDConversionRate";
                j.Width = 90;
                j.ColumnType = GridColumnType.TextBox;
                j.ReadOnly = true;
                j.Name = "mBATDConversionRate";
                // Conversion rates use a fixed 6 decimal places. Amounts use the configured
                // decimal precision.
                j.Precision = 6;
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    j.Hidden = true;
                else
                {
                    j.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                    dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(j);

                // The original amount is always visible and always counted in the width, whatever
                // the flags.
                GridColumnDetails k = new GridColumnDetails();
                k.DataType = ColumnDataType.Float;
                k.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                k.DataPropertyname = "OriginalAmount";
                k.Width = 90;
                k.ColumnType = GridColumnType.TextBox;
                k.ReadOnly = true;
                k.Name = "OriginalAmount";
                k.ShowTotal = true;
                k.Hidden = false;
                k.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // This test is not the exact negation of the one that hides the currency columns.
                // When invoice currency is not maintained but base-currency-only is off, this
                // column still gets the group header while the columns next to it are hidden.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    k.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                fgAdjustment.AddColumnToGrid(k);
                dClueSize += 90;

                GridColumnDetails l = new GridColumnDetails();
                l.DataType = ColumnDataType.Float;
                l.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                l.DataPropertyname = "mBATDBillCurrency";
                l.Width = 100;
                l.ColumnType = GridColumnType.TextBox;
                l.ReadOnly = true;
                l.Name = "mBATDBillCurrency";
                l.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    l.Hidden = true;
                else
                {
                    l.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                    dClueSize += 100;
                }
                fgAdjustment.AddColumnToGrid(l);

                // When the bill-amount group header is not applied, the header itself is the group
                // caption. The base column then stands alone as the bill amount on the transaction
                // date.
                GridColumnDetails m3 = new GridColumnDetails();
                m3.DataType = ColumnDataType.Float;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    m3.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    m3.HeaderText = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                m3.DataPropertyname = "mBATDBaseCurrency";
                m3.Width = 100;
                m3.ColumnType = GridColumnType.TextBox;
                m3.DataType = ColumnDataType.Float;
                m3.ReadOnly = true;
                m3.Name = "mBATDBaseCurrency";
                m3.ShowTotal = true;
                m3.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    m3.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");

                fgAdjustment.AddColumnToGrid(m3);
                dClueSize += 100;

                // The local-currency block is visible only when local currency is in use and
                // m_iFATagId is positive.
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
                mBATDLocalCurrency.TableView = "vCore_CurrencyExchange";
                mBATDLocalCurrency.PrimaryColumn = "iCurrencyId";
                mBATDLocalCurrency.DisplayColumn = "sCurrencyCode";
                mBATDLocalCurrency.Width = 120;
                mBATDLocalCurrency.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonTransactionDate");
                // The local-currency widths here (120, 150, 150) are added whether or not these
                // columns end up hidden.
                dClueSize += 120;
                fgAdjustment.AddColumnToGrid(mBATDLocalCurrency);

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

                // The columns from here on repeat the bill amount at the invoice date, under the
                // colBillAmountonInvoiceDate group header.
                GridColumnDetails m4 = new GridColumnDetails();
                m4.DataType = ColumnDataType.Float;
                m4.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                m4.DataPropertyname = "mBAIDConversionRate";
                m4.Width = 90;
                m4.ColumnType = GridColumnType.TextBox;
                m4.ReadOnly = true;
                m4.Name = "mBAIDConversionRate";
                m4.Precision = 6;
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    m4.Hidden = true;
                else
                {
                    m4.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                    dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(m4);

                GridColumnDetails m5 = new GridColumnDetails();
                m5.DataType = ColumnDataType.Float;
                m5.HeaderText = GlobalPref.GetResourceValueResx("colInvoiceCurrency");
                m5.DataPropertyname = "mBAIDInvoiceCurrency";
                m5.Width = 115;
                m5.ColumnType = GridColumnType.TextBox;
                m5.ReadOnly = true;
                m5.ShowTotal = true;
                m5.Name = "mBAIDInvoiceCurrency";
                m5.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    m5.Hidden = true;
                else
                {
                    m5.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                    dClueSize += 115;
                }
                fgAdjustment.AddColumnToGrid(m5);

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
                // The width is added regardless of visibility, as with the transaction-date local
                // columns.
                dClueSize += 150;
                mBAIDLocalConversionRate.GroupHeader = GlobalPref.GetResourceValueResx("colBillAmountonInvoiceDate");
                fgAdjustment.AddColumnToGrid(mBAIDLocalConversionRate);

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

                // The adjustment amount in base currency is one of the two user-editable amount
                // columns. It is shown only when cboAdjustBills is not on index 1.
                GridColumnDetails n = new GridColumnDetails();
                n.DataType = ColumnDataType.Float;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    n.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    n.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                n.DataPropertyname = "mAAIDBaseCurrency";
                n.Width = 100;
                n.ColumnType = GridColumnType.TextBox;
                n.ReadOnly = false;
                n.ShowTotal = true;
                n.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                n.Name = "mAAIDBaseCurrency";
                // cboAdjustBills works as a switch. Index 1 hides the adjustment columns (n, o,
                // mAAIDLocalCurrency), and index 0 hides the advance columns (o1, p,
                // mAAdIDLocalCurrency). Adding a third index would show both sets.
                if (cboAdjustBills.SelectedIndex == 1)
                    n.Hidden = true;
                else
                    dClueSize += 100;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    n.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                fgAdjustment.AddColumnToGrid(n);

                GridColumnDetails o = new GridColumnDetails();
                o.DataType = ColumnDataType.Float;
                o.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                o.DataPropertyname = "mAAIDInvoiceCurrency";
                o.Width = 90;
                o.ColumnType = GridColumnType.TextBox;
                o.ReadOnly = true;
                o.ShowTotal = false;
                o.Name = "mAAIDInvoiceCurrency";
                o.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    o.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                // The invoice-currency adjustment needs both checks. The adjust mode must not be
                // 1, and the invoice-currency columns must be enabled.
                if (cboAdjustBills.SelectedIndex == 1)
                    o.Hidden = true;
                else
                {
                    if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                        o.Hidden = true;
                    else
                        dClueSize += 90;
                }
                fgAdjustment.AddColumnToGrid(o);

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
                // A later assignment here overrides the local-currency visibility set above. On
                // index 1 the column is hidden even when local currency is on.
                if (cboAdjustBills.SelectedIndex == 1)
                    mAAIDLocalCurrencyName.Hidden = true;
                else
                    dClueSize += 150;
                mAAIDLocalCurrencyName.GroupHeader = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                fgAdjustment.AddColumnToGrid(mAAIDLocalCurrencyName);

                // The advance adjustment in base currency is the second editable amount column. It
                // mirrors n, but it is shown only when the adjust mode is not 0.
                GridColumnDetails o1 = new GridColumnDetails();
                o1.DataType = ColumnDataType.Float;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    o1.HeaderText = GlobalPref.GetResourceValueResx("colBaseCurrency");
                else
                    o1.HeaderText = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                o1.DataPropertyname = "mAAdIDBaseCurrency";
                o1.Width = 100;
                o1.ColumnType = GridColumnType.TextBox;
                o1.ReadOnly = false;
                o1.ShowTotal = true;
                o1.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                o1.Name = "mAAdIDBaseCurrency";
                if (cboAdjustBills.SelectedIndex == 0)
                    o1.Hidden = true;
                else
                    dClueSize += 100;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    o1.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(o1);

                GridColumnDetails p = new GridColumnDetails();
                p.DataType = ColumnDataType.Float;
                p.HeaderText = GlobalPref.GetResourceValueResx("colBillCurrency");
                p.DataPropertyname = "mAAdIDInvoiceCurrency";
                p.Width = 90;
                p.ColumnType = GridColumnType.TextBox;
                p.ReadOnly = true;
                p.Name = "mAAdIDInvoiceCurrency";
                p.ShowTotal = false;
                p.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (cboAdjustBills.SelectedIndex == 0)
                    p.Hidden = true;
                else
                    dClueSize += 90;
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                    p.GroupHeader = GlobalPref.GetResourceValueResx("colAdvanceAdjustment");
                fgAdjustment.AddColumnToGrid(p);

                // The visibility rule here is nested rather than overwritten. This column shows
                // only with local currency on, adjust mode not 0, and base-currency-only off, and
                // only then is its width counted.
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

                // The exchange difference is visible under the same condition as the
                // invoice-currency columns and is totalled in the footer.
                GridColumnDetails m = new GridColumnDetails();
                m.DataType = ColumnDataType.Float;
                m.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                m.DataPropertyname = "mExchangeDifference";
                m.Width = 90;
                m.ColumnType = GridColumnType.TextBox;
                m.ReadOnly = true;
                m.Name = "mExchangeDifference";
                m.ShowTotal = true;
                m.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                if (m_bBaseCurrencyOnly || !bMaintainInInvoiceCurrency)
                    m.Hidden = true;
                else
                    dClueSize += 90;

                fgAdjustment.AddColumnToGrid(m);

                // The local exchange difference follows the local-currency flag only. Its width is
                // not added to the window size.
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

                // The narration column is shown and editable only when narration entry is enabled.
                // At 200 it is the widest single column.
                GridColumnDetails e = new GridColumnDetails();
                e.DataType = ColumnDataType.String;
                e.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                e.DataPropertyname = "sNarration";
                e.Width = 200;
                e.ColumnType = GridColumnType.String;
                e.Name = "sNarration";
                if (!m_bEnterNarration)
                    e.Hidden = true;
                else
                    dClueSize += 200;
                fgAdjustment.AddColumnToGrid(e);

                GridColumnDetails h = new GridColumnDetails();
                h.Hidden = true;
                h.DataType = ColumnDataType.Bit;
                h.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                h.DataPropertyname = "iYearId";
                h.Name = "iRefType";
                h.Hidden = true;
                fgAdjustment.AddColumnToGrid(h);

                // The grid is set up and bound only after every column exists, so that
                // DataPropertyname bindings resolve on the first DataBind.
                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;
                // Each handler is detached before it is attached, so rebuilding the columns does
                // not subscribe the same handler twice and fire it twice per event.
                fgAdjustment.CellLeave -= new FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CheckedChanged -= new FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.GotFocus -= new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.DoubleClick -= new FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                // Rows come only from m_lstPendingBills. The user cannot add bills in the grid.
                fgAdjustment.AllowUserToAddRows = false;
                // With an empty pending list, the grid is still bound so it shows no stale rows.
                // It is then disabled and Select All is hidden, since there is nothing to pick.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Collapsed;
                    fgAdjustment.IsEnabled = false;
                }
                else
                {
                    // When bills exist, focus goes to row 0, column 7, the document number. This
                    // is the first visible column after the checkbox and the six hidden keys.
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    fgAdjustment.FocusCell(0, 7);
                }
                // Totals are recalculated after binding so the footer reflects the freshly bound
                // rows for every ShowTotal column.
                fgAdjustment.RefreshTotals();
                fgAdjustment.AlternateRowsBackColor = Brushes.Beige;
                // The width is capped at the work area. For example, with only the always-counted
                // columns, the width is 105 + 40 + 100 + 70 + 90 + 100 + 120 + 150 + 150 + 150 +
                // 150 = 1225. On a 1024-wide work area, this becomes 1024.
                dClueSize = dClueSize > SystemParameters.WorkArea.Width ? SystemParameters.WorkArea.Width : dClueSize;
                this.Width = dClueSize;
                // The window is centred on the primary screen's full size rather than on the work
                // area. Height is taken as already set, since only the width is computed here.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                // This forces a fresh layout pass so the grid re-measures its columns for the new
                // window width.
                fgAdjustment.InvalidateArrange();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
