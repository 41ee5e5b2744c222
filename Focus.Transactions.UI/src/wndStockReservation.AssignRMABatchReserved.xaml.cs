/*
 * Rebuilds the RMA-wise reservation grid for the product row selected in grdProductDetails,
 * covering reserve lines made by batch and RMA but not by bin. It first restores Selected flags
 * from arrRes into arrReservations, then copies the selected line's RMA list into new
 * RMAWiseReservationDetails rows. Rows ticked under other matching lines are marked
 * AlreadySelected, and each row gets a balance. The rebuilt list replaces the selected line's
 * RMAList, and the grid shows only rows with a positive balance that no other line has taken.
 * grdProductDetails.SelectedIndex is used directly as an index into arrReservations, and arrRes is
 * read at the same index as arrReservations, so all three must list reservations in the same
 * order.
 */
using Focus.Transactions.DataStructs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndStockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FControls.FPopupWindow
    {
        #region Member Functions
        
        /// <summary>
        /// Expects a row to be selected in grdProductDetails, since its SelectedIndex is used both
        /// for the grid's Items and for arrReservations.
        /// </summary>
        private void AssignRMABatchReservedValue()
        {
            int iReserveIndex = 0, iRMAIndex = 0, iRMAReserveIndex = 0;
            bool bSelected = false;
            RMAWiseReservationDetails[] arrData;
            // First pass: it restores each RMA entry's Selected flag from arrRes. Only
            // reserve-type, batch, non-bin, RMA lines for the selected product take part, and the
            // third pass uses the same filter.
            for (iReserveIndex = 0; iReserveIndex < arrReservations.Length; iReserveIndex++)
            {
                if (arrReservations[iReserveIndex].ReserveType == StockReservation.Reserve &&
                    arrReservations[iReserveIndex].ReserveByBatch && !arrReservations[iReserveIndex].ReserveByBin &&
                    arrReservations[iReserveIndex].ReserveByRMA && arrReservations[iReserveIndex].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId)
                {
                    for (iRMAIndex = 0; iRMAIndex < ((RMAReservationList)arrReservations[iReserveIndex]).RMAList.Count; iRMAIndex++)
                    {
                        // Entries in arrRes whose ToString gives the plain Reservations type name
                        // are skipped before the cast. A match needs RMANo, InvTagId,
                        // FullFillTransId and DocumentId all equal, and the first match's flag is
                        // copied. Entries with no match keep their current flag.
                        if (arrRes[iReserveIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && ((RMAReservationList)arrRes[iReserveIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].RMANo && p.InvTagId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].InvTagId && p.FullFillTransId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].FullFillTransId && p.DocumentId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].DocumentId).Count() > 0)
                        {
                            bSelected = ((RMAReservationList)arrRes[iReserveIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].RMANo && p.InvTagId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].InvTagId && p.FullFillTransId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].FullFillTransId && p.DocumentId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].DocumentId).First().Selected;
                            ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAIndex].Selected = bSelected;
                        }
                    }
                }
            }

            // Makes one new row per RMA entry of the selected line and copies the values field by
            // field, so the rows the grid shows are separate objects from the stored entries.
            arrData = new RMAWiseReservationDetails[((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList.Count];
            for (iRMAIndex = 0; iRMAIndex < arrData.Length; iRMAIndex++)
            {
                arrData[iRMAIndex] = new RMAWiseReservationDetails();
                arrData[iRMAIndex].FullFillTransId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].FullFillTransId;
                arrData[iRMAIndex].InvTagId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].InvTagId;
                arrData[iRMAIndex].InvTagName = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].InvTagName;
                arrData[iRMAIndex].IsReserveOrRelease = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].IsReserveOrRelease;
                arrData[iRMAIndex].RMAId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].RMAId;
                arrData[iRMAIndex].RMANo = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].RMANo;
                arrData[iRMAIndex].ReleasedQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].ReleasedQty;
                arrData[iRMAIndex].ReservedQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].ReservedQty;
                arrData[iRMAIndex].RMAQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[iRMAIndex].RMAQty;
                // Selected starts false here and is set from the selected line's own entries in
                // the next pass.
                arrData[iRMAIndex].Selected = false;
            }

            // Third pass: it compares every entry of each matching line against every row of
            // arrData.
            for (iReserveIndex = 0; iReserveIndex < arrReservations.Length; iReserveIndex++)
            {
                if (arrReservations[iReserveIndex].ReserveType == StockReservation.Reserve &&
                    arrReservations[iReserveIndex].ReserveByBatch && !arrReservations[iReserveIndex].ReserveByBin &&
                    arrReservations[iReserveIndex].ReserveByRMA && arrReservations[iReserveIndex].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId)
                {
                    for (iRMAReserveIndex = 0; iRMAReserveIndex < ((RMAReservationList)arrReservations[iReserveIndex]).RMAList.Count; iRMAReserveIndex++)
                    {
                        for (iRMAIndex = 0; iRMAIndex < arrData.Length; iRMAIndex++)
                        {
                            // For any other line, a matching entry that is selected marks the row
                            // AlreadySelected. The OR keeps the flag true once any line has set
                            // it. This match compares RMANo, InvTagId and FullFillTransId but not
                            // DocumentId.
                            if (iReserveIndex != grdProductDetails.SelectedIndex)
                            {
                                if (arrData[iRMAIndex].RMANo == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].RMANo && arrData[iRMAIndex].InvTagId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].InvTagId && arrData[iRMAIndex].FullFillTransId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].FullFillTransId)
                                {
                                    arrData[iRMAIndex].AlreadySelected = arrData[iRMAIndex].AlreadySelected || ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].Selected;
                                }
                            }
                            else if (arrData[iRMAIndex].RMANo == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].RMANo && arrData[iRMAIndex].InvTagId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].InvTagId && arrData[iRMAIndex].FullFillTransId == ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].FullFillTransId)
                            {
                                // For the selected line itself, the entry's own flag becomes the
                                // row's Selected.
                                arrData[iRMAIndex].Selected = ((RMAReservationList)arrReservations[iReserveIndex]).RMAList[iRMAReserveIndex].Selected;
                            }
                        }
                    }
                }
            }

            for (iRMAIndex = 0; iRMAIndex < arrData.Length; iRMAIndex++)
            {
                if (arrData[iRMAIndex].RMAQty < 0) arrData[iRMAIndex].RMAQty = 0;
                // Convert.ToInt16 turns true into 1 and false into 0, so each flag moves the
                // balance by one unit. Example: RMAQty 5, ReleasedQty 1, ReservedQty 3, Selected
                // true and AlreadySelected false give 5 + 1 - 3 + 1 - 0 = 4. A negative RMAQty
                // counts as 0.
                arrData[iRMAIndex].BalanceQty = arrData[iRMAIndex].RMAQty + arrData[iRMAIndex].ReleasedQty - arrData[iRMAIndex].ReservedQty + Convert.ToInt16(arrData[iRMAIndex].Selected) - Convert.ToInt16(arrData[iRMAIndex].AlreadySelected);
            }

            ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList = arrData.ToList();
            // The full list, including rows with zero balance and rows already selected elsewhere,
            // has been stored back before this filter. The model keeps every row while the grid
            // gets a subset.
            arrData = arrData.Where(P => P.BalanceQty > 0).ToArray();

            // Rows marked AlreadySelected are left out, so an entry ticked under another
            // reservation line is not offered in this grid.
            grdRMAWiseReservation.ItemsSource = arrData.Where(p => p.AlreadySelected == false).ToArray();
        }
        #endregion Member Functions
    }
}
