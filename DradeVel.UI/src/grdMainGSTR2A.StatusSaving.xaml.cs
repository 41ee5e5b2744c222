/*
 * Collects checked rows from an FGrid of GSTR2A invoices and saves their status and filing-period
 * data. SaveGSTStatus drives the flow: GetGridDataForStatusUpdation feeds
 * BLReturnsFiling.SaveGSTR2AStatus, then GetGridDataForFilingDateUpdation's rows are grouped by
 * voucher type and re-keyed to voucher header ids via objBLGen.GetVoucherHeaderIds. Errors travel
 * through the shared sError field passed by ref, and each grid reader reports its own exception
 * and returns null. The file also converts Excel serial dates, releases COM objects, drives the
 * pbStatus progress bar and switches the period filter between a date range and a month list.
 */
using DradeVel.BL;
using FControls;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        #region Methods... OnLoad..
        // to convert double to date
        public static DateTime FromExcelSerialDate(double SerialDate)
        {
            // Serials above 59 lose one day, so 59 and 60 both land 59 days after the base and
            // serial 61 lands 60 days after it.
            if (SerialDate > 59) SerialDate -= 1; //Excel/Lotus 2/29/1900 nonexistant bug
            // Serial 1 gives the day after this base date.
            return new DateTime(1899, 12, 31).AddDays(SerialDate);
        }
        private void releaseobject(object obj)
        {
            // GC.Collect in finally runs whether or not the release succeeded; a failure is shown
            // in a message box and not rethrown.
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                FMessageBox.Show("Exception Occured while releasing object " + ex.ToString(), "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                GC.Collect();
            }
        }
        #endregion

        #region GSTR2A Entry
        /// <summary>
        /// Builds one GST_DataNADetails per grid row, reading columns by name. A bad value in any
        /// row, such as non-numeric VendorId, aborts the whole read: the error is shown, logged to
        /// Focus8GSTUI.log, and null is returned instead of a partial list.
        /// </summary>
        private List<GST_DataNADetails> GetDNAAGridDataForTrans(FGrid FGV)
        {
            var lstNADetails = new List<GST_DataNADetails>();
            var vGSTNADetails = new GST_DataNADetails();
            string strBillnoHdr = string.Empty;
            string strGSTINHdr = string.Empty;
            int iBillDateHdr = 0;
            try
            {
                // The bound GridRows - 1 leaves the last grid row unread.
                for (int iCount = 0; iCount < FGV.GridRows - 1; iCount++)
                {
                    vGSTNADetails = new GST_DataNADetails();
                    vGSTNADetails.sBillNo = Convert.ToString(FGV.GetText(iCount, "InvNo"));
                    // The invoice date text is parsed into a Date and then stored as the integer
                    // form produced by objBLDatetime.DateToInt.
                    Date dt = objBLDatetime.StringToDate(Convert.ToString(FGV.GetText(iCount, "InvDate")));
                    iBillDateHdr = objBLDatetime.DateToInt(dt);
                    vGSTNADetails.iBillDate = iBillDateHdr;
                    vGSTNADetails.iVendor = Convert.ToInt32(FGV.GetText(iCount, "VendorId"));
                    vGSTNADetails.sGSTIN = Convert.ToString(FGV.GetText(iCount, "GSTIN"));
                    vGSTNADetails.sBusinessType = Convert.ToString(FGV.GetText(iCount, "BusinessType"));
                    vGSTNADetails.iProduct = Convert.ToInt32(FGV.GetText(iCount, "ProductId"));
                    vGSTNADetails.sHSNSAC = Convert.ToString(FGV.GetText(iCount, "HSNSAC"));
                    vGSTNADetails.fINVValue = Convert.ToDecimal(FGV.GetText(iCount, "InvValue"));
                    vGSTNADetails.fTaxableValue = Convert.ToDecimal(FGV.GetText(iCount, "TaxableValue"));
                    vGSTNADetails.fCGST = Convert.ToDecimal(FGV.GetText(iCount, "CGST"));
                    vGSTNADetails.fSGST = Convert.ToDecimal(FGV.GetText(iCount, "SGST"));
                    vGSTNADetails.fIGST = Convert.ToDecimal(FGV.GetText(iCount, "IGST"));
                    vGSTNADetails.fCess = Convert.ToDecimal(FGV.GetText(iCount, "Cess"));
                    // The filing status starts empty for every row read here.
                    vGSTNADetails.sFillingstatus = "";
                    lstNADetails.Add(vGSTNADetails);
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GetDNAAGridDataForTrans : " + Ex.Message);
                return null;
            }
            return lstNADetails;
        }
        #endregion

        #region Status
        #region OnStart...
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Progress reporting must be on before the worker starts, or ReportProgress would
            // throw.
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerAsync();
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
        }
        /// <summary>
        /// Raised on the thread that started the worker, so the bar can be set directly.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbStatus.Value = e.ProgressPercentage;
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
            }));
        }
        #region BackGround Worker..... to Set Status Percentage and Progress Bar Value....
        /// <summary>
        /// Sets the bar directly, then again through a synchronous Background-priority dispatcher
        /// call. The caller blocks until queued higher-priority work, rendering included, has run,
        /// and the label then shows the value with a percent sign, e.g. 42.5 gives "42.5%".
        /// </summary>
        private void SetProgressBarValue(double dProgress)
        {
            pbStatus.Value = dProgress;
            pbStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate
            {
                pbStatus.Value = dProgress;
                lblStausPercent.Content = dProgress.ToString() + "%";
            }));
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns one IDNameTag per checked row: Id is the voucher type, Name the invoice number,
        /// Tag the status text. Unchecked rows are skipped, and any conversion failure discards the
        /// list and returns null after showing and logging the error.
        /// </summary>
        private List<IDNameTag> GetGridDataForStatusUpdation(FGrid FGV)
        {
            List<IDNameTag> lstInvoice = new List<IDNameTag>();
            try
            {
                for (int iCount = 0; iCount < FGV.GridRows; iCount++)
                {
                    bool bSelect = Convert.ToBoolean(FGV.GetText(iCount, "Select"));
                    if (bSelect == true)
                    {
                        // A grid with no Status column yields an empty Tag rather than a lookup
                        // failure.
                        string strInvStatus = FGV.ColumnNames.Contains("Status") ? Convert.ToString(FGV.GetText(iCount, "Status")) : "";
                        lstInvoice.Add(new IDNameTag
                        {
                            Id = Convert.ToInt32(FGV.GetText(iCount, "VType")),
                            Name = Convert.ToString(FGV.GetText(iCount, "InvNo")),
                            Tag = strInvStatus
                        });
                    }
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GetGridDataForStatusUpdation : " + Ex.Message);
                return null;
            }
            return lstInvoice;
        }

        /// <summary>
        /// Returns the filing-period rows for checked invoices. A row with a status is included
        /// only when it has a return period, and its Tag holds that period, or an empty string when
        /// the status is "Undo Accept". A checked row with no status is always included with an
        /// empty Tag.
        /// </summary>
        private List<IDNameTag> GetGridDataForFilingDateUpdation(FGrid FGV)
        {
            List<IDNameTag> lstInvoice = new List<IDNameTag>();
            try
            {
                for (int iCount = 0; iCount < FGV.GridRows; iCount++)
                {
                    bool bSelect = Convert.ToBoolean(FGV.GetText(iCount, "Select"));
                    if (bSelect == true)
                    {
                        string strInvStatus = FGV.ColumnNames.Contains("Status") ? Convert.ToString(FGV.GetText(iCount, "Status")) : "";
                        if (!string.IsNullOrWhiteSpace(strInvStatus))
                        {
                            // The period is read only when the grid has the column named in the
                            // check; otherwise the row is dropped.
                            string strReturnPeriod = FGV.ColumnNames.Contains("Return Period") ? Convert.ToString(FGV.GetText(iCount, "ReturnPeriod")) : "";
                            if (!string.IsNullOrWhiteSpace(strReturnPeriod))
                            {
                                lstInvoice.Add(new IDNameTag
                                {
                                    Id = Convert.ToInt32(FGV.GetText(iCount, "VType")),
                                    Name = Convert.ToString(FGV.GetText(iCount, "InvNo")),
                                    Tag = strInvStatus == "Undo Accept" ? "" : strReturnPeriod
                                });
                            }
                        }
                        else
                        {
                            lstInvoice.Add(new IDNameTag
                            {
                                Id = Convert.ToInt32(FGV.GetText(iCount, "VType")),
                                Name = Convert.ToString(FGV.GetText(iCount, "InvNo")),
                                Tag = ""
                            });
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] GetGridDataForFilingDateUpdation : " + Ex.Message);
                return null;
            }
            return lstInvoice;
        }

        /// <summary>
        /// Returns false only when the status save reports an error message or an exception is
        /// thrown. A null or empty selection skips all saving and still returns true without the
        /// success message.
        /// </summary>
        private bool SaveGSTStatus(FGrid DGV)
        {
            try
            {
                var lstStatus = GetGridDataForStatusUpdation(DGV);
                if (lstStatus != null)
                {
                    if (lstStatus.Count > 0)
                    {
                        BLReturnsFiling objReturnFilling = new BLReturnsFiling();

                        // A -1 result stops the save only when sError holds text; -1 with an empty
                        // sError carries on to the filing-period step.
                        if (objReturnFilling.SaveGSTR2AStatus(iCompId, lstStatus, ref sError) == -1)
                        {
                            if (!string.IsNullOrWhiteSpace(sError))
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                return false;
                            }
                        }

                        var lstFilingDate = GetGridDataForFilingDateUpdation(DGV);
                        if (lstFilingDate != null)
                        {
                            if (lstFilingDate.Count > 0)
                            {
                                // Distinct voucher types, so header ids are looked up once per
                                // type.
                                var lstTemp = (from x in lstFilingDate
                                               select x.Id).Distinct().ToList();
                                for (int i = 0; i < lstTemp.Count; i++)
                                {
                                    // These are the same objects as in lstFilingDate, so the edits
                                    // below change that list too.
                                    var lst = (from x in lstFilingDate
                                               where x.Id == lstTemp[i]
                                               select x).ToList();
                                    // Single quotes are doubled and names joined for a SQL IN
                                    // list; names A'1 and B2 become 'A''1','B2' after the outer
                                    // quotes are added.
                                    string strinvNos = string.Join("','", lst.Select(x => (x.Name ?? "").Replace("'", "''")).ToList());
                                    if (!string.IsNullOrWhiteSpace(strinvNos))
                                    {
                                        strinvNos = "'" + strinvNos + "'";
                                        // Each returned entry pairs a voucher type and invoice
                                        // number with the header id in its Tag.
                                        var lstExtraIds = objBLGen.GetVoucherHeaderIds(iCompId, lstTemp[i], strinvNos, ref sError);
                                        if (lstExtraIds.Count() > 0)
                                        {
                                            lst.ForEach(item =>
                                            {
                                                // A match compares both voucher type and invoice
                                                // number, so equal numbers under another type never
                                                // match.
                                                if ((from x in lstExtraIds
                                                     where x.Id == item.Id && x.Name == item.Name
                                                     select x).Count() > 0)
                                                {
                                                    // The first matching entry's Tag is parsed as the
                                                    // header id and replaces the voucher type in Id; a
                                                    // non-numeric Tag throws and ends the save through
                                                    // the outer catch.
                                                    item.Id = Convert.ToInt32((from x in lstExtraIds
                                                                               where x.Id == item.Id && x.Name == item.Name
                                                                               select x).ToList().ElementAt(0).Tag);
                                                }
                                                else
                                                {
                                                    // An invoice with no header row gets Id 0.
                                                    item.Id = 0;
                                                }
                                                // Name now carries the return period, or an empty
                                                // string, taken from Tag.
                                                item.Name = item.Tag;
                                            });
                                            string strInvoiceTables = string.Empty;
                                            // The table name joins voucher type and year id, e.g.
                                            // type 5 in year 3 gives tCore_HeaderData5_3.
                                            string strheaderTable = "tCore_HeaderData" + lstTemp[i] + "_" + GetiYearID.iYearID;
                                        }
                                    }
                                }
                            }
                        }
                        FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Clears the Select ticks only after both steps have finished without an
                        // early return.
                        ResetGridCheckboxes(DGV, false);
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] SaveGSTStatus : " + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checked enables the From and To date pickers and disables the month list; unchecked does
        /// the reverse. The month selection is cleared either way, so no stale month carries into
        /// the next filter.
        /// </summary>
        private void chkForPeriod_Checked(object sender, RoutedEventArgs e)
        {
            if (chkForPeriod.IsChecked.Value)
            {
                fdtpFrom.IsEnabled = true;
                fdtpTo.IsEnabled = true;
                cmbMonths.SelectedIndex = -1;
                cmbMonths.IsEnabled = false;
            }
            else
            {
                fdtpFrom.IsEnabled = false;
                fdtpTo.IsEnabled = false;
                cmbMonths.SelectedIndex = -1;
                cmbMonths.IsEnabled = true;
            }
        }
        #endregion
    }
}
