/*
 * Rebuilds the RMA pick list of the currently selected reservation row so that it offers only RMA
 * entries that still have quantity left to reserve. There are two variants: one for rows reserved
 * by batch and RMA, and one for rows reserved by RMA alone. Both require ReserveType 3 and no bin
 * reservation. Each variant copies Selected flags over from a parallel array matched by index,
 * then builds fresh detail objects from the selected row's RMA entries. It marks the entries that
 * other rows of the same product already hold, computes a balance for each entry, and keeps only
 * those with a positive balance. Both change the passed rows in place, and both need at least one
 * row with IsSelected set that can be cast to RMAReservationList.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Transactions.UI.VoucherPopups;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
        public decimal TotalQty
        {
            get; set;
        }

        public Focus.Transactions.DataStructs.Reservations[] ReservedDetails { get; set; }
        public bool? Status { get; set; }

        /// <summary>
        /// Batch-and-RMA variant. m_arrReservations and the second array are read as parallel
        /// arrays, so position iIndex in one is taken to describe the same row as position iIndex
        /// in the other. iRowIndex identifies the row whose own choices count as Selected rather
        /// than AlreadySelected.
        /// </summary>
        private void AssignRMABatchReservedValue(Focus.Transactions.DataStructs.Reservations[] m_arrReservations, Focus.Transactions.DataStructs.Reservations[] m_arrRes, int iRowIndex)
        {
            // First pass: restores each RMA entry's Selected flag from the matching entry in the
            // parallel array. This happens before the detail list is built, so the later passes
            // see those flags.
            for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
            {
                // Only rows reserved by batch and RMA but not by bin, with ReserveType 3, take
                // part. Rows of any other kind are left untouched.
                if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch && !m_arrReservations[iIndex].ReserveByBin && m_arrReservations[iIndex].ReserveByRMA)
                {
                    // Only rows of the same product as the selected row compete for the same RMA
                    // entries. First throws InvalidOperationException when no row has IsSelected
                    // set.
                    if (m_arrReservations[iIndex].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int j = 0; j < ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList.Count; j++)
                        {
                            // Skips parallel elements whose ToString yields the base Reservations
                            // type name, since the cast below needs an RMAReservationList.
                            if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                            {
                                // An entry counts as the same only if RMANo, InvTagId,
                                // FullFillTransId and DocumentId all match.
                                if (((Focus.Transactions.DataStructs.RMAReservationList)arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].RMANo && p.InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].InvTagId && p.FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].FullFillTransId && p.DocumentId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].DocumentId).Count() > 0)
                                {
                                    // When several entries match, the first one's Selected value
                                    // wins.
                                    bool selected = ((Focus.Transactions.DataStructs.RMAReservationList)arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].RMANo && p.InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].InvTagId && p.FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].FullFillTransId && p.DocumentId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].DocumentId).First().Selected;
                                    ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].Selected = selected;
                                }
                            }
                        }
                    }
                }
            }
            // The result has one slot per entry in the selected row's RMAList. An empty list
            // yields an empty result, and the selected row ends with an empty RMAList.
            Focus.Transactions.DataStructs.RMAWiseReservationDetails[] arrRMAReservedDetails = new Focus.Transactions.DataStructs.RMAWiseReservationDetails[((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList.Count];
            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
            {
                // New detail objects are created, so the final list does not share entries with
                // the old one. Selected is cleared here so that only the next pass, reading the
                // chosen row, can set it.
                arrRMAReservedDetails[k] = new Focus.Transactions.DataStructs.RMAWiseReservationDetails();
                arrRMAReservedDetails[k].FullFillTransId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].FullFillTransId;
                arrRMAReservedDetails[k].InvTagId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].InvTagId;
                arrRMAReservedDetails[k].InvTagName = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].InvTagName;
                arrRMAReservedDetails[k].IsReserveOrRelease = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].IsReserveOrRelease;
                arrRMAReservedDetails[k].RMAId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMAId;
                arrRMAReservedDetails[k].RMANo = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMANo;
                arrRMAReservedDetails[k].ReleasedQty = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].ReleasedQty;
                arrRMAReservedDetails[k].RMAQty = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMAQty;
                arrRMAReservedDetails[k].ReservedQty = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].ReservedQty;
                arrRMAReservedDetails[k].Selected = false;
            }

            // Second pass: compares every RMA entry of every eligible row against each new detail,
            // using RMANo, InvTagId and FullFillTransId only. DocumentId is not part of this
            // comparison.
            for (int i = 0; i < m_arrReservations.Length; i++)
            {
                if (m_arrReservations[i].ReserveType == 3 && m_arrReservations[i].ReserveByBatch && !m_arrReservations[i].ReserveByBin && m_arrReservations[i].ReserveByRMA)
                {
                    if (m_arrReservations[i].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int j = 0; j < ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList.Count; j++)
                        {
                            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
                            {
                                // Rows other than iRowIndex feed AlreadySelected. The iRowIndex
                                // row feeds Selected.
                                if (i != iRowIndex)
                                {
                                    if (arrRMAReservedDetails[k].RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].RMANo && arrRMAReservedDetails[k].InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].InvTagId && arrRMAReservedDetails[k].FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].FullFillTransId)
                                    {
                                        // OR-accumulates, so a single other row that selected the
                                        // entry is enough to mark it, and later rows cannot clear
                                        // the mark.
                                        arrRMAReservedDetails[k].AlreadySelected = arrRMAReservedDetails[k].AlreadySelected || ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].Selected;
                                    }
                                }
                                else
                                {
                                    if (arrRMAReservedDetails[k].RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].RMANo && arrRMAReservedDetails[k].InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].InvTagId && arrRMAReservedDetails[k].FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].FullFillTransId)
                                    {
                                        // Overwrites rather than accumulates, so if several
                                        // entries of this row match, the last one decides.
                                        arrRMAReservedDetails[k].Selected = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].Selected;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Third pass: computes the remaining quantity for each entry.
            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
            {
                // A negative RMAQty is raised to zero before it enters the balance.
                if (arrRMAReservedDetails[k].RMAQty < 0)
                    arrRMAReservedDetails[k].RMAQty = 0;

                // Balance is RMAQty + ReleasedQty - ReservedQty, plus 1 if this row selected the
                // entry and minus 1 if another row did. Example: with RMAQty 1, ReleasedQty 0 and
                // ReservedQty 1, the balance is 1 when this row selected the entry, 0 when it did
                // not, and 0 when another row holds it.
                arrRMAReservedDetails[k].BalanceQty = (arrRMAReservedDetails[k].RMAQty + arrRMAReservedDetails[k].ReleasedQty) - (arrRMAReservedDetails[k].ReservedQty) + Convert.ToInt16(arrRMAReservedDetails[k].Selected == true ? 1 : 0) - Convert.ToInt16(arrRMAReservedDetails[k].AlreadySelected == true ? 1 : 0);
            }
            // Entries with a zero or negative balance are dropped, so entries held elsewhere or
            // fully reserved disappear from the selected row's list.
            arrRMAReservedDetails = arrRMAReservedDetails.Where(P => P.BalanceQty > 0).ToArray();
            var rmaList = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First());
            // Replaces the selected row's RMAList with the filtered entries. The row object inside
            // m_arrReservations is changed, so callers holding the array see the new list.
            rmaList.RMAList = arrRMAReservedDetails.ToList();
        }

        /// <summary>
        /// RMA-only variant, for rows not reserved by batch or bin. It follows the same three
        /// passes as the batch variant, but it matches entries on three keys throughout and decides
        /// the chosen row by IsSelected instead of by iRowIndex.
        /// </summary>
        private void AssignRMAReservedValue(Focus.Transactions.DataStructs.Reservations[] m_arrReservations, Focus.Transactions.DataStructs.Reservations[] m_arrRes, int iRowIndex)
        {
            for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
            {
                // Eligible rows have ReserveType 3, are reserved by RMA, and are reserved by
                // neither batch nor bin.
                if (m_arrReservations[iIndex].ReserveType == 3 && !m_arrReservations[iIndex].ReserveByBatch && !m_arrReservations[iIndex].ReserveByBin && m_arrReservations[iIndex].ReserveByRMA)
                {
                    if (m_arrReservations[iIndex].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int j = 0; j < ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList.Count; j++)
                        {
                            // Skips parallel elements whose ToString gives the base Reservations
                            // type name, since only RMAReservationList elements carry RMA entries
                            // to compare.
                            if (m_arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                            {
                                // Here the match uses RMANo, InvTagId and FullFillTransId only,
                                // with no DocumentId.
                                if (((Focus.Transactions.DataStructs.RMAReservationList)m_arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].RMANo && p.InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].InvTagId && p.FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].FullFillTransId).Count() > 0)
                                {
                                    // The first matching entry's Selected flag is copied onto this
                                    // row's entry.
                                    bool selected = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].RMANo && p.InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].InvTagId && p.FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].FullFillTransId).First().Selected;
                                    ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[iIndex]).RMAList[j].Selected = selected;
                                }
                            }
                        }
                    }
                }
            }
            // The result is sized from the selected row's RMAList, one slot per entry.
            Focus.Transactions.DataStructs.RMAWiseReservationDetails[] arrRMAReservedDetails = new Focus.Transactions.DataStructs.RMAWiseReservationDetails[((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList.Count];

            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
            {
                // Fresh objects again, so the selected row's old entries are not reused. Selected
                // starts false and AlreadySelected keeps its default until the next pass sets
                // them.
                arrRMAReservedDetails[k] = new Focus.Transactions.DataStructs.RMAWiseReservationDetails();
                arrRMAReservedDetails[k].FullFillTransId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].FullFillTransId;
                arrRMAReservedDetails[k].InvTagId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].InvTagId;
                arrRMAReservedDetails[k].InvTagName = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].InvTagName;
                arrRMAReservedDetails[k].IsReserveOrRelease = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].IsReserveOrRelease;
                arrRMAReservedDetails[k].RMAId = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMAId;
                arrRMAReservedDetails[k].RMANo = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMANo;
                arrRMAReservedDetails[k].ReleasedQty = ((Focus.Transactions.DataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected).First()).RMAList[k].ReleasedQty;
                arrRMAReservedDetails[k].RMAQty = ((Focus.Transactions.DataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected).First()).RMAList[k].RMAQty;
                arrRMAReservedDetails[k].ReservedQty = ((Focus.Transactions.DataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected).First()).RMAList[k].ReservedQty;
                arrRMAReservedDetails[k].Selected = false;
            }

            // Second pass: spreads selection state from all eligible rows of the same product onto
            // the new details.
            for (int i = 0; i < m_arrReservations.Length; i++)
            {
                if (m_arrReservations[i].ReserveType == 3 && !m_arrReservations[i].ReserveByBatch && !m_arrReservations[i].ReserveByBin && m_arrReservations[i].ReserveByRMA)
                {
                    if (m_arrReservations[i].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int j = 0; j < ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList.Count; j++)
                        {
                            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
                            {
                                // The row's own IsSelected flag, not iRowIndex, decides whether
                                // its choices count as Selected or as AlreadySelected.
                                if (m_arrReservations[i].IsSelected == false)
                                {
                                    if (arrRMAReservedDetails[k].RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].RMANo && arrRMAReservedDetails[k].InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].InvTagId && arrRMAReservedDetails[k].FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].FullFillTransId)
                                    {
                                        // Any unselected row that chose the entry marks it as
                                        // already taken, and the mark is never cleared in this
                                        // loop.
                                        arrRMAReservedDetails[k].AlreadySelected = arrRMAReservedDetails[k].AlreadySelected || ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].Selected;
                                    }
                                }
                                else
                                {
                                    if (arrRMAReservedDetails[k].RMANo == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].RMANo && arrRMAReservedDetails[k].InvTagId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].InvTagId && arrRMAReservedDetails[k].FullFillTransId == ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].FullFillTransId)
                                    {
                                        // For the selected row, the last matching entry's flag
                                        // decides Selected.
                                        arrRMAReservedDetails[k].Selected = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations[i]).RMAList[j].Selected;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Computes the remaining quantity per entry, with the same formula as the batch
            // variant.
            for (int k = 0; k < arrRMAReservedDetails.Length; k++)
            {
                // A negative RMAQty is clamped to zero so that it cannot reduce the balance.
                if (arrRMAReservedDetails[k].RMAQty < 0)
                    arrRMAReservedDetails[k].RMAQty = 0;

                // Example: RMAQty 2, ReleasedQty 1, ReservedQty 3, not selected by this row and
                // not held by another gives 0, so the entry is dropped. If this row had selected
                // it, the result is 1 and the entry is kept.
                arrRMAReservedDetails[k].BalanceQty = (arrRMAReservedDetails[k].RMAQty + arrRMAReservedDetails[k].ReleasedQty) - (arrRMAReservedDetails[k].ReservedQty) + Convert.ToInt16(arrRMAReservedDetails[k].Selected == true ? 1 : 0) - Convert.ToInt16(arrRMAReservedDetails[k].AlreadySelected == true ? 1 : 0);
            }
            // Only entries with a positive balance remain available to pick.
            arrRMAReservedDetails = arrRMAReservedDetails.Where(P => P.BalanceQty > 0).ToArray();
            var rmaList = ((Focus.Transactions.DataStructs.RMAReservationList)m_arrReservations.Where(p => p.IsSelected).First());
            // The filtered details replace the selected row's RMAList in place.
            rmaList.RMAList = arrRMAReservedDetails.ToList();
        }
    }
}
