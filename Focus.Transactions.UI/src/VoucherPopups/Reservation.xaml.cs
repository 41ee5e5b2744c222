/*
 * Rebuilds the batch list of the row flagged IsSelected in a reservation array so it shows, for
 * each batch, how much can still be reserved. First it copies saved reserve and release quantities
 * from arrRes into the matching batches of the arrReservations field. Then it takes a fresh copy
 * of the selected row's batches with its counters at zero, and adds up quantities from every
 * batch-only reservation of the same product. Batches with no positive balance are dropped, and
 * the rest replace the selected row's BatchList.
 */
using System;
using System.Linq;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
        /// <summary>
        /// Reads the fields arrReservations and arrRes as well as its parameters. It also writes
        /// the field dAlreadyReserved. First() throws InvalidOperationException when no row in
        /// m_arrReservations has IsSelected set.
        /// </summary>
        private void AssignBatchReservedValue(Reservations[] m_arrReservations, Reservations[] m_arrRes, int iRowIndex)
        {
            // Assign ReservedQty for Already Existing Batches and their Collection..........

            for (int h = 0; h < arrReservations.Length; h++)
            {
                // Only reservations with ReserveType 3 qualify. They must be by batch, and neither
                // by bin nor by RMA. The same filter is used in the second pass below.
                if (arrReservations[h].ReserveType == 3 && ((Reservations)arrReservations[h]).ReserveByBatch && !((Reservations)arrReservations[h]).ReserveByBin && !((Reservations)arrReservations[h]).ReserveByRMA)
                {
                    // Restricts the copy to rows for the product of the selected row.
                    if (arrReservations[h].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int b = 0; b < ((BatchReservationList)arrReservations[h]).BatchList.Count; b++)
                        {
                            // The string test skips arrRes entries whose ToString gives the full
                            // name of the base Reservations type, before the cast to
                            // BatchReservationList. A batch matches only when InvTagId,
                            // FullFillTransId and DocumentId are all equal.
                            if (arrRes[h].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((BatchReservationList)arrRes[h]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[h]).BatchList[b].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[h]).BatchList[b].FullFillTransId && p.DocumentId== ((BatchReservationList)arrReservations[h]).BatchList[b].DocumentId)).Count() > 0)
                            {
                                // Only the first matching batch supplies the quantities. Any later
                                // duplicates with the same three keys are ignored.
                                decimal dReserveQty = ((BatchReservationList)arrRes[h]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[h]).BatchList[b].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[h]).BatchList[b].FullFillTransId && p.DocumentId== ((BatchReservationList)arrReservations[h]).BatchList[b].DocumentId).First().ReserveQty;
                                decimal dReleaseQty = ((BatchReservationList)arrRes[h]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[h]).BatchList[b].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[h]).BatchList[b].FullFillTransId && p.DocumentId== ((BatchReservationList)arrReservations[h]).BatchList[b].DocumentId).First().ReleasedQty;

                                ((BatchReservationList)arrReservations[h]).BatchList[b].ReserveQty = dReserveQty;
                                ((BatchReservationList)arrReservations[h]).BatchList[b].ReleasedQty = dReleaseQty;
                            }
                        }
                    }
                }
            }

            // The working copy has one slot per batch of the selected row. These are new objects,
            // so the selected row's own batches stay untouched until the final assignment.
            BatchWiseReservationDetails[] arrTemp = new BatchWiseReservationDetails[((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList.Count];
            for (int b = 0; b < arrTemp.Length; b++)
            {
                arrTemp[b] = new BatchWiseReservationDetails();
                arrTemp[b].ActualAvailableQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].ActualAvailableQty;
                arrTemp[b].AvailableForReserveQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].AvailableForReserveQty;
                arrTemp[b].BatchId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].BatchId;
                arrTemp[b].BatchNo = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].BatchNo;
                arrTemp[b].BatchQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].BatchQty;
                arrTemp[b].DocumentId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].DocumentId;
                arrTemp[b].ExpDate = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].ExpDate;
                arrTemp[b].FullFillTransId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].FullFillTransId;
                arrTemp[b].InvTagId = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].InvTagId;
                arrTemp[b].InvTagName = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].InvTagName;
                arrTemp[b].IsReserveOrRelease = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].IsReserveOrRelease;
                arrTemp[b].MfgDate = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].MfgDate;
                arrTemp[b].ReservedQty = ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList[b].ReservedQty;
                // The five counters start at zero because the loop below builds them up by
                // addition.
                arrTemp[b].ReserveQty = 0;
                arrTemp[b].ReleasedQty = 0;
                arrTemp[b].AlreadyReserved = 0;
                arrTemp[b].AlreadyReleased = 0;
                arrTemp[b].BalanceQty = 0;
            }

            // Adds up quantities from every qualifying reservation of the selected product into
            // the matching batch slots.
            for (int h = 0; h < m_arrReservations.Length; h++)
            {
                if (m_arrReservations[h].ReserveType == 3 && ((Reservations)m_arrReservations[h]).ReserveByBatch && !((Reservations)m_arrReservations[h]).ReserveByBin && !((Reservations)m_arrReservations[h]).ReserveByRMA)
                {
                    if (m_arrReservations[h].ProductId == m_arrReservations.Where(p => p.IsSelected).First().ProductId)
                    {
                        for (int b = 0; b < ((BatchReservationList)m_arrReservations[h]).BatchList.Count; b++)
                        {
                            for (int j = 0; j < arrTemp.Length; j++)
                            {
                                // Other rows count as already reserved or released. They are
                                // matched on InvTagId and FullFillTransId alone, so they add up
                                // across documents.
                                if (!m_arrReservations[h].IsSelected)
                                {
                                    if (arrTemp[j].InvTagId == ((BatchReservationList)m_arrReservations[h]).BatchList[b].InvTagId && arrTemp[j].FullFillTransId == ((BatchReservationList)m_arrReservations[h]).BatchList[b].FullFillTransId)
                                    {
                                        arrTemp[j].AlreadyReserved = arrTemp[j].AlreadyReserved + ((BatchReservationList)m_arrReservations[h]).BatchList[b].ReserveQty;
                                        // The released quantity is read from the arrReservations
                                        // field at the same index h. The field is therefore
                                        // expected to line up position by position with
                                        // m_arrReservations.
                                        arrTemp[j].AlreadyReleased = arrTemp[j].AlreadyReleased + ((BatchReservationList)arrReservations[h]).BatchList[b].ReleasedQty;
                                    }
                                }
                                else
                                {
                                    // The selected row's own quantities must also match on
                                    // DocumentId, so only the same document's batch is credited.
                                    if (arrTemp[j].InvTagId == ((BatchReservationList)m_arrReservations[h]).BatchList[b].InvTagId && arrTemp[j].FullFillTransId == ((BatchReservationList)m_arrReservations[h]).BatchList[b].FullFillTransId && arrTemp[j].DocumentId== ((BatchReservationList)m_arrReservations[h]).BatchList[b].DocumentId)
                                    {
                                        arrTemp[j].ReserveQty = arrTemp[j].ReserveQty + ((BatchReservationList)m_arrReservations[h]).BatchList[b].ReserveQty;
                                        arrTemp[j].ReleasedQty = arrTemp[j].ReleasedQty + ((BatchReservationList)m_arrReservations[h]).BatchList[b].ReleasedQty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Holds the total quantity reserved by the selected row itself, summed over all of its
            // batches.
            dAlreadyReserved = arrTemp.Sum(p => p.ReserveQty);
            for (int j = 0; j < arrTemp.Length; j++)
            {
                // A negative batch quantity is treated as zero before the balance is worked out.
                if (arrTemp[j].BatchQty < 0)
                {
                    arrTemp[j].BatchQty = 0;
                }
                // Example: BatchQty 10, ReleasedQty 2, AlreadyReleased 1, ReservedQty 4 and
                // AlreadyReserved 3. The balance is (10 + 2 + 1) − (4 + 3) = 6.
                arrTemp[j].BalanceQty = (arrTemp[j].BatchQty + arrTemp[j].ReleasedQty + arrTemp[j].AlreadyReleased) - (arrTemp[j].ReservedQty + arrTemp[j].AlreadyReserved);
            }
            // Batches with a balance of zero or less are removed. If none remain, the selected row
            // ends up with an empty BatchList.
            arrTemp = arrTemp.Where(P => P.BalanceQty > 0).ToArray();
            ((BatchReservationList)m_arrReservations.Where(p => p.IsSelected).First()).BatchList = arrTemp.ToList();
        }
    }
}
