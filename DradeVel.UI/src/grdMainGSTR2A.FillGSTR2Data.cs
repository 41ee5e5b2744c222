using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2A screen's members no piece holds: the reconciliation of the period's vouchers
    /// with the downloaded GSTR-2A documents (FillGSTR2Data) and the binding of its results.
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Reconciles the period (sSEDates, the month or the for-period range) with the GSTR-2A
        /// invoices (lstB2B) and notes (lstCDNR) through BLGSTR2.GetGSTR2AReconciliationData, as
        /// the web page does, under the multi-entity tag and the filter chosen, then shows the
        /// counts, the metrics and the result grids. False when it fails.
        /// </summary>
        private bool FillGSTR2Data(List<GSTR2Report> lstB2B, List<GSTR2Report> lstCDNR, string sSEDates, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover)
        {
            try
            {
                GSTR2ForPeriod objForPeriod = null;
                string sDate = cmbMonths.Text;
                if (chkForPeriod.IsChecked == true)
                {
                    objForPeriod = new GSTR2ForPeriod { iCompanyId = iCompId, bForPeriod = true, dtFromPeriod = fdtpFrom.SelectedDate, dtToPeriod = fdtpTo.SelectedDate, sForPeriodSEDates = sForPeriodSEDates };
                    sDate = fdtpFrom.SelectedDate.ToString("MMMM yyyy");
                }
                string sLogFile = string.Empty;
                G2Data = objBLG2.GetGSTR2AReconciliationData(iCompId, objPref, lstB2B, lstCDNR, sSEDates, sTagQry, sDate, lstGST1AFilter, iEnableCrDrBodyFldsQuery, iAggregateTurnover, objForPeriod, ref sLogFile);
                lstB2BJs = G2Data.lstB2BJSON;

                txtInvAccts.Text = G2Data.InvoicesAccounts.ToString();
                txtInvGSTR2A.Text = G2Data.InvoicesGSTR2A.ToString();
                txtVendGSTR2A.Text = G2Data.VendorsGSTR2A.ToString();
                txtMismatchedInvoices.Text = G2Data.MismatchedInvoices.ToString();
                txtMismatchedVendors.Text = G2Data.MismatchedVendors.ToString();
                txtInvRevCharge.Text = G2Data.InvoicesReverseCharge.ToString();
                txtInvITCRev.Text = G2Data.InvoicesITCReversal.ToString();
                if (!BindDataToGSTR2ReportGrids())
                {
                    return false;
                }
                BindFgridPurchaseMetrics(G2Data.lstMetric);
                return true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] FillGSTR2Data : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows the rows in the grid and their number in its tab's header ("Matched (12)"), the
        /// count CreateColumnsforDataGridViews takes off again.
        /// </summary>
        private void BindFGV(List<GSTR2Report> lstRows, FGrid fgGrid)
        {
            fgGrid.DataSource = lstRows.ToArray();
            FrameworkElement objParent = fgGrid.Parent as FrameworkElement;
            while (objParent != null && !(objParent is TabItem))
            {
                objParent = objParent.Parent as FrameworkElement;
            }
            TabItem objTab = objParent as TabItem;
            if (objTab != null)
            {
                string sHeader = Convert.ToString(objTab.Header);
                if (sHeader.Contains("("))
                {
                    sHeader = sHeader.Substring(0, sHeader.IndexOf('('));
                }
                objTab.Header = sHeader.TrimEnd() + " (" + lstRows.Count.ToString() + ")";
            }
        }

        /// <summary>
        /// The purchase metrics: taxable value, CGST, SGST, IGST and cess as per the books (the
        /// first metric) and as per GSTR-2A (the second), blank where a side has none.
        /// </summary>
        private void BindFgridPurchaseMetrics(List<GSTMetrics> lstMetrics)
        {
            List<string> lstNames = new List<string> { "Taxable Value", "CGST", "SGST", "IGST", "Cess" };
            fgPurchaseMetrics.Columns.Clear();
            fgPurchaseMetrics.AddColumnToGrid(new GridColumnDetails { HeaderText = "", DataPropertyname = "Name", Name = "Name", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.Text, ReadOnly = true, Width = 150 });
            fgPurchaseMetrics.AddColumnToGrid(new GridColumnDetails { HeaderText = "Purchases as per Books", DataPropertyname = "PurchasesperBooks", Name = "PurchasesperBooks", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Double, ReadOnly = true, Width = 150 });
            fgPurchaseMetrics.AddColumnToGrid(new GridColumnDetails { HeaderText = "Purchases (GSTR-2A)", DataPropertyname = "PurchasesGSTR2A", Name = "PurchasesGSTR2A", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Double, ReadOnly = true, Width = 150 });
            fgPurchaseMetrics.DataBind();
            for (int i = 0; i < lstNames.Count; i++)
            {
                fgPurchaseMetrics.AddRowToGrid();
                fgPurchaseMetrics.SetCellText(i, "Name", lstNames[i]);
                fgPurchaseMetrics.SetCellText(i, "PurchasesperBooks", lstMetrics.Count > 0 ? MetricValue(lstMetrics[0], i) : "");
                fgPurchaseMetrics.SetCellText(i, "PurchasesGSTR2A", lstMetrics.Count > 1 ? MetricValue(lstMetrics[1], i) : "");
            }
        }

        private string MetricValue(GSTMetrics objMetric, int iRow)
        {
            double[] arrValues = { objMetric.TaxableValue, objMetric.CGST, objMetric.SGST, objMetric.IGST, objMetric.Cess };
            return arrValues[iRow].ToString("F02", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
