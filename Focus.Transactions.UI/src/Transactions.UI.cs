/*
 * Builds a fresh, editable copy of the reservation line the user has selected in the stock
 * reservation popup. CancelledResStock reads the first selected entry of arrReservations and picks
 * a list subtype from its ReserveType and ReserveBy flags. It copies the header fields and every
 * detail line into new objects, clearing the per-line quantity to reserve. The single-element
 * result is kept in arrSplittedResStock and then handed to StockReservationDetails.
 */
namespace Focus.Transactions.UI {
    using FControls;
    using Focus.Common;
    using Focus.Common.DataStructs;
    using Focus.Common.UI;
    using Focus.Company.DataStructs;
    using Focus.CoreMasters.DataStructs;
    using Focus.Export;
    using Focus.Masters.DataStructs;
    using Focus.Masters.UI;
    using Focus.MRP.DataStructs;
    using Focus.Pos.BusinessObjects;
    using Focus.Pos.UI;
    using Focus.Printing.UI;
    using Focus.RD.DataStructs;
    using Focus.Security.DataStructs;
    using Focus.Synchronization.DataStructs;
    using Focus.TranSettings.DataStructs;
    using Focus.TranSettings.UI;
    using Focus.Transactions.DataStructs;
    using FocusWpfControls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Markup;
    using ReservationType = Focus.Common.DataStructs.ReserveType;

    public partial class wndStockReservation : FPopupWindow, IComponentConnector {

