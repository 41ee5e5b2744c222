/*
 * Automatically fills in reserve quantities on the selected rows of the reservation popup. It
 * walks arrReservations from the start and stops at the first null entry. Each row's ReserveType,
 * together with its ReserveByBatch, ReserveByBin and ReserveByRMA flags, sends it down one path: a
 * greedy fill of stock, batch or bin lines in list order; a bin-by-bin spread over batch lines; a
 * match of bins against bin lines; or ticking RMA entries one unit at a time. The fields
 * dAlreadyReserved, m_bBinEnabled and m_bBatchEnabled decide which rows are skipped and which path
 * is taken. Results are written onto the rows' own line objects, and the rows' lists may be
 * replaced by filtered or sorted copies.
 */
#region Using Directives

using Focus.Common;
using Focus.Common.Constants;
using Focus.Transactions.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Windows.Threading;
using ReservationTypes = Focus.Common.DataStructs.ReserveType;

#endregion

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// This class used to handle the reservation screen properties.
    /// </summary>
    public partial class Reservation
    {
        #region Private Methods

        /// <summary>
        /// Returns nothing. It sets ReserveQty or Selected on the line items of each selected row.
        /// Most paths fill lines in list order, so the order of a row's lines decides which lines
        /// are drawn from first.
        /// </summary>
        private void AutoAllocationReservation()
        {
            for (int iRow = 0; iRow < arrReservations.Length; iRow++)
            {
                // The array is treated as filled from the front: the first null ends the whole
                // pass, so rows after a gap are never reached.
                if (arrReservations[iRow] == null)
                    break;
                if (!arrReservations[iRow].IsSelected)
                    continue;

                // The stock path has no dAlreadyReserved check and does not clear earlier
                // ReserveQty values, so lines it does not reach keep what they held before.
                if (arrReservations[iRow].ReserveType == (int)ReservationTypes.StockReservation)
                {
                    ((StockReservationList)arrReservations[iRow]).StockList = ((StockReservationList)arrReservations[iRow]).StockList.Where(p => ((p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0)).ToList();

                    // StockList now holds only lines whose AvailableForReserveQty + ReleasedQty -
                    // AlreadyReserved is above zero, and this shorter list stays on the row.
                    // dQuantity is the amount still left to place.
                    decimal dQuantity = arrReservations[iRow].Quantity;
                    for (int iList = 0; iList < ((StockReservationList)arrReservations[iRow]).StockList.Count; iList++)
                    {
                        decimal dAvailableQty = ((StockReservationList)arrReservations[iRow]).StockList[iList].BalanceQty;
                        if (dAvailableQty == Convert.ToDecimal("0"))
                            continue;
                        // Greedy fill in list order, where each line gets either its whole
                        // BalanceQty or the remainder. For Quantity 10 and balances 4, 0, 8, the
                        // first line gets 4 (6 left), the zero line is passed over, and the third
                        // line gets 6, after which the loop stops.
                        if (dQuantity >= dAvailableQty)
                        {
                            ((StockReservationList)arrReservations[iRow]).StockList[iList].ReserveQty = dAvailableQty;
                            dQuantity -= dAvailableQty;
                            // Ends as soon as the quantity is used up exactly, so no later line is
                            // touched.
                            if (dQuantity <= 0)
                                break;
                        }
                        else if (dQuantity < dAvailableQty)
                        {
                            ((StockReservationList)arrReservations[iRow]).StockList[iList].ReserveQty = dQuantity;
                            break;
                        }
                    }
                }
                else if (arrReservations[iRow].ReserveType == (int)ReservationTypes.BatchReservation)
                {
                    // Batch-type rows split into batch with bin, batch with RMA, and batch alone.
                    // Rows without the batch flag go to the bin-only path or to RMA ticking.
                    if (arrReservations[iRow].ReserveByBatch)
                    {
                        if (arrReservations[iRow].ReserveByBin)
                        {
                            if (!arrReservations[iRow].ReserveByRMA)
                            {
                                // dQuantity starts at the row's Quantity and tracks what remains
                                // to be placed across the row's lines.
                                decimal dQuantity = arrReservations[iRow].Quantity;

                                // When the row's Quantity equals the field dAlreadyReserved, the
                                // row's lines are left exactly as they are, including any earlier
                                // ReserveQty values.
                                if (dQuantity == dAlreadyReserved)
                                {
                                    // Only this row is skipped; selected rows after this one are
                                    // still allocated in this pass.
                                    continue;
                                }

                                // Zeroes ReserveQty on every batch line before allocating, so the
                                // amounts set below replace earlier ones rather than adding to
                                // them, and lines never reached end at zero.
                                Array.ForEach(((BatchReservationList)arrReservations[iRow]).BatchList.ToArray(), p => p.ReserveQty = 0);

                                // Bins are spread across batch lines only when both bin and batch
                                // tracking are on; otherwise this row falls back to the filtered
                                // greedy fill further down.
                                if (m_bBinEnabled && m_bBatchEnabled)
                                {
                                    ((BatchReservationList)arrReservations[iRow]).BatchList = ((BatchReservationList)arrReservations[iRow]).BatchList.OrderBy(p => p.BinId).ToList();

                                    if (arrReservations[iRow].Bins == null)
                                    {
                                        // A missing bin breakdown skips only this row; rows after
                                        // this one are still allocated.
                                        continue;
                                    }
                                    ((Reservations)(BatchReservationList)arrReservations[iRow]).Bins = ((Reservations)(BatchReservationList)arrReservations[iRow]).Bins.OrderBy(p => p.BinId).ToArray();

                                    // iBinList is declared outside the inner loop and is not reset
                                    // per batch line, so each batch line resumes at the next bin.
                                    // After a bin is used, the increment before the break moves on
                                    // to the next bin; the loop's own increment never runs on a
                                    // break. dBinTaken is what earlier batch lines already took
                                    // from the current bin.
                                    decimal dBinTaken = decimal.Zero;
                                    // Both lists are sorted by BinId, and bins are paired with
                                    // batch lines by position rather than by matching ids. Example
                                    // with bins of 5 and 3 and batch balances 2 and 6: the first
                                    // line takes 2 from the first bin, leaving dBinTaken at 2. The
                                    // second line finds 3 left in that bin, which is not more than
                                    // 6, so it takes 3, dBinTaken resets and iBinList moves to the
                                    // second bin. There are no more batch lines, so the second bin
                                    // is left unplaced.
                                    for (int iBinList = 0, iList = 0; iList < ((BatchReservationList)arrReservations[iRow]).BatchList.Count; iList++)
                                    {
                                        for (; iBinList < arrReservations[iRow].Bins.Length; iBinList++)
                                        {
                                            List<BatchWiseReservationDetails> _lstQtys = new List<BatchWiseReservationDetails>();
                                            // This filtered list is rebuilt on every bin pass, and
                                            // the current batch line's BalanceQty is used as the
                                            // available quantity.
                                            _lstQtys = ((BatchReservationList)arrReservations[iRow]).BatchList.Where(p => p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved > 0).ToList();

                                            decimal dAvailableQty = decimal.Zero;

                                            // When no batch line has headroom, nothing is
                                            // assigned. This inner loop then runs through every
                                            // bin and leaves iBinList at the end, so later batch
                                            // lines skip the bin loop as well.
                                            if (_lstQtys.Count() > 0)
                                            {
                                                // The batch list here is sorted but not filtered, so
                                                // iList indexes the full list, and a line with no
                                                // headroom can still supply its BalanceQty.
                                                dAvailableQty = ((BatchReservationList)arrReservations[iRow]).BatchList[iList].BalanceQty;

                                                // A batch line with nothing left is passed over; the
                                                // same bin goes to the next batch line.
                                                if (dAvailableQty <= Convert.ToDecimal("0"))
                                                    break;

                                                // When the rest of the bin is more than is available,
                                                // the batch line takes the available quantity and the
                                                // next batch line is tried for the rest of the same
                                                // bin.
                                                if (arrReservations[iRow].Bins[iBinList].Quantity - dBinTaken > dAvailableQty)
                                                {
                                                    ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = dAvailableQty;
                                                    // dQuantity is lowered only in this branch, not when
                                                    // a bin remainder is taken below. Once it reaches
                                                    // zero, the branch below stops assigning.
                                                    dQuantity -= dAvailableQty;
                                                    dBinTaken += dAvailableQty;
                                                    break;
                                                }
                                                else if (arrReservations[iRow].Bins[iBinList].Quantity - dBinTaken <= dAvailableQty && dQuantity != decimal.Zero)
                                                {
                                                    ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = arrReservations[iRow].Bins[iBinList].Quantity - dBinTaken;
                                                    dBinTaken = decimal.Zero;
                                                    iBinList++;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ((BatchReservationList)arrReservations[iRow]).BatchList = ((BatchReservationList)arrReservations[iRow]).BatchList.Where(p => p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved > 0).ToList();
                                    // Same greedy fill as the stock path, but it does not stop
                                    // when the remainder reaches exactly zero. Later lines are
                                    // then passed over without change, because neither branch
                                    // matches a zero remainder.
                                    for (int iList = 0; iList < ((BatchReservationList)arrReservations[iRow]).BatchList.Count; iList++)
                                    {
                                        // The list was replaced by its filtered copy just above,
                                        // so iList runs over lines with positive headroom only.
                                        decimal dAvailableQty = ((BatchReservationList)arrReservations[iRow]).BatchList[iList].BalanceQty;

                                        if (dAvailableQty == Convert.ToDecimal("0"))
                                            continue;

                                        if (dQuantity >= dAvailableQty)
                                        {
                                            ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = dAvailableQty;
                                            dQuantity -= dAvailableQty;
                                        }
                                        else if (dQuantity < dAvailableQty && dQuantity != decimal.Zero)
                                        {
                                            ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = dQuantity;
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                        else if (arrReservations[iRow].ReserveByRMA)
                        {
                            decimal dQuantity = arrReservations[iRow].Quantity;

                            // Each RMA entry stands for one unit. An entry not already selected is
                            // ticked and lowers the remainder by one, while an entry already
                            // selected is passed over without using any. For Quantity 2 with the
                            // first entry already selected, the second and third entries are
                            // ticked. Earlier Selected flags are not cleared.
                            for (int iRMAList = 0; iRMAList < ((RMAReservationList)arrReservations[iRow]).RMAList.Count; iRMAList++)
                            {
                                if (dQuantity > 0)
                                {
                                    if (Convert.ToBoolean(((RMAReservationList)arrReservations[iRow]).RMAList[iRMAList].AlreadySelected) != true)
                                    {
                                        ((RMAReservationList)arrReservations[iRow]).RMAList[iRMAList].Selected = true;
                                        dQuantity -= 1;
                                    }
                                }
                                else if (dQuantity == 0)
                                {
                                    // A quantity of zero moves on to the next row.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Batch alone: the same dAlreadyReserved skip, clearing and filtered
                            // greedy fill as the batch path with bins turned off.
                            decimal dQuantity = arrReservations[iRow].Quantity;
                            if (dQuantity == dAlreadyReserved)
                            {
                                continue;
                            }

                            Array.ForEach(((BatchReservationList)arrReservations[iRow]).BatchList.ToArray(), p => p.ReserveQty = 0);

                            ((BatchReservationList)arrReservations[iRow]).BatchList = ((BatchReservationList)arrReservations[iRow]).BatchList.Where(p => p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved > 0).ToList();
                            for (int iList = 0; iList < ((BatchReservationList)arrReservations[iRow]).BatchList.Count; iList++)
                            {
                                decimal dAvailableQty = ((BatchReservationList)arrReservations[iRow]).BatchList[iList].BalanceQty;
                                if (dAvailableQty == Convert.ToDecimal("0"))
                                    continue;
                                if (dQuantity >= dAvailableQty)
                                {
                                    ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = dAvailableQty;
                                    dQuantity -= dAvailableQty;
                                }
                                else if (dQuantity < dAvailableQty && dQuantity != decimal.Zero)
                                {
                                    ((BatchReservationList)arrReservations[iRow]).BatchList[iList].ReserveQty = dQuantity;
                                    break;
                                }
                            }
                        }
                    }
                    else if (arrReservations[iRow].ReserveByBin)
                    {
                        // A bin row that is also flagged for RMA is given nothing by this method.
                        if (!arrReservations[iRow].ReserveByRMA)
                        {
                            decimal dQuantity = arrReservations[iRow].Quantity;

                            // As on the batch paths, a Quantity equal to dAlreadyReserved leaves
                            // this row's lines untouched.
                            if (dQuantity == dAlreadyReserved)
                            {
                                continue;
                            }

                            // Clears the bin lines' ReserveQty, so lines with no matching bin or
                            // no balance end at zero rather than keeping old amounts.
                            Array.ForEach(((BinReservationList)arrReservations[iRow]).BinList.ToArray(), p => p.ReserveQty = 0);

                            // With bin tracking on, allocation follows the row's Bins breakdown;
                            // with it off, the filtered greedy fill below is used.
                            if (m_bBinEnabled)
                            {
                                if (((Reservations)(BinReservationList)arrReservations[iRow]).Bins == null)
                                {
                                    // A missing bin breakdown skips only this row; later rows are
                                    // still allocated.
                                    continue;
                                }
                                for (int iBinList = 0; iBinList < ((Reservations)(BinReservationList)arrReservations[iRow]).Bins.Length; iBinList++)
                                {
                                    for (int iList = 0; iList < ((BinReservationList)arrReservations[iRow]).BinList.Count; iList++)
                                    {
                                        decimal dAvailableQty = ((BinReservationList)arrReservations[iRow]).BinList[iList].BalanceQty;

                                        if (((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].BinId == ((BinReservationList)arrReservations[iRow]).BinList[iList].BinId &&
                                            ((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].SkidId == ((BinReservationList)arrReservations[iRow]).BinList[iList].SkidId &&
                                            ((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].Flag == ((BinReservationList)arrReservations[iRow]).BinList[iList].Flag &&
                                            ((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].LotNo == ((BinReservationList)arrReservations[iRow]).BinList[iList].LotNo &&
                                            ((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].AllocTag == ((BinReservationList)arrReservations[iRow]).BinList[iList].AllocStatusId)
                                        {
                                            dQuantity = ((Reservations)(BinReservationList)arrReservations[iRow]).Bins[iBinList].Quantity;
                                            // A matched line with a zero balance is passed over,
                                            // and the search for that bin goes on through the rest
                                            // of BinList.
                                            if (dAvailableQty == Convert.ToDecimal("0"))
                                                continue;
                                            if (dQuantity >= dAvailableQty)
                                            {
                                                ((BinReservationList)arrReservations[iRow]).BinList[iList].ReserveQty = dAvailableQty;
                                                dQuantity -= dAvailableQty;
                                            }
                                            else if (dQuantity < dAvailableQty && dQuantity != decimal.Zero)
                                            {
                                                ((BinReservationList)arrReservations[iRow]).BinList[iList].ReserveQty = dQuantity;
                                                // A partial fill ends the search through BinList for
                                                // this bin, and the outer loop moves on to the next
                                                // bin.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ((BinReservationList)arrReservations[iRow]).BinList = ((BinReservationList)arrReservations[iRow]).BinList.Where(p => p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved > 0).ToList();
                                // Bin tracking off: the same filtered greedy fill as the
                                // batch-only path, applied to the bin lines.
                                for (int iList = 0; iList < ((BinReservationList)arrReservations[iRow]).BinList.Count; iList++)
                                {
                                    decimal dAvailableQty = ((BinReservationList)arrReservations[iRow]).BinList[iList].BalanceQty;
                                    if (dAvailableQty == Convert.ToDecimal("0"))
                                        continue;
                                    if (dQuantity >= dAvailableQty)
                                    {
                                        ((BinReservationList)arrReservations[iRow]).BinList[iList].ReserveQty = dAvailableQty;
                                        dQuantity -= dAvailableQty;
                                    }
                                    else if (dQuantity < dAvailableQty && dQuantity != decimal.Zero)
                                    {
                                        ((BinReservationList)arrReservations[iRow]).BinList[iList].ReserveQty = dQuantity;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // Rows with neither ReserveByBatch nor ReserveByBin reach this RMA ticking
                        // whatever their ReserveByRMA flag is, and are read as RMAReservationList.
                        decimal dQuantity = arrReservations[iRow].Quantity;

                        for (int iRMAList = 0; iRMAList < ((RMAReservationList)arrReservations[iRow]).RMAList.Count; iRMAList++)
                        {
                            if (dQuantity > 0)
                            {
                                if (Convert.ToBoolean(((RMAReservationList)arrReservations[iRow]).RMAList[iRMAList].AlreadySelected) != true)
                                {
                                    ((RMAReservationList)arrReservations[iRow]).RMAList[iRMAList].Selected = true;
                                    dQuantity -= 1;
                                }
                            }
                            else if (dQuantity == 0)
                            {
                                // Leaving here moves on to the next row. A fractional
                                // quantity never reaches exactly zero, so it ticks one unit more
                                // than the whole part.
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }//End of class.
}//End of namespace.
