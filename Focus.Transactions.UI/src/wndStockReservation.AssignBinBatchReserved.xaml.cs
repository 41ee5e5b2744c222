/*
 * Rebuilds the bin/batch or RMA breakdown grid for the product row selected in grdProductDetails,
 * taking into account what other reservation rows of the same product already hold. Each method
 * first copies saved quantities or selections from arrRes into the matching lines of
 * arrReservations. It then builds new detail objects from the selected row's list, adds figures
 * from every eligible row to them, computes BalanceQty and writes the full list back to the
 * selected row. Only lines with a positive balance are bound to grdBinBatch or
 * grdRMAWiseReservation. Both methods index arrReservations by grdProductDetails.SelectedIndex and
 * read arrRes in parallel with it, so a row must be selected and all three must share one order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common;
using Focus.Common.Extensions;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.Data;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Synchronization.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using Focus.Transactions.DataStructs;
using StockReservationType = Focus.Common.DataStructs.ReserveType;

namespace Focus.Transactions.UI
{
	public partial class wndStockReservation : FControls.FPopupWindow
	{
		/// <summary>
		/// Fills grdBinBatch for the selected product row. It requires
		/// arrReservations[SelectedIndex] to be a BatchReservationList, because the cast further
		/// down fails otherwise.
		/// </summary>
		void AssignBinBatchReservedValue()
		{
			// First pass: restores ReserveQty and ReleasedQty from arrRes into the same-index
			// entries of arrReservations. This runs before the totals are built so that they start
			// from those values.
			for (int iIndex = 0; iIndex < arrReservations.Length; iIndex++)
			{
				// Only AVAILABLE rows reserved by both batch and bin, not by RMA, and for the same
				// product as the selected grid row take part. The second pass uses the same
				// filter.
				if ((arrReservations[iIndex].ReserveType == (int)StockReservationType.AVAILABLE) && (arrReservations[iIndex].ReserveByBatch) && (arrReservations[iIndex].ReserveByBin) && (!arrReservations[iIndex].ReserveByRMA) && (arrReservations[iIndex].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
				{
					for (int j = 0; j < ((BatchReservationList)arrReservations[iIndex]).BatchList.Count; j++)
					{
						// Entries of arrRes whose ToString() gives the plain Reservations type
						// name are skipped. Only the others are cast to BatchReservationList and
						// searched.
						if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
						{
							// A line counts as the same stock slot when bin, skid, allocation
							// status, inventory tag, fulfil transaction, flag, lot number and
							// document all match. If nothing matches, the line keeps its current
							// quantities.
							if (((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].BinId &&
								p.SkidId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].SkidId &&
								p.AllocStatusId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].AllocStatusId &&
								p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].InvTagId &&
								p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].FullFillTransId &&
								p.Flag == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].Flag &&
								p.LotNo == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].LotNo &&
								p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].DocumentId).Count() > 0)
							{
								// The same predicate is run again. First() takes the earliest
								// match, so if arrRes holds duplicate slots, only the first one's
								// quantities are copied.
								decimal decReservedQty = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].BinId &&
								p.SkidId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].SkidId &&
								p.AllocStatusId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].AllocStatusId &&
								p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].InvTagId &&
								p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].FullFillTransId &&
								p.Flag == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].Flag &&
								p.LotNo == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].LotNo &&
								p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].DocumentId).First().ReserveQty;
								decimal decReleasedQty = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].BinId &&
								p.SkidId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].SkidId &&
								p.AllocStatusId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].AllocStatusId &&
								p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].InvTagId &&
								p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].FullFillTransId &&
								p.Flag == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].Flag &&
								p.LotNo == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].LotNo &&
								p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[j].DocumentId).First().ReleasedQty;
								((BatchReservationList)arrReservations[iIndex]).BatchList[j].ReserveQty = decReservedQty;
								((BatchReservationList)arrReservations[iIndex]).BatchList[j].ReleasedQty = decReleasedQty;
							}
						}
					}
				}
			}
			#region Binbatch details
			// One detail object is created per batch line of the selected row. If that list is
			// empty, the array is empty and the grid ends up with no rows.
			BatchWiseReservationDetails[] arrBatchWiseReservationDetails = new BatchWiseReservationDetails[((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList.Count];
			for (int i = 0; i < arrBatchWiseReservationDetails.Length; i++)
			{
				arrBatchWiseReservationDetails[i] = new BatchWiseReservationDetails();
				// Descriptive and stock fields are copied as they are. ReservedQty is copied here
				// and later enters the balance, while ReserveQty is a separate property that is
				// reset below.
				arrBatchWiseReservationDetails[i].ActualAvailableQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].ActualAvailableQty;
				arrBatchWiseReservationDetails[i].AvailableForReserveQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].AvailableForReserveQty;
				arrBatchWiseReservationDetails[i].BatchId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].BatchId;
				arrBatchWiseReservationDetails[i].BatchNo = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].BatchNo;
				arrBatchWiseReservationDetails[i].BatchQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].BatchQty;
				arrBatchWiseReservationDetails[i].DocumentId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].DocumentId;
				arrBatchWiseReservationDetails[i].ExpDate = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].ExpDate;
				arrBatchWiseReservationDetails[i].FullFillTransId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].FullFillTransId;
				arrBatchWiseReservationDetails[i].InvTagId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].InvTagId;
				arrBatchWiseReservationDetails[i].InvTagName = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].InvTagName;
				arrBatchWiseReservationDetails[i].BinId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].BinId;
				arrBatchWiseReservationDetails[i].Bins = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].Bins;
				arrBatchWiseReservationDetails[i].IsReserveOrRelease = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].IsReserveOrRelease;
				arrBatchWiseReservationDetails[i].MfgDate = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].MfgDate;
				arrBatchWiseReservationDetails[i].ReservedQty = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].ReservedQty;
				arrBatchWiseReservationDetails[i].SkidId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].SkidId;
				arrBatchWiseReservationDetails[i].SkidNo = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].SkidNo;
				arrBatchWiseReservationDetails[i].Flag = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].Flag;
				arrBatchWiseReservationDetails[i].FlagStatus = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].FlagStatus;
				arrBatchWiseReservationDetails[i].LotNo = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].LotNo;
				arrBatchWiseReservationDetails[i].AllocStatusId = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].AllocStatusId;
				arrBatchWiseReservationDetails[i].AllocStatus = ((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList[i].AllocStatus;
				// The five running totals start at zero because the loop below adds to them.
				// Without this reset, values from the source line would be counted twice.
				arrBatchWiseReservationDetails[i].ReleasedQty = System.Decimal.Zero;
				arrBatchWiseReservationDetails[i].ReserveQty = System.Decimal.Zero;
				arrBatchWiseReservationDetails[i].AlreadyReleased = System.Decimal.Zero;
				arrBatchWiseReservationDetails[i].AlreadyReserved = System.Decimal.Zero;
				arrBatchWiseReservationDetails[i].BalanceQty = System.Decimal.Zero;
			}
			// Second pass: every eligible row of the same product adds its line quantities into
			// the detail objects.
			for (int j = 0; j < arrReservations.Length; j++)
			{
				if ((arrReservations[j].ReserveType == (int)StockReservationType.AVAILABLE) && (arrReservations[j].ReserveByBatch) && (arrReservations[j].ReserveByBin) && (!arrReservations[j].ReserveByRMA) && (arrReservations[j].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
				{

					for (int k = 0; k < ((BatchReservationList)arrReservations[j]).BatchList.Count; k++)
					{
						for (int i = 0; i < arrBatchWiseReservationDetails.Length; i++)
						{
							// Other rows feed AlreadyReserved and AlreadyReleased. The selected
							// row feeds its own ReserveQty and ReleasedQty.
							if (j != grdProductDetails.SelectedIndex)
							{
								// For other rows, DocumentId is left out of the match. Stock in
								// the same bin, skid, lot and tag is shared across documents, so
								// holdings from any document count.
								if (arrBatchWiseReservationDetails[i].BinId == ((BatchReservationList)arrReservations[j]).BatchList[k].BinId &&
								arrBatchWiseReservationDetails[i].SkidId == ((BatchReservationList)arrReservations[j]).BatchList[k].SkidId &&
								arrBatchWiseReservationDetails[i].AllocStatusId == ((BatchReservationList)arrReservations[j]).BatchList[k].AllocStatusId &&
								arrBatchWiseReservationDetails[i].InvTagId == ((BatchReservationList)arrReservations[j]).BatchList[k].InvTagId &&
								arrBatchWiseReservationDetails[i].Flag == ((BatchReservationList)arrReservations[j]).BatchList[k].Flag &&
								arrBatchWiseReservationDetails[i].LotNo == ((BatchReservationList)arrReservations[j]).BatchList[k].LotNo &&
								arrBatchWiseReservationDetails[i].FullFillTransId == ((BatchReservationList)arrReservations[j]).BatchList[k].FullFillTransId)
								{
									// Totals add up across all matching lines. Two other rows
									// reserving 3 and 2 from one slot give AlreadyReserved = 5.
									arrBatchWiseReservationDetails[i].AlreadyReserved = (arrBatchWiseReservationDetails[i].AlreadyReserved + ((BatchReservationList)arrReservations[j]).BatchList[k].ReserveQty);
									arrBatchWiseReservationDetails[i].AlreadyReleased = (arrBatchWiseReservationDetails[i].AlreadyReleased + ((BatchReservationList)arrReservations[j]).BatchList[k].ReleasedQty);
								}
							}
							else
							{

								// For the selected row itself, DocumentId is also required, so
								// each detail collects only the quantities from its own line.
								if (arrBatchWiseReservationDetails[i].BinId == ((BatchReservationList)arrReservations[j]).BatchList[k].BinId &&
								   arrBatchWiseReservationDetails[i].SkidId == ((BatchReservationList)arrReservations[j]).BatchList[k].SkidId &&
								   arrBatchWiseReservationDetails[i].AllocStatusId == ((BatchReservationList)arrReservations[j]).BatchList[k].AllocStatusId &&
								   arrBatchWiseReservationDetails[i].InvTagId == ((BatchReservationList)arrReservations[j]).BatchList[k].InvTagId &&
								   arrBatchWiseReservationDetails[i].Flag == ((BatchReservationList)arrReservations[j]).BatchList[k].Flag &&
								   arrBatchWiseReservationDetails[i].LotNo == ((BatchReservationList)arrReservations[j]).BatchList[k].LotNo &&
								   arrBatchWiseReservationDetails[i].FullFillTransId == ((BatchReservationList)arrReservations[j]).BatchList[k].FullFillTransId &&
								   arrBatchWiseReservationDetails[i].DocumentId == ((BatchReservationList)arrReservations[j]).BatchList[k].DocumentId)
								{
									arrBatchWiseReservationDetails[i].ReserveQty = (arrBatchWiseReservationDetails[i].ReserveQty + ((BatchReservationList)arrReservations[j]).BatchList[k].ReserveQty);
									arrBatchWiseReservationDetails[i].ReleasedQty = (arrBatchWiseReservationDetails[i].ReleasedQty + ((BatchReservationList)arrReservations[j]).BatchList[k].ReleasedQty);
								}
							}
						}
					}
				}
			}
			// Final pass: computes the balance that can still be reserved in each slot.
			for (int i = 0; i < arrBatchWiseReservationDetails.Length; i++)
			{
				// Negative batch stock is treated as zero so that it cannot pull the balance
				// further down.
				if (arrBatchWiseReservationDetails[i].BatchQty < 0)
				{
					arrBatchWiseReservationDetails[i].BatchQty = 0;
				}
				// Balance = stock plus everything released, minus everything reserved. For
				// example, BatchQty 10, ReleasedQty 2, AlreadyReleased 1, ReservedQty 4 and
				// AlreadyReserved 3 give 13 − 7 = 6.
				arrBatchWiseReservationDetails[i].BalanceQty = ((arrBatchWiseReservationDetails[i].BatchQty + arrBatchWiseReservationDetails[i].ReleasedQty + arrBatchWiseReservationDetails[i].AlreadyReleased) - (arrBatchWiseReservationDetails[i].ReservedQty + arrBatchWiseReservationDetails[i].AlreadyReserved));
			}
			((BatchReservationList)arrReservations[grdProductDetails.SelectedIndex]).BatchList = arrBatchWiseReservationDetails.ToList();
			#endregion
			// The selected row keeps the full list, including zero-balance lines, while the grid
			// is bound only to lines with BalanceQty above zero.
			arrBatchWiseReservationDetails = arrBatchWiseReservationDetails.Where(P => P.BalanceQty > 0).ToArray();
			grdBinBatch.ItemsSource = arrBatchWiseReservationDetails;
		}

		/// <summary>
		/// The RMA counterpart of AssignBinBatchReservedValue. It tracks a Selected flag per RMA
		/// line instead of quantities, and it requires arrReservations[SelectedIndex] to be an
		/// RMAReservationList.
		/// </summary>
		void AssignRMAReservedValue()
		{
			// First pass: restores each RMA line's Selected flag from the same-index entry of
			// arrRes, so that the selection survives the rebuild below.
			for (int iIndex = 0; iIndex < arrReservations.Length; iIndex++)
			{
				// Only AVAILABLE rows reserved by RMA, and neither by batch nor by bin, for the
				// selected product take part. The second pass uses the same filter.
				if ((arrReservations[iIndex].ReserveType == (int)StockReservationType.AVAILABLE) && (!arrReservations[iIndex].ReserveByBatch) && (!arrReservations[iIndex].ReserveByBin) && (arrReservations[iIndex].ReserveByRMA) && (arrReservations[iIndex].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
				{
					for (int j = 0; j < ((RMAReservationList)arrReservations[iIndex]).RMAList.Count; j++)
					{
						// Entries of arrRes whose ToString() gives the plain Reservations type
						// name are skipped. Only the others are cast to RMAReservationList.
						if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations")
						{
							// An RMA line is matched on RMA number, inventory tag, fulfil
							// transaction and document. If nothing matches, the line keeps its
							// current Selected value.
							if (((RMAReservationList)arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].RMANo
								&& p.InvTagId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].InvTagId
								 && p.FullFillTransId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].FullFillTransId
								 && p.DocumentId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].DocumentId
								).Count() > 0)
							{
								// First() takes the earliest matching line, so with duplicates
								// only the first one's flag is used.
								bool blnSelected = ((RMAReservationList)arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].RMANo
									&& p.InvTagId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].InvTagId
									 && p.FullFillTransId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].FullFillTransId
								   && p.DocumentId == ((RMAReservationList)arrReservations[iIndex]).RMAList[j].DocumentId).First().Selected;

								((RMAReservationList)arrReservations[iIndex]).RMAList[j].Selected = blnSelected;
							}
						}
					}
				}
			}
			#region RMA details
			// One detail object is created per RMA line of the selected row. An empty list leaves
			// the grid with no rows.
			RMAWiseReservationDetails[] arrRMAWiseReservationDetails = new RMAWiseReservationDetails[((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList.Count];

			for (int i = 0; i < arrRMAWiseReservationDetails.Length; i++)
			{
				arrRMAWiseReservationDetails[i] = new RMAWiseReservationDetails();

				arrRMAWiseReservationDetails[i].FullFillTransId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].FullFillTransId;
				arrRMAWiseReservationDetails[i].InvTagId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].InvTagId;
				arrRMAWiseReservationDetails[i].InvTagName = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].InvTagName;
				arrRMAWiseReservationDetails[i].IsReserveOrRelease = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].IsReserveOrRelease;
				arrRMAWiseReservationDetails[i].RMAId = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].RMAId;
				arrRMAWiseReservationDetails[i].RMANo = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].RMANo;
				// Released and reserved quantities are copied directly here, unlike the batch
				// version, which rebuilds its current-row totals by summing.
				arrRMAWiseReservationDetails[i].ReleasedQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].ReleasedQty;
				arrRMAWiseReservationDetails[i].ReservedQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].ReservedQty;
				arrRMAWiseReservationDetails[i].RMAQty = ((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList[i].RMAQty;
				// Selected starts as false and is set only from the selected row's own lines in
				// the second pass.
				arrRMAWiseReservationDetails[i].Selected = false;
			}
			// Second pass: other rows mark lines they have already taken, and the selected row
			// restores its own selections.
			for (int j = 0; j < arrReservations.Length; j++)
			{
				if ((arrReservations[j].ReserveType == (int)StockReservationType.AVAILABLE) && (!arrReservations[j].ReserveByBatch) && (!arrReservations[j].ReserveByBin) && (arrReservations[j].ReserveByRMA) && (arrReservations[j].ProductId == ((Reservations)grdProductDetails.Items[grdProductDetails.SelectedIndex]).ProductId))
				{

					for (int k = 0; k < ((RMAReservationList)arrReservations[j]).RMAList.Count; k++)
					{
						for (int i = 0; i < arrRMAWiseReservationDetails.Length; i++)
						{
							if (j != grdProductDetails.SelectedIndex)
							{
								// DocumentId is not part of either match below. The same RMA
								// number, tag and fulfil transaction in any row refers to the same
								// line.
								if (arrRMAWiseReservationDetails[i].RMANo == ((RMAReservationList)arrReservations[j]).RMAList[k].RMANo &&
									arrRMAWiseReservationDetails[i].InvTagId == ((RMAReservationList)arrReservations[j]).RMAList[k].InvTagId &&
									arrRMAWiseReservationDetails[i].FullFillTransId == ((RMAReservationList)arrReservations[j]).RMAList[k].FullFillTransId)
								{
									// OR-ing means a single other row that selected the line is
									// enough to mark it as taken by another row.
									arrRMAWiseReservationDetails[i].AlreadySelected = arrRMAWiseReservationDetails[i].AlreadySelected || ((RMAReservationList)arrReservations[j]).RMAList[k].Selected;
								}
							}
							else
							{
								if (arrRMAWiseReservationDetails[i].RMANo == ((RMAReservationList)arrReservations[j]).RMAList[k].RMANo &&
									arrRMAWiseReservationDetails[i].InvTagId == ((RMAReservationList)arrReservations[j]).RMAList[k].InvTagId &&
									arrRMAWiseReservationDetails[i].FullFillTransId == ((RMAReservationList)arrReservations[j]).RMAList[k].FullFillTransId)
								{
									// Unlike the OR above, this is a plain assignment, so when
									// several lines of the selected row match, the last one
									// decides.
									arrRMAWiseReservationDetails[i].Selected = ((RMAReservationList)arrReservations[j]).RMAList[k].Selected;
								}
							}
						}
					}
				}
			}
			// Final pass: negative RMA quantities are treated as zero, then the balance is
			// computed.
			for (int i = 0; i < arrRMAWiseReservationDetails.Length; i++)
			{
				if (arrRMAWiseReservationDetails[i].RMAQty < 0)
				{
					arrRMAWiseReservationDetails[i].RMAQty = 0;
				}
				// Convert.ToInt16 turns each flag into 1 or 0. For example, RMAQty 1, ReleasedQty
				// 0, ReservedQty 1 and Selected true give 1 + 0 − 1 + 1 − 0 = 1, so the line stays
				// visible. With Selected false the result is 0 and the line is hidden.
				arrRMAWiseReservationDetails[i].BalanceQty = (arrRMAWiseReservationDetails[i].RMAQty + arrRMAWiseReservationDetails[i].ReleasedQty) - (arrRMAWiseReservationDetails[i].ReservedQty) + Convert.ToInt16(arrRMAWiseReservationDetails[i].Selected) - Convert.ToInt16(arrRMAWiseReservationDetails[i].AlreadySelected);
			}
			((RMAReservationList)arrReservations[grdProductDetails.SelectedIndex]).RMAList = arrRMAWiseReservationDetails.ToList();
			#endregion
			// The selected row keeps the full list. The array is then narrowed to lines with a
			// positive balance.
			arrRMAWiseReservationDetails = arrRMAWiseReservationDetails.Where(P => P.BalanceQty > 0).ToArray();
			// Lines already selected by another row are also hidden, so the grid shows only RMA
			// lines that this row can still pick or has picked.
			grdRMAWiseReservation.ItemsSource = arrRMAWiseReservationDetails.Where(p => p.AlreadySelected == false).ToArray();
		}

	}
}
