/*
 * Recomputes the bin-level quantities of the reservation row selected in the popup. It copies
 * saved reserve and release quantities from arrRes back onto matching bin entries of
 * arrReservations. It then builds a fresh bin list for the selected row, with descriptive fields
 * copied and quantities zeroed, and sums every normal bin reservation of the same product into it.
 * Other rows add into AlreadyReserved and AlreadyReleased, and the selected row's own entries add
 * into ReserveQty and ReleasedQty. arrReservations and arrRes are read as class state, indexed in
 * step with m_arrReservations, so all three must line up row for row.
 */
namespace Focus.Transactions.UI.VoucherPopups
{
	using Focus.Pos.BusinessObjects;
	using Focus.Transactions.DataStructs;
	using System;
	using System.Linq;
	using ReservationType = Focus.Common.DataStructs.ReserveType;

	/// <summary>
	/// Partial class of <see cref="Reservation"/>.
	/// Contains reservation AssignBinReservedValue methods.
	/// </summary>
	public partial class Reservation
	{
		/// <summary>
		/// In Bin based reservation, AlreadyReserved quantity will be updated.
		/// </summary>
		private void AssignBinReservedValue(Reservations[] m_arrReservations, Reservations[] m_arrRes, int iRowIndex)
		{
			#region AleardyReserved Quantity
			// Restoring the saved quantities comes first so that the sums further down work on the
			// restored values.
			for (int i = 0; i < arrReservations.Length; i++)
			{

				// Only plain bin reservations take part here: normal type, by bin, and not also by
				// batch or RMA. The later summing loop drops the batch and RMA conditions.
				if ((arrReservations[i].ReserveType == (Int32)ReservationType.NORMAL) && (arrReservations[i].ReserveByBatch == false) && (arrReservations[i].ReserveByBin == true) && (arrReservations[i].ReserveByRMA == false))
				{
					// The product comes from the first selected row of m_arrReservations, and
					// First() throws if no row is selected.
					if (arrReservations[i].ProductId == (m_arrReservations.Where(p => p.IsSelected).First()).ProductId)
					{
						for (int j = 0; j < ((BinReservationList)(arrReservations[i])).BinList.Count; j++)
						{
							// With the default ToString this text is the name of a plain
							// Reservations, so such entries are skipped before the cast below,
							// which could not convert them.
							if (arrRes[i].ToString() != "Focus.Transactions.DataStructs.Reservations")
							{
								// A saved entry counts as the same bin only when all eight keys
								// match: bin, skid, flag, lot, allocation status, inventory tag,
								// fulfil transaction and document.
								if (((BinReservationList)arrRes[i]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[i]).BinList[j].BinId
									&& p.SkidId == ((BinReservationList)arrReservations[i]).BinList[j].SkidId
									&& p.Flag == ((BinReservationList)arrReservations[i]).BinList[j].Flag
									&& p.LotNo == ((BinReservationList)arrReservations[i]).BinList[j].LotNo
									&& p.AllocStatusId == ((BinReservationList)arrReservations[i]).BinList[j].AllocStatusId
									&& p.InvTagId == ((BinReservationList)arrReservations[i]).BinList[j].InvTagId
									&& p.FullFillTransId == ((BinReservationList)arrReservations[i]).BinList[j].FullFillTransId
									&& p.DocumentId == ((BinReservationList)arrReservations[i]).BinList[j].DocumentId).Count() > 0)
								{
									// This match also requires DocumentId, so First() takes the
									// entry saved for the same document, and both quantities are
									// read from that one entry.
									BinReservationDetails objSaved = ((BinReservationList)arrRes[i]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[i]).BinList[j].BinId
												&& p.SkidId == ((BinReservationList)arrReservations[i]).BinList[j].SkidId
												&& p.Flag == ((BinReservationList)arrReservations[i]).BinList[j].Flag
												&& p.LotNo == ((BinReservationList)arrReservations[i]).BinList[j].LotNo
												&& p.AllocStatusId == ((BinReservationList)arrReservations[i]).BinList[j].AllocStatusId
												&& p.InvTagId == ((BinReservationList)arrReservations[i]).BinList[j].InvTagId
												&& p.FullFillTransId == ((BinReservationList)arrReservations[i]).BinList[j].FullFillTransId
												&& p.DocumentId == ((BinReservationList)arrReservations[i]).BinList[j].DocumentId).First();
									// These values overwrite the row's quantities rather than
									// adding to them, and entries with no saved match keep their
									// current values.
									decimal dReserve = objSaved.ReserveQty;
									decimal dRelease = objSaved.ReleasedQty;
									((BinReservationList)arrReservations[i]).BinList[j].ReserveQty = dReserve;
									((BinReservationList)arrReservations[i]).BinList[j].ReleasedQty = dRelease;
								}
							}
						}
					}
				}
			}
			#endregion

