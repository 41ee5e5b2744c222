/*
 * Computes and fills reservation quantities for a set of rows. Each row is a Reservations object
 * whose runtime subtype carries a stock, batch, bin or RMA detail list. Each
 * Assign...ReservedValue method takes one row, copies reserved and released amounts in from the
 * index-aligned arrRes array, and rebuilds that row's list with what other rows of the same
 * product already hold, setting BalanceQty and dAlreadyReserved. The two auto allocators then fill
 * ReserveQty, or Selected for RMA, on one row from those balances in list order; for type 3
 * quantity rows they stop when Quantity already equals dAlreadyReserved. SplittedReservedStock
 * groups the row's reserved lines by inventory tag into arrSplittedResStock and ReservedDetails.
 * The allocators read the balances the Assign methods leave behind, so an Assign call for the same
 * row comes first.
 */
using System;using System.Linq;using System.Reflection;using System.Runtime.Serialization;using System.Collections;using System.Collections.Generic;using System.Collections.ObjectModel;using System.Diagnostics;using System.Threading.Tasks;using Focus.Common.DataStructs;using Focus.Masters.DataStructs;using Focus.Pos.BusinessObjects;using Focus.Transactions.DataStructs;using Focus.TranSettings.DataStructs;using Focus.RD.DataStructs;
namespace Focus.Transactions.DataStructs{
/// <summary>
/// Holds the working rows, their parallel copies, the split results and the switches the methods
/// share. Every method changes the rows it is given in place. Callers see the new lists,
/// ReserveQty, BalanceQty and selection values through the same row objects they passed in.
/// </summary>
[Serializable] [DataContract] public class AutoReservation{
#region Properties
/// <summary>
/// The rows being worked on. The Assign methods and allocators index it in step with arrRes. Each
/// row's ReserveType and ReserveBy flags decide which list subtype it is cast to.
/// </summary>
[DataMember]
public Reservations[] arrReservations { get;set; }
/// <summary>
/// Parallel to arrReservations by index. Its matching lines supply the ReserveQty, ReleasedQty or
/// Selected values that the Assign methods copy back into the working rows.
/// </summary>
[DataMember]
public Reservations[] arrRes { get;set; }
/// <summary>
/// Filled by SplittedReservedStock with one reservation per distinct inventory tag among the edited
/// row's reserved or selected lines. Its length is the number of such tags.
/// </summary>
[DataMember]
public Reservations[] arrSplittedResStock { get;set; }
/// <summary>
/// Set at the end of SplittedReservedStock to a new array that holds the same split objects as
/// arrSplittedResStock.
/// </summary>
[DataMember]
public Reservations[] ReservedDetails { get;set; }
[DataMember]
public Nullable<bool> Status { get; set; }
/// <summary>
/// Overwritten by every Assign method except the RMA one, so it describes only the row handled
/// last.
/// </summary>
[DataMember]
public decimal dAlreadyReserved { get;set; }
/// <summary>
/// Read by AutoAllocationReservationNew from this instance. AutoAllocationReservation does not read
/// it and uses the value passed in instead.
/// </summary>
[DataMember]
public bool IsBinEnabled { get; set; }
/// <summary>
/// Paired with IsBinEnabled. The bin-and-batch fill follows bin picks only when both are true;
/// otherwise it falls back to the ordered batch fill.
/// </summary>
[DataMember]
public bool IsBatchEnabled { get; set; }
#endregion
#region AssignStockReservedValue
/// <summary>
/// Recomputes, for the stock row at iRowIndex, what each voucher line still has free once every
/// other row of the same product is taken into account. The row's StockList is replaced, and
/// dAlreadyReserved is set.
/// </summary>
public void AssignStockReservedValue(Reservations[] m_arrReservations,Reservations[] m_arrRes, int iRowIndex)
{
StockReservationDetails[] StockListReserved=null;
// First pass over every type 2 row of the edited row's product. Such rows are cast to
// StockReservationList. m_arrRes must hold an entry at each of their indexes, because the matching
// entry is read at the same index.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
// The edited row meets its own product test, so its own lines are also refreshed from m_arrRes
// here.
if (m_arrReservations[iIndex].ReserveType == 2 && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
// Each line is looked up in m_arrRes by VoucherNo, InvTagId and FullFillTransId. A line with no
// match keeps the quantities it already has.
for (int i = 0; i < ((StockReservationList)m_arrReservations[iIndex]).StockList.Count; i++)
{
// A row in m_arrRes whose runtime type is the plain base class carries no detail list, so it is
// skipped before the cast. Otherwise the row's quantities are copied over only when a line with
// the same voucher, tag and fulfilment id exists there.
if (m_arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].VoucherNo && p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].InvTagId && p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].FullFillTransId)).Count() > 0)
{
// Only the first match is taken, so a duplicate key in m_arrRes contributes only its first line.
decimal dReserveQty = ((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].VoucherNo && p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].InvTagId && p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].FullFillTransId).First().ReserveQty;
decimal dReleasedQty = ((StockReservationList)m_arrRes[iIndex]).StockList.Where(p => p.VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].VoucherNo && p.InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].InvTagId && p.FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].FullFillTransId).First().ReleasedQty;
((StockReservationList)m_arrReservations[iIndex]).StockList[i].ReserveQty = dReserveQty;
((StockReservationList)m_arrReservations[iIndex]).StockList[i].ReleasedQty = dReleasedQty;
}
}
}
}
// The edited row's list is rebuilt as fresh objects with the quantities for this pass set to zero,
// so sums from an earlier call cannot carry over before they are added up again.
StockListReserved = new StockReservationDetails[((StockReservationList)m_arrReservations[iRowIndex]).StockList.Count];
// Each rebuilt line copies the edited row's line at the same position. StockListReserved[i]
// therefore stays aligned with StockList[i], and the list length does not change.
for (int i = 0; i < StockListReserved.Length; i++)
{
// ReleasedQty and AlreadyReleased are not copied from the old line. They start from whatever a new
// StockReservationDetails holds, and the sums below add to that.
StockListReserved[i] = new StockReservationDetails();
StockListReserved[i].AvailableForReserveQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].AvailableForReserveQty;
StockListReserved[i].ActualAvailableQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].ActualAvailableQty;
StockListReserved[i].AvailablePhysicalQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].AvailablePhysicalQty;
StockListReserved[i].DocumentId = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].DocumentId;
StockListReserved[i].InvTagName = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].InvTagName;
StockListReserved[i].IsReserveOrRelease = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].IsReserveOrRelease;
StockListReserved[i].OrderedQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].OrderedQty;
StockListReserved[i].OrderReservedQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].OrderReservedQty;
StockListReserved[i].PhysicalQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].PhysicalQty;
StockListReserved[i].ReservedQty = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].ReservedQty;
StockListReserved[i].ReserveQty = decimal.Zero;
StockListReserved[i].AlreadyReserved = decimal.Zero;
StockListReserved[i].VoucherNo = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].VoucherNo;
StockListReserved[i].InvTagId = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].InvTagId;
StockListReserved[i].FullFillTransId = ((StockReservationList)m_arrReservations[iRowIndex]).StockList[i].FullFillTransId;
// BalanceQty is recomputed after the sums, so this zero only holds until the balance loop.
StockListReserved[i].BalanceQty= decimal.Zero;
}
// Second pass over the same rows. With r rows of the product, n lines each and m rebuilt lines, it
// makes r × n × m key comparisons. Every line adds to each rebuilt line that has the same key.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 2 && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((StockReservationList)m_arrReservations[iIndex]).StockList.Count; i++)
{
for (int j = 0; j < StockListReserved.Length; j++)
{
// Other rows of the same product add to AlreadyReserved/AlreadyReleased. The edited row itself
// adds to its own ReserveQty/ReleasedQty. Both sums run over every matching line, so duplicates
// add up.
if (iIndex != iRowIndex)
{
if (StockListReserved[j].VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].VoucherNo && StockListReserved[j].InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].InvTagId && StockListReserved[j].FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].FullFillTransId)
{
// For example, if two other rows reserve 3 and 4 on the same voucher, tag and fulfilment id,
// AlreadyReserved on that line ends at 7.
StockListReserved[j].AlreadyReserved = StockListReserved[j].AlreadyReserved + ((StockReservationList)m_arrReservations[iIndex]).StockList[i].ReserveQty;
// The released amount is read through the arrReservations property at the same row and line index.
StockListReserved[j].AlreadyReleased = StockListReserved[j].AlreadyReleased + ((StockReservationList)arrReservations[iIndex]).StockList[i].ReleasedQty;
}
}
else
{
if (StockListReserved[j].VoucherNo == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].VoucherNo && StockListReserved[j].InvTagId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].InvTagId && StockListReserved[j].FullFillTransId == ((StockReservationList)m_arrReservations[iIndex]).StockList[i].FullFillTransId)
{
// When a key appears twice in the edited row's own list, both quantities are added. For example, 2
// and 1 give a ReserveQty of 3.
StockListReserved[j].ReserveQty = StockListReserved[j].ReserveQty + ((StockReservationList)m_arrReservations[iIndex]).StockList[i].ReserveQty;
StockListReserved[j].ReleasedQty = StockListReserved[j].ReleasedQty + ((StockReservationList)arrReservations[iIndex]).StockList[i].ReleasedQty;
}
}
}
}
}
}
// dAlreadyReserved holds what the edited row has reserved so far. The auto allocators compare it
// with the requested quantity and skip the row when the two are equal.
dAlreadyReserved = StockListReserved.Sum(p => p.ReserveQty);
for (int i = 0; i < StockListReserved.Length; i++)
{
// The branch depends only on FullFillTransId, so a zero or negative id is handled as a plain stock
// line.
if (StockListReserved[i].FullFillTransId > 0)
{
// A fulfilment line (FullFillTransId above zero) draws on the order: ordered quantity plus what
// this row released, less what the order already holds and what other rows hold. For example, 10
// ordered + 2 released - 3 order-reserved - 4 held by other rows gives a balance of 5.
StockListReserved[i].BalanceQty = (StockListReserved[i].OrderedQty + StockListReserved[i].ReleasedQty) - StockListReserved[i].OrderReservedQty - StockListReserved[i].AlreadyReserved;
}
else
{
// A plain stock line draws on physical stock: physical quantity plus what this row and other rows
// released, less what is already reserved in stock and by other rows. For example, 20 physical + 1
// released + 2 released elsewhere - 6 reserved - 5 held by other rows gives a balance of 12.
StockListReserved[i].BalanceQty = (StockListReserved[i].PhysicalQty + StockListReserved[i].ReleasedQty + StockListReserved[i].AlreadyReleased) - StockListReserved[i].ReservedQty - StockListReserved[i].AlreadyReserved;
}
}
((StockReservationList)m_arrReservations[iRowIndex]).StockList = StockListReserved.ToList();
}
#endregion
#region AssignBatchReservedValue
/// <summary>
/// Batch-only version (type 3, batch on, bin and RMA off). It rebuilds the batch list of iRowIndex
/// with already-reserved, released and balance quantities taken from rows of the same product.
/// </summary>
public void AssignBatchReservedValue(Reservations[] m_arrReservations,Reservations[] m_arrRes, int iRowIndex)
{
BatchWiseReservationDetails[] BatchListReserved=null;
// Both passes share iIndex, and each loop resets it to zero.
int iIndex = 0;
// The first pass reads the arrReservations and arrRes properties. Only the product comparison uses
// the m_arrReservations parameter here.
for (iIndex = 0; iIndex < arrReservations.Length; iIndex++)
{
// A row is taken only when it is type 3 with batch on, bin off and RMA off. It is then cast to
// BatchReservationList.
if (arrReservations[iIndex].ReserveType == 3 && arrReservations[iIndex].ReserveByBatch == true && arrReservations[iIndex].ReserveByBin == false && arrReservations[iIndex].ReserveByRMA == false && arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BatchReservationList)arrReservations[iIndex]).BatchList.Count; i++)
{
// The key here is InvTagId, FullFillTransId and DocumentId, without BatchId. Several batch lines
// that share this key all take the quantities of the first match.
if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].DocumentId)).Count() > 0)
{
decimal dReserveQty = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].DocumentId).First().ReserveQty;
decimal dReleasedQty = ((BatchReservationList)arrRes[iIndex]).BatchList.Where(p => p.InvTagId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].DocumentId).First().ReleasedQty;
((BatchReservationList)arrReservations[iIndex]).BatchList[i].ReserveQty = dReserveQty;
((BatchReservationList)arrReservations[iIndex]).BatchList[i].ReleasedQty = dReleasedQty;
}
}
}
}
// The rebuilt list has the same length and order as the edited row's BatchList until the filter at
// the end drops lines.
BatchListReserved = new BatchWiseReservationDetails[((BatchReservationList)m_arrReservations[iRowIndex]).BatchList.Count];
for (int i = 0; i < BatchListReserved.Length; i++)
{
// Batch identity, dates and stock fields are copied. The five quantities computed here are zeroed
// so that the passes below start from nothing.
BatchListReserved[i] = new BatchWiseReservationDetails();
BatchListReserved[i].ActualAvailableQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ActualAvailableQty;
BatchListReserved[i].AvailableForReserveQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].AvailableForReserveQty;
BatchListReserved[i].BatchId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchId;
BatchListReserved[i].BatchNo = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchNo;
BatchListReserved[i].BatchQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchQty;
BatchListReserved[i].DocumentId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].DocumentId;
BatchListReserved[i].ExpDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ExpDate;
BatchListReserved[i].FullFillTransId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].FullFillTransId;
BatchListReserved[i].InvTagId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].InvTagId;
BatchListReserved[i].InvTagName = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].InvTagName;
BatchListReserved[i].IsReserveOrRelease = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].IsReserveOrRelease;
BatchListReserved[i].MfgDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].MfgDate;
// ReservedQty is taken over unchanged and is subtracted when the balance is worked out.
BatchListReserved[i].ReservedQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ReservedQty;
BatchListReserved[i].ReserveQty = decimal.Zero;
BatchListReserved[i].ReleasedQty = decimal.Zero;
BatchListReserved[i].AlreadyReserved = decimal.Zero;
BatchListReserved[i].AlreadyReleased = decimal.Zero;
BatchListReserved[i].BalanceQty = decimal.Zero;
}
// Second pass, with the same row filter as the first but run on m_arrReservations.
for (iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch == true && m_arrReservations[iIndex].ReserveByBin == false && m_arrReservations[iIndex].ReserveByRMA == false && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BatchReservationList)m_arrReservations[iIndex]).BatchList.Count; i++)
{
for (int j = 0; j < BatchListReserved.Length; j++)
{
if (iIndex != iRowIndex)
{
// For the AlreadyReserved sum, other rows are matched by tag and fulfilment id only.
// AlreadyReleased also needs the same document, so a release counts only against its own document.
if (BatchListReserved[j].InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && BatchListReserved[j].FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId)
{
// For example, other rows reserving 4 and 6 on the same tag and fulfilment id give AlreadyReserved
// 10, whatever their documents are.
BatchListReserved[j].AlreadyReserved = BatchListReserved[j].AlreadyReserved + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReserveQty;
}
if (BatchListReserved[j].InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && BatchListReserved[j].FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && BatchListReserved[j].DocumentId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].DocumentId)
{
BatchListReserved[j].AlreadyReleased = BatchListReserved[j].AlreadyReleased + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReleasedQty;
}
}
else
{
// The edited row's own lines are matched on tag, fulfilment id and document. Its ReserveQty and
// ReleasedQty therefore sum only lines of the same document.
if (BatchListReserved[j].InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && BatchListReserved[j].FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && BatchListReserved[j].DocumentId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].DocumentId)
{
BatchListReserved[j].ReserveQty = BatchListReserved[j].ReserveQty + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReserveQty;
BatchListReserved[j].ReleasedQty = BatchListReserved[j].ReleasedQty + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReleasedQty;
}
}
}
}
}
}
// The sum is taken before the filter below, so a line that is then dropped still counts. For
// example, ReserveQty 2 on a line whose free quantity is used up by other rows still adds 2 to
// dAlreadyReserved.
dAlreadyReserved = BatchListReserved.Sum(p => p.ReserveQty);
for (int i = 0; i < BatchListReserved.Length; i++)
{
// The balance is the batch quantity plus what was released here and on other rows, less what is
// reserved in stock and on other rows. For example, 50 + 0 + 3 - 10 - 8 gives 35.
BatchListReserved[i].BalanceQty = BatchListReserved[i].BatchQty + BatchListReserved[i].ReleasedQty + BatchListReserved[i].AlreadyReleased - BatchListReserved[i].ReservedQty - BatchListReserved[i].AlreadyReserved;
}
// Only batches that still have something free for this row are kept. A batch whose free quantity,
// plus its release, is used up by other rows is dropped, so the row's list can shrink.
BatchListReserved = BatchListReserved.Where(P => P.AvailableForReserveQty + P.ReleasedQty - P.AlreadyReserved > 0).ToArray();
((BatchReservationList)m_arrReservations[iRowIndex]).BatchList = BatchListReserved.ToList();
}
#endregion
#region AssignBinReservedValue
/// <summary>
/// Bin-only version (type 3, bin on, batch and RMA off). The rebuilt list is written back into the
/// row at iRowIndex.
/// </summary>
public void AssignBinReservedValue(Reservations[] m_arrReservations,Reservations[] m_arrRes, int iRowIndex)
{
BinReservationDetails[] BinList = null;
int iIndex = 0;
// The first pass reads the arrReservations and arrRes properties. It takes only type 3 rows with
// bin on and batch and RMA off, and casts them to BinReservationList.
for (iIndex = 0; iIndex < arrReservations.Length; iIndex++)
{
if (arrReservations[iIndex].ReserveType == 3 && arrReservations[iIndex].ReserveByBatch == false && arrReservations[iIndex].ReserveByBin == true && arrReservations[iIndex].ReserveByRMA == false && arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BinReservationList)arrReservations[iIndex]).BinList.Count; i++)
{
// The bin key has eight parts. Any part that differs means the line in m_arrRes does not count as
// the same line, and its quantities are not copied.
if (arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[i].BinId && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[i].InvTagId && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[i].FullFillTransId && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[i].DocumentId && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[i].SkidId && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[i].Flag && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[i].LotNo && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[i].AllocStatusId)).Count() > 0)
{
// As in the other versions, only the first matching line of arrRes supplies the quantities.
decimal dReserveQty = ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[i].BinId && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[i].InvTagId && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[i].FullFillTransId && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[i].DocumentId && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[i].SkidId && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[i].Flag && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[i].LotNo && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[i].AllocStatusId).First().ReserveQty;
decimal dReleasedQty = ((BinReservationList)arrRes[iIndex]).BinList.Where(p => p.BinId == ((BinReservationList)arrReservations[iIndex]).BinList[i].BinId && p.InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[i].InvTagId && p.FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[i].FullFillTransId && p.DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[i].DocumentId && p.SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[i].SkidId && p.Flag == ((BinReservationList)arrReservations[iIndex]).BinList[i].Flag && p.LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[i].LotNo && p.AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[i].AllocStatusId).First().ReleasedQty;
((BinReservationList)arrReservations[iIndex]).BinList[i].ReserveQty = dReserveQty;
((BinReservationList)arrReservations[iIndex]).BinList[i].ReleasedQty = dReleasedQty;
}
}
}
}
// The length and most fields come from the arrReservations property at iRowIndex. The skid, flag,
// lot and allocation fields come from m_arrReservations at the same index.
BinList = new BinReservationDetails[((BinReservationList)arrReservations[iRowIndex]).BinList.Count];
for (int i = 0; i < BinList.Length; i++)
{
BinList[i] = new BinReservationDetails();
BinList[i].ActualAvailableQty = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].ActualAvailableQty;
BinList[i].AvailableBinQty = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].AvailableBinQty;
BinList[i].AvailableForReserveQty = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].AvailableForReserveQty;
BinList[i].BinId = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].BinId;
BinList[i].Bins = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].Bins;
BinList[i].BinQty = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].BinQty;
BinList[i].FullFillTransId = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].FullFillTransId;
BinList[i].DocumentId = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].DocumentId;
BinList[i].InvTagId = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].InvTagId;
BinList[i].InvTagName = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].InvTagName;
BinList[i].IsReserveOrRelease = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].IsReserveOrRelease;
BinList[i].ReservedQty = ((BinReservationList)arrReservations[iRowIndex]).BinList[i].ReservedQty;
BinList[i].SkidId = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].SkidId;
BinList[i].SkidNo = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].SkidNo;
BinList[i].Flag = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].Flag;
BinList[i].FlagStatus = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].FlagStatus;
BinList[i].LotNo = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].LotNo;
BinList[i].AllocStatusId = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].AllocStatusId;
BinList[i].AllocStatus = ((BinReservationList)m_arrReservations[iRowIndex]).BinList[i].AllocStatus;
// All five computed quantities start at zero before the second pass.
BinList[i].ReleasedQty = decimal.Zero;
BinList[i].ReserveQty = decimal.Zero;
BinList[i].AlreadyReserved = decimal.Zero;
BinList[i].AlreadyReleased = decimal.Zero;
BinList[i].BalanceQty = decimal.Zero;
}
// The second pass reads the arrReservations property throughout. It checks only type 3, bin on and
// the product, so rows of the same product that also have batch or RMA on are admitted and read as
// BinReservationList.
for (iIndex = 0; iIndex < arrReservations.Length; iIndex++)
{
if (arrReservations[iIndex].ReserveType == 3 && arrReservations[iIndex].ReserveByBin == true && arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BinReservationList)arrReservations[iIndex]).BinList.Count; i++)
{
for (int j = 0; j < BinList.Length; j++)
{
if (iIndex != iRowIndex)
{
// For other rows, a bin line is matched by bin id, tag, fulfilment id, skid, flag, lot and
// allocation status. Document id is not part of this match.
if (BinList[j].BinId == ((BinReservationList)arrReservations[iIndex]).BinList[i].BinId && BinList[j].InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[i].InvTagId && BinList[j].FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[i].FullFillTransId && BinList[j].SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[i].SkidId && BinList[j].Flag == ((BinReservationList)arrReservations[iIndex]).BinList[i].Flag && BinList[j].LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[i].LotNo && BinList[j].AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[i].AllocStatusId)
{
// For example, two other rows that each reserve 5 on the same bin key give AlreadyReserved 10 on
// that line, even when their documents differ.
BinList[j].AlreadyReserved = BinList[j].AlreadyReserved + ((BinReservationList)arrReservations[iIndex]).BinList[i].ReserveQty;
BinList[j].AlreadyReleased = BinList[j].AlreadyReleased + ((BinReservationList)arrReservations[iIndex]).BinList[i].ReleasedQty;
}
}
else
{
// For the edited row, the match uses Bins in place of BinId, and the document id must also agree.
if (BinList[j].Bins == ((BinReservationList)arrReservations[iIndex]).BinList[i].Bins && BinList[j].InvTagId == ((BinReservationList)arrReservations[iIndex]).BinList[i].InvTagId && BinList[j].FullFillTransId == ((BinReservationList)arrReservations[iIndex]).BinList[i].FullFillTransId && BinList[j].SkidId == ((BinReservationList)arrReservations[iIndex]).BinList[i].SkidId && BinList[j].Flag == ((BinReservationList)arrReservations[iIndex]).BinList[i].Flag && BinList[j].LotNo == ((BinReservationList)arrReservations[iIndex]).BinList[i].LotNo && BinList[j].AllocStatusId == ((BinReservationList)arrReservations[iIndex]).BinList[i].AllocStatusId && BinList[j].DocumentId == ((BinReservationList)arrReservations[iIndex]).BinList[i].DocumentId)
{
BinList[j].ReserveQty = BinList[j].ReserveQty + ((BinReservationList)arrReservations[iIndex]).BinList[i].ReserveQty;
BinList[j].ReleasedQty = BinList[j].ReleasedQty + ((BinReservationList)arrReservations[iIndex]).BinList[i].ReleasedQty;
}
}
}
}
}
}
// Unlike the batch versions, no filter follows this sum. Every line of the row stays in the list,
// including lines with nothing free.
dAlreadyReserved = BinList.Sum(p => p.ReserveQty);
for (int i = 0; i < BinList.Length; i++)
{
// The same balance rule applies to bins, starting from the bin quantity. For example, 30 + 2 + 0 -
// 5 - 7 gives 20.
BinList[i].BalanceQty = BinList[i].BinQty + BinList[i].ReleasedQty + BinList[i].AlreadyReleased - BinList[i].ReservedQty - BinList[i].AlreadyReserved;
}
((BinReservationList)arrReservations[iRowIndex]).BinList = BinList.ToList();
}
#endregion
#region AssignBinBatchReservedValue
/// <summary>
/// Bin-and-batch version (type 3, batch and bin on, RMA off). Lines are keyed by bin, skid, flag,
/// lot and allocation status as well as tag and fulfilment id.
/// </summary>
public void AssignBinBatchReservedValue(Reservations[] m_arrReservations,Reservations[] m_arrRes, int iRowIndex)
{
BatchWiseReservationDetails[] BinBatchListReserved=null;
// The first pass works mostly on the parameters. It takes rows of type 3 with batch and bin on and
// RMA off, and casts them to BatchReservationList.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch == true && m_arrReservations[iIndex].ReserveByBin == true && m_arrReservations[iIndex].ReserveByRMA == false && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BatchReservationList)m_arrReservations[iIndex]).BatchList.Count; i++)
{
// Lines are matched by bin, tag, fulfilment id, document, skid, flag, lot and allocation status
// before the reserved and released quantities are carried over from m_arrRes.
if (m_arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((BatchReservationList)m_arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].BinId && p.InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].DocumentId && p.SkidId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].SkidId && p.Flag == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].Flag && p.LotNo == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].LotNo && p.AllocStatusId == ((BatchReservationList)arrReservations[iIndex]).BatchList[i].AllocStatusId)).Count() > 0)
{
// Only the first matching line supplies ReserveQty and ReleasedQty.
decimal dReserveQty = ((BatchReservationList)m_arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].BinId && p.InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].DocumentId && p.SkidId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].SkidId && p.Flag == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].Flag && p.LotNo == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].LotNo && p.AllocStatusId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].AllocStatusId).First().ReserveQty;
decimal dReleasedQty = ((BatchReservationList)m_arrRes[iIndex]).BatchList.Where(p => p.BinId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].BinId && p.InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && p.FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && p.DocumentId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].DocumentId && p.SkidId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].SkidId && p.Flag == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].Flag && p.LotNo == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].LotNo && p.AllocStatusId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].AllocStatusId).First().ReleasedQty;
((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReserveQty = dReserveQty;
((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReleasedQty = dReleasedQty;
}
}
}
}
// The rebuilt list copies every line of the edited row in order, including both date forms and the
// bin key fields.
BinBatchListReserved = new BatchWiseReservationDetails[((BatchReservationList)m_arrReservations[iRowIndex]).BatchList.Count];
for (int i = 0; i < BinBatchListReserved.Length; i++)
{
BinBatchListReserved[i] = new BatchWiseReservationDetails();
BinBatchListReserved[i].ActualAvailableQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ActualAvailableQty;
BinBatchListReserved[i].AvailableForReserveQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].AvailableForReserveQty;
BinBatchListReserved[i].BatchId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchId;
BinBatchListReserved[i].BatchNo = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchNo;
BinBatchListReserved[i].BatchQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].BatchQty;
// BinId and Bins are read through the arrReservations property at iRowIndex. The other fields come
// from m_arrReservations.
BinBatchListReserved[i].BinId = ((BatchReservationList)arrReservations[iRowIndex]).BatchList[i].BinId;
BinBatchListReserved[i].Bins = ((BatchReservationList)arrReservations[iRowIndex]).BatchList[i].Bins;
BinBatchListReserved[i].ExpDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ExpDate;
BinBatchListReserved[i].iExpDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].iExpDate;
BinBatchListReserved[i].iMfgDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].iMfgDate;
BinBatchListReserved[i].FullFillTransId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].FullFillTransId;
BinBatchListReserved[i].InvTagId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].InvTagId;
BinBatchListReserved[i].InvTagName = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].InvTagName;
BinBatchListReserved[i].IsReserveOrRelease = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].IsReserveOrRelease;
BinBatchListReserved[i].MfgDate = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].MfgDate;
BinBatchListReserved[i].ReservedQty = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].ReservedQty;
BinBatchListReserved[i].DocumentId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].DocumentId;
BinBatchListReserved[i].SkidId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].SkidId;
BinBatchListReserved[i].SkidNo = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].SkidNo;
BinBatchListReserved[i].Flag = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].Flag;
BinBatchListReserved[i].FlagStatus = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].FlagStatus;
BinBatchListReserved[i].LotNo = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].LotNo;
BinBatchListReserved[i].AllocStatusId = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].AllocStatusId;
BinBatchListReserved[i].AllocStatus = ((BatchReservationList)m_arrReservations[iRowIndex]).BatchList[i].AllocStatus;
// AlreadyReleased is not set here. It starts from whatever a new BatchWiseReservationDetails holds
// before the sums add to it.
BinBatchListReserved[i].ReserveQty = decimal.Zero;
BinBatchListReserved[i].ReleasedQty = decimal.Zero;
BinBatchListReserved[i].AlreadyReserved = decimal.Zero;
BinBatchListReserved[i].BalanceQty = decimal.Zero;
}
// Second pass, with the same row filter as the first.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch == true && m_arrReservations[iIndex].ReserveByBin == true && m_arrReservations[iIndex].ReserveByRMA == false && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((BatchReservationList)m_arrReservations[iIndex]).BatchList.Count; i++)
{
for (int j = 0; j < BinBatchListReserved.Length; j++)
{
if (iIndex != iRowIndex)
{
// Other rows are matched on bin, tag, fulfilment id, skid, flag, lot and allocation status, but
// not on document. A reservation under another document on the same bin line still counts.
if (BinBatchListReserved[j].BinId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].BinId && BinBatchListReserved[j].InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && BinBatchListReserved[j].FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && BinBatchListReserved[j].SkidId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].SkidId && BinBatchListReserved[j].Flag == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].Flag && BinBatchListReserved[j].LotNo == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].LotNo && BinBatchListReserved[j].AllocStatusId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].AllocStatusId)
{
BinBatchListReserved[j].AlreadyReserved = BinBatchListReserved[j].AlreadyReserved + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReserveQty;
BinBatchListReserved[j].AlreadyReleased = BinBatchListReserved[j].AlreadyReleased + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReleasedQty;
}
}
else
{
// The edited row's own lines must also share the document to add to its ReserveQty and
// ReleasedQty.
if (BinBatchListReserved[j].BinId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].BinId && BinBatchListReserved[j].InvTagId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].InvTagId && BinBatchListReserved[j].FullFillTransId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].FullFillTransId && BinBatchListReserved[j].DocumentId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].DocumentId && BinBatchListReserved[j].SkidId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].SkidId && BinBatchListReserved[j].Flag == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].Flag && BinBatchListReserved[j].LotNo == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].LotNo && BinBatchListReserved[j].AllocStatusId == ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].AllocStatusId)
{
BinBatchListReserved[j].ReserveQty = BinBatchListReserved[j].ReserveQty + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReserveQty;
BinBatchListReserved[j].ReleasedQty = BinBatchListReserved[j].ReleasedQty + ((BatchReservationList)m_arrReservations[iIndex]).BatchList[i].ReleasedQty;
}
}
}
}
}
}
// As in the batch-only version, this sum includes lines that the filter below then drops.
dAlreadyReserved = BinBatchListReserved.Sum(p => p.ReserveQty);
for (int i = 0; i < BinBatchListReserved.Length; i++)
{
// The bin-and-batch balance also starts from the batch quantity, so a batch split over several
// bins is checked against the whole batch.
BinBatchListReserved[i].BalanceQty = BinBatchListReserved[i].BatchQty + BinBatchListReserved[i].ReleasedQty + BinBatchListReserved[i].AlreadyReleased - BinBatchListReserved[i].ReservedQty - BinBatchListReserved[i].AlreadyReserved;
}
// The same filter as the batch-only case: a line stays only while available plus released minus
// what other rows reserved is above zero.
BinBatchListReserved = BinBatchListReserved.Where(P => P.AvailableForReserveQty + P.ReleasedQty - P.AlreadyReserved > 0).ToArray();
((BatchReservationList)m_arrReservations[iRowIndex]).BatchList = BinBatchListReserved.ToList();
}
#endregion
#region AssignRMAReservedValue
/// <summary>
/// RMA version. Works on selection flags, not quantities, so a selected RMA line counts as one
/// unit.
/// </summary>
public void AssignRMAReservedValue(Reservations[] m_arrReservations,Reservations[] m_arrRes, int iRowIndex)
{
// This version leaves dAlreadyReserved unchanged, and the RMA branches of the allocators do not
// read it.
RMAWiseReservationDetails[] RMAListReserved=null;
// First pass over type 3 rows with RMA on and batch and bin off, keyed by RMANo, InvTagId and
// FullFillTransId.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch == false && m_arrReservations[iIndex].ReserveByBin == false && m_arrReservations[iIndex].ReserveByRMA == true && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((RMAReservationList)m_arrReservations[iIndex]).RMAList.Count; i++)
{
// RMA lines carry a selection flag instead of a quantity. Only Selected is carried over from
// m_arrRes.
if (m_arrRes[iIndex].ToString() != "Focus.Transactions.DataStructs.Reservations" && (((RMAReservationList)m_arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].RMANo && p.InvTagId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].InvTagId && p.FullFillTransId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].FullFillTransId)).Count() > 0)
{
// The first matching line's Selected value overwrites the row's line, whether it is true or false.
bool bSelected = ((RMAReservationList)m_arrRes[iIndex]).RMAList.Where(p => p.RMANo == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].RMANo && p.InvTagId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].InvTagId && p.FullFillTransId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].FullFillTransId).First().Selected;
((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].Selected = bSelected;
}
}
}
}
// The rebuilt list keeps every RMA line of the edited row in order. No line is filtered out.
RMAListReserved = new RMAWiseReservationDetails[((RMAReservationList)m_arrReservations[iRowIndex]).RMAList.Count];
for (int i = 0; i < RMAListReserved.Length; i++)
{
// AlreadySelected is not set here. It starts from whatever a new RMAWiseReservationDetails holds
// before other rows' selections are OR-ed in.
RMAListReserved[i] = new RMAWiseReservationDetails();
RMAListReserved[i].FullFillTransId = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].FullFillTransId;
RMAListReserved[i].InvTagId = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].InvTagId;
RMAListReserved[i].InvTagName = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].InvTagName;
RMAListReserved[i].IsReserveOrRelease = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].IsReserveOrRelease;
RMAListReserved[i].RMAId = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].RMAId;
RMAListReserved[i].RMANo = ((RMAReservationList)m_arrReservations[iRowIndex]).RMAList[i].RMANo;
// Selection starts cleared and is then taken only from the edited row's own matching lines.
RMAListReserved[i].Selected = false;
}
// Second pass, with the same row filter.
for (int iIndex = 0; iIndex < m_arrReservations.Length; iIndex++)
{
if (m_arrReservations[iIndex].ReserveType == 3 && m_arrReservations[iIndex].ReserveByBatch == false && m_arrReservations[iIndex].ReserveByBin == false && m_arrReservations[iIndex].ReserveByRMA == true && m_arrReservations[iIndex].ProductId == m_arrReservations[iRowIndex].ProductId)
{
for (int i = 0; i < ((RMAReservationList)m_arrReservations[iIndex]).RMAList.Count; i++)
{
for (int j = 0; j < RMAListReserved.Length; j++)
{
if (iIndex != iRowIndex)
{
if (RMAListReserved[j].RMANo == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].RMANo && RMAListReserved[j].InvTagId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].InvTagId && RMAListReserved[j].FullFillTransId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].FullFillTransId)
{
// Any other row that selected the same RMA line marks it as AlreadySelected, so auto allocation
// will not pick it twice.
RMAListReserved[j].AlreadySelected = RMAListReserved[j].AlreadySelected || ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].Selected;
}
}
else
{
if (RMAListReserved[j].RMANo == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].RMANo && RMAListReserved[j].InvTagId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].InvTagId && RMAListReserved[j].FullFillTransId == ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].FullFillTransId)
{
// Selected is assigned, not combined. When the edited row holds two lines with the same key, the
// later line in its list decides.
RMAListReserved[j].Selected = ((RMAReservationList)m_arrReservations[iIndex]).RMAList[i].Selected;
}
}
}
}
}
}
((RMAReservationList)m_arrReservations[iRowIndex]).RMAList = RMAListReserved.ToList();
}
#endregion
#region AutoAllocationReservation
/// <summary>
/// Fills ReserveQty on the row at iAllowRowEditIndex from the top of its list down, until the row's
/// Quantity is covered. Other rows are left as they are.
/// </summary>
public void AutoAllocationReservationNew(int iAllowRowEditIndex)
{
// The local name refers to this instance, so the bin and batch switches below are this object's
// own IsBinEnabled and IsBatchEnabled.
AutoReservation AutoReservation = this;
// Only the row at iAllowRowEditIndex is filled, and an index outside the array fills nothing.
// Because no later index can match, every break that leaves this loop ends the method's work.
for (int iIndex = 0; iIndex < this.arrReservations.Length; iIndex++)
{
if (iAllowRowEditIndex == iIndex)
{
// A type 2 row is cast to StockReservationList. Its list is first cut to lines with something
// free, so the list may shrink.
if (this.arrReservations[iIndex].ReserveType == 2)
{
((StockReservationList)this.arrReservations[iIndex]).StockList = ((StockReservationList)this.arrReservations[iIndex]).StockList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
// The remaining quantity to reserve. Each line takes the smaller of this and its balance.
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
// For example, Quantity 10 with balances 4, 0 and 8 reserves 4 on the first line, skips the
// second, reserves 6 on the third and then stops.
for (int i = 0; i < ((StockReservationList)this.arrReservations[iIndex]).StockList.Count; i++)
{
// BalanceQty is read as the Assign call or an earlier allocation left it.
decimal StockReservedQty = ((StockReservationList)this.arrReservations[iIndex]).StockList[i].BalanceQty;
// Unlike the type 3 branches, ReserveQty is not cleared first. Zero-balance lines, and lines the
// loop does not reach, keep their earlier values.
if (StockReservedQty != Convert.ToDecimal(0))
{
// A line whose balance fits fully inside what is left is reserved whole. Otherwise only the
// remainder is reserved and the loop stops.
if (dProductReservedQty >= StockReservedQty)
{
((StockReservationList)this.arrReservations[iIndex]).StockList[i].ReserveQty = StockReservedQty;
dProductReservedQty -= StockReservedQty;
// When several rows share the product, the balance at the same index in each of their stock lists
// is overwritten with what is left. This depends on their lists lining up by index.
if (arrReservations.Where(p=>p.ProductId==arrReservations[iIndex].ProductId).Count()>1)
{
// The edited row is among the rows updated, so its own line i also gets the remainder as its
// balance. For example, a balance of 4 against Quantity 10 leaves 6 on line i of every row of the
// product.
for(int k=0;k<arrReservations.Count();k++)
{
if(arrReservations[iIndex].ProductId==arrReservations[k].ProductId)
{
((StockReservationList)arrReservations[k]).StockList[i].BalanceQty= dProductReservedQty;
}
}
}
// A zero or negative remainder means the request is met.
if (dProductReservedQty <= 0) { break; }
}
else if (dProductReservedQty < StockReservedQty)
{
((StockReservationList)this.arrReservations[iIndex]).StockList[i].ReserveQty = dProductReservedQty;
// After a partial take, the line keeps the unreserved part as its balance. For example, a balance
// of 8 with 3 requested leaves 5.
if (arrReservations.Where(p=>p.ProductId==arrReservations[iIndex].ProductId).Count()>1)
{
// Each row of the product must be a StockReservationList with at least i + 1 lines, or the cast or
// the index fails.
for(int k=0;k<arrReservations.Count();k++)
{
if(arrReservations[iIndex].ProductId==arrReservations[k].ProductId)
{
((StockReservationList)arrReservations[k]).StockList[i].BalanceQty = StockReservedQty - dProductReservedQty;
}
}
}
// This partial take meets the request, so no further line is touched.
break;
}
}
}
}
else if (this.arrReservations[iIndex].ReserveType == 3)
{
if (this.arrReservations[iIndex].ReserveByBatch == true)
{
if (this.arrReservations[iIndex].ReserveByBin == true)
{
// A bin-and-batch row with RMA on matches no branch and is left as it is.
if (this.arrReservations[iIndex].ReserveByRMA == false)
{
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
// A request already fully reserved stops the whole row loop here, not just this row.
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
// Earlier reservations on this row are cleared first, so the fill starts from zero.
Array.ForEach(((BatchReservationList)this.arrReservations[iIndex]).BatchList.ToArray(), p => p.ReserveQty = 0);
// When either switch is off, the row falls to the ordered batch fill below, which does not look at
// the bin picks.
if (AutoReservation.IsBinEnabled && AutoReservation.IsBatchEnabled)
{
// Without bin picks on the row there is nothing to match, so the method returns at once.
if (this.arrReservations[iIndex].Bins == null)
return;
// k is declared outside the batch loop so that each batch line continues from the next bin pick
// instead of starting over.
int k = 0;
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
for (; k < this.arrReservations[iIndex].Bins.Length; k++)
{
// The first line still free for this bin pick gives the balance. If no line matches, indexing the
// empty list throws.
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p=>(p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0
&& p.BinId == this.arrReservations[iIndex].Bins[k].BinId && p.SkidId == this.arrReservations[iIndex].Bins[k].SkidId
&& p.Flag == this.arrReservations[iIndex].Bins[k].Flag && p.LotNo == this.arrReservations[iIndex].Bins[k].LotNo
&& p.AllocStatusId == this.arrReservations[iIndex].Bins[k].AllocTag).ToList()[0].BalanceQty;
// A pick whose matching line has a zero balance reserves nothing, and the loop moves on to the
// next pick.
if (BalanceQty != Convert.ToDecimal(0))
{
// A pick larger than the balance reserves only the balance, and stays on the same line for the
// next pick.
if (this.arrReservations[iIndex].Bins[k].Quantity > BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
// The balance comes from the line that matches the pick, but the amount is written to BatchList[i]
// by position. For example, a pick of 7 against a balance of 5 sets ReserveQty to 5 and lowers the
// remainder from 10 to 5.
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (this.arrReservations[iIndex].Bins[k].Quantity <= BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = this.arrReservations[iIndex].Bins[k].Quantity;
// The pick is fully covered, so k moves past it and the next batch line starts with the following
// pick.
k++;
// This break leaves the pick loop. The batch loop then moves to its next line with k already past
// the covered pick.
break;
}
}
}
}
}
else
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
// Batch lines are taken in list order. Each one reserves its balance, or the remainder when that
// is smaller.
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
// For example, Quantity 9 with balances 5 and 6 reserves 5, then 4 on the second line, and stops.
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].BalanceQty;
if (BalanceQty != Convert.ToDecimal(0))
{
// Once the remainder reaches exactly zero, neither branch applies. The remaining lines are walked
// but keep the zero set by the reset.
if (dProductReservedQty >= BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
}
else
{
// Batch on, bin off: the start is the same as above, with the remainder taken from Quantity and
// checked against dAlreadyReserved.
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
Array.ForEach(((BatchReservationList)this.arrReservations[iIndex]).BatchList.ToArray(), p => p.ReserveQty = 0);
if (AutoReservation.IsBinEnabled)
{
// The cast to BinReservationList assumes this row is bin-based. A missing pick list returns at
// once.
if (((BinReservationList)this.arrReservations[iIndex]).Bins == null)
return;
// Every bin pick is compared with every line of BinList, so a pick that matches several lines
// reserves on each of them in turn.
for (int i = 0; i < ((BinReservationList)this.arrReservations[iIndex]).Bins.Length; i++)
{
for (int j = 0; j < ((BinReservationList)this.arrReservations[iIndex]).BinList.Count; j++)
{
decimal BalanceQty = ((BinReservationList)this.arrReservations[iIndex]).BinList[j].BalanceQty;
// A bin line counts for a pick only when all five key parts agree. Otherwise the pick reserves
// nothing on that line.
if (((BinReservationList)this.arrReservations[iIndex]).Bins[i].BinId == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].BinId && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].SkidId == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].SkidId && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].Flag == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].Flag && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].LotNo == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].LotNo && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].AllocTag == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].AllocStatusId)
{
// Each matching bin pick resets the remainder to that pick's own quantity, so the fill follows the
// picks rather than the row total.
dProductReservedQty = ((BinReservationList)this.arrReservations[iIndex]).Bins[i].Quantity;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[j].ReserveQty = BalanceQty;
// For example, a pick of 6 against a balance of 4 reserves 4 on that line, and a pick of 3 against
// a balance of 4 reserves 3.
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[j].ReserveQty = dProductReservedQty;
// This break leaves only the inner line loop. The next pick is still processed.
break;
}
}
}
}
}
}
else
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
// Without the bin switch, the row falls back to the ordered batch fill, with Quantity as the
// remainder.
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].BalanceQty;
if (BalanceQty != Convert.ToDecimal(0))
{
// When the remainder is exactly zero, later lines keep the zero set by the reset above.
if (dProductReservedQty >= BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
}
else if (this.arrReservations[iIndex].ReserveByBin == true)
{
// Bin on, batch off. A row that also has RMA on is left as it is.
if (this.arrReservations[iIndex].ReserveByRMA == false)
{
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
// ReserveQty is cleared before the list is filtered, so lines that are dropped are also reset.
Array.ForEach(((BinReservationList)this.arrReservations[iIndex]).BinList.ToArray(), p => p.ReserveQty = 0);
((BinReservationList)this.arrReservations[iIndex]).BinList = ((BinReservationList)this.arrReservations[iIndex]).BinList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
// For example, Quantity 5 with available quantities of 3 and 4 reserves 3 on the first line and 2
// on the second.
for (int i = 0; i < ((BinReservationList)this.arrReservations[iIndex]).BinList.Count; i++)
{
// Bin-only rows allocate against ActualAvailableQty, not BalanceQty.
decimal BalanceQty = ((BinReservationList)this.arrReservations[iIndex]).BinList[i].ActualAvailableQty;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
else
{
// Every type 3 row with batch and bin both off reaches this branch, whatever ReserveByRMA holds,
// and is read as RMAReservationList.
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
// Selections are only added. A line selected before keeps Selected true, because nothing here sets
// it back to false.
for (int i = 0; i < ((RMAReservationList)this.arrReservations[iIndex]).RMAList.Count; i++)
{
// Every free RMA line counts as one unit. Lines are selected until the quantity reaches zero.
if (dProductReservedQty > 0)
{
// For example, Quantity 2 over lines that are free, taken, free and free selects the first and
// third lines. The fourth line is then reached with zero left, and the loop stops.
if (!Convert.ToBoolean(((RMAReservationList)this.arrReservations[iIndex]).RMAList[i].AlreadySelected))
{
((RMAReservationList)this.arrReservations[iIndex]).RMAList[i].Selected = true;
((RMAReservationList)this.arrReservations[iIndex]).RMAList[i].AlreadySelected = true;
// One selection uses one unit of the requested quantity.
dProductReservedQty -= 1;
}
}
else if (dProductReservedQty == 0)
{
// The loop stops only at exactly zero, so a fractional remainder keeps the loop running to the end
// of the list.
break;
}
}
}
}
}
}
}
/// <summary>
/// Same allocation as AutoAllocationReservationNew, but the bin and batch switches come from the
/// caller.
/// </summary>
public void AutoAllocationReservation(int iAllowRowEditIndex, bool bBinEnabled, bool bBatchEnabled)
{
// The new instance carries only the caller's two switches. dAlreadyReserved and the rows are still
// read from this instance.
AutoReservation AutoReservation = new AutoReservation();
AutoReservation.IsBinEnabled = bBinEnabled;
AutoReservation.IsBatchEnabled = bBatchEnabled;
// As in the other allocator, only the row at iAllowRowEditIndex is filled.
for (int iIndex = 0; iIndex < this.arrReservations.Length; iIndex++)
{
if (iAllowRowEditIndex== iIndex)
{
// Here the stock fill writes only to the edited row. The balances of other rows of the product are
// not changed.
if (this.arrReservations[iIndex].ReserveType == 2)
{
((StockReservationList)this.arrReservations[iIndex]).StockList = ((StockReservationList)this.arrReservations[iIndex]).StockList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
for (int i = 0; i < ((StockReservationList)this.arrReservations[iIndex]).StockList.Count; i++)
{
decimal StockReservedQty = ((StockReservationList)this.arrReservations[iIndex]).StockList[i].BalanceQty;
if (StockReservedQty != Convert.ToDecimal(0))
{
// For example, Quantity 5 with balances 2 and 6 reserves 2, then 3 on the second line, and stops.
if (dProductReservedQty >= StockReservedQty)
{
((StockReservationList)this.arrReservations[iIndex]).StockList[i].ReserveQty = StockReservedQty;
dProductReservedQty -= StockReservedQty;
if (dProductReservedQty <= 0) { break; }
}
else if (dProductReservedQty < StockReservedQty)
{
((StockReservationList)this.arrReservations[iIndex]).StockList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
else if (this.arrReservations[iIndex].ReserveType == 3)
{
if (this.arrReservations[iIndex].ReserveByBatch == true)
{
if (this.arrReservations[iIndex].ReserveByBin == true)
{
if (this.arrReservations[iIndex].ReserveByRMA == false)
{
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
// dAlreadyReserved here is this instance's value from the last Assign call.
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
Array.ForEach(((BatchReservationList)this.arrReservations[iIndex]).BatchList.ToArray(), p => p.ReserveQty = 0);
// The switches come from the caller, so passing false for either one sends this row to the ordered
// batch fill.
if (AutoReservation.IsBinEnabled && AutoReservation.IsBatchEnabled)
{
// With no bin picks the whole method returns, leaving the ReserveQty values just cleared at zero.
if (this.arrReservations[iIndex].Bins == null)
return;
int k = 0;
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
for (; k < this.arrReservations[iIndex].Bins.Length; k++)
{
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p=>(p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0
&& p.BinId == this.arrReservations[iIndex].Bins[k].BinId && p.SkidId == this.arrReservations[iIndex].Bins[k].SkidId
&& p.Flag == this.arrReservations[iIndex].Bins[k].Flag && p.LotNo == this.arrReservations[iIndex].Bins[k].LotNo
&& p.AllocStatusId == this.arrReservations[iIndex].Bins[k].AllocTag).ToList()[0].BalanceQty;
if (BalanceQty != Convert.ToDecimal(0))
{
if (this.arrReservations[iIndex].Bins[k].Quantity > BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
// The remainder only feeds the nonzero test in the next branch. It does not cap the amount a pick
// reserves.
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (this.arrReservations[iIndex].Bins[k].Quantity <= BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = this.arrReservations[iIndex].Bins[k].Quantity;
k++;
break;
}
}
}
}
}
else
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
// This ordered fill is used when either switch passed in is false.
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].BalanceQty;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
}
else
{
// Batch on, bin off: Quantity starts the remainder and is checked against dAlreadyReserved.
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
Array.ForEach(((BatchReservationList)this.arrReservations[iIndex]).BatchList.ToArray(), p => p.ReserveQty = 0);
// The bin path depends on the caller's bin switch alone. The row is then read as
// BinReservationList.
if (AutoReservation.IsBinEnabled)
{
if (((BinReservationList)this.arrReservations[iIndex]).Bins == null)
return;
// Each pick is matched against each bin line by bin, skid, flag, lot and allocation tag.
for (int i = 0; i < ((BinReservationList)this.arrReservations[iIndex]).Bins.Length; i++)
{
for (int j = 0; j < ((BinReservationList)this.arrReservations[iIndex]).BinList.Count; j++)
{
decimal BalanceQty = ((BinReservationList)this.arrReservations[iIndex]).BinList[j].BalanceQty;
if (((BinReservationList)this.arrReservations[iIndex]).Bins[i].BinId == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].BinId && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].SkidId == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].SkidId && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].Flag == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].Flag && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].LotNo == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].LotNo && ((BinReservationList)this.arrReservations[iIndex]).Bins[i].AllocTag == ((BinReservationList)this.arrReservations[iIndex]).BinList[j].AllocStatusId)
{
dProductReservedQty = ((BinReservationList)this.arrReservations[iIndex]).Bins[i].Quantity;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[j].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[j].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
}
else
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList = ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
for (int i = 0; i < ((BatchReservationList)this.arrReservations[iIndex]).BatchList.Count; i++)
{
decimal BalanceQty = ((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].BalanceQty;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BatchReservationList)this.arrReservations[iIndex]).BatchList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
}
else if (this.arrReservations[iIndex].ReserveByBin == true)
{
if (this.arrReservations[iIndex].ReserveByRMA == false)
{
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
if (dProductReservedQty == dAlreadyReserved)
{
break;
}
Array.ForEach(((BinReservationList)this.arrReservations[iIndex]).BinList.ToArray(), p => p.ReserveQty = 0);
((BinReservationList)this.arrReservations[iIndex]).BinList = ((BinReservationList)this.arrReservations[iIndex]).BinList.Where(p => (p.AvailableForReserveQty + p.ReleasedQty - p.AlreadyReserved) > 0).ToList();
for (int i = 0; i < ((BinReservationList)this.arrReservations[iIndex]).BinList.Count; i++)
{
decimal BalanceQty = ((BinReservationList)this.arrReservations[iIndex]).BinList[i].ActualAvailableQty;
if (BalanceQty != Convert.ToDecimal(0))
{
if (dProductReservedQty >= BalanceQty)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[i].ReserveQty = BalanceQty;
dProductReservedQty = dProductReservedQty - BalanceQty;
}
else if (dProductReservedQty < BalanceQty && dProductReservedQty != 0)
{
((BinReservationList)this.arrReservations[iIndex]).BinList[i].ReserveQty = dProductReservedQty;
break;
}
}
}
}
}
else
{
// Every type 3 row with batch and bin both off lands here and is read as RMAReservationList.
decimal dProductReservedQty = this.arrReservations[iIndex].Quantity;
for (int i = 0; i < ((RMAReservationList)this.arrReservations[iIndex]).RMAList.Count; i++)
{
// For example, Quantity 3 with no line already selected marks the first three lines Selected, and
// the loop stops on reaching a fourth line.
if (dProductReservedQty > 0)
{
// AlreadySelected lines are skipped. Here it is not set on a new pick, unlike the other allocator.
if (!Convert.ToBoolean(((RMAReservationList)this.arrReservations[iIndex]).RMAList[i].AlreadySelected))
{
((RMAReservationList)this.arrReservations[iIndex]).RMAList[i].Selected = true;
dProductReservedQty -= 1;
}
}
else if (dProductReservedQty == 0)
{
break;
}
}
}
}
}
}
}
#endregion
#region SplittedReservedStock
/// <summary>
/// Builds one reservation per inventory tag from the edited row's reserved lines into
/// arrSplittedResStock, and copies the result into ReservedDetails.
/// </summary>
public void SplittedReservedStock(int iAllowRowEditIndex)
{
// Only the detail array for the row's branch is filled. The loop below reads that same array, so
// the branch tests in both places must stay in step.
StockReservationDetails[] arrStockDetails = null;
BatchWiseReservationDetails[] BatchDetails = null;
BatchWiseReservationDetails[] arrBatchDetails = null;
RMAWiseReservationDetails[] RMADetails = null;
BinReservationDetails[] arrBinDetails = null;
int[] arrInvTag = null;
if (this.arrReservations[iAllowRowEditIndex].ReserveType == 2)
{
// Only lines with a reserved quantity above zero take part. Each distinct tag becomes one split
// reservation. When nothing is reserved, the result is empty.
int nSplitType = ((StockReservationList)this.arrReservations[iAllowRowEditIndex]).StockList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().Count();
// For example, reserved lines with tags 1, 2 and 1 give two splits and the tag list 1 and 2.
arrInvTag = ((StockReservationList)this.arrReservations[iAllowRowEditIndex]).StockList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().ToArray();
// The array gets one slot per tag, and the loop below fills the slots.
arrSplittedResStock = new Reservations[nSplitType];
// Only lines with a reserved quantity above zero are kept for copying.
arrStockDetails = ((StockReservationList)this.arrReservations[iAllowRowEditIndex]).StockList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray();
}
else if (this.arrReservations[iAllowRowEditIndex].ReserveType == 3)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByBatch == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByBin == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByRMA == false)
{
int nSplitType = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().Count();
arrInvTag = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().ToArray();
arrSplittedResStock = new Reservations[nSplitType];
// Bin-and-batch lines with a reserved quantity go into arrBatchDetails, which is kept apart from
// the batch-only BatchDetails.
arrBatchDetails = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray();
}
}
else
{
// Batch on, bin off: this branch is taken whatever ReserveByRMA holds.
int nSplitType = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().Count();
arrInvTag = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().ToArray();
arrSplittedResStock = new Reservations[nSplitType];
BatchDetails = ((BatchReservationList)this.arrReservations[iAllowRowEditIndex]).BatchList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray();
}
}
else if (this.arrReservations[iAllowRowEditIndex].ReserveByBin == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByRMA == false)
{
int nSplitType = ((BinReservationList)this.arrReservations[iAllowRowEditIndex]).BinList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().Count();
arrInvTag = ((BinReservationList)this.arrReservations[iAllowRowEditIndex]).BinList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray().Select(i => i.InvTagId).Distinct().ToArray();
arrSplittedResStock = new Reservations[nSplitType];
arrBinDetails = ((BinReservationList)this.arrReservations[iAllowRowEditIndex]).BinList.Where(p => p.ReserveQty > Convert.ToDecimal(0)).ToArray();
}
}
else
{
// For RMA rows, the selected lines decide the tags.
int nSplitType = ((RMAReservationList)this.arrReservations[iAllowRowEditIndex]).RMAList.Where(p => p.Selected == true).ToArray().Select(i => i.InvTagId).Distinct().Count();
// The tags of the selected RMA lines, with one entry per distinct tag.
arrInvTag = ((RMAReservationList)this.arrReservations[iAllowRowEditIndex]).RMAList.Where(p => p.Selected == true).ToArray().Select(i => i.InvTagId).Distinct().ToArray();
arrSplittedResStock = new Reservations[nSplitType];
RMADetails = ((RMAReservationList)this.arrReservations[iAllowRowEditIndex]).RMAList.Where(p => p.Selected == true).ToArray();
}
}
// arrInvTag stays null for a type other than 2 or 3, or for a bin-and-batch row flagged as RMA, so
// this loop needs one of the handled branches above.
for (int i = 0; i < arrInvTag.Length; i++)
{
// The loop body repeats the same branch tests to choose which list type each split gets.
if (this.arrReservations[iAllowRowEditIndex].ReserveType == 2)
{
// Each split is a new StockReservationList that carries the row's product fields and its own tag.
// Its Quantity starts from a new object's value and is summed below.
arrSplittedResStock[i] = new StockReservationList();
arrSplittedResStock[i].ProductId = this.arrReservations[iAllowRowEditIndex].ProductId;
arrSplittedResStock[i].ProductCode = this.arrReservations[iAllowRowEditIndex].ProductCode;
arrSplittedResStock[i].ProductName = this.arrReservations[iAllowRowEditIndex].ProductName;
arrSplittedResStock[i].ReserveType = this.arrReservations[iAllowRowEditIndex].ReserveType;
arrSplittedResStock[i].InvTagId = arrInvTag[i];
((StockReservationList)arrSplittedResStock[i]).StockList = new List<StockReservationDetails>();
// Each tag takes only its own reserved lines, copied into fresh objects so the split does not
// share detail objects with the row.
StockReservationDetails[] arrStockReservation = arrStockDetails.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
// For example, reserved lines of 3 and 2 under one tag give a split Quantity of 5.
for (int j = 0; j < arrStockReservation.Length; j++)
{
StockReservationDetails stockReservation = new StockReservationDetails();
stockReservation.AvailableForReserveQty = arrStockReservation[j].AvailableForReserveQty;
stockReservation.ActualAvailableQty = arrStockReservation[j].ActualAvailableQty;
stockReservation.AvailablePhysicalQty = arrStockReservation[j].AvailablePhysicalQty;
stockReservation.DocumentId = arrStockReservation[j].DocumentId;
stockReservation.InvTagName = arrStockReservation[j].InvTagName;
stockReservation.IsReserveOrRelease = arrStockReservation[j].IsReserveOrRelease;
stockReservation.OrderedQty = arrStockReservation[j].OrderedQty;
stockReservation.OrderReservedQty = arrStockReservation[j].OrderReservedQty;
stockReservation.PhysicalQty = arrStockReservation[j].PhysicalQty;
stockReservation.ReservedQty = arrStockReservation[j].ReservedQty;
// For stock splits, ReleasedQty, BalanceQty and the Already fields are not copied.
stockReservation.ReserveQty = arrStockReservation[j].ReserveQty;
stockReservation.VoucherNo = arrStockReservation[j].VoucherNo;
stockReservation.InvTagId = arrStockReservation[j].InvTagId;
stockReservation.FullFillTransId = arrStockReservation[j].FullFillTransId;
((StockReservationList)arrSplittedResStock[i]).StockList.Add(stockReservation);
// The split quantity is the sum of the reserved quantities of its lines.
arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrStockReservation[j].ReserveQty;
}
}
else if (this.arrReservations[iAllowRowEditIndex].ReserveType == 3)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByBatch == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByBin == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByRMA == false)
{
// The bin-and-batch split also copies BatchNo, Bins and AllocStatusId from the row. Bins is an
// array, so the split and the row share the same array.
arrSplittedResStock[i] = new BatchReservationList();
arrSplittedResStock[i].ProductId = this.arrReservations[iAllowRowEditIndex].ProductId;
arrSplittedResStock[i].ProductCode = this.arrReservations[iAllowRowEditIndex].ProductCode;
arrSplittedResStock[i].ProductName = this.arrReservations[iAllowRowEditIndex].ProductName;
arrSplittedResStock[i].ReserveType = this.arrReservations[iAllowRowEditIndex].ReserveType;
arrSplittedResStock[i].ReserveByBatch = this.arrReservations[iAllowRowEditIndex].ReserveByBatch;
arrSplittedResStock[i].ReserveByBin = this.arrReservations[iAllowRowEditIndex].ReserveByBin;
arrSplittedResStock[i].ReserveByRMA = this.arrReservations[iAllowRowEditIndex].ReserveByRMA;
arrSplittedResStock[i].BatchNo = this.arrReservations[iAllowRowEditIndex].BatchNo;
arrSplittedResStock[i].Bins = this.arrReservations[iAllowRowEditIndex].Bins;
arrSplittedResStock[i].InvTagId = arrInvTag[i];
arrSplittedResStock[i].AllocStatusId = this.arrReservations[iAllowRowEditIndex].AllocStatusId;
((BatchReservationList)arrSplittedResStock[i]).BatchList = new List<BatchWiseReservationDetails>();
// The bin-and-batch copy keeps the bin, skid, flag, lot and allocation fields that the key
// matching uses.
BatchWiseReservationDetails[] arrBatchReservation = arrBatchDetails.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
for (int j = 0; j < arrBatchReservation.Length; j++)
{
BatchWiseReservationDetails BatchReservation = new BatchWiseReservationDetails();
BatchReservation.ActualAvailableQty = arrBatchReservation[j].ActualAvailableQty;
BatchReservation.AlreadyReleased = arrBatchReservation[j].AlreadyReleased;
BatchReservation.AlreadyReserved = arrBatchReservation[j].AlreadyReserved;
BatchReservation.AvailableForReserveQty = arrBatchReservation[j].AvailableForReserveQty;
BatchReservation.BalanceQty = arrBatchReservation[j].BalanceQty;
BatchReservation.BatchId = arrBatchReservation[j].BatchId;
BatchReservation.BatchNo = arrBatchReservation[j].BatchNo;
BatchReservation.BatchQty = arrBatchReservation[j].BatchQty;
BatchReservation.BinId = arrBatchReservation[j].BinId;
BatchReservation.Bins = arrBatchReservation[j].Bins;
BatchReservation.DocumentId = arrBatchReservation[j].DocumentId;
BatchReservation.ExpDate = arrBatchReservation[j].ExpDate;
BatchReservation.FullFillTransId = arrBatchReservation[j].FullFillTransId;
BatchReservation.InvTagId = arrBatchReservation[j].InvTagId;
BatchReservation.InvTagName = arrBatchReservation[j].InvTagName;
BatchReservation.IsReserveOrRelease = arrBatchReservation[j].IsReserveOrRelease;
BatchReservation.MfgDate = arrBatchReservation[j].MfgDate;
BatchReservation.ReleasedQty = arrBatchReservation[j].ReleasedQty;
BatchReservation.ReservedQty = arrBatchReservation[j].ReservedQty;
BatchReservation.ReserveQty = arrBatchReservation[j].ReserveQty;
BatchReservation.SkidId = arrBatchReservation[j].SkidId;
BatchReservation.SkidNo = arrBatchReservation[j].SkidNo;
BatchReservation.Flag = arrBatchReservation[j].Flag;
BatchReservation.FlagStatus = arrBatchReservation[j].FlagStatus;
BatchReservation.LotNo = arrBatchReservation[j].LotNo;
BatchReservation.AllocStatusId = arrBatchReservation[j].AllocStatusId;
BatchReservation.AllocStatus = arrBatchReservation[j].AllocStatus;
BatchReservation.iExpDate = arrBatchReservation[j].iExpDate;
BatchReservation.iMfgDate = arrBatchReservation[j].iMfgDate;
((BatchReservationList)arrSplittedResStock[i]).BatchList.Add(BatchReservation);
arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBatchReservation[j].ReserveQty;
}
}
}
else
{
// The batch-only split carries the three ReserveBy flags but not BatchNo, Bins or AllocStatusId.
arrSplittedResStock[i] = new BatchReservationList();
arrSplittedResStock[i].ProductId = this.arrReservations[iAllowRowEditIndex].ProductId;
arrSplittedResStock[i].ProductCode = this.arrReservations[iAllowRowEditIndex].ProductCode;
arrSplittedResStock[i].ProductName = this.arrReservations[iAllowRowEditIndex].ProductName;
arrSplittedResStock[i].ReserveType = this.arrReservations[iAllowRowEditIndex].ReserveType;
arrSplittedResStock[i].ReserveByBatch = this.arrReservations[iAllowRowEditIndex].ReserveByBatch;
arrSplittedResStock[i].ReserveByBin = this.arrReservations[iAllowRowEditIndex].ReserveByBin;
arrSplittedResStock[i].ReserveByRMA = this.arrReservations[iAllowRowEditIndex].ReserveByRMA;
arrSplittedResStock[i].InvTagId = arrInvTag[i];
((BatchReservationList)arrSplittedResStock[i]).BatchList = new List<BatchWiseReservationDetails>();
// The batch-only copy carries fewer fields; the bin-related ones and the derived balances are left
// at their defaults.
BatchWiseReservationDetails[] arrBatchReservation = BatchDetails.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
for (int j = 0; j < arrBatchReservation.Length; j++)
{
BatchWiseReservationDetails BatchReservation = new BatchWiseReservationDetails();
BatchReservation.AvailableForReserveQty = arrBatchReservation[j].AvailableForReserveQty;
BatchReservation.ActualAvailableQty = arrBatchReservation[j].ActualAvailableQty;
BatchReservation.BatchId = arrBatchReservation[j].BatchId;
BatchReservation.BatchNo = arrBatchReservation[j].BatchNo;
BatchReservation.DocumentId = arrBatchReservation[j].DocumentId;
BatchReservation.ExpDate = arrBatchReservation[j].ExpDate;
BatchReservation.FullFillTransId = arrBatchReservation[j].FullFillTransId;
BatchReservation.InvTagId = arrBatchReservation[j].InvTagId;
BatchReservation.InvTagName = arrBatchReservation[j].InvTagName;
BatchReservation.IsReserveOrRelease = arrBatchReservation[j].IsReserveOrRelease;
BatchReservation.MfgDate = arrBatchReservation[j].MfgDate;
BatchReservation.ReleasedQty = arrBatchReservation[j].ReleasedQty;
BatchReservation.ReservedQty = arrBatchReservation[j].ReservedQty;
BatchReservation.ReserveQty = arrBatchReservation[j].ReserveQty;
((BatchReservationList)arrSplittedResStock[i]).BatchList.Add(BatchReservation);
// For example, lines reserving 4 and 1 under one tag give a split Quantity of 5.
arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBatchReservation[j].ReserveQty;
}
}
}
else if (this.arrReservations[iAllowRowEditIndex].ReserveByBin == true)
{
if (this.arrReservations[iAllowRowEditIndex].ReserveByRMA == false)
{
// The bin split copies the same header fields as the bin-and-batch split, including the shared
// Bins array.
arrSplittedResStock[i] = new BinReservationList();
arrSplittedResStock[i].ProductId = this.arrReservations[iAllowRowEditIndex].ProductId;
arrSplittedResStock[i].ProductCode = this.arrReservations[iAllowRowEditIndex].ProductCode;
arrSplittedResStock[i].ProductName = this.arrReservations[iAllowRowEditIndex].ProductName;
arrSplittedResStock[i].ReserveType = this.arrReservations[iAllowRowEditIndex].ReserveType;
arrSplittedResStock[i].ReserveByBatch = this.arrReservations[iAllowRowEditIndex].ReserveByBatch;
arrSplittedResStock[i].ReserveByBin = this.arrReservations[iAllowRowEditIndex].ReserveByBin;
arrSplittedResStock[i].ReserveByRMA = this.arrReservations[iAllowRowEditIndex].ReserveByRMA;
arrSplittedResStock[i].BatchNo = this.arrReservations[iAllowRowEditIndex].BatchNo;
arrSplittedResStock[i].Bins = this.arrReservations[iAllowRowEditIndex].Bins;
arrSplittedResStock[i].AllocStatusId = this.arrReservations[iAllowRowEditIndex].AllocStatusId;
arrSplittedResStock[i].InvTagId = arrInvTag[i];
((BinReservationList)arrSplittedResStock[i]).BinList = new List<BinReservationDetails>();
// The bin split copies the bin key fields and the derived quantities of each reserved line.
BinReservationDetails[] arrBinReservation = arrBinDetails.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
for (int j = 0; j < arrBinReservation.Length; j++)
{
BinReservationDetails BinReservation = new BinReservationDetails();
BinReservation.ActualAvailableQty = arrBinReservation[j].ActualAvailableQty;
// AlreadyReserved and BalanceQty are carried over, but AlreadyReleased is not.
BinReservation.AlreadyReserved = arrBinReservation[j].AlreadyReserved;
BinReservation.AvailableBinQty = arrBinReservation[j].AvailableBinQty;
BinReservation.AvailableForReserveQty = arrBinReservation[j].AvailableForReserveQty;
BinReservation.BalanceQty = arrBinReservation[j].BalanceQty;
BinReservation.BinId = arrBinReservation[j].BinId;
BinReservation.BinQty = arrBinReservation[j].BinQty;
BinReservation.Bins = arrBinReservation[j].Bins;
BinReservation.DocumentId = arrBinReservation[j].DocumentId;
BinReservation.FullFillTransId = arrBinReservation[j].FullFillTransId;
BinReservation.InvTagId = arrBinReservation[j].InvTagId;
BinReservation.ReleasedQty = arrBinReservation[j].ReleasedQty;
BinReservation.IsReserveOrRelease = arrBinReservation[j].IsReserveOrRelease;
BinReservation.ReservedQty = arrBinReservation[j].ReservedQty;
BinReservation.ReserveQty = arrBinReservation[j].ReserveQty;
BinReservation.FullFillTransId = arrBinReservation[j].FullFillTransId;
BinReservation.SkidId = arrBinReservation[j].SkidId;
BinReservation.SkidNo = arrBinReservation[j].SkidNo;
BinReservation.Flag = arrBinReservation[j].Flag;
BinReservation.FlagStatus = arrBinReservation[j].FlagStatus;
BinReservation.LotNo = arrBinReservation[j].LotNo;
BinReservation.AllocStatusId = arrBinReservation[j].AllocStatusId;
BinReservation.AllocStatus = arrBinReservation[j].AllocStatus;
((BinReservationList)arrSplittedResStock[i]).BinList.Add(BinReservation);
arrSplittedResStock[i].Quantity = arrSplittedResStock[i].Quantity + arrBinReservation[j].ReserveQty;
}
}
}
else
{
// An RMA split carries only the row's product fields, flags and tag. Its lines copy identity and
// selection, with no quantities.
arrSplittedResStock[i] = new RMAReservationList();
arrSplittedResStock[i].ProductId = this.arrReservations[iAllowRowEditIndex].ProductId;
arrSplittedResStock[i].ProductCode = this.arrReservations[iAllowRowEditIndex].ProductCode;
arrSplittedResStock[i].ProductName = this.arrReservations[iAllowRowEditIndex].ProductName;
arrSplittedResStock[i].ReserveType = this.arrReservations[iAllowRowEditIndex].ReserveType;
arrSplittedResStock[i].ReserveByBatch = this.arrReservations[iAllowRowEditIndex].ReserveByBatch;
arrSplittedResStock[i].ReserveByBin = this.arrReservations[iAllowRowEditIndex].ReserveByBin;
arrSplittedResStock[i].ReserveByRMA = this.arrReservations[iAllowRowEditIndex].ReserveByRMA;
arrSplittedResStock[i].InvTagId = arrInvTag[i];
((RMAReservationList)arrSplittedResStock[i]).RMAList = new List<RMAWiseReservationDetails>();
// Only the selected lines under this tag are copied.
RMAWiseReservationDetails[] arrRMAReservation = RMADetails.Where(p => p.InvTagId == arrInvTag[i]).ToArray();
for (int j = 0; j < arrRMAReservation.Length; j++)
{
RMAWiseReservationDetails RMAReservation = new RMAWiseReservationDetails();
RMAReservation.InvTagName = arrRMAReservation[j].InvTagName;
RMAReservation.RMAId = arrRMAReservation[j].RMAId;
RMAReservation.RMANo = arrRMAReservation[j].RMANo;
RMAReservation.Selected = arrRMAReservation[j].Selected;
RMAReservation.InvTagId = arrRMAReservation[j].InvTagId;
RMAReservation.FullFillTransId = arrRMAReservation[j].FullFillTransId;
((RMAReservationList)arrSplittedResStock[i]).RMAList.Add(RMAReservation);
}
// An RMA split counts its selected lines as its quantity. For example, three selected lines give
// 3.
arrSplittedResStock[i].Quantity = Convert.ToDecimal(arrRMAReservation.Length);
}
}
}
// A copy of the split array is published as the result.
ReservedDetails = arrSplittedResStock.ToArray();
}
#endregion
}
}
