/*
 * Splits the first selected reservation line into one reservation per inventory tag, so each tag's
 * rows and quantity stand on their own. The method reads the shared arrReservations list and picks
 * the detail kind from ReserveType and the ReserveByBatch, ReserveByBin and ReserveByRMA flags. It
 * then collects the distinct InvTagId values of the rows that carry a reservation. A second pass
 * walks those tags with the same branching, builds a new list object of the matching type for each
 * tag, copies the header and that tag's rows, and totals its Quantity. The result goes into the
 * arrSplittedResStock field, and a copy of it into ReservedDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TranDataStructs = Focus.Transactions.DataStructs;
using ReserveRelease = Focus.Common.DataStructs.ReserveType;

namespace Focus.Transactions.UI.VoucherPopups
{
    public partial class Reservation
    {
        
        /// <summary>
        /// Requires arrReservations to hold at least one entry whose IsSelected is true, because
        /// First throws InvalidOperationException otherwise. Every step queries that same first
        /// selected entry again, so the selection has to stay the same for the whole run.
        /// </summary>
        private void SplittedReservedStock()
        {
            // A selected line with zero or negative Quantity returns at once, which leaves
            // arrSplittedResStock and ReservedDetails as they were before the call.
            if (arrReservations.Where(p => p.IsSelected == true).First().Quantity <= 0)
            {
                return;
            }
            // Only one of these detail arrays is filled, the one that matches the branch taken
            // below. The loop further down reads only that array, inside the branch with the same
            // conditions.
            TranDataStructs.StockReservationDetails[] arrReservStOck = null;
            TranDataStructs.BatchWiseReservationDetails[] arrReservBatchWise = null;
            TranDataStructs.BatchWiseReservationDetails[] arrReservBatchWiseRMA = null;
            TranDataStructs.RMAWiseReservationDetails[] arrReservRMA = null;
            TranDataStructs.BinReservationDetails[] arrReservBin = null;
            // Holds the distinct inventory tags, one for each split entry. It stays null when no
            // branch below matches, and then the loop is skipped.
            int[] arrInvTag = null;

            // Stock reservations keep their rows in StockList. Rows with ReserveQty of zero or
            // less are dropped before the tags are collected, so a tag whose rows have no reserved
            // quantity gets no split entry.
            if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == (int)ReserveRelease.Stock)
            {
                // The count equals arrInvTag.Length because both use the same filter and Distinct.
                // Example with rows (tag 5, qty 3), (tag 7, qty 0), (tag 5, qty 2), (tag 9, qty
                // 4): the tags are [5, 9] and length is 2.
                int length = ((TranDataStructs.StockReservationList)arrReservations.Where(p => p.IsSelected == true).First()).StockList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.StockReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                arrInvTag = ((TranDataStructs.StockReservationList)arrReservations.Where(p => p.IsSelected == true).First()).StockList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.StockReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                // Replaces the field with a fresh array with one empty slot per tag. The loop
                // below fills each slot, at the same index as its tag in arrInvTag.
                arrSplittedResStock = new TranDataStructs.Reservations[length];
                // Keeps only the rows with a positive ReserveQty. The loop later filters this
                // array by tag, so every tag in arrInvTag has at least one row here.
                arrReservStOck = ((TranDataStructs.StockReservationList)arrReservations.Where(p => p.IsSelected == true).First()).StockList.Where(p => p.ReserveQty > 0).ToArray();
            }
            else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == (int)ReserveRelease.Batch)
            {
                // A Batch reservation has five branches, chosen by the three flags. The
                // combinations with ReserveByRMA set together with ReserveByBin fill nothing, so
                // arrInvTag stays null for them.
                if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch)
                {
                    if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin)
                    {
                        // For batch with bin, the selected entry is cast to BatchReservationList.
                        // Its rows go into arrReservBatchWiseRMA, which the matching loop branch
                        // reads later.
                        if (!arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                        {
                            // As in the stock case, only rows with ReserveQty above zero count
                            // toward the tags and the array length.
                            int length = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BatchWiseReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BatchWiseReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                            arrSplittedResStock = new TranDataStructs.Reservations[length];
                            arrReservBatchWiseRMA = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).ToArray();
                        }
                    }
                    else 
                    {
                        // For batch without bin, ReserveByRMA decides whether the entry is cast to
                        // an RMA list or a plain batch list. The cast throws if the object's
                        // runtime type does not match.
                        if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                        {
                            // RMA rows are chosen by their Selected flag, not by a quantity. Each
                            // selected row counts later as one unit.
                            int length = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).Select<TranDataStructs.RMAWiseReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).Select<TranDataStructs.RMAWiseReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                            arrSplittedResStock = new TranDataStructs.Reservations[length];
                            // Keeps the selected RMA rows. The loop filters them by tag, using the
                            // same order of tags as arrInvTag.
                            arrReservRMA = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).ToArray();
                        }
                        else
                        {
                            // This is the plain batch case, with no bin and no RMA. Its rows go
                            // into arrReservBatchWise, which is kept apart from the batch-and-bin
                            // rows above.
                            int length = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BatchWiseReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                            arrInvTag = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BatchWiseReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                            arrSplittedResStock = new TranDataStructs.Reservations[length];
                            arrReservBatchWise = ((TranDataStructs.BatchReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BatchList.ToArray().Where(p => p.ReserveQty > 0).ToArray();
                        }
                    }
                }
                else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin)
                {
                    if (!arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                    {
                        int length = ((TranDataStructs.BinReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BinList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BinReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                        arrInvTag = ((TranDataStructs.BinReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BinList.ToArray().Where(p => p.ReserveQty > 0).Select<TranDataStructs.BinReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                        arrSplittedResStock = new TranDataStructs.Reservations[length];
                        // Rows with a positive ReserveQty only. Their tags match arrInvTag
                        // exactly.
                        arrReservBin = ((TranDataStructs.BinReservationList)arrReservations.Where(p => p.IsSelected == true).First()).BinList.ToArray().Where(p => p.ReserveQty > 0).ToArray();
                    }
                }
                else
                {
                    // A Batch-type entry with neither batch nor bin set is read as an RMA list.
                    // Here the row filter is Selected, the same as in the batch-with-RMA branch.
                    int length = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).Select<TranDataStructs.RMAWiseReservationDetails, int>(i => i.InvTagId).Distinct().Count();
                    arrInvTag = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).Select<TranDataStructs.RMAWiseReservationDetails, int>(i => i.InvTagId).Distinct().ToArray();
                    arrSplittedResStock = new TranDataStructs.Reservations[length];
                    arrReservRMA = ((TranDataStructs.RMAReservationList)arrReservations.Where(p => p.IsSelected == true).First()).RMAList.ToArray().Where(p => p.Selected == true).ToArray();
                }
            }

            // Null here means no branch above matched. Then no split is built, and the copy at the
            // end uses arrSplittedResStock as it stands.
            if (arrInvTag != null)
            {
                // One pass per distinct tag, so slot i in arrSplittedResStock belongs to
                // arrInvTag[i].
                for (int i = 0; i < arrInvTag.Length; i++)
                {
                    // These conditions must stay exactly in step with the ones in the first pass.
                    // Each branch reads the detail array that only its matching first-pass branch
                    // filled, and reading any other array would hit a null reference.
                    if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == (int)ReserveRelease.Stock)
                    {
                        // The stock split header copies the product, the reserve type and the tag.
                        // It leaves out the ReserveBy flags that the other branches copy.
                        arrSplittedResStock[i] = new TranDataStructs.StockReservationList();
                        arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                        arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                        arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                        arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                        arrSplittedResStock[i].InvTagId = arrInvTag[i];
                        ((TranDataStructs.StockReservationList)arrSplittedResStock[i]).StockList = new List<TranDataStructs.StockReservationDetails>();
                        // Picks this tag's rows from the filtered stock rows. Example: for tag 5
                        // in the earlier rows, arrStock holds the qty 3 and qty 2 rows.
                        TranDataStructs.StockReservationDetails[] arrStock = arrReservStOck.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                        for (int j = 0; j < arrStock.Length; j++)
                        {
                            // A new detail object is built for each row, so the split lists do not
                            // share detail instances with the original StockList. The field values
                            // are still copied one by one.
                            TranDataStructs.StockReservationDetails stock = new TranDataStructs.StockReservationDetails();
                            stock.AvailableForReserveQty = arrStock[j].AvailableForReserveQty;
                            stock.ActualAvailableQty = arrStock[j].ActualAvailableQty;
                            stock.AvailablePhysicalQty = arrStock[j].AvailablePhysicalQty;
                            stock.DocumentId = arrStock[j].DocumentId;
                            stock.InvTagName = arrStock[j].InvTagName;
                            stock.IsReserveOrRelease = arrStock[j].IsReserveOrRelease;
                            stock.OrderedQty = arrStock[j].OrderedQty;
                            stock.OrderReservedQty = arrStock[j].OrderReservedQty;
                            stock.PhysicalQty = arrStock[j].PhysicalQty;
                            stock.ReservedQty = arrStock[j].ReservedQty;
                            stock.ReleasedQty = arrStock[j].ReleasedQty;
                            stock.ReserveQty = arrStock[j].ReserveQty;
                            stock.VoucherNo = arrStock[j].VoucherNo;
                            stock.InvTagId = arrStock[j].InvTagId;
                            stock.FullFillTransId = arrStock[j].FullFillTransId;
                            
                            ((TranDataStructs.StockReservationList)arrSplittedResStock[i]).StockList.Add(stock);
                            // Adds each row's ReserveQty onto the split's Quantity. In the
                            // example, tag 5 ends with 3 + 2 = 5 on top of its starting value, and
                            // tag 9 ends with 4.
                            arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrStock[j].ReserveQty;
                        }
                    }
                    else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveType == (int)ReserveRelease.Batch)
                    {
                        if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch)
                        {
                            if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin)
                            {
                                if (!arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                                {
                                    // The batch-with-bin header also carries BatchNo, Bins and
                                    // AllocStatusId from the selected line. The plain batch branch
                                    // below leaves these out.
                                    arrSplittedResStock[i] = new TranDataStructs.BatchReservationList();
                                    arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                                    arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                                    arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                                    arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                                    arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch;
                                    arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin;
                                    arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA;
                                    arrSplittedResStock[i].BatchNo = arrReservations.Where(p => p.IsSelected == true).First().BatchNo;
                                    arrSplittedResStock[i].Bins = arrReservations.Where(p => p.IsSelected == true).First().Bins;
                                    arrSplittedResStock[i].InvTagId = arrInvTag[i];
                                    arrSplittedResStock[i].AllocStatusId = arrReservations.Where(p => p.IsSelected == true).First().AllocStatusId;
                                    ((TranDataStructs.BatchReservationList)arrSplittedResStock[i]).BatchList = new List<TranDataStructs.BatchWiseReservationDetails>();
                                    // Reads arrReservBatchWiseRMA, the array filled by the
                                    // batch-with-bin branch of the first pass.
                                    TranDataStructs.BatchWiseReservationDetails[] arrBatch = arrReservBatchWiseRMA.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                                    for (int j = 0; j < arrBatch.Length; j++)
                                    {
                                        // This copy includes the bin, skid, flag, lot and
                                        // allocation fields. The plain batch copy further down
                                        // does not carry them.
                                        TranDataStructs.BatchWiseReservationDetails batch = new TranDataStructs.BatchWiseReservationDetails();
                                        batch.ActualAvailableQty = arrBatch[j].ActualAvailableQty;
                                        batch.AlreadyReleased = arrBatch[j].AlreadyReleased;
                                        batch.AlreadyReserved = arrBatch[j].AlreadyReserved;
                                        batch.AvailableForReserveQty = arrBatch[j].AvailableForReserveQty;
                                        batch.BalanceQty = arrBatch[j].BalanceQty;
                                        batch.BatchId = arrBatch[j].BatchId;
                                        batch.BatchNo = arrBatch[j].BatchNo;
                                        batch.BatchQty = arrBatch[j].BatchQty;
                                        batch.BinId = arrBatch[j].BinId;
                                        batch.Bins = arrBatch[j].Bins;
                                        batch.DocumentId = arrBatch[j].DocumentId;
                                        batch.ExpDate = arrBatch[j].ExpDate;
                                        batch.FullFillTransId = arrBatch[j].FullFillTransId;
                                        batch.InvTagId = arrBatch[j].InvTagId;
                                        batch.InvTagName = arrBatch[j].InvTagName;
                                        batch.IsReserveOrRelease = arrBatch[j].IsReserveOrRelease;
                                        batch.MfgDate = arrBatch[j].MfgDate;
                                        batch.ReleasedQty = arrBatch[j].ReleasedQty;
                                        batch.ReservedQty = arrBatch[j].ReservedQty;
                                        batch.ReserveQty = arrBatch[j].ReserveQty;
                                        batch.SkidId = arrBatch[j].SkidId;
                                        batch.SkidNo = arrBatch[j].SkidNo;
                                        batch.Flag = arrBatch[j].Flag;
                                        batch.FlagStatus = arrBatch[j].FlagStatus;
                                        batch.LotNo = arrBatch[j].LotNo;
                                        batch.AllocStatusId = arrBatch[j].AllocStatusId;
                                            batch.AllocStatus = arrBatch[j].AllocStatus;
                                        ((TranDataStructs.BatchReservationList)arrSplittedResStock[i]).BatchList.Add(batch);
                                        // Quantity is the total ReserveQty of this tag's
                                        // batch-and-bin rows.
                                        arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBatch[j].ReserveQty;
                                    }
                                }
                            }
                            else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                            {
                                // The batch-with-RMA header also copies BaseUnitName. The RMA
                                // branch without batch further down does not.
                                arrSplittedResStock[i] = new TranDataStructs.RMAReservationList();
                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                                arrSplittedResStock[i].BaseUnitName = arrReservations.Where(p => p.IsSelected == true).First().BaseUnitName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA;
                                arrSplittedResStock[i].InvTagId = arrInvTag[i];
                                ((TranDataStructs.RMAReservationList)arrSplittedResStock[i]).RMAList = new List<TranDataStructs.RMAWiseReservationDetails>();
                                // Tags came from the Selected RMA rows, so every tag finds at
                                // least one row here.
                                TranDataStructs.RMAWiseReservationDetails[] arrRMA = arrReservRMA.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                                for (int j = 0; j < arrRMA.Length; j++)
                                {
                                    TranDataStructs.RMAWiseReservationDetails rma = new TranDataStructs.RMAWiseReservationDetails();
                                    rma.InvTagName = arrRMA[j].InvTagName;
                                    rma.RMAId = arrRMA[j].RMAId;
                                    rma.RMANo = arrRMA[j].RMANo;
                                    // Every row kept in the first pass has Selected set, so every
                                    // copied row carries it as well.
                                    rma.Selected = arrRMA[j].Selected;
                                    rma.InvTagId = arrRMA[j].InvTagId;
                                    rma.FullFillTransId = arrRMA[j].FullFillTransId;
                                    ((TranDataStructs.RMAReservationList)arrSplittedResStock[i]).RMAList.Add(rma);
                                }
                                // Quantity is the number of RMA rows for this tag, not a summed
                                // quantity. Example: selected rows with tags 5, 5, 9 give tag 5 a
                                // Quantity of 2 and tag 9 a Quantity of 1.
                                arrSplittedResStock[i].Quantity = Convert.ToDecimal(arrRMA.Length);
                            }
                            else
                            {
                                // The plain batch header carries the product, the flags and the
                                // tag only, without BatchNo, Bins or AllocStatusId.
                                arrSplittedResStock[i] = new TranDataStructs.BatchReservationList();
                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA;
                                arrSplittedResStock[i].InvTagId = arrInvTag[i];
                                ((TranDataStructs.BatchReservationList)arrSplittedResStock[i]).BatchList = new List<TranDataStructs.BatchWiseReservationDetails>();
                                // Reads arrReservBatchWise, the array filled only by the plain
                                // batch branch of the first pass.
                                TranDataStructs.BatchWiseReservationDetails[] arrBatch = arrReservBatchWise.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                                for (int j = 0; j < arrBatch.Length; j++)
                                {
                                    // Copies the batch identity, the dates and the quantities,
                                    // without the bin, skid, flag, lot or allocation fields.
                                    TranDataStructs.BatchWiseReservationDetails batch = new TranDataStructs.BatchWiseReservationDetails();
                                    batch.AvailableForReserveQty = arrBatch[j].AvailableForReserveQty;
                                    batch.ActualAvailableQty = arrBatch[j].ActualAvailableQty;
                                    batch.BatchId = arrBatch[j].BatchId;
                                    batch.BatchNo = arrBatch[j].BatchNo;
                                    batch.DocumentId = arrBatch[j].DocumentId;
                                    batch.ExpDate = arrBatch[j].ExpDate;
                                    batch.FullFillTransId = arrBatch[j].FullFillTransId;
                                    batch.InvTagId = arrBatch[j].InvTagId;
                                    batch.InvTagName = arrBatch[j].InvTagName;
                                    batch.IsReserveOrRelease = arrBatch[j].IsReserveOrRelease;
                                    batch.MfgDate = arrBatch[j].MfgDate;
                                    batch.ReleasedQty = arrBatch[j].ReleasedQty;
                                    batch.ReservedQty = arrBatch[j].ReservedQty;
                                    batch.ReserveQty = arrBatch[j].ReserveQty;
                                    ((TranDataStructs.BatchReservationList)arrSplittedResStock[i]).BatchList.Add(batch);
                                    // Each row's ReserveQty is added into this tag's split
                                    // Quantity.
                                    arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBatch[j].ReserveQty;
                                }
                            }
                        }
                        else if (arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin)
                        {
                            if (!arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA)
                            {
                                // The bin split header copies BatchNo, Bins and AllocStatusId, the
                                // same as the batch-with-bin header.
                                arrSplittedResStock[i] = new TranDataStructs.BinReservationList();
                                arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                                arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                                arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                                arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                                arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch;
                                arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin;
                                arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA;
                                arrSplittedResStock[i].BatchNo = arrReservations.Where(p => p.IsSelected == true).First().BatchNo;
                                arrSplittedResStock[i].Bins = arrReservations.Where(p => p.IsSelected == true).First().Bins;
                                arrSplittedResStock[i].InvTagId = arrInvTag[i];
                                arrSplittedResStock[i].AllocStatusId = arrReservations.Where(p => p.IsSelected == true).First().AllocStatusId;
                                ((TranDataStructs.BinReservationList)arrSplittedResStock[i]).BinList = new List<TranDataStructs.BinReservationDetails>();
                                // The rows for this tag from the bin rows that have a positive
                                // ReserveQty.
                                TranDataStructs.BinReservationDetails[] arrBin = arrReservBin.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                                for (int j = 0; j < arrBin.Length; j++)
                                {
                                    // Each copied bin row gets a new BinReservationDetails object,
                                    // which is then added to this split's BinList.
                                    TranDataStructs.BinReservationDetails bin = new TranDataStructs.BinReservationDetails();
                                    
                                    bin.ActualAvailableQty = arrBin[j].ActualAvailableQty;
                                    bin.AlreadyReserved = arrBin[j].AlreadyReserved;
                                    bin.AvailableBinQty = arrBin[j].AvailableBinQty;
                                    bin.AvailableForReserveQty = arrBin[j].AvailableForReserveQty;

                                    bin.BalanceQty = arrBin[j].BalanceQty;
                                    bin.BinId = arrBin[j].BinId;
                                    bin.BinQty = arrBin[j].BinQty;
                                    bin.Bins = arrBin[j].Bins;
                                    bin.DocumentId = arrBin[j].DocumentId;
                                    bin.FullFillTransId = arrBin[j].FullFillTransId;
                                    bin.InvTagId = arrBin[j].InvTagId;
                                    bin.ReleasedQty = arrBin[j].ReleasedQty;
                                    bin.IsReserveOrRelease = arrBin[j].IsReserveOrRelease;
                                    bin.ReservedQty = arrBin[j].ReservedQty;
                                    bin.ReserveQty = arrBin[j].ReserveQty;
                                    bin.FullFillTransId = arrBin[j].FullFillTransId;
                                    bin.SkidId = arrBin[j].SkidId;
                                    bin.Flag = arrBin[j].Flag;
                                    bin.FlagStatus = arrBin[j].FlagStatus;
                                    bin.LotNo = arrBin[j].LotNo;
                                    bin.SkidNo = arrBin[j].SkidNo;
                                    bin.AllocStatusId = arrBin[j].AllocStatusId;
                                    bin.AllocStatus = arrBin[j].AllocStatus;
                                    ((TranDataStructs.BinReservationList)arrSplittedResStock[i]).BinList.Add(bin);
                                    // The total ReserveQty of this tag's bin rows becomes the
                                    // split Quantity.
                                    arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBin[j].ReserveQty;
                                }
                            }
                        }
                        else
                        {
                            // This RMA case has neither batch nor bin. Its header copies the three
                            // flags but not BaseUnitName.
                            arrSplittedResStock[i] = new TranDataStructs.RMAReservationList();
                            arrSplittedResStock[i].ProductId = arrReservations.Where(p => p.IsSelected == true).First().ProductId;
                            arrSplittedResStock[i].ProductCode = arrReservations.Where(p => p.IsSelected == true).First().ProductCode;
                            arrSplittedResStock[i].ProductName = arrReservations.Where(p => p.IsSelected == true).First().ProductName;
                            arrSplittedResStock[i].ReserveType = arrReservations.Where(p => p.IsSelected == true).First().ReserveType;
                            arrSplittedResStock[i].ReserveByBatch = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBatch;
                            arrSplittedResStock[i].ReserveByBin = arrReservations.Where(p => p.IsSelected == true).First().ReserveByBin;
                            arrSplittedResStock[i].ReserveByRMA = arrReservations.Where(p => p.IsSelected == true).First().ReserveByRMA;
                            arrSplittedResStock[i].InvTagId = arrInvTag[i];
                            ((TranDataStructs.RMAReservationList)arrSplittedResStock[i]).RMAList = new List<TranDataStructs.RMAWiseReservationDetails>();
                            // Reads the Selected RMA rows kept by the last branch of the first
                            // pass.
                            TranDataStructs.RMAWiseReservationDetails[] arrRMA = arrReservRMA.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
                            for (int j = 0; j < arrRMA.Length; j++)
                            {
                                TranDataStructs.RMAWiseReservationDetails rma = new TranDataStructs.RMAWiseReservationDetails();
                                rma.InvTagName = arrRMA[j].InvTagName;
                                rma.RMAId = arrRMA[j].RMAId;
                                rma.RMANo = arrRMA[j].RMANo;
                                rma.Selected = arrRMA[j].Selected;
                                rma.InvTagId = arrRMA[j].InvTagId;
                                rma.FullFillTransId = arrRMA[j].FullFillTransId;
                                ((TranDataStructs.RMAReservationList)arrSplittedResStock[i]).RMAList.Add(rma);
                            }
                            // The same counting rule as above: one unit per RMA row for this tag.
                            arrSplittedResStock[i].Quantity = Convert.ToDecimal(arrRMA.Length);
                        }
                    }
                }
            }
            // ToArray copies the array but not the objects in it. ReservedDetails gets its own
            // array, and the split entries in it are the same objects as in arrSplittedResStock.
            if (arrSplittedResStock != null)
            {
                ReservedDetails = arrSplittedResStock.ToArray();
            }
            else
            {
                // This else runs only while arrSplittedResStock is still null, when no branch
                // built a split and no earlier call had left one behind.
                ReservedDetails = null;
            }
        }
    }
}
