/*
 * Links the current voucher to pending base transactions and loads their body rows into the grid.
 * The user picks the pending entries either through the links window or by a voucher number typed
 * in the header. CanClub and LoadPendingLinks apply the same filter rule: a filter field that
 * IsHeaderField accepts and that has no value yet must hold the same value on every picked body
 * row. After loading, schemes are applied again. SetMaxRelease then recomputes the releasable
 * quantity of the new rows, which needs m_lstLinks, m_lstRelease and the body id in grid column 0
 * to agree row by row.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;

using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data;


using System.Linq;


using System.Xml.Serialization;

using FControls;
using Focus.Common;
namespace Focus.Transactions.UI
{
	/// <summary>
	/// Interaction logic for wndTransactions.xaml
	/// </summary>
    public partial class wndTransactions : Grid, Focus.Common.DataStructs.ITabMdi, Focus.Common.DataStructs.ITabClose
    {
        /// <summary>
        /// Returns false, after a message, when two or more body rows differ on a filter field that
        /// is still empty. A single row, or no such field, passes. Filter fields are gathered from
        /// every link column whose base voucher equals iBaseVoucherType, and they accumulate across
        /// those columns.
        /// </summary>
        public bool CanClub(Focus.Transactions.DataStructs.TransBody[] arrBodyData, int iBaseVoucherType)
        {
            Focus.Transactions.DataStructs.FieldProperties fieldInfo;
            Focus.Common.DataStructs.IdNamePair[] arrFields = null;
            List<int> lstFilterFields = new List<int>();
            // Column 0 is skipped because it is read elsewhere as the row's body id, not as a
            // field column.
            for (int i = 1; i < grdBody.Columns.Count; i++)
            {
                fieldInfo = grdBody.Columns[i].Tag as Focus.Transactions.DataStructs.FieldProperties;
                // The low 16 bits of MasterLink hold the base voucher type. For example,
                // 0x03000005 & 65535 gives 5; LoadPendingLinks reads the top byte, 3 here, as the
                // key field.
                if (fieldInfo.FieldId == (int)global::Focus.Common.DataStructs.FieldDefinition.Links && iBaseVoucherType == (fieldInfo.MasterLink & 65535))
                {
                    Focus.TranSettings.DataStructs.LinkDefinition lDef = (Focus.TranSettings.DataStructs.LinkDefinition)fieldInfo.Tag;
                    arrFields = new Focus.Common.DataStructs.IdNamePair[fieldInfo.FilterCriteria.Length];
                    for (int j = 0; j < arrFields.Length; j++)
                    {
                        arrFields[j] = new Focus.Common.DataStructs.IdNamePair();
                        int iIndex = 0;
                        // A linear search for the mapping whose ID is this filter field. When the
                        // loop ends without a break, iIndex equals Mappings.Length, which the next
                        // test relies on.
                        for (; iIndex < lDef.Mappings.Length; iIndex++)
                        {
                            if (lDef.Mappings[iIndex].ID == fieldInfo.FilterCriteria[j].FilterFieldID)
                            {
                                break;
                            }
                        }
                        // A matching mapping translates the filter field into the field id held in
                        // its Tag. Without one, the filter field id is used unchanged.
                        if (iIndex != lDef.Mappings.Length)
                        {
                            arrFields[j].ID = Convert.ToInt32(lDef.Mappings[iIndex].Tag);
                        }
                        else
                        {
                            arrFields[j].ID = fieldInfo.FilterCriteria[j].FilterFieldID;
                        }
                        // Only fields that IsHeaderField accepts take part in the agreement check;
                        // other filter fields are not collected.
                        if (IsHeaderField(arrFields[j].ID))
                        {
                            lstFilterFields.Add(arrFields[j].ID);
                        }
                    }
                }
            }
            if (arrBodyData.Length > 1)
            {
                // Do not club transactions if filter fields are not equal for all transactions
                Focus.Common.DataStructs.IdNamePair[] arrFilter = new Focus.Common.DataStructs.IdNamePair[lstFilterFields.Count];
                for (int i = 0; i < lstFilterFields.Count; i++)
                {
                    arrFilter[i] = new Focus.Common.DataStructs.IdNamePair { ID = lstFilterFields[i] };
                }
                // After GetFieldValues, a field whose Tag is a non-empty string is dropped from
                // the list. Only fields left without a value are compared across the rows.
                GetFieldValues(ref arrFilter, true, true);
                for (int i = 0; i < arrFilter.Length; i++)
                {
                    if (arrFilter[i].Tag != null && Convert.ToString(arrFilter[i].Tag).Length > 0)
                    {
                        int iIdx = lstFilterFields.FindIndex(p => p == arrFilter[i].ID);
                        if (iIdx >= 0)
                        {
                            lstFilterFields.RemoveAt(iIdx);
                        }
                    }
                }
                if (lstFilterFields.Count > 0)
                {
                    // Rows are compared pairwise by string form, each row against every later row
                    // for each field, so n rows need n(n-1)/2 comparisons per field. The first
                    // mismatch ends the check.
                    for (int i = 0; i < arrBodyData.Length; i++)
                    {
                        for (int j = 0; j < lstFilterFields.Count; j++)
                        {
                            object objValue1 = GetBodyFieldValue(arrBodyData[i], lstFilterFields[j]);
                            for (int k = i + 1; k < arrBodyData.Length; k++)
                            {
                                object objValue2 = GetBodyFieldValue(arrBodyData[k], lstFilterFields[j]);
                                if (objValue1.ToString() != objValue2.ToString())
                                {
                                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDiffFiltersCantSelectTrans"), "Focus9", MessageBoxButton.OK);
                                    return false;
                                }
                            }

                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The sign of iBaseVoucher picks the mode. With 0 (bCtrlL), the link column, key field and
        /// filters are worked out here from the grid. A negative value means the call comes from
        /// the header with strVoucherNo, and the base voucher is its absolute value. A positive
        /// value uses the link id, key field and arrFields as passed. Only the bCtrlL path fills
        /// lstFilterFields, so in the other two modes the later agreement check has nothing to
        /// compare.
        /// </summary>
        private async System.Threading.Tasks.Task LoadPendingLinks(int iLinkId = 0, int iBaseVoucher = 0, byte iKeyField = 0, Focus.Common.DataStructs.IdNamePair[] arrFields = null, Focus.TranSettings.DataStructs.LinkDefinition objLinkDef = null, string strVoucherNo = null, bool bAddToBase = false)
        {
            bool bCtrlL = (iBaseVoucher == 0);
            bool bCalledFromHeader = (iBaseVoucher < 0);
            if (bCalledFromHeader) iBaseVoucher = -iBaseVoucher;
            List<int> lstFilterFields = new List<int>();

            if (bCtrlL)
            {
                Focus.Transactions.DataStructs.FieldProperties fieldInfo;
                List<Focus.Common.DataStructs.IdNamePair> lstBaseVouchers = new List<Focus.Common.DataStructs.IdNamePair>();
                List<LinkDef> lstLinkDefs = new List<LinkDef>();
                // Each link column yields one LinkDef. The filter-field list is started afresh
                // after each column so the candidates never share a list.
                for (int i = 1; i < grdBody.Columns.Count; i++)
                {
                    fieldInfo = grdBody.Columns[i].Tag as Focus.Transactions.DataStructs.FieldProperties;
                    if (fieldInfo.FieldId == (int)global::Focus.Common.DataStructs.FieldDefinition.Links )
                    {
                        objLinkDef = (Focus.TranSettings.DataStructs.LinkDefinition)fieldInfo.Tag;
                        // For example, MasterLink 0x03000005 gives base voucher 5 and key field 3.
                        iBaseVoucher = (fieldInfo.MasterLink & 65535);
                        iKeyField = (byte)((fieldInfo.MasterLink & 0xFF000000) >> 24);

                        arrFields = new Focus.Common.DataStructs.IdNamePair[fieldInfo.FilterCriteria.Length];
                        for (int j = 0; j < arrFields.Length; j++)
                        {
                            arrFields[j] = new Focus.Common.DataStructs.IdNamePair();
                            int iIndex = 0;
                            for (; iIndex < objLinkDef.Mappings.Length; iIndex++)
                            {
                                if (objLinkDef.Mappings[iIndex].ID == fieldInfo.FilterCriteria[j].FilterFieldID)
                                {
                                    break;
                                }
                            }
                            if (iIndex != objLinkDef.Mappings.Length)
                            {
                                arrFields[j].ID = Convert.ToInt32(objLinkDef.Mappings[iIndex].Tag);
                            }
                            else
                            {
                                arrFields[j].ID = fieldInfo.FilterCriteria[j].FilterFieldID;
                            }
                            if (IsHeaderField(arrFields[j].ID))
                            {
                                lstFilterFields.Add(arrFields[j].ID);
                            }
                        }

                        // Both the stored name and the caption shown in the picker drop the first
                        // two characters of the column's name or header text.
                        lstLinkDefs.Add(new LinkDef
                        {
                            BaseVoucher = iBaseVoucher,
                            KeyField = iKeyField,
                            Fields = arrFields,
                            Name = grdBody.Columns[i].Name.Substring(2),
                            LinkDefn = objLinkDef,
                            FilterFields = lstFilterFields
                        });
                        lstBaseVouchers.Add(new Focus.Common.DataStructs.IdNamePair(iBaseVoucher, grdBody.Columns[i].HeaderText.Substring(2)));
                        lstFilterFields = new List<int>();
                    }
                }

                // Without a link column there is nothing to link, so the call ends.
                if (lstBaseVouchers.Count == 0)
                {
                    return;
                }
                int iIndex2 = 0;
                // With several link columns the user picks a base voucher. If the returned id
                // matches no LinkDef, the first LinkDef is used, but lstFilterFields stays the
                // empty list made after the last column, so no agreement check follows.
                if (lstBaseVouchers.Count > 1)
                {
                    Focus.Transactions.UI.VoucherPopups.wndList wnd = new Focus.Transactions.UI.VoucherPopups.wndList("Base", lstBaseVouchers.ToArray());
                    wnd.ShowDialog();
                    int iV = wnd.SelectedId;
                    for (int i = 0; i < lstLinkDefs.Count; i++)
                    { 
                        if (lstLinkDefs[i].BaseVoucher == iV)
                        {
                            iIndex2 = i;
                            lstFilterFields = lstLinkDefs[i].FilterFields;
                            break;
                        }

                    }
                }
                else if (lstBaseVouchers.Count == 1)
                {
                    iIndex2 = 0;
                    lstFilterFields = lstLinkDefs[0].FilterFields;
                }
                arrFields = lstLinkDefs[iIndex2].Fields;
                objLinkDef = lstLinkDefs[iIndex2].LinkDefn;
                // The bool from GetFieldValues is treated as whether every link field got a value.
                // IsDontSelectPartial stops the load when any field is missing.
                bool bFieldValues = GetFieldValues(ref arrFields, false, true);
                if (objLinkDef.IsDontSelectPartial && !bFieldValues)
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectAllLinkFields"), "Links", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Fields whose Tag is null are dropped, so only filled fields reach the links
                // window.
                List<Focus.Common.DataStructs.IdNamePair> lstArr = new List<Focus.Common.DataStructs.IdNamePair>();
                for (int i = 0; i < arrFields.Length; i++)
                {
                    if (arrFields[i].Tag != null)
                    {
                        lstArr.Add(arrFields[i]);
                    }
                }
                arrFields = lstArr.ToArray();
                iBaseVoucher = lstLinkDefs[iIndex2].BaseVoucher;
                iKeyField = lstLinkDefs[iIndex2].KeyField;
                // A link id passed by the caller takes precedence over the chosen definition's id.
                if (iLinkId == 0)
                {
                    iLinkId = lstLinkDefs[iIndex2].LinkDefn.LinkId;
                }
            }

            long[] arrTransIds = null;
            string[] arrVoucherNos;
            decimal[] arrPendingVals;
            long[] arrRefIds;
            decimal[] arrTolerance;
            if (bCalledFromHeader)
            {
                // An empty or blank voucher number ends the call with nothing loaded.
                if (String.IsNullOrEmpty(strVoucherNo.Trim()))
                {
                    return;
                }
                // The server looks up pending base entries for this voucher number, key field and
                // document date. Their values are copied index by index into five parallel arrays,
                // the same shape the links window returns.
                Focus.Transactions.DataStructs.Links[] arrLinks = (Focus.Transactions.DataStructs.Links[])global::Focus.Conn.Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.Transactions, 
                                                                global::Focus.Common.DataStructs.TransMethods.LoadData, 
                                                                        iBaseVoucher, 
                                                                        m_iVoucherType, 
                                                                        strVoucherNo,
                                                                        Convert.ToInt32(iKeyField), dtDate.Date ).ReturnData;
                
                if (arrLinks == null)
                {
                    return;
                }

                arrTransIds = new long[arrLinks.Length];
                arrVoucherNos = new string[arrLinks.Length];
                arrPendingVals = new decimal[arrLinks.Length];
                arrRefIds = new long[arrLinks.Length];
                arrTolerance = new decimal[arrLinks.Length];
                for (int i = 0; i < arrTransIds.Length; i++)
                {
                    arrTransIds[i] = arrLinks[i].TransactionId;
                    arrVoucherNos[i] = arrLinks[i].VoucherType;
                    arrPendingVals[i] = arrLinks[i].Value;
                    arrRefIds[i] = arrLinks[i].RefId;
                    arrTolerance[i] = arrLinks[i].Extra;
                }
            }
            else
            {
                long lID = 0;
                long lInitialID = 0;
                List<Focus.Common.DataStructs.IdNamePair> lstToDisplay = new List<Focus.Common.DataStructs.IdNamePair>();
                // Builds the list handed to the links window from m_lstLinks, whose ID is a grid
                // row and whose Tag is that row's DataLink array. The list takes the current row,
                // unsaved rows (body id 0) and saved rows whose quantity or amount changed since
                // they were loaded.
                for (int i = 0; i < m_lstLinks.Count; i++)
                {
                    int iBodyId = Convert.ToInt32(grdBody.GetText(m_lstLinks[i].ID, 0));
                    if (iBodyId > 0)
                    {
                        // lID is not reset per entry. When a body id has no loaded data, lID keeps
                        // the transaction id found for an earlier entry.
                        Focus.Transactions.DataStructs.LoadedData[] tD = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                        if (tD.Length > 0)
                        {
                            lID = tD[0].transactionId;
                        }
                        // The current row's loaded transaction id becomes lInitialID for the
                        // window.
                        if ((grdBody.CurrentRowIndex >= 0) && iBodyId == Convert.ToInt32(grdBody[grdBody.CurrentRowIndex, 0]))
                        {
                            lInitialID = lID;
                        }
                    }
                    decimal decSelectedQty = 0;
                    decimal decQty = 0;
                    if (iBodyId > 0)
                    {
                        Focus.Transactions.DataStructs.LoadedData[] ladTemp = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                        // Sales vouchers compare quantities and other vouchers compare amounts.
                        // The value as loaded is checked against the value now in the body data.
                        if (ladTemp.Length > 0 && m_objTrans.BodyData != null)
                        {
                            if(m_bSalesType)
                                decSelectedQty = ladTemp[0].Quantity;
                            else
                                decSelectedQty = ladTemp[0].OrigAmt;


                            decQty = 0;
                            Focus.Transactions.DataStructs.TransBody[] tb = m_objTrans.BodyData.Where(p => p.BodyId == iBodyId).ToArray();
                            if (tb.Length > 0)
                            {
                                if (m_bSalesType)
                                    decQty = tb[0].Sales.BaseQuantity;
                                else
                                    decQty = tb[0].OrigAmount;
                            }
                        }
                    }
                    bool bUsedForCalc = false;
                    // A saved row other than the current one counts only when its value changed;
                    // unchanged saved rows are left out of the list.
                    if ((m_lstLinks[i].ID != grdBody.CurrentRowIndex) && (iBodyId > 0) && (decSelectedQty != decQty))
                    {
                        bUsedForCalc = true;
                    }
                    if ((m_lstLinks[i].ID == grdBody.CurrentRowIndex) || (iBodyId == 0) || bUsedForCalc)
                    {
                        if (!bUsedForCalc)
                        {
                            lstToDisplay.Add(m_lstLinks[i]);
                        }
                        else
                        {
                            // A changed saved row is sent as copies of its DataLink entries that
                            // carry only the change, so the stored links stay untouched. Example:
                            // loaded 10 and now 6 gives UsedValue |6-10| = 4, negated to -4
                            // because 6 is below 10. Loaded 6 and now 10 gives +4.
                            Focus.Transactions.DataStructs.DataLink[] tdL = m_lstLinks[i].Tag as Focus.Transactions.DataStructs.DataLink[];
                            Focus.Transactions.DataStructs.DataLink[] arrDataLinksTmp = new DataStructs.DataLink[tdL.Length];
                            for (int j = 0; j < tdL.Length; j++)
                            {
                                arrDataLinksTmp[j] = new DataStructs.DataLink()
                                {
                                    BaseTransactionId = tdL[j].BaseTransactionId,
                                    LinkId = tdL[j].LinkId,
                                    RefId = tdL[j].RefId
                                };
                                arrDataLinksTmp[j].UsedValue = Math.Abs(decQty - decSelectedQty);
                                if (Math.Abs(decQty) < Math.Abs(decSelectedQty))
                                {
                                    arrDataLinksTmp[j].UsedValue = arrDataLinksTmp[j].UsedValue * -1;
                                }

                            }
                            lstToDisplay.Add(new Focus.Common.DataStructs.IdNamePair
                            {
                                ID = m_lstLinks[i].ID,
                                Tag = arrDataLinksTmp
                            });
                        }

                    }
                    // The current row always passes the test above as a plain entry, so the last
                    // item added is its own. Its Name carries the loaded transaction id.
                    if (m_lstLinks[i].ID == grdBody.CurrentRowIndex)
                    {
                        lstToDisplay[lstToDisplay.Count - 1].Name = Convert.ToString(lID);
                    }


                }
                // The row argument is the current row, except in bCtrlL mode, where it is -1
                // unless focus is in the grid.
                wndLinks wnd = new wndLinks(iLinkId, iBaseVoucher, m_iVoucherType, Convert.ToInt32(iKeyField), dtDate.Date, arrFields, bCtrlL, lstToDisplay, bCtrlL ? IsFocusInGrid() ? grdBody.CurrentRowIndex : -1 : grdBody.CurrentRowIndex, m_objTrans.Header.Flags.Suspended, lInitialID, (m_objVoucherSettings.Misc.MiscFlag & (ulong)global::Focus.Common.DataStructs.VoucherSetMisc.ApplyFilterStockCategory) != 0, bAddToBase);
                // Customising is allowed only when the security rights contain LinkSettings.
                wnd.CanCustomize = m_arrSecurityRights.Where(p => p == (int)global::FControls.SecurityRights.LinkSettings).ToArray().Length == 0 ? false : true;
                wnd.ShowDialog();
                // The link state is marked as modified whenever the window has been shown,
                // whatever the user chose.
                m_bLinkModified = true;
                arrTransIds = wnd.TransactionIds;
                arrVoucherNos = wnd.VoucherNos;
                arrPendingVals = wnd.PendingValue;
                arrRefIds = wnd.RefIds;
                arrTolerance = wnd.Tolerance;
            }
            if (arrTransIds != null && arrTransIds.Length > 0)
            {
                Focus.Transactions.DataStructs.TransBody[] arrBodyData = null;
                Focus.Common.DataStructs.Output objOutput;
                try
                {
                    objOutput = null;
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // Body rows for the selected transactions are fetched from the server
                        // under a wait cursor.
                        Focus.Common.DataStructs.Output result = await GlobalPref.CallServeRequestAsync(new object[] { global::Focus.Common.DataStructs.TransMethods.GetBodyData, arrTransIds, iBaseVoucher });
                        objOutput = result;
                    }
                    arrBodyData = (Focus.Transactions.DataStructs.TransBody[])objOutput.ReturnData;
                    List<Focus.Transactions.DataStructs.TransBody> lstBodyData = new List<Transactions.DataStructs.TransBody>();
                    // Rows are reordered to follow arrTransIds. The first row per id is kept, and
                    // ids the server did not return are dropped.
                    for (int i = 0; i < arrTransIds.Length; i++)
                    {
                        Focus.Transactions.DataStructs.TransBody[] tbTemp = arrBodyData.Where(p => p.TransactionId == arrTransIds[i]).ToArray();
                        if (tbTemp.Length > 0)
                        {
                            lstBodyData.Add(tbTemp[0]);
                        }
                    }
                    arrBodyData = lstBodyData.ToArray();
                }
                catch (Exception ex)
                {
                    // Any failure here, including a null result that makes the Where call throw,
                    // is logged and the load stops before the grid is touched.
                    General.TraceError(ex.Message);
                    return;
                }
                // The same filter-agreement rule as CanClub applies here.
                if (arrBodyData.Length > 1)
                {
                    // Do not load transactions if filter fields are not equal for all transactions
                    Focus.Common.DataStructs.IdNamePair[] arrFilter = new Focus.Common.DataStructs.IdNamePair[lstFilterFields.Count];
                    for (int i = 0; i < lstFilterFields.Count; i++)
                    {
                        arrFilter[i] = new Focus.Common.DataStructs.IdNamePair { ID = lstFilterFields[i] };
                    }
                    GetFieldValues(ref arrFilter, true, true);
                    for (int i = 0; i < arrFilter.Length; i++)
                    {
                        if (arrFilter[i].Tag != null && Convert.ToString(arrFilter[i].Tag).Length > 0)
                        {
                            int iIdx = lstFilterFields.FindIndex(p => p == arrFilter[i].ID);
                            if (iIdx >= 0)
                            {
                                lstFilterFields.RemoveAt(iIdx);
                            }
                        }
                    }
                    if (lstFilterFields.Count > 0)
                    {
                        for (int i = 0; i < arrBodyData.Length; i++)
                        {
                            for (int j = 0; j < lstFilterFields.Count; j++)
                            {
                                object objValue1 = GetBodyFieldValue(arrBodyData[i], lstFilterFields[j]);
                                for (int k = i + 1; k < arrBodyData.Length; k++)
                                {
                                    object objValue2 = GetBodyFieldValue(arrBodyData[k], lstFilterFields[j]);
                                    if (objValue1.ToString() != objValue2.ToString())
                                    {
                                        FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDiffFiltersCantSelectTrans"), "Focus9", MessageBoxButton.OK);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // m_bDontApplyScheme stays set while DisplayPendingData runs; schemes are then
                // removed and applied once for the whole load. In bCtrlL and header modes the base
                // voucher is passed negated.
                m_bDontApplyScheme = true;
                await DisplayPendingData(arrBodyData, arrVoucherNos, arrPendingVals, arrRefIds, arrTolerance, bCtrlL, bCtrlL || bCalledFromHeader ? -iBaseVoucher : iBaseVoucher, iKeyField, objLinkDef, false);
                m_bDontApplyScheme = false;
                await RemoveSchemes();
                await ApplyScheme();
                // SetMaxRelease receives the positive base voucher, which it matches against each
                // DataLink's VoucherType.
                SetMaxRelease(iBaseVoucher);
            }
            // In bCtrlL and header modes, summary info is refreshed whenever an id array came
            // back, even an empty one. A failed fetch or a filter mismatch has already returned
            // before this point.
            if ((bCtrlL || bCalledFromHeader) && arrTransIds != null)
            {
                SetSummaryInfo(0, -1, false);

            }
        }

        /// <summary>
        /// Sets the maximum releasable quantity for a block of rows starting at the current row, or
        /// at row 0 when there is none. The block is one row when Editing is set or the class-level
        /// arrBodyData is null, otherwise as many rows as arrBodyData holds. Nothing happens unless
        /// both the quantity and max-release columns exist. Each result is written to the grid and
        /// recorded against the row in m_lstRelease.
        /// </summary>
        public void SetMaxRelease(int iBaseVoucher,bool Editing=false)
        {
            int iCurrentRow = grdBody.CurrentRowIndex >= 0 ? grdBody.CurrentRowIndex : 0;
            if (m_iQtyCol > 0 && m_iMaxReleaseCol > 0)
            {
                int iLoop;
                if (Editing || arrBodyData == null)
                    iLoop = 1;
                else
                    iLoop = arrBodyData.Length;
                for (int i = 0; i < iLoop; i++)
                {
                    // Rows without a link entry, or with no link to iBaseVoucher, are skipped.
                    Focus.Common.DataStructs.IdNamePair[] arrRefIds = m_lstLinks.Where(p => p.ID == iCurrentRow + i).ToArray();
                    if (arrRefIds.Length > 0)
                    {
                        Focus.Transactions.DataStructs.DataLink[] arrDataLink = arrRefIds[0].Tag as Focus.Transactions.DataStructs.DataLink[];
                        long lBaseTransId = 0;
                        Focus.Transactions.DataStructs.DataLink[] arrBaseTransIds = arrDataLink.Where(p => p.VoucherType == iBaseVoucher).ToArray();
                        if (arrBaseTransIds.Length > 0)
                        {
                            lBaseTransId = arrBaseTransIds[0].BaseTransactionId;
                            // GetMaxQty takes the first matching link's base transaction and link
                            // id. It returns the starting maximum in Name and an id in Tag, which
                            // is stored later as the release entry's Name.
                            Focus.Common.DataStructs.IdNamePair objRet = (Focus.Common.DataStructs.IdNamePair)global::Focus.Conn.Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.Transactions, global::Focus.Common.DataStructs.TransMethods.GetMaxQty, lBaseTransId, arrBaseTransIds[0].LinkId).ReturnData;
                            decimal decMax = Convert.ToDecimal(objRet.Name); ;
                            // Unsaved rows (body id 0) linked to the same base transaction already
                            // claim their max-release values, so those values are subtracted.
                            // Example: a server maximum of 100 with another new row holding 30
                            // leaves 70.
                            for (int j = 0; j < m_lstLinks.Count; j++)
                            {
                                if (m_lstLinks[j].ID != (iCurrentRow + i))
                                {
                                    arrBaseTransIds = (m_lstLinks[j].Tag as Focus.Transactions.DataStructs.DataLink[]).Where(p => p.VoucherType == iBaseVoucher).ToArray();
                                    if (arrBaseTransIds.Length > 0 && arrBaseTransIds[0].BaseTransactionId == lBaseTransId)
                                    {
                                        if (Convert.ToInt32(grdBody.GetText(m_lstLinks[j].ID, 0)) == 0)
                                        {
                                            decMax -= Convert.ToDecimal(grdBody.GetText(m_lstLinks[j].ID, m_iMaxReleaseCol));
                                        }
                                    }
                                }
                            }
                            // The claims of other rows can exceed the server maximum, so the
                            // result is floored at zero.
                            if (decMax < 0)
                            {
                                decMax = 0;
                            }
                            // When editing, the quantity this row already holds in m_lstRelease is
                            // added back before that entry is overwritten below, so the row's
                            // saved claim is not counted against itself. For example, 70 plus an
                            // earlier 20 gives 90.
                            if (m_objTrans.Header.Flags.Editing)
                            {
                                Focus.Common.DataStructs.IdNamePair[] arrRelease = m_lstRelease.Where(p => p.ID == (iCurrentRow + i)).ToArray();
                                if (arrRelease.Length > 0)
                                {
                                    decMax += (arrRelease[0].Tag as Focus.Transactions.DataStructs.StockToRelease).Quantity;
                                }
                            }
                            long lTransId = Convert.ToInt64(objRet.Tag);
                            // The row's quantity caps the maximum. It is converted to base units
                            // by the row's factor in m_lstUnitConversion when a unit column
                            // exists. For example, 5 units at factor 12 gives 60, so a maximum of
                            // 90 becomes 60.
                            decimal decBaseQty = Convert.ToDecimal(grdBody[(iCurrentRow + i), m_iQtyCol]);
                            if (m_iUnitCol > 0)
                            {
                                arrRefIds = m_lstUnitConversion.Where(p => p.ID == (iCurrentRow + i)).ToArray();
                                if (arrRefIds.Length > 0)
                                {
                                    decBaseQty = decBaseQty * Convert.ToDecimal(arrRefIds[0].Tag);
                                }
                            }
                            decMax = decMax > decBaseQty ? decBaseQty : decMax;
                            grdBody.SetCellText((iCurrentRow + i), m_iMaxReleaseCol, decMax);
                            int iRow;
                            // Updates this row's m_lstRelease entry in place. When the loop runs
                            // to the end without a match, a new entry is added instead.
                            for (iRow = 0; iRow < m_lstRelease.Count; iRow++)
                            {
                                if (m_lstRelease[iRow].ID == (iCurrentRow + i))
                                {
                                    m_lstRelease[iRow].Tag = new Focus.Transactions.DataStructs.StockToRelease { BaseTransactionId = lBaseTransId, Quantity = decMax };
                                    m_lstRelease[iRow].Name = lTransId.ToString();
                                    break;
                                }
                            }
                            if (iRow == m_lstRelease.Count)
                            {
                                m_lstRelease.Add(new Focus.Common.DataStructs.IdNamePair { ID = (iCurrentRow + i), Name = lTransId.ToString(), Tag = new Focus.Transactions.DataStructs.StockToRelease { BaseTransactionId = lBaseTransId, Quantity = decMax } });
                            }
                        }
                    }
                }
            }
        }
    }
}
