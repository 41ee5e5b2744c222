/*
 * Presents a modal popup where the lines of a voucher are reserved against inward stock, either by
 * source voucher, by batch or by RMA, and returns the chosen reservations split by inventory tag.
 * The constructor reads tag and expiry preferences to shape the grid columns and fetches line
 * details from the server into arrReservations. For the row it was told to edit, it merges in the
 * quantities or selections held in the caller's array arrRes and works out per-entry balances.
 * Only that row, iAllowRowEditIndex, can be edited, and the stock grid's edit events check each
 * typed quantity against its balance and the line quantity. OK turns the edited row into one
 * reservation per inventory tag, or into a zero-quantity copy when the cancel flag is set,
 * publishes it through StockReservationDetails and sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Conn;
using System.Windows.Input;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndInwardReservation.xaml
    /// </summary>     

    public partial class wndInwardReservation : FControls.FPopupWindow
    {
        /// <summary>
        /// Id of the inventory tag master, read from the general preferences; it is sent with every
        /// server request and is also used to look up the tag name shown as a column header.
        /// </summary>
        int iInvTag;

        #region Declarations

        /// <summary>
        /// Index of the product row passed to the constructor, and -1 until then. It is the only
        /// row whose stock quantities can be edited, and the row that OK turns into the result.
        /// </summary>
        int iAllowRowEditIndex = -1;
        /// <summary>
        /// Lines as returned by the server, replaced on every fetch and used as the ItemsSource of
        /// grdProductDetails, so a row index in that grid is also an index into this array.
        /// </summary>
        Reservations[] arrReservations;
        /// <summary>
        /// The array the caller passed in, kept unchanged. The Assign methods and
        /// FillStockWiseReserveDetails read it at the same index as arrReservations, so they rely
        /// on the server returning the lines in the same number and order.
        /// </summary>
        Reservations[] arrRes;
        /// <summary>
        /// One summary line per distinct product, built by BindProductDetailsGrid from the
        /// stock-type lines.
        /// </summary>
        Reservations[] arrProductWiseResDetail;
        /// <summary>
        /// Result under construction in SplittedReservedStock or CancelledResStock, before it is
        /// published through StockReservationDetails.
        /// </summary>
        Reservations[] arrSplittedResStock;
        /// <summary>
        /// Name of the inventory tag master, used as the header of the tag columns; it stays empty
        /// when the tag does not apply to reservations.
        /// </summary>
        string strTagName = "";
        /// <summary>
        /// Kept from the constructor so the filter button can refetch with the same view settings.
        /// </summary>
        ResPrefVWSettings objResPref;
        /// <summary>
        /// bPopUpLoad is raised while details are being fetched, both in the constructor and in the
        /// filter handler.
        /// </summary>
        bool bPopUpLoad, bPreSelected ;
        /// <summary>
        /// Three-state tag filter sent to the server: true when the tag is assigned in the voucher,
        /// false when the tag applies but is not assigned, and null when it does not apply to
        /// reservations.
        /// </summary>
        bool? bFilterInvTag = false;
        /// <summary>
        /// Qty To Reserve value of the stock row as it was when editing began; it is put back when
        /// the new value is refused.
        /// </summary>
        decimal dPreviousQty = 0;
        /// <summary>
        /// bEdit is raised when a Qty To Reserve edit begins and lowered by the next
        /// CurrentCellChanged, so each edit is checked once. bIscancel chooses, on OK, between the
        /// split result and the zeroed copy.
        /// </summary>
        bool bEdit, bIscancel;
        /// <summary>
        /// Header id, passed to the server as the last request argument.
        /// </summary>
        int m_iHeaderId;
        #endregion
   
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="wndInwardReservation"/> class.
        /// </summary>
        /// 
        public wndInwardReservation(Reservations[] arrProductReservation, ResPrefVWSettings objResPrefVWSettings, InvTagInVoucher InvTagInRes, int iSelectedRowIndex, bool bReserveType, int iHeaderId, bool bAllowExpBatches)
        {
            InitializeComponent();
            m_iHeaderId = iHeaderId;
            // The caller's array is kept apart as arrRes because GetReservationDetails replaces
            // arrReservations with the server's lines, and the caller's earlier entries are later
            // read back from arrRes.
            arrRes = arrProductReservation;
            iAllowRowEditIndex = iSelectedRowIndex;
            // Raised for the duration of the first fetch and lowered once it has returned.
            bPopUpLoad = true;
            // Read before the fetch below, which sends this id to the server.
            iInvTag = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.GeneralPreferences, Preferences.GeneralPreferences.InvTagNo);

            // Whether expired batches may be reserved; its only effect here is whether the seventh
            // column of the product grid is shown.
            bool bAllowExpired = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.ResOptions, Preferences.ResOptions.ExpiredBatch));
            if (InvTagInRes != InvTagInVoucher.DoNotApply)
            {
                    // First() throws when no master carries this id, and that exception ends the
                    // constructor.
                    strTagName = GlobalPref.Masters.Where(p => p.ID == iInvTag).Select(p => p.Name).First();
                    // The tag column is the fourth column in the batch and RMA grids and the third
                    // column in the stock and product grids, so reordering those columns in the
                    // XAML means changing these indexes as well.
                    grdBatch.Columns[3].Header = strTagName;
                    grdRMAWiseReservation.Columns[3].Header = strTagName;
                    grdStockReservation.Columns[2].Header = strTagName;
                    grdProductDetails.Columns[2].Header = strTagName;

                    if (InvTagInRes == InvTagInVoucher.InvTagAssigned)
                    {
                        bFilterInvTag = true;
                    }
            }
            else
            {
                // The tag columns are hidden rather than removed, which keeps every column index
                // used elsewhere in this window unchanged.
                grdBatch.Columns[3].Visibility = Visibility.Hidden;
                grdRMAWiseReservation.Columns[3].Visibility = Visibility.Hidden;
                grdStockReservation.Columns[2].Visibility = Visibility.Hidden;
                grdProductDetails.Columns[2].Visibility = Visibility.Hidden;
                // null tells the server not to filter by tag at all. This differs from false,
                // which is the value when the tag applies but is not assigned.
                bFilterInvTag = null; 
            }

            if (bAllowExpired)
            {
                grdProductDetails.Columns[6].Visibility = Visibility.Visible;
            }
            else
            {
                grdProductDetails.Columns[6].Visibility = Visibility.Hidden;
            }
            objResPref = objResPrefVWSettings;
            // Must run before the selection below, because it replaces arrReservations with the
            // server's lines, which the Assign methods then index.
            GetReservationDetails(arrProductReservation, objResPref);
            bPopUpLoad = false;
            // The Assign methods take the row to fill from grdProductDetails.SelectedIndex, so the
            // selection has to be set before any of them runs.
            grdProductDetails.SelectedIndex = iSelectedRowIndex;
            // Type 2 reserves by source voucher. Type 3 reserves by batch when only ReserveByBatch
            // is set, or by RMA when only ReserveByRMA is set. Any other combination, such as one
            // with ReserveByBin, leaves the detail grids as BindReservationGrid bound them. An
            // index past the end of the server's lines throws here.
            if (arrReservations[iSelectedRowIndex].ReserveType == 2)
            {
                AssignStockReservedValue();
            }
            else if ((arrReservations[iSelectedRowIndex].ReserveType == 3) && arrReservations[iSelectedRowIndex].ReserveByBatch
               && !arrReservations[iSelectedRowIndex].ReserveByBin && !arrReservations[iSelectedRowIndex].ReserveByRMA)
            {
                AssignBatchReservedValue();
            }
            else if ((arrReservations[iSelectedRowIndex].ReserveType == 3) && !arrReservations[iSelectedRowIndex].ReserveByBatch
             && !arrReservations[iSelectedRowIndex].ReserveByBin && arrReservations[iSelectedRowIndex].ReserveByRMA)
            {
                AssignRMAReservedValue();
            }
          

        }
     

        /// <summary>
        /// Rebuilds the stock entries of the selected row in three passes and binds them to
        /// grdStockReservation. First, every stock line takes back the ReserveQty that the caller's
        /// array holds for the entry with the same VoucherNo, InvTagId and FullFillTransId. Next,
        /// the selected row gets fresh entries whose reserve, already-reserved and balance amounts
        /// start at zero. Last, entries of other lines of the same product are summed into
        /// AlreadyReserved, the row's own entries are summed into ReserveQty, and the balance is
        /// worked out.
        /// </summary>
        private void AssignStockReservedValue()
        {
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if (arrReservations[i].ReserveType == 2)
                {
                    for (int j = 0; j < ((StockReservationList)arrReservations[i]).StockList.Count; j++)
                    {
                        // For an object with the default ToString, this text is the full name of
                        // the base type. The test therefore skips lines the caller passed as plain
                        // Reservations, which could not be cast to StockReservationList.
                        if (arrRes[i].ToString() != "Focus.Transactions.DataStructs.Reservations")
                        {
                            // Only an entry that the caller holds with all three keys equal is
                            // copied. When several match, First takes the earliest, and entries
                            // with no match keep the server's ReserveQty.
                            if (((StockReservationList)arrRes[i]).StockList.Where(p => p.VoucherNo == ((StockReservationList)arrReservations[i]).StockList[j].VoucherNo
                            && p.InvTagId == ((StockReservationList)arrReservations[i]).StockList[j].InvTagId
                            && p.FullFillTransId == ((StockReservationList)arrReservations[i]).StockList[j].FullFillTransId).Count() > 0)
                            {
                                decimal dReserveQty = ((StockReservationList)arrRes[i]).StockList.Where(p => p.VoucherNo == ((StockReservationList)arrReservations[i]).StockList[j].VoucherNo
                                && p.InvTagId == ((StockReservationList)arrReservations[i]).StockList[j].InvTagId
                                && p.FullFillTransId == ((StockReservationList)arrReservations[i]).StockList[j].FullFillTransId).First().ReserveQty;
                                ((StockReservationList)arrReservations[i]).StockList[j].ReserveQty = dReserveQty;
                            }
                        }
                    }
                }
            }

            // Fresh entries for the selected row, so the sums in the next pass start from zero
            // instead of adding onto the quantities restored above.
            StockReservationDetails[] arrStockRes = new StockReservationDetails[((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList.Count];
            for (int c = 0; c < arrStockRes.Length; c++)
            {
                arrStockRes[c] = new StockReservationDetails();
                arrStockRes[c].AvailableForReserveQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].AvailableForReserveQty;
                arrStockRes[c].ActualAvailableQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].ActualAvailableQty;

                arrStockRes[c].AvailablePhysicalQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].AvailablePhysicalQty;
                arrStockRes[c].DocumentId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].DocumentId;
                arrStockRes[c].InvTagName = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].InvTagName;
                arrStockRes[c].IsReserveOrRelease = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].IsReserveOrRelease;
                arrStockRes[c].OrderedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].OrderedQty;
                arrStockRes[c].OrderReservedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].OrderReservedQty;

                arrStockRes[c].PhysicalQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].PhysicalQty;
                arrStockRes[c].ReservedQty = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].ReservedQty;
                arrStockRes[c].ReserveQty = 0;
                arrStockRes[c].AlreadyReserved = 0;
                arrStockRes[c].VoucherNo = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].VoucherNo;
                arrStockRes[c].InvTagId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].InvTagId;
                arrStockRes[c].FullFillTransId = ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList[c].FullFillTransId;
                arrStockRes[c].BalanceQty = 0;
            }
            // Example: the selected row and another line of the same product both list voucher V
            // with tag 1 and FullFillTransId 0, holding ReserveQty 3 and 4. The new entry for V
            // ends with ReserveQty 3 and AlreadyReserved 4. The selected row still holds its
            // restored values during this loop, because its list is only replaced after it.
            for (int i = 0; i < arrReservations.Length; i++)
            {
                // grdProductDetails.Items follows arrReservations, its ItemsSource, so this
                // compares against the product of the selected line. Lines of other reserve types
                // are skipped even when they are for the same product.
                if ((arrReservations[i].ReserveType == 2) && (arrReservations[i].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId)
                  )
                {
                    for (int j = 0; j < ((StockReservationList)arrReservations[i]).StockList.Count; j++)
                    {
                        for (int k = 0; k < arrStockRes.Length; k++)
                        {
                            if (i != grdProductDetails.SelectedIndex)
                            {
                                if (arrStockRes[k].VoucherNo == ((StockReservationList)arrReservations[i]).StockList[j].VoucherNo
                                    && arrStockRes[k].InvTagId == ((StockReservationList)arrReservations[i]).StockList[j].InvTagId
                                     && arrStockRes[k].FullFillTransId == ((StockReservationList)arrReservations[i]).StockList[j].FullFillTransId
                                    )
                                {
                                    // Adding rather than assigning lets several other lines that
                                    // hold the same entry total up.
                                    arrStockRes[k].AlreadyReserved = arrStockRes[k].AlreadyReserved + ((StockReservationList)arrReservations[i]).StockList[j].ReserveQty;
                                }
                            }
                            else
                            {
                                if (arrStockRes[k].VoucherNo == ((StockReservationList)arrReservations[i]).StockList[j].VoucherNo
                                    && arrStockRes[k].InvTagId == ((StockReservationList)arrReservations[i]).StockList[j].InvTagId
                                      && arrStockRes[k].FullFillTransId == ((StockReservationList)arrReservations[i]).StockList[j].FullFillTransId
                                    )
                                {
                                    // On the selected row itself, its restored quantity is carried
                                    // into the new entry.
                                    arrStockRes[k].ReserveQty = arrStockRes[k].ReserveQty + ((StockReservationList)arrReservations[i]).StockList[j].ReserveQty;
                                }
                            }
                        }
                    }
                }
            }
            // An entry with FullFillTransId above zero is limited by its order, OrderedQty minus
            // ReservedQty, whatever other lines hold. Any other entry is limited by stock:
            // PhysicalQty 10 with ReservedQty 2 and AlreadyReserved 4 leaves a balance of 6.
            for (int c = 0; c < arrStockRes.Length; c++)
            {
                if (arrStockRes[c].FullFillTransId > 0)
                {
                    arrStockRes[c].BalanceQty = arrStockRes[c].OrderedQty - arrStockRes[c].ReservedQty;
                }
                else
                {
                    arrStockRes[c].BalanceQty = arrStockRes[c].PhysicalQty - arrStockRes[c].ReservedQty - arrStockRes[c].AlreadyReserved;
                }
            }
          
            ((StockReservationList)arrReservations[grdProductDetails.SelectedIndex]).StockList = arrStockRes.ToList();
            // grdStockReservation_CurrentCellChanged casts this ItemsSource to
            // StockReservationDetails[], so the source has to stay an array of that type.
            grdStockReservation.ItemsSource = arrStockRes;
        }

     

        /// <summary>
        /// Batch counterpart of AssignStockReservedValue, for lines reserved by batch only. It
        /// restores the caller's ReserveQty matched on BatchNo, InvTagId and FullFillTransId and
        /// rebuilds the selected row's entries with zeroed amounts. It then sums other lines of the
        /// same product into AlreadyReserved and binds the result to grdBatch.
        /// </summary>
        private void AssignBatchReservedValue()
        {
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if ((arrReservations[i].ReserveType == 3) && arrReservations[i].ReserveByBatch
                  && !arrReservations[i].ReserveByBin && !arrReservations[i].ReserveByRMA)
                {
                    for (int j = 0; j < ((BatchReservationList)arrReservations[i]).BatchList.Count; j++)
                    {
                        // Skips lines the caller passed as the plain base type, which could not be
                        // cast to BatchReservationList.
                        if (arrRes[i].ToString() != "Focus.Transactions.DataStructs.Reservations")
                        {
                            if (((BatchReservationList)arrRes[i]).BatchList.Where(p => p.BatchNo == ((BatchReservationList)arrReservations[i]).BatchList[j].BatchNo
                                 && p.InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                   && p.FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId
                                ).Count() > 0)
                            {
                                // The earliest matching entry from the caller supplies the
                                // quantity; entries with no match keep the server's value.
                                decimal dReserveQty = ((BatchReservationList)arrRes[i]).BatchList.Where(p => p.BatchNo == ((BatchReservationList)arrReservations[i]).BatchList[j].BatchNo
                                   && p.InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                     && p.FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId
                                    ).First().ReserveQty;
                                ((BatchReservationList)arrReservations[i]).BatchList[j].ReserveQty = dReserveQty;
                            }
                        }
                    }
                }
            }
            // Copies the availability, batch and date fields of each entry of the selected row.
            // ReserveQty, AlreadyReserved and BalanceQty start at zero so the pass below can add
            // into them.
            BatchWiseReservationDetails[] arrBatchRes = new BatchWiseReservationDetails[((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList.Count];
            for (int c = 0; c < arrBatchRes.Length; c++)
            {
                arrBatchRes[c] = new BatchWiseReservationDetails();         

                arrBatchRes[c].ActualAvailableQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].ActualAvailableQty;
                arrBatchRes[c].AvailableForReserveQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].AvailableForReserveQty;
                arrBatchRes[c].BatchId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].BatchId;
                arrBatchRes[c].BatchNo = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].BatchNo;
                arrBatchRes[c].BatchQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].BatchQty;
                arrBatchRes[c].ExpDate = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].ExpDate;
                arrBatchRes[c].FullFillTransId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].FullFillTransId;
                arrBatchRes[c].InvTagId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].InvTagId;
                arrBatchRes[c].InvTagName = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].InvTagName;
                arrBatchRes[c].IsReserveOrRelease = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].IsReserveOrRelease;
                arrBatchRes[c].MfgDate = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].MfgDate;
                arrBatchRes[c].ReservedQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[c].ReservedQty;
                arrBatchRes[c].ReserveQty = 0;
                arrBatchRes[c].AlreadyReserved = 0;
                arrBatchRes[c].BalanceQty = 0;
                arrBatchRes[c].BalanceQty = 0;
            }
            // Same split as for stock: a match on another line of this product adds to
            // AlreadyReserved, and a match on the selected row adds to ReserveQty.
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if ((arrReservations[i].ReserveType == 3) && arrReservations[i].ReserveByBatch
                    && !arrReservations[i].ReserveByBin && !arrReservations[i].ReserveByRMA
                    && (arrReservations[i].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
                {
                    for (int j = 0; j < ((BatchReservationList)arrReservations[i]).BatchList.Count; j++)
                    {
                        for (int k = 0; k < arrBatchRes.Length; k++)
                        {
                            if (i != grdProductDetails.SelectedIndex)
                            {
                                if (arrBatchRes[k].BatchNo == ((BatchReservationList)arrReservations[i]).BatchList[j].BatchNo
                                   && arrBatchRes[k].InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                   && arrBatchRes[k].FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId)
                                {
                                    arrBatchRes[k].AlreadyReserved = arrBatchRes[k].AlreadyReserved + ((BatchReservationList)arrReservations[i]).BatchList[j].ReserveQty;
                                }
                            }
                            else
                            {
                                if (arrBatchRes[k].BatchNo == ((BatchReservationList)arrReservations[i]).BatchList[j].BatchNo
                                  && arrBatchRes[k].InvTagId == ((BatchReservationList)arrReservations[i]).BatchList[j].InvTagId
                                   && arrBatchRes[k].FullFillTransId == ((BatchReservationList)arrReservations[i]).BatchList[j].FullFillTransId)
                                {
                                    arrBatchRes[k].ReserveQty = arrBatchRes[k].ReserveQty + ((BatchReservationList)arrReservations[i]).BatchList[j].ReserveQty;
                                }
                            }
                        }
                    }
                }
            }
            // Every batch entry is limited by what the batch holds: BatchQty 20 with ReservedQty 5
            // and AlreadyReserved 3 leaves 12. Unlike stock, FullFillTransId does not change this
            // formula.
            for (int c = 0; c < arrBatchRes.Length; c++)
            {
                arrBatchRes[c].BalanceQty = arrBatchRes[c].BatchQty - arrBatchRes[c].ReservedQty - arrBatchRes[c].AlreadyReserved;
            }
            ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList = arrBatchRes.ToList();
            grdBatch.ItemsSource = arrBatchRes;
        }

        /// <summary>
        /// RMA counterpart, where entries are chosen with the Selected flag instead of a quantity.
        /// The caller's Selected value is restored by RMANo, InvTagId and FullFillTransId, and the
        /// selected row gets fresh unselected entries. A match on another line of the same product
        /// marks AlreadySelected, while a match on the row itself copies Selected.
        /// </summary>
        private void AssignRMAReservedValue()
        {
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if ((arrReservations[i].ReserveType == 3) && !arrReservations[i].ReserveByBatch
                    && !arrReservations[i].ReserveByBin && arrReservations[i].ReserveByRMA)
                {
                    for (int j = 0; j < ((RMAReservationList)arrReservations[i]).RMAList.Count; j++)
                    {
                        if (arrRes[i].ToString() != "Focus.Transactions.DataStructs.Reservations")
                        {
                            if (((RMAReservationList)arrRes[i]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[i]).RMAList[j].RMANo
                                    && p.InvTagId == ((RMAReservationList)arrReservations[i]).RMAList[j].InvTagId
                                      && p.FullFillTransId == ((RMAReservationList)arrReservations[i]).RMAList[j].FullFillTransId
                                    
                                    ).Count() > 0)
                            {
                                // Only the Selected flag is taken from the caller's entry; RMA
                                // entries carry no quantity here.
                                bool bSelected = ((RMAReservationList)arrRes[i]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[i]).RMAList[j].RMANo
                                 && p.InvTagId == ((RMAReservationList)arrReservations[i]).RMAList[j].InvTagId
                                   && p.FullFillTransId == ((RMAReservationList)arrReservations[i]).RMAList[j].FullFillTransId
                                    ).First().Selected;
                                ((RMAReservationList)arrReservations[i]).RMAList[j].Selected = bSelected;
                            }
                        }
                    }
                }
            }


            RMAWiseReservationDetails[] arrRMARes = new RMAWiseReservationDetails[((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList.Count];
            for (int c = 0; c < arrRMARes.Length; c++)
            {
                arrRMARes[c] = new RMAWiseReservationDetails();               
                arrRMARes[c].FullFillTransId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].FullFillTransId;
                arrRMARes[c].InvTagId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].InvTagId;
                arrRMARes[c].InvTagName = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].InvTagName;
                arrRMARes[c].IsReserveOrRelease = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].IsReserveOrRelease;
                arrRMARes[c].RMAId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].RMAId;
                arrRMARes[c].RMANo = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[c].RMANo;
                arrRMARes[c].Selected = false;
            }
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if ((arrReservations[i].ReserveType == 3) && !arrReservations[i].ReserveByBatch
                    && !arrReservations[i].ReserveByBin && arrReservations[i].ReserveByRMA
                 && (arrReservations[i].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
                {
                    for (int j = 0; j < ((RMAReservationList)arrReservations[i]).RMAList.Count; j++)
                    {
                        for (int k = 0; k < arrRMARes.Length; k++)
                        {
                            if (i != grdProductDetails.SelectedIndex)
                            {
                                if (arrRMARes[k].RMANo == ((RMAReservationList)arrReservations[i]).RMAList[j].RMANo
                                 && arrRMARes[k].InvTagId == ((RMAReservationList)arrReservations[i]).RMAList[j].InvTagId
                                      && arrRMARes[k].FullFillTransId == ((RMAReservationList)arrReservations[i]).RMAList[j].FullFillTransId)
                                {
                                    // The OR keeps an entry marked once any other line of the
                                    // product has picked it, whatever order the lines come in.
                                    arrRMARes[k].AlreadySelected = arrRMARes[k].AlreadySelected || ((RMAReservationList)arrReservations[i]).RMAList[j].Selected;
                                }
                            }
                            else
                            {
                                if (arrRMARes[k].RMANo == ((RMAReservationList)arrReservations[i]).RMAList[j].RMANo
                                 && arrRMARes[k].InvTagId == ((RMAReservationList)arrReservations[i]).RMAList[j].InvTagId
                                      && arrRMARes[k].FullFillTransId == ((RMAReservationList)arrReservations[i]).RMAList[j].FullFillTransId)
                                {
                                    // Unlike the quantity grids, a later match replaces the value
                                    // rather than adding to it, so with duplicate entries the last
                                    // one decides.
                                    arrRMARes[k].Selected = ((RMAReservationList)arrReservations[i]).RMAList[j].Selected;
                                }
                            }
                        }
                    }
                }
            }
            ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList = arrRMARes.ToList();
            // The stored list keeps every entry, but the grid shows only those no other line of
            // the product has picked, so from here one RMA cannot be chosen for two lines.
            grdRMAWiseReservation.ItemsSource = arrRMARes.Where(p => !p.AlreadySelected).ToArray();
        }

        /// <summary>
        /// Builds the OK result for the editable row. Its entries with ReserveQty above zero, or
        /// with Selected set for RMA, are grouped by InvTagId. Each group becomes a new reservation
        /// of the row's type that carries the product fields, the tag and copies of its entries.
        /// Example: stock entries tag 1 qty 2, tag 1 qty 3 and tag 2 qty 1 give two reservations,
        /// tag 1 with Quantity 5 and tag 2 with Quantity 1.
        /// </summary>
        private void SplittedReservedStock()
        {
            StockReservationDetails[] arrReserResStock = null;
            BatchWiseReservationDetails[] arrBatchResStock = null;
            RMAWiseReservationDetails[] arrRMAWiseResMaster = null;
            // These stay empty unless the row is one of the three handled types, in which case the
            // result is an empty array.
            int[] arrInvTag = new int[0];
            arrSplittedResStock = new Reservations[0];
            if (arrReservations[iAllowRowEditIndex].ReserveType == 2)
            {
                // Counts the distinct tags among entries that have something reserved. This equals
                // the length of arrInvTag computed next, and it sizes the result.
                int iGroupCount = (from i in ((StockReservationList)arrReservations[iAllowRowEditIndex]).StockList.Where(p=>p.ReserveQty>0).ToArray()
                                   select i.InvTagId).ToList().Distinct().Count();

                // The same distinct tag ids, which key the groups built below.
                arrInvTag = (from i in ((StockReservationList)arrReservations[iAllowRowEditIndex]).StockList.Where(p=>p.ReserveQty>0).ToArray()
                             select i.InvTagId).ToList().Distinct().ToArray();

                 arrSplittedResStock = new Reservations[iGroupCount];

                 // Only entries with a positive ReserveQty go into the result; entries at zero or
                 // below are dropped.
                 arrReserResStock = ((StockReservationList)arrReservations[iAllowRowEditIndex]).StockList.Where(p=>p.ReserveQty>0).ToArray();

            }
            else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && arrReservations[iAllowRowEditIndex].ReserveByBatch
                    && !arrReservations[iAllowRowEditIndex].ReserveByBin && !arrReservations[iAllowRowEditIndex].ReserveByRMA)
            {

                // Batch entries are grouped exactly as stock entries are, by tag among those with
                // a positive ReserveQty.
                int iGroupCount = (from i in ((BatchReservationList)arrReservations[iAllowRowEditIndex]).BatchList.Where(p=>p.ReserveQty>0).ToArray()
                                   select i.InvTagId).ToList().Distinct().Count();

                arrInvTag = (from i in ((BatchReservationList)arrReservations[iAllowRowEditIndex]).BatchList.Where(p=>p.ReserveQty>0).ToArray()
                             select i.InvTagId).ToList().Distinct().ToArray();
                 arrSplittedResStock = new Reservations[iGroupCount];

                 arrBatchResStock = ((BatchReservationList)arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > 0).ToArray();

            }
            else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && !arrReservations[iAllowRowEditIndex].ReserveByBatch
               && !arrReservations[iAllowRowEditIndex].ReserveByBin && arrReservations[iAllowRowEditIndex].ReserveByRMA == true)
            {

                int iGroupCount = (from i in ((RMAReservationList)arrReservations[iAllowRowEditIndex]).RMAList.Where(p=>p.Selected).ToArray()
                                   select i.InvTagId).ToList().Distinct().Count();

                arrInvTag = (from i in ((RMAReservationList)arrReservations[iAllowRowEditIndex]).RMAList.Where(p=>p.Selected).ToArray()
                             select i.InvTagId).ToList().Distinct().ToArray();
                arrSplittedResStock = new Reservations[iGroupCount];
                // RMA entries are chosen by their Selected flag, not by a quantity.
                arrRMAWiseResMaster =((RMAReservationList)arrReservations[iAllowRowEditIndex]).RMAList.Where(p=>p.Selected).ToArray();
            }

          
            // Index j walks the distinct tags, so arrSplittedResStock[j] is the group for
            // arrInvTag[j].
            for (int j = 0; j < arrInvTag.Length; j++)
            {
                if (arrReservations[iAllowRowEditIndex].ReserveType == 2)
                {
                    arrSplittedResStock[j] = new StockReservationList();
                    arrSplittedResStock[j].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[j].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[j].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    
                    arrSplittedResStock[j].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[j].InvTagId = arrInvTag[j];

                    ((StockReservationList)arrSplittedResStock[j]).StockList = new List<StockReservationDetails>();
                   

                    // Takes the entries of the current tag only. Each copy keeps its own
                    // ReserveQty, which is also added to the group's Quantity.
                    StockReservationDetails[] arrStockRes = arrReserResStock.Where(p => p.InvTagId == arrInvTag[j] ).ToArray();
                    for (int k = 0; k < arrStockRes.Length; k++)
                    {
                        StockReservationDetails stockRes =  new StockReservationDetails();

                        stockRes.AvailableForReserveQty = arrStockRes[k].AvailableForReserveQty;
                        stockRes.ActualAvailableQty = arrStockRes[k].ActualAvailableQty;

                        stockRes.AvailablePhysicalQty = arrStockRes[k].AvailablePhysicalQty;
                        stockRes.DocumentId = arrStockRes[k].DocumentId;
                        stockRes.InvTagName = arrStockRes[k].InvTagName;
                        stockRes.IsReserveOrRelease = arrStockRes[k].IsReserveOrRelease;
                        stockRes.OrderedQty = arrStockRes[k].OrderedQty;
                        stockRes.OrderReservedQty = arrStockRes[k].OrderReservedQty;

                        stockRes.PhysicalQty = arrStockRes[k].PhysicalQty;
                        stockRes.ReservedQty = arrStockRes[k].ReservedQty;
                        if (arrSplittedResStock[j].InvTagId == arrStockRes[k].InvTagId)
                        {
                            stockRes.ReserveQty = arrStockRes[k].ReserveQty;
                        }
                        else
                        {
                            stockRes.ReserveQty = 0;
                        }
                        stockRes.VoucherNo = arrStockRes[k].VoucherNo;
                        stockRes.InvTagId = arrStockRes[k].InvTagId;
                        stockRes.FullFillTransId = arrStockRes[k].FullFillTransId;
                        ((StockReservationList)arrSplittedResStock[j]).StockList.Add(stockRes);
                        arrSplittedResStock[j].Quantity = arrSplittedResStock[j].Quantity + arrStockRes[k].ReserveQty;
                    }
                }
                else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && arrReservations[iAllowRowEditIndex].ReserveByBatch
                    && !arrReservations[iAllowRowEditIndex].ReserveByBin && !arrReservations[iAllowRowEditIndex].ReserveByRMA)
                {
                    arrSplittedResStock[j] = new BatchReservationList();
                    arrSplittedResStock[j].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[j].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[j].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    arrSplittedResStock[j].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[j].InvTagId = arrInvTag[j];
                    ((BatchReservationList)arrSplittedResStock[j]).BatchList = new List<BatchWiseReservationDetails>();

                    // Batch entries of the current tag; each copy keeps its ReserveQty, which is
                    // added to the group's Quantity.
                    BatchWiseReservationDetails[] arrBatchRes = arrBatchResStock.Where(p => p.InvTagId == arrInvTag[j]).ToArray();
                    for (int k = 0; k < arrBatchRes.Length; k++)
                    {
                        BatchWiseReservationDetails batchRes = new BatchWiseReservationDetails();

                        batchRes.AvailableForReserveQty = arrBatchRes[k].AvailableForReserveQty;
                        batchRes.ActualAvailableQty = arrBatchRes[k].ActualAvailableQty;
                        batchRes.BatchId = arrBatchRes[k].BatchId;
                        batchRes.BatchNo =  arrBatchRes[k].BatchNo;
                        batchRes.ExpDate = arrBatchRes[k].ExpDate;
                        batchRes.InvTagName = arrBatchRes[k].InvTagName;
                        batchRes.IsReserveOrRelease = arrBatchRes[k].IsReserveOrRelease;
                        batchRes.MfgDate = arrBatchRes[k].MfgDate;
                        batchRes.ReservedQty = arrBatchRes[k].ReservedQty;
                        batchRes.ReserveQty = arrBatchRes[k].ReserveQty;
                        batchRes.InvTagId = arrBatchRes[k].InvTagId;
                        batchRes.FullFillTransId = arrBatchRes[k].FullFillTransId;
                        ((BatchReservationList)arrSplittedResStock[j]).BatchList.Add(batchRes);
                        arrSplittedResStock[j].Quantity = arrSplittedResStock[j].Quantity + arrBatchRes[k].ReserveQty;
                    }
                }
                else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && !arrReservations[iAllowRowEditIndex].ReserveByBatch
                   && !arrReservations[iAllowRowEditIndex].ReserveByBin && arrReservations[iAllowRowEditIndex].ReserveByRMA == true)
                {
                    arrSplittedResStock[j] = new RMAReservationList();
                    arrSplittedResStock[j].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[j].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[j].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    arrSplittedResStock[j].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[j].InvTagId = arrInvTag[j];
                    ((RMAReservationList)arrSplittedResStock[j]).RMAList = new List<RMAWiseReservationDetails>();

                    // Selected RMA entries of the current tag.
                    RMAWiseReservationDetails[] arrRMARes = arrRMAWiseResMaster.Where(p => p.InvTagId == (arrInvTag[j])).ToArray();
                    for (int k = 0; k < arrRMARes.Length; k++)
                    {
                        RMAWiseReservationDetails rmaRes = new RMAWiseReservationDetails();
                        rmaRes.InvTagName = arrRMARes[k].InvTagName;
                        rmaRes.RMAId = arrRMARes[k].RMAId;
                        rmaRes.RMANo = arrRMARes[k].RMANo;
                        rmaRes.Selected = arrRMARes[k].Selected;
                        rmaRes.InvTagId = arrRMARes[k].InvTagId;
                        rmaRes.FullFillTransId = arrRMARes[k].FullFillTransId;

                        ((RMAReservationList)arrSplittedResStock[j]).RMAList.Add(rmaRes);
                    }
                    // For RMA the group quantity is the number of selected entries in the group,
                    // one per RMA.
                    arrSplittedResStock[j].Quantity = Convert.ToDecimal(arrRMARes.Length);
                }
            }
            // bPendingSales is raised on every reservation in the result before it is published.
            arrSplittedResStock.ToList().ForEach(p =>
                    {
                        p.bPendingSales = true;
                    }
               );
            // Published through the property, which the caller reads after the dialog returns
            // true.
            StockReservationDetails = arrSplittedResStock.ToArray();
        }

        /// <summary>
        /// Holds the result built by OK and is null until OK runs. For a row of an unhandled type
        /// it is an empty array from SplittedReservedStock, or a one-element array holding null
        /// from CancelledResStock.
        /// </summary>
        public Reservations[] StockReservationDetails { get { return m_Reservations; } set { m_Reservations = value; } }

        Reservations[] m_Reservations;
       

        /// <summary>
        /// Asks the server for reservation detail for every line, applying the tag filter and the
        /// due-date checkbox, then rebinds both grids. An exception is shown; on a reload it leaves
        /// the earlier data and grids as they were, and on the first load it ends the constructor.
        /// </summary>
        private void GetReservationDetails(Reservations[] arrProductReservation, ResPrefVWSettings objResPrefVWSettings)
        {
            try
            {
                Output objResult = new Output();
                // On a reload the argument is arrReservations itself, so this assignment leaves
                // nothing changed if the call below fails.
                arrReservations = arrProductReservation;
                // The arguments go as a positional array: method id, lines, view settings, tag id,
                // tag filter, due-date filter and header id. Convert.ToBoolean turns an unchecked
                // or indeterminate checkbox into false.
                objResult = Connection.CallServeRequest(ServiceType.Transaction, new object[]{TransMethods.GetReservationDetails_117,
                                         arrReservations, objResPrefVWSettings, iInvTag, bFilterInvTag, Convert.ToBoolean(chkFilterOnDueDate.IsChecked), m_iHeaderId});
                // ReturnData must be a List<Reservations>. Anything else makes the cast throw, and
                // the exception lands in the handler below.
                arrReservations = ((List<Reservations>)objResult.ReturnData).ToArray();
                // Opens the tab of the first line that has entries before the product grid is
                // rebound to the new lines.
                BindReservationGrid();
                grdProductDetails.ItemsSource = arrReservations;
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message);
                // A window still being built has no earlier details to keep showing, so it is not
                // built at all.
                if (!IsLoaded)
                    throw;
            }
        }

        /// <summary>
        /// Copies quantities from an earlier set of reservations into arrReservations. Lines are
        /// paired by ReqTransactionId, and entries are paired by position and copied only where
        /// FullFillTransId at that position agrees. Stock and batch entries take ReserveQty and
        /// ReservedQty, while RMA entries are set to Selected. A null or empty argument changes
        /// nothing, and any exception stops the copy where it is without being reported.
        /// </summary>
        private void FillOldReservedStock(Reservations[] arrAlreadyResDetails)
        {
            try
            {
                if (arrAlreadyResDetails == null)
                {
                    return;
                }
                if (arrAlreadyResDetails.Length > 0)
                {
                    for (int i = 0; i < arrReservations.Length; i++)
                    {
                        for (int j = 0; j < arrAlreadyResDetails.Length; j++)
                        {
                            // Every earlier line with the same ReqTransactionId is copied in turn,
                            // so when there are duplicates the last one wins.
                            if (arrReservations[i].ReqTransactionId == arrAlreadyResDetails[j].ReqTransactionId)
                            {
                                if (arrReservations[i].ReserveType == 2)
                                {                  
                                for (int k = 0; k < ((StockReservationList)arrReservations[i]).StockList.Count; k++)
                                {
                                    // The earlier line's list is read at the same position k, so
                                    // it must be at least as long as the current list; otherwise
                                    // the out-of-range index throws and the handler below ends the
                                    // copy.
                                    if (((StockReservationList)arrReservations[i]).StockList[k].FullFillTransId == ((StockReservationList)arrAlreadyResDetails[j]).StockList[k].FullFillTransId)
                                    {
                                        ((StockReservationList)arrReservations[i]).StockList[k].ReserveQty = ((StockReservationList)arrAlreadyResDetails[j]).StockList[k].ReserveQty;
                                        ((StockReservationList)arrReservations[i]).StockList[k].ReservedQty = ((StockReservationList)arrAlreadyResDetails[j]).StockList[k].ReservedQty;
                                    }
                                }
                                // Refreshes the bound grid so the copied values show.
                                grdStockReservation.Items.Refresh();
                                }

                                else if ((arrReservations[i].ReserveType == 3) && arrReservations[i].ReserveByBatch
                                           && !arrReservations[i].ReserveByBin && !arrReservations[i].ReserveByRMA)
                                {
                                    for (int k = 0; k < ((BatchReservationList)arrReservations[i]).BatchList.Count; k++)
                                    {
                                        if (((BatchReservationList)arrReservations[i]).BatchList[k].FullFillTransId == ((BatchReservationList)arrAlreadyResDetails[j]).BatchList[k].FullFillTransId)
                                        {
                                            ((BatchReservationList)arrReservations[i]).BatchList[k].ReserveQty = ((BatchReservationList)arrAlreadyResDetails[j]).BatchList[k].ReserveQty;
                                            ((BatchReservationList)arrReservations[i]).BatchList[k].ReservedQty = ((BatchReservationList)arrAlreadyResDetails[j]).BatchList[k].ReservedQty;
                                        }
                                    }
                                    grdBatch.Items.Refresh();
                                }
                                else if ((arrReservations[i].ReserveType == 3) && !arrReservations[i].ReserveByBatch
                                    && !arrReservations[i].ReserveByBin && arrReservations[i].ReserveByRMA == true)
                                {
                                    for (int k = 0; k < ((RMAReservationList)arrReservations[i]).RMAList.Count; k++)
                                    {
                                        // An agreeing entry is marked selected whatever its
                                        // earlier Selected value was.
                                        if (((RMAReservationList)arrReservations[i]).RMAList[k].FullFillTransId == ((RMAReservationList)arrAlreadyResDetails[j]).RMAList[k].FullFillTransId)
                                        {
                                            ((RMAReservationList)arrReservations[i]).RMAList[k].Selected = true;
                                        }
                                    }
                                    grdRMAWiseReservation.Items.Refresh();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Builds arrProductWiseResDetail with one summary per product. The first stock line of a
        /// product gets a new StockReservationList at its own index, and later lines of that
        /// product append their stock entries to that summary through FillStockWiseReserveDetails.
        /// Any exception is dropped, leaving the array as far as it got.
        /// </summary>
        private void BindProductDetailsGrid()
        {
            try
            {

                arrProductWiseResDetail = new Reservations[arrReservations.Length];
                bool bSummarise = false;
                for (int i = 0; i < arrReservations.Length; i++)
                {
                    for (int j = 0; j < arrProductWiseResDetail.Length - 1; j++)
                    {
                        // The first empty slot ends the scan with no match.
                        if (arrProductWiseResDetail[j] == null)
                        {
                            bSummarise = false;
                            break;
                        }
                        if (arrProductWiseResDetail[j].ProductId == arrReservations[i].ProductId
                            )
                        {
                            // A slot with the same product receives this line's entries, and no
                            // new slot is made for the line.
                            FillStockWiseReserveDetails(arrReservations[i], i, j);
                            bSummarise = true;
                            break;
                        }
                        else
                        {
                            bSummarise = false;
                            if (arrProductWiseResDetail.Where(q => q != null).Select(p => p.ProductId).Contains(arrReservations[i].ProductId))
                            {
                                break;
                            }
                        }
                    }

                    // A line with no matching slot starts a summary only when it is a stock line;
                    // lines of other types leave their slot empty, and that slot is dropped below.
                    if (bSummarise == false)
                    {
                        if (arrReservations[i].ReserveType == 2)
                        {
                            arrProductWiseResDetail[i] = new StockReservationList();
                            arrProductWiseResDetail[i].ProductId = arrReservations[i].ProductId;
                            arrProductWiseResDetail[i].ProductCode = arrReservations[i].ProductCode;
                            arrProductWiseResDetail[i].ProductName = arrReservations[i].ProductName;
                            arrProductWiseResDetail[i].Quantity= arrReservations[i].Quantity;
                            arrProductWiseResDetail[i].ReserveType = arrReservations[i].ReserveType;
                            arrProductWiseResDetail[i].InvTagId = arrReservations[i].InvTagId;

                            ((StockReservationList)arrProductWiseResDetail[i]).StockList = new List<StockReservationDetails>();
                           
                            FillStockWiseReserveDetails (arrReservations[i], i, -1);
                        }
                    }
                }
               

                // OfType drops the empty slots. For example, lines P, P, Q fill slots [P, empty,
                // Q], which become [P, Q], with P holding the entries of both P lines.
                arrProductWiseResDetail = arrProductWiseResDetail.OfType<Reservations>().ToList().ToArray();   
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Appends a copy of each stock entry of line iIndex to summary slot iOldIndex, or to slot
        /// iIndex when iOldIndex is -1. ReserveQty comes from the caller's array at the same index
        /// and entry position, unless the caller's line is the plain base type, in which case the
        /// line's own ReserveQty is used.
        /// </summary>
        private void FillStockWiseReserveDetails(Reservations objReservations, int iIndex, int iOldIndex)
        {

            for (int k = 0; k < ((StockReservationList)arrReservations[iIndex]).StockList.Count; k++)
            {
                StockReservationDetails arrStockList = new StockReservationDetails();

                arrStockList.AvailableForReserveQty = ((StockReservationList)objReservations).StockList[k].AvailableForReserveQty;
                arrStockList.ActualAvailableQty = ((StockReservationList)objReservations).StockList[k].AvailableForReserveQty;
                arrStockList.AvailablePhysicalQty = ((StockReservationList)objReservations).StockList[k].AvailablePhysicalQty;
                arrStockList.DocumentId = ((StockReservationList)objReservations).StockList[k].DocumentId;
                arrStockList.InvTagName = ((StockReservationList)objReservations).StockList[k].InvTagName;
                arrStockList.IsReserveOrRelease = ((StockReservationList)objReservations).StockList[k].IsReserveOrRelease;
                arrStockList.OrderedQty = ((StockReservationList)objReservations).StockList[k].OrderedQty;


                arrStockList.OrderReservedQty = ((StockReservationList)objReservations).StockList[k].OrderReservedQty;

                arrStockList.PhysicalQty = ((StockReservationList)objReservations).StockList[k].PhysicalQty;
                arrStockList.ReservedQty =  ((StockReservationList)objReservations).StockList[k].ReservedQty;
                arrStockList.VoucherNo = ((StockReservationList)objReservations).StockList[k].VoucherNo;
                arrStockList.InvTagId = ((StockReservationList)objReservations).StockList[k].InvTagId;


                if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
                {
                    // Writing the value back as well keeps the line and its summary copy holding
                    // the same quantity.
                    arrStockList.ReserveQty = ((StockReservationList)arrRes[iIndex]).StockList[k].ReserveQty;
                    ((StockReservationList)arrReservations[iIndex]).StockList[k].ReserveQty = ((StockReservationList)arrRes[iIndex]).StockList[k].ReserveQty;
                }
                else
                {
                    arrStockList.ReserveQty = ((StockReservationList)arrReservations[iIndex]).StockList[k].ReserveQty;
                }


               
                if (iOldIndex > -1)
                {
                    ((StockReservationList)arrProductWiseResDetail[iOldIndex]).StockList.Add(arrStockList);
                }
                else
                {
                    ((StockReservationList)arrProductWiseResDetail[iIndex]).StockList.Add(arrStockList);
                }
            }
        }

        /// <summary>
        /// Opens the detail tab for the first line whose entry list is not empty. It binds that
        /// list to the stock, batch or RMA grid, selects the line in grdProductDetails and shows
        /// only that tab, at index 0, 1 or 2. When no line has entries, the grids, tabs and
        /// selection stay as they were.
        /// </summary>
        private void BindReservationGrid()
        {
            for (int i = 0; i < arrReservations.Length; i++)
            {
                if (arrReservations[i].ReserveType == 2)
                {
                    if (((StockReservationList)arrReservations[i]).StockList.Count > 0)
                    {
                        // ToArray gives the grid a new array built from the line's list.
                        grdStockReservation.ItemsSource = ((StockReservationList)arrReservations[i]).StockList.ToArray();
                        grdProductDetails.SelectedIndex = i;
                        tbReservation.SelectedIndex = 0;
                        tpStock.Visibility = Visibility.Visible;
                        tpBatch.Visibility = Visibility.Collapsed;
                        tpRMA.Visibility = Visibility.Collapsed;
                        break;
                    }
                }
                else if (arrReservations[i].ReserveType == 3 && arrReservations[i].ReserveByBatch
                    && !arrReservations[i].ReserveByBin && !arrReservations[i].ReserveByRMA)
                {
                    if (((BatchReservationList)arrReservations[i]).BatchList.Count > 0)
                    {
                        grdBatch.ItemsSource = ((BatchReservationList)arrReservations[i]).BatchList.ToArray();
                        grdProductDetails.SelectedIndex = i;
                        tbReservation.SelectedIndex = 1;
                        tpStock.Visibility = Visibility.Collapsed;
                        tpBatch.Visibility = Visibility.Visible;
                        tpRMA.Visibility = Visibility.Collapsed;
                        break;
                    }
                }
                else if (arrReservations[i].ReserveType == 3 && !arrReservations[i].ReserveByBatch
                    && !arrReservations[i].ReserveByBin && arrReservations[i].ReserveByRMA)
                {
                    if (((RMAReservationList)arrReservations[i]).RMAList.Count > 0)
                    {
                        grdRMAWiseReservation.ItemsSource = ((RMAReservationList)arrReservations[i]).RMAList.ToArray();
                        grdProductDetails.SelectedIndex = i;
                        tbReservation.SelectedIndex = 2;
                        tpStock.Visibility = Visibility.Collapsed;
                        tpBatch.Visibility = Visibility.Collapsed;
                        tpRMA.Visibility = Visibility.Visible;
                        break;
                    }
                }

            }
        }

        #endregion

        #region Events

        #region General Events

        /// <summary>
        /// Refetches with the current lines and view settings so that a changed due-date checkbox
        /// takes effect; a failure is reported inside GetReservationDetails.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
                bPopUpLoad = true;
                GetReservationDetails(arrReservations, objResPref);
                bPopUpLoad = false;
           
        }


        #endregion

        /// <summary>
        /// Builds the result before setting DialogResult, which closes a window opened with
        /// ShowDialog; the caller then reads StockReservationDetails.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!bIscancel)
            {
                SplittedReservedStock();
            }
            else
            {
                CancelledResStock();
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// Result for cancel mode: a single reservation of the editable row's type that holds a
        /// copy of every one of its entries. ReserveQty is zero for stock and batch entries, and
        /// Selected is kept as it was for RMA entries. For a row of any other type, the one slot
        /// stays null.
        /// </summary>
        private void CancelledResStock()
        {
            arrSplittedResStock = new Reservations[1];
             if (arrReservations[iAllowRowEditIndex].ReserveType == 2)
                {
                    arrSplittedResStock[0] = new StockReservationList();
                    arrSplittedResStock[0].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[0].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[0].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    arrSplittedResStock[0].Quantity = arrReservations[0].Quantity;
                    arrSplittedResStock[0].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[0].InvTagId = arrReservations[0].InvTagId;
                    ((StockReservationList)arrSplittedResStock[0]).StockList = new List<StockReservationDetails>();
                    // Every entry is copied, including those with nothing reserved.
                    StockReservationDetails[] arrStockRes = ((StockReservationList)arrReservations[iAllowRowEditIndex]).StockList.ToArray();
                    for (int k = 0; k < arrStockRes.Length; k++)
                    {
                        StockReservationDetails stockRes = new StockReservationDetails();

                        stockRes.AvailableForReserveQty = arrStockRes[k].AvailableForReserveQty;
                        stockRes.ActualAvailableQty = arrStockRes[k].ActualAvailableQty;
                        stockRes.AvailablePhysicalQty = arrStockRes[k].AvailablePhysicalQty;
                        stockRes.DocumentId = arrStockRes[k].DocumentId;
                        stockRes.InvTagName = arrStockRes[k].InvTagName;
                        stockRes.IsReserveOrRelease = arrStockRes[k].IsReserveOrRelease;
                        stockRes.OrderedQty = arrStockRes[k].OrderedQty;
                        stockRes.OrderReservedQty = arrStockRes[k].OrderReservedQty;

                        stockRes.PhysicalQty = arrStockRes[k].PhysicalQty;
                        stockRes.ReservedQty = arrStockRes[k].ReservedQty;
                        stockRes.ReserveQty = 0;
                        stockRes.VoucherNo = arrStockRes[k].VoucherNo;
                        stockRes.InvTagId = arrStockRes[k].InvTagId;
                        stockRes.FullFillTransId = arrStockRes[k].FullFillTransId;
                        ((StockReservationList)arrSplittedResStock[0]).StockList.Add(stockRes);
                    }
                }
                else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && arrReservations[iAllowRowEditIndex].ReserveByBatch
                    && !arrReservations[iAllowRowEditIndex].ReserveByBin && !arrReservations[iAllowRowEditIndex].ReserveByRMA)
                {
                    arrSplittedResStock[0] = new BatchReservationList();
                    arrSplittedResStock[0].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[0].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[0].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    arrSplittedResStock[0].Quantity = arrReservations[0].Quantity;
                    arrSplittedResStock[0].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[0].InvTagId = arrReservations[0].InvTagId;

                    ((BatchReservationList)arrSplittedResStock[0]).BatchList = new List<BatchWiseReservationDetails>();
                    BatchWiseReservationDetails[] arrBatchRes = ((BatchReservationList)arrReservations[iAllowRowEditIndex]).BatchList.ToArray();
                    for (int k = 0; k < arrBatchRes.Length; k++)
                    {
                        BatchWiseReservationDetails batchRes = new BatchWiseReservationDetails();

                        batchRes.AvailableForReserveQty = arrBatchRes[k].AvailableForReserveQty;
                        batchRes.ActualAvailableQty = arrBatchRes[k].ActualAvailableQty;
                        batchRes.BatchId = arrBatchRes[k].BatchId;
                        batchRes.BatchNo = arrBatchRes[k].BatchNo;
                        batchRes.ExpDate = arrBatchRes[k].ExpDate;
                        batchRes.InvTagName = arrBatchRes[k].InvTagName;
                        batchRes.IsReserveOrRelease = arrBatchRes[k].IsReserveOrRelease;
                        batchRes.MfgDate = arrBatchRes[k].MfgDate;
                        batchRes.ReservedQty = arrBatchRes[k].ReservedQty;
                        batchRes.ReserveQty =0;
                        batchRes.InvTagId = arrBatchRes[k].InvTagId;
                        batchRes.FullFillTransId = arrBatchRes[k].FullFillTransId;
                        ((BatchReservationList)arrSplittedResStock[0]).BatchList.Add(batchRes);
                    }
                }
                else if ((arrReservations[iAllowRowEditIndex].ReserveType == 3) && !arrReservations[iAllowRowEditIndex].ReserveByBatch
                    && !arrReservations[iAllowRowEditIndex].ReserveByBin && arrReservations[iAllowRowEditIndex].ReserveByRMA == true)
                {
                    arrSplittedResStock[0] = new RMAReservationList();
                    arrSplittedResStock[0].ProductId = arrReservations[iAllowRowEditIndex].ProductId;
                    arrSplittedResStock[0].ProductCode = arrReservations[iAllowRowEditIndex].ProductCode;
                    arrSplittedResStock[0].ProductName = arrReservations[iAllowRowEditIndex].ProductName;
                    arrSplittedResStock[0].BaseUnitName = arrReservations[iAllowRowEditIndex].BaseUnitName;
                    arrSplittedResStock[0].ReserveType = arrReservations[iAllowRowEditIndex].ReserveType;
                    arrSplittedResStock[0].InvTagId = arrReservations[0].InvTagId;

                    ((RMAReservationList)arrSplittedResStock[0]).RMAList = new List<RMAWiseReservationDetails>();
                    RMAWiseReservationDetails[] arrRMARes = ((RMAReservationList)arrReservations[iAllowRowEditIndex]).RMAList.ToArray();
                    for (int k = 0; k < arrRMARes.Length; k++)
                    {

                        RMAWiseReservationDetails rmaRes = new RMAWiseReservationDetails();
                        rmaRes.InvTagName = arrRMARes[k].InvTagName;
                        rmaRes.RMAId = arrRMARes[k].RMAId;
                        rmaRes.RMANo = arrRMARes[k].RMANo;
                        rmaRes.Selected = arrRMARes[k].Selected;
                        rmaRes.InvTagId = arrRMARes[k].InvTagId;
                        rmaRes.FullFillTransId = arrRMARes[k].FullFillTransId;

                        ((RMAReservationList)arrSplittedResStock[0]).RMAList.Add(rmaRes);
                    }
                }
                // Published through the same property as the split result.
                StockReservationDetails = arrSplittedResStock;
        }    

        #region Grid Events

        

        /// <summary>
        /// Only the row given to the constructor may be edited; for any other product row, the
        /// column being edited is made read-only.
        /// </summary>
        private void grdStockReservation_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
                if (grdProductDetails.SelectedIndex != iAllowRowEditIndex)
                {
                    e.Column.IsReadOnly = true;
                }
                else
                {
                    e.Column.IsReadOnly = false;
                    // Reads the fifth entry of SelectedCells, which exists when a whole row of at
                    // least five cells is selected. It identifies the column by its literal header
                    // text, so renaming that header in the XAML stops the checks that follow an
                    // edit.
                    if (Convert.ToString(grdStockReservation.SelectedCells[4].Column.Header) == (Convert.ToString("Qty To Reserve")))
                    {
                        bEdit = true;
                        // The value before editing is remembered so that a refused entry can be
                        // put back.
                        dPreviousQty = ((StockReservationDetails[])grdStockReservation.ItemsSource)[grdStockReservation.SelectedIndex].ReserveQty;
                    }
                }
        }
        /// <summary>
        /// Runs the checks once after each Qty To Reserve edit, when the current cell moves on
        /// while bEdit is still set. The edited entry may not exceed its BalanceQty, and the grid's
        /// ReserveQty total may not exceed the selected line's Quantity. Example: Quantity 10 with
        /// entries at 6 and 5 totals 11, so the last edit is refused and its earlier value
        /// restored.
        /// </summary>
        private void grdStockReservation_CurrentCellChanged(object sender, EventArgs e)
        {
                if (grdProductDetails.SelectedIndex != iAllowRowEditIndex)
                {
                    // The fifth column holds the quantity being checked; it is locked while
                    // another product row is selected.
                    grdStockReservation.Columns[4].IsReadOnly = true;
                }
                else
                {
                    grdStockReservation.Columns[4].IsReadOnly = false;
                    // There is nothing to check while no stock row or no product row is selected.
                    if (grdStockReservation.SelectedIndex < 0)
                        return;
                    if (grdProductDetails.SelectedIndex < 0)
                        return;
                    if (Convert.ToString(grdStockReservation.Columns[4].Header) == (Convert.ToString("Qty To Reserve")))
                    {
                        if (bEdit)
                        {
                            // Lowered before checking, so later cell moves do nothing until the
                            // next edit begins.
                            bEdit = false;
                            if (((StockReservationDetails[])(grdStockReservation.ItemsSource))[grdStockReservation.SelectedIndex].ReserveQty > ((StockReservationDetails[])(grdStockReservation.ItemsSource))[grdStockReservation.SelectedIndex].BalanceQty)
                            {
                                MessageBox.Show("Reserve Quantity can not be greater then balance qty");
                                ((grdStockReservation.ItemsSource as StockReservationDetails[])[grdStockReservation.SelectedIndex]).ReserveQty = dPreviousQty;
                                grdStockReservation.Items.Refresh();
                                dPreviousQty = 0;
                            }
                            else if (grdStockReservation.ItemsSource.OfType<StockReservationDetails>().Sum(p => p.ReserveQty) > ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).Quantity)
                            {
                                // The total covers every entry in the grid, and Items at the
                                // selected index is the selected line of arrReservations.
                                MessageBox.Show("Reserve qty can not be greater then selected product qty", "Entry Error");
                                ((grdStockReservation.ItemsSource as StockReservationDetails[])[grdStockReservation.SelectedIndex]).ReserveQty = dPreviousQty;
                                grdStockReservation.Items.Refresh();
                                dPreviousQty = 0;
                            }
                        }
                    }
                }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks the server to cancel reservations for the ReqTransactionId of every line and
        /// reports the boolean it returns. A null return converts to false and shows the error
        /// message. The window stays open either way.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            long[] iReqTransId = new long[arrReservations.Length];
            for (int i = 0; i < arrReservations.Length; i++)
            {
                iReqTransId[i] = Convert.ToInt64(arrReservations[i].ReqTransactionId);
            }
            Output objOutput = new Output();
            if (Convert.ToBoolean(Connection.CallServeRequest(ServiceType.Transaction, new object[]{TransMethods.CancelReservations_112,
                                                 iReqTransId}).ReturnData))
            {
                FMessageBox.Show("Cancel reservation successfully");
            }
            else
            {
                FMessageBox.Show("Error while cancel reservation");
            }
        }

        /// <summary>
        /// Hooks the input filter onto the editing TextBox. This relies on every editable column
        /// here using a TextBox, since any other editing element makes tb null.
        /// </summary>
        private void grdStockReservation_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            TextBox tb = e.EditingElement as TextBox;
            tb.PreviewTextInput += TextBox_PreviewTextInput;
        }

        /// <summary>
        /// Keeps cell text numeric by setting Handled to refuse three kinds of input: a second
        /// decimal point, text that would no longer parse as a double, and digits beyond the
        /// allowed number of decimal places.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            // Number of decimal places allowed, read from the reservation preferences.
            int val = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.ResOptions, Preferences.ResOptions.ReserveQtyExcludingDecPoint);
            bool isValid = true;
            if (e.Text.Equals("-"))
            {
                if (!(sender as TextBox).Text.Length.Equals(0))
                    return;
            }

            //Check if the decimal symbol is present in the string, if present allow a number else a decimal symbol
            if (e.Text == ".")
            {
                // A decimal point is accepted only while the text has none.
                if ((sender as TextBox).Text.Contains("."))
                {
                    isValid = false;
                }
                else
                {
                    isValid = true;
                }
            }
            int n;
            // A character that is not an integer is refused here only when isValid is false, which
            // happens only for a second decimal point.
            if (!int.TryParse(e.Text, out n) && !isValid)
            {
                e.Handled = true;
            }
            // The new character is tested as appended at the end, whatever the caret position, and
            // parsing uses the current culture's number format.
            double d;

            //Restrict the user from typing text that does not form a valid number
            if (!Double.TryParse((sender as TextBox).Text + e.Text, out d))
            {
                e.Handled = true;
            }

             if((sender as TextBox).Text != null)
            {
                // Counts decimals in the text as it was before the new character. With 2 allowed,
                // "3.4" has one decimal, so a further digit is allowed and gives "3.45". "3.45"
                // has two, which is more than 2 − 1, so every further character is refused.
                string[] decLength = (sender as TextBox).Text.Split('.').ToArray();
                if(decLength !=null && decLength.Length > 1 && decLength[1].Length >val -1 )
                    e.Handled = true;
             }
        }
        #endregion

        #endregion
    }
}
