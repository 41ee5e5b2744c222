/*
 * Re-runs the cost of goods sold update on the server for a date range. On load the start date
 * picker is set to the oldest document date the server returns, when that value is positive. OK
 * copies both picker dates into fields and starts a progress control. Its work handler sends the
 * ReDoCogs request with those dates, and its completion handler reports success and closes the
 * window with DialogResult true.
 */
using System;
using Focus.Common.DataStructs;
using System.Windows;
using System.Windows.Input;
using Focus.Conn;
using FControls;
using Focus.Common.UI;
using System.Windows.Controls;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndRepostCogs.xaml
    /// </summary>
    public partial class wndRepostCogs : FPopupWindow
    {
        
        private ucProgressControl m_Thread;
        /// <summary>
        /// The date range is held as integer date values, captured in OK so the work handler uses
        /// these fields instead of reading the pickers.
        /// </summary>
        private int m_iFromDate;
        private int m_iToDate;

        #region Init

        public wndRepostCogs()
        {
            InitializeComponent();

            m_iFromDate = m_iToDate = 0;
        }

        #endregion Init

        #region Events

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                m_iFromDate = dtClosingDate.Date;
                m_iToDate = dtEndingDate.Date;

                m_Thread = new ucProgressControl();
                m_Thread.OnProgressWork += M_Thread_OnProgressWork;
                m_Thread.OnProgressComplated += M_Thread_OnProgressComplated;
                m_Thread.DialogType = true;
                m_Thread.Type = ProgressType.WorkWithProgress;
                m_Thread.PlacementTarget = this;
                m_Thread.Title = "Updating COGS";
                // The finally block restores the arrow cursor as soon as the progress control has
                // been started, including on the early return.
                m_Thread.StartProgress();

                return;
            }
            catch (Exception) { }
            finally { this.Cursor = Cursors.Arrow; }
        }

        void M_Thread_OnProgressWork(object sender, EventArgs e)
        {
            Connection.CallServeRequest(ServiceType.Transaction, new object[] { TransMethods.ReDoCogs, m_iFromDate, m_iToDate });
        }

        void M_Thread_OnProgressComplated(object sender, EventArgs e)
        {
            FMessageBox.Show("COGS has been updated.", "COGS", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            DialogResult = true;
            this.Close();
        }

        #endregion Events

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Output objOut = GlobalPref.CallServeRequest(new object[] { TransMethods.OldestDocDate});

            // A null reply, or a value of zero or less, leaves the picker's default date in place.
            if (objOut.ReturnData != null && (int)objOut.ReturnData > 0)
            {
                dtClosingDate.Date = (int)objOut.ReturnData;
            }
        }
    }//Class
}//NameSpace