			BinReservationDetails[] arrbinReservationsDetails;
			// The new list has one slot per entry of the selected row's current bin list, in the
			// same order, and that row is taken from arrReservations, not m_arrReservations.
			arrbinReservationsDetails = new BinReservationDetails[((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList.Count];
			for (int j = 0; j < arrbinReservationsDetails.Length; j++)
			{
				arrbinReservationsDetails[j] = new BinReservationDetails();

				// ReservedQty is carried over as is and later subtracted in the balance. The
				// quantity fields zeroed below are rebuilt by summing.
				arrbinReservationsDetails[j].ActualAvailableQty = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].ActualAvailableQty;
				arrbinReservationsDetails[j].AvailableBinQty = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].AvailableBinQty;
				arrbinReservationsDetails[j].AvailableForReserveQty = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].AvailableForReserveQty;
				arrbinReservationsDetails[j].BinId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].BinId;
				arrbinReservationsDetails[j].Bins = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].Bins;
				arrbinReservationsDetails[j].BinQty = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].BinQty;
				arrbinReservationsDetails[j].FullFillTransId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].FullFillTransId;
				arrbinReservationsDetails[j].DocumentId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].DocumentId;
				arrbinReservationsDetails[j].InvTagId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].InvTagId;
				arrbinReservationsDetails[j].InvTagName = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].InvTagName;
				arrbinReservationsDetails[j].IsReserveOrRelease = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].IsReserveOrRelease;
				arrbinReservationsDetails[j].ReservedQty = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].ReservedQty;
				arrbinReservationsDetails[j].SkidId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].SkidId;
				arrbinReservationsDetails[j].SkidNo = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].SkidNo;
				arrbinReservationsDetails[j].Flag = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].Flag;
				arrbinReservationsDetails[j].FlagStatus = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].FlagStatus;
				arrbinReservationsDetails[j].LotNo = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].LotNo;
				arrbinReservationsDetails[j].AllocStatusId = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].AllocStatusId;
				arrbinReservationsDetails[j].AllocStatus = ((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList[j].AllocStatus;


				// These start at zero so the loop below can add into them, and a slot with no
				// matching entry stays at zero.
				arrbinReservationsDetails[j].ReleasedQty = 0;
				arrbinReservationsDetails[j].ReserveQty = 0;
				arrbinReservationsDetails[j].AlreadyReserved = 0;
				arrbinReservationsDetails[j].AlreadyReleased = 0;
				arrbinReservationsDetails[j].BalanceQty = 0;
			}
			#region
			// This pass reads the selected row's old bin list, so it must run before that list is
			// replaced at the end.
			for (int i = 0; i < arrReservations.Length; i++)
			{

				// Unlike the restore pass, reservations that are also by batch or RMA are counted
				// here.
				if ((arrReservations[i].ReserveType == (Int32)ReservationType.NORMAL) && (arrReservations[i].ReserveByBin == true))
				{
					if (arrReservations[i].ProductId == (m_arrReservations.Where(p => p.IsSelected).First()).ProductId)
					{
						for (int j = 0; j < ((BinReservationList)(arrReservations[i])).BinList.Count; j++)
						{
							for (int y = 0; y < arrbinReservationsDetails.Length; y++)
							{
								// m_arrReservations[i] decides whether row i is the selected one,
								// so it must be at least as long as arrReservations.
								if (!m_arrReservations[i].IsSelected)
								{
									// Other rows match on seven keys without DocumentId, so
									// quantities from any document on the same bin, skid, flag,
									// lot, status, tag and fulfil transaction are pooled.
									if (arrbinReservationsDetails[y].BinId == ((BinReservationList)(arrReservations[i])).BinList[j].BinId
								   && arrbinReservationsDetails[y].SkidId == ((BinReservationList)(arrReservations[i])).BinList[j].SkidId
								   && arrbinReservationsDetails[y].Flag == ((BinReservationList)(arrReservations[i])).BinList[j].Flag
								   && arrbinReservationsDetails[y].LotNo == ((BinReservationList)(arrReservations[i])).BinList[j].LotNo
								   && arrbinReservationsDetails[y].AllocStatusId == ((BinReservationList)(arrReservations[i])).BinList[j].AllocStatusId
								   && arrbinReservationsDetails[y].InvTagId == ((BinReservationList)(arrReservations[i])).BinList[j].InvTagId
								   && arrbinReservationsDetails[y].FullFillTransId == ((BinReservationList)(arrReservations[i])).BinList[j].FullFillTransId)
									{

										// For example, two other rows reserving 4 and 6 on the
										// same bin give AlreadyReserved 10.
										arrbinReservationsDetails[y].AlreadyReserved = arrbinReservationsDetails[y].AlreadyReserved + (((BinReservationList)(arrReservations[i])).BinList[j].ReserveQty);
										arrbinReservationsDetails[y].AlreadyReleased = arrbinReservationsDetails[y].AlreadyReleased + (((BinReservationList)(arrReservations[i])).BinList[j].ReleasedQty);

									}
								}
								else
								{
									// The selected row matches on Bins instead of BinId and also
									// on DocumentId, so each slot picks up only that row's own
									// entries.
									if (arrbinReservationsDetails[y].Bins == ((BinReservationList)(arrReservations[i])).BinList[j].Bins
									   && arrbinReservationsDetails[y].SkidId == ((BinReservationList)(arrReservations[i])).BinList[j].SkidId
									   && arrbinReservationsDetails[y].Flag == ((BinReservationList)(arrReservations[i])).BinList[j].Flag
									   && arrbinReservationsDetails[y].LotNo == ((BinReservationList)(arrReservations[i])).BinList[j].LotNo
									   && arrbinReservationsDetails[y].AllocStatusId == ((BinReservationList)(arrReservations[i])).BinList[j].AllocStatusId
									   && arrbinReservationsDetails[y].InvTagId == ((BinReservationList)(arrReservations[i])).BinList[j].InvTagId
									   && arrbinReservationsDetails[y].FullFillTransId == ((BinReservationList)(arrReservations[i])).BinList[j].FullFillTransId
									   && arrbinReservationsDetails[y].DocumentId == ((BinReservationList)(arrReservations[i])).BinList[j].DocumentId)
									{
										arrbinReservationsDetails[y].ReserveQty = arrbinReservationsDetails[y].ReserveQty + (((BinReservationList)(arrReservations[i])).BinList[j].ReserveQty);
										arrbinReservationsDetails[y].ReleasedQty = arrbinReservationsDetails[y].ReleasedQty + (((BinReservationList)(arrReservations[i])).BinList[j].ReleasedQty);

									}
								}
							}
						}
					}
				}
			}
			// The total is taken from ReserveQty alone, which is what the selected row itself
			// reserves across its bins, not the other rows' AlreadyReserved.
			dAlreadyReserved = arrbinReservationsDetails.Sum(p => p.ReserveQty);
			#endregion

			for (int x = 0; x < arrbinReservationsDetails.Length; x++)
			{
				// With BinQty 100, ReleasedQty 5, AlreadyReleased 10, ReservedQty 20 and
				// AlreadyReserved 30, the balance is 100 + 5 + 10 - 20 - 30 = 65. After this loop
				// the fresh list replaces the selected row's BinList.
				arrbinReservationsDetails[x].BalanceQty = (arrbinReservationsDetails[x].BinQty + arrbinReservationsDetails[x].ReleasedQty + arrbinReservationsDetails[x].AlreadyReleased) - arrbinReservationsDetails[x].ReservedQty - arrbinReservationsDetails[x].AlreadyReserved;
			}
			((BinReservationList)(arrReservations.Where(p => p.IsSelected).First())).BinList = arrbinReservationsDetails.ToList();
		}
	}
}
