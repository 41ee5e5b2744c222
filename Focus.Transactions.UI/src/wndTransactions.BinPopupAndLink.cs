/*
 * Opens the bin allocation popup for a transaction body row and stores the chosen bins, and loads
 * pending document links for a link field. LoadBins2 finds the product, warehouse or tag, batch
 * and quantity for the row and builds a BinPopupInput through GetBinpopupObject. It then gets an
 * allocation from the popup dialog, from automatic allocation, or directly from a configured
 * production floor bin. The result is stored in m_lstBins2, keyed by row index, and the row's
 * previous allocation in m_lstBins is used to carry over skids, tags and quantities. LoadLink maps
 * a link field's filter criteria to header or body values before awaiting LoadPendingLinks.
 * GetStructIndex maps a grid row to its position in BodyData.
 */
using System;
using DataType = Focus.Common.DataStructs.DataType;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.Extensions;
using Focus.Conn;
using FControls;
using Focus.Printing.UI;
using Focus.Security.DataStructs;
using Focus.Company.DataStructs;
using Focus.Transactions.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.CoreMasters.DataStructs;
using Transitionals;
using Focus.Export;
using MessageBox = System.Windows.MessageBox;
using Focus.Synchronization.DataStructs;
using Focus.MRP.DataStructs;
using Focus.RD.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        private void LoadBins2(int iRowIndex, bool bAutoAllocate, bool bShiftCell = true)
        {
            // The row is left alone when its m_lstNoBins entry is flagged true; this lookup takes
            // the first entry whose ID equals the row index.
            if ((bool)m_lstNoBins.Where(p => p.ID == iRowIndex).ToArray()[0].Tag) return;
            // The per-row Warehouse2 flag is read only when m_lstNoWH2Bins is non-empty and its
            // count exceeds the row index; otherwise the single m_bNoWH2Bin flag decides.
            if (m_lstNoWH2Bins.Count > iRowIndex && m_lstNoWH2Bins.Count != 0)
            { if ((bool)m_lstNoWH2Bins.Where(p => p.ID == iRowIndex).ToArray()[0].Tag) return; }
            else { if (m_bNoWH2Bin) return; }

            // A negative value in the item column means the row has no product yet, so there is
            // nothing to allocate.
            int iProdId = grdBody.GetValue(iRowIndex, m_iItemCol);
            if (iProdId < 0) return;

            int iSegValueId = 0, shippingFloor = 0;
            // Master-linked option fields in the header, other than the two warehouse fields, are
            // the candidates for the inventory tag.
            HeaderFieldProperties[] optionFields = m_lstHeaderFields.Where(p => p.DataTypeId == (int)DataType.Option && p.MasterTypeId > 0 && p.FieldId != (int)FieldProp.Warehouse && p.FieldId != (int)FieldProp.Warehouse2).ToArray();
            HeaderFieldProperties[] optionFields1 = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldProp.AllocType).ToArray();
            if (optionFields1.Length > 0)
            {
                // At warehouse level the tag comes from the header; otherwise it comes from the
                // row's own tag columns.
                if ((optionFields1[0].Control as FComboBox).SelectedIndex == (int)AllocType.AtWHLevel)
                {
                    if (optionFields.Length > 0)
                    {
                        for (int x = 0; x < optionFields.Length; x++)
                        {
                            // There is no break here, so if several header fields have the InvTag
                            // master type, the last one wins.
                            if (optionFields[x].MasterTypeId == GlobalPref.Pref.InvTag) iSegValueId = (optionFields[x].Control as FOptionControl).SelectedID;
                        }
                    }
                }
                else
                {
                    for (int x = 0; x < m_lstTagsColIndex.Count; x++)
                    {
                        // As in the header loop, the last matching tag column sets iSegValueId.
                        if (grdBody.Columns[m_lstTagsColIndex[x]].MasterTypeId == GlobalPref.Pref.InvTag) iSegValueId = grdBody.GetValue(iRowIndex, m_lstTagsColIndex[x]);
                    }
                }
            }
            else
            {
                // With no AllocType field, the Issue From warehouse decides which bins are
                // offered: first from the header, then from a body column.
                HeaderFieldProperties[] allocTypeFields = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldProp.IssueFrom).ToArray();
                if (allocTypeFields.Length > 0)
                {
                    iSegValueId = (allocTypeFields[0].Control as FOptionControl).SelectedID;
                    // The default shipping floor is read only when the BOM or EMS module bit is
                    // set in the implemented-modules mask.
                    if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModulesImplemented.BOM) > 0 || (Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModulesImplemented.EMS) > 0)
                    {
                        shippingFloor = Convert.ToInt32((allocTypeFields[0].Control as FOptionControl).GetMandatoryValue("iDefaultShippingFloor"));
                    }
                }
                else
                {
                    for (int x = 0; x < m_lstTagsColIndex.Count; x++)
                    {
                        // The first body column whose field is Issue From supplies the warehouse,
                        // hence the break.
                        if ((grdBody.Columns[m_lstTagsColIndex[x]].Tag as FieldProperties).FieldId == (int)FieldProp.IssueFrom)
                        {
                            iSegValueId = grdBody.GetValue(iRowIndex, m_lstTagsColIndex[x]);
                            break;
                        }
                    }
                }
            }

            long iRefId = 0;
            // For WMS confirmation vouchers, the popup gets the RefId of the first DataLink
            // attached to this row.
            if (FConvert.IsItWMSConfirm(m_iVoucherType))
            {
                IdNamePair[] RefIds = m_lstLinks.Where(p => p.ID == iRowIndex).ToArray();
                if (RefIds.Length > 0) iRefId = (RefIds[0].Tag as DataLink[])[0].RefId;
            }

            // Allocations already made for other rows (NOTbinPairs) are passed to the popup as old
            // allocations, alongside this row's own bins and batch.
            IdNamePair[] batchDataPairs = m_lstInvBatches.Where(p => p.ID == iRowIndex).ToArray();
            IdNamePair[] binPairs = m_lstBins2.Where(p => p.ID == iRowIndex).ToArray();
            IdNamePair[] NOTbinPairs = m_lstBins2.Where(p => p.ID != iRowIndex).ToArray();
            bool bAutoDistribute = Convert.ToBoolean(TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Production, (int)PreferenceFields.AutoBinAlloc));

            var lstBodyRows = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToList();
            // Only Normal rows are counted, so iRowIndex indexes this filtered list, and the sign
            // is dropped. A row index past the list gives a quantity of 0.
            decimal dTransQty = iRowIndex < lstBodyRows.Count ? Math.Abs(lstBodyRows[iRowIndex].Sales.BaseQuantity) : 0;

            int binId = 0;
            BinsQuantity[] arrInput = null;
            // The voucher family is the high byte of the voucher type. For example, 0x0512 &
            // 0xFF00 gives 0x0500, which is compared with the VTTYPE values.
            if ((m_iVoucherType & 0xFF00) == (int)VTTYPE.PBTTYPE)
            {
                // A shipping floor from Issue From takes precedence over the WMS ProductionFloor
                // preference.
                if (shippingFloor > 0) binId = shippingFloor;
                else binId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.WMS, (int)PreferenceFields.ProductionFloor);

                // When a floor bin is known and the row has no bins yet, the whole quantity goes
                // into that bin and the popup is skipped. Otherwise the popup is shown with a
                // default bin of 1, and auto allocation is turned off.
                if (binId > 0 && binPairs.Length == 0) arrInput = new BinsQuantity[] { new BinsQuantity { BodyId = Convert.ToInt32(grdBody.GetText(iRowIndex, 0)), Item = iProdId, BinId = binId, Quantity = dTransQty } };
                else { binId = 1; bAutoAllocate = false; }
            }
            else if ((m_iVoucherType & 0xFF00) == (int)VTTYPE.PURTYPE)
            {
                binId = 2;
            }

            // arrInput is still null unless the production floor shortcut above filled it.
            if (arrInput == null)
            {
                int iUnitId = 0;
                if (m_iUnitCol > 0) iUnitId = grdBody.GetValue(iRowIndex, m_iUnitCol);
                // The capacity defaults to 1 when no product bin capacity is stored for the row.
                int iProdCapacity = 1;
                IdNamePair[] capacityPairs = m_lstProdBinCapacity.Where(p => p.ID == iRowIndex).ToArray();
                if (capacityPairs.Length != 0) iProdCapacity = Convert.ToInt32(capacityPairs[0].Tag);

                IdNamePair[] arrOldBinIds = m_lstBins.Where(p => p.ID == iRowIndex).ToArray();
                List<int> lstOldIds = new List<int>();

                // Bins from the row's earlier allocation are passed as excluded bins, except for
                // PRQ and POQ voucher families.
                if ((m_iVoucherType & 0xFF00) != (int)VTTYPE.PRQTYPE && (m_iVoucherType & 0xFF00) != (int)VTTYPE.POQTYPE && arrOldBinIds.Length != 0)
                {
                    BinsQuantity[] arrOldBins = arrOldBinIds[0].Tag as BinsQuantity[];
                    if (arrOldBins != null)
                    {
                        for (int i = 0; i < arrOldBins.Length; i++)
                        {
                            lstOldIds.Add(arrOldBins[i].BinId);
                        }
                    }
                }

                IdNamePair[] lstSelectedBins = m_lstBins.Where(p => p.ID == iRowIndex).ToArray();
                // The popup is told SingleSelection = true when the row's earlier allocation
                // spread over more than one bin.
                if (lstSelectedBins.Length != 0 && lstSelectedBins[0].Tag != null) m_bTargetSingleSelectionInBin = (lstSelectedBins[0].Tag as BinsQuantity[]).Length > 1;

                wndBinsPopup wndBPop;
                // If the row already has entries in m_lstBins2, they are passed as
                // PreviousQuantity so that the popup starts from them.
                if (binPairs.Length == 0)
                {
                    wndBPop = new wndBinsPopup(GetBinpopupObject(true, iProdId, 0, dTransQty, null, NOTbinPairs, batchDataPairs.Length == 0 ? string.Empty : (batchDataPairs[0].Tag as BatchData).BatchNo, iSegValueId, iRefId,
                        new int[] { binId }, m_bTargetSingleSelectionInBin, iUnitId, iProdCapacity, batchDataPairs.Length == 0 ? 0 : (batchDataPairs[0].Tag as BatchData).BatchId, m_iVoucherType & 0xFF00, lstOldIds.ToArray()));
                }
                else
                {
                    wndBPop = new wndBinsPopup(GetBinpopupObject(true, iProdId, 0, dTransQty, (BinsQuantity[])binPairs[0].Tag, NOTbinPairs, batchDataPairs.Length == 0 ? string.Empty : (batchDataPairs[0].Tag as BatchData).BatchNo, iSegValueId, iRefId,
                        new int[] { binId }, m_bTargetSingleSelectionInBin, iUnitId, iProdCapacity, batchDataPairs.Length == 0 ? 0 : (batchDataPairs[0].Tag as BatchData).BatchId, m_iVoucherType & 0xFF00, lstOldIds.ToArray()));
                }

                // Automatic allocation skips the dialog and lets the popup pick bins from its
                // input and the row's previous bin ids.
                if (bAutoAllocate) /*// AutoBin*/
                {
                    IdNamePair[] arrPrevBinIds = m_lstBins.Where(p => p.ID == iRowIndex).ToArray();
                    List<int> lBinIds = new List<int>();
                    if (arrPrevBinIds.Length != 0)
                    {
                        BinsQuantity[] arrPreviousBins = arrPrevBinIds[0].Tag as BinsQuantity[];
                        for (int i = 0; i < arrPreviousBins.Length; i++)
                        {
                            lBinIds.Add(arrPreviousBins[i].BinId);
                        }
                    }
                    arrInput = wndBPop.DirectAutoAllocateBin((VTTYPE)(m_iVoucherType & 0xFF00), lBinIds); /*// AutoBin*/
                }
                else
                {
                    // Cancelling the dialog leaves arrInput null, so nothing is stored for the row
                    // below.
                    if (wndBPop.ShowDialog() == true)
                    {
                        arrInput = wndBPop.BinsQuantity;
                    }
                }

                if (arrInput != null && arrInput.Length > 0)
                {
                    for (int y = 0; y < arrInput.Length; y++)
                    {
                        // Every returned allocation is stamped with the row's body id from column
                        // 0, the unit and the product, because the popup result does not carry
                        // this row context.
                        arrInput[y].BodyId = Convert.ToInt32(grdBody.GetText(iRowIndex, 0));
                        arrInput[y].UnitId = iUnitId;
                        arrInput[y].Item = iProdId;
                    }
                }
            }
            // Skip when no bins are available
            if (arrInput != null && arrInput.Length > 0)
            {
                // The row's earlier allocation in m_lstBins supplies the skid, allocation tag and
                // quantities when it had several bins.
                IdNamePair[] selectedBins = m_lstBins.Where(p => p.ID == iRowIndex).ToArray();
                if (selectedBins.Length != 0)
                {
                    if ((selectedBins[0].Tag as BinsQuantity[]).Length > 1)
                    {
                        for (int x = 0; x < arrInput.Length; x++)
                        {
                            // The skid comes from the To Skid column when there is one, else from
                            // the first earlier allocation.
                            if (m_iToSkidCol > 0)
                                arrInput[x].SkidId = grdBody.GetValue(iRowIndex, m_iToSkidCol);
                            else
                                arrInput[x].SkidId = (selectedBins[0].Tag as BinsQuantity[])[0].SkidId;

                            arrInput[x].AllocTag = (selectedBins[0].Tag as BinsQuantity[])[0].AllocTag;
                        }
                    }

                    // One new bin replacing several earlier ones is expanded to match them. The
                    // first keeps the earlier first quantity, and each other earlier entry is
                    // copied but moved to the new bin. For example, earlier [A:5, B:3] with new
                    // [C:8] becomes [C:5, C:3].
                    if ((selectedBins[0].Tag as BinsQuantity[]).Length > 1 && arrInput.Length == 1)
                    {
                        List<BinsQuantity> lstBins = arrInput.ToList();
                        lstBins[0].Quantity = (selectedBins[0].Tag as BinsQuantity[])[0].Quantity;

                        for (int x = 1; x < (selectedBins[0].Tag as BinsQuantity[]).Length; x++)
                        {
                            BinsQuantity objOldBins = (selectedBins[0].Tag as BinsQuantity[])[x];
                            lstBins.Add(new BinsQuantity(objOldBins));
                            lstBins[lstBins.Count - 1].BinId = lstBins[0].BinId;
                        }
                        arrInput = lstBins.ToArray();
                    }
                }

                int iBinIndex;
                // The row's entry in m_lstBins2 is updated in place, or appended if the loop ends
                // without finding one. Name holds the product id as text.
                for (iBinIndex = 0; iBinIndex < m_lstBins2.Count; iBinIndex++)
                {
                    if (m_lstBins2[iBinIndex].ID == iRowIndex)
                    {
                        m_lstBins2[iBinIndex].Tag = arrInput;
                        m_lstBins2[iBinIndex].Name = iProdId.ToString();
                        break;
                    }
                }
                if (iBinIndex == m_lstBins2.Count)
                {
                    IdNamePair objBin = new IdNamePair();
                    objBin.ID = iRowIndex;
                    objBin.Name = iProdId.ToString();
                    objBin.Tag = arrInput;
                    m_lstBins2.Add(objBin);
                }
            }

            // The modified flag is set even when the dialog was cancelled and nothing was stored.
            m_bBinModified = true;

            if (!m_bFromConvert && bShiftCell)
            {
                // A simulated Tab PreviewKeyDown moves the grid to the next cell after the bins
                // are chosen.
                grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = PreviewKeyDownEvent });
            }
        }

        /// <summary>
        /// Packs the popup settings into one BinPopupInput. The trailing optional parameters
        /// default to no exclusions, zero ids, an empty unit name and a unit conversion of 1.
        /// </summary>
        private BinPopupInput GetBinpopupObject(bool bInwardBin, int iProductId, int iBingroupId, decimal dQuantity, BinsQuantity[] arrQuantity, IdNamePair[] arrOldAllocations, string strBatch, int iWarehouseId, long iWMSReqTransId, int[] arrDefaultBinId, bool bSingleSelection, int iUnitId, decimal iProdCapacity, long iBatchId, int iVoucherType, int[] arrExcludedBins = null, int iAlocationTag = 0, long iTransactionId = 0, int iHeaderId = 0, long iRefId = 0, string strUnitName = "", decimal dUnitConv = 1m)
        {
            return new BinPopupInput
            {
                HeaderId=iHeaderId,
                InwardBin = bInwardBin,
                ProductId = iProductId,
                BingroupId = iBingroupId,
                Quantity = dQuantity,
                PreviousQuantity = arrQuantity,
                OldAllocations = arrOldAllocations,
                Batch = strBatch,
                WarehouseId = iWarehouseId,
                WMSReqTransId = iWMSReqTransId,
                DefaultBinId = arrDefaultBinId,
                SingleSelection = bSingleSelection,
                UnitId = iUnitId,
                ProductCapacity = iProdCapacity,
                BatchId = iBatchId,
                VoucherType = iVoucherType,
                ExcludedBins = arrExcludedBins,
                AllocationTag = iAlocationTag,
                TransactionId = iTransactionId,
                RefId = iRefId,
                UnitName = strUnitName,
                UnitConv = dUnitConv
            };
        }
        //For Fetching Optional Links from the LINK
        private async Task LoadLink(FieldProperties objProp)
        {
            // MasterLink packs the master type in its low 16 bits and the direction in its top
            // byte. For example, 0x01000005 gives master type 5 and direction 1.
            int iMasterType = objProp.MasterLink & 0xFFFF;
            byte iDirection = (byte)((objProp.MasterLink & 0xFF000000) >> 24);

            // Both arrays start keyed by the filter field ids. arrInput keeps those ids, while
            // arrInput1 is remapped to the fields that supply the values.
            IdNamePair[] arrInput = new IdNamePair[objProp.FilterCriteria.Length];
            IdNamePair[] arrInput1 = new IdNamePair[objProp.FilterCriteria.Length];
            for (int i = 0; i < arrInput.Length; i++)
            {
                arrInput[i] = new IdNamePair();
                arrInput[i].ID = objProp.FilterCriteria[i].FilterFieldID;
                arrInput1[i] = new IdNamePair();
                arrInput1[i].ID = objProp.FilterCriteria[i].FilterFieldID;
            }
            LinkDefinition objLinkSettings = (LinkDefinition)objProp.Tag;
            int iLinkId = objLinkSettings.LinkId;

            if (objLinkSettings.Mappings != null)
            {
                for (int i = 0; i < objLinkSettings.Mappings.Length; i++)
                {
                    for (int x = 0; x < arrInput.Length; x++)
                    {
                        if (objLinkSettings.Mappings[i].ID == arrInput[x].ID)
                        {
                            // A mapping whose ID matches a filter field redirects it to the field
                            // id held in the mapping's Tag. Filter fields without a mapping read
                            // their own id.
                            arrInput1[x].ID = Convert.ToInt32(objLinkSettings.Mappings[i].Tag);
                            break;
                        }
                    }
                }
            }

            // The values are read into the remapped array and copied back by position, so each
            // value ends up keyed by its original filter field id.
            GetFieldValues(ref arrInput1, true, false);
            for (int i = 0; i < arrInput1.Length; i++)
            {
                arrInput[i].Tag = arrInput1[i].Tag;
            }

            // The pending links are loaded before the grid is moved on to the next cell.
            await LoadPendingLinks(iLinkId, iMasterType, iDirection, arrInput, objLinkSettings, "", objLinkSettings.bAddToBase);

            grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = PreviewKeyDownEvent });
        }

        private int GetStructIndex(int iRowIndex)
        {
            // With no body data, or a null first row, the grid row index is used unchanged.
            if (m_objTrans.BodyData == null) return iRowIndex;
            if (m_objTrans.BodyData[0] == null) return iRowIndex;

            int iIndex = -1;
            int i = 0;
            for (i = 0; i < m_objTrans.BodyData.Length; i++)
            {
                // Only Normal rows are counted, so the visible row index is turned into a BodyData
                // position. For example, row types [Normal, other, Normal] with iRowIndex 1 give
                // 2.
                if (m_objTrans.BodyData[i].RowType == _RowType.Normal) iIndex++;
                if (iIndex == iRowIndex)
                {
                    iIndex = i;
                    break;
                }
            }

            return iIndex;
        }
    }
}
