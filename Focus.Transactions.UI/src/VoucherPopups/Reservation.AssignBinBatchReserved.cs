/*
 * Recomputes the per-bin batch lines of the selected sales-to-dispatch reservation row inside the
 * Reservation popup's partial class. It first copies reserved and released quantities from a
 * second reservation array into matching batch lines of qualifying rows. It then rebuilds the
 * selected row's batch list as fresh BatchWiseReservationDetails entries and totals quantities
 * from the selected row and from other rows of the same product. Finally it derives each entry's
 * balance, stores the selected row's reserved total in dAlreadyReserved and swaps the new list
 * into that row. Every step finds the selected row with Where(IsSelected).First(), so at least one
 * row must be selected and the first selected row must be a BatchReservationList.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Transactions.DataStructs;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using ReservationType = Focus.Common.DataStructs.ReserveType;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
        /// <summary>
        /// Both arrays are read with the same index i, so m_arrRes must be at least as long as
        /// m_arrReservations and line up with it row for row.
        /// </summary>
        private void AssignBinBatchReservedValue(Reservations[] m_arrReservations, Reservations[] m_arrRes, int iRowIndex)
{
    // The only rows touched are sales-to-dispatch rows that are reserved by both batch and bin,
    // not by RMA, and have the selected row's product; every other row keeps its batch lines
    // unchanged.
    for (int i = 0; i < m_arrReservations.Length; i++)
    {
        if (m_arrReservations[i].ReserveType == (int)ReservationType.SalesToDispatch && m_arrReservations[i].ReserveByBatch == true && m_arrReservations[i].ReserveByBin == true && m_arrReservations[i].ReserveByRMA == false)
        {
          
            // A row qualifies when its ProductId equals that of the first selected row, and this
            // includes the selected row itself.
            if (m_arrReservations[i].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
            {
                // Each qualifying row is cast to BatchReservationList to reach its lines, so a
                // qualifying row of another type throws InvalidCastException.
                for (int k = 0; k < ((BatchReservationList)m_arrReservations[i]).BatchList.Count; k++)
                {
                   
                    // Entries of m_arrRes whose ToString text equals the Reservations type name
                    // are skipped before the cast. Otherwise the copy runs only when m_arrRes[i]
                    // has a batch line matching this line's bin, skid, allocation status, flag,
                    // lot, tag and fulfilment transaction.
                    if (((object)m_arrRes[i]).ToString() != "Focus.Transactions.DataStructs.Reservations" && ((BatchReservationList)m_arrRes[i]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].BinId && p.SkidId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].SkidId && p.AllocStatusId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].AllocStatusId && p.Flag == ((BatchReservationList)m_arrReservations[i]).BatchList[k].Flag && p.LotNo == ((BatchReservationList)m_arrReservations[i]).BatchList[k].LotNo && p.InvTagId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[i]).BatchList[k].DocumentId).Count() > 0)
                    {
                        // When several lines match, only the first match's ReserveQty is used, and
                        // duplicate matches are not summed.
                        decimal reservedQty = ((BatchReservationList)m_arrRes[i]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].BinId && p.SkidId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].SkidId && p.Flag == ((BatchReservationList)m_arrReservations[i]).BatchList[k].Flag && p.LotNo == ((BatchReservationList)m_arrReservations[i]).BatchList[k].LotNo && p.AllocStatusId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].AllocStatusId && p.InvTagId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].FullFillTransId && p.DocumentId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].DocumentId).First().ReserveQty;
                        // ReleasedQty comes from the same first match, and both values overwrite
                        // the line's quantities instead of adding to them.
                        decimal RelQty = ((BatchReservationList)m_arrRes[i]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].BinId && p.SkidId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].SkidId && p.Flag == ((BatchReservationList)m_arrReservations[i]).BatchList[k].Flag && p.LotNo == ((BatchReservationList)m_arrReservations[i]).BatchList[k].LotNo && p.AllocStatusId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].AllocStatusId && p.InvTagId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].FullFillTransId && p.DocumentId == ((BatchReservationList)m_arrReservations[i]).BatchList[k].DocumentId).First().ReleasedQty;

                        ((BatchReservationList)m_arrReservations[i]).BatchList[k].ReserveQty = reservedQty;
                        ((BatchReservationList)m_arrReservations[i]).BatchList[k].ReleasedQty = RelQty;
                    }
                }
            }
        }
    }

    // One fresh entry is made per batch line of the selected row, so the rebuilt list keeps the
    // old list's length and order.
    BatchWiseReservationDetails[] batchReservation = new BatchWiseReservationDetails[((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList.Count];

    for (int k = 0; k < batchReservation.Length; k++)
    {
        batchReservation[k] = new BatchWiseReservationDetails();
      

        // Descriptive fields are copied one by one from the selected row's line at the same index
        // k.
        batchReservation[k].ActualAvailableQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].ActualAvailableQty;
        batchReservation[k].AvailableForReserveQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].AvailableForReserveQty;
        batchReservation[k].BatchId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].BatchId;
        batchReservation[k].BatchNo = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].BatchNo;
        batchReservation[k].BatchQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].BatchQty;
        batchReservation[k].BinId = ((BatchReservationList)arrReservations.Where(p => p.IsSelected).First()).BatchList[k].BinId;
        batchReservation[k].Bins = ((BatchReservationList)arrReservations.Where(p => p.IsSelected).First()).BatchList[k].Bins;

        batchReservation[k].ExpDate = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].ExpDate;
        batchReservation[k].FullFillTransId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].FullFillTransId;
        batchReservation[k].InvTagId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].InvTagId;
        batchReservation[k].InvTagName = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].InvTagName;
        batchReservation[k].IsReserveOrRelease = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].IsReserveOrRelease;
        batchReservation[k].MfgDate = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].MfgDate;
        // ReservedQty is carried over unchanged and is a separate field from ReserveQty; the
        // balance below subtracts it.
        batchReservation[k].ReservedQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].ReservedQty;
        batchReservation[k].DocumentId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].DocumentId;

        batchReservation[k].SkidId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].SkidId;
        batchReservation[k].Flag = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].Flag;
        batchReservation[k].FlagStatus = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].FlagStatus;
        batchReservation[k].SkidNo = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].SkidNo;
        batchReservation[k].LotNo = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].LotNo;
        batchReservation[k].AllocStatusId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].AllocStatusId;
        batchReservation[k].AllocStatus = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[k].AllocStatus;

        // The five quantity fields start at zero, so the pass below builds clean totals instead of
        // adding to stale values.
        batchReservation[k].ReserveQty = 0;
        batchReservation[k].ReleasedQty = 0;
        batchReservation[k].AlreadyReserved = 0;
        batchReservation[k].AlreadyReleased = 0;
        batchReservation[k].BalanceQty = 0;
    }

    // Every batch line of every qualifying row is compared with every fresh entry, so the work
    // grows with rows times lines times entries.
    for (int k = 0; k < m_arrReservations.Length; k++)
    {
        if (m_arrReservations[k].ReserveType == (int)ReservationType.SalesToDispatch && m_arrReservations[k].ReserveByBatch == true && m_arrReservations[k].ReserveByBin == true && m_arrReservations[k].ReserveByRMA == false)
        {

            if (m_arrReservations[k].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
            {
                for (int l = 0; l < ((BatchReservationList)m_arrReservations[k]).BatchList.Count; l++)
                {
                    for (int m = 0; m < batchReservation.Length; m++)
                    {
                        // Unselected rows add to AlreadyReserved and AlreadyReleased, and the
                        // selected row adds to ReserveQty and ReleasedQty.
                        if (!m_arrReservations[k].IsSelected)
                        {
                            // Matching for other rows ignores DocumentId, so their quantities are
                            // pooled by bin, skid, flag, lot, allocation status, tag and
                            // fulfilment transaction, whatever document they belong to.
                            if (batchReservation[m].BinId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].BinId && batchReservation[m].SkidId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].SkidId && batchReservation[m].Flag == ((BatchReservationList)m_arrReservations[k]).BatchList[l].Flag && batchReservation[m].LotNo == ((BatchReservationList)m_arrReservations[k]).BatchList[l].LotNo && batchReservation[m].AllocStatusId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].AllocStatusId && batchReservation[m].InvTagId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].InvTagId && batchReservation[m].FullFillTransId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].FullFillTransId)
                            {
                                // Example: one other row has a matching line with ReserveQty 4 and
                                // ReleasedQty 0, and another has 2 and 1; the entry ends with
                                // AlreadyReserved 6 and AlreadyReleased 1.
                                batchReservation[m].AlreadyReserved = batchReservation[m].AlreadyReserved + ((BatchReservationList)m_arrReservations[k]).BatchList[l].ReserveQty;
                                batchReservation[m].AlreadyReleased = batchReservation[m].AlreadyReleased + ((BatchReservationList)m_arrReservations[k]).BatchList[l].ReleasedQty;
                            }
                        }
                        else
                        {                            
                            // For the selected row, DocumentId must match as well, so each of its
                            // lines normally lands on the entry built from that same line. If two
                            // of its lines share every key, each of those entries gets both
                            // quantities.
                            if (batchReservation[m].BinId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].BinId && batchReservation[m].SkidId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].SkidId && batchReservation[m].Flag == ((BatchReservationList)m_arrReservations[k]).BatchList[l].Flag && batchReservation[m].LotNo == ((BatchReservationList)m_arrReservations[k]).BatchList[l].LotNo && batchReservation[m].AllocStatusId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].AllocStatusId && batchReservation[m].InvTagId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].InvTagId && batchReservation[m].FullFillTransId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].FullFillTransId && batchReservation[m].DocumentId == ((BatchReservationList)m_arrReservations[k]).BatchList[l].DocumentId)
                            {
                                // These quantities already include any values that the first pass
                                // copied from m_arrRes.
                                batchReservation[m].ReserveQty = batchReservation[m].ReserveQty + ((BatchReservationList)m_arrReservations[k]).BatchList[l].ReserveQty;
                                batchReservation[m].ReleasedQty = batchReservation[m].ReleasedQty + ((BatchReservationList)m_arrReservations[k]).BatchList[l].ReleasedQty;
                            }
                        }
                    }
                }
            }
        }
    }

    // dAlreadyReserved becomes the selected row's total ReserveQty over all entries; for example,
    // entries with 3 and 2 give 5. Quantities from other rows are not counted.
    dAlreadyReserved = batchReservation.Sum(p => p.ReserveQty);

    for (int k = 0; k < batchReservation.Length; k++)
    {
        // A negative BatchQty is clamped to zero before the balance is derived.
        if (batchReservation[k].BatchQty < 0)
        {
            batchReservation[k].BatchQty = 0;
        }

        // Example: BatchQty 10, ReleasedQty 1, AlreadyReleased 0, ReservedQty 2 and
        // AlreadyReserved 6 give 10 + 1 + 0 - 2 - 6 = 3. After this loop, the selected row's
        // BatchList is replaced by these entries, so later readers see them and not the old line
        // objects.
        batchReservation[k].BalanceQty = batchReservation[k].BatchQty + batchReservation[k].ReleasedQty + batchReservation[k].AlreadyReleased - batchReservation[k].ReservedQty - batchReservation[k].AlreadyReserved;        
    }

    ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList = batchReservation.ToList();
}

    }
}
