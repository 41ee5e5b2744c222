/*
 * Lets the user pick or auto-allocate stock batches for one row of the transaction body grid, then
 * writes the chosen batches back into the grid. On an inward document, an empty batch cell can
 * first be filled with a batch number from the server, cached per inventory tag. For a row with an
 * item, the code gathers the row's quantity, unit factor, reservation, bins, allocation tag and
 * the batches already used on other rows. It hands these to wndBatches and either shows the dialog
 * or loads the batches without it. The first batch goes into the current row. Each further batch
 * gets a duplicated row, and the row-indexed lists, links, release quantities and m_lstInvBatches
 * are kept in step with the new rows.
 */
#define DEBUG
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Threading.Tasks;

using Microsoft.Win32;

using FControls;
using Focus;
using Focus.Conn;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Company.DataStructs;
using Focus.Masters.UI;
using Focus.Security.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.Printing.UI;
using Focus.Export;
using Focus.Synchronization.DataStructs;

namespace Focus.Transactions.UI{
	public partial class wndTransactions : System.Windows.Controls.Grid, ITabMdi, ITabClose, global::System.Windows.Markup.IComponentConnector{
		#region Transaction Levels
		/// <summary>
		/// iRowIndex is the grid row and iColIndex is the batch column that receives the batch
		/// number. bOpenPopup forces the dialog even when the voucher is set to pick batches
		/// automatically. bAutoAllocate skips the dialog and calls LoadBatchData instead.
		/// </summary>
		private async System.Threading.Tasks.Task LoadBatches(int iRowIndex, int iColIndex, int iBodyId, bool bOpenPopup = false, bool bAutoAllocate = false){
			// ToArray()[0] throws if m_lstNoBatches has no entry whose ID is the row, so every row
			// reaching here must already be registered in that list.
			var krw = m_lstNoBatches.Where(p => p.ID == iRowIndex).ToArray()[0];
			// Auto-numbering runs only on inward documents with preference 18 set, and only when
			// the batch cell is still empty, so a typed batch number is never replaced.
			if (m_bInwardsDoc && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.PLBoxTransactions, 18) > 0){
				var vbjs = grdBody.GetText(iRowIndex, iColIndex);
				if(vbjs == null || string.IsNullOrEmpty(vbjs.ToString())){
					// The inventory tag keys the cache of last-used batch numbers, so each tag
					// keeps its own sequence.
					var iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag);
					// With preference 6 set the key is forced to 0, so every row shares one
					// numbering sequence whatever its tag.
					if(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.PLBoxTransactions, 6) > 0){
						iInvTag = 0;
					}
					var qbr = m_lstUsedBatchNo.Where(p => p.ID == iInvTag).ToArray();
					// The server is asked for the next batch number only the first time a key is
					// seen; later rows continue from the cached value without a round trip.
					if(qbr.Length == 0){
						var nextBatchReply = Connection.CallServeRequest(ServiceType.Simple, new object[]{TransMethods.GetNextBatchNo, m_iVoucherType, iInvTag});
						// A null reply becomes an empty string, which is still cached under the
						// key.
						if(nextBatchReply.ReturnData == null){
							m_strLastBatch = "";
						}else{
							m_strLastBatch =  nextBatchReply.ReturnData.ToString();
						}
						
						m_lstUsedBatchNo.Add(new IdNamePair{ID = iInvTag, Name = m_strLastBatch});
					}else{
						m_strLastBatch = qbr[0].Name;
					}
					// The cell gets the number that follows the cached one, which then becomes
					// the cached number.
					m_strLastBatch = FConvert.GetNextNo(m_strLastBatch);
					// First cannot fail here, because the key was either found or added just
					// above.
					m_lstUsedBatchNo.First(p => p.ID == iInvTag).Name = m_strLastBatch;
					grdBody.SetCellText(iRowIndex, iColIndex, m_strLastBatch, true);
				}
			}
			// -1 means the layout has no item column, so there is nothing to batch.
			if (m_iItemCol != -1){
				// Outward documents always pick batches. Inward documents pick batches only when a
				// receipt/issue column exists and holds 0 for this row.
				if(!m_bInwardsDoc || (m_iRctIssueCol > 0 && grdBody.GetValue(iRowIndex, m_iRctIssueCol) == 0)){
					// The item's value doubles as the batching id passed to the dialog; 0 or less
					// means no item is selected, and the method stops.
					var iBatching = grdBody.GetValue(iRowIndex, m_iItemCol);
					if(iBatching <= 0) {return;}
					var dQty = 0m;
					var dFactor = 0m;
					var strUnit = "";
					if (m_iQtyCol >= 0){
						// Only item-type body rows are kept, and that array is indexed by the grid
						// row, so grid rows are assumed to line up with item rows in order.
						var krt = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Item).ToArray();
						dQty = Math.Abs(krt[iRowIndex].Sales.BaseQuantity);
						dQty = Math.Abs(krt[iRowIndex].Sales.BaseQuantity);
						// The factor is base quantity over entered quantity, taken as 1 when the
						// base quantity is 0. For example, a base quantity of 24 entered as 2
						// gives 12.
						dFactor = (dQty == 0)? 1:Math.Abs(krt[iRowIndex].Sales.BaseQuantity/krt[iRowIndex].Sales.Quantity);
					}
					int iUnit = 0;
					if (m_iUnitCol >= 0){
						iUnit = grdBody.GetValue(iRowIndex, m_iUnitCol);
						strUnit = Convert.ToString(grdBody.GetText(iRowIndex, m_iUnitCol));
						var ksc = m_lstUnitConversion.Where(p => p.ID == iRowIndex).ToArray();
						// A conversion stored for this row in m_lstUnitConversion overrides the
						// factor computed from the quantities.
						if(ksc.Length > 0) dFactor =  Convert.ToDecimal(ksc[0].Tag);
					}
					var iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag);
					// Column 0 holds the row's body id.
					var iCurrentBodyId = Convert.ToInt32(grdBody[iRowIndex, 0]);
					var rjq = m_lstLoadedData.Where(p => p.BodyId == iCurrentBodyId).ToArray();
					long lReservTransId = 0;
					var opl = m_lstRelease.Where(p => p.ID == iRowIndex).ToArray();
					// The reservation transaction is taken from the first source that has one. The
					// order is a pending release for the row, then loaded data when a reserve
					// column exists, then the RefId of the row's first data link. Otherwise it
					// stays 0.
					if(opl.Length > 0){ 
						lReservTransId = Convert.ToInt64(opl[0].Name);
					}else if (m_iReserveCol > 0 && rjq.Length > 0){
						lReservTransId = rjq[0].transactionId;
					}else{
						var wdf = m_lstLinks.Where(p => p.ID == iRowIndex).ToArray();
						if(wdf.Length > 0){
							lReservTransId = (((DataLink[])wdf[0].Tag)[0]).RefId;
						}
					}
					// For a transfer whose loaded quantity is positive, the body id is replaced by
					// the loaded entry at 2*row+1. For example, row 3 reads index 7, and only if
					// the list is that long.
					if(FConvert.IsItTransfer(m_iVoucherType) && rjq.Length > 0 && rjq[0].Quantity > 0){
						var ipt = iRowIndex*2 + 1;
						if(m_lstLoadedData.Count > ipt){
							iCurrentBodyId = m_lstLoadedData[ipt].BodyId;
						}
					}
					// Bits 2, 0 and 25 of the voucher's inventory flag are passed to the dialog as
					// three separate switches.
					wndBatches wndBatches = new wndBatches(iCurrentBodyId, iBatching, iInvTag, Convert.ToString(grdBody.GetText(iRowIndex, m_iItemCol)), dQty, iUnit,
																m_objVoucherSettings.Inventory.BatchPick,
																(m_objVoucherSettings.Inventory.InventoryFlag & (1<<2)) != 0,
																(m_objVoucherSettings.Inventory.InventoryFlag & 1) != 0, 
																(m_objVoucherSettings.Inventory.InventoryFlag & (1<<25)) != 0, 
																bAutoAllocate, dFactor, strUnit
															);
					
					wndBatches.bReleaseReservation = opl.Length > 0;
					// A batch already chosen for this row is preloaded as the dialog's only batch.
					var lib = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
					if(lib.Length > 0)
					{
						wndBatches.BatchList = new BatchData[1];
						wndBatches.BatchList[0] = (BatchData)lib[0].Tag;
					}
					
					// An allocation saved for release wins; otherwise the row's tag 1006 is used.
					var tdp = m_lstRelAllocation.Where(p => p.ID == iRowIndex).ToArray();
					if(tdp.Length > 0){
						wndBatches.AllocationTag = (tdp[0].Tag as StockAllocation).iTagId;
					}else{
						wndBatches.AllocationTag = GetTagValue(iRowIndex, 1006);
					}
					// When a bins column exists, the bin ids stored for the row are passed on. The
					// first bin's positive AllocTag replaces the allocation tag. With no bins, the
					// row's tag 1006 is used.
					if(m_iBinsCol > 0){
						var yhx = m_lstBins.Where(p => p.ID == iRowIndex).ToArray();
						if(yhx.Length > 0) {
							var iqw = yhx[0].Tag as BinsQuantity[];
							if(iqw != null && iqw.Length > 0){
								var iq = new List<int>();
								for(int iQ = 0; iQ < iqw.Length; iQ++){
									iq.Add(iqw[iQ].BinId);
								}
								if(iq.Count > 0){
									wndBatches.BinIds = iq.ToArray();
									if(iqw[0].AllocTag > 0){
										wndBatches.AllocationTag = iqw[0].AllocTag;
									}
								}
							}
						}
						if(wndBatches.BinIds == null){
							wndBatches.AllocationTag = GetTagValue(iRowIndex, 1006);
						}
					}
					// Batches held by other rows are passed as BatchListUsed so the dialog can
					// account for them. Their stored BatchData objects are updated in place with
					// current body ids, tags, alternate quantity and bins.
					var arrOldBatchOtherRows = m_lstInvBatches.Where(p => p.ID != iRowIndex).ToArray();
					if(arrOldBatchOtherRows.Length > 0){
						var chk = new List<BatchData>();
						for(int i = 0; i < arrOldBatchOtherRows.Length; i++){
							iCurrentBodyId = Convert.ToInt32(grdBody.GetText(arrOldBatchOtherRows[i].ID, 0));
							// Transfers remap the body id the same way as for the current row,
							// using index 2*row+1.
							if(FConvert.IsItTransfer(m_iVoucherType)){
								var mhm = m_lstLoadedData.Where(p => p.BodyId == iCurrentBodyId).ToArray();
								if(mhm.Length > 0 && mhm[0].Quantity > 0){
									var iqz = arrOldBatchOtherRows[i].ID*2 + 1;
									if(m_lstLoadedData.Count > iqz){
										iCurrentBodyId = m_lstLoadedData[iqz].BodyId;
									}
								}
							}
							(arrOldBatchOtherRows[i].Tag as BatchData).BodyId = iCurrentBodyId;
							(arrOldBatchOtherRows[i].Tag as BatchData).InvTagId = GetTagValue(arrOldBatchOtherRows[i].ID, GlobalPref.Pref.InvTag);
							(arrOldBatchOtherRows[i].Tag as BatchData).AllocationTagId = GetTagValue(arrOldBatchOtherRows[i].ID, 1006);
							(arrOldBatchOtherRows[i].Tag as BatchData).dAltQty = Convert.ToDecimal(grdBody.GetText(arrOldBatchOtherRows[i].ID, m_iAltQtyCol));
							if(m_iBinsCol > 0){
								var cmh = m_lstBins.Where(p => p.ID == arrOldBatchOtherRows[i].ID).ToArray();
								if(cmh.Length > 0) (arrOldBatchOtherRows[i].Tag as BatchData).ArrBinData = cmh[0].Tag as BinsQuantity[];
							}
							chk.Add(arrOldBatchOtherRows[i].Tag as BatchData);
						}
						wndBatches.BatchListUsed = chk.ToArray();
					}
					wndBatches.ReservationTransId = lReservTransId;
					wndBatches.VoucherDate = dtDate.Date;
					// While editing a saved voucher, the body ids of the other saved rows with the
					// same item are passed as ExcludeReserveBodyId. The loop only scans up to the
					// last edited row.
					if(m_objTrans.Header.Flags.Editing){
						var lst = new List<int>();
						var iMaxLoadedRows = grdBody.GetLastEditRowIndex();
						for(int i = 0; i < iMaxLoadedRows; i++){
							var iRowBodyId = Convert.ToInt32(grdBody[i, 0]);
							if(i != iRowIndex && iRowBodyId != 0 && grdBody.GetValue(i, m_iItemCol) == iBatching){
								var strBatch = grdBody.GetText(i, m_iBatchCol);
								lst.Add(iRowBodyId);
							}
						}
						if(lst.Count > 0){
							wndBatches.ExcludeReserveBodyId = lst.ToArray();
						}
					}
					bool? bResult = false;
					// A voucher set to pick batches automatically skips the dialog unless
					// bOpenPopup asks for it.
					if(m_objVoucherSettings.Inventory.BatchPick > 0 && !bOpenPopup){
						bAutoAllocate = true;
					}
					if(!bAutoAllocate){
						bResult = wndBatches.ShowDialog();
					}else{
						bResult = wndBatches.LoadBatchData();
					}
					// Only an explicit false stops here; a null result from the dialog carries on.
					if(bResult == false){
						return;
					}
					m_bBatchModified = true;
					var dts = wndBatches.BatchList;
					
					if (dts != null && dts.Length > 0){
						// && binds tighter than ||, so the row's bins and reservations are cleared
						// when the earlier batch differs from the new first batch, or when the
						// first batch quantity differs from the row quantity.
						if(lib.Length > 0 && (lib[0].Tag as BatchData).BatchId != dts[0].BatchId || dts[0].Qty != dQty){
							if(m_iBinsCol > 0){
								for(int i = 0; i < m_lstBins.Count; i++){
									if(m_lstBins[i].ID == iRowIndex){
										grdBody.SetCellText(iRowIndex, m_iBinsCol, "", true);
										m_lstBins.RemoveAt(i);
										break;
									}
								}
							}
							if(m_iBins2Col > 0){
								for(int i = 0; i < m_lstBins2.Count; i++){
									if(m_lstBins2[i].ID == iRowIndex){
										grdBody.SetCellText(iRowIndex, m_iBins2Col, "", true);
										m_lstBins2.RemoveAt(i);
										break;
									}
								}
							}
							if(m_iReserveCol > 0){
								grdBody.SetCellText(iRowIndex, m_iReserveCol, "", true);
								// Every reservation entry for the row is removed. The loop does
								// not break after a match.
								for(int i = 0; i < m_lstReservation.Count; i++){
									if(m_lstReservation[i].ID == iRowIndex){
										m_lstReservation.RemoveAt(i);
										grdBody.SetCellText(iRowIndex, m_iReserveCol, "", true);
									}
								}
							}
						}
						var lbi = new List<long>();
						for(int i = 0; i < dts.Length; i++){
							lbi.Add(dts[i].BatchId);
						}
						// Extra body details are fetched for all chosen batch ids in one call. The
						// reply is read by position, so entry k belongs to batch k.
						var arrBodyExtra = (TransBody[])GlobalPref.CallServeRequest(new object[]{TransMethods.GetBodyExtra, lbi.ToArray()}).ReturnData;
						// A rate column preloaded with "btrt" takes the batch's own rate.
						if(m_iRateCol > 0 && ((FieldProperties)grdBody.Columns[m_iRateCol].Tag).Preload.ToLower() == "btrt") {
							grdBody.SetCellText(iRowIndex, m_iRateCol, dts[0].BatchRate, true);
						}
						// The first batch quantity is rounded through the unit factor to the
						// quantity decimals. It also starts the running total that is compared
						// with dQty at the end.
						var dTotalBatchQty = (decimal)FConvert.BatchRoundOff(dts[0].Qty, dFactor, GlobalPref.Pref.DecimalsInQty);
						grdBody.SetCellText(iRowIndex, m_iQtyCol, dTotalBatchQty, true);
						if(m_iGrossCol > 0 && m_iRateCol > 0){
							grdBody.SetCellText(iRowIndex, m_iGrossCol, dTotalBatchQty * Convert.ToDecimal(grdBody[iRowIndex, m_iRateCol]), true);
						}
						// Dates are written only when they are positive, so a batch without dates
						// leaves the existing cells alone.
						if(m_iMfgDateCol > 0 && dts[0].MfgDate.Value > 0){
							grdBody.SetCellText(iRowIndex, m_iMfgDateCol, dts[0].MfgDate.Value, true);
						}
						if(m_iExpDateCol > 0 && dts[0].ExpDate.Value > 0){
							grdBody.SetCellText(iRowIndex, m_iExpDateCol, dts[0].ExpDate.Value, true);
						}
						byte iBatchValuationMethod = 0;
						// A rate formula starting with "&" is re-evaluated only for items valued
						// by batch. Gross is then recomputed from the new rate.
						if(m_iRateCol > 0 && m_objVoucherSettings.RateFormula != null && m_objVoucherSettings.RateFormula.StartsWith("&")){
							var xtx = grdBody.GetMandatoryValues("Item", iRowIndex, "iValuationMethod");
							if(xtx != null){
								iBatchValuationMethod = Convert.ToByte(xtx);
								if(iBatchValuationMethod == (byte)ValuationMethod.Batch){
									grdBody.SetCellText(iRowIndex, m_iRateCol, EvaluateBodyFormula(m_objVoucherSettings.RateFormula, iRowIndex), true);
									if(m_iGrossCol > 0){
										grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iRateCol)), true);
									}
								}
							}
						}
						
						// The batch number is written after quantity and rate for the first row.
						grdBody.SetCellText(iRowIndex, iColIndex, dts[0].BatchNo, true);
						//Load the body extra values sent by the service functions
						bool bLayout = GlobalPref.Pref.BatchOptions.LoadRelatedDetails;
						bool bLoadLayouts = System.Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.PLBoxTransactions, 27));
						bool bLoadScreen = System.Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.PLBoxTransactions, 26));
						// The global related-details option turns on both screen and layout
						// loading, whatever preferences 26 and 27 say.
						if(bLayout){bLoadLayouts = bLoadScreen = true;}
						// Only the first batch's details are applied here, matched to columns by
						// field name.
						if((bLoadLayouts || bLoadScreen) && arrBodyExtra.Length > 0){
							if(bLoadScreen && arrBodyExtra[0].Sales.ScreenData != null){
								for(int i = 0; i < arrBodyExtra[0].Sales.ScreenData.Length; i++){
									for(int j = 0; j < m_lstScreenColIndex.Count; j++){
										if(arrBodyExtra[0].Sales.ScreenData[i].FieldName == grdBody.Columns[m_lstScreenColIndex[j]].Name){
											grdBody.SetCellText(iRowIndex, m_lstScreenColIndex[j], arrBodyExtra[0].Sales.ScreenData[i].Input, true);
										}
									}
								}
							}
							if(bLoadLayouts && arrBodyExtra[0].BodyExtra != null){
								for(int i = 0; i < arrBodyExtra[0].BodyExtra.Length; i++){
									for(int j = 0; j < m_lstLayoutColIndex.Count; j++){
										if(arrBodyExtra[0].BodyExtra[i].Name == grdBody.Columns[m_lstLayoutColIndex[j]].Name){
											grdBody.SetCellText(iRowIndex, m_lstLayoutColIndex[j], arrBodyExtra[0].BodyExtra[i].Tag, true);
										}
									}
								}
							}
						}
						var bLink = false;
						DataLink[] arrDataLink = null;
						// The row's link entry is found by a scan. Its UsedValue is set to the
						// first batch's quantity, and bLink records that split rows need copies of
						// it.
						if(m_lstLinks.Count > 0){
							var iLinkIndex = 0;
							for(iLinkIndex = 0; iLinkIndex < m_lstLinks.Count; iLinkIndex++){
								if(m_lstLinks[iLinkIndex].ID == iRowIndex) break;
							}
							if(iLinkIndex != m_lstLinks.Count){
								arrDataLink = m_lstLinks[iLinkIndex].Tag as DataLink[];
								
								if(arrDataLink != null && arrDataLink.Length > 0) {
									for(int j = 0; j < arrDataLink.Length; j++) arrDataLink[j].UsedValue = dts[0].Qty;
									m_lstLinks[iLinkIndex].Tag = arrDataLink;
									bLink = true;
								}
								// The release list is read at the link's position, and the
								// max-release cell is capped at the first batch quantity when the
								// release covers it.
								if(m_iMaxReleaseCol > 0 && m_lstRelease.Count > iLinkIndex &&
									((StockToRelease)m_lstRelease[iLinkIndex].Tag).Quantity >= dts[0].Qty){
									grdBody.SetCellText(iRowIndex, m_iMaxReleaseCol, dts[0].Qty, true);
								}
							}
						}
						// m_bLoading stays true while rows are split and spread, and is cleared
						// before m_lstInvBatches is updated.
						m_bLoading = true;
						var bFree = m_lstFreeRows.Where(p => p.ID == iRowIndex).ToArray().Length > 0;
						var strDefaultUnit = Convert.ToString(grdBody.GetMandatoryValues("Item", iRowIndex, "iDefaultBaseUnit"));
						var iDefaultUnitItem = 0;
						if(!string.IsNullOrEmpty(strDefaultUnit)){
							iDefaultUnitItem = Convert.ToInt32(strDefaultUnit);
						}
						// Each extra batch gets its own row. For example, three batches duplicate
						// row r into r+1 and then r+1 into r+2, so each new row starts as a copy
						// of the one above.
						for(int i = 0; i < dts.Length - 1; i++){
							grdBody.DuplicateRows(iRowIndex + i);
							// Zeroing column 0 clears the copied body id, so the new row carries
							// no body id of its own.
							grdBody.SetCellText(iRowIndex + i + 1, 0, 0, true);
							IncrementIndices(iRowIndex + i, 1);
							if(bFree){
								// A free row's name and tag are copied so the split rows stay free
								// as well.
								m_lstFreeRows.Add(new IdNamePair{ID = iRowIndex + i + 1, Name = m_lstFreeRows.Where(p => p.ID == iRowIndex).ToArray()[0].Name, Tag = m_lstFreeRows.Where(p => p.ID == iRowIndex).ToArray()[0].Tag});
							}
							// These lists are read and inserted by position, not by ID, so list
							// position is assumed to equal grid row.
							if(m_lstNoBatches.Count > 0){ m_lstNoBatches.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoBatches[iRowIndex].Tag});}
							if(m_lstNoExpiry.Count > 0){ m_lstNoExpiry.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoExpiry[iRowIndex].Tag});}
							if(m_lstNoMfg.Count > 0){ m_lstNoMfg.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoMfg[iRowIndex].Tag});}
							if(m_lstNoWHBins.Count > 0){ m_lstNoWHBins.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoWHBins[iRowIndex].Tag});}
							if(m_lstNoWH2Bins.Count > 0){ m_lstNoWH2Bins.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoWH2Bins[iRowIndex].Tag});}
							if(m_lstNoRma.Count > 0){ m_lstNoRma.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoRma[iRowIndex].Tag});}
							if(m_lstNoBins.Count > 0){ m_lstNoBins.Insert(iRowIndex + i + 1, new IdNamePair{ID = iRowIndex + i + 1, Tag = m_lstNoBins[iRowIndex].Tag});}
							if(m_iRateCol > 0 && ((FieldProperties)grdBody.Columns[m_iRateCol].Tag).Preload.ToLower() == "btrt") {
								grdBody.SetCellText(iRowIndex + i + 1, m_iRateCol, dts[i + 1].BatchRate, true);
							}
							var dBatchQty = (decimal)FConvert.BatchRoundOff(dts[i + 1].Qty, dFactor, GlobalPref.Pref.DecimalsInQty);
							grdBody.SetCellText(iRowIndex + i + 1, m_iQtyCol, dBatchQty, true);
							if(iBatchValuationMethod == (byte)ValuationMethod.Batch && m_iRateCol > 0 && m_objVoucherSettings.RateFormula != null && m_objVoucherSettings.RateFormula.StartsWith("&")){
								grdBody.SetCellText(iRowIndex + i + 1, m_iRateCol, EvaluateBodyFormula(m_objVoucherSettings.RateFormula, iRowIndex + i + 1), true);
							}
							
							dTotalBatchQty += dBatchQty;
							// The quantity cell-leave runs with schemes suppressed. The scheme is
							// applied once at the end for the whole row group.
							m_bDontApplyScheme = true;
							var e = new FGrid.CellLeaveEventArgs(iRowIndex + i + 1, m_iQtyCol, null, "");
							grdBody_CellLeave(grdBody, e);
							m_bDontApplyScheme = false;
							e = new FGrid.CellLeaveEventArgs(iRowIndex + i + 1, m_iItemCol, null, "");
							// The item cell-leave can reload the rate, so the rate is saved first
							// and then restored, and gross is recomputed from it.
							var rate = 0m;
							if(m_iRateCol > 0) rate = Convert.ToDecimal(grdBody[iRowIndex + i + 1, m_iRateCol]);
							grdBody_CellLeave(grdBody, e);
							if(m_iRateCol > 0){
								grdBody.SetCellText(iRowIndex + i + 1, m_iRateCol, rate, true);
								if(m_iGrossCol > 0){
									grdBody.SetCellText(iRowIndex + i + 1, m_iGrossCol, Convert.ToDecimal(grdBody.GetText(iRowIndex + i + 1, m_iQtyCol)) * rate, true);
								}
							}
							if (m_iUnitCol > 0){
								var cell = grdBody.GetOptionControl((int)m_iUnitCol);
								cell.UnitId = (int)iDefaultUnitItem;
								cell.Param = iBatching;
								// The unit selector is cleared only on the first extra row, before
								// the row's unit is set and its cell-leave runs.
								if(i == 0) {cell.SelectedID = -1; cell.Clear();}
								grdBody.SetCellText(iRowIndex + i + 1, m_iUnitCol, iUnit, false);
								e = new FGrid.CellLeaveEventArgs(iRowIndex + i + 1, m_iUnitCol, null, "");
								grdBody_CellLeave(grdBody, e);
							}
							
							if (m_iCodeCol > 0) {
								e = new FGrid.CellLeaveEventArgs(iRowIndex + i + 1, m_iCodeCol, null, "");
								grdBody_CellLeave(grdBody, e);
							}
							grdBody.SetCellText(iRowIndex + i + 1, iColIndex, dts[i + 1].BatchNo, true);
							// Split rows load related details only under the global option, not
							// under preferences 26 or 27.
							if (GlobalPref.Pref.BatchOptions.LoadRelatedDetails) {
								if(arrBodyExtra[i + 1].Sales.ScreenData != null){
									for(int j = 0; j < arrBodyExtra[i + 1].Sales.ScreenData.Length; j++){
										for(int k = 0; k < m_lstScreenColIndex.Count; k++){
											if(arrBodyExtra[i + 1].Sales.ScreenData[j].FieldName == grdBody.Columns[m_lstScreenColIndex[k]].Name){
												grdBody.SetCellText(iRowIndex + i + 1, m_lstScreenColIndex[k], arrBodyExtra[i + 1].Sales.ScreenData[j].Input, true);
											}
										}
									}
								}
								if(arrBodyExtra[i + 1].BodyExtra != null){
									for(int j = 0; j < arrBodyExtra[i + 1].BodyExtra.Length; j++){
										for(int k = 0; k < m_lstLayoutColIndex.Count; k++){
											if(arrBodyExtra[i + 1].BodyExtra[j].Name == grdBody.Columns[m_lstLayoutColIndex[k]].Name){
												grdBody.SetCellText(iRowIndex + i + 1, m_lstLayoutColIndex[k], arrBodyExtra[i + 1].BodyExtra[j].Tag, true);
											}
										}
									}
								}
							}
							// Each split row gets its own copy of the link array, replacing any
							// entry it already had, with UsedValue set to that batch's quantity.
							if(bLink){
								for(int j = 0; j < m_lstLinks.Count; j++){
									if(m_lstLinks[j].ID == iRowIndex + i + 1){
										m_lstLinks.RemoveAt(j);
										break;
									}
								}
								var newLink = new DataLink[arrDataLink.Length];
								for(int j = 0; j < newLink.Length; j++){
									newLink[j] = new DataLink(arrDataLink[j]);
									newLink[j].UsedValue = dts[i + 1].Qty;
								}
								m_lstLinks.Add(new IdNamePair{ID = iRowIndex + i + 1, Tag = newLink});
								if(m_iMaxReleaseCol > 0){
									var lstReleaseStock = m_lstRelease.Where(p => p.ID == iRowIndex).ToArray();
									if(lstReleaseStock.Length > 0) {
										var objStockRelease = lstReleaseStock[0].Tag as StockToRelease;
										var objNewStockRelease = new StockToRelease();
										var iIndex = m_lstRelease.FindIndex(p => p.ID == iRowIndex);
										// The pending release is shared out. Worked example with
										// release 10 and batches 4, 3, 5: the first split row gets
										// min(10-4, 3)=3 and the original drops to 7. The second
										// gets min(7-4, 5)=3 and the original drops to 4.
										var tdo = (lstReleaseStock[0].Tag as StockToRelease).Quantity;
										objNewStockRelease.BaseTransactionId = objStockRelease.BaseTransactionId;
										if(tdo > dts[0].Qty){
											objNewStockRelease.Quantity = tdo - dts[0].Qty;
										}
										if(objNewStockRelease.Quantity > dts[i + 1].Qty){
											objNewStockRelease.Quantity = dts[i + 1].Qty;
										}
										var tdk = m_lstRelease[iIndex].Tag as StockToRelease;
										tdk.Quantity = tdk.Quantity - objNewStockRelease.Quantity;
										m_lstRelease.Add(new IdNamePair{ID = iRowIndex + i + 1, Name = lstReleaseStock[0].Name, Tag = objNewStockRelease});
										grdBody.SetCellText(iRowIndex + i + 1, m_iMaxReleaseCol, objNewStockRelease.Quantity, true);
									}
								}
							}
						}
						grdBody.RefreshTotals();
						((UIElement)grdBody).UpdateLayout();
						((UIElement)grdBody).InvalidateVisual();
						// Columns that recompute with the master are spread across the split rows
						// in proportion to quantity. For example, a value of 100 on a quantity of
						// 10 gives 30 to a batch of 3. The source value is read from the original
						// row.
						if(dts.Length > 1 && m_lstScreenColIndex.Count > 0){
							for(int i = 0; i < m_lstScreenColIndex.Count; i++){
								if(((FieldProperties)grdBody.Columns[m_lstScreenColIndex[i]].Tag).FormulaBehaviour == (int)FormulaBehaviour.ReComputeWithMaster){
									var testValue = Convert.ToDecimal(grdBody.GetText(iRowIndex, m_lstScreenColIndex[i]));
									// Zero values are skipped. Every row in the group, including
									// the first, is overwritten with its share.
									if(testValue != 0){
										for(int j = 0; j < dts.Length; j++){
											grdBody.SetCellText(iRowIndex + j, m_lstScreenColIndex[i], testValue / (decimal)dQty * Convert.ToDecimal(dts[j].Qty), true);
										}
									}
								}
							}
						}
						m_bLoading = false;
						// Each batch is stored against its row, replacing the row's entry or
						// adding a new one.
						for(int j = 0; j < dts.Length; j++){
							int i = 0;
							for(; i < m_lstInvBatches.Count; i++){
								if(m_lstInvBatches[i].ID == iRowIndex + j){
									m_lstInvBatches[i].Tag = dts[j];
									break;
								}
							}
							if(i == m_lstInvBatches.Count){
									var iPair = new IdNamePair();
									iPair.ID = iRowIndex + j;
									iPair.Tag = dts[j];
									m_lstInvBatches.Add(iPair);
							}
						}
						// Automatic reservation runs only with reserve flag 2, a reserve column
						// and no bins column.
						if(m_objVoucherSettings.Inventory.ReserveFlags == 2 && m_iReserveCol > 0 && m_iBinsCol < 0){
							AutoReserve();
						}
						((UIElement)grdBody).RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab)
														{RoutedEvent = UIElement.PreviewKeyDownEvent}); 
						// Splitting, or a scheme with a changed quantity, refreshes the summary
						// for all rows, and the scheme is applied only when the quantity changed.
						// A single batch with a changed quantity refreshes just this row.
						if(dts.Length > 1 || (m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme && dQty != dTotalBatchQty)){
							SetSummaryInfo(0, -1, false);
							if(m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme && dQty != dTotalBatchQty){
								await ApplyScheme(iRowIndex);
							}
						}else if(dQty != dTotalBatchQty){
							SetSummaryInfo(0, iRowIndex, false);
						}
					}
				}
			}
		}
		#endregion
	}
}
