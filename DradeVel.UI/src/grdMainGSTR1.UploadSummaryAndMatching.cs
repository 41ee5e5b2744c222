using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-1 screen's grid, selection and upload members that its pieces call and no piece
    /// holds; they wait with the screen.
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Starts the upload worker, or asks a running one to stop, as FileGSTR1_Data does for the
        /// filing worker.
        /// </summary>
        public void UploadGSTR1_Data()
        {
            try
            {
                if (!GSTR1savebw.IsBusy)
                {
                    GSTR1savebw.RunWorkerAsync();
                    using (new OverrideCursor(Cursors.Wait)) { }
                }
                else if (!GSTR1savebw.CancellationPending)
                {
                    GSTR1savebw.CancelAsync();
                }
                GSTR1savebw.WorkerReportsProgress = false;
                using (new OverrideCursor(Cursors.Arrow)) { }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [grdMainGSTR1] UploadGSTR1_Data : " + ex.Message);
            }
        }

        /// <summary>
        /// The summary grid's columns, as CreatingGSTR1ReportFGrid makes the report grids': the
        /// tick box and the figures BindingGSTR1Summary writes per business type.
        /// </summary>
        private void CreatingGSTR1Summary()
        {
            try
            {
                fgSummaryData.Columns.Clear();
                fgSummaryData.AddColumnToGrid(new GridColumnDetails() { Frozen = true, DataPropertyname = "Select", HeaderText = "", Name = "Select", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean, ColumnAlignment = ColumnAlignment.Center, Hidden = false, ReadOnly = false, Width = 35 });
                fgSummaryData.AddColumnToGrid(new GridColumnDetails() { HeaderText = "Business Type", DataPropertyname = "BusinessType", Name = "BusinessType", ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, Width = 150, ReadOnly = true });
                foreach (string sCol in new[] { "InvValue", "TaxableValue", "CGST", "SGST", "IGST", "Cess" })
                {
                    string sHeader = sCol == "InvValue" ? "Inv Value" : sCol == "TaxableValue" ? "Taxable Value" : sCol;
                    fgSummaryData.AddColumnToGrid(new GridColumnDetails() { HeaderText = sHeader, DataPropertyname = sCol, Name = sCol, ColumnType = GridColumnType.TextBox, ColumnAlignment = ColumnAlignment.Decimal, DataType = ColumnDataType.Decimal, Width = 150, ReadOnly = true });
                }
                fgSummaryData.AllowUserToAddRows = false;
                fgSummaryData.RowHeaderVisible = true;
                fgSummaryData.ShowSerialNumber = true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] CreatingGSTR1Summary : " + ex.Message);
            }
        }

        /// <summary>
        /// Appends a section's rows to a report grid: each grid column takes the table's column of
        /// its DataPropertyname (a column the table lacks stays empty).
        /// </summary>
        private void BindingGSTR1RptFGrid(FGrid fgTotalData, DataTable dtData)
        {
            foreach (DataRow dr in dtData.Rows)
            {
                int iRow = fgTotalData.GridRows;
                fgTotalData.AddRowToGrid();
                foreach (GridColumnDetails col in fgTotalData.Columns)
                {
                    if (!string.IsNullOrEmpty(col.DataPropertyname) && dtData.Columns.Contains(col.DataPropertyname))
                    {
                        fgTotalData.SetCellText(iRow, col.Name, dr[col.DataPropertyname]);
                    }
                }
            }
        }

        /// <summary>
        /// The ticked rows of a report grid as the upload takes them (voucher type, number and
        /// business type, as 032's GSTR-1 upload gets them); the ticked B2CS rows also as
        /// small-consumer lines.
        /// </summary>
        private List<IDNameTag> GetCheckedVnoVTypeBType(FGrid fg, ref List<GridB2CSInvoices> lstB2CS)
        {
            try
            {
                List<IDNameTag> lstSelected = new List<IDNameTag>();
                for (int i = 0; i < fg.GridRows; i++)
                {
                    if (!Convert.ToBoolean(fg.GetText(i, "Select")))
                    {
                        continue;
                    }
                    IDNameTag objSel = new IDNameTag()
                    {
                        Id = Convert.ToInt32(fg.GetText(i, "VType")),
                        Name = Convert.ToString(fg.GetText(i, "InvNo")),
                        Tag = Convert.ToString(fg.GetText(i, "BusinessType"))
                    };
                    lstSelected.Add(objSel);
                    if (objSel.Tag == "B2CS")
                    {
                        lstB2CS.Add(new GridB2CSInvoices()
                        {
                            VType = objSel.Id,
                            InvNo = objSel.Name,
                            InvDate = Convert.ToString(fg.GetText(i, "InvDate")),
                            PlaceofSupply = Convert.ToString(fg.GetText(i, "PlaceofSupply")),
                            EcomTIN = Convert.ToString(fg.GetText(i, "EcomTIN")),
                            Document = Convert.ToString(fg.GetText(i, "Document")),
                            BusinessType = objSel.Tag,
                            Rate = Convert.ToDouble(fg.GetText(i, "BCSRate")),
                            InvValue = Convert.ToDouble(fg.GetText(i, "InvValue")),
                            TaxableValue = Convert.ToDouble(fg.GetText(i, "TaxableValue")),
                            CGST = Convert.ToDouble(fg.GetText(i, "CGST")),
                            SGST = Convert.ToDouble(fg.GetText(i, "SGST")),
                            IGST = Convert.ToDouble(fg.GetText(i, "IGST")),
                            Cess = Convert.ToDouble(fg.GetText(i, "Cess"))
                        });
                    }
                }
                return lstSelected;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GetCheckedVnoVTypeBType : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The ticked rows of the not-in-accounts grid, in the same form.
        /// </summary>
        private List<IDNameTag> GetCheckedMisMatchedData(FGrid fg)
        {
            List<GridB2CSInvoices> lstB2CS = new List<GridB2CSInvoices>();
            return GetCheckedVnoVTypeBType(fg, ref lstB2CS);
        }

        /// <summary>
        /// Shows the reconciliation with the downloaded return, as BindDataToGSTR1Report shows the
        /// report: the matched invoices on the synced tab, the mismatched on the unsynced tab, the
        /// accounts' invoices the portal lacks and the portal's invoices the accounts lack on their
        /// tabs, with the two counts the report sets.
        /// </summary>
        public bool BindDataToGSTR1MatchedAndMissmatched(DataTable dtMatched, DataTable dtMissmatched, DataTable dtNotAvailableGSTN, DataTable dtNotAvailableAccts, GSTR1Reco _RecoGSTNData, string sLogFileName)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    CreatingGSTR1ReportFGrid(fgUnsyncedData);
                    CreatingGSTR1ReportFGrid(fgSyncedData);
                    CreatingGSTR1ReportFGrid(fgAvailableAcctsData);
                    CreatingGSTR1ReportFGrid(fgNotAvailableAcctsData);
                    BindingGSTR1RptFGrid(fgSyncedData, dtMatched);
                    BindingGSTR1RptFGrid(fgUnsyncedData, dtMissmatched);
                    BindingGSTR1RptFGrid(fgAvailableAcctsData, dtNotAvailableGSTN);
                    BindingGSTR1RptFGrid(fgNotAvailableAcctsData, dtNotAvailableAccts);
                    txtSyncedMatchedInv.Text = dtMatched.Rows.Count > 0 ? dtMatched.Rows.Count.ToString() : string.Empty;
                    txtUnSyncedMismatchedInv.Text = dtMissmatched.Rows.Count > 0 ? dtMissmatched.Rows.Count.ToString() : string.Empty;
                }
                return true;
            }
            catch (Exception ex)
            {
                objBLG1.GSTR1UploadLogOpen("GSTR1 Reconciliation binding error : " + ex.Message, sLogFileName, true);
                return false;
            }
        }
    }
}
