using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;            // for BackgroundWorker


using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Masters.DataStructs;
using Focus.Masters.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Common.DataStructs;
using Focus.Export;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAdjustmentByBill.xaml
    /// </summary>
    public partial class wndAdjustmentByBill : FControls.FPopupWindow
    {
        #region Methods
        /// <summary>
        /// Create grid columns and set it to the grid
        /// </summary>
        private void CreateAdjustmentGridColumnsNew()
        {
            try
            {
                // This method rebuilds every column from scratch, so it can run again for a new
                // bill list without leaving stale columns behind. The columns are added in a fixed
                // order, and that order matters: the focus call near the end uses a column index,
                // and GetColumnIndex runs only after the last column is added.
                double dPopUpWidth = 350;
                fgAdjustment.Columns.Clear();

                GridColumnDetails objCheckBoxSelect = new GridColumnDetails();
                objCheckBoxSelect.DataType = ColumnDataType.CheckStateColumn;
                objCheckBoxSelect.ColumnType = GridColumnType.Checkbox;
                // The select check column is the only editable selection control. Its width is
                // part of the visible total used to size the window.
                objCheckBoxSelect.HeaderText = GlobalPref.GetResourceValueResx("colSelect");
                objCheckBoxSelect.DataPropertyname = "Select";
                objCheckBoxSelect.Name = "colSelect";
                objCheckBoxSelect.Hidden = false;
                objCheckBoxSelect.Width = 40;
                fgAdjustment.AddColumnToGrid(objCheckBoxSelect);
                dPopUpWidth += 40;

                GridColumnDetails objColumnCode = new GridColumnDetails();
                objColumnCode.DataType = ColumnDataType.NumericColumn;
                objColumnCode.HeaderText = GlobalPref.GetResourceValueResx("colCode");
                objColumnCode.DataPropertyname = "iCode";
                objColumnCode.Name = "iCode";
                objColumnCode.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumnCode);

                GridColumnDetails objColumRefID = new GridColumnDetails();
                objColumRefID.DataType = ColumnDataType.NumericColumn;
                objColumRefID.HeaderText = GlobalPref.GetResourceValueResx("colRefID");
                objColumRefID.DataPropertyname = "iBodyId";
                objColumRefID.Name = "iBodyId";
                objColumRefID.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefID);

                GridColumnDetails objColumRefNo = new GridColumnDetails();
                objColumRefNo.DataType = ColumnDataType.DoubleColumn;
                objColumRefNo.HeaderText = GlobalPref.GetResourceValueResx("colRef");
                objColumRefNo.DataPropertyname = "iRef";
                objColumRefNo.Name = "iRef";
                objColumRefNo.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefNo);

                GridColumnDetails objColumRefType = new GridColumnDetails();
                objColumRefType.DataType = ColumnDataType.IntegerColumn;
                objColumRefType.HeaderText = GlobalPref.GetResourceValueResx("colRefType");
                objColumRefType.DataPropertyname = "iRefType";
                objColumRefType.Name = "iRefType";
                objColumRefType.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumRefType);

                GridColumnDetails objColumARTag = new GridColumnDetails();
                objColumARTag.DataType = ColumnDataType.NumericColumn;
                objColumARTag.HeaderText = GlobalPref.GetResourceValueResx("colARTag");
                objColumARTag.DataPropertyname = "iARTag";
                objColumARTag.Name = "iARTag";
                objColumARTag.Hidden = true;
                objColumARTag.DataType = ColumnDataType.NumericColumn;
                fgAdjustment.AddColumnToGrid(objColumARTag);

                GridColumnDetails objColumAPTag = new GridColumnDetails();
                objColumAPTag.DataType = ColumnDataType.NumericColumn;
                objColumAPTag.HeaderText = GlobalPref.GetResourceValueResx("colAPTag");
                objColumAPTag.DataPropertyname = "iAPTag";
                objColumAPTag.Name = "iAPTag";
                objColumAPTag.Hidden = true;
                objColumAPTag.DataType = ColumnDataType.NumericColumn;
                fgAdjustment.AddColumnToGrid(objColumAPTag);

                GridColumnDetails objDocNo = new GridColumnDetails();
                objDocNo.HeaderText = GlobalPref.GetResourceValueResx("colDocumentNo");
                objDocNo.DataPropertyname = "sReference";
                objDocNo.Name = "sReference";
                objDocNo.DataType = ColumnDataType.TextColumn;
                objDocNo.Width = 120;
                objDocNo.ReadOnly = true;
                objDocNo.Sort = true;
                fgAdjustment.AddColumnToGrid(objDocNo);
                dPopUpWidth += 120;
                bool bIsNotUsingBillNumber = true;

                //If any one of the Bill Nos for the opening balance bills are entered then Enable the Bill NO. Column
                if (m_lstPendingBills.Count > 0)
                {
                    for (int iRows = 0; iRows < m_lstPendingBills.Count; iRows++)
                    {
                        if (m_lstPendingBills[iRows].sBillNo != "")
                        {
                            bIsNotUsingBillNumber = false;
                        }
                    }
                }

                GridColumnDetails objBillNo = new GridColumnDetails();
                objBillNo.HeaderText = GlobalPref.GetResourceValueResx("colBillNo");
                objBillNo.DataPropertyname = "sBillNo";
                objBillNo.Name = "sBillNo";
                objBillNo.DataType = ColumnDataType.TextColumn;
                objBillNo.Width = 100;
                objBillNo.ReadOnly = true;
                objBillNo.Sort = true;
                objBillNo.Hidden = bIsNotUsingBillNumber;
                fgAdjustment.AddColumnToGrid(objBillNo);
                dPopUpWidth += 100;

                GridColumnDetails objDocDate = new GridColumnDetails();
                objDocDate.HeaderText = GlobalPref.GetResourceValueResx("colDocDate");
                objDocDate.DataPropertyname = "dDocDate";
                objDocDate.Name = "dDocDate";
                objDocDate.ColumnType = GridColumnType.DateTime;
                objDocDate.DataType = ColumnDataType.NumericColumn;
                objDocDate.ReadOnly = true;
                objDocDate.Width = 85;
                objDocDate.Sort = true;
                fgAdjustment.AddColumnToGrid(objDocDate);
                dPopUpWidth += 85;

                GridColumnDetails objDueDate = new GridColumnDetails();
                objDueDate.HeaderText = GlobalPref.GetResourceValueResx("colDueDate");
                objDueDate.DataPropertyname = "dDueDate";
                objDueDate.Name = "dDueDate";
                objDueDate.ColumnType = GridColumnType.DateTime;
                objDueDate.DataType = ColumnDataType.NumericColumn;
                objDueDate.ReadOnly = true;
                objDueDate.Width = 65;
                objDueDate.Sort = true;
                fgAdjustment.AddColumnToGrid(objDueDate);
                dPopUpWidth += 65;

                // The header comes from the against-reference tag name instead of a resource
                // string. The column is hidden and only carries iTag.
                GridColumnDetails objColumn13 = new GridColumnDetails();
                objColumn13.HeaderText = m_strAgainstRefTagName;
                objColumn13.DataPropertyname = "iTag";
                objColumn13.DataType = ColumnDataType.NumericColumn;
                objColumn13.Name = "iTag";
                objColumn13.Width = 90;
                objColumn13.Hidden = true;
                objColumn13.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(objColumn13);

                GridColumnDetails objColumn14 = new GridColumnDetails();
                objColumn14.HeaderText = GlobalPref.GetResourceValueResx("colAccount");
                objColumn14.DataPropertyname = "iAccount";
                objColumn14.DataType = ColumnDataType.NumericColumn;
                objColumn14.Name = "iAccount";
                objColumn14.Width = 90;
                objColumn14.Hidden = true;
                objColumn14.ReadOnly = true;
                fgAdjustment.AddColumnToGrid(objColumn14);

                GridColumnDetails objColumn15 = new GridColumnDetails();
                objColumn15.HeaderText = GlobalPref.GetResourceValueResx("colProduct");
                objColumn15.DataPropertyname = "iProduct";
                objColumn15.DataType = ColumnDataType.NumericColumn;
                objColumn15.Name = "iProduct";
                objColumn15.Width = 90;
                objColumn15.ReadOnly = true;
                objColumn15.Hidden = true;
                objColumn15.Customizable = false;
                fgAdjustment.AddColumnToGrid(objColumn15);

                GridColumnDetails objColumn16 = new GridColumnDetails();
                objColumn16.ColumnType = GridColumnType.TextBox;
                objColumn16.DataPropertyname = "iCurrencyId";
                objColumn16.DataType = ColumnDataType.NumericColumn;
                objColumn16.Hidden = true;
                objColumn16.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                objColumn16.Name = "iCurrencyId";
                objColumn16.ReadOnly = true;
                objColumn16.Width = 30;
                fgAdjustment.AddColumnToGrid(objColumn16);

                GridColumnDetails objCurrency = new GridColumnDetails();
                objCurrency.HeaderText = GlobalPref.GetResourceValueResx("colCurrency");
                objCurrency.DataPropertyname = "sSymbol";
                objCurrency.Name = "sSymbol";
                objCurrency.DataType = ColumnDataType.TextColumn;
                objCurrency.Width = 40;
                objCurrency.ReadOnly = true;
                objCurrency.Sort = true;
                fgAdjustment.AddColumnToGrid(objCurrency);
                dPopUpWidth += 40;

                GridColumnDetails objColumn18 = new GridColumnDetails();
                objColumn18.DataType = ColumnDataType.IntegerColumn;
                objColumn18.DataPropertyname = "iRoundingType";
                objColumn18.Name = "iRoundingType";
                objColumn18.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumn18);

                GridColumnDetails objColumn19 = new GridColumnDetails();
                objColumn19.DataType = ColumnDataType.IntegerColumn;
                objColumn19.DataPropertyname = "iNoOfDecimals";
                objColumn19.Name = "iNoOfDecimals";
                objColumn19.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumn19);

                GridColumnDetails objColumn20 = new GridColumnDetails();
                objColumn20.DataType = ColumnDataType.DecimalColumn;
                objColumn20.DataPropertyname = "dGeneralRoundOff";
                objColumn20.Name = "dGeneralRoundOff";
                objColumn20.Hidden = true;
                // Base-currency amounts use the shared decimal precision setting. Conversion rates
                // use 10 decimals, and local-currency amounts use m_iLocalPrecision.
                objColumn20.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumn20);

                #region ADJ_COLS
                GridColumnDetails objColumn24Z = new GridColumnDetails();
                objColumn24Z.DataType = ColumnDataType.DecimalColumn;
                objColumn24Z.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumn24Z.DataPropertyname = "mBATDConversionRate";
                objColumn24Z.Width = 90;
                objColumn24Z.ColumnType = GridColumnType.NumericTextBox;
                objColumn24Z.ReadOnly = true;
                objColumn24Z.Name = "mBATDConversionRate";
                // Conversion rates keep 10 decimals, so rounding the rate does not change the
                // amounts derived from it.
                objColumn24Z.Precision = 10;
                objColumn24Z.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumn24Z);

                GridColumnDetails objColumn25Z = new GridColumnDetails();
                objColumn25Z.DataType = ColumnDataType.DecimalColumn;
                objColumn25Z.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt");
                objColumn25Z.DataPropertyname = "OriginalAmountTC";
                objColumn25Z.Width = 80;
                objColumn25Z.ColumnType = GridColumnType.NumericTextBox;
                objColumn25Z.ReadOnly = true;
                objColumn25Z.Name = "OriginalAmountTC";
                objColumn25Z.ShowTotal = true;
                // The original and balance amounts each come as a pair: one column in the
                // transaction or invoice currency (precision m_iPrecision) and one in the default
                // currency (the decimal precision setting). bMaintainInInvoiceCurrency picks which
                // column of each pair is visible.
                objColumn25Z.Hidden = !bMaintainInInvoiceCurrency;
                objColumn25Z.Precision = m_iPrecision;
                objColumn25Z.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 35;
                fgAdjustment.AddColumnToGrid(objColumn25Z);

                GridColumnDetails objColumnZ = new GridColumnDetails();
                objColumnZ.DataType = ColumnDataType.DecimalColumn;
                // The default currency symbol is added to the header to tell this column apart
                // from the invoice-currency one, which shares the same caption.
                objColumnZ.HeaderText = GlobalPref.GetResourceValueResx("colOriginalAmt") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumnZ.DataPropertyname = "OriginalAmount";
                objColumnZ.Width = 90;
                objColumnZ.ColumnType = GridColumnType.NumericTextBox;
                objColumnZ.ReadOnly = true;
                objColumnZ.Name = "OriginalAmount";
                objColumnZ.ShowTotal = true;
                objColumnZ.Hidden = bMaintainInInvoiceCurrency;
                objColumnZ.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumnZ.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumnZ);
                dPopUpWidth += 90;

                GridColumnDetails objColumn25 = new GridColumnDetails();
                objColumn25.DataType = ColumnDataType.DecimalColumn;
                objColumn25.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount");
                objColumn25.DataPropertyname = "mBATDBillCurrency";
                objColumn25.Width = 100;
                objColumn25.ColumnType = GridColumnType.NumericTextBox;
                objColumn25.ReadOnly = true;
                objColumn25.Name = "mBATDBillCurrency";
                objColumn25.Precision = m_iPrecision;
                objColumn25.Hidden = !bMaintainInInvoiceCurrency;
                objColumn25.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 100;
                fgAdjustment.AddColumnToGrid(objColumn25);

                GridColumnDetails objColumn26 = new GridColumnDetails();
                objColumn26.DataType = ColumnDataType.DecimalColumn;
                objColumn26.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumn26.DataPropertyname = "mBATDBaseCurrency";
                objColumn26.Width = 100;
                objColumn26.ColumnType = GridColumnType.NumericTextBox;
                objColumn26.DataType = ColumnDataType.DecimalColumn;
                objColumn26.ReadOnly = true;
                objColumn26.Name = "mBATDBaseCurrency";
                objColumn26.ShowTotal = true;
                objColumn26.Hidden = true;
                objColumn26.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumn26.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                fgAdjustment.AddColumnToGrid(objColumn26);

                // This column has no DataPropertyname or Name and is always hidden. It only takes
                // up a position in the column order.
                GridColumnDetails objColumnLocal = new GridColumnDetails();
                objColumnLocal.ColumnType = GridColumnType.NumericTextBox;
                objColumnLocal.Hidden = true;
                objColumnLocal.DataType = ColumnDataType.NumericColumn;
                objColumnLocal.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumnLocal.Width = 120;
                fgAdjustment.AddColumnToGrid(objColumnLocal);

                GridColumnDetails objColumn25L = new GridColumnDetails();
                objColumn25L.DataType = ColumnDataType.DecimalColumn;
                objColumn25L.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumn25L.DataPropertyname = "mBATDLocalConversionRate";
                objColumn25L.Width = 150;
                objColumn25L.ColumnType = GridColumnType.NumericTextBox;
                objColumn25L.ReadOnly = true;
                objColumn25L.Name = "mBATDLocalConversionRate";
                objColumn25L.Hidden = true;
                objColumn25L.Precision = 10;//LOCAL
                objColumn25L.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumn25L);

                GridColumnDetails objColumn26L = new GridColumnDetails();
                objColumn26L.DataType = ColumnDataType.DecimalColumn;
                objColumn26L.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumn26L.DataPropertyname = "mBATDLocalCurrency";
                objColumn26L.Width = 150;
                objColumn26L.ColumnType = GridColumnType.NumericTextBox;
                objColumn26L.ReadOnly = true;
                objColumn26L.Name = "mBATDLocalCurrency";
                objColumn26L.ShowTotal = true;
                objColumn26L.Hidden = true;
                objColumn26L.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                // Local-currency amounts use their own precision, m_iLocalPrecision, which is
                // separate from the invoice and base precisions.
                objColumn26L.Precision = m_iLocalPrecision;
                fgAdjustment.AddColumnToGrid(objColumn26L);

                GridColumnDetails objColumn24 = new GridColumnDetails();
                objColumn24.DataType = ColumnDataType.DecimalColumn;
                objColumn24.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumn24.DataPropertyname = "mBAIDConversionRate";
                objColumn24.Width = 90;
                objColumn24.ColumnType = GridColumnType.NumericTextBox;
                objColumn24.ReadOnly = true;
                objColumn24.Name = "mBAIDConversionRate";
                objColumn24.Precision = 10;
                objColumn24.Hidden = true;
                objColumn24.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumn24);

                GridColumnDetails objColumn25I = new GridColumnDetails();
                objColumn25I.DataType = ColumnDataType.DecimalColumn;
                objColumn25I.HeaderText = GlobalPref.GetResourceValueResx("colBalanceAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";

                objColumn25I.DataPropertyname = "mBAIDInvoiceCurrency";
                objColumn25I.Width = 115;
                objColumn25I.ColumnType = GridColumnType.NumericTextBox;
                objColumn25I.ReadOnly = true;
                objColumn25I.ShowTotal = true;
                objColumn25I.Name = "mBAIDInvoiceCurrency";
                objColumn25I.Precision = DecimalPrecisionVal.GetDecimalPrescison(); // decimal precision for all amount related columns.
                // This is the default-currency balance column shown when amounts are not kept in
                // invoice currency. It can be sorted, unlike the invoice-currency balance column.
                objColumn25I.Hidden = bMaintainInInvoiceCurrency;
                objColumn25I.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumn25I.Sort = true;
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 115 : 0;
                fgAdjustment.AddColumnToGrid(objColumn25I);

                GridColumnDetails objColumn24L = new GridColumnDetails();
                objColumn24L.DataType = ColumnDataType.DecimalColumn;
                objColumn24L.HeaderText = GlobalPref.GetResourceValueResx("colConvRate");
                objColumn24L.DataPropertyname = "mBAIDLocalConversionRate";
                objColumn24L.Width = 150;
                objColumn24L.ColumnType = GridColumnType.NumericTextBox;
                objColumn24L.ReadOnly = true;
                objColumn24L.Name = "mBAIDLocalConversionRate";
                objColumn24L.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumn24L.Hidden = true;
                objColumn24L.Precision = 10;
                fgAdjustment.AddColumnToGrid(objColumn24L);

                GridColumnDetails objColumn26L1 = new GridColumnDetails();
                objColumn26L1.DataType = ColumnDataType.DecimalColumn;
                objColumn26L1.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumn26L1.DataPropertyname = "mBAIDLocalCurrency";
                objColumn26L1.Width = 150;
                objColumn26L1.ColumnType = GridColumnType.NumericTextBox;
                objColumn26L1.ReadOnly = true;
                objColumn26L1.Name = "mBAIDLocalCurrency";
                objColumn26L1.ShowTotal = true;
                objColumn26L1.Hidden = true;
                objColumn26L1.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumn26L1.Precision = m_iLocalPrecision;
                fgAdjustment.AddColumnToGrid(objColumn26L1);

                GridColumnDetails objColumn27 = new GridColumnDetails();
                objColumn27.DataType = ColumnDataType.DecimalColumn;

                // The currency symbol is added to the header unless only the base currency is used
                // and amounts are not kept in invoice currency. In that case the plain caption is
                // used.
                if (!m_bBaseCurrencyOnly || bMaintainInInvoiceCurrency)
                {
                    objColumn27.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                }
                else
                {
                    objColumn27.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                }

                objColumn27.DataPropertyname = "mAAIDBaseCurrency";
                objColumn27.Width = 110;
                objColumn27.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumn27.ReadOnly = bMaintainInInvoiceCurrency;
                objColumn27.ShowTotal = true;
                objColumn27.Hidden = bMaintainInInvoiceCurrency;
                objColumn27.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objColumn27.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                objColumn27.Name = "mAAIDBaseCurrency";
                // Convert.ToInt16 turns a null Tag into 0, so a combo without a tag is treated as
                // the payment case. When the tag is 1 (receipt), the mAAID adjustment columns are
                // hidden and the mAAdID columns further down are shown. A tag of 0 does the
                // reverse.
                if (Convert.ToInt16(cboAdjustBills.Tag) == 1) //adding receipt
                {
                    objColumn27.Hidden = true;
                }
                else
                {
                    dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 1 ? 0 : 100;
                }
                fgAdjustment.AddColumnToGrid(objColumn27);

                GridColumnDetails objColumn26I = new GridColumnDetails();
                objColumn26I.DataType = ColumnDataType.DecimalColumn;
                objColumn26I.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                objColumn26I.DataPropertyname = "mAAIDInvoiceCurrency";
                objColumn26I.Width = 90;
                objColumn26I.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumn26I.ReadOnly = !bMaintainInInvoiceCurrency;
                objColumn26I.ShowTotal = false;
                objColumn26I.Name = "mAAIDInvoiceCurrency";
                objColumn26I.Precision = m_iPrecision;
                objColumn26I.Hidden = !bMaintainInInvoiceCurrency;
                objColumn26I.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;

                if (Convert.ToInt16(cboAdjustBills.Tag) == 1) //adding receipt
                {
                    objColumn26I.Hidden = true;
                }
                fgAdjustment.AddColumnToGrid(objColumn26I);
                dPopUpWidth = dPopUpWidth + Convert.ToInt16(bMaintainInInvoiceCurrency) == 0 ? 0 : 90;

                GridColumnDetails objColumn26IL = new GridColumnDetails();
                objColumn26IL.DataType = ColumnDataType.DecimalColumn;
                objColumn26IL.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumn26IL.DataPropertyname = "mAAIDLocalCurrency";
                objColumn26IL.Width = 150;
                objColumn26IL.ColumnType = GridColumnType.NumericTextBox;
                objColumn26IL.ReadOnly = true;
                objColumn26IL.Name = "mAAIDLocalCurrency";
                objColumn26IL.ShowTotal = true;
                objColumn26IL.Hidden = true;
                objColumn26IL.Precision = m_iLocalPrecision;
                objColumn26IL.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumn26IL);

                GridColumnDetails objColumn28L = new GridColumnDetails();
                objColumn28L.DataType = ColumnDataType.DecimalColumn;
                objColumn28L.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount") + " (" + m_objBillFilter.DefaultCurrency.Symbol + ")";
                objColumn28L.DataPropertyname = "mAAdIDBaseCurrency";
                objColumn28L.Width = 110;
                objColumn28L.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumn28L.ReadOnly = bMaintainInInvoiceCurrency;
                objColumn28L.ShowTotal = true;
                objColumn28L.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objColumn28L.Hidden = bMaintainInInvoiceCurrency;
                objColumn28L.Name = "mAAdIDBaseCurrency";
                objColumn28L.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                // This mirrors the receipt check above. For a payment (tag 0), the mAAdID base and
                // invoice adjustment columns are hidden, so only one set of adjustment columns is
                // ever visible for tags 0 and 1.
                if (Convert.ToInt16(cboAdjustBills.Tag) == 0) //adding payment
                {
                    objColumn28L.Hidden = true;
                }
                else
                {
                    dPopUpWidth += 100;
                }
                fgAdjustment.AddColumnToGrid(objColumn28L);

                GridColumnDetails objColumn27I = new GridColumnDetails();
                objColumn27I.DataType = ColumnDataType.DecimalColumn;

                objColumn27I.HeaderText = GlobalPref.GetResourceValueResx("colAdjustmentAmount");
                objColumn27I.DataPropertyname = "mAAdIDInvoiceCurrency";
                objColumn27I.Width = 110;
                objColumn27I.ColumnType = GridColumnType.NumericTextBox;
                // For SI documents, we'll be allowing to edit the adjustment amount
                objColumn27I.ReadOnly = !bMaintainInInvoiceCurrency;
                objColumn27I.Name = "mAAdIDInvoiceCurrency";
                objColumn27I.ShowTotal = false;
                objColumn27I.Precision = m_iPrecision;
                objColumn27I.Hidden = !bMaintainInInvoiceCurrency;

                objColumn27I.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                if (Convert.ToInt16(cboAdjustBills.Tag) == 0) //adding payment
                {
                    objColumn27I.Hidden = true;
                }
                fgAdjustment.AddColumnToGrid(objColumn27I);

                GridColumnDetails objColumn27L = new GridColumnDetails();
                objColumn27L.DataType = ColumnDataType.DecimalColumn;

                objColumn27L.HeaderText = GlobalPref.GetResourceValueResx("colLocalCurrency");
                objColumn27L.DataPropertyname = "mAAdIDLocalCurrency";
                objColumn27L.Width = 150;
                objColumn27L.ColumnType = GridColumnType.NumericTextBox;
                objColumn27L.ReadOnly = true;
                objColumn27L.Name = "mAAdIDLocalCurrency";
                objColumn27L.ShowTotal = true;
                objColumn27L.Precision = m_iLocalPrecision;
                objColumn27L.Hidden = true;
                objColumn27L.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objColumn27L);

                GridColumnDetails objClmnNativeCurrency = new GridColumnDetails();
                objClmnNativeCurrency.DataType = ColumnDataType.DecimalColumn;

                objClmnNativeCurrency.HeaderText = GlobalPref.GetResourceValueResx("colmNativeCurrency");
                objClmnNativeCurrency.DataPropertyname = "mNativeCurrency";
                objClmnNativeCurrency.Width = 90;
                objClmnNativeCurrency.ColumnType = GridColumnType.NumericTextBox;
                objClmnNativeCurrency.ReadOnly = true;
                objClmnNativeCurrency.ShowTotal = true;
                objClmnNativeCurrency.Name = "mNativeCurrency";
                // The precision comes from the transaction currency's number of decimals. This
                // cast requires m_TransactionCurrency to be a DefaultCurrency; any other type
                // throws, and the catch below reports the error.
                objClmnNativeCurrency.Precision = ((DefaultCurrency)m_TransactionCurrency).NoofDecimals;
                objClmnNativeCurrency.Hidden = false;
                objClmnNativeCurrency.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnNativeCurrency);

                GridColumnDetails objClmnExchangeDifference = new GridColumnDetails();
                objClmnExchangeDifference.DataType = ColumnDataType.DecimalColumn;

                objClmnExchangeDifference.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                objClmnExchangeDifference.DataPropertyname = "mExchangeDifference";
                objClmnExchangeDifference.Width = 90;
                objClmnExchangeDifference.ColumnType = GridColumnType.NumericTextBox;
                objClmnExchangeDifference.ReadOnly = true;
                objClmnExchangeDifference.Name = "mExchangeDifference";
                objClmnExchangeDifference.ShowTotal = true;
                objClmnExchangeDifference.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnExchangeDifference.Hidden = true;
                objClmnExchangeDifference.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnExchangeDifference);

                GridColumnDetails objClmnLocalExcDiff = new GridColumnDetails();
                objClmnLocalExcDiff.DataType = ColumnDataType.DecimalColumn;
                objClmnLocalExcDiff.HeaderText = GlobalPref.GetResourceValueResx("colLocalExchangeDifference");
                objClmnLocalExcDiff.DataPropertyname = "mLocalExchangeDiff";
                objClmnLocalExcDiff.Width = 90;
                objClmnLocalExcDiff.ColumnType = GridColumnType.NumericTextBox;
                objClmnLocalExcDiff.ReadOnly = true;
                objClmnLocalExcDiff.Name = "mLocalExchangeDiff";
                objClmnLocalExcDiff.ShowTotal = true;
                objClmnLocalExcDiff.Hidden = true;
                objClmnLocalExcDiff.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnLocalExcDiff.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnLocalExcDiff);



                GridColumnDetails objColumn30 = new GridColumnDetails();
                objColumn30.DataType = ColumnDataType.TextColumn;
                objColumn30.HeaderText = GlobalPref.GetResourceValueResx("colNarration");
                objColumn30.DataPropertyname = "sNarration";
                objColumn30.Width = 150;
                objColumn30.ColumnType = GridColumnType.TextBox;
                objColumn30.Name = "sNarration";
                // The narration column is visible only when narration entry is enabled. Otherwise
                // it stays in the grid but hidden, so it does not add to the width.
                if (!m_bEnterNarration)
                {
                    objColumn30.Hidden = true;
                }
                else
                {
                    dPopUpWidth += 150;
                }
                fgAdjustment.AddColumnToGrid(objColumn30);

                GridColumnDetails objColumn32 = new GridColumnDetails();
                objColumn32.Hidden = true;
                objColumn32.DataType = ColumnDataType.IntegerColumn;
                objColumn32.HeaderText = GlobalPref.GetResourceValueResx("colYearId");
                objColumn32.DataPropertyname = "iYearId";
                objColumn32.Name = "iRefType";
                objColumn32.Hidden = true;
                fgAdjustment.AddColumnToGrid(objColumn32);

                GridColumnDetails objClmnDiscountPer = new GridColumnDetails();
                objClmnDiscountPer.DataType = ColumnDataType.DecimalColumn;

                objClmnDiscountPer.HeaderText = GlobalPref.GetResourceValueResx("colExchangeDifference");
                objClmnDiscountPer.DataPropertyname = "dDiscountPercentage";
                objClmnDiscountPer.Width = 90;
                objClmnDiscountPer.ColumnType = GridColumnType.NumericTextBox;
                objClmnDiscountPer.ReadOnly = true;
                objClmnDiscountPer.Name = "dDiscountPercentage";
                objClmnDiscountPer.ShowTotal = true;
                objClmnDiscountPer.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmnDiscountPer.Hidden = true;
                objClmnDiscountPer.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnDiscountPer);

                //dActualDiscountAmount
                GridColumnDetails objClmnActDiscountAmount = new GridColumnDetails();
                objClmnActDiscountAmount.DataType = ColumnDataType.DecimalColumn;

                objClmnActDiscountAmount.HeaderText = "Eligible Discount";
                objClmnActDiscountAmount.DataPropertyname = "dActualDiscountAmount";
                objClmnActDiscountAmount.Width = 90;
                objClmnActDiscountAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmnActDiscountAmount.ReadOnly = true;
                objClmnActDiscountAmount.Name = "dActualDiscountAmount";
                objClmnActDiscountAmount.ShowTotal = true;
                objClmnActDiscountAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // The discount and PT amount columns come in pairs. The base column can be shown
                // only outside invoice-currency mode and the TC column only inside it. Within the
                // allowed mode, m_RemoveDiscountColumn decides whether the column is hidden.
                objClmnActDiscountAmount.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmnActDiscountAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnActDiscountAmount);

                GridColumnDetails objClmnActDiscountAmount2 = new GridColumnDetails();
                objClmnActDiscountAmount2.DataType = ColumnDataType.DecimalColumn;

                objClmnActDiscountAmount2.HeaderText = "Eligible Discount";
                objClmnActDiscountAmount2.DataPropertyname = "dActualDiscountAmountTC";
                objClmnActDiscountAmount2.Width = 90;
                objClmnActDiscountAmount2.ColumnType = GridColumnType.NumericTextBox;
                objClmnActDiscountAmount2.ReadOnly = true;
                objClmnActDiscountAmount2.Name = "dActualDiscountAmountTC";
                objClmnActDiscountAmount2.ShowTotal = true;
                objClmnActDiscountAmount2.Precision = m_iPrecision;
                // This is the TC side of the eligible discount pair. It can be visible only when
                // bMaintainInInvoiceCurrency is set, and m_RemoveDiscountColumn still decides.
                objClmnActDiscountAmount2.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmnActDiscountAmount2.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnActDiscountAmount2);


                GridColumnDetails objClmntAmount = new GridColumnDetails();
                objClmntAmount.DataType = ColumnDataType.DecimalColumn;

                objClmntAmount.HeaderText = "Actual Discount";
                objClmntAmount.DataPropertyname = "dDiscountAmount";
                objClmntAmount.Width = 90;
                objClmntAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmntAmount.ReadOnly = true;
                objClmntAmount.Name = "dDiscountAmount";
                objClmntAmount.ShowTotal = true;
                objClmntAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmntAmount.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntAmount.Sort = true;
                objClmntAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntAmount);

                GridColumnDetails objClmntAmount2 = new GridColumnDetails();
                objClmntAmount2.DataType = ColumnDataType.DecimalColumn;

                objClmntAmount2.HeaderText = "Actual Discount";
                objClmntAmount2.DataPropertyname = "dDiscountAmountTC";
                objClmntAmount2.Width = 90;
                objClmntAmount2.ColumnType = GridColumnType.NumericTextBox;
                objClmntAmount2.ReadOnly = true;
                objClmntAmount2.Name = "dDiscountAmountTC";
                objClmntAmount2.ShowTotal = true;
                objClmntAmount2.Precision = m_iPrecision;
                objClmntAmount2.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntAmount2.Sort = true;
                objClmntAmount2.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntAmount2);


                GridColumnDetails objColUserPayAccId = new GridColumnDetails();
                objColUserPayAccId.DataType = ColumnDataType.NumericColumn;
                objColUserPayAccId.HeaderText = "iPayAccountId";
                objColUserPayAccId.DataPropertyname = "iPayAccountId";
                objColUserPayAccId.Width = 90;
                objColUserPayAccId.ColumnType = GridColumnType.NumericTextBox;
                objColUserPayAccId.ReadOnly = true;
                objColUserPayAccId.Name = "iPayAccountId";

                objColUserPayAccId.ShowTotal = true;
                objColUserPayAccId.Precision = 0;
                objColUserPayAccId.Hidden = true;
                objColUserPayAccId.Sort = true;
                fgAdjustment.AddColumnToGrid(objColUserPayAccId);

                GridColumnDetails objClmntPreviousAdjustedAmount = new GridColumnDetails();
                objClmntPreviousAdjustedAmount.DataType = ColumnDataType.DecimalColumn;

                objClmntPreviousAdjustedAmount.HeaderText = "Previous Adjusted Amount";
                objClmntPreviousAdjustedAmount.DataPropertyname = "dPreviousAdjustedAmount";
                objClmntPreviousAdjustedAmount.Width = 90;
                objClmntPreviousAdjustedAmount.ColumnType = GridColumnType.NumericTextBox;
                objClmntPreviousAdjustedAmount.ReadOnly = true;
                objClmntPreviousAdjustedAmount.Name = "dPreviousAdjustedAmount";
                objClmntPreviousAdjustedAmount.ShowTotal = false;
                objClmntPreviousAdjustedAmount.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                // Previous adjusted amounts follow the same mode split, but m_RemoveDiscountColumn
                // does not affect them. Exactly one of the two columns is always visible.
                objClmntPreviousAdjustedAmount.Hidden = bMaintainInInvoiceCurrency;
                objClmntPreviousAdjustedAmount.Sort = true;
                objClmntPreviousAdjustedAmount.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPreviousAdjustedAmount);

                GridColumnDetails objClmntPreviousAdjustedAmount2 = new GridColumnDetails();
                objClmntPreviousAdjustedAmount2.DataType = ColumnDataType.DecimalColumn;

                objClmntPreviousAdjustedAmount2.HeaderText = "Previous Adjusted Amount";
                objClmntPreviousAdjustedAmount2.DataPropertyname = "dPreviousAdjustedAmountTC";
                objClmntPreviousAdjustedAmount2.Width = 90;
                objClmntPreviousAdjustedAmount2.ColumnType = GridColumnType.NumericTextBox;
                objClmntPreviousAdjustedAmount2.ReadOnly = true;
                objClmntPreviousAdjustedAmount2.Name = "dPreviousAdjustedAmountTC";
                objClmntPreviousAdjustedAmount2.ShowTotal = false;
                objClmntPreviousAdjustedAmount2.Precision = m_iPrecision;
                objClmntPreviousAdjustedAmount2.Hidden = !bMaintainInInvoiceCurrency;
                objClmntPreviousAdjustedAmount2.Sort = true;
                objClmntPreviousAdjustedAmount2.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPreviousAdjustedAmount2);

                // This is a hidden check column bound to SavedRecord. It stays in the data so rows
                // that were already saved can be told apart without showing the flag.
                GridColumnDetails objColumnHidden = new GridColumnDetails();
                objColumnHidden.DataType = ColumnDataType.CheckStateColumn;
                objColumnHidden.ColumnType = GridColumnType.Checkbox;
                objColumnHidden.HeaderText = "SavedRecord";
                objColumnHidden.DataPropertyname = "SavedRecord";
                objColumnHidden.Name = "colSavedRecord";
                objColumnHidden.Hidden = true;
                objColumnHidden.Width = 40;
                fgAdjustment.AddColumnToGrid(objColumnHidden);

                GridColumnDetails objClmntPTOnAmt = new GridColumnDetails();
                objClmntPTOnAmt.DataType = ColumnDataType.DecimalColumn;

                objClmntPTOnAmt.HeaderText = "PT Amount";
                objClmntPTOnAmt.DataPropertyname = "mApplyPTOnAmt";
                objClmntPTOnAmt.Width = 90;
                objClmntPTOnAmt.ColumnType = GridColumnType.NumericTextBox;
                objClmntPTOnAmt.ReadOnly = true;
                objClmntPTOnAmt.Name = "mApplyPTOnAmt";
                objClmntPTOnAmt.ShowTotal = true;
                objClmntPTOnAmt.Precision = DecimalPrecisionVal.GetDecimalPrescison();
                objClmntPTOnAmt.Hidden = !bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntPTOnAmt.Sort = true;
                objClmntPTOnAmt.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPTOnAmt);

                GridColumnDetails objClmntPTOnAmtTC = new GridColumnDetails();
                objClmntPTOnAmtTC.DataType = ColumnDataType.DecimalColumn;

                objClmntPTOnAmtTC.HeaderText = "PT Amount";
                objClmntPTOnAmtTC.DataPropertyname = "mApplyPTOnAmtTC";
                objClmntPTOnAmtTC.Width = 90;
                objClmntPTOnAmtTC.ColumnType = GridColumnType.NumericTextBox;
                objClmntPTOnAmtTC.ReadOnly = true;
                objClmntPTOnAmtTC.Name = "mApplyPTOnAmtTC";
                objClmntPTOnAmtTC.ShowTotal = true;
                objClmntPTOnAmtTC.Precision = m_iPrecision;
                objClmntPTOnAmtTC.Hidden = bMaintainInInvoiceCurrency ? m_RemoveDiscountColumn : true;
                objClmntPTOnAmtTC.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmntPTOnAmtTC);


                GridColumnDetails objClmnNativeExchangeRate = new GridColumnDetails();
                objClmnNativeExchangeRate.DataType = ColumnDataType.DecimalColumn;

                objClmnNativeExchangeRate.HeaderText = GlobalPref.GetResourceValueResx("NativeExchangeRate");
                objClmnNativeExchangeRate.DataPropertyname = "mNativeExchangeRate";
                objClmnNativeExchangeRate.Width = 90;
                objClmnNativeExchangeRate.ColumnType = GridColumnType.NumericTextBox;
                objClmnNativeExchangeRate.ReadOnly = true;
                objClmnNativeExchangeRate.Name = "mNativeExchangeRate";
                objClmnNativeExchangeRate.Precision = 10;
                objClmnNativeExchangeRate.Hidden = true;
                objClmnNativeExchangeRate.ColumnAlignment = Common.DataStructs.ColumnAlignment.AlignRight;
                fgAdjustment.AddColumnToGrid(objClmnNativeExchangeRate);
                #endregion
                fgAdjustment.RowHeaderVisible = true;
                fgAdjustment.ShowSerialNumber = true;

                // Each handler is removed before it is added, so running this method again does
                // not attach the same handler twice.
                fgAdjustment.CellLeave -= new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);
                fgAdjustment.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgAdjustment_CellLeave);

                fgAdjustment.CheckedChanged -= new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);
                fgAdjustment.CheckedChanged += new FControls.FGrid.CheckedChangedEventHandler(fgAdjustment_CheckedChanged);


                fgAdjustment.GotFocus -= new System.Windows.RoutedEventHandler(fgAdjustment_GotFocus);
                fgAdjustment.GotFocus += new System.Windows.RoutedEventHandler(fgAdjustment_GotFocus);

                fgAdjustment.DoubleClick -= new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);
                fgAdjustment.DoubleClick += new FControls.FGrid.DoubleClickEventHandler(fgAdjustment_DoubleClick);

                // Rows come only from the pending bill list. Users cannot add rows or insert them.
                fgAdjustment.AllowUserToAddRows = false;

                // The window width is worked out here from the columns that are visible, starting
                // from 460, so the running totals added to dPopUpWidth above have no effect on the
                // final size. For example, visible columns whose widths add up to 900 give a width
                // of 1360 before the work-area limit is applied.
                dPopUpWidth = 460;
                for (int iCol = 0; iCol < fgAdjustment.Columns.Count; iCol++)
                {
                    if (!fgAdjustment.Columns[iCol].Hidden)
                    {
                        dPopUpWidth += fgAdjustment.Columns[iCol].Width;
                    }
                }
                // An empty list still gets bound, so the grid shows no rows instead of stale ones.
                // The grid and search are disabled because there is nothing to select.
                if (m_lstPendingBills != null && m_lstPendingBills.Count == 0)
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Collapsed;
                    fgAdjustment.IsEnabled = false;    //Check if no bills then disable update            
                    btnSearch.IsEnabled = false;
                }
                else
                {
                    fgAdjustment.DataSource = m_lstPendingBills.ToArray();
                    fgAdjustment.DataBind();
                    btnSelectAll.Visibility = Visibility.Visible;
                    fgAdjustment.IsEnabled = true;
                    btnSearch.IsEnabled = true;
                    // Index 7 is sReference, the document number column, counting from zero in the
                    // order columns are added here. Select is 0, iCode through iAPTag are 1 to 6,
                    // and sReference is 7. If a column is inserted before sReference, focus lands
                    // on a different column.
                    fgAdjustment.FocusCell(0, 7);
                }

                // The totals are refreshed after binding, so the ShowTotal columns reflect the
                // newly bound rows.
                fgAdjustment.RefreshTotals();

                // The width is capped at the width of the work area, so the popup never grows past
                // the usable screen. For example, a needed width of 1360 on a work area 1280 wide
                // becomes 1280. On a primary screen 1920 wide, the window is then centred with
                // Left = (1920 - 1280) / 2 = 320.
                dPopUpWidth = SystemParameters.WorkArea.Width > dPopUpWidth ? dPopUpWidth : SystemParameters.WorkArea.Width;
                this.Width = dPopUpWidth;
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;

                // The inner grid is kept 20 narrower than the window. The adjustment grid follows
                // the tab width and is then re-arranged to apply the new size.
                this.grdMain.Width = this.Width - 20;
                fgAdjustment.Width = this.tabBillAdj.Width;
                fgAdjustment.InvalidateArrange();

                fgAdjustment.DonotAllowToInsertRow = true;

                // This runs last, once all columns are in place, so it sees the final column set.
                GetColumnIndex();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
