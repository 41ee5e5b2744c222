/*
 * Assigns storage bins to one body row of the transaction grid. LoadBins first gathers the row's
 * context from the grid and from the row-keyed side lists: batch, links, exception group, unit,
 * capacity, quantities and, when editing, saved bins. It then builds the allocation in one of
 * three ways: a single bin for a receiving floor, an automatic allocation, or a wndBinsPopup
 * dialog. After that it updates the destination bins in m_lstBins2, stamps the row details onto
 * every allocation and drops bin reservations after a confirmed dialog. Finally it stores the
 * result in m_lstBins under the row index, sets m_bBinModified and raises Tab to move focus on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Focus.Common.UI;
using Focus.Common;
using Focus.Printing.UI;
using System.Windows.Threading;
using Focus.MRP.DataStructs;
using Focus.Company.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Synchronization.DataStructs;
using Focus.Transactions.UI;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid,ITabMdi,ITabClose
    {
        private void LoadBins(int iRowIndex, bool bAutoAllocate,bool ShiftToNextCell = true)
        {
            // m_lstNoBins must hold an entry for iRowIndex, because the first match is indexed
            // directly; a true Tag means the row takes no bins and the method leaves every list
            // untouched.
            if ((bool)m_lstNoBins.ToArray().Where(p => p.ID == iRowIndex).ToArray()[0].Tag)
                return;

            // The per-row no-warehouse-bin flag is read only when the list holds more than
            // iRowIndex entries. Otherwise the document-wide m_bNoWHBin flag decides.
            if (m_lstNoWHBins.Count > 0 && m_lstNoWHBins.Count > iRowIndex)
            {
                if ((bool)m_lstNoWHBins.ToArray().Where(p => p.ID == iRowIndex).ToArray()[0].Tag)
                    return;
            }
            else if (m_bNoWHBin)
                return;


            short iItemCol = m_iItemCol;
            // A negative item value ends the method before any popup is shown or any list is
            // changed.
            int iItem = grdBody.GetValue(iRowIndex, iItemCol);
            if (iItem < 0)
                return;

            int iInvTag = GetTagValue(iRowIndex, GlobalPref.Pref.InvTag);

            wndBinsPopup objWndBinPopup;
            // objTempBinCol holds this row's current allocation from m_lstBins; objRemainingBin
            // holds every other row's allocations, and both are passed to the popup.
            IdNamePair[] objTempBinCol = m_lstBins.ToArray().Where(p => p.ID == iRowIndex).ToArray();
            IdNamePair[] objRemainingBin = m_lstBins.ToArray().Where(p => p.ID != iRowIndex).ToArray();

            #region Batch
            string strBatch = string.Empty;
            long iBatchId = 0;
            // Batch text and id are read only when a batch column exists; the id comes from the
            // first BatchData tagged for this row and stays 0 if there is none.
            if (m_iBatchCol > 0)
            {
                strBatch = Convert.ToString(grdBody.GetText(iRowIndex, m_iBatchCol));
                var batch = m_lstInvBatches.ToArray().Where(p => p.ID == iRowIndex).ToArray();

                if (batch.Count() > 0)
                    iBatchId = (batch[0].Tag as BatchData).BatchId;
            }
            #endregion
            #region Links
            long iTransactionId = 0;
            long iVTrackingId = 0;
            // For WMS confirm voucher types the first link's RefId becomes iTransactionId;
            // otherwise it becomes iVTrackingId, so at most one of the two is set.
            if (FConvert.IsItWMSConfirm(m_iVoucherType))
            {
                IdNamePair[] link = m_lstLinks.ToArray().Where(p => p.ID == iRowIndex).ToArray();

                if (link.Count() > 0)
                    iTransactionId = (link[0].Tag as DataLink[])[0].RefId;
            }
            else
            {
                IdNamePair[] chk = m_lstLinks.ToArray().Where(p => p.ID == iRowIndex).ToArray();

                if (chk.Count() > 0)
                    iVTrackingId = (chk[0].Tag as DataLink[])[0].RefId;
            }
            #endregion
            #region Exceptions
            /*** Leaving out  stock Exception ****/
            Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, InventoryPref.Stock_Deviation));
            int iExceptionGroup = 0;
            int iReceivingFloor = 0;

            // Masking with 0xFF00 keeps only the voucher category bits, for example 0x0A05 becomes
            // 0x0A00, which is then compared with the VTTYPE values; other categories keep
            // exception group 0.
            if ((m_iVoucherType & 0xFF00) == (int)VTTYPE.RECEIPT2)
            {
                iExceptionGroup = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.ProductionPrefs, ProductionPref.WIP_Bin_Stock_Deviation); // wip bin
            }
            else if ((m_iVoucherType & 0xFF00) == (int)VTTYPE.QC)
            {
                iExceptionGroup = (int)(MasterExceptionGroup.StockDevtn2_DirectQCApproval);
            }
            else if ((m_iVoucherType & 0xFF00) == (int)VTTYPE.RECEIPT_NOTE)
            {
                // For receipt notes, the exception group is set only when a "receipttype" combo
                // header field has index 1 selected. The receiving floor then comes from the
                // header field whose FieldId has bit 0x10000000 set and whose low 24 bits equal
                // the inventory tag.
                HeaderFieldProperties[] header = m_lstHeaderFields.ToArray().Where(p => p.FieldName.ToLower() == "receipttype").ToArray();
                if (header.Length > 0 && (header[0].Control is FComboBox) && (header[0].Control as FComboBox).SelectedIndex == 1)
                {
                    HeaderFieldProperties[] Prod = m_lstHeaderFields.ToArray().Where(p => (p.FieldId & 0x10000000) > 0 &&
                                                                                                (p.FieldId & 0xFFFFFF) == GlobalPref.Pref.InvTag).ToArray();
                    if (Prod.Length > 0)
                    {
                        FOptionControl objControl = (Prod[0].Control as FOptionControl);
                        object objReceivingFloor = objControl.GetMandatoryValue("iDefaultreceivingFloor");
                        // A receiving floor above zero later replaces the popup with a fixed
                        // single-bin allocation.
                        iReceivingFloor = Convert.ToInt32(objReceivingFloor); // receipt note
                    }
                    iExceptionGroup = (int)(MasterExceptionGroup.StockDevtn2_FloorReceiptApprovalProd);
                }
            }
            #endregion
            int iUnit = 0;
            if (m_iUnitCol > 0)
            {
                iUnit = grdBody.GetValue(iRowIndex, m_iUnitCol);
            }
            #region Product Capacity
            // Capacity defaults to 1 when m_lstProdBinCapacity has no entry for this row.
            Decimal dItemCapcity = 1.0M;

            IdNamePair[] objCapcity = m_lstProdBinCapacity.ToArray().Where(p => p.ID == iRowIndex).ToArray();
            if (objCapcity.Length > 0)
            {
                dItemCapcity = Convert.ToDecimal(objCapcity[0].Tag);
            }
            #endregion

            // Only Body rows are kept, so iRowIndex indexes lstBody by position.
            List<TransBody> lstBody = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Body).ToList();
            Decimal dConvF = 0;
            // dConvF is base quantity over quantity, both taken as absolute values; for example
            // base 24 and quantity 2 give 12. A zero base quantity, or a row beyond lstBody, gives
            // 0 and sets dConvF to 1.
            Decimal dBaseQuantity = iRowIndex < lstBody.Count ? Math.Abs(lstBody[iRowIndex].Sales.BaseQuantity) :0;
            dConvF = dBaseQuantity == 0 ? 1 : dBaseQuantity / (Decimal)Math.Abs(lstBody[iRowIndex].Sales.Quantity);

            long totalSplitQty = 0;
            int budgetId = 0;

            // When editing, the header id is passed as budgetId and loaded data is matched on the
            // body id in grid column 0. The match supplies totalSplitQty from its transactionId,
            // and its saved Bins when the row has no entry in m_lstBins yet.
            if (m_objTrans.Header.Flags.Editing)
            {
                budgetId = m_objTrans.Header.HeaderId;
               int iBodyId = Convert.ToInt32(grdBody.GetText(iRowIndex, 0));

                LoadedData[] TransId = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();

                if (TransId.Length > 0)
                {
                    totalSplitQty = TransId[0].transactionId;
                    if (objTempBinCol.Length == 0)
                    {
                        objTempBinCol = new IdNamePair[1];
                        objTempBinCol[0] = new IdNamePair
                        {
                            ID = iRowIndex,
                            Tag = TransId[0].Bins
                        };
                    }
                }
            }
            #region SourceSingleSelectionInBin

            // m_bSourceSingleSelectionInBin is a shared field. It becomes true when the row's
            // destination bins hold more than one entry and false when they hold one; with no
            // entry it keeps its value from earlier calls.
            IdNamePair[] remBin2 = m_lstBins2.ToArray().Where(p => p.ID == iRowIndex).ToArray();

            if (remBin2.Length > 0)
            {
                m_bSourceSingleSelectionInBin = (remBin2[0].Tag as BinsQuantity[]).Length > 1;
            }
            // Inward documents with a skid column but no second bins column force single selection
            // on.
            if (m_iSkidCol > 0 && this.m_bInwardsDoc && m_iBins2Col == -1)
            {
                m_bSourceSingleSelectionInBin = true;
            }
            #endregion

            string sUnit = "";
            if (m_iUnitCol >= 0)
            {
                sUnit = Convert.ToString(grdBody.GetText(iRowIndex, m_iUnitCol));
            }

            // bReceipt is true only when m_iRctIssueCol exists and holds 0 for this row; the popup
            // gets bDontAssignBins as !bReceipt && m_bInwardsDoc.
            bool bReceipt = m_iRctIssueCol > 0 && grdBody.GetValue(iRowIndex, m_iRctIssueCol) == 0;
            BinsQuantity[] objBinQty = null;
            bool isReleased = false;

            #region Allocation
            // The floor allocation covers the whole base quantity in one bin, named by a server
            // lookup; no dialog is shown and isReleased stays false.
            if (iReceivingFloor > 0)
            {
                string BinName = Convert.ToString(GlobalPref.CallServeRequest(new object[] { TransMethods.GetNamebyMastertypesandId, 12, iReceivingFloor, GlobalPref.LanguageId }).ReturnData);

                objBinQty = new BinsQuantity[1];
                objBinQty[0] = new BinsQuantity();
                objBinQty[0].BinId = iReceivingFloor;
                objBinQty[0].Item = iItem;
                objBinQty[0].BinName = BinName;
                objBinQty[0].Quantity = dBaseQuantity;
                objBinQty[0].AllocTag = GetTagValue(iRowIndex, (int)_PrefTags.AllocationTAG);
                objBinQty[0].BatchId = iBatchId;
                objBinQty[0].BodyId = Convert.ToInt32(grdBody.GetText(iRowIndex, 0));

                objBinQty[0].UnitId = iUnit;
            }
            else
            {
                // With no earlier allocation the popup starts empty; otherwise it is seeded with
                // the row's earlier BinsQuantity array.
                if (objTempBinCol.Length == 0)
                {
                    objWndBinPopup = new wndBinsPopup(GetBinpopupObject(!bReceipt/* bDontAssignBins */ && m_bInwardsDoc, iItem, 0, dBaseQuantity, null,
                      objRemainingBin, strBatch, iInvTag, iTransactionId, new int[] { iExceptionGroup }, m_bSourceSingleSelectionInBin,
                       iUnit, dItemCapcity, iBatchId, (m_iVoucherType & 0xFF00),
                        null, GetTagValue(iRowIndex, (int)_PrefTags.AllocationTAG), totalSplitQty, budgetId, iVTrackingId, sUnit, dConvF));
                }
                else
                {
                    objWndBinPopup = new wndBinsPopup(GetBinpopupObject(!bReceipt/* bDontAssignBins */ && m_bInwardsDoc, iItem, 0, dBaseQuantity,
                         (BinsQuantity[])objTempBinCol[0].Tag, objRemainingBin, strBatch, iInvTag, iTransactionId,
                         new int[] { iExceptionGroup }, m_bSourceSingleSelectionInBin, iUnit, dItemCapcity, iBatchId,
                         (m_iVoucherType & 0xFF00),
                         null,
                         GetTagValue(iRowIndex, (int)_PrefTags.AllocationTAG), totalSplitQty, budgetId, iVTrackingId, sUnit, dConvF));
                }

                // Auto allocation calls DirectAutoAllocateBin without showing the dialog, so
                // isReleased stays false and reservations are left as they are.
                if (bAutoAllocate)
                    objBinQty = objWndBinPopup.DirectAutoAllocateBin((VTTYPE)(m_iVoucherType & 0xFF00),null);
                else
                {
                    // On cancel, the previous selection is kept, whether it came from m_lstBins
                    // or from the server-loaded fallback.
                    if (objWndBinPopup.ShowDialog() == true)
                    {
                        objBinQty = objWndBinPopup.BinsQuantity;
                        isReleased = true;
                    }
                    else if (objTempBinCol.Length > 0)
                    {
                        objBinQty = objTempBinCol[0].Tag as BinsQuantity[];
                    }
                }
            }

            #endregion
            // objBinQty is null when the dialog is cancelled and the row had no earlier
            // allocation; the m_lstBins entry for the row is then set to null below.
            if (objBinQty != null)
            {
                // With no to-skid column, the destination bins in m_lstBins2 are aligned with the
                // new source allocation.
                if (m_iToSkidCol < 0)
                {
                    IdNamePair[] pair = m_lstBins2.ToArray().Where(p => p.ID == iRowIndex).ToArray();

                    if (pair.Length > 0)
                    {
                        // A single destination bin is expanded to match several source bins. Its
                        // first entry takes the first source quantity, and each further source
                        // entry is cloned through the BinsQuantity copy constructor and given the
                        // first destination BinId. For example, source bins A, B, C and
                        // destination D give three entries, all in D.
                        if (objBinQty.Length > 1 && (pair[0].Tag as BinsQuantity[]).Length == 1)
                        {
                            List<BinsQuantity> lToBinNo = (pair[0].Tag as BinsQuantity[]).ToList();
                            lToBinNo[0].Quantity = objBinQty[0].Quantity;

                            for (int j = 1; j < objBinQty.Length; j++)
                            {
                                BinsQuantity objBinQuantity = objBinQty[j];
                                lToBinNo.Add(new BinsQuantity(objBinQuantity));
                                lToBinNo[lToBinNo.Count - 1].BinId = lToBinNo[0].BinId;
                            }
                            for (int i = 0; i < m_lstBins2.Count; i++)
                            {
                                if (m_lstBins2[i].ID == iRowIndex)
                                {
                                    m_lstBins2[i].Tag = lToBinNo.ToArray();
                                    break;
                                }
                            }
                        }
                        else if (objBinQty.Length == (pair[0].Tag as BinsQuantity[]).Length)
                        {
                            int iIndex = m_lstBins2.FindIndex(p => p.ID == iRowIndex);
                            if (iIndex >= 0)
                            {
                                for (int i = 0; i < objBinQty.Length; i++)
                                {
                                    (m_lstBins2[iIndex].Tag as BinsQuantity[])[i].SkidId = objBinQty[i].SkidId;
                                }
                            }
                        }
                    }
                }
                #region SourceToSkid
                // The first allocation's skid id is written into the from-skid column.
                if (objBinQty.Length > 0 && m_iFromSkidCol > 0 && objBinQty[0].SkidId > 0)
                {
                    grdBody.SetCellText(iRowIndex, this.m_iFromSkidCol, objBinQty[0].SkidId, true);

                }
                #endregion
                // Every allocation is stamped with the row's body id from column 0, its item, unit
                // and batch text, whichever path produced it.
                for (int i = 0; i < objBinQty.Length; ++i)
                {
                    objBinQty[i].BodyId = Convert.ToInt32(grdBody.GetText(iRowIndex, 0));
                    objBinQty[i].Item = iItem;
                    objBinQty[i].UnitId = iUnit;
                    objBinQty[i].Batch = strBatch;

                }
                // Only a confirmed dialog removes this row's reservations marked ReserveByBin and
                // clears the reserve cell.
                if (isReleased)
                {
                    if (m_iReserveCol > 0)
                    {
                        for (int i = 0; i < m_lstReservation.Count; i++)
                        {
                            if (m_lstReservation[i].ID == iRowIndex)
                            {
                                if ((m_lstReservation[i].Tag as Reservations).ReserveByBin)
                                {
                                    m_lstReservation.RemoveAt(i);
                                    grdBody.SetCellText(iRowIndex, m_iReserveCol, "");
                                }
                            }
                        }
                    }
                }
            }



            // The result replaces this row's entry in m_lstBins, or is appended when the loop
            // finds none; Name stores the item id as text.
            int iBin = 0;
            for (; iBin < m_lstBins.Count; ++iBin)
            {
                if (m_lstBins[iBin].ID == iRowIndex)
                {
                    m_lstBins[iBin].Tag = objBinQty;
                    m_lstBins[iBin].Name = iItem.ToString();
                    break;
                }
            }
            if (iBin == m_lstBins.Count)
            {
                m_lstBins.Add(new IdNamePair
                {
                    ID = iRowIndex,
                    Name = iItem.ToString(),
                    Tag = objBinQty
                });
            }
            // m_bBinModified is set even when objBinQty is null.
            m_bBinModified = true;

            //shifting to next cell
            if (ShiftToNextCell && !m_bFromConvert)
                grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = PreviewKeyDownEvent });

        }

    }
}
