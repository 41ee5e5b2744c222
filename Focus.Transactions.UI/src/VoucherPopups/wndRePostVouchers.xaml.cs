/*
 * Runs a server-side re-post of vouchers in repeated batches, showing progress, time remaining and
 * average time per document. The user can stop between batches or resume a run that is already in
 * progress. On load the grid is filled with the voucher types the server reports as unposted. If
 * the server also reports an unfinished run, the user may continue it, which calls the OK handler
 * with StartFresh off. OK builds a RePostData from the options and the grid, and a progress
 * control then calls the server once per batch. Its completion handler updates the labels and
 * starts the next batch while documents remain and no stop has been requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using FControls;
using Focus.Common.UI;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndRePostVouchers.xaml
    /// </summary>
    public partial class wndRePostVouchers : FPopupWindow
    {

        /// <summary>
        /// m_bProcessing tracks whether a run is active and drives the OK/Stop toggle. m_bStop asks
        /// the batch loop to end after the current batch. m_bStartFresh tells the server whether to
        /// begin a new run or continue the current one.
        /// </summary>
        bool m_bLoaded, m_bStop, m_bProcessing, m_bStartFresh;
        private ucProgressControl m_Thread;
        private RePostData m_objRepost;
        /// <summary>
        /// Total and remaining document counts come from each server reply; m_iRemaining starts at
        /// -1 so it cannot read as finished before any reply arrives.
        /// </summary>
        private int m_iTotal, m_iRemaining;
        private bool m_bCompleted;
        /// <summary>
        /// dtNow marks the start of the current batch and is reset before each next batch;
        /// m_dtStart marks the start of the whole run for the time-taken label.
        /// </summary>
        private DateTime dtNow = DateTime.Now, m_dtStart;

        public wndRePostVouchers()
        {
            m_bLoaded = false;           

            InitializeComponent();

            dtStartDate.IsChecked = false;
            dtEndDate.IsChecked = false;
            dtStartDate.Date = CurrentData.get().AccountingDate;

            m_bStop = false;
            m_bProcessing = false;
            m_bStartFresh = true;
            m_bCompleted = true;
            m_iRemaining = -1;
        }

        // Since both OK and Stop buttons need to be available at the same time we need this little trick
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The same button starts and stops. The first click flips m_bProcessing to true and
            // starts a run. A click during a run flips it back and only sets m_bStop, leaving the
            // batch loop to end on its own.
            m_bProcessing = !m_bProcessing;

            if (m_bProcessing)
            {
                btnOK.Content = "Stop";
                btnCancel.IsEnabled = false;
            }
            else
            {
                btnOK.Content = "OK";
                m_bStop = true;
                lblStatus.Content = "Canceling...";
                btnOK.IsEnabled = false;
                return;
            }

            List<int> lstVouchers = new List<int>();
            m_objRepost = new RePostData();

            // Each date is sent only when its checkbox is ticked; otherwise that RePostData date
            // field is left as constructed.
            if (dtStartDate.IsChecked)
                m_objRepost.StartDate = Convert.ToInt32(dtStartDate.Date);
            if (dtEndDate.IsChecked)
                m_objRepost.EndDate = Convert.ToInt32(dtEndDate.Date);

            // IsChecked is a nullable bool, so comparing it with true treats an unset state as
            // false.
            m_objRepost.Detailed = chkDetailed.IsChecked == true ? true : false;
            m_objRepost.IgnoreStockTransfer = chkIgnoreTransfers.IsChecked.Value;
            m_objRepost.Date = new Date().GetToday(GlobalPref.CalType).Value;
            m_objRepost.Time = new Time(DateTime.Now).Value;
            m_objRepost.StartFresh = m_bStartFresh;
            m_objRepost.FAInv = chkInvFA.IsChecked == true ? true : false;
            m_objRepost.OverWrite = chkOverwrite.IsChecked == true ? true : false;
            m_objRepost.ReCalcFormulaOnly = chkCalcOnly.IsChecked == true ? true : false;
            m_objRepost.ReCheckLinks = chkReCheckLinks.IsChecked == true ? true : false;
            
            Cursor = Cursors.Wait;
            // GridRows - 1 skips the last row, which the load step leaves as the empty row for
            // adding entries; only positive voucher type ids are collected.
            for (int i = 0; i < FGrd.GridRows - 1; i++)
            {
                if (FGrd.GetValue(i, 0) > 0)
                    lstVouchers.Add(FGrd.GetValue(i, 0));
            }

            //If there is no check, then post all vouchers
            if (lstVouchers.Count == 0 && m_bStartFresh)
            {
                // The warning appears only for a fresh run; continuing an interrupted run with an
                // empty list goes ahead without asking. Answering No restores the idle button
                // state.
                if (FMessageBox.Show("By not selecting any voucher type, Focus will Re-Post all voucher types. Are you sure to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                {
                    m_bProcessing = false;
                    btnOK.Content = "OK";
                    btnOK.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    Cursor = Cursors.Arrow;
                    return;
                }
            }

            m_objRepost.Vouchers = lstVouchers.ToArray();

            // The progress control runs M_Thread_OnProgressWork for the server call and then
            // M_Thread_OnProgressComplated, which may call StartProgress again; this is what
            // chains the batches.
            m_Thread = new ucProgressControl();
            m_Thread.OnProgressWork += M_Thread_OnProgressWork;
            m_Thread.OnProgressComplated += M_Thread_OnProgressComplated;
            m_Thread.DialogType = true;
            m_Thread.Type = ProgressType.WorkWithProgress;
            m_Thread.PlacementTarget = FGrd;
            m_Thread.Title = "Re-posting";
            m_dtStart = DateTime.Now;
            lblTime.Content = "Time remaining:";
            m_Thread.StartProgress();
            btnOK.IsEnabled = true;
            Cursor = Cursors.Arrow;

            // Because m_iRemaining starts at -1, this message shows only once a server reply has
            // set it to zero.
            if (m_iRemaining == 0)
                FMessageBox.Show("Reposting finished", "Re-Post", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            btnCancel.Focus();
        }

        private void M_Thread_OnProgressComplated(object sender, EventArgs e)
        {
            // Progress counts processed documents as total minus remaining.
            lblStatus.Content = string.Format("Processing {0} / {1}", m_iTotal - m_iRemaining, m_iTotal);
            // The last batch's elapsed seconds are divided by 50 to give the sec/doc figure. For
            // example, a 100-second batch gives 2.00 sec/doc, and 300 remaining documents then
            // give 600 seconds, shown as 10 min 0 sec.
            decimal dDiff = (decimal)(DateTime.Now - dtNow).TotalSeconds/50;

            decimal SecRemaining = m_iRemaining * dDiff;
            int rem_min = Convert.ToInt32(SecRemaining / 60);
            TimeSpan tr = new TimeSpan(0, 0, Convert.ToInt32(SecRemaining));

            lblRemaining.Content = string.Format("{0} {1} min {2} sec", tr.Hours > 0 ? string.Format("{0} hrs", tr.Hours) : "", tr.Minutes, tr.Seconds);
            lblAvg.Content = string.Format("{0:f2} sec/doc", dDiff);

            // Another batch starts only when no stop was requested and documents remain; dtNow is
            // reset so the next average covers only that batch.
            if (!m_bStop && m_iRemaining > 0)
            {
                dtNow = DateTime.Now;
                m_Thread.StartProgress();
                return;
            }

            else
            {
                // A natural finish resets the window for a new fresh run and shows the total time
                // since m_dtStart. After a stop this block is skipped and only Cancel is
                // re-enabled.
                if (!m_bStop)
                {
                    m_bProcessing = false;
                    m_bStartFresh = true;
                    btnOK.IsEnabled = true;
                    btnOK.Content = "OK";
                    var dtElapse = (DateTime.Now - m_dtStart);
                    lblTime.Content = "Time taken:";
                    lblRemaining.Content = string.Format("{0} {1} min {2} sec", dtElapse.Hours > 0 ? string.Format("{0} hrs", dtElapse.Hours) : "", dtElapse.Minutes, dtElapse.Seconds);
                    FMessageBox.Show("Reposting finished", "Re-Post", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            btnCancel.IsEnabled = true;
        }

        private void M_Thread_OnProgressWork(object sender, EventArgs e)
        {
            // The current flag is copied into the request before each call and then cleared, so
            // only the first batch of a fresh run asks the server to start over.
            m_objRepost.StartFresh = m_bStartFresh;
            Output objOut = GlobalPref.CallServeRequest(new object[] { TransMethods.RePostRange, m_objRepost, GlobalPref.LogId });
            m_bStartFresh = false;
            m_bCompleted = true;

            // The reply is read as an int array of total, then remaining. With no ReturnData the
            // previous counts stay, and the completion handler uses them as they are.
            if (objOut.ReturnData != null)
            {
                int[] arrInt = objOut.ReturnData as int[];

                m_iTotal = arrInt[0];
                m_iRemaining = arrInt[1];
            }
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the grid column is built only the first time.
            if (m_bLoaded)
                return;

            m_bLoaded = true;

            // A single autocomplete column lists voucher types by name and stores the iVoucherType
            // id, which OK reads from column 0.
            GridColumnDetails desc = new GridColumnDetails();
            desc.HeaderText = "Voucher Type";
            desc.OptType = OptionControlType.VoucherType;
            desc.ColumnType = GridColumnType.AutoComplete;
            desc.TableView = FConvert.GetVoucherTable(CurrentData.get().CompanyId,  CurrentData.get().LanguageId);
            desc.DisplayColumn = "sName";
            desc.PrimaryColumn = "iVoucherType";
            desc.Frozen = false;
            desc.Width = 300;
            FGrd.AddColumnToGrid(desc);

            FGrd.ShowSerialNumber = true;
            FGrd.AllowUserToAddRows = true;
            FGrd.RowHeaderVisible = true;
            FGrd.CellSelection = true;

            FGrd.GridRows = 1;

            // check for vouchers running, then allow to continue it.
           Output output = GlobalPref.CallServeRequest(new object[] { TransMethods.GetUnpostedVoucherTypes });
            // Voucher types the server reports as unposted go into the grid one per row, with one
            // extra row left empty.
            if (output.ReturnData != null)
            {
                List<IdValuePair> lstData = output.ReturnData as List<IdValuePair>;
                if (lstData.Count > 0)
                {
                    FGrd.GridRows = lstData.Count + 1;
                    FGrd.DataBind();
                    for (int i = 0; i < lstData.Count; i++)
                        FGrd.SetCellText(i, 0, lstData[i].Value, true);
                }
            };

            // DataBind is needed here only when nothing was pre-filled, since the pre-fill path
            // already bound the grid.
            if (FGrd.GridRows == 1)
                FGrd.DataBind();

            Output output2 = GlobalPref.CallServeRequest(new object[] { TransMethods.GetPostingInfo });
            if (output2.ReturnData != null)
            {
                // The reply is read as strings in this order: remaining count, total, a name shown
                // as the starter, a date value and a time value. A positive remaining count means
                // a run is unfinished; for example, 200 remaining of 500 shows "Processing:
                // 300/500".
                string[] arrData = output2.ReturnData as string[];
                if (Convert.ToInt32(arrData[0]) > 0)
                {
                    lblStatus.Content = "Processing: " + (Convert.ToInt32(arrData[1]) - Convert.ToInt32(arrData[0])).ToString() + "/" + arrData[1];
                    if (FMessageBox.Show(string.Format("There is an ongoing re-posting started at {0} {1} by {2}.\r\nDo you want to continue it?", new Date(Convert.ToInt32(arrData[3]), GlobalPref.CalType), new Time(Convert.ToInt32(arrData[4])), arrData[2]), "Focus9", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Continuing clears m_bStartFresh before calling the OK handler directly,
                        // so the first request resumes the run rather than restarting it.
                        m_bStartFresh = false;
                        btnOK_Click(btnOK, null);
                    }
                }
            }
        }

        private void M_Thread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void M_Thread_DoWork(object sender, DoWorkEventArgs e)
        {
            m_objRepost.StartFresh = m_bStartFresh;
            Output objOut = GlobalPref.CallServeRequest(new object[] { TransMethods.RePostRange, m_objRepost, GlobalPref.LogId });
            m_bStartFresh = false;
            m_bCompleted = true;

            if (objOut.ReturnData != null)
            {
                int[] arrInt = objOut.ReturnData as int[];

                m_iTotal = arrInt[0];
                m_iRemaining = arrInt[1];
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void dtStartDate_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void dtEndDate_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void chkCalcOnly_Checked(object sender, RoutedEventArgs e)
        {
            // Answering No clears the checkbox, so the option is kept only after explicit
            // confirmation.
            if (FMessageBox.Show("Selecting this option will only re-calculate those screen fields which do not post to account.\nDo you want to proceed with this selection?", "Focus9", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                chkCalcOnly.IsChecked = false;
        }

        private void chkReCheckLinks_Checked(object sender, RoutedEventArgs e)
        {

        }

    }//Class
}//NameSpace
