/*
 * Recomputes the stock-line breakdown for the selected product reservation. First, it copies
 * reserve and release quantities from a second array, read at the same index, onto matching stock
 * lines. It then builds fresh lines from the selected row's StockList with their own totals
 * cleared. Next, it sums quantities from every ReserveType 2 row of the same product: other rows
 * count as already reserved or released, and the selected row counts as its own reserve and
 * release. Finally, it stores the selected row's total in dAlreadyReserved, derives each line's
 * balance, and replaces the selected row's StockList with the new lines.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Focus.Transactions.DataStructs;
using System.Windows;
namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
        /// <summary>
        /// Both arrays are read by the same index, so m_arrRes must be at least as long as
        /// m_arrReservations. The first element with IsSelected set is the row being edited, and
        /// First throws InvalidOperationException if no row is selected. Stock lines are matched
        /// across rows by the triple VoucherNo, InvTagId and FullFillTransId.
        /// </summary>
        private void AssignStockReservedValue(Reservations[] m_arrReservations, Reservations[] m_arrRes, int iRowIndex)
        {
            for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
            {
                // Only ReserveType 2 rows are cast to StockReservationList and other types are
                // skipped; a type 2 row of another class would make the cast throw.
                if (m_arrReservations[iIndex].ReserveType == 2)
                {
                    if (m_arrReservations[iIndex].ProductId == m_arrReservations.Where(p => p.IsSelected == true).First().ProductId)
                    {
                        for (int j = 0; j < ((StockReservationList)m_arrReservations[iIndex]).StockList.Count; j++)
                        {
                            // When ToString is not overridden, it returns the full type name, so
                            // entries that are plain Reservations objects rather than the
                            // stock-list subclass are skipped here and never cast.
                            if (m_arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                            {
                                // If several lines in m_arrRes share the key, First takes only the
                                // earliest of them. A line with no match keeps its current
                                // quantities.
                                if ((((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => (p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].VoucherNo) && (p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].InvTagId) && (p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].FullFillTransId)).Count() > 0))
                                {
                                    decimal dReserveValue = ((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => (p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].VoucherNo) && (p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].InvTagId) && (p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].FullFillTransId)).First().ReserveQty;
                                    decimal dReleaseValue = ((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => (p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].VoucherNo) && (p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].InvTagId) && (p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].FullFillTransId)).First().ReleasedQty;
                                    ((StockReservationList)m_arrReservations[iIndex]).StockList[j].ReserveQty = dReserveValue;
                                    ((StockReservationList)m_arrReservations[iIndex]).StockList[j].ReleasedQty = dReleaseValue;
                                }

                            }
                        }
                    }
                }
            }
            // The new array has one entry per line of the selected reservation, in the same order,
            // so index k lines up with that StockList.
            StockReservationDetails[] arrStockReservations = new StockReservationDetails[((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList.Count];
            for (int k = 0; k < arrStockReservations.Length; k++)
            {
                arrStockReservations[k] = new StockReservationDetails();
                arrStockReservations[k].AvailableForReserveQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].AvailableForReserveQty;
                arrStockReservations[k].ActualAvailableQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].ActualAvailableQty;
                arrStockReservations[k].AvailablePhysicalQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].AvailablePhysicalQty;
                arrStockReservations[k].DocumentId = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].DocumentId;
                arrStockReservations[k].InvTagName = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].InvTagName;
                arrStockReservations[k].IsReserveOrRelease = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].IsReserveOrRelease;
                arrStockReservations[k].OrderedQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].OrderedQty;
                arrStockReservations[k].OrderReservedQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].OrderReservedQty;
                arrStockReservations[k].PhysicalQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].PhysicalQty;
                arrStockReservations[k].ReservedQty = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].ReservedQty;
                // These totals start at zero because the next loop accumulates into them:
                // ReserveQty gets the selected row's own quantities and AlreadyReserved gets those
                // of the other rows.
                arrStockReservations[k].ReserveQty = 0;
                arrStockReservations[k].AlreadyReserved = 0;
                arrStockReservations[k].VoucherNo = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].VoucherNo;
                arrStockReservations[k].InvTagId = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].InvTagId;
                arrStockReservations[k].FullFillTransId = ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList[k].FullFillTransId;
                arrStockReservations[k].BalanceQty = 0;
            }
            // Every line of every type 2 row for this product is compared with every new line.
            // Duplicate keys therefore add up, and a source line matching several new entries adds
            // to each of them.
            for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
            {
                if (m_arrReservations[iIndex].ReserveType == 2)
                {
                    if (m_arrReservations[iIndex].ProductId == m_arrReservations.Where(p => p.IsSelected == true).First().ProductId)
                    {
                        for (int j = 0; j < ((StockReservationList)m_arrReservations[iIndex]).StockList.Count; j++)
                        {
                            for (int k = 0; k < arrStockReservations.Length; k++)
                            {
                                // Quantities on other rows count as already reserved or released
                                // elsewhere, while the selected row's own quantities are summed
                                // back into ReserveQty and ReleasedQty.
                                if (!m_arrReservations[iIndex].IsSelected)
                                {
                                    if ((arrStockReservations[k].VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].VoucherNo) && (arrStockReservations[k].InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].InvTagId) && (arrStockReservations[k].FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].FullFillTransId))
                                    {
                                        arrStockReservations[k].AlreadyReserved = arrStockReservations[k].AlreadyReserved + ((StockReservationList)m_arrReservations[iIndex]).StockList[j].ReserveQty;
                                        arrStockReservations[k].AlreadyReleased = arrStockReservations[k].AlreadyReleased + ((StockReservationList)arrReservations[iIndex]).StockList[j].ReleasedQty;
                                    }
                                }
                                else
                                {

                                    if ((arrStockReservations[k].VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].VoucherNo) && (arrStockReservations[k].InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].InvTagId) && (arrStockReservations[k].FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[j].FullFillTransId))
                                    {
                                        arrStockReservations[k].ReserveQty = arrStockReservations[k].ReserveQty + ((StockReservationList)m_arrReservations[iIndex]).StockList[j].ReserveQty;
                                        arrStockReservations[k].ReleasedQty = arrStockReservations[k].ReleasedQty + ((StockReservationList)arrReservations[iIndex]).StockList[j].ReleasedQty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This is the selected row's own total reserve across all its lines, not the sum of
            // the other rows' AlreadyReserved.
            dAlreadyReserved = arrStockReservations.Sum(p => p.ReserveQty);
            for (int k = 0; k < arrStockReservations.Length; k++)
            {
                // Lines with a positive FullFillTransId balance against the ordered quantity, for
                // example Ordered 50 + Released 5 - OrderReserved 20 - AlreadyReserved 10 = 25.
                if (arrStockReservations[k].FullFillTransId > 0)
                {
                    arrStockReservations[k].BalanceQty = arrStockReservations[k].OrderedQty + arrStockReservations[k].ReleasedQty - arrStockReservations[k].OrderReservedQty - arrStockReservations[k].AlreadyReserved;
                }
                else
                {
                    // Other lines balance against physical stock, for example Physical 100 +
                    // Released 5 + AlreadyReleased 2 - Reserved 30 - AlreadyReserved 10 = 67. The
                    // finished array then replaces the selected row's StockList, which drops any
                    // earlier per-line values it held.
                    arrStockReservations[k].BalanceQty = arrStockReservations[k].PhysicalQty + arrStockReservations[k].ReleasedQty + arrStockReservations[k].AlreadyReleased - arrStockReservations[k].ReservedQty - arrStockReservations[k].AlreadyReserved;
                }
            }
            ((StockReservationList)m_arrReservations.Where(p => p.IsSelected == true).First()).StockList = arrStockReservations.ToList();
        }
    }
}
