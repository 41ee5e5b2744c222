/*
 * Groups reservation lines by product into one entry per product, each holding a detail list of
 * stock, batch, bin-batch, bin or RMA rows, for the product details grid. BindProductDetailsGrid
 * walks arrReservations in order. It appends each line to an earlier group for the same product,
 * or starts a new group at the line's own index, and finally drops the empty slots. The Fill
 * helpers copy a line's detail rows into new detail objects and take reserved quantities or
 * selections from the entry at the same index in arrRes. They also recompute the source rows'
 * BalanceQty and add the new rows to the target group. arrRes is read at the indexes of
 * arrReservations, so it needs at least as many entries.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using Focus.Transactions.DataStructs;
using Focus.Security.DataStructs;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Common;
using Focus.Masters.DataStructs;
using System.Windows.Markup;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndStockReservation.xaml
    /// </summary>
    public partial class wndStockReservation : FControls.FPopupWindow
    {
        #region Global
        /// <summary>
        /// Gets or sets the backing array itself. Since arrays are reference types, a caller that
        /// changes an element changes what this window holds.
        /// </summary>
        public Reservations[] StockReservationDetails
        {
            get { return m_Reservations; }
            set { m_Reservations = value; }
        }
        #endregion

        #region Binding

        private void BindProductDetailsGrid()
        {
            try
            {
                // Gives one slot per line, so a new group can always be stored at its line's own
                // index i, and no slot is ever shared between two groups.
                arrProductWiseResDetail = new Reservations[arrReservations.Length];
                // Declared outside the outer loop. It still reflects only the current line,
                // because the inner loop assigns it on every pass that runs. With a single line
                // the inner loop does not run, so it keeps its initial false.
                bool count = false;
                for (int i = 0; i < arrReservations.Length; i++)
                {
                    // Only slots below i can hold a group while line i is processed, since groups
                    // are created at their own line's index.
                    for (int j = 0; j < arrProductWiseResDetail.Length - 1; j++)
                    {
                        // Groups are not stored contiguously, so a null slot only means that this
                        // index started no group. The scan skips it and goes on to the groups
                        // further on.
                        if (arrProductWiseResDetail[j] == null)
                        {
                            count = false;
                            continue;
                        }
                        else if (arrProductWiseResDetail[j].ProductId == arrReservations[i].ProductId)
                        {
                            // Picks the Fill helper that matches the line's reserve flags. The
                            // target is group j (iOldIndex = j), so the rows land in the group
                            // started by the product's first line.
                            if (arrReservations[i].ReserveType == Productreserve.Bins)
                            {
                                FillStockWiseReserveDetails(arrReservations[i], i, j);
                            }
                            else if (arrReservations[i].ReserveType == Productreserve.Batch)
                            {
                                // Bin plus batch without RMA goes to the bin-batch helper. Bin
                                // plus batch with RMA calls nothing here, yet still sets count to
                                // true, so the line adds no rows and starts no group.
                                if (arrReservations[i].ReserveByBin)
                                {
                                    if (arrReservations[i].ReserveByBatch)
                                    {
                                        if (!arrReservations[i].ReserveByRMA)
                                        {
                                            FillBinBatchWiseReserveDetails(arrReservations[i], i, j);
                                        }
                                    }
                                    else
                                    {
                                        // The bin-only path is taken whatever ReserveByRMA holds.
                                        FillBinWiseReserveDetails(arrReservations[i], i, j);
                                    }
                                }
                                else if (arrReservations[i].ReserveByBatch)
                                {
                                    if (arrReservations[i].ReserveByRMA)
                                    {
                                        FillRMAWiseReserveDetails(arrReservations[i], i, j);
                                    }
                                    else
                                    {
                                        FillBatchWiseReserveDetails(arrReservations[i], i, j);

                                    }
                                }
                                else
                                {
                                    // Neither bin nor batch is set here, and the line's rows are
                                    // read as RMA rows. If the line is not an RMAReservationList,
                                    // the cast inside throws and the catch below ends the binding.
                                    FillRMAWiseReserveDetails(arrReservations[i], i, j);
                                }
                            }
                            // Marks the line as handled and stops the scan, so a line is added to
                            // at most one group.
                            count = true;
                            break;
                        }
                        else
                        {
                            // When the product already has a group further on, the scan goes on
                            // until it reaches that group.
                            count = false;
                        }
                    }
                    // This runs for a new product.
                    if (!count)
                    {
                        // Each branch copies the header fields from the line and starts an empty
                        // detail list of the matching subtype, then fills it with the line's own
                        // rows by passing -1. A combination that matches no branch, such as bin
                        // plus batch plus RMA, leaves the slot null and adds no rows.
                        if (arrReservations[i].ReserveType == Productreserve.Bins)
                        {
                            // The header is copied field by field rather than reusing the line
                            // object, so the group's detail list stays apart from the line's own
                            // list.
                            arrProductWiseResDetail[i] = new StockReservationList();
                            arrProductWiseResDetail[i].ProductId = arrReservations[i].ProductId;
                            arrProductWiseResDetail[i].ProductCode = arrReservations[i].ProductCode;
                            arrProductWiseResDetail[i].ProductName = arrReservations[i].ProductName;
                            arrProductWiseResDetail[i].BaseUnitName = arrReservations[i].BaseUnitName;
                            arrProductWiseResDetail[i].Quantity = arrReservations[i].Quantity;
                            arrProductWiseResDetail[i].ReserveType = arrReservations[i].ReserveType;
                            arrProductWiseResDetail[i].InvTagId = arrReservations[i].InvTagId;
                            arrProductWiseResDetail[i].InvTagName = arrReservations[i].InvTagName;
                            ((StockReservationList)arrProductWiseResDetail[i]).StockList = new List<StockReservationDetails>();
                            FillStockWiseReserveDetails(arrReservations[i], i, -1);
                        }
                        else if (arrReservations[i].ReserveType == Productreserve.Batch && arrReservations[i].ReserveByBatch && !arrReservations[i].ReserveByRMA)
                        {
                            arrProductWiseResDetail[i] = new BatchReservationList();
                            arrProductWiseResDetail[i].ProductId = arrReservations[i].ProductId;
                            arrProductWiseResDetail[i].ProductCode = arrReservations[i].ProductCode;
                            arrProductWiseResDetail[i].ProductName = arrReservations[i].ProductName;
                            arrProductWiseResDetail[i].BaseUnitName = arrReservations[i].BaseUnitName;
                            arrProductWiseResDetail[i].Quantity = arrReservations[i].Quantity;
                            arrProductWiseResDetail[i].ReserveType = arrReservations[i].ReserveType;
                            arrProductWiseResDetail[i].InvTagId = arrReservations[i].InvTagId;
                            arrProductWiseResDetail[i].InvTagName = arrReservations[i].InvTagName;
                            ((BatchReservationList)arrProductWiseResDetail[i]).BatchList = new List<BatchWiseReservationDetails>();
                            // Batch reservations with or without bins share BatchReservationList.
                            // The bin flag only chooses the helper, and the bin-batch helper also
                            // copies Bins, skid and allocation fields.
                            if (arrReservations[i].ReserveByBin)
                                FillBinBatchWiseReserveDetails(arrReservations[i], i, -1);
                            else
                                FillBatchWiseReserveDetails(arrReservations[i], i, -1);
                        }
                        else if (arrReservations[i].ReserveType == Productreserve.Batch && !arrReservations[i].ReserveByBatch && !arrReservations[i].ReserveByBin && arrReservations[i].ReserveByRMA)
                        {
                            // Taken only for RMA alone: batch type with RMA set and neither bin
                            // nor batch set.
                            arrProductWiseResDetail[i] = new RMAReservationList();
                            arrProductWiseResDetail[i].ProductId = arrReservations[i].ProductId;
                            arrProductWiseResDetail[i].ProductCode = arrReservations[i].ProductCode;
                            arrProductWiseResDetail[i].ProductName = arrReservations[i].ProductName;
                            arrProductWiseResDetail[i].BaseUnitName = arrReservations[i].BaseUnitName;
                            arrProductWiseResDetail[i].Quantity = arrReservations[i].Quantity;
                            arrProductWiseResDetail[i].ReserveType = arrReservations[i].ReserveType;
                            arrProductWiseResDetail[i].InvTagId = arrReservations[i].InvTagId;
                            arrProductWiseResDetail[i].InvTagName = arrReservations[i].InvTagName;
                            ((RMAReservationList)arrProductWiseResDetail[i]).RMAList = new List<RMAWiseReservationDetails>();
                            FillRMAWiseReserveDetails(arrReservations[i], i, -1);
                        }
                        // The conditions of this check cannot hold together with those of the
                        // checks above, so at most one group is created per line.
                        if (arrReservations[i].ReserveType == Productreserve.Batch && !arrReservations[i].ReserveByBatch && arrReservations[i].ReserveByBin && !arrReservations[i].ReserveByRMA)
                        {
                            arrProductWiseResDetail[i] = new BinReservationList();
                            arrProductWiseResDetail[i].ProductId = arrReservations[i].ProductId;
                            arrProductWiseResDetail[i].ProductCode = arrReservations[i].ProductCode;
                            arrProductWiseResDetail[i].ProductName = arrReservations[i].ProductName;
                            arrProductWiseResDetail[i].BaseUnitName = arrReservations[i].BaseUnitName;
                            arrProductWiseResDetail[i].Quantity = arrReservations[i].Quantity;
                            arrProductWiseResDetail[i].ReserveType = arrReservations[i].ReserveType;
                            arrProductWiseResDetail[i].InvTagId = arrReservations[i].InvTagId;
                            arrProductWiseResDetail[i].InvTagName = arrReservations[i].InvTagName;
                            // Only the bin group also copies BatchNo, Bins and AllocStatusId into
                            // its header.
                            arrProductWiseResDetail[i].BatchNo = arrReservations[i].BatchNo;
                            arrProductWiseResDetail[i].Bins = arrReservations[i].Bins;
                            arrProductWiseResDetail[i].AllocStatusId = arrReservations[i].AllocStatusId;
                            ((BinReservationList)arrProductWiseResDetail[i]).BinList = new List<BinReservationDetails>();
                            FillBinWiseReserveDetails(arrReservations[i], i, -1);
                        }

                    }
                }
                // OfType keeps only non-null elements, so the slots of lines that joined an
                // earlier group are dropped. Groups keep the order of the lines that started them.
                arrProductWiseResDetail = arrProductWiseResDetail.OfType<Reservations>().ToList().ToArray();
            }
            catch (Exception ex)
            {
                // Any exception, such as an InvalidCastException from a helper, is caught and
                // discarded. arrProductWiseResDetail then keeps the groups built so far, with null
                // slots still in it, because the compaction above is skipped.
                ex.ToString();
            }
            
        }

        /// <summary>
        /// Copies the stock rows of line iIndex into the group at iOldIndex, or into the group at
        /// iIndex when iOldIndex is -1. The loop bound reads arrReservations[iIndex] while the
        /// fields come from objReservations. Callers pass arrReservations[iIndex] as
        /// objReservations, so both are the same list.
        /// </summary>
        private void FillStockWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {
            for (int i = 0; i < ((StockReservationList)arrReservations[iIndex]).StockList.Count; i++)
            {
                StockReservationDetails objStockReservationDetails = new StockReservationDetails();
                // ActualAvailableQty takes AvailableForReserveQty too, so the new row starts with
                // the two equal.
                objStockReservationDetails.AvailableForReserveQty = ((StockReservationList)objReservations).StockList[i].AvailableForReserveQty;
                objStockReservationDetails.ActualAvailableQty = ((StockReservationList)objReservations).StockList[i].AvailableForReserveQty;
                objStockReservationDetails.AvailablePhysicalQty = ((StockReservationList)objReservations).StockList[i].AvailablePhysicalQty;
                objStockReservationDetails.DocumentId = ((StockReservationList)objReservations).StockList[i].DocumentId;
                objStockReservationDetails.InvTagName = ((StockReservationList)objReservations).StockList[i].InvTagName;
                objStockReservationDetails.IsReserveOrRelease = ((StockReservationList)objReservations).StockList[i].IsReserveOrRelease;
                objStockReservationDetails.OrderedQty = ((StockReservationList)objReservations).StockList[i].OrderedQty;
                objStockReservationDetails.OrderReservedQty = ((StockReservationList)objReservations).StockList[i].OrderReservedQty;
                objStockReservationDetails.PhysicalQty = ((StockReservationList)objReservations).StockList[i].PhysicalQty;
                objStockReservationDetails.ReservedQty = ((StockReservationList)objReservations).StockList[i].ReservedQty;
                objStockReservationDetails.VoucherNo = ((StockReservationList)objReservations).StockList[i].VoucherNo;
                objStockReservationDetails.InvTagId = ((StockReservationList)objReservations).StockList[i].InvTagId;
                objStockReservationDetails.FullFillTransId = ((StockReservationList)objReservations).StockList[i].FullFillTransId;
                // With the default ToString, which returns the full type name, this branch runs
                // when arrRes[iIndex] is a subtype rather than a plain Reservations. That is,
                // earlier detail rows exist for this line to take quantities from.
                if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                {
                    // A row matches on VoucherNo, InvTagId and FullFillTransId together. The query
                    // runs once here to test for a match and again below to read it, and with
                    // several matches the first in list order wins.
                    if ((from p in ((StockReservationList)arrRes[iIndex]).StockList where p.VoucherNo == ((StockReservationList)objReservations).StockList[i].VoucherNo && p.InvTagId == ((StockReservationList)objReservations).StockList[i].InvTagId && p.FullFillTransId == ((StockReservationList)objReservations).StockList[i].FullFillTransId select p).Count() > 0)
                    {
                        decimal ReserveQty = (from p in ((StockReservationList)arrRes[iIndex]).StockList where p.VoucherNo == ((StockReservationList)objReservations).StockList[i].VoucherNo && p.InvTagId == ((StockReservationList)objReservations).StockList[i].InvTagId && p.FullFillTransId == ((StockReservationList)objReservations).StockList[i].FullFillTransId select p).First().ReserveQty;
                        // The found ReserveQty goes both into the new row and back into the source
                        // row. If nothing matches, the new row keeps its default ReserveQty and
                        // the source BalanceQty is left as it was.
                        objStockReservationDetails.ReserveQty = ReserveQty;
                        ((StockReservationList)objReservations).StockList[i].ReserveQty = ReserveQty;
                        ((StockReservationList)objReservations).StockList[i].BalanceQty = ((StockReservationList)objReservations).StockList[i].AvailableForReserveQty - ((StockReservationList)objReservations).StockList[i].ReservedQty - ((StockReservationList)objReservations).StockList[i].AlreadyReserved;
                    }
                }
                else
                {
                    // Without earlier rows, ReserveQty comes from the line's own row i. BalanceQty
                    // is then based on PhysicalQty, not AvailableForReserveQty: for example
                    // PhysicalQty 100, ReservedQty 30 and AlreadyReserved 20 give 50.
                    objStockReservationDetails.ReserveQty = ((StockReservationList)arrReservations[iIndex]).StockList[i].ReserveQty;
                    ((StockReservationList)objReservations).StockList[i].BalanceQty = ((StockReservationList)objReservations).StockList[i].PhysicalQty - ((StockReservationList)objReservations).StockList[i].ReservedQty - ((StockReservationList)objReservations).StockList[i].AlreadyReserved;
                }
                // -1 means the line started its own group at slot iIndex. Any other value is the
                // slot of the product's existing group.
                if (iOldIndex > -1)
                {
                    ((StockReservationList)arrProductWiseResDetail[iOldIndex]).StockList.Add(objStockReservationDetails);
                }
                else
                {
                    ((StockReservationList)arrProductWiseResDetail[iIndex]).StockList.Add(objStockReservationDetails);
                }
            }
        }

        /// <summary>
        /// Works like FillStockWiseReserveDetails for batch rows. A row matches an earlier one by
        /// BatchNo, InvTagId and FullFillTransId, and without earlier rows BalanceQty is based on
        /// BatchQty.
        /// </summary>
        private void FillBatchWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {
            // Casting objReservations to BatchReservationList throws if the line holds another
            // subtype. That exception reaches the catch in BindProductDetailsGrid.
            for (int i = 0; i < ((BatchReservationList)objReservations).BatchList.Count; i++)
            {
                BatchWiseReservationDetails objStockReservationDetails = new BatchWiseReservationDetails();
                objStockReservationDetails.AvailableForReserveQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty;
                objStockReservationDetails.ActualAvailableQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty;
                objStockReservationDetails.BatchId = ((BatchReservationList)objReservations).BatchList[i].BatchId;
                objStockReservationDetails.BatchNo = ((BatchReservationList)objReservations).BatchList[i].BatchNo;
                objStockReservationDetails.ExpDate = ((BatchReservationList)objReservations).BatchList[i].ExpDate;
                objStockReservationDetails.InvTagName = ((BatchReservationList)objReservations).BatchList[i].InvTagName;
                objStockReservationDetails.IsReserveOrRelease = ((BatchReservationList)objReservations).BatchList[i].IsReserveOrRelease;
                objStockReservationDetails.MfgDate = ((BatchReservationList)objReservations).BatchList[i].MfgDate;
                objStockReservationDetails.ReservedQty = ((BatchReservationList)objReservations).BatchList[i].ReservedQty;
                objStockReservationDetails.InvTagId = ((BatchReservationList)objReservations).BatchList[i].InvTagId;
                objStockReservationDetails.FullFillTransId = ((BatchReservationList)objReservations).BatchList[i].FullFillTransId;
                if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                {

                    // The match key uses BatchNo rather than BatchId, so two batches with the same
                    // number and tag count as one.
                    if ((from p in ((BatchReservationList)arrRes[iIndex]).BatchList where p.BatchNo == ((BatchReservationList)objReservations).BatchList[i].BatchNo && p.InvTagId == ((BatchReservationList)objReservations).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)objReservations).BatchList[i].FullFillTransId select p).Count() > 0)
                    {
                        decimal ReserveQty = (from p in ((BatchReservationList)arrRes[iIndex]).BatchList where p.BatchNo == ((BatchReservationList)objReservations).BatchList[i].BatchNo && p.InvTagId == ((BatchReservationList)objReservations).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)objReservations).BatchList[i].FullFillTransId select p).First().ReserveQty;
                        objStockReservationDetails.ReserveQty = ReserveQty;
                        ((BatchReservationList)objReservations).BatchList[i].ReserveQty = ReserveQty;
                        ((BatchReservationList)objReservations).BatchList[i].BalanceQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty - ((BatchReservationList)objReservations).BatchList[i].ReservedQty - ((BatchReservationList)objReservations).BatchList[i].AlreadyReserved;
                    }
                }
                else
                {
                    // BatchQty is the base here, where the matched branch above uses
                    // AvailableForReserveQty.
                    objStockReservationDetails.ReserveQty = ((BatchReservationList)arrReservations[iIndex]).BatchList[i].ReserveQty;
                    ((BatchReservationList)objReservations).BatchList[i].BalanceQty = ((BatchReservationList)objReservations).BatchList[i].BatchQty - ((BatchReservationList)objReservations).BatchList[i].ReservedQty - ((BatchReservationList)objReservations).BatchList[i].AlreadyReserved;
                }
                if (iOldIndex > -1)
                {
                    ((BatchReservationList)arrProductWiseResDetail[iOldIndex]).BatchList.Add(objStockReservationDetails);
                }
                else
                {
                    ((BatchReservationList)arrProductWiseResDetail[iIndex]).BatchList.Add(objStockReservationDetails);
                }
            }
        }

        /// <summary>
        /// Same flow and match key as FillBatchWiseReserveDetails. It also carries the bin, skid
        /// and allocation fields that the bin-batch rows show.
        /// </summary>
        private void FillBinBatchWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {
            for (int i = 0; i < ((BatchReservationList)objReservations).BatchList.Count; i++)
            {
                BatchWiseReservationDetails objStockReservationDetails = new BatchWiseReservationDetails();
                objStockReservationDetails.AvailableForReserveQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty;
                objStockReservationDetails.ActualAvailableQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty;
                objStockReservationDetails.BatchId = ((BatchReservationList)objReservations).BatchList[i].BatchId;
                // Bins is copied per row here, but it is not part of the match key below, so rows
                // that differ only in bin match the same earlier row.
                objStockReservationDetails.Bins = ((BatchReservationList)objReservations).BatchList[i].Bins;
                objStockReservationDetails.BatchNo = ((BatchReservationList)objReservations).BatchList[i].BatchNo;
                objStockReservationDetails.ExpDate = ((BatchReservationList)objReservations).BatchList[i].ExpDate;
                objStockReservationDetails.InvTagName = ((BatchReservationList)objReservations).BatchList[i].InvTagName;
                objStockReservationDetails.IsReserveOrRelease = ((BatchReservationList)objReservations).BatchList[i].IsReserveOrRelease;
                objStockReservationDetails.MfgDate = ((BatchReservationList)objReservations).BatchList[i].MfgDate;
                objStockReservationDetails.ReservedQty = ((BatchReservationList)objReservations).BatchList[i].ReservedQty;
                objStockReservationDetails.InvTagId = ((BatchReservationList)objReservations).BatchList[i].InvTagId;
                objStockReservationDetails.FullFillTransId = ((BatchReservationList)objReservations).BatchList[i].FullFillTransId;
                objStockReservationDetails.SkidId = ((BatchReservationList)objReservations).BatchList[i].SkidId;
                objStockReservationDetails.SkidNo = ((BatchReservationList)objReservations).BatchList[i].SkidNo;
                objStockReservationDetails.AllocStatusId = ((BatchReservationList)objReservations).BatchList[i].AllocStatusId;
                objStockReservationDetails.AllocStatus = ((BatchReservationList)objReservations).BatchList[i].AllocStatus;
                // As in the other helpers, this branch runs only when arrRes[iIndex] carries
                // earlier detail rows.
                if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                {
                    if ((from p in ((BatchReservationList)arrRes[iIndex]).BatchList where p.BatchNo == ((BatchReservationList)objReservations).BatchList[i].BatchNo && p.InvTagId == ((BatchReservationList)objReservations).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)objReservations).BatchList[i].FullFillTransId select p).Count() > 0)
                    {
                        decimal ReserveQty = (from p in ((BatchReservationList)arrRes[iIndex]).BatchList where p.BatchNo == ((BatchReservationList)objReservations).BatchList[i].BatchNo && p.InvTagId == ((BatchReservationList)objReservations).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)objReservations).BatchList[i].FullFillTransId select p).First().ReserveQty;
                        objStockReservationDetails.ReserveQty = ReserveQty;
                        ((BatchReservationList)objReservations).BatchList[i].ReserveQty = ReserveQty;
                        ((BatchReservationList)objReservations).BatchList[i].BalanceQty = ((BatchReservationList)objReservations).BatchList[i].AvailableForReserveQty - ((BatchReservationList)objReservations).BatchList[i].ReservedQty - ((BatchReservationList)objReservations).BatchList[i].AlreadyReserved;
                    }
                }
                else
                {
                    // Without earlier rows, both ReserveQty and the BatchQty-based balance come
                    // from the line's own row i.
                    objStockReservationDetails.ReserveQty = ((BatchReservationList)arrReservations[iIndex]).BatchList[i].ReserveQty;
                    ((BatchReservationList)objReservations).BatchList[i].BalanceQty = ((BatchReservationList)objReservations).BatchList[i].BatchQty - ((BatchReservationList)objReservations).BatchList[i].ReservedQty - ((BatchReservationList)objReservations).BatchList[i].AlreadyReserved;
                }
                if (iOldIndex > -1)
                {
                    ((BatchReservationList)arrProductWiseResDetail[iOldIndex]).BatchList.Add(objStockReservationDetails);
                }
                else
                {
                    ((BatchReservationList)arrProductWiseResDetail[iIndex]).BatchList.Add(objStockReservationDetails);
                }
            }
        }
        /// <summary>
        /// Copies the RMA rows of a line into the target group. Instead of quantities, it restores
        /// the Selected flag by matching RMANo against earlier rows.
        /// </summary>
        private void FillRMAWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {
            for (int i = 0; i < ((RMAReservationList)objReservations).RMAList.Count; i++)
            {
                RMAWiseReservationDetails objRMAReservationDetails = new RMAWiseReservationDetails();

                // IsReserveOrRelease is not copied here. It is set only in the branch without
                // earlier rows, so otherwise the new row keeps its default.
                objRMAReservationDetails.InvTagName = ((RMAReservationList)objReservations).RMAList[i].InvTagName;
                objRMAReservationDetails.RMAId = ((RMAReservationList)objReservations).RMAList[i].RMAId;
                objRMAReservationDetails.RMANo = ((RMAReservationList)objReservations).RMAList[i].RMANo;
                objRMAReservationDetails.Selected = ((RMAReservationList)objReservations).RMAList[i].Selected;
                objRMAReservationDetails.InvTagId = ((RMAReservationList)objReservations).RMAList[i].InvTagId;
                objRMAReservationDetails.FullFillTransId = ((RMAReservationList)objReservations).RMAList[i].FullFillTransId;

                if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                {
                    {
                        // The scan has no break, so when several earlier rows share the RMANo, the
                        // last match decides Selected.
                        for (int j = 0; j < ((RMAReservationList)arrRes[iIndex]).RMAList.Count; j++)
                        {
                            // InvTagId is compared with the header of arrRes[iIndex], not with row
                            // j, so the row's own tag plays no part in the match.
                            if (objRMAReservationDetails.InvTagId == ((Reservations)arrRes[iIndex]).InvTagId && objRMAReservationDetails.RMANo == ((RMAReservationList)arrRes[iIndex]).RMAList[j].RMANo)
                            {
                                objRMAReservationDetails.Selected = ((RMAReservationList)arrRes[iIndex]).RMAList[j].Selected;
                                ((RMAReservationList)objReservations).RMAList[j].Selected = ((RMAReservationList)arrRes[iIndex]).RMAList[j].Selected;
                            }
                        }
                    }
                }
                else
                {
                    // Here arrReservations[iIndex] is objReservations itself, so each new row is
                    // matched against its own line's rows by RMANo.
                    for (int j = 0; j < ((RMAReservationList)arrReservations[iIndex]).RMAList.Count; j++)
                    {
                        if (objRMAReservationDetails.InvTagId == ((Reservations)arrReservations[iIndex]).InvTagId && objRMAReservationDetails.RMANo == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].RMANo)
                        {
                            // Only this branch sets IsReserveOrRelease. If no row matches,
                            // Selected keeps the value copied above.
                            objRMAReservationDetails.Selected = ((RMAReservationList)arrReservations[iIndex]).RMAList[j].Selected;
                            objRMAReservationDetails.IsReserveOrRelease = ((RMAReservationList)arrReservations[iIndex]).RMAList[j].IsReserveOrRelease;
                        }
                    }
                }
                // Same rule as in the other helpers: -1 targets the line's own slot, and otherwise
                // the existing group for the product.
                if (iOldIndex > -1)
                {
                    ((RMAReservationList)arrProductWiseResDetail[iOldIndex]).RMAList.Add(objRMAReservationDetails);
                }
                else
                {
                    ((RMAReservationList)arrProductWiseResDetail[iIndex]).RMAList.Add(objRMAReservationDetails);
                }

            }
        }
        #endregion
    }
}
