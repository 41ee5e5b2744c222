/*
 * Splits the one reservation row the user has selected into separate reservation entries, one per
 * inventory tag, so each tag's reserved rows can be handled on their own. The method looks at the
 * selected row's ReserveType and its ReserveByBin, ReserveByBatch and ReserveByRMA flags to pick a
 * detail list: stock, batch, bin or RMA. It keeps only the rows that carry a reservation and
 * collects their distinct InvTagId values. It then builds one typed entry per tag in the
 * arrSplittedResStock field, copies header values and fresh detail objects into it, and totals its
 * quantity. Finally it publishes the result through StockReservationDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Focus.Common;
using FocusWpfControls;
using RD = Focus.RD.DataStructs;
using MsD = Focus.Masters.DataStructs;
using TSS = Focus.TranSettings.DataStructs;
using TRS = Focus.Transactions.DataStructs;
using _SecDS = Focus.Security.DataStructs;
using _M = Focus.Masters.DataStructs;
using FControls;
using Focus.Masters.UI;
using System.Windows.Controls.Primitives;
using Focus.Transactions.DataStructs;
using StockReserveType = Focus.Common.DataStructs.ReserveType;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for StockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FPopupWindow
    {
        /// <summary>
        /// Works in two passes that must stay in step. The first pass picks the source rows and the
        /// distinct tag list and sizes arrSplittedResStock. The second pass fills one entry per
        /// tag, using the same branch conditions, so each typed source array filled in the first
        /// pass is the one read in the second. Every lookup of the selected row uses First(), so it
        /// throws InvalidOperationException when no row in arrReservations has IsSelected set.
        /// </summary>
        private void SplittedReservedStock()
        {
            // Each typed source array below stays null unless its branch runs. Only the array that
            // matches the selected row's type and flags is read later, so the others being null
            // does no harm.
            StockReservationDetails[] arrStockReservations = null;
            BatchWiseReservationDetails[] arrBatchReservations = null;
            BinReservationDetails[] arrBinReservations = null;
            BatchWiseReservationDetails[] arrBatchWiseReservations = null;
            RMAWiseReservationDetails[] arrRMAReservations = null;
            // Distinct inventory tag ids of the kept rows; it also serves as the signal that a
            // known combination was matched, because it stays null for any other case.
            int[] arrInvTag = null;

            // Plain stock reservation: the rows come from StockList, and a row counts only when
            // its ReserveQty is above zero.
            if (arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)StockReserveType.Stock)
            {
                // Example: StockList rows with (InvTagId, ReserveQty) of (5,2), (5,3), (7,4) and
                // (9,0) keep the first three, so Actual is 2 and arrInvTag holds 5 and 7.
                var Actual = ((StockReservationList)(arrReservations.Where(p => p.IsSelected).First())).StockList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().Count();
                arrInvTag = ((StockReservationList)(arrReservations.Where(p => p.IsSelected).First())).StockList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                // The field is replaced with a new array that has one slot per distinct tag, and
                // every slot starts out null. Index i of this array pairs with arrInvTag[i] in the
                // second pass.
                arrSplittedResStock = new Reservations[Actual];
                // Keeps the filtered rows themselves, and not only their tags. The second pass
                // groups these rows by tag to fill each split entry.
                arrStockReservations = ((StockReservationList)(arrReservations.Where(p => p.IsSelected).First())).StockList.Where(p => p.ReserveQty > 0).ToArray();
            }
            else if (arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)StockReserveType.Batch)
            {
                // Batch-type reservations branch further on the bin, batch and RMA flags, and each
                // combination reads a different list type from the selected row.
                if (arrReservations.Where(p => p.IsSelected).First().ReserveByBin == true)
                {
                    if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == true)
                    {
                        // With bin, batch and RMA all set, no rows are collected, so arrInvTag
                        // stays null and the method returns at the null check below without
                        // touching arrSplittedResStock.
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == true)
                        {
                            // do nothing
                        }
                        else
                        {
                            // Bin and batch without RMA: the selected row is cast to
                            // BatchReservationList, and its BatchList rows with a positive
                            // ReserveQty go into arrBatchWiseReservations, which is kept apart
                            // from the non-bin batch array.
                            var Actual = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                            arrSplittedResStock = new Reservations[Actual];
                            arrBatchWiseReservations = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray();
                        }
                    }
                    else
                    {
                        // Bin without batch follows the same pattern: RMA set gives no rows, and
                        // otherwise the bin list is used.
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == true)
                        {
                            // do nothing
                        }
                        else
                        {
                            // Bin only: the selected row is cast to BinReservationList, and its
                            // BinList rows with a positive ReserveQty are kept.
                            var Actual = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                            arrSplittedResStock = new Reservations[Actual];
                            arrBinReservations = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList.Where(p => p.ReserveQty > 0).ToArray();
                        }
                    }
                }
                else
                {
                    if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == true)
                    {
                        // No bin, batch set and RMA set: the selected row is treated as an
                        // RMAReservationList.
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == true)
                        {
                            // RMA rows are filtered on their Selected flag and not on a quantity,
                            // so an RMA row takes part only if it was ticked.
                            var Actual = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray().Select(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                            arrSplittedResStock = new Reservations[Actual];
                            arrRMAReservations = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray();
                        }
                        else
                        {
                            // No bin, batch set and no RMA: BatchList rows with a positive
                            // ReserveQty go into arrBatchReservations, which the second pass reads
                            // for this case only.
                            var Actual = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                            arrSplittedResStock = new Reservations[Actual];
                            arrBatchReservations = ((BatchReservationList)(arrReservations.Where(p => p.IsSelected).First())).BatchList.Where(p => p.ReserveQty > 0).ToArray();
                        }
                    }
                    else
                    {
                        // With neither bin nor batch set, the row is handled as RMA whatever its
                        // ReserveByRMA flag says, and the ticked RMA rows are used.
                        var Actual = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray().Select(i => i.InvTagId).Distinct().Count();
                        arrInvTag = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray().Select(i => i.InvTagId).Distinct().ToArray();

                        arrSplittedResStock = new Reservations[Actual];
                        arrRMAReservations = ((RMAReservationList)(arrReservations.Where(p => p.IsSelected).First())).RMAList.Where(p => p.Selected).ToArray();
                    }
                }
            }

            // A null tag list means the type or flags matched none of the handled combinations.
            // The method then leaves arrSplittedResStock and StockReservationDetails as they were.
            // An empty tag list is a different case: it does not return here, and it publishes an
            // empty array.
            if (arrInvTag == null)
                return;

            // One iteration per distinct tag. The branch tests are repeated on each pass, and they
            // give the same answer every time, because the selected row does not change during the
            // loop.
            for (int i = 0; i < arrInvTag.Length; i++)
            {
                // The stock branch copies only the product, unit, type and tag header fields. It
                // does not copy the bin, batch or RMA flags.
                if (arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)StockReserveType.Stock)
                {
                    // The concrete subtype has to match the list type the selected row used,
                    // because the later casts to StockReservationList depend on it.
                    arrSplittedResStock[i] = new StockReservationList();

                    #region {FillProperties}

                    // Header values are copied from the selected row, so every split entry shows
                    // the same product and unit. Only the tag, the detail list and the quantity
                    // differ between entries.
                    arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                    arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                    arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                    arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                    arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                    // This sets the tag that the entry stands for, which is taken from the same
                    // index in the distinct tag list.
                    arrSplittedResStock[i].InvTagId = arrInvTag[i];

                    ((StockReservationList)(arrSplittedResStock[i])).StockList = new List<StockReservationDetails>();

                    // This picks only the kept rows whose tag matches this entry. In the example,
                    // tag 5 gets the rows with ReserveQty 2 and 3.
                    StockReservationDetails[] obgInfo = arrStockReservations.Where(p => p.InvTagId ==
                        arrInvTag[i]).ToArray();

                    // Each source row is copied field by field into a new StockReservationDetails
                    // object. The split entry therefore holds its own detail objects, separate
                    // from the ones in the selected row's list.
                    for (int j = 0; j < obgInfo.Length; j++)
                    {
                        StockReservationDetails obj = new StockReservationDetails();
                        obj.ActualAvailableQty = obgInfo[j].ActualAvailableQty;
                        obj.AlreadyReleased = obgInfo[j].AlreadyReleased;
                        obj.AlreadyReserved = obgInfo[j].AlreadyReserved;
                        obj.AvailableForReserveQty = obgInfo[j].AvailableForReserveQty;
                        obj.AvailablePhysicalQty = obgInfo[j].AvailablePhysicalQty;
                        obj.BalanceQty = obgInfo[j].BalanceQty;
                        obj.DocumentId = obgInfo[j].DocumentId;
                        obj.FullFillTransId = obgInfo[j].FullFillTransId;
                        obj.InvTagId = obgInfo[j].InvTagId;
                        obj.InvTagName = obgInfo[j].InvTagName;
                        obj.IsReserveOrRelease = obgInfo[j].IsReserveOrRelease;
                        obj.OrderedQty = obgInfo[j].OrderedQty;
                        obj.OrderReservedQty = obgInfo[j].OrderReservedQty;
                        obj.PhysicalQty = obgInfo[j].PhysicalQty;
                        obj.ReservedQty = obgInfo[j].ReservedQty;
                        obj.ReleasedQty = obgInfo[j].ReleasedQty;
                        if (arrSplittedResStock[i].InvTagId == obgInfo[j].InvTagId)
                            obj.ReserveQty = obgInfo[j].ReserveQty;
                        else
                            obj.ReserveQty = 0.0M;
                        obj.VoucherNo = obgInfo[j].VoucherNo;

                        ((StockReservationList)(arrSplittedResStock[i])).StockList.Add(obj);

                        // The entry's Quantity grows by each copied row's ReserveQty. In the
                        // example, the entry for tag 5 gains 2 + 3 = 5, and the entry for tag 7
                        // gains 4.
                        arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + obgInfo[j].ReserveQty;
                    }

                    #endregion
                }
                else if (arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)StockReserveType.Batch)
                {
                    // The nested checks here mirror the first pass. A combination that produced no
                    // rows there has already returned, so it cannot reach this point.
                    if (arrReservations.Where(p => p.IsSelected).First().ReserveByBin == true)
                    {
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == true)
                        {
                            if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == false)
                            {
                                // Bin and batch without RMA: the entry is a BatchReservationList,
                                // and it is filled from arrBatchWiseReservations.
                                arrSplittedResStock[i] = new BatchReservationList();

                                #region {FillProperties}

                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                                arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                                // Unlike the stock branch, this one also copies the three reserve
                                // flags, so the split entry keeps the same batch, bin and RMA mode
                                // as its source.
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;
                                // BatchNo, Bins and AllocStatusId are copied only in the two bin
                                // branches. The non-bin batch and RMA entries leave these values
                                // unset.
                                arrSplittedResStock[i].BatchNo = arrReservations.Where(p => p.IsSelected).First().BatchNo;
                                arrSplittedResStock[i].Bins = arrReservations.Where(p => p.IsSelected).First().Bins;
                                arrSplittedResStock[i].AllocStatusId = arrReservations.Where(p => p.IsSelected).First().AllocStatusId;
                                arrSplittedResStock[i].InvTagId = arrInvTag[i];

                                ((BatchReservationList)(arrSplittedResStock[i])).BatchList = new List<BatchWiseReservationDetails>();

                                // Rows are grouped by tag from the array filled in the bin and
                                // batch branch of the first pass.
                                BatchWiseReservationDetails[] obgBatchInfo = arrBatchWiseReservations.Where(p => p.InvTagId == arrInvTag[i]).ToArray();

                                // These copies carry bin, skid and allocation-status fields along
                                // with the batch data. They do not copy BatchQty or DocumentId,
                                // which the non-bin batch branch does copy.
                                for (int j = 0; j < obgBatchInfo.Length; j++)
                                {
                                    BatchWiseReservationDetails obj = new BatchWiseReservationDetails();
                                    obj.ActualAvailableQty = obgBatchInfo[j].ActualAvailableQty;
                                    obj.AlreadyReleased = obgBatchInfo[j].AlreadyReleased;
                                    obj.AlreadyReserved = obgBatchInfo[j].AlreadyReserved;
                                    obj.AvailableForReserveQty = obgBatchInfo[j].AvailableForReserveQty;
                                    obj.BalanceQty = obgBatchInfo[j].BalanceQty;
                                    obj.BinId = obgBatchInfo[j].BinId;
                                    obj.Bins = obgBatchInfo[j].Bins;
                                    obj.BatchId = obgBatchInfo[j].BatchId;
                                    obj.BatchNo = obgBatchInfo[j].BatchNo;
                                    obj.ExpDate = obgBatchInfo[j].ExpDate;
                                    obj.InvTagId = obgBatchInfo[j].InvTagId;
                                    obj.InvTagName = obgBatchInfo[j].InvTagName;
                                    obj.IsReserveOrRelease = obgBatchInfo[j].IsReserveOrRelease;
                                    obj.MfgDate = obgBatchInfo[j].MfgDate;
                                    obj.ReleasedQty = obgBatchInfo[j].ReleasedQty;
                                    obj.ReservedQty = obgBatchInfo[j].ReservedQty;
                                    // ReserveQty is copied as it stands. All these rows already
                                    // passed the ReserveQty > 0 filter, so each one adds a
                                    // positive amount to Quantity.
                                    obj.ReserveQty = obgBatchInfo[j].ReserveQty;
                                    obj.FullFillTransId = obgBatchInfo[j].FullFillTransId;
                                    obj.SkidId = obgBatchInfo[j].SkidId;
                                    obj.SkidNo = obgBatchInfo[j].SkidNo;
                                    obj.AllocStatusId = obgBatchInfo[j].AllocStatusId;
                                    obj.AllocStatus = obgBatchInfo[j].AllocStatus;


                                    ((BatchReservationList)(arrSplittedResStock[i])).BatchList.Add(obj);

                                    // The batch-level quantities for this tag are added together
                                    // into the entry's Quantity.
                                    arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + obgBatchInfo[j].ReserveQty;
                                }
                                #endregion
                            }
                            else
                            {
                                // do nothing
                            }
                        }
                        else
                        {
                            // Bin without batch: this branch is reached only when ReserveByRMA is
                            // false, because the first pass returns otherwise. The entry is a
                            // BinReservationList.
                            arrSplittedResStock[i] = new BinReservationList();

                            #region {FillProperties}

                            arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                            arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                            arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                            arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                            arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                            arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                            arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                            arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;
                            arrSplittedResStock[i].BatchNo = arrReservations.Where(p => p.IsSelected).First().BatchNo;
                            arrSplittedResStock[i].Bins = arrReservations.Where(p => p.IsSelected).First().Bins;
                            arrSplittedResStock[i].AllocStatusId = arrReservations.Where(p => p.IsSelected).First().AllocStatusId;
                            arrSplittedResStock[i].InvTagId = arrInvTag[i];

                            ((BinReservationList)(arrSplittedResStock[i])).BinList = new List<BinReservationDetails>();

                            // Rows are grouped by tag from arrBinReservations, which was filled in
                            // the bin-only branch of the first pass.
                            BinReservationDetails[] obgBinInfo = arrBinReservations.Where(p => p.InvTagId == arrInvTag[i]).ToArray();

                            for (int j = 0; j < obgBinInfo.Length; j++)
                            {
                                BinReservationDetails obj = new BinReservationDetails();
                                obj.ActualAvailableQty = obgBinInfo[j].ActualAvailableQty;
                                obj.AlreadyReleased = obgBinInfo[j].AlreadyReleased;
                                obj.AlreadyReserved = obgBinInfo[j].AlreadyReserved;
                                // Bin copies also carry AvailableBinQty, BinQty and DocumentId,
                                // which are specific to bin rows.
                                obj.AvailableBinQty = obgBinInfo[j].AvailableBinQty;
                                obj.AvailableForReserveQty = obgBinInfo[j].AvailableForReserveQty;
                                obj.BalanceQty = obgBinInfo[j].BalanceQty;
                                obj.BinId = obgBinInfo[j].BinId;
                                obj.Bins = obgBinInfo[j].Bins;
                                obj.BinQty = obgBinInfo[j].BinQty;
                                obj.DocumentId = obgBinInfo[j].DocumentId;
                                obj.FullFillTransId = obgBinInfo[j].FullFillTransId;
                                obj.InvTagId = obgBinInfo[j].InvTagId;
                                obj.InvTagName = obgBinInfo[j].InvTagName;
                                obj.IsReserveOrRelease = obgBinInfo[j].IsReserveOrRelease;
                                obj.ReleasedQty = obgBinInfo[j].ReleasedQty;
                                obj.ReservedQty = obgBinInfo[j].ReservedQty;
                                obj.ReserveQty = obgBinInfo[j].ReserveQty;
                                obj.SkidId = obgBinInfo[j].SkidId;
                                obj.SkidNo = obgBinInfo[j].SkidNo;
                                obj.AllocStatusId = obgBinInfo[j].AllocStatusId;
                                obj.AllocStatus = obgBinInfo[j].AllocStatus;

                                ((BinReservationList)(arrSplittedResStock[i])).BinList.Add(obj);

                                // The entry's total is the sum of ReserveQty over this tag's bin
                                // rows.
                                arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + obgBinInfo[j].ReserveQty;
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Without bin, the batch flag again decides between RMA and plain batch,
                        // just as it did in the first pass.
                        if (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == true)
                        {
                            if (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == true)
                            {
                                // Batch with RMA and no bin: the entry is an RMAReservationList.
                                // Only the product header and the three flags are copied, with no
                                // batch number or bins.
                                arrSplittedResStock[i] = new RMAReservationList();

                                #region {FillProperties}

                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                                arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;

                                arrSplittedResStock[i].InvTagId = arrInvTag[i];

                                ((RMAReservationList)(arrSplittedResStock[i])).RMAList = new List<RMAWiseReservationDetails>();
                                // The ticked RMA rows kept in the first pass are grouped by this
                                // entry's tag.
                                RMAWiseReservationDetails[] obgRMAInfo = arrRMAReservations.Where(p => p.InvTagId == arrInvTag[i]).ToArray();

                                for (int j = 0; j < obgRMAInfo.Length; j++)
                                {
                                    RMAWiseReservationDetails obj = new RMAWiseReservationDetails();
                                    obj.InvTagName = obgRMAInfo[j].InvTagName;
                                    obj.RMAId = obgRMAInfo[j].RMAId;
                                    obj.RMANo = obgRMAInfo[j].RMANo;
                                    // Each copy carries only the RMA identity, its tag, the
                                    // Selected flag and the fulfil transaction id. There are no
                                    // quantity fields to copy.
                                    obj.Selected = obgRMAInfo[j].Selected;
                                    obj.InvTagId = obgRMAInfo[j].InvTagId;
                                    obj.FullFillTransId = obgRMAInfo[j].FullFillTransId;

                                    ((RMAReservationList)(arrSplittedResStock[i])).RMAList.Add(obj);

                                }
                                // For RMA entries, Quantity is set to the number of matching rows
                                // instead of a sum. For example, three ticked RMA rows for a tag
                                // give a Quantity of 3.
                                arrSplittedResStock[i].Quantity = Convert.ToDecimal(obgRMAInfo.Length);
                                #endregion
                            }
                            else
                            {
                                // Plain batch without bin or RMA: the entry is a
                                // BatchReservationList, and it is filled from
                                // arrBatchReservations.
                                arrSplittedResStock[i] = new BatchReservationList();

                                #region {FillProperties}

                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                                arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;


                                arrSplittedResStock[i].InvTagId = arrInvTag[i];

                                ((BatchReservationList)(arrSplittedResStock[i])).BatchList = new List<BatchWiseReservationDetails>();

                                // This reads the non-bin batch array. arrBatchWiseReservations
                                // would be null in this case, because the first pass filled only
                                // arrBatchReservations.
                                BatchWiseReservationDetails[] obgBatchInfo = arrBatchReservations.Where(p => p.InvTagId == arrInvTag[i]).ToArray();

                                for (int j = 0; j < obgBatchInfo.Length; j++)
                                {
                                    BatchWiseReservationDetails obj = new BatchWiseReservationDetails();
                                    obj.ActualAvailableQty = obgBatchInfo[j].ActualAvailableQty;
                                    obj.AlreadyReleased = obgBatchInfo[j].AlreadyReleased;
                                    obj.AlreadyReserved = obgBatchInfo[j].AlreadyReserved;
                                    obj.AvailableForReserveQty = obgBatchInfo[j].AvailableForReserveQty;
                                    obj.BalanceQty = obgBatchInfo[j].BalanceQty;
                                    obj.BatchId = obgBatchInfo[j].BatchId;
                                    obj.BatchNo = obgBatchInfo[j].BatchNo;
                                    // These copies include BatchQty and DocumentId but no bin,
                                    // skid or allocation fields, which is the reverse of the bin
                                    // and batch branch.
                                    obj.BatchQty = obgBatchInfo[j].BatchQty;
                                    obj.DocumentId = obgBatchInfo[j].DocumentId;
                                    obj.ExpDate = obgBatchInfo[j].ExpDate;
                                    obj.FullFillTransId = obgBatchInfo[j].FullFillTransId;
                                    obj.InvTagId = obgBatchInfo[j].InvTagId;
                                    obj.InvTagName = obgBatchInfo[j].InvTagName;
                                    obj.IsReserveOrRelease = obgBatchInfo[j].IsReserveOrRelease;
                                    obj.MfgDate = obgBatchInfo[j].MfgDate;
                                    obj.ReleasedQty = obgBatchInfo[j].ReleasedQty;
                                    obj.ReservedQty = obgBatchInfo[j].ReservedQty;
                                    obj.ReserveQty = obgBatchInfo[j].ReserveQty;
                                    ((BatchReservationList)(arrSplittedResStock[i])).BatchList.Add(obj);

                                    // The entry's total is the sum of ReserveQty over this tag's
                                    // batch rows.
                                    arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + obgBatchInfo[j].ReserveQty;
                                }

                                #endregion
                            }
                        }
                        else
                        {
                            // Neither bin nor batch: the entry is always built as RMA, to match
                            // the first pass, which read the RMA list in this case whatever the
                            // RMA flag said.
                            arrSplittedResStock[i] = new RMAReservationList();

                            #region {FillProperties}

                            arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                            arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                            arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                            arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                            arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                            arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                            arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                            arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;

                            arrSplittedResStock[i].InvTagId = arrInvTag[i];

                            ((RMAReservationList)(arrSplittedResStock[i])).RMAList = new List<RMAWiseReservationDetails>();
                            // The tag's ticked RMA rows are taken from arrRMAReservations, which
                            // both RMA branches of the first pass fill.
                            RMAWiseReservationDetails[] obgRMAInfo = arrRMAReservations.Where(p => p.InvTagId == arrInvTag[i]).ToArray();

                            for (int j = 0; j < obgRMAInfo.Length; j++)
                            {
                                RMAWiseReservationDetails obj = new RMAWiseReservationDetails();
                                obj.InvTagName = obgRMAInfo[j].InvTagName;
                                obj.RMAId = obgRMAInfo[j].RMAId;
                                obj.RMANo = obgRMAInfo[j].RMANo;
                                obj.Selected = obgRMAInfo[j].Selected;
                                obj.InvTagId = obgRMAInfo[j].InvTagId;
                                obj.FullFillTransId = obgRMAInfo[j].FullFillTransId;

                                ((RMAReservationList)(arrSplittedResStock[i])).RMAList.Add(obj);
                            }
                            // As in the other RMA branch, Quantity counts the matching RMA rows
                            // instead of adding up quantities.
                            arrSplittedResStock[i].Quantity = Convert.ToDecimal(obgRMAInfo.Length);
                            #endregion
                        }
                    }

                }

            }

            // Publishes the split entries as a new array. The array itself is a copy, but the
            // entry objects in it are the same ones held in arrSplittedResStock, so changing an
            // entry through either one changes it in both.
            StockReservationDetails = arrSplittedResStock.ToArray();
        }
    }
}
