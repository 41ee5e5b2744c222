
/*
 * Recomputes the batch-level and bin-level reservation rows for the product row selected in
 * grdProductDetails, and binds the rows that still have stock left to grdBatch or
 * grdBinReservation. Each method runs the same three passes. First it copies reserve and release
 * quantities from arrRes into the matching entries of arrReservations, where both arrays are read
 * at the same index. Then it builds fresh detail rows from the selected entry's list and adds up
 * the quantities of every ReserveType 3 entry for the same product. Both methods index
 * arrReservations by grdProductDetails.SelectedIndex, so the grid rows and that array must be in
 * the same order.
 */
using FControls;
using Focus.Common;
using Focus.Common.UI;
using Focus.CoreMasters.DataStructs;
using Focus.Export;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Synchronization.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;

using System;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;
using Transitionals;



namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndStockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FPopupWindow, IComponentConnector
    {
        #region wndStockReservation.xaml.cs

        /// <summary>
        /// Needs a selected product row whose entry in arrReservations is a BatchReservationList.
        /// With SelectedIndex at -1 the indexing throws, and with a different entry type the cast
        /// throws. The method replaces that entry's BatchList with recalculated rows, including
        /// rows with no balance left, and shows only the rows with a positive balance.
        /// </summary>
        private void AssignBatchReservedValue()
        {

            // First pass: copy ReserveQty and ReleasedQty from arrRes into arrReservations for
            // every batch-only reservation of the selected product. This includes the selected
            // entry itself, so the summing pass below reads the copied values.
            int iIndex = 0;
            while (iIndex < arrReservations.Length)
            {
                // Only ReserveType 3 entries reserved by batch alone, with bin and RMA off, are
                // touched. The product is compared with the grid's selected item, not with
                // arrReservations at the selected index.
                if (arrReservations[iIndex].ReserveType == 3
                    && arrReservations[iIndex].ReserveByBatch
                     && !arrReservations[iIndex].ReserveByBin
                     && !arrReservations[iIndex].ReserveByRMA
                     && arrReservations[iIndex].ProductId == ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).ProductId)
                {
                    // Each batch entry is looked up in arrRes[iIndex] by the key InvTagId,
                    // FullFillTransId and DocumentId. An entry with no match keeps its current
                    // quantities.
                    for (int jIndex = 0; jIndex < ((BatchReservationList)arrReservations[iIndex]).BatchList.Count; jIndex++)
                    {
                        // The ToString check skips arrRes entries whose text is the plain
                        // Reservations type name, because those have no BatchList to search. The
                        // Count() > 0 guard means the First() calls below always find an element.
                        if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations"
                                && ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].InvTagId
                                                                                                           && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].FullFillTransId
                                                                                                           && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].DocumentId).Count() > 0)
                        {

                            // If arrRes holds more than one entry with the same key, First() takes
                            // the earliest, so later duplicates never feed back.
                            decimal dReserve = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].DocumentId).First().ReserveQty;
                            decimal dRelease = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].DocumentId).First().ReleasedQty;
                            ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].ReserveQty = dReserve;
                            ((BatchReservationList)arrReservations[iIndex]).BatchList[jIndex].ReleasedQty = dRelease;
                        }
                    }
                }
                iIndex++;
            }

            // Second pass: one new detail object per entry in the selected reservation's
            // BatchList, in the same order. An empty BatchList gives an empty array and an empty
            // grid.
            BatchWiseReservationDetails[] arrReservationDetailsModified = new BatchWiseReservationDetails[((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList.Count];
            for (int jIndex = 0; jIndex < arrReservationDetailsModified.Length; jIndex++)
            {
                // Descriptive and stock fields are copied across, including ReservedQty. The
                // working quantities below start at zero and are rebuilt by the summing pass.
                arrReservationDetailsModified[jIndex] = new BatchWiseReservationDetails();
                arrReservationDetailsModified[jIndex].ActualAvailableQty = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].ActualAvailableQty;
                arrReservationDetailsModified[jIndex].AvailableForReserveQty = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].AvailableForReserveQty;
                arrReservationDetailsModified[jIndex].BatchId = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].BatchId;
                arrReservationDetailsModified[jIndex].BatchNo = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].BatchNo;
                arrReservationDetailsModified[jIndex].BatchQty = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].BatchQty;
                arrReservationDetailsModified[jIndex].DocumentId = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].DocumentId;
                arrReservationDetailsModified[jIndex].ExpDate = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].ExpDate;
                arrReservationDetailsModified[jIndex].FullFillTransId = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].FullFillTransId;
                arrReservationDetailsModified[jIndex].InvTagId = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].InvTagId;
                arrReservationDetailsModified[jIndex].InvTagName = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].InvTagName;
                arrReservationDetailsModified[jIndex].IsReserveOrRelease = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].IsReserveOrRelease;
                arrReservationDetailsModified[jIndex].MfgDate = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].MfgDate;
                arrReservationDetailsModified[jIndex].ReservedQty = ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList[jIndex].ReservedQty;
                // ReleasedQty and ReserveQty will hold this entry's own totals, and
                // AlreadyReserved and AlreadyReleased the totals of other entries for the same
                // product. BalanceQty is computed at the end.
                arrReservationDetailsModified[jIndex].ReleasedQty = 0;
                arrReservationDetailsModified[jIndex].ReserveQty = 0;
                arrReservationDetailsModified[jIndex].AlreadyReserved = 0;
                arrReservationDetailsModified[jIndex].AlreadyReleased = 0;
                arrReservationDetailsModified[jIndex].BalanceQty = 0;
            }

            // Third pass: for each batch-only ReserveType 3 entry of the same product, add each of
            // its batch quantities into every detail row with a matching key. This is a triple
            // loop over entries, their batches and the detail rows.
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if (arrReservations[i].ReserveType == 3
                    && arrReservations[i].ReserveByBatch
                     && !arrReservations[i].ReserveByBin
                     && !arrReservations[i].ReserveByRMA
                     && arrReservations[i].ProductId == ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).ProductId)
                {
                    for (int j = 0; j < ((BatchReservationList)arrReservations[i]).BatchList.Count; j++)
                    {
                        for (int k = 0; k < arrReservationDetailsModified.Length; k++)
                        {
                            // Other entries count against the same stock, so their quantities go
                            // into the Already totals. The selected entry's quantities go into its
                            // own ReserveQty and ReleasedQty.
                            if (i != this.grdProductDetails.SelectedIndex)
                            {
                                // Other entries are matched without DocumentId. A batch line from
                                // another document with the same InvTagId and FullFillTransId is
                                // still added, and one such line can add to several detail rows.
                                if (arrReservationDetailsModified[k].InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                         && arrReservationDetailsModified[k].FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId)
                                {
                                    arrReservationDetailsModified[k].AlreadyReserved = arrReservationDetailsModified[k].AlreadyReserved + ((BatchReservationList)arrReservations[i]).BatchList[j].ReserveQty;
                                    arrReservationDetailsModified[k].AlreadyReleased = arrReservationDetailsModified[k].AlreadyReleased + ((BatchReservationList)arrReservations[i]).BatchList[j].ReleasedQty;
                                }
                            }
                            else
                            {
                                // The selected entry also matches on DocumentId. Its own batch
                                // lines usually land on the detail row built from them, so
                                // ReserveQty ends up equal to the value copied in the first pass,
                                // summed over any rows with the same key.
                                if (arrReservationDetailsModified[k].InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                     && arrReservationDetailsModified[k].FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId
                                     && arrReservationDetailsModified[k].DocumentId == ((BatchReservationList)arrReservations[i]).BatchList[j].DocumentId)
                                {
                                    arrReservationDetailsModified[k].ReserveQty = arrReservationDetailsModified[k].ReserveQty + ((BatchReservationList)arrReservations[i]).BatchList[j].ReserveQty;
                                    arrReservationDetailsModified[k].ReleasedQty = arrReservationDetailsModified[k].ReleasedQty + ((BatchReservationList)arrReservations[i]).BatchList[j].ReleasedQty;
                                }
                            }
                        }

                    }
                }
            }
            // Fourth pass: a negative BatchQty is treated as zero before the balance is worked
            // out.
            for (int iIndexa = 0; iIndexa < arrReservationDetailsModified.Length; iIndexa++)
            {
                if (arrReservationDetailsModified[iIndexa].BatchQty < 0)
                {
                    arrReservationDetailsModified[iIndexa].BatchQty = 0;
                }
                // Example: BatchQty 10, ReleasedQty 2, AlreadyReleased 1, ReservedQty 4 and
                // AlreadyReserved 3 give 10 + 2 + 1 - 4 - 3 = 6. Releases add stock back, and
                // existing and other-entry reservations take it away. The balance uses
                // ReservedQty, which is copied from the source rows, not the ReserveQty summed
                // above.
                arrReservationDetailsModified[iIndexa].BalanceQty = arrReservationDetailsModified[iIndexa].BatchQty + arrReservationDetailsModified[iIndexa].ReleasedQty + arrReservationDetailsModified[iIndexa].AlreadyReleased - arrReservationDetailsModified[iIndexa].ReservedQty - arrReservationDetailsModified[iIndexa].AlreadyReserved;
            }

            ((BatchReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BatchList = arrReservationDetailsModified.ToList();
            // The unfiltered list was just stored back into arrReservations, so rows with zero or
            // negative balance stay in the data. Only the copy bound to the grid drops them.
            arrReservationDetailsModified = arrReservationDetailsModified.Where(P => P.BalanceQty > 0).ToArray();
            // The grid gets a separate filtered array, so edits made through grdBatch change the
            // same detail objects that the stored BatchList holds.
            this.grdBatch.ItemsSource = arrReservationDetailsModified;
        }
        /// <summary>
        /// Bin version of the batch method. It requires that the selected entry in arrReservations
        /// is a BinReservationList. Rows are keyed by BinId, SkidId, AllocStatusId, InvTagId, Flag,
        /// LotNo, FullFillTransId and DocumentId, and the result is bound to grdBinReservation.
        /// </summary>
        private void AssignBinReservedValue()
        {

            // First pass: copy ReserveQty and ReleasedQty from arrRes into arrReservations for
            // every bin-only ReserveType 3 entry of the selected product, including the selected
            // entry.
            int iIndex = 0;
            while (iIndex < arrReservations.Length)
            {
                // Selection requires bin on and batch and RMA off. The summing pass below uses a
                // looser filter.
                if (arrReservations[iIndex].ReserveType == 3
                    && !arrReservations[iIndex].ReserveByBatch
                     && arrReservations[iIndex].ReserveByBin
                     && !arrReservations[iIndex].ReserveByRMA
                     && arrReservations[iIndex].ProductId == ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).ProductId)
                {
                    // A bin line is updated only when arrRes[iIndex] has a line equal on all eight
                    // key fields. Otherwise its quantities stay as they are.
                    for (int jIndex = 0; jIndex < ((BinReservationList)arrReservations[iIndex]).BinList.Count; jIndex++)
                    {
                        // As in the batch method, arrRes entries whose ToString is the plain
                        // Reservations type name are skipped. The Count() > 0 test makes the
                        // First() lookups below safe from an empty sequence.
                        if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations"
                         && ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].BinId
                                                                           && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].SkidId
                                                                           && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].AllocStatusId
                                                                           && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].InvTagId
                                                                           && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].Flag
                                                                           && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].LotNo
                                                                           && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].FullFillTransId
                                                                           && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].DocumentId).Count() > 0)
                        {
                            // Same eight-field predicate as the guard, in a different order. With
                            // duplicate keys in arrRes, First() takes the earliest match for both
                            // quantities.
                            decimal dReserve = ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].BinId
                                                                                                  && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].SkidId
                                                                                                  && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].Flag
                                                                                                  && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].LotNo
                                                                                                  && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].AllocStatusId
                                                                                                   && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].InvTagId
                                                                                                   && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].FullFillTransId
                                                                                                   && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].DocumentId).First().ReserveQty;
                            // The release quantity is found by running the same filter a second
                            // time.
                            decimal dRelease = ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].BinId
                                                                                                     && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].SkidId
                                                                                                    && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].Flag
                                                                                                     && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].LotNo
                                                                                                     && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].AllocStatusId
                                                                                                   && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].InvTagId
                                                                                                   && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].FullFillTransId
                                                                                                   && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].DocumentId).First().ReleasedQty;

                            ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].ReserveQty = dReserve;
                            ((BinReservationList)arrReservations[iIndex]).BinList[jIndex].ReleasedQty = dRelease;
                        }
                    }
                }
                iIndex++;
            }
            // Second pass: one new detail row per line in the selected entry's BinList, in the
            // same order.
            BinReservationDetails[] arrReservationDetailsModified = new BinReservationDetails[((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList.Count];

            for (int jIndex = 0; jIndex < arrReservationDetailsModified.Length; jIndex++)
            {
                // Location, skid, flag, lot and allocation fields are copied so the keys below can
                // match. ReservedQty is copied too, and it is subtracted in the balance.
                arrReservationDetailsModified[jIndex] = new BinReservationDetails();
                arrReservationDetailsModified[jIndex].ActualAvailableQty = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].ActualAvailableQty;
                arrReservationDetailsModified[jIndex].AvailableBinQty = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].AvailableBinQty;
                arrReservationDetailsModified[jIndex].AvailableForReserveQty = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].AvailableForReserveQty;
                arrReservationDetailsModified[jIndex].BinId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].BinId;
                arrReservationDetailsModified[jIndex].BinQty = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].BinQty;
                arrReservationDetailsModified[jIndex].Bins = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].Bins;
                arrReservationDetailsModified[jIndex].FullFillTransId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].FullFillTransId;
                arrReservationDetailsModified[jIndex].DocumentId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].DocumentId;
                arrReservationDetailsModified[jIndex].InvTagId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].InvTagId;
                arrReservationDetailsModified[jIndex].InvTagName = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].InvTagName;
                arrReservationDetailsModified[jIndex].IsReserveOrRelease = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].IsReserveOrRelease;
                arrReservationDetailsModified[jIndex].ReservedQty = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].ReservedQty;
                arrReservationDetailsModified[jIndex].SkidId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].SkidId;
                arrReservationDetailsModified[jIndex].SkidNo = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].SkidNo;
                arrReservationDetailsModified[jIndex].Flag = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].Flag;
                arrReservationDetailsModified[jIndex].FlagStatus = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].FlagStatus;
                arrReservationDetailsModified[jIndex].LotNo = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].LotNo;
                arrReservationDetailsModified[jIndex].AllocStatusId = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].AllocStatusId;
                arrReservationDetailsModified[jIndex].AllocStatus = ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList[jIndex].AllocStatus;
                // The working quantities start at zero and are rebuilt by summing, so running this
                // method again does not double-count them.
                arrReservationDetailsModified[jIndex].ReleasedQty = 0;
                arrReservationDetailsModified[jIndex].ReserveQty = 0;
                arrReservationDetailsModified[jIndex].AlreadyReleased = 0;
                arrReservationDetailsModified[jIndex].AlreadyReserved = 0;
                arrReservationDetailsModified[jIndex].BalanceQty = 0;
            }
            // Third pass: add the bin quantities of each matching entry into every detail row with
            // the same key.
            for (int i = 0; i < arrReservations.Length; i++)
            {
                // This filter checks only ReserveType, ReserveByBin and the product. Unlike the
                // first pass, it does not test the batch and RMA flags before casting to
                // BinReservationList.
                if (arrReservations[i].ReserveType == 3
                    && arrReservations[i].ReserveByBin
                     && arrReservations[i].ProductId == ((Reservations)this.grdProductDetails.Items[this.grdProductDetails.SelectedIndex]).ProductId)
                {

                    for (int j = 0; j < ((BinReservationList)arrReservations[i]).BinList.Count; j++)
                    {
                        for (int k = 0; k < arrReservationDetailsModified.Length; k++)
                        {

                            // Entries other than the selected one count as already reserved or
                            // released against the same bin stock. The selected entry feeds its
                            // own ReserveQty and ReleasedQty.
                            if (i != this.grdProductDetails.SelectedIndex)
                            {
                                // For other entries the match uses seven fields, leaving out
                                // DocumentId. Lines from other documents at the same bin, skid,
                                // lot, flag, allocation status, tag and fulfilment id are
                                // therefore added.
                                if (arrReservationDetailsModified[k].BinId == ((BinReservationList)arrReservations[i]).BinList[j].BinId
                                         && arrReservationDetailsModified[k].AllocStatusId == ((BinReservationList)arrReservations[i]).BinList[j].AllocStatusId
                                         && arrReservationDetailsModified[k].SkidId == ((BinReservationList)arrReservations[i]).BinList[j].SkidId
                                         && arrReservationDetailsModified[k].Flag == ((BinReservationList)arrReservations[i]).BinList[j].Flag
                                         && arrReservationDetailsModified[k].LotNo == ((BinReservationList)arrReservations[i]).BinList[j].LotNo
                                         && arrReservationDetailsModified[k].InvTagId == ((BinReservationList)arrReservations[i]).BinList[j].InvTagId
                                         && arrReservationDetailsModified[k].FullFillTransId == ((BinReservationList)arrReservations[i]).BinList[j].FullFillTransId
                                         )
                                {
                                    arrReservationDetailsModified[k].AlreadyReserved = arrReservationDetailsModified[k].AlreadyReserved + ((BinReservationList)arrReservations[i]).BinList[j].ReserveQty;
                                    arrReservationDetailsModified[k].AlreadyReleased = arrReservationDetailsModified[k].AlreadyReleased + ((BinReservationList)arrReservations[i]).BinList[j].ReleasedQty;
                                }
                            }
                            else
                            {
                                // For the selected entry, DocumentId is part of the key too, so
                                // only its own bin lines add to ReserveQty and ReleasedQty.
                                if (arrReservationDetailsModified[k].BinId == ((BinReservationList)arrReservations[i]).BinList[j].BinId
                                                 && arrReservationDetailsModified[k].AllocStatusId == ((BinReservationList)arrReservations[i]).BinList[j].AllocStatusId
                                                 && arrReservationDetailsModified[k].SkidId == ((BinReservationList)arrReservations[i]).BinList[j].SkidId
                                         && arrReservationDetailsModified[k].Flag == ((BinReservationList)arrReservations[i]).BinList[j].Flag
                                         && arrReservationDetailsModified[k].LotNo == ((BinReservationList)arrReservations[i]).BinList[j].LotNo
                                         && arrReservationDetailsModified[k].InvTagId == ((BinReservationList)arrReservations[i]).BinList[j].InvTagId
                                         && arrReservationDetailsModified[k].FullFillTransId == ((BinReservationList)arrReservations[i]).BinList[j].FullFillTransId
                                         && arrReservationDetailsModified[k].DocumentId == ((BinReservationList)arrReservations[i]).BinList[j].DocumentId)
                                {
                                    arrReservationDetailsModified[k].ReserveQty = arrReservationDetailsModified[k].ReserveQty + ((BinReservationList)arrReservations[i]).BinList[j].ReserveQty;
                                    arrReservationDetailsModified[k].ReleasedQty = arrReservationDetailsModified[k].ReleasedQty + ((BinReservationList)arrReservations[i]).BinList[j].ReleasedQty;
                                }
                            }
                        }

                    }
                }
            }
            // Fourth pass: work out the balance for each bin row. Unlike the batch method, a
            // negative BinQty is not clamped to zero first.
            for (int iIndexa = 0; iIndexa < arrReservationDetailsModified.Length; iIndexa++)
            {
                // Example: BinQty 8, ReleasedQty 0, AlreadyReleased 2, ReservedQty 5 and
                // AlreadyReserved 1 give 8 + 0 + 2 - 5 - 1 = 4, so the row is shown. A result of 0
                // or less hides it.
                arrReservationDetailsModified[iIndexa].BalanceQty = arrReservationDetailsModified[iIndexa].BinQty + arrReservationDetailsModified[iIndexa].ReleasedQty + arrReservationDetailsModified[iIndexa].AlreadyReleased - arrReservationDetailsModified[iIndexa].ReservedQty - arrReservationDetailsModified[iIndexa].AlreadyReserved;
            }
            ((BinReservationList)arrReservations[this.grdProductDetails.SelectedIndex]).BinList = arrReservationDetailsModified.ToList();
            // The full list, including rows with no balance left, has already been written back to
            // the selected entry. Only rows with BalanceQty above zero reach the grid.
            arrReservationDetailsModified = arrReservationDetailsModified.Where(P => P.BalanceQty > 0).ToArray();
            // The grid is bound to the filtered array, whose elements are the same objects now
            // held in the stored BinList.
            this.grdBinReservation.ItemsSource = arrReservationDetailsModified;
        }
        #endregion
    }
}