        /// <summary>
        /// Needs at least one item in arrReservations with IsSelected set; with none, the first
        /// First() call throws InvalidOperationException. With several selected, the earliest in
        /// sequence order is used. Each field read reruns the Where query over the whole list
        /// rather than reusing a single lookup.
        /// </summary>
        private void CancelledResStock() {
            // Replaces any earlier array held in this field, and only slot 0 is ever filled below.
            this.arrSplittedResStock = new Reservations[1];
            // Branch order matters: Stock is tested first, then Batch reserved by batch only, then
            // Batch reserved by RMA only. Any other combination matches no branch and leaves slot
            // 0 null, for example Batch with ReserveByBin true, or with both ReserveByBatch and
            // ReserveByRMA set.
            if ((arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)ReservationType.Stock)) {
                this.arrSplittedResStock[0] = new StockReservationList();
                this.arrSplittedResStock[0].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                this.arrSplittedResStock[0].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                this.arrSplittedResStock[0].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                this.arrSplittedResStock[0].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                // Quantity and InvTagId come from the selected line, so the header matches the
                // selected line.
                this.arrSplittedResStock[0].Quantity = arrReservations.Where(p => p.IsSelected).First().Quantity;
                this.arrSplittedResStock[0].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                this.arrSplittedResStock[0].InvTagId = arrReservations.Where(p => p.IsSelected).First().InvTagId;
                ((StockReservationList)(this.arrSplittedResStock[0])).StockList = new List<StockReservationDetails>();
                // The cast relies on the selected item's runtime type agreeing with its
                // ReserveType; a Stock-typed entry that is not a StockReservationList throws
                // InvalidCastException here. ToArray takes a snapshot of the source detail list
                // before the loop copies it.
                StockReservationDetails[] _arr = ((StockReservationList)arrReservations.Where(p => p.IsSelected).First()).StockList.ToArray();
                for (int _i = 0; (_i < _arr.Length); _i = (_i + 1)) {
                    // Each detail line becomes a new object filled field by field, so values later
                    // set on the copied line are not written into the source detail object.
                    StockReservationDetails _Res = new StockReservationDetails();
                    _Res.AvailableForReserveQty = _arr[_i].AvailableForReserveQty;
                    _Res.ActualAvailableQty = _arr[_i].ActualAvailableQty;
                    _Res.AvailablePhysicalQty = _arr[_i].AvailablePhysicalQty;
                    _Res.DocumentId = _arr[_i].DocumentId;
                    _Res.InvTagName = _arr[_i].InvTagName;
                    _Res.IsReserveOrRelease = _arr[_i].IsReserveOrRelease;
                    _Res.OrderedQty = _arr[_i].OrderedQty;
                    _Res.OrderReservedQty = _arr[_i].OrderReservedQty;
                    _Res.PhysicalQty = _arr[_i].PhysicalQty;
                    _Res.ReservedQty = _arr[_i].ReservedQty;
                    // Only the amount to reserve now is reset; the reserved, ordered, physical and
                    // available figures are carried over unchanged. For example, a source line
                    // with ReservedQty 5 and ReserveQty 3 is copied as ReservedQty 5 and
                    // ReserveQty 0.
                    _Res.ReserveQty = System.Decimal.Zero;
                    _Res.VoucherNo = _arr[_i].VoucherNo;
                    _Res.InvTagId = _arr[_i].InvTagId;
                    _Res.FullFillTransId = _arr[_i].FullFillTransId;
                    ((StockReservationList)(this.arrSplittedResStock[0])).StockList.Add(_Res);
                }
            }
            else if ((arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)ReservationType.Batch)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == true)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByBin == false)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == false)) {
                // Unlike the Stock branch, the batch header also receives the three ReserveBy
                // flags from the selected entry.
                this.arrSplittedResStock[0] = new BatchReservationList();
                this.arrSplittedResStock[0].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                this.arrSplittedResStock[0].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                this.arrSplittedResStock[0].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                this.arrSplittedResStock[0].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                this.arrSplittedResStock[0].Quantity = arrReservations.Where(p => p.IsSelected).First().Quantity;
                this.arrSplittedResStock[0].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                this.arrSplittedResStock[0].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                this.arrSplittedResStock[0].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                this.arrSplittedResStock[0].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;
                this.arrSplittedResStock[0].InvTagId = arrReservations.Where(p => p.IsSelected).First().InvTagId;

                ((BatchReservationList)(this.arrSplittedResStock[0])).BatchList = new List<BatchWiseReservationDetails>();
                // Same cast rule as the stock branch: the selected entry must really be a
                // BatchReservationList, or the cast throws.
                BatchWiseReservationDetails[] _arr = ((BatchReservationList)arrReservations.Where(p => p.IsSelected).First()).BatchList.ToArray();
                for (int _i = 0; (_i < _arr.Length); _i = (_i + 1)) {
                    BatchWiseReservationDetails _Res = new BatchWiseReservationDetails();
                    _Res.AvailableForReserveQty = _arr[_i].AvailableForReserveQty;
                    _Res.ActualAvailableQty = _arr[_i].ActualAvailableQty;
                    _Res.BatchId = _arr[_i].BatchId;
                    _Res.BatchNo = _arr[_i].BatchNo;
                    _Res.ExpDate = _arr[_i].ExpDate;
                    _Res.InvTagName = _arr[_i].InvTagName;
                    _Res.IsReserveOrRelease = _arr[_i].IsReserveOrRelease;
                    _Res.MfgDate = _arr[_i].MfgDate;
                    _Res.ReservedQty = _arr[_i].ReservedQty;
                    // As with stock lines, batch identity, manufacturing and expiry dates and the
                    // reserved figure are kept, while ReserveQty starts at zero on every copied
                    // batch line.
                    _Res.ReserveQty = System.Decimal.Zero;
                    _Res.InvTagId = _arr[_i].InvTagId;
                    _Res.FullFillTransId = _arr[_i].FullFillTransId;
                    ((BatchReservationList)(this.arrSplittedResStock[0])).BatchList.Add(_Res);
                }
            }
            else if ((arrReservations.Where(p => p.IsSelected).First().ReserveType == (int)ReservationType.Batch)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByBatch == false)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByBin == false)
                && (arrReservations.Where(p => p.IsSelected).First().ReserveByRMA == true)) {
                // This branch sets identity, unit name, type, the ReserveBy flags and InvTagId on
                // the header, but no Quantity.
                this.arrSplittedResStock[0] = new RMAReservationList();
                this.arrSplittedResStock[0].ProductId = arrReservations.Where(p => p.IsSelected).First().ProductId;
                this.arrSplittedResStock[0].ProductCode = arrReservations.Where(p => p.IsSelected).First().ProductCode;
                this.arrSplittedResStock[0].ProductName = arrReservations.Where(p => p.IsSelected).First().ProductName;
                this.arrSplittedResStock[0].BaseUnitName = arrReservations.Where(p => p.IsSelected).First().BaseUnitName;
                this.arrSplittedResStock[0].ReserveType = arrReservations.Where(p => p.IsSelected).First().ReserveType;
                this.arrSplittedResStock[0].ReserveByBatch = arrReservations.Where(p => p.IsSelected).First().ReserveByBatch;
                this.arrSplittedResStock[0].ReserveByBin = arrReservations.Where(p => p.IsSelected).First().ReserveByBin;
                this.arrSplittedResStock[0].ReserveByRMA = arrReservations.Where(p => p.IsSelected).First().ReserveByRMA;
                this.arrSplittedResStock[0].InvTagId = arrReservations.Where(p => p.IsSelected).First().InvTagId;
                ((RMAReservationList)(this.arrSplittedResStock[0])).RMAList = new List<RMAWiseReservationDetails>();
                // The selected entry must be an RMAReservationList for this cast to succeed.
                RMAWiseReservationDetails[] _arr = ((RMAReservationList)arrReservations.Where(p => p.IsSelected).First()).RMAList.ToArray();
                for (int _i = 0; (_i < _arr.Length); _i = (_i + 1)) {
                    RMAWiseReservationDetails _Res = new RMAWiseReservationDetails();
                    _Res.InvTagName = _arr[_i].InvTagName;
                    _Res.RMAId = _arr[_i].RMAId;
                    _Res.RMANo = _arr[_i].RMANo;
                    // RMA lines carry no quantities in this copy; the Selected mark is copied as
                    // it stands, so RMA rows chosen in the source stay chosen in the copy.
                    _Res.Selected = _arr[_i].Selected;
                    _Res.InvTagId = _arr[_i].InvTagId;
                    _Res.FullFillTransId = _arr[_i].FullFillTransId;
                    ((RMAReservationList)(this.arrSplittedResStock[0])).RMAList.Add(_Res);
                }
            }
            // Hands over the one-element result; when none of the three branches matched, its
            // single slot is null.
            this.StockReservationDetails = this.arrSplittedResStock;
        }
    }
}
