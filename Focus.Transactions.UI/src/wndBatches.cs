/*
 * Quantities live in two units: each row's Qty is in the body row's unit, while Balance and the
 * running total in LoadBatchData are in the batch's stock unit, and m_dFactor converts between
 * them. Load fetches the batches once and caches them in m_lstRows, so LoadBatchData and
 * ShowDialog work on the same rows and the same quantities. Both paths end in Pick, which rebuilds
 * BatchList from the rows that have a quantity. ShowDialog first lays the incoming BatchList over
 * the rows, so a second opening shows what was chosen before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The batches of a body row's item: the item's batches with their balance on the voucher
    /// date (the transaction service's GetBatchDetails, in the first bin picked for the row when
    /// there is one), less what the voucher's other rows already take, and the quantity taken of
    /// each. LoadBatchData allocates the row's quantity by itself in the order the voucher picks
    /// batches (1: first made, 2: first expiring, else as listed); ShowDialog lets the user set
    /// the quantities. BatchList gives the batches taken, in the row's unit.
    /// </summary>
    public class wndBatches : FPopupWindow
    {
        private readonly int m_iBodyId, m_iItem, m_iInvTag, m_iUnit;
        private readonly decimal m_dQty, m_dFactor;
        private readonly byte m_iBatchPick;
        private readonly bool m_bAllowShortFall;
        private readonly DataGrid m_grdBatches = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };
        private List<BatchRow> m_lstRows;

        public wndBatches(int iBodyId, int iItem, int iInvTag, string strItemName, decimal dQty, int iUnit, byte iBatchPick,
            bool bSubjectToInspection, bool bAllowShortFall, bool bInventoryFlag25, bool bAutoAllocate, decimal dFactor, string strUnit)
        {
            m_iBodyId = iBodyId;
            m_iItem = iItem;
            m_iInvTag = iInvTag;
            m_dQty = dQty;
            m_iUnit = iUnit;
            m_iBatchPick = iBatchPick;
            m_bAllowShortFall = bAllowShortFall;
            // A zero factor becomes 1 so that the division in LoadBatchData and the checks in
            // btnOk_Click keep working.
            m_dFactor = dFactor == 0 ? 1 : dFactor;
            Title = strItemName + " (" + dQty + " " + strUnit + ")";
            Width = 560;
            Height = 360;
            m_grdBatches.Columns.Add(new DataGridTextColumn { Header = "Batch", Binding = new System.Windows.Data.Binding("BatchNo"), IsReadOnly = true });
            m_grdBatches.Columns.Add(new DataGridTextColumn { Header = "Expiry", Binding = new System.Windows.Data.Binding("Expiry"), IsReadOnly = true });
            m_grdBatches.Columns.Add(new DataGridTextColumn { Header = "Balance", Binding = new System.Windows.Data.Binding("Balance"), IsReadOnly = true });
            // Only the quantity can be edited; the other columns come from the service.
            m_grdBatches.Columns.Add(new DataGridTextColumn { Header = "Quantity", Binding = new System.Windows.Data.Binding("Qty") });
            Button btnOk = new Button { Content = "OK", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += btnOk_Click;
            DockPanel pnl = new DockPanel();
            DockPanel.SetDock(btnOk, Dock.Bottom);
            pnl.Children.Add(btnOk);
            pnl.Children.Add(m_grdBatches);
            Content = pnl;
        }

        public bool bReleaseReservation { get; set; }

        /// <summary>The batches taken (in), the batches chosen (out).</summary>
        public BatchData[] BatchList { get; set; }

        /// <summary>The batches the voucher's other rows of the item take.</summary>
        public BatchData[] BatchListUsed { get; set; }

        public int AllocationTag { get; set; }

        public int[] BinIds { get; set; }

        public long ReservationTransId { get; set; }

        public int VoucherDate { get; set; }

        public int[] ExcludeReserveBodyId { get; set; }

        /// <summary>
        /// Loads the batches and allocates the row's quantity to them. Gives false when the
        /// stock does not cover it and shortfalls are not allowed.
        /// </summary>
        public bool? LoadBatchData()
        {
            Load();
            // This total is in stock units. For example, 2 of a unit with factor 12 gives 24;
            // batches with balances 10 and 20 then get Qty 10/12 and 14/12, and dLeft ends at 0.
            decimal dLeft = m_dQty * m_dFactor;
            foreach (BatchRow objRow in Ordered())
            {
                if (dLeft <= 0)
                    break;
                decimal dTake = Math.Min(dLeft, objRow.Balance);
                // Batches whose balance is zero or negative, after subtracting the other rows, are
                // skipped and not given a quantity.
                if (dTake <= 0)
                    continue;
                objRow.Qty = dTake / m_dFactor;
                dLeft -= dTake;
            }
            Pick();
            // The method never returns null. It returns true when the whole quantity was placed,
            // or when a shortfall is acceptable.
            return dLeft <= 0 || m_bAllowShortFall;
        }

        public new bool? ShowDialog()
        {
            Load();
            // Earlier quantities are matched by BatchId. Entries for batches that the service no
            // longer lists are dropped.
            if (BatchList != null)
                foreach (BatchData objOld in BatchList)
                {
                    BatchRow objRow = m_lstRows.FirstOrDefault(p => p.BatchId == objOld.BatchId);
                    if (objRow != null)
                        objRow.Qty = objOld.Qty;
                }
            m_grdBatches.ItemsSource = m_lstRows;
            return base.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Commits a quantity cell that is still being edited, so its value reaches Qty before
            // the check.
            m_grdBatches.CommitEdit();
            // The check is done in stock units. For example, Qty 1 with factor 12 is 12, which is
            // more than a balance of 10 and brings up the warning.
            if (!m_bAllowShortFall && m_lstRows.Any(p => p.Qty * m_dFactor > p.Balance))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchQtyExceedsBalance"), GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Pick();
            DialogResult = true;
        }

        private void Load()
        {
            // Later calls keep the cached rows and the quantities already set on them.
            if (m_lstRows != null)
                return;
            // Only the first bin is passed to the service; 0 is used when no bin is given.
            int iBin = BinIds != null && BinIds.Length > 0 ? BinIds[0] : 0;
            Output objOut = GlobalPref.CallServeRequest(TransMethods.GetBatchDetails, m_iItem, m_iInvTag, VoucherDate, string.Empty, iBin);
            // Any other kind of return data is treated the same as no batches.
            List<object[]> lstBatches = objOut == null ? null : objOut.ReturnData as List<object[]>;
            m_lstRows = new List<BatchRow>();
            // With no data the list stays empty, so LoadBatchData leaves the whole quantity
            // unplaced.
            if (lstBatches == null)
                return;
            foreach (object[] arrRow in lstBatches)
            {
                // Each returned array holds, in order: id, number, manufacturing date, expiry date
                // and balance.
                BatchRow objRow = new BatchRow
                {
                    BatchId = Convert.ToInt64(arrRow[0]),
                    BatchNo = Convert.ToString(arrRow[1]),
                    MfgDate = Convert.ToInt32(arrRow[2]),
                    ExpDate = Convert.ToInt32(arrRow[3]),
                    Balance = Convert.ToDecimal(arrRow[4])
                };
                // Subtracts the quantities that the voucher's other rows take from this same
                // batch. The result can go below zero.
                if (BatchListUsed != null)
                    objRow.Balance -= BatchListUsed.Where(p => p.BatchId == objRow.BatchId).Sum(p => p.Qty);
                // Expiry text is shown only for a positive expiry date.
                objRow.Expiry = objRow.ExpDate > 0 ? new Date(objRow.ExpDate, GlobalPref.CalType).ToString() : string.Empty;
                m_lstRows.Add(objRow);
            }
        }

        private IEnumerable<BatchRow> Ordered()
        {
            // OrderBy is stable, so batches with equal dates keep the order the service returned
            // them in.
            if (m_iBatchPick == 1)
                return m_lstRows.OrderBy(p => p.MfgDate);
            // Batches without an expiry date sort last.
            if (m_iBatchPick == 2)
                return m_lstRows.OrderBy(p => p.ExpDate <= 0 ? int.MaxValue : p.ExpDate);
            return m_lstRows;
        }

        private void Pick()
        {
            // Builds a new array on each call and replaces BatchList with it. Only rows with a
            // positive quantity are kept, and each one is tagged with the row's body id and
            // inventory tag.
            BatchList = m_lstRows.Where(p => p.Qty > 0).Select(p => new BatchData(p.BatchId, p.BatchNo, p.Qty, p.MfgDate, p.ExpDate, 0, 0, 0, false, 0, 0, null, AllocationTag)
            {
                BodyId = m_iBodyId,
                InvTagId = m_iInvTag
            }).ToArray();
        }

        /// <summary>
        /// One grid line for each batch. Qty is bound to the editable Quantity column.
        /// </summary>
        private class BatchRow
        {
            public long BatchId { get; set; }
            public string BatchNo { get; set; }
            public int MfgDate { get; set; }
            public int ExpDate { get; set; }
            public string Expiry { get; set; }
            public decimal Balance { get; set; }
            public decimal Qty { get; set; }
        }
    }
}
