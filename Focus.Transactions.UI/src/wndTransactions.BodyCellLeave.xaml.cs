/*
 * Handles leaving a cell in the transaction body grid, whether the user leaves it or the code
 * simulates it. It first decides whether the cell changed and runs the entry gates: external
 * modules, the regular expression and the restrict formula. It then branches on the column's field
 * id to recalculate amounts, reset per-row allocations and fill linked columns. After the switch
 * it applies VAT, warehouse and price book effects, set quantities, dependent masters, summary
 * totals, schemes, negative stock warnings, leave rules and external leave modules. Many of the
 * per-row window lists of IdNamePair use the grid row index as ID, and each branch keeps them in
 * step with the cells it clears or fills. The handler calls itself for cells it writes, and those
 * nested calls read the same m_bLoading and m_objPrevCellValue, so the order in which a caller
 * sets these fields and writes cells decides what the nested call does.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using DataType = Focus.Common.DataStructs.DataType;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO.Ports;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using Focus.Printing.UI;
using FControls;
using Focus.Conn;
using Focus.Common;
using Focus.Common.UI;
using Focus.Common.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Pos.BusinessObjects;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Export;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Focus.Security.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Main Transactions window in FOCUS9.
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Runs when the user leaves a body grid cell. It validates the entry, recalculates the
        /// dependent values, fills in the linked columns and then applies schemes, rules and
        /// external hooks. It is also called directly for synthetic cells (set rows, the account,
        /// currency, unit and dependent master columns). Those nested calls share the window
        /// fields, so m_objPrevCellValue and m_bLoading at the time of the call decide how they
        /// behave. Any exception is shown on the status bar by the catch at the end, and a failure
        /// partway through leaves the row half updated.
        /// </summary>
        async void grdBody_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            // objField is read once from the column Tag and objData once from the cell, so later
            // steps that rewrite the cell (sign flips, rounding, caps) leave objData holding the
            // value as it was on leave. The set-quantity steps are the exception: they replace a
            // null or empty objData with "0", and the rule step at the end passes objData's text
            // on.
            FieldProperties objField;
            object objData;
            // bIsChanged is computed once from the text comparison, but later cases adjust it.
            // CURRENCY forces it true when the exchange rate cell is empty, and RESERVE and
            // AMOUNTDR force it false when their editor is disabled. Every step after the switch
            // (VAT, link value checks, warehouse resets, dependent masters, rules and leave
            // modules) reads the adjusted value.
            bool bIsChanged = false;
            // bValidatedData is reassigned from column presence before the switch. The gross
            // branch or the below-cost check can clear it, and the production balance cap sets it
            // true again. Its final value decides whether the amount recalculation runs and
            // whether ApplyScheme runs after the switch for rate and quantity fields.
            bool bValidatedData = true;

            // A read-only grid gets no validation or recalculation at all.
            if (grdBody.ReadOnly) return;

            // The handler is async void, and its nested self-calls are not awaited. Each nested
            // call runs synchronously until its first await that does not complete at once, and
            // the caller then carries on. A nested call that reaches AutoSave, ApplyScheme,
            // DisplayBodyData or ProcessAfterExternalModule may therefore finish after its caller.
            // Each call has its own try, so an exception inside a nested call is handled by that
            // call's catch and the outer call continues with its next step.
            try
            {
                //Auto Saving the transaction if cell leaving is on the last cell of grid
                if (e.ColumnIndex == grdBody.Columns.Count - 1 && m_bAutoSave && !NOAUTOSAVE && e.RowIndex - m_iLastSaveIndex >= 2)
                {
                    // With m_iLastSaveIndex at 3, leaving the last column of row 5 gives 5 - 3 = 2
                    // and saves, while row 4 gives 1 and does not. The await comes before the cell
                    // is read below, so the save starts before any of this leave's validation or
                    // recalculation has touched the row.
                    await AutoSave(e.RowIndex);
                }

                // The column Tag carries the field definition. Everything below branches on its
                // FieldId and MasterTypeId.
                objField = (FieldProperties)((FGrid)Sndr).Columns[e.ColumnIndex].Tag;
                // The change test below compares this value through Convert.ToString, which turns
                // null into an empty string. A cell that was empty on enter and is still empty on
                // leave therefore counts as unchanged.
                objData = grdBody[e.RowIndex, e.ColumnIndex];

                // While loading, every cell counts as changed so the derived values get rebuilt.
                // Otherwise the cell counts as changed only when its text differs from the value
                // captured on cell enter, so 5 and "5" are equal here.
                bIsChanged = m_bLoading || Convert.ToString(objData) != Convert.ToString(m_objPrevCellValue);
                // Both the window dirty state and m_bBodyDirty are raised together, and neither is
                // lowered anywhere in this method. A cell edited and later changed back to its old
                // value therefore still leaves both set.
                if (bIsChanged)
                {
                    SetDirty(true);
                    m_bBodyDirty = true;
                }

                // These field ids open their own editors, so nothing is done at this first gate.
                // They still fall through to the checks below.
                if (objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BATCHEDITOR
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BINEDITOR
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BOMEDITOR
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BINSEDITOR
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BIN2EDITOR
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.BROWSEBILLWISE
                    || objField.FieldId == (int)global::Focus.Common.DataStructs.VTFIELDID.RESERVE)
                {
                    //if one of the above fieldids then do nothing here. Further editors will be opened
                }
                else if (bIsChanged)
                {
                    // An OnFieldEnter external module that returns true has taken over the cell.
                    // The processing is finished, and a synthetic Tab is raised so focus moves on
                    // as though the user had pressed it.
                    if (m_bExternalModules && !m_bLoading && objField.ExternalModules != null && objField.ExternalModules.Length > 0 && objField.ExternalModules.Where(p => (p.OnEvent == (int)FieldExternalModuleEvents.OnFieldEnter)).ToArray().Length != 0 &&
                                CallExternalModuleOnField(FieldExternalModuleEvents.OnFieldEnter, objField.FieldId, objField.FieldName, e.RowIndex))
                    {
                        // Because the call is awaited, the Tab below is raised only after
                        // ProcessAfterExternalModule hands control back. The method does not
                        // return after the Tab. A changed cell still goes on to the regex,
                        // restrict formula and field switch for this same column, whether or not a
                        // module handled it.
                        await ProcessAfterExternalModule(false, false);
                        // The key event uses the primary keyboard device, the grid's presentation
                        // source and timestamp 0. It is raised as PreviewKeyDown on grdBody, so
                        // the grid's own Tab handling sees it in the tunnelling phase, just as it
                        // would a real keypress.
                        grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = Keyboard.PreviewKeyDownEvent });
                    }
                }
                else if (e.ColumnIndex == m_iRateCol && Convert.ToDecimal(objData) == 0 && m_objVoucherSettings.Inventory.ProductRate == 0
                    && (GlobalPref.iUserId == 1 || m_arrSecurityRights.Where(p => p == 347).ToArray().Length == 0))
                {
                    // Only an unchanged cell reaches this branch. An unchanged rate of 0 still
                    // gets the below-cost check when the ProductRate setting is 0 and the user is
                    // id 1 or lacks right 347. Apart from the editor field ids above, every
                    // unchanged cell that fails this test takes the final else and returns, so
                    // leaving a cell without editing it skips all the steps below.
                    int iItem = grdBody.GetValue(e.RowIndex, m_iItemCol);
                    // Column 0 holds the row's body id. An empty cell converts to 0, so the lookup
                    // below is skipped and the row is checked as a new line.
                    int iBodyId = Convert.ToInt32(grdBody[e.RowIndex, 0]);
                    // 0 is passed as the transaction id whenever no loaded row matches the body
                    // id.
                    long lTransactionId = 0L;

                    // A saved row's body id (column 0) is matched to the loaded data to find its
                    // transaction id, so the saved document can be passed to the check. New rows
                    // pass 0.
                    if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                    {
                        // m_lstLoadedData holds the rows loaded with the document, and only the
                        // first entry with this BodyId is used.
                        var queryItemHistory = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                        if (queryItemHistory.Length != 0)
                            lTransactionId = queryItemHistory[0].transactionId;
                    }

                    // The return value is not used on this path, and the method goes on to the
                    // regex check whatever the check returns. Only the gross branch in the switch
                    // below feeds this result into bValidatedData.
                    CheckItemBelowCost(iItem, lTransactionId, e.RowIndex);
                }
                else
                    return;

                // The regex check runs on objData.ToString(), so a null cell here would throw and
                // end the processing. A failed match clears the cell and stops all further processing.
                if (!string.IsNullOrEmpty(objField.RegularExpression))
                {
                    // Regex.IsMatch succeeds when the pattern matches anywhere in the text. A
                    // pattern without ^ and $ anchors accepts any value that merely contains a
                    // match, so [0-9]{3} accepts "AB1234" because "123" matches.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(objData.ToString(), objField.RegularExpression))
                    {
                        // The message box is modal, so the cell is emptied only after the user
                        // closes it. The box text is the field's own ErrorMessage, and the caption
                        // comes from the RegexFailed resource.
                        FMessageBox.Show(objField.ErrorMessage, GlobalPref.GetResourceValueResx("RegexFailed"), MessageBoxButton.OK, MessageBoxImage.Hand);
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        return;
                    }
                }
                // Restrict formulas must yield a number. A bare condition is wrapped as
                // "cond?1:0", so "qty>10" becomes "qty>10?1:0", and any result above 0 blocks the
                // entry. The summary is refreshed first so the formula sees current totals.
                if (!m_bLoading && !string.IsNullOrEmpty(objField.RestrictFormula))
                {
                    SetSummaryInfo(0, e.RowIndex, false);
                    // The wrapping below works on this local copy, so the field definition is
                    // never altered, and every leave wraps the original formula again.
                    string strRestrictFormula = objField.RestrictFormula;
                    if (!strRestrictFormula.Contains("?"))
                        strRestrictFormula = string.Format("{0}?1:0", strRestrictFormula);

                    // EvaluateBodyFormula is given this row. With the wrapping, a false condition
                    // yields 0 and passes, and a true one yields 1 and blocks. A formula that
                    // carries its own "?" returns whatever its branches give, and any positive
                    // value blocks. "qty>10?5:-1" blocks at 11 and passes at 10.
                    if (EvaluateBodyFormula(strRestrictFormula, e.RowIndex) > 0)
                    {
                        FMessageBox.Show(objField.RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Like a regex failure, a blocked entry leaves an empty cell and ends the
                        // leave before any recalculation. The check is skipped while loading, so
                        // loaded values are never rejected here.
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                        return;
                    }
                }

                // Amount recalculation below needs quantity, rate and gross columns all present.
                // The later set-quantity and scheme steps also depend on this flag.
                bValidatedData = (m_iQtyCol != -1 && m_iRateCol != -1 && m_iGrossCol != -1);

                // The info panel columns are filled only when m_bView is set and a master column
                // changed. The lookup finds the InfoColumns entry registered for this column
                // index. Each of its info fields is then written into its own column, with the
                // value read through GetMandatoryValues for this column and the field's Name.
                if (m_bView && objField.MasterTypeId > 0 && bIsChanged)
                {
                    // Only the first registration is used, so a column listed more than once in
                    // m_lstInfoColumns uses just iPanelColumns[0].
                    InfoColumns[] iPanelColumns = m_lstInfoColumns.Where(p => p.ColId == e.ColumnIndex).ToArray();
                    if (iPanelColumns.Length != 0)
                    {
                        // In journals, the info fields between this account column and the other
                        // account column belong to this account. Only those are filled, so the
                        // other account's info is not overwritten.
                        if (objField.MasterTypeId == 1 && (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.Journal & OTHCONSTANTS.AccountingTransactionCompareValue))
                        {
                            // iOtherCol is the account column facing this one. Leaving the book
                            // column uses the code column as the limit, and leaving any other
                            // column, including code, uses the book column.
                            var iOtherCol = (e.ColumnIndex == m_iBookCol) ? m_iCodeCol : m_iBookCol;
                            for (int iColInfo = 0; iColInfo < iPanelColumns[0].InfoFields.Count; iColInfo++)
                            {
                                // With book at column 3, code at column 8 and info fields at 4, 5
                                // and 10, leaving book gives iOtherCol 8. Fields 4 and 5 (at or
                                // after 3, before 8) are filled, and 10 is left. Leaving code
                                // gives iOtherCol 3, so only field 10 is filled, being at or after
                                // 8.
                                if (iPanelColumns[0].InfoFields[iColInfo].ID >= e.ColumnIndex)
                                {
                                    if (iOtherCol > e.ColumnIndex)
                                    {
                                        if (iPanelColumns[0].InfoFields[iColInfo].ID < iOtherCol)
                                        {
                                            grdBody.SetCellText(e.RowIndex, iPanelColumns[0].InfoFields[iColInfo].ID, grdBody.GetMandatoryValues(e.ColumnIndex, iPanelColumns[0].InfoFields[iColInfo].Name).ToString(), true);
                                        }
                                    }
                                    else
                                    {
                                        grdBody.SetCellText(e.RowIndex, iPanelColumns[0].InfoFields[iColInfo].ID, grdBody.GetMandatoryValues(e.ColumnIndex, iPanelColumns[0].InfoFields[iColInfo].Name).ToString(), true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside journals, or for a master that is not an account, every info
                            // field of the entry is written, whatever its column position.
                            for (int iColInfo = 0; iColInfo < iPanelColumns[0].InfoFields.Count; iColInfo++)
                            {
                                grdBody.SetCellText(e.RowIndex, iPanelColumns[0].InfoFields[iColInfo].ID, grdBody.GetMandatoryValues(e.ColumnIndex, iPanelColumns[0].InfoFields[iColInfo].Name).ToString(), true);
                            }
                        }

                    }

                }
                // For an account or billwise-reference master, the row is queued for the open-bill
                // popup when either side is a receivable, credit card or credit type.
                if (!m_bLoading && objField.MasterTypeId > 0 && bIsChanged && m_iBillwiseCol > 0 /*(Account or Source or Dest Account)only*/)
                {
                    //get prefs of Acc ledger and BillwiseRef 
                    int iAccLedger = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Masters, (int)Prefs.AccountLedger);
                    // Both preferences hold master type ids. The test below compares them with the
                    // column's MasterTypeId, so only a column whose master type equals one of them
                    // queues an open-bill popup here.
                    int iBillwiseRef = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Masters, (int)Prefs.BillwiseReference);

                    if (objField.MasterTypeId == iAccLedger || objField.MasterTypeId == iBillwiseRef)
                    {
                        bool bReceivables = false;
                        // The Count check guards the search. When the list has no more entries
                        // than the row index, the row counts as having no type, even if an entry
                        // for this row sits at a lower position.
                        if (m_lstBodyCodeType.Count > e.RowIndex)
                        {
                            // This reads the entry for e.RowIndex. A row without one counts as
                            // no account type.
                            var arrRowCodeType = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex && p.Tag is AccountTypes).ToArray();
                            AccountTypes eType = arrRowCodeType.Length != 0 ? (AccountTypes)arrRowCodeType[0].Tag : AccountTypes.None;
                            // Receivables, credit card and credit are grouped together throughout
                            // this method. The same three types are tested wherever a row is
                            // queued in m_lstOpenBillPop, in the CODE and BOOK pairing checks, and
                            // in the VAT exemption.
                            if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                            {
                                bReceivables = true;
                            }
                        }
                        // The book side is searched only when the code side did not already
                        // qualify. The same Count guard applies to m_lstBodyBookType.
                        if (!bReceivables && m_lstBodyBookType.Count > e.RowIndex)
                        {
                            var arrRowBookType = m_lstBodyBookType.Where(p => p.ID == e.RowIndex && p.Tag is AccountTypes).ToArray();
                            AccountTypes eType = arrRowBookType.Length != 0 ? (AccountTypes)arrRowBookType[0].Tag : AccountTypes.None;
                            if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                            {
                                bReceivables = true;
                            }
                        }
                        // m_lstOpenBillPop holds row indexes, and the Where test keeps each row in
                        // it at most once. Leaving several account columns on the same row
                        // therefore queues that row once.
                        if (bReceivables && m_lstOpenBillPop.Where(p => p == e.RowIndex).ToArray().Length == 0)
                            m_lstOpenBillPop.Add(e.RowIndex);

                    }
                }

                // The cast maps the field id straight onto VTFIELDID. A field id with no matching
                // case falls out of the switch, and only the common steps after it run.
                VTFIELDID eField = (VTFIELDID)objField.FieldId;

                switch (eField)
                {
                    case VTFIELDID.QUANTITY:
                    case VTFIELDID.RATE:
                    // QUANTITY, RATE and GROSS share one block, so leaving any of them brings
                    // rate, quantity and gross back in line. Quantity's own handling also resets
                    // allocations, and RATE and GROSS first round the typed value.
                    case VTFIELDID.GROSS:
                        // QUANTITY, RATE and GROSS share this case. Quantity handling comes first,
                        // then rate or gross, then the common amount recalculation.
                        if (objField.FieldId == (int)VTFIELDID.QUANTITY)
                        {
                            // m_bBatchModified is raised only for a user edit outside loading.
                            // This method sets it in the quantity, item, batch, batch number,
                            // expiry date, unit, bins editor and warehouse tag steps, and never
                            // lowers it.
                            if (bIsChanged && !m_bLoading)
                            {
                                m_bBatchModified = true;
                            }
                            // A null previous or current value counts as 0, so clearing a quantity
                            // compares 0 against the old value.
                            decimal dPrevValue = (m_objPrevCellValue == null ? 0 : Convert.ToDecimal(m_objPrevCellValue));
                            // Convert.ToDecimal throws FormatException on text that is not a
                            // number. The catch then ends the leave before the bin, batch and
                            // release steps below.
                            decimal dValue = (objData == null ? 0 : Convert.ToDecimal(objData));

                            // When negative quantity is not allowed, the sign is flipped rather
                            // than rejected, so -5 becomes 5 and a warning is shown.
                            if (m_objVoucherSettings.Inventory.DoNotAcceptNegQty && dValue < 0)
                            {
                                // The local value is flipped first, so the comparisons with
                                // dPrevValue below use the positive figure. The cell is then
                                // rewritten to match.
                                dValue = -dValue;
                                FMessageBox.Show("Quantity cannot be negative", "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, dValue, true);
                            }
                            // Any quantity change invalidates the bin allocations for the row. The
                            // bin columns are cleared so the user re-enters them against the new
                            // quantity.
                            if (dValue != dPrevValue)
                            {
                                if (m_iBinsCol > 0)
                                {
                                    // Only the first entry whose ID is this row is removed, and
                                    // the loop stops there. The bins cell is cleared only when
                                    // such an entry exists, so a row without an allocation keeps
                                    // its bins text.
                                    for (int i = 0; i < m_lstBins.Count; i++)
                                    {
                                        if (m_lstBins[i].ID == e.RowIndex)
                                        {
                                            grdBody.SetCellText(e.RowIndex, (int)m_iBinsCol, "", true);
                                            m_lstBins.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                                // The second bins column follows the same rule against m_lstBins2.
                                // Only its first entry for the row is removed, and its cell is
                                // cleared only when an entry existed.
                                if (m_iBins2Col > 0)
                                {
                                    for (int i = 0; i < m_lstBins2.Count; i++)
                                    {
                                        if (m_lstBins2[i].ID == e.RowIndex)
                                        {
                                            grdBody.SetCellText(e.RowIndex, (int)m_iBins2Col, "", true);
                                            m_lstBins2.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }

                                // CheckForLinkValueChanges receives QUANTITY with the Verbose help
                                // format, while the item and generic master calls later pass
                                // OnlyName.
                                CheckForLinkValueChanges((int)VTFIELDID.QUANTITY, e.RowIndex, (int)HelpFormat.Verbose);
                            }
                            // An increase can make the allocated batches and reservations too
                            // small, so they are dropped. It also re-reads the release limit of
                            // the linked document when editing.
                            if (dValue > dPrevValue)
                            {
                                // The release limit is re-read only for a user increase while
                                // editing a saved document that has a max-release column. New
                                // documents and loading skip it.
                                if (!m_bLoading && m_iMaxReleaseCol > 0 && m_objTrans.Header.Flags.Editing)
                                {
                                    var arrLinks = m_lstLinks.Where(p => p.ID == e.RowIndex).ToArray();
                                    int iLinkMasterId = 0;
                                    if (arrLinks.Length != 0)
                                    {
                                        var arrDL = arrLinks[0].Tag as DataLink[];
                                        // The master id is the first DataLink's LinkId shifted
                                        // right by 16 bits. A LinkId of 327683 gives 5, and any
                                        // LinkId below 65536 gives 0, which skips SetMaxRelease.
                                        if (arrDL != null && arrDL.Length != 0)
                                            iLinkMasterId = arrDL[0].LinkId >> 16;
                                    }
                                    if (iLinkMasterId > 0)
                                        SetMaxRelease(iLinkMasterId, true);
                                }
                                //Quantity is more than that is entered. Batches should be re-entered.
                                if (!m_bInwardsDoc)
                                {
                                    // Batches are dropped only on outward documents, where the
                                    // batch column reflects an allocation. On inward documents the
                                    // typed batch stays.
                                    if (m_iBatchCol > 0)
                                    {
                                        for (int i = 0; i < m_lstInvBatches.Count; i++)
                                        {
                                            if (m_lstInvBatches[i].ID == e.RowIndex)
                                            {
                                                grdBody.SetCellText(e.RowIndex, (int)m_iBatchCol, "", true);
                                                m_lstInvBatches.RemoveAt(i);
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Reservations are dropped on any increase, whatever the document
                                // direction, and only the first entry for the row is removed.
                                if (m_iReserveCol > 0)
                                {
                                    for (int i = 0; i < m_lstReservation.Count; i++)
                                    {
                                        if (m_lstReservation[i].ID == e.RowIndex)
                                        {
                                            m_lstReservation.RemoveAt(i);
                                            grdBody.SetCellText(e.RowIndex, (int)m_iReserveCol, "", true);
                                            break;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // This else covers a decrease and also an unchanged value, since
                                // the test above is strictly greater.
                                if (!m_bInwardsDoc && m_iBatchCol > 0)
                                {

                                    // When the sign flips, for example 4 to -2, the allocation
                                    // direction changes and the batch has to be re-entered.
                                    if (Math.Sign(dValue) != Math.Sign(dPrevValue))
                                    {
                                        if (!m_bInwardsDoc && m_iBatchCol > 0)
                                        {
                                            for (int i = 0; i < m_lstInvBatches.Count; i++)
                                            {
                                                if (m_lstInvBatches[i].ID == e.RowIndex)
                                                {
                                                    grdBody.SetCellText(e.RowIndex, (int)m_iBatchCol, "", true);
                                                    m_lstInvBatches.RemoveAt(i);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //if the quantity has been reduced manually.
                                        for (int i = 0; i < m_lstInvBatches.Count; i++)
                                        {
                                            // With the sign unchanged, the allocated batch is kept
                                            // and its Qty is set to the new quantity. With a unit
                                            // column, the new quantity is multiplied by the row's
                                            // factor, so 3 units with a factor of 12 store 36.
                                            // With a unit column but no conversion entry for the
                                            // row, Qty is left as it was.
                                            if (m_lstInvBatches[i].ID == e.RowIndex)
                                            {
                                                if (m_iUnitCol > 0)
                                                {
                                                    // The Tag of a conversion entry is the factor stored
                                                    // by the UNIT case, with 1 used when the unit gives
                                                    // none.
                                                    var arrUnit = m_lstUnitConversion.Where(p => p.ID == e.RowIndex).ToArray();
                                                    if (arrUnit.Length != 0)
                                                    {
                                                        (m_lstInvBatches[i].Tag as BatchData).Qty = dValue * (decimal)arrUnit[0].Tag;
                                                    }
                                                }
                                                else
                                                {
                                                    (m_lstInvBatches[i].Tag as BatchData).Qty = dValue;
                                                }
                                                break;
                                            }
                                        }
                                    }

                                }
                                // A release limit can only shrink. When the stored release
                                // quantity is above the new quantity, it is capped in base units
                                // and shown in the max-release column.
                                if (m_lstRelease.Count > 0)
                                {
                                    // The release step runs on a decrease or an unchanged value.
                                    // Reservations are dropped on a decrease only in the else-if
                                    // below, that is, only when m_lstRelease is empty.
                                    for (int i = 0; i < m_lstRelease.Count; i++)
                                    {
                                        if (m_lstRelease[i].ID == e.RowIndex)
                                        {
                                            StockToRelease stRelease = m_lstRelease[i].Tag as StockToRelease;
                                            // The outer test compares the stored base quantity
                                            // with the entered quantity before conversion. With a
                                            // release of 30 and a new quantity of 2 boxes of 12,
                                            // 30 > 2 passes, the converted 24 is below 30, and the
                                            // release is capped to 24. With a release of 20, the
                                            // outer test passes, 20 > 24 fails, and nothing
                                            // changes.
                                            if (stRelease.Quantity > dValue)
                                            {
                                                if (m_iUnitCol > 0)
                                                {
                                                    decimal dTmpVal = dValue;
                                                    if (m_lstUnitConversion.Count != 0)
                                                    {
                                                        for (int iCnv = 0; iCnv < m_lstUnitConversion.Count; iCnv++)
                                                        {
                                                            if (m_lstUnitConversion[iCnv].ID == e.RowIndex)
                                                            {
                                                                dTmpVal *= Convert.ToDecimal(m_lstUnitConversion[iCnv].Tag);

                                                                if (m_lstRelease[i].ID == e.RowIndex && (m_lstRelease[i].Tag as StockToRelease).Quantity > dTmpVal)
                                                                {
                                                                    (m_lstRelease[i].Tag as StockToRelease).Quantity = dTmpVal;
                                                                    grdBody.SetCellText(e.RowIndex, (int)m_iMaxReleaseCol, dTmpVal, true);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        (m_lstRelease[i].Tag as StockToRelease).Quantity = dValue;
                                                        // When a unit column exists but m_lstUnitConversion
                                                        // is empty, the entered quantity is used as it
                                                        // stands, as if the factor were 1.
                                                        grdBody.SetCellText(e.RowIndex, (int)m_iMaxReleaseCol, dValue, true);
                                                    }
                                                }
                                                else
                                                {
                                                    (m_lstRelease[i].Tag as StockToRelease).Quantity = dValue;
                                                    grdBody.SetCellText(e.RowIndex, (int)m_iMaxReleaseCol, dValue, true);
                                                }

                                            }
                                        }

                                    }
                                }
                                else if (m_iReserveCol > 0)
                                {
                                    // On a decrease with no release entries, the first reservation
                                    // for the row is removed and its cell cleared.
                                    for (int i = 0; i < m_lstReservation.Count; i++)
                                    {
                                        if (m_lstReservation[i].ID == e.RowIndex)
                                        {
                                            m_lstReservation.RemoveAt(i);
                                            grdBody.SetCellText(e.RowIndex, (int)m_iReserveCol, "", true);
                                            break;
                                        }
                                    }
                                }
                            }

                            // In stock journal, material issue and production vouchers with the
                            // default production quantity preference set, the quantity may not
                            // exceed the issue's balance. An excess is replaced by the balance.
                            if ((m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (OTHCONSTANTS.StockJournal & OTHCONSTANTS.StockCompareValue) || (m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (OTHCONSTANTS.MaterialIssue & OTHCONSTANTS.StockCompareValue)
                                || (m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (OTHCONSTANTS.Production & OTHCONSTANTS.StockCompareValue))
                            {
                                // The production limit applies only when the DefaultProdQty
                                // preference is above 0 and objProductionRetData carries issue
                                // entries. Those entries are matched by iItemId and give a
                                // BalanceQuantity.
                                if (global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Documents, (int)Prefs.DefaultProdQty) > 0
                                    && objProductionRetData != null && objProductionRetData.arrIssuesData != null && objProductionRetData.arrIssuesData.Length != 0)
                                {
                                    // GetValue is read as the master id in the cell, and 0 or
                                    // below means the row has no item yet.
                                    int iProd = grdBody.GetValue(e.RowIndex, m_iItemCol);

                                    // Returning here skips the amount, scheme and rule steps for a
                                    // row without an item.
                                    if (iProd <= 0)
                                        return;
                                    // An item missing from the issue data gives null, and the null
                                    // check after it skips the limit.
                                    var issueInfo = objProductionRetData.arrIssuesData.ToList().Where(p => p.iItemId == iProd).FirstOrDefault();

                                    // With a balance of 8 and an entered 10, the cell is set to 8.
                                    // dValue stays 10, but the recalculation below reads the cell
                                    // again, so gross uses 8.
                                    if (issueInfo != null && dValue > issueInfo.BalanceQuantity)
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgQtyRistrictOnIssue"), "Production Ristriction", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        grdBody[e.RowIndex, e.ColumnIndex] = issueInfo.BalanceQuantity;
                                        // bValidatedData is forced true so that the amount
                                        // recalculation below runs against the capped quantity.
                                        bValidatedData = true;
                                    }

                                }
                            }
                        }
                        else if (objField.FieldId == (int)VTFIELDID.RATE || objField.FieldId == (int)VTFIELDID.GROSS)
                        {
                            //necessary for reports to get correct rate
                            if (m_objVoucherSettings.Inventory.DoNotRoundOffRate && objField.FieldId == (int)VTFIELDID.RATE)
                            {
                                // With DoNotRoundOffRate, the rate is rounded with the general
                                // round-off divided by 10000, so a round-off of 0.01 is passed as
                                // 0.000001.
                                grdBody[e.RowIndex, e.ColumnIndex] = FConvert.RoundOff(Convert.ToDecimal(grdBody[e.RowIndex, e.ColumnIndex]), m_dGeneralRoundOff / 10000, (RoundingType)m_iRoundingType);
                            }
                            else
                            {
                                // Gross, and any rate without that setting, are rounded with the
                                // general round-off and the configured rounding type.
                                grdBody[e.RowIndex, e.ColumnIndex] = FConvert.RoundOff(Convert.ToDecimal(grdBody[e.RowIndex, e.ColumnIndex]), m_dGeneralRoundOff, (RoundingType)m_iRoundingType);
                            }


                            // A manual rate on an outward row is checked against cost, under the
                            // same admin and right 347 rule as above.
                            if (m_iItemCol != -1 && !m_bInwardsDoc && objField.FieldId == (int)VTFIELDID.RATE)
                            {
                                int iItemId = grdBody.GetValue(e.RowIndex, m_iItemCol);
                                // A rate with no item returns before any gross recalculation.
                                if (iItemId <= 0)
                                    return;
                                int iBodyId = Convert.ToInt32(grdBody[e.RowIndex, 0]);
                                long lTransactionId = 0L;

                                if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                                {
                                    var queryItemHistory = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                                    if (queryItemHistory.Length != 0)
                                        lTransactionId = queryItemHistory[0].transactionId;
                                }

                                // A ProductRate setting of 0 is the condition for every below-cost
                                // check in this method, on the unchanged-rate path, the rate path
                                // and the gross path alike.
                                if (m_objVoucherSettings.Inventory.ProductRate == 0)
                                {
                                    if (GlobalPref.iUserId == 1 || m_arrSecurityRights.Where(p => p == 347).ToArray().Length == 0) //347(SaveBelowCost)
                                    {
                                        // As on the unchanged-rate path, the result is not used
                                        // here, so gross is still recomputed below from the
                                        // rounded rate.
                                        CheckItemBelowCost(iItemId, lTransactionId, e.RowIndex);
                                    }
                                }
                            }

                            else if (m_iRateCol > 0 && m_iQtyCol > 0 && objField.FieldId == (int)VTFIELDID.GROSS)
                            {
                                // When rate or quantity is hidden, the user cannot see a derived
                                // rate. The amount is then left unvalidated, which skips
                                // recalculation and schemes.
                                if (!grdBody.Columns[m_iRateCol].Hidden && !grdBody.Columns[m_iQtyCol].Hidden)
                                {
                                    // objQty holds a boxed decimal and is converted again at each
                                    // use below.
                                    object objQty = Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]);

                                    // The rate is gross divided by quantity, with 0 when quantity
                                    // is 0, so no division by zero happens here. Gross 100 and
                                    // quantity 3 give 33.3333…, which is then rounded below.
                                    grdBody[e.RowIndex, m_iRateCol] = (Convert.ToDecimal(objQty) == 0 ? 0 : Convert.ToDecimal(grdBody[e.RowIndex, m_iGrossCol]) / Convert.ToDecimal(objQty));

                                    if (m_objVoucherSettings.Inventory.DoNotRoundOffRate)
                                    {
                                        grdBody[e.RowIndex, m_iRateCol] = FConvert.RoundOff(Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]), m_dGeneralRoundOff / 10000, (RoundingType)m_iRoundingType);
                                    }
                                    else
                                    {
                                        grdBody[e.RowIndex, m_iRateCol] = FConvert.RoundOff(Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]), m_dGeneralRoundOff, (RoundingType)m_iRoundingType);
                                    }

                                    // With quantity 0, the gross cell is zeroed too, since no rate
                                    // can produce it.
                                    if (Convert.ToDecimal(objQty) == 0)
                                        grdBody[e.RowIndex, e.ColumnIndex] = 0;
                                    if (m_objVoucherSettings.Inventory.ProductRate == 0)
                                    {
                                        if (GlobalPref.iUserId == 1 || m_arrSecurityRights.Where(p => p == 347).ToArray().Length == 0) //347(SaveBelowCost)
                                        {
                                            int iItemId = grdBody.GetValue(e.RowIndex, m_iItemCol);
                                            long lTransactionId = 0L;
                                            int iBodyId = Convert.ToInt32(grdBody[e.RowIndex, 0]);

                                            if (iBodyId > 0 && m_lstLoadedData.Count > 0)
                                            {
                                                var queryItemHistory = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                                                if (queryItemHistory.Length != 0)
                                                    lTransactionId = queryItemHistory[0].transactionId;
                                            }
                                            // Here the below-cost result decides whether the
                                            // amount recalculation and schemes run.
                                            bValidatedData = CheckItemBelowCost(iItemId, lTransactionId, e.RowIndex);
                                        }
                                    }
                                }
                                else bValidatedData = false;
                            }

                        }

                        // When the flag holds, this block runs for all three fields. The rate may
                        // first be re-derived from a stored receipt gross, and then gross is
                        // reconciled with quantity times rate.
                        if (bValidatedData)
                        {
                            // For receipt rows that have a stored receipt gross, the rate is
                            // derived from it, as gross divided by quantity. Rows whose
                            // receipt/issue column is 0 are left alone.
                            if (m_lstReceiptGross.Count != 0 && m_iRateCol > 0)
                            {
                                bool bReceipt = true;
                                if (m_iRctIssueCol > 0 && grdBody.GetValue(e.RowIndex, m_iRctIssueCol) == 0)
                                    bReceipt = false;

                                // m_lstReceiptGross is indexed by position, not by ID, so entry i
                                // is the stored gross for row i, and rows at or beyond its length
                                // are skipped.
                                if (bReceipt && m_lstReceiptGross.Count > e.RowIndex)
                                {
                                    // The divisor is the quantity cell. A zero quantity here
                                    // throws DivideByZeroException, which the catch turns into the
                                    // end of this leave.
                                    grdBody.SetCellText(e.RowIndex, m_iRateCol,
                                     m_lstReceiptGross[e.RowIndex] / Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol])
                                     , true);
                                }
                            }
                            // Leaving gross keeps the user's figure unless it is inconsistent. The
                            // gross is replaced by quantity times rate only when the difference
                            // per unit of quantity reaches the round-off. With quantity 0.5, rate
                            // 10.01 and round-off 0.01, the product is 5.005, which rounds to
                            // 5.01. A typed 5.00 differs by 0.01, and 0.01 / 0.5 = 0.02 ≥ 0.01, so
                            // it is replaced.
                            if (e.ColumnIndex == m_iGrossCol)
                            {

                                // Both cells must be non-null. An empty quantity or rate leaves
                                // the gross as typed.
                                if (grdBody[e.RowIndex, m_iQtyCol] != null && grdBody[e.RowIndex, m_iRateCol] != null)
                                {
                                    decimal dValue = Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]) * Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]);
                                    dValue = FConvert.RoundOff(dValue, m_dGeneralRoundOff, (RoundingType)m_iRoundingType);

                                    // With quantity 0, the rounded product is 0, so a gross typed
                                    // against zero quantity is reset to 0.
                                    if (Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]) == 0)
                                    {
                                        grdBody[e.RowIndex, m_iGrossCol] = dValue;
                                    }
                                    //**Special case** to make the entry of gross valid when quantity is less than one and less than 6 digits returns error else part is used.
                                    else if ((Math.Abs(dValue - Convert.ToDecimal(grdBody[e.RowIndex, m_iGrossCol])) / Math.Abs(Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]))) >= m_dGeneralRoundOff)
                                    {
                                        // With quantity 2 and rate 10.01, the product is 20.02. A
                                        // typed 20.03 differs by 0.01, and 0.01 / 2 = 0.005 is
                                        // below 0.01, so the typed gross stays and totals are not
                                        // refreshed here.
                                        grdBody[e.RowIndex, m_iGrossCol] = dValue;
                                        grdBody.RefreshTotals();
                                    }
                                }
                            }
                            else if (grdBody[e.RowIndex, m_iQtyCol] != null && grdBody[e.RowIndex, m_iRateCol] != null)
                            {
                                // For quantity and rate, gross is always replaced by the rounded
                                // product, so quantity 3 and rate 2.50 give 7.50.
                                decimal dValue = Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]) * Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]);
                                dValue = FConvert.RoundOff(dValue, m_dGeneralRoundOff, (RoundingType)m_iRoundingType);

                                grdBody[e.RowIndex, m_iGrossCol] = dValue;
                                // Totals are refreshed straight after the gross write, so the grid
                                // footer matches the new row amount before the later steps run.
                                grdBody.RefreshTotals();
                            }
                            //**Currently this code is used only for GR as the control of receipt quantity is from issue quantity.**
                            if ((m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (OTHCONSTANTS.MaterialReceipt & OTHCONSTANTS.StockCompareValue) && grdBody.GetValue(e.RowIndex, m_iRctIssueCol) == 0)
                            {
                                // CalculateReceivedRate runs after gross is settled, so it sees
                                // the updated row, and totals are refreshed again after it.
                                CalculateReceivedRate();
                                grdBody.RefreshTotals();
                            }
                        }

                        // Changing the quantity of a set's header row scales all its member rows
                        // in proportion.
                        if (objField.FieldId == (int)VTFIELDID.QUANTITY && bIncludeSet && m_bLoading == false)
                        {
                            // Header-driven scaling exists only with bIncludeSet, where the set
                            // item keeps its own row. It is skipped while loading.
                            int iSetId = 0;
                            // In m_lstSetIds, ID is a row, Tag is the set id (the set item's id,
                            // as written by the ITEM case) and Name is the header row index as
                            // text.
                            var resultSets = m_lstSetIds.Where(p => p.ID == e.RowIndex).ToArray();

                            if (resultSets.Length != 0)
                            {
                                iSetId = (int)resultSets[0].Tag;
                            }

                            if (iSetId > 0)
                            {
                                if (m_iQtyCol >= 0)
                                {
                                    // Empty previous and new values count as 0 so the Convert
                                    // calls below do not throw.
                                    if (m_objPrevCellValue != null)
                                    {
                                        // This rewrites the shared m_objPrevCellValue field
                                        // itself. Every later step in this leave, including the
                                        // set-quantity region and nested calls, sees "0" in place
                                        // of null or an empty string.
                                        if (string.IsNullOrEmpty(m_objPrevCellValue.ToString()))
                                            m_objPrevCellValue = "0";
                                    }
                                    else
                                        m_objPrevCellValue = "0";

                                    if (objData != null)
                                    {
                                        if (string.IsNullOrEmpty(objData.ToString()))
                                            objData = "0";
                                    }
                                    else
                                        objData = "0";

                                    decimal dPreviousValue = Convert.ToDecimal(m_objPrevCellValue);
                                    decimal dNewValue = Convert.ToDecimal(objData);

                                    // resultSets now lists every row of the set in list order. The
                                    // ITEM case adds the header before its members, so
                                    // resultSets[0] is the header row.
                                    if (iSetId != 0)
                                        resultSets = m_lstSetIds.Where(p => (int)(p.Tag) == iSetId).ToArray();

                                    // Only the first row of a set may drive the scaling. On a
                                    // member row, the switch ends here, and the member's own
                                    // quantity edit stays.
                                    if (resultSets[0].ID != e.RowIndex)
                                        break;

                                    // A set header cannot go to 0, because dividing by the
                                    // previous quantity would then lose the ratio. It is forced to
                                    // 1.
                                    if (dNewValue == 0 && resultSets[0].ID == e.RowIndex)
                                    {
                                        dNewValue = 1;
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 1, true);
                                    }
                                    else if (resultSets[0].ID != e.RowIndex)
                                    {
                                        dNewValue = 0;
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                    }

                                    // Member quantities scale by new/old. A header going from 2 to
                                    // 3 turns a member's 4 into 6, and gross is recomputed as
                                    // quantity times rate. A previous value of 0 skips scaling to
                                    // avoid dividing by zero.
                                    if (dPreviousValue != 0)
                                    {
                                        // The loop starts at 1, leaving the header, whose new
                                        // quantity is already in the cell.
                                        for (int i = 1; i < resultSets.Length; i++)
                                        {

                                            grdBody.SetCellText(resultSets[i].ID, m_iQtyCol, Convert.ToDecimal(grdBody[(resultSets[i].ID), m_iQtyCol]) / dPreviousValue * dNewValue, true);

                                            if (m_iRateCol != -1 && m_iGrossCol != -1)
                                            {
                                                // Member gross is recomputed from the cell text just
                                                // written, with no RoundOff. These writes do not
                                                // call the handler for member rows, so their
                                                // batches, bins and schemes are not refreshed by the
                                                // scaling.
                                                grdBody.SetCellText(resultSets[i].ID, m_iGrossCol, Convert.ToDecimal(grdBody.GetText(resultSets[i].ID, m_iQtyCol)) * Convert.ToDecimal(grdBody.GetText(resultSets[i].ID, m_iRateCol)), true);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // This break ends the whole shared case. A member row has already left
                        // through the inner break above.
                        break;

                    // For the alternate quantity conversion, only the sign is enforced. Nothing
                    // else is recalculated and no summary refresh happens.
                    case VTFIELDID.ALTQTYCONVERSION:
                        // Like quantity, a negative alternate-quantity conversion is made positive
                        // when negatives are barred.
                        decimal dAltQtyConv = (grdBody[e.RowIndex, e.ColumnIndex] == null ?
                            0 : Convert.ToDecimal(grdBody[e.RowIndex, e.ColumnIndex]));
                        // Without DoNotAcceptNegQty, negative conversions are kept as typed.
                        if (m_objVoucherSettings.Inventory.DoNotAcceptNegQty && dAltQtyConv < 0)
                        {
                            dAltQtyConv = -dAltQtyConv;
                            FMessageBox.Show("Alternate quantity cannot be negative", "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, dAltQtyConv, true);
                        }
                        break;
                    case VTFIELDID.ITEM:
                        {
                            // An empty item cell ends the ITEM case at once. The set expansion,
                            // account fill, defaults and summary refresh are skipped.
                            if (grdBody[e.RowIndex, e.ColumnIndex] == null)
                                break;

                            // 0 or below means no real item was chosen, and the case ends with the
                            // row's caches untouched.
                            int iItem = grdBody.GetValue(e.RowIndex, e.ColumnIndex);
                            if (iItem <= 0)
                                break;

                            // The alias comes from the item just picked and is written only when
                            // non-empty, so an existing alias is never blanked.
                            if (m_iAliasCol > 0)
                            {
                                string strAlias = Convert.ToString(grdBody.GetMandatoryValues("Item", "sAlias"));
                                if (!string.IsNullOrEmpty(strAlias))
                                {
                                    grdBody.SetCellText(e.RowIndex, m_iAliasCol, strAlias, true);
                                }
                            }
                            // i is shared by every search loop in this case. After each loop, i ==
                            // Count means no entry for the row was found.
                            int i;
                            // The per-item batch, expiry and manufacture-date flags are cached per
                            // row for the batch editor. Each list holds at most one entry per row,
                            // updated in place or appended.
                            if (m_iBatchCol > 0)
                            {
                                // Each flag is read through GetMandatoryValues on the item column
                                // and turned into a bool with Convert.ToBoolean.
                                bool bNoBatch = Convert.ToBoolean(grdBody.GetMandatoryValues(m_iItemCol, "bDontMaintainStockbyBatch"));

                                for (i = 0; i < m_lstNoBatches.Count; i++)
                                {
                                    if (m_lstNoBatches[i].ID == e.RowIndex)
                                    {
                                        m_lstNoBatches[i].Tag = bNoBatch;
                                        break;
                                    }
                                }
                                // An entry is appended only when the loop ran to the end without
                                // finding this row, so a re-picked item updates the existing entry
                                // instead of adding another.
                                if (i == m_lstNoBatches.Count)
                                    m_lstNoBatches.Add(new IdNamePair(e.RowIndex, bNoBatch));

                                bool bNoExpiry = Convert.ToBoolean(grdBody.GetMandatoryValues(m_iItemCol, "bIgnoreExpiryforthisItem"));

                                for (i = 0; i < m_lstNoExpiry.Count; i++)
                                {
                                    if (m_lstNoExpiry[i].ID == e.RowIndex)
                                    {
                                        m_lstNoExpiry[i].Tag = bNoExpiry;
                                        break;
                                    }
                                }
                                if (i == m_lstNoExpiry.Count)
                                    m_lstNoExpiry.Add(new IdNamePair(e.RowIndex, bNoExpiry));

                                bool bNoMfgDate = Convert.ToBoolean(grdBody.GetMandatoryValues(m_iItemCol, "bIgnoreMfgDateforthisItem"));

                                for (i = 0; i < m_lstNoMfg.Count; i++)
                                {
                                    if (m_lstNoMfg[i].ID == e.RowIndex)
                                    {
                                        m_lstNoMfg[i].Tag = bNoMfgDate;
                                        break;
                                    }
                                }
                                if (i == m_lstNoMfg.Count)
                                    m_lstNoMfg.Add(new IdNamePair(e.RowIndex, bNoMfgDate));

                                // A new item invalidates any batch allocation. A used batch number
                                // is given back: a count of "1" drops the entry, and a higher one
                                // steps back through FConvert.GetPrevNo.
                                if (bIsChanged && !m_bLoading)
                                {
                                    // FindIndex returns the first entry for the row, or -1 when
                                    // the row has no allocation.
                                    int iIndex = m_lstInvBatches.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                           {
                                                                               return Obj.ID == e.RowIndex;
                                                                           }));

                                    if (iIndex >= 0)
                                    {
                                        // The allocation entry is removed first. The batch text is
                                        // still in the cell until it is cleared further down, so
                                        // it can be read here.
                                        m_lstInvBatches.RemoveAt(iIndex);
                                        var objTmpBatchNo = grdBody.GetText(e.RowIndex, m_iBatchCol);
                                        if (objTmpBatchNo != null)
                                        {
                                            for (int iBch = 0; iBch < m_lstUsedBatchNo.Count; iBch++)
                                            {
                                                // m_lstUsedBatchNo entries are matched on Tag
                                                // against the row's batch text, compared as strings.
                                                if (m_lstUsedBatchNo[iBch].Tag.ToString() == objTmpBatchNo.ToString())
                                                {
                                                    if (m_lstUsedBatchNo[iBch].Tag.ToString() == "1")
                                                    {
                                                        m_lstUsedBatchNo.RemoveAt(iBch);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        m_lstUsedBatchNo[iBch].Tag = FConvert.GetPrevNo(m_lstUsedBatchNo[iBch].Tag.ToString());
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    // The batch cell is cleared for any user item change, even
                                    // when no allocation existed, so text typed for the old item
                                    // does not stay against the new one.
                                    grdBody.SetCellText(e.RowIndex, m_iBatchCol, "", true);
                                }
                            }
                            //RMA
                            if (m_iRMACol > 0)
                            {
                                // The RMA flag is cached per row in m_lstNoRma in the same
                                // update-or-append way as the batch flags.
                                bool bRMAMaintain = Convert.ToBoolean(grdBody.GetMandatoryValues(m_iItemCol, "bDontMaintainStocksByRMA"));
                                for (i = 0; i < m_lstNoRma.Count; i++)
                                {
                                    if (m_lstNoRma[i].ID == e.RowIndex)
                                    {
                                        m_lstNoRma[i].Tag = bRMAMaintain;
                                        break;
                                    }
                                }
                                if (i == m_lstNoRma.Count)
                                    m_lstNoRma.Add(new IdNamePair(e.RowIndex, bRMAMaintain));
                                // A user item change drops the row's RMA numbers and clears the
                                // RMA cell.
                                if (bIsChanged && !m_bLoading)
                                {
                                    int iIndex = m_lstRMANos.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                           {
                                                                               return Obj.ID == e.RowIndex;
                                                                           }));

                                    if (iIndex >= 0)
                                        m_lstRMANos.RemoveAt(iIndex);
                                    grdBody.SetCellText(e.RowIndex, m_iRMACol, "", true);
                                }

                            }
                            //Bins
                            if (m_iBinsCol > 0)
                            {
                                // Unlike the other item flags, this one is read by row index with
                                // a default of 0 passed to GetMandatoryValues.
                                bool bNoBins = Convert.ToBoolean(grdBody.GetMandatoryValues("Item", e.RowIndex, "bDoNotInputBin", 0));
                                // The bin capacity is cached per row in m_lstProdBinCapacity,
                                // updated in place or appended.
                                decimal dBinCapacity = Convert.ToDecimal(grdBody.GetMandatoryValues(m_iItemCol, "iBinCapacity"));
                                for (i = 0; i < m_lstNoBins.Count; i++)
                                {
                                    if (m_lstNoBins[i].ID == e.RowIndex)
                                    {
                                        m_lstNoBins[i].Tag = bNoBins;
                                        break;
                                    }
                                }
                                if (i == m_lstNoBins.Count)
                                    m_lstNoBins.Add(new IdNamePair(e.RowIndex, bNoBins));

                                for (i = 0; i < m_lstProdBinCapacity.Count; i++)
                                {
                                    if (m_lstProdBinCapacity[i].ID == e.RowIndex)
                                    {
                                        m_lstProdBinCapacity[i].Tag = dBinCapacity;
                                        break;
                                    }
                                }
                                if (i == m_lstProdBinCapacity.Count)
                                    m_lstProdBinCapacity.Add(new IdNamePair(e.RowIndex, dBinCapacity));

                                // A user item change clears both bin columns and their allocations
                                // for the row.
                                if (bIsChanged && !m_bLoading)
                                {
                                    int iIndex = m_lstBins.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                           {
                                                                               return Obj.ID == e.RowIndex;
                                                                           }));

                                    if (iIndex >= 0)
                                        m_lstBins.RemoveAt(iIndex);

                                    grdBody.SetCellText(e.RowIndex, m_iBinsCol, "", true);

                                    if (m_iBins2Col > 0)
                                    {
                                        iIndex = m_lstBins2.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                           {
                                                                               return Obj.ID == e.RowIndex;
                                                                           }));
                                        if (iIndex >= 0)
                                            m_lstBins2.RemoveAt(iIndex);

                                        grdBody.SetCellText(e.RowIndex, m_iBins2Col, "", true);
                                    }
                                }
                            }

                            // iProductMake 1 marks a set item. The item is expanded into one row
                            // per set member from the scheme set data.
                            int iProdMake = Convert.ToInt32(grdBody.GetMandatoryValues("Item", "iProductMake"));

                            // Set expansion happens only outside loading, so a loaded set item is
                            // not expanded again.
                            if (!m_bLoading && iProdMake == 1)
                            {
                                string strName = Convert.ToString(grdBody.GetMandatoryValues("Item", "sName"));
                                string strCode = Convert.ToString(grdBody.GetMandatoryValues("Item", "sCode"));
                                // bReturn is the member counter in both expansion loops below.
                                int bReturn;
                                // The set feature needs a set quantity column. When it is missing,
                                // the column is added on the server and the screen is closed so it
                                // can reopen with the column.
                                if (m_iSetQtyCol == -1)
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSetQtyNotFound"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Asterisk);

                                    // The request asks the server to add a body field "iSetQty"
                                    // captioned "Set Qty". When it returns a value above 0, the
                                    // screen is closed and the leave ends. When it returns 0, the
                                    // expansion continues without a set quantity column.
                                    if (Convert.ToUInt32(Connection.CallServeRequest(ServiceType.TransactionsServer, TransMethods.AddtionalColumn, new VWVoucherFields() { bBody = true, iDataTypeId = (byte)VTDATATYPE.BOOLEAN, sFieldName = "iSetQty", sCaption = "Set Qty", bReadOnly = false, iVoucherType = m_iVoucherType, sColumnToType = "int" }, true).ReturnData) > 0)
                                    {
                                        CloseScreen(true);
                                        return;
                                    }
                                }
                                // GetSchemeSetData gets the item id, this row's inventory tag
                                // value, the document date and 0. Only result[0] is used.
                                var result = GlobalPref.CallServeRequest(TransMethods.GetSchemeSetData, iItem, GetTagValue(e.RowIndex, GlobalPref.Pref.InvTag, true), dtDate.Date, 0).ReturnData as SchemeSetsMain[];

                                // When no set data comes back, the item stays in the row as an
                                // ordinary item.
                                if (result != null && result.Length != 0 && result[0].BodyHeader.BodyList.Count > 0)
                                {
                                    // m_bLoadingSet stays raised for the whole expansion,
                                    // including every nested leave below.
                                    m_bLoadingSet = true;
                                    if (m_iSetQtyCol != -1)
                                        grdBody.SetCellText(e.RowIndex, m_iSetQtyCol, "1", true);

                                    // With bIncludeSet, the set item stays as its own header row
                                    // with quantity 1, and every member is inserted below it.
                                    // Without it, the first member replaces the set item in this
                                    // row and the rest follow.
                                    if (bIncludeSet)
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_iItemCol, iItem, true);
                                        // A fixed set amount becomes the header's rate, so with
                                        // quantity 1 the header's gross equals that amount.
                                        if (m_iRateCol != -1 && result[0].BodyHeader.FixedAmt != 0)
                                            grdBody.SetCellText(e.RowIndex, m_iRateCol, result[0].BodyHeader.FixedAmt, true);
                                        grdBody.SetCellText(e.RowIndex, m_iQtyCol, 1, true);
                                        // These nested calls are made with m_objPrevCellValue
                                        // still holding this cell's value, so they depend on that
                                        // value being compared, not the new one.
                                        FGrid.CellLeaveEventArgs ev = new FGrid.CellLeaveEventArgs(e.RowIndex, m_iQtyCol, null, "");
                                        // bIncludeSet is true here, so the nested quantity leave
                                        // also reaches set scaling. Unless the row already had an
                                        // entry, it is not yet in m_lstSetIds, and that step finds
                                        // no set.
                                        grdBody_CellLeave(grdBody, ev);

                                        //insert as row one to store details
                                        for (i = 0; i < m_lstSetIds.Count; i++)
                                        {
                                            if (m_lstSetIds[i].ID == e.RowIndex)
                                            {
                                                m_lstSetIds[i].Tag = iItem;
                                                m_lstSetIds[i].Name = e.RowIndex.ToString();
                                                break;
                                            }
                                        }
                                        // The header's entry uses the item id as Tag, so the set
                                        // id is the set item's own id.
                                        if (i == m_lstSetIds.Count)
                                            m_lstSetIds.Add(new IdNamePair() { ID = e.RowIndex, Name = e.RowIndex.ToString(), Tag = iItem });

                                        // Member k goes to row e.RowIndex + k + 1, copied from the
                                        // row above. Its body id, set quantity, rate and gross are
                                        // cleared so it saves as a new line. For example, header
                                        // row 2 with 3 members gives rows 3, 4 and 5.
                                        for (bReturn = 0; bReturn < result[0].BodyHeader.BodyList.Count; bReturn++)
                                        {
                                            for (i = 0; i < m_lstSetIds.Count; i++)
                                            {
                                                // For header row 2, member 0 goes to row 3 and
                                                // member 1 to row 4.
                                                if (m_lstSetIds[i].ID == (e.RowIndex + bReturn + 1))
                                                {
                                                    m_lstSetIds[i].Tag = iItem;
                                                    m_lstSetIds[i].Name = e.RowIndex.ToString();
                                                    break;
                                                }
                                            }
                                            if (i == m_lstSetIds.Count)
                                                m_lstSetIds.Add(new IdNamePair() { ID = (e.RowIndex + bReturn + 1), Name = e.RowIndex.ToString(), Tag = iItem });

                                            // DuplicateRows inserts a row, so rows after it shift
                                            // down while the m_lstSetIds entries for those later
                                            // rows keep their old indexes.
                                            grdBody.DuplicateRows(e.RowIndex + bReturn);
                                            // The duplicate copies the row just above, which is
                                            // the header for member 0 and the previous member
                                            // afterwards. Column 0 is zeroed so the copy carries
                                            // no body id.
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, 0, 0, true);
                                            if (m_iSetQtyCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iSetQtyCol, "", true);

                                            if (m_iRateCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iRateCol, "", true);

                                            if (m_iGrossCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iGrossCol, "", true);

                                            // Writing the member id and leaving its item cell runs
                                            // the ITEM case for the member row, so its flags,
                                            // default account, tags and defaults are set as for a
                                            // picked item.
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iItemCol, result[0].BodyHeader.BodyList[bReturn].Id, true);

                                            FGrid.CellLeaveEventArgs ev1 = new FGrid.CellLeaveEventArgs(e.RowIndex + bReturn + 1, m_iItemCol, null, "");
                                            grdBody_CellLeave(grdBody, ev1);
                                            // Member prices are used only without a fixed amount.
                                            // With a fixed amount, member rates stay empty, having
                                            // been cleared above.
                                            if (m_iRateCol != -1 && result[0].BodyHeader.FixedAmt == 0)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iRateCol, result[0].BodyHeader.BodyList[bReturn].Price, true);
                                            // The member's quantity comes from the set data, and
                                            // its own quantity leave recomputes gross from that
                                            // quantity and the rate.
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iQtyCol, result[0].BodyHeader.BodyList[bReturn].Quantity, true);
                                            FGrid.CellLeaveEventArgs ev2 = new FGrid.CellLeaveEventArgs(e.RowIndex + bReturn + 1, m_iQtyCol, null, "");
                                            grdBody_CellLeave(grdBody, ev2);
                                            if (m_iSetNameCol > 0)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iSetNameCol, strName, true);
                                            if (m_iUnitCol > 0)
                                            {
                                                // The unit option control belongs to the column, so
                                                // its UnitId, Param and SelectedID are reset for
                                                // this member before the member's unit is written.
                                                string strUnitId = Convert.ToString(grdBody.GetMandatoryValues(m_iItemCol, "iDefaultBaseUnit"));
                                                int iUnitId = 0;
                                                if (!string.IsNullOrEmpty(strUnitId))
                                                    iUnitId = Convert.ToInt32(strUnitId);

                                                FOptionControl objUnitOption = grdBody.GetOptionControl(m_iUnitCol);
                                                objUnitOption.UnitId = iUnitId;
                                                objUnitOption.Param = result[0].BodyHeader.BodyList[bReturn].Id;
                                                objUnitOption.SelectedID = -1;
                                                objUnitOption.Clear();

                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iUnitCol, result[0].BodyHeader.BodyList[bReturn].UnitId, false);
                                                // The unit leave runs with m_bLoading forced on so
                                                // it only refreshes the conversion. It skips the
                                                // rate and batch resets that a user change would
                                                // trigger.
                                                bool bTmpLoading = m_bLoading;
                                                m_bLoading = true;
                                                grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(e.RowIndex + bReturn + 1, m_iUnitCol, null, ""));
                                                m_bLoading = bTmpLoading;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without bIncludeSet, member 0 replaces the set item in
                                        // this row, and the row's own leaves run for the member.
                                        grdBody.SetCellText(e.RowIndex, m_iItemCol, result[0].BodyHeader.BodyList[0].Id, true);
                                        FGrid.CellLeaveEventArgs ev1 = new FGrid.CellLeaveEventArgs(e.RowIndex, m_iItemCol, null, "");
                                        grdBody_CellLeave(grdBody, ev1);
                                        if (m_iRateCol != -1)
                                        {
                                            // A fixed set amount is spread over the first member's
                                            // quantity. A fixed amount of 100 with quantity 4
                                            // gives a rate of 25. The set rate column shows the
                                            // whole amount.
                                            if (result[0].BodyHeader.FixedAmt != 0)
                                            {
                                                grdBody.SetCellText(e.RowIndex, m_iRateCol, result[0].BodyHeader.FixedAmt / result[0].BodyHeader.BodyList[0].Quantity, true);
                                                if (m_iSetRateCol != -1)
                                                    grdBody.SetCellText(e.RowIndex, m_iSetRateCol, result[0].BodyHeader.FixedAmt, true);
                                            }
                                            else
                                            {
                                                // Without a fixed amount, member 0's price goes to
                                                // both the rate and the set rate.
                                                grdBody.SetCellText(e.RowIndex, m_iRateCol, result[0].BodyHeader.BodyList[0].Price, true);
                                                if (m_iSetRateCol != -1)
                                                    grdBody.SetCellText(e.RowIndex, m_iSetRateCol, result[0].BodyHeader.BodyList[0].Price, true);
                                            }
                                        }
                                        // Member 0's quantity is written and processed through its
                                        // own quantity leave, so gross follows the rate just set.
                                        grdBody.SetCellText(e.RowIndex, m_iQtyCol, result[0].BodyHeader.BodyList[0].Quantity, true);
                                        FGrid.CellLeaveEventArgs ev2 = new FGrid.CellLeaveEventArgs(e.RowIndex, m_iQtyCol, null, "");
                                        grdBody_CellLeave(grdBody, ev2);
                                        if (m_iSetNameCol > 0)
                                            grdBody.SetCellText(e.RowIndex, m_iSetNameCol, strName, true);
                                        // The set code is written only on this first row. The
                                        // other rows get the set name alone.
                                        if (m_iSetCodeCol > 0)
                                            grdBody.SetCellText(e.RowIndex, m_iSetCodeCol, strCode, true);
                                        //insert as row zero to store details
                                        for (i = 0; i < m_lstSetIds.Count; i++)
                                        {
                                            if (m_lstSetIds[i].ID == e.RowIndex)
                                            {
                                                m_lstSetIds[i].Tag = iItem;
                                                m_lstSetIds[i].Name = e.RowIndex.ToString();
                                                break;
                                            }
                                        }
                                        if (i == m_lstSetIds.Count)
                                            m_lstSetIds.Add(new IdNamePair() { ID = e.RowIndex, Name = e.RowIndex.ToString(), Tag = iItem });

                                        // This loop runs to Count - 1, since this row already
                                        // holds member 0.
                                        for (bReturn = 0; bReturn < result[0].BodyHeader.BodyList.Count - 1; bReturn++)
                                        {
                                            for (i = 0; i < m_lstSetIds.Count; i++)
                                            {
                                                if (m_lstSetIds[i].ID == (e.RowIndex + bReturn + 1))
                                                {
                                                    m_lstSetIds[i].Tag = iItem;
                                                    m_lstSetIds[i].Name = e.RowIndex.ToString();
                                                    break;
                                                }
                                            }
                                            if (i == m_lstSetIds.Count)
                                                m_lstSetIds.Add(new IdNamePair() { ID = (e.RowIndex + bReturn + 1), Name = e.RowIndex.ToString(), Tag = iItem });

                                            // For bReturn 0, the duplicate copies this row, which
                                            // now holds member 0.
                                            grdBody.DuplicateRows(e.RowIndex + bReturn);
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, 0, 0, true);
                                            if (m_iSetQtyCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iSetQtyCol, "", true);

                                            if (m_iRateCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iRateCol, "", true);

                                            if (m_iGrossCol != -1)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iGrossCol, "", true);

                                            // bReturn + 1 picks members 1 to Count - 1, because
                                            // member 0 is already in this row.
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iItemCol, result[0].BodyHeader.BodyList[bReturn + 1].Id, true);
                                            FGrid.CellLeaveEventArgs ev3 = new FGrid.CellLeaveEventArgs(e.RowIndex + bReturn + 1, m_iItemCol, null, "");
                                            grdBody_CellLeave(grdBody, ev3);
                                            if (m_iRateCol != -1 && result[0].BodyHeader.FixedAmt == 0)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iRateCol, result[0].BodyHeader.BodyList[bReturn + 1].Price, true);
                                            grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iQtyCol, result[0].BodyHeader.BodyList[bReturn + 1].Quantity, true);
                                            FGrid.CellLeaveEventArgs ev4 = new FGrid.CellLeaveEventArgs(e.RowIndex + bReturn + 1, m_iQtyCol, null, "");
                                            grdBody_CellLeave(grdBody, ev4);
                                            if (m_iSetNameCol > 0)
                                                grdBody.SetCellText(e.RowIndex + bReturn + 1, m_iSetNameCol, strName, true);
                                        }
                                    }

                                    // m_bLoadingSet is lowered only on the path that raised it,
                                    // after all members are inserted.
                                    m_bLoadingSet = false;
                                }
                            }

                            else if (m_iSetNameCol > 0)
                                grdBody.SetCellText(e.RowIndex, m_iSetNameCol, "", true);

                            if (bIsChanged && !m_bLoading)
                            {
                                m_bBatchModified = true;
                            }

                            // The default status preference is a 1-based position turned into a
                            // bit flag. A preference of 3 is stored as 2^(3-1) = 4, and 0 or less
                            // stores 0.
                            if (bIsChanged)
                            {
                                // The default status is set for a user change, or while link
                                // loading a new document. An edited document loading its links
                                // keeps its stored status.
                                if (!m_bLoading || ((m_bLinkLoading && !m_objTrans.Header.Flags.Editing)))
                                {
                                    if (m_iDefStatCol > 0)
                                    {
                                        int iDefStatCol = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.DefaultStatus);
                                        if (iDefStatCol < 0)
                                            iDefStatCol = 0;
                                        else if (iDefStatCol > 0)
                                        {
                                            // Math.Pow returns a double and Convert.ToInt32 turns
                                            // it into the flag value. A preference of 1 gives 1,
                                            // and 4 gives 8.
                                            iDefStatCol = Convert.ToInt32(Math.Pow(2, iDefStatCol - 1));
                                        }
                                        grdBody.SetCellText(e.RowIndex, m_iDefStatCol, iDefStatCol, true);
                                    }
                                }

                            }

                            /************Load default account on selecting item*************/

                            if (m_iCodeCol > 0 && (!m_bLoading || m_bLinkLoading) && bIsChanged)
                            {

                                // Journal-like, note, payment, cash memo and stock journal
                                // vouchers use the item's stock account. Others use its sales
                                // account.
                                bool bIsTransferVType = (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == OTHCONSTANTS.Journal || (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == OTHCONSTANTS.CreditNote || (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == OTHCONSTANTS.Payment || (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == OTHCONSTANTS.CashMemo || (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == OTHCONSTANTS.DebitNote || (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.StockJournal & OTHCONSTANTS.AccountingTransactionCompareValue);
                                bool bIsStkJournal = (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.StockJournal & OTHCONSTANTS.AccountingTransactionCompareValue);

                                int iAccountId;

                                // Inward documents, the transfer-like vouchers and PDC take the
                                // stocks account, and everything else takes the sales account.
                                if (m_bInwardsDoc || bIsTransferVType || bIsStkJournal || (int)(m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (int)OTHCONSTANTS.PDC)
                                    iAccountId = Convert.ToInt32(grdBody.GetMandatoryValues("Item", "iStocksAccount"));
                                else
                                    iAccountId = Convert.ToInt32(grdBody.GetMandatoryValues("Item", "iSalesAccount"));

                                // When the item master has no account, the server is asked. The
                                // voucher's default account is used only outside link loading.
                                if (iAccountId <= 0)
                                {
                                    //fetch item account
                                    if (m_bInwardsDoc || bIsTransferVType || bIsStkJournal || (int)(m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (int)OTHCONSTANTS.PDC)
                                        iAccountId = Convert.ToInt32(Connection.CallServeRequest(ServiceType.TransactionsServer, TransMethods.GetProdAccount, iItem, ProdAccountTypes.StocksAccount).ReturnData);
                                    else
                                        iAccountId = Convert.ToInt32(Connection.CallServeRequest(ServiceType.TransactionsServer, TransMethods.GetProdAccount, iItem, ProdAccountTypes.SalesAccount).ReturnData);
                                }
                                // During link loading, the voucher's DefaultAccount1 is not used,
                                // so a linked item with no account leaves the code column as it
                                // is.
                                if (iAccountId <= 0 && !m_bLinkLoading)
                                {
                                    if (m_objVoucherSettings.Misc.DefaultAccount1 > 0)
                                    {
                                        iAccountId = m_objVoucherSettings.Misc.DefaultAccount1;
                                    }
                                }

                                if (iAccountId > 0)
                                {

                                    // The account is written and left through CODE, so the row's
                                    // account type, currency and account-dependent masters follow.
                                    grdBody.SetCellText(e.RowIndex, m_iCodeCol, iAccountId, true);
                                    FGrid.CellLeaveEventArgs ev = new FGrid.CellLeaveEventArgs(e.RowIndex, m_iCodeCol, null, "");
                                    // The account is pushed through its own cell leave so its
                                    // type, currency and dependent masters get set.
                                    grdBody_CellLeave(grdBody, ev);
                                }
                            }

                            // Duplicates are checked only against earlier rows. On a match, the
                            // item is reset to "0" and processing stops.
                            if ((m_objVoucherSettings.Inventory.InventoryFlag & (ulong)InventoryFlags.DonotAllowDuplicateItems) > 0)
                            {
                                // Only rows above this one are scanned, so a duplicate entered
                                // above a later row is not caught when the earlier row is edited.
                                for (int iRow = e.RowIndex - 1; iRow >= 0; iRow--)
                                {
                                    if (iItem == grdBody.GetValue(iRow, e.ColumnIndex))
                                    {
                                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("msgDuplicateItem"), GlobalPref.GetResourceValueResx("msgDuplicateItemAsSetting"));
                                        // The item is reset to "0" before returning, so the
                                        // description, tags, barcode values and schemes are not
                                        // applied.
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "0", true);
                                        return;
                                    }
                                }
                            }

                            //Load item description to cell description if the cell isn't empty
                            if (m_iDescriptionCol > 0 && !m_bLoading)
                            {
                                // The description is filled from the item outside loading, after
                                // the duplicate check has passed.
                                SetDescription(iItem, e.RowIndex);
                            }

                            // Tag columns left of the item that are still empty inherit the
                            // previous row's value, so row 1 copies row 0's tags.
                            if (!m_bLoading && m_lstTagsColIndex.Count > 0 && e.RowIndex > 0)
                            {
                                for (i = 0; i < m_lstTagsColIndex.Count; i++)
                                {
                                    // Only tag columns left of the item column whose value is 0 or
                                    // below are filled, so tags already chosen on this row are
                                    // kept.
                                    if (m_lstTagsColIndex[i] < m_iItemCol && grdBody.GetValue(e.RowIndex, m_lstTagsColIndex[i]) <= 0)
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_lstTagsColIndex[i], grdBody.GetValue(e.RowIndex - 1, m_lstTagsColIndex[i]), true);
                                    }

                                }
                            }

                            /* When item code is entered the respective barcode values are loaded into the screen values */

                            bool b_UnitLoaded = false;
                            bool b_BarcodeValue = false;
                            // Values scanned with the item's barcode (batch, quantity, rate,
                            // gross, unit) are written into the row. Gross is recomputed unrounded
                            // from quantity times rate.
                            if (!m_bLoading)
                            {
                                // GetBarcodeValues returns the values held for this column, if
                                // any. When it returns nothing, none of the barcode writes happen.
                                var resultDefBarcode = grdBody.GetBarcodeValues(e.ColumnIndex);
                                if (resultDefBarcode != null && resultDefBarcode.Length != 0)
                                {
                                    b_BarcodeValue = true;
                                    for (int j = 0; j < resultDefBarcode.Length; j++)
                                    {
                                        // Each value's ID is narrowed to a byte and read as a
                                        // BarCodeField.
                                        switch ((BarCodeField)(byte)resultDefBarcode[j].ID)
                                        {
                                            // Barcode batch values are written only on inward
                                            // documents with a batch column.
                                            case BarCodeField.Batch:
                                                if (m_bInwardsDoc && m_iBatchCol > 0)
                                                    grdBody.SetCellText(e.RowIndex, m_iBatchCol, resultDefBarcode[j].Value, true);
                                                break;
                                            // The AlternateQuantity value goes into the quantity
                                            // column.
                                            case BarCodeField.AlternateQuantity:
                                                if (m_iQtyCol > 0)
                                                    grdBody.SetCellText(e.RowIndex, m_iQtyCol, resultDefBarcode[j].Value, true);
                                                break;
                                            case BarCodeField.Rate:
                                                if (m_iRateCol > 0)
                                                    grdBody.SetCellText(e.RowIndex, m_iRateCol, resultDefBarcode[j].Value, true);
                                                break;
                                            case BarCodeField.Gross:
                                                if (m_iGrossCol > 0)
                                                    grdBody.SetCellText(e.RowIndex, m_iGrossCol, resultDefBarcode[j].Value, true);
                                                break;
                                            case BarCodeField.Unit:
                                                if (m_iUnitCol > 0)
                                                {
                                                    // b_UnitLoaded stops the unit cell from being
                                                    // cleared later in this case, when the item change
                                                    // resets its related columns.
                                                    b_UnitLoaded = true;

                                                    string strUnitId = Convert.ToString(grdBody.GetMandatoryValues(m_iItemCol, "iDefaultBaseUnit"));
                                                    int iUnitId = 0;
                                                    if (!string.IsNullOrEmpty(strUnitId))
                                                        iUnitId = Convert.ToInt32(strUnitId);

                                                    FOptionControl objUnitOption = grdBody.GetOptionControl(m_iUnitCol);
                                                    objUnitOption.UnitId = iUnitId;
                                                    objUnitOption.Param = iItem;
                                                    objUnitOption.SelectedID = -1;
                                                    grdBody.SetCellText(e.RowIndex, m_iUnitCol, resultDefBarcode[j].Value, false);
                                                    bool bTmpLoading = m_bLoading;
                                                    m_bLoading = true;
                                                    grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(e.RowIndex, m_iUnitCol, null, ""));
                                                    m_bLoading = bTmpLoading;
                                                }
                                                break;

                                        }
                                    }
                                    // Gross is the plain product of the cells, with no RoundOff,
                                    // so quantity 3 and rate 1.333 give 3.999.
                                    if (m_iRateCol > 0 && m_iQtyCol > 0 && m_iGrossCol > 0)
                                    {
                                        var dblQty = Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]);
                                        var dblRate = Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]);
                                        var dblVal = (dblQty * dblRate);
                                        grdBody[e.RowIndex, m_iGrossCol] = dblVal;

                                    }
                                    // Resetting the barcode values stops them from applying again
                                    // to a later leave of the same column.
                                    grdBody.ResetBarcodeValues(e.ColumnIndex);
                                }
                            }
                            // A quantity preload applies only when the quantity column is hidden
                            // or read-only. An editable quantity is left for the user.
                            if (m_iQtyCol > 0)
                            {
                                // A quantity the user cannot edit is filled from its preload
                                // formula when it is empty or zero.
                                if (grdBody.Columns[m_iQtyCol].Hidden || grdBody.Columns[m_iQtyCol].ReadOnly)
                                {
                                    FieldProperties objFP = (FieldProperties)((FGrid)Sndr).Columns[m_iQtyCol].Tag;
                                    if (!string.IsNullOrEmpty(objFP.Preload))
                                    {
                                        object objVal = grdBody.GetText(e.RowIndex, m_iQtyCol);
                                        // && binds tighter than ||, so the test is: null, or
                                        // empty, or non-null and zero.
                                        if (objVal == null || string.IsNullOrEmpty(objVal.ToString()) || objVal != null && Convert.ToDecimal(objVal) == 0)
                                        {
                                            decimal dblVal = EvaluateBodyFormula(objFP.Preload, e.RowIndex);
                                            grdBody.SetCellText(e.RowIndex, m_iQtyCol, dblVal.ToString(), true);
                                        }
                                    }
                                }
                            }
                            // Both values carry a preloaded rate to the skip label, where gross is
                            // written from them.
                            bool bPreloadOfRateApplied = false;
                            decimal dPreloadRateValue = 0.0M;
                            // The rate column's Tag is read only when a rate column exists.
                            FieldProperties objFieldProp = m_iRateCol >= 0 ? (FieldProperties)((FGrid)Sndr).Columns[m_iRateCol].Tag : null;

                            if (m_iRateCol > 0)
                            {
                                // A hidden or read-only rate gets its preload. A rate already set
                                // on an unchanged row is kept. After the preload, gross is checked
                                // with the same per-unit tolerance rule as above.
                                if (grdBody.Columns[m_iRateCol].Hidden || grdBody.Columns[m_iRateCol].ReadOnly)
                                {
                                    // An empty preload jumps to the skip label with
                                    // bPreloadOfRateApplied still false, so neither the rate reset
                                    // below nor the gross write at the label happens.
                                    if (string.IsNullOrEmpty(objFieldProp.Preload))
                                        goto skip;
                                    object objVal = grdBody.GetText(e.RowIndex, m_iRateCol);
                                    // A changed item always gets its rate re-evaluated. An
                                    // unchanged row keeps a non-zero rate.
                                    if ((!bIsChanged) && objVal != null && !string.IsNullOrEmpty(objVal.ToString()) && (objVal != null && Convert.ToDecimal(objVal) != 0))
                                        goto skip;
                                    dPreloadRateValue = Convert.ToDecimal(EvaluateBodyFormula(objFieldProp.Preload, e.RowIndex));

                                    grdBody.SetCellText(e.RowIndex, m_iRateCol, dPreloadRateValue.ToString(), true);

                                    if (grdBody[e.RowIndex, m_iQtyCol] != null && grdBody[e.RowIndex, m_iRateCol] != null)
                                    {
                                        decimal dValue = Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]) * Convert.ToDecimal(grdBody[e.RowIndex, m_iRateCol]);
                                        dValue = FConvert.RoundOff(dValue, m_dGeneralRoundOff, (RoundingType)m_iRoundingType);

                                        if (Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]) == 0)
                                        {
                                            grdBody[e.RowIndex, m_iGrossCol] = dValue;
                                        }
                                        //**Special case** to make the entry of gross valid when quantity is less than one and less than 6 digits returns error else part is used.
                                        else if ((Math.Abs(dValue - Convert.ToDecimal(grdBody[e.RowIndex, m_iGrossCol])) / Math.Abs(Convert.ToDecimal(grdBody[e.RowIndex, m_iQtyCol]))) >= m_dGeneralRoundOff)
                                        {
                                            grdBody[e.RowIndex, m_iGrossCol] = dValue;
                                            grdBody.RefreshTotals();
                                        }
                                    }

                                    // At the skip label, gross is written again as quantity times
                                    // the preloaded rate without rounding. This replaces the
                                    // rounded value set just above.
                                    bPreloadOfRateApplied = true;
                                    goto skip;
                                }
                            }
                            // A changed non-set item on a non-BOM voucher clears rate and gross so
                            // they are entered again. This does not happen while loading, under
                            // the don't-refresh-rate setting, or after a barcode fill.
                            if (m_iRateCol > 0 && bIsChanged && iProdMake != 1 && (m_iVoucherType & OTHCONSTANTS.BillOfMaterialCompareValue) != (OTHCONSTANTS.BillOfMaterial & OTHCONSTANTS.BillOfMaterialCompareValue))
                            {
                                // The DontRefreshRate setting, loading or a barcode fill keep the
                                // rate and gross as they are.
                                if (!m_bLoading && !m_objVoucherSettings.Inventory.DontRefreshRate && !b_BarcodeValue)
                                {
                                    grdBody.SetCellText(e.RowIndex, m_iRateCol, 0, true);
                                    if (m_iGrossCol > 0)
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_iGrossCol, 0, true);
                                    }
                                }
                            }
                            else if (bIsChanged && (m_iVoucherType & OTHCONSTANTS.BillOfMaterialCompareValue) == (OTHCONSTANTS.BillOfMaterial & OTHCONSTANTS.BillOfMaterialCompareValue))
                            {
                                // In a bill of material, the output item takes the stored rate
                                // preload when its rate column has no preload formula of its own.
                                if (iItem == m_iOutputiItem && objFieldProp != null && string.IsNullOrEmpty(objFieldProp.Preload))
                                {
                                    // m_dRatePreload is written as the rate of the output item,
                                    // and bPreloadOfRateApplied makes the skip label recompute
                                    // gross from it.
                                    dPreloadRateValue = m_dRatePreload;
                                    grdBody.SetCellText(e.RowIndex, m_iRateCol, dPreloadRateValue.ToString(), true);
                                    bPreloadOfRateApplied = true;
                                }
                            }
                        // Every preload path jumps here. Gross is set to quantity times the
                        // preloaded rate without rounding.
                        skip:

                            if (m_iGrossCol > 0 && bPreloadOfRateApplied)
                            {
                                // GetText of an empty quantity converts to 0, which gives a gross
                                // of 0.
                                decimal dblQty = Convert.ToDecimal(grdBody.GetText(e.RowIndex, m_iQtyCol));
                                grdBody.SetCellText(e.RowIndex, m_iGrossCol, dblQty * dPreloadRateValue, true);
                            }
                            //Make all the default values appear on preview
                            if (!m_bLoading)
                            {
                                // Empty cells get their field default so the row preview shows
                                // every value that will be saved.
                                for (i = 0; i < m_lstScreenColIndex.Count; i++)
                                {
                                    // m_lstScreenColIndex names the columns whose defaults are
                                    // applied here. Only empty cells with a non-empty DefaultValue
                                    // are written.
                                    object objValue = grdBody.GetText(e.RowIndex, m_lstScreenColIndex[i]);
                                    if (objValue == null)
                                        objValue = "";
                                    if (string.IsNullOrEmpty(objValue.ToString()) && !string.IsNullOrEmpty((grdBody.Columns[m_lstScreenColIndex[i]].Tag as FieldProperties).DefaultValue))
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_lstScreenColIndex[i], (grdBody.Columns[m_lstScreenColIndex[i]].Tag as FieldProperties).DefaultValue, true);
                                    }
                                }
                            }

                            // After a user item change, the unit is cleared so it is picked again
                            // for the new item, unless a barcode unit was just loaded.
                            if (bIsChanged && !m_bLoading)
                            {
                                //if we are changing item then all its related should be reset.
                                if (m_iUnitCol > 0 && !b_UnitLoaded)
                                    grdBody.SetCellText(e.RowIndex, m_iUnitCol, "", true);
                                // Link value checks for the item use the OnlyName format, unlike
                                // the quantity check above.
                                CheckForLinkValueChanges((int)VTFIELDID.ITEM, e.RowIndex, (int)HelpFormat.OnlyName);
                                if (m_iReserveCol > 0)
                                {
                                    grdBody.SetCellText(e.RowIndex, m_iReserveCol, "", true);
                                    for (i = 0; i < m_lstReservation.Count; i++)
                                    {
                                        if (m_lstReservation[i].ID == e.RowIndex)
                                        {
                                            m_lstReservation.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }

                                //Load the Automatic Master List Based on Item.
                                if (m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length != 0
                                    && m_objVoucherSettings.Documents.ProductDepandencyMaster != null)
                                {
                                    // In each ProductDepandencyMaster pair, ID is the master type
                                    // of the target columns and Name is either the item field to
                                    // read or a multiple-master list name.
                                    for (int iProdDepMaster = 0; iProdDepMaster < m_objVoucherSettings.Documents.ProductDepandencyMaster.Length; iProdDepMaster++)
                                    {
                                        int iMasterId = m_objVoucherSettings.Documents.ProductDepandencyMaster[iProdDepMaster].ID;
                                        string iMasterField = m_objVoucherSettings.Documents.ProductDepandencyMaster[iProdDepMaster].Name;
                                        if (iMasterId > 0 && !string.IsNullOrEmpty(iMasterField))
                                        {
                                            //Fetch Mapped Masters
                                            string strMasterList = string.Empty;
                                            //If the dependency is a multiple master list then fetch from masters.
                                            if (m_objVoucherSettings.Documents.ProductDepandencyMaster[iProdDepMaster].Name.EndsWith(FormConstants.MULTIPLEMASTERSLTEXT))
                                            {
                                                // LoadList with ProductMultipleMasterFilter returns
                                                // text that is placed inside "a.iMasterId in (...)".
                                                // An empty return applies no filter.
                                                var objResult = GlobalPref.CallServeRequest(TransMethods.LoadList,
                                                                    (int)QueryType.ProductMultipleMasterFilter, iItem, m_objVoucherSettings.Documents.ProductDepandencyMaster[iProdDepMaster].Name);
                                                if (objResult.ReturnData != null)
                                                    strMasterList = Convert.ToString(objResult.ReturnData);

                                                if (!string.IsNullOrEmpty(strMasterList))
                                                {
                                                    //apply filter
                                                    for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
                                                    {
                                                        if (grdBody.Columns[iCol].MasterTypeId == iMasterId)
                                                        {
                                                            FOptionControl opCtrl = grdBody.GetOptionControl(iCol);
                                                            // ExtraFilter is set on the column's option control,
                                                            // not per row. This method never clears it, so the
                                                            // filter stays for later rows until another item
                                                            // replaces it.
                                                            if (opCtrl != null)
                                                                opCtrl.ExtraFilter = string.Format("a.iMasterId in ({0})", strMasterList);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //Fetch Master From Item Master
                                                string strValue = (grdBody.GetMandatoryValues(e.ColumnIndex, iMasterField)).ToString();
                                                int iMasterValue = 0;
                                                // An empty field value gives 0, which takes the
                                                // clearing branch below.
                                                if (strValue != string.Empty)
                                                    iMasterValue = Convert.ToInt32(strValue);

                                                //Assigning The Value to the Dependent LIst

                                                if (iMasterValue > 0)
                                                {
                                                    for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
                                                    {
                                                        if (grdBody.Columns[iCol].MasterTypeId == iMasterId)
                                                        {
                                                            // Every column of the target master type gets the
                                                            // value. The scan continues past the first match
                                                            // unless the control's GroupId does not take the
                                                            // value.
                                                            grdBody.SetCellText(e.RowIndex, iCol, iMasterValue, true);
                                                            FOptionControl objMasterControl = grdBody.GetOptionControl(iCol);
                                                            if (objMasterControl != null && objMasterControl.SelectedID != iMasterValue)
                                                            {
                                                                objMasterControl.GroupId = iMasterValue;
                                                            }
                                                            // This dereferences objMasterControl even when it is
                                                            // null. When the control does not take the group,
                                                            // the column scan stops.
                                                            if (objMasterControl.GroupId != iMasterValue)
                                                                break;

                                                            // In m_lstColumnGroupFilter, ID is a row and Tag is
                                                            // a List<IdNamePair> of column index to master value
                                                            // for that row.
                                                            var arrFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                            if (arrFilter.Length != 0)
                                                            {
                                                                List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                                if (arrFilter[0].Tag != null)
                                                                    lstMasterIds = (arrFilter[0].Tag as List<IdNamePair>);
                                                                int iNdx = 0;
                                                                for (; iNdx < lstMasterIds.Count; iNdx++)
                                                                {
                                                                    if (lstMasterIds[iNdx].ID == iCol)
                                                                    {
                                                                        lstMasterIds[iNdx].Tag = iMasterValue;
                                                                        break;
                                                                    }
                                                                }
                                                                if (iNdx == lstMasterIds.Count || lstMasterIds.Count == 0)
                                                                    lstMasterIds.Add(new IdNamePair() { ID = iCol, Tag = iMasterValue });

                                                                iNdx = 0;
                                                                // lstMasterIds is the entry's own list, so the
                                                                // changes above are already in place. This loop
                                                                // stores it back on the first entry for the row.
                                                                for (; iNdx < m_lstColumnGroupFilter.Count; iNdx++)
                                                                {
                                                                    if (m_lstColumnGroupFilter[iNdx].ID == e.RowIndex)
                                                                    {
                                                                        m_lstColumnGroupFilter[iNdx].Tag = lstMasterIds;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                IdNamePair objMaster = new IdNamePair();
                                                                objMaster.ID = iCol;
                                                                objMaster.Tag = iMasterValue;
                                                                List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                                lstMasterIds.Add(objMaster);
                                                                m_lstColumnGroupFilter.Add(new IdNamePair() { ID = e.RowIndex, Tag = lstMasterIds });
                                                            }
                                                        }

                                                    }

                                                }
                                                else
                                                {
                                                    // With no master value, each column of that type
                                                    // gets 0, and its group is cleared when the selected
                                                    // id differs.
                                                    for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
                                                    {
                                                        if (grdBody.Columns[iCol].MasterTypeId == iMasterId)
                                                        {
                                                            grdBody.SetCellText(e.RowIndex, iCol, iMasterValue, true);
                                                            FOptionControl objMasterControl = grdBody.GetOptionControl(iCol);
                                                            if (objMasterControl != null && objMasterControl.SelectedID != iMasterValue)
                                                            {
                                                                objMasterControl.GroupId = 0;
                                                            }
                                                            var arrFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                            // A row with no filter entry ends the column scan at
                                                            // the first matching column.
                                                            if (arrFilter.Length == 0)
                                                                break;
                                                            List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                            if (arrFilter[0].Tag != null)
                                                                lstMasterIds = (arrFilter[0].Tag as List<IdNamePair>);
                                                            int iNdx = 0;
                                                            for (; iNdx < lstMasterIds.Count; iNdx++)
                                                            {
                                                                if (lstMasterIds[iNdx].ID == iCol)
                                                                {
                                                                    lstMasterIds[iNdx].Tag = 0;
                                                                    break;
                                                                }
                                                            }
                                                            // A column missing from the row's filter list also
                                                            // ends the scan.
                                                            if (iNdx == lstMasterIds.Count)
                                                                break;
                                                            iNdx = 0;
                                                            for (; iNdx < m_lstColumnGroupFilter.Count; iNdx++)
                                                            {
                                                                if (m_lstColumnGroupFilter[iNdx].ID == e.RowIndex)
                                                                {
                                                                    m_lstColumnGroupFilter[iNdx].Tag = lstMasterIds;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }

                            /* Get Valid Schemes for Item Change(for Row Change Only) */
                            if (m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme && e.RowIndex == 0)
                            {
                                // Valid schemes are reloaded only when row 0's item is left. The
                                // category is row 0's tag value for the BillingItem preference.
                                int iItemCategory = GetTagValue(0, Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Master, (int)Prefs.BillingItem), true);
                                int iParty = 0;
                                for (i = 0; i < m_lstHeaderFields.Count; i++)
                                {
                                    if (m_lstHeaderFields[i].FieldId == (int)VTFIELDID.PARTY)
                                    {
                                        // The party comes from the header PARTY field, and if
                                        // several exist, the last one found wins.
                                        iParty = ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID);
                                    }
                                }

                                // Outside loading, GetValidSchemesData loads schemes for the
                                // category, party and document date.
                                if (!m_bLoading && m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme)
                                    m_Schemes.GetValidSchemesData(iItemCategory, iParty, dtDate.Date);
                            }

                            // With the skid preference on, every item in one skid must be the
                            // same. The first earlier row in the same skid decides.
                            if (!m_bLoading && bIsChanged && m_bInwardsDoc && m_iSkidCol > 0 && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)Prefs.RestrictDifferentItemsLikeProductInSkid) > 0)
                            {
                                int iSelVal = grdBody.GetValue(e.RowIndex, m_iSkidCol);
                                if (iSelVal > 0)
                                {
                                    // Rows from 0 up to, but not including, the last edited row
                                    // index are scanned.
                                    int iLastEditRow = grdBody.GetLastEditRowIndex();
                                    for (i = 0; i < iLastEditRow; i++)
                                    {
                                        if (i != e.RowIndex)
                                        {
                                            int iOldValue = grdBody.GetValue(i, e.ColumnIndex);
                                            if (iOldValue != 0)
                                            {
                                                int iTransfValue = grdBody.GetValue(i, m_iSkidCol);
                                                // The first earlier row with an item in the same
                                                // skid decides. The same item stops the scan, and a
                                                // different item rejects the entry.
                                                if (iTransfValue != 0 && iSelVal == iTransfValue)
                                                {
                                                    if (iItem != iOldValue)
                                                    {
                                                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, "Different items cannot be placed in same skid.", "Focus9");

                                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                                                        return;
                                                    }
                                                    else

                                                        break;
                                                }
                                            }
                                        }
                                        else
                                            continue;
                                    }
                                }
                            }

                            // While loading, the ITEM case ends without a summary refresh, so
                            // loaded rows are totalled elsewhere.
                            if (m_bLoading)
                                break;
                            SetSummaryInfo(0, e.RowIndex, false);
                        }
                        break;
                    case VTFIELDID.RMANo:
                        // The Tag of an RMA entry is a string array of the row's RMA numbers, and
                        // only the first entry for the row is shown.
                        var arrRmaNos = m_lstRMANos.Where(p => p.ID == e.RowIndex).ToArray();
                        if (arrRmaNos.Length == 0)
                            break;
                        // At most 20 RMA numbers are shown, comma separated, with "..." when there
                        // are more.
                        string[] strRmaNo = (string[])arrRmaNos[0].Tag;
                        StringBuilder sbRMANos = new StringBuilder("");
                        // With 25 numbers, 20 are shown. With 5, all five are shown, with no
                        // trailing comma.
                        int NoOfRMANos = strRmaNo.Length > 20 ? 20 : strRmaNo.Length;
                        for (int iRm = 0; iRm < NoOfRMANos; iRm++)
                        {
                            // The comma is left out only after the last of all numbers. A list cut
                            // at 20 therefore ends "...,..." after a trailing comma.
                            sbRMANos.Append(string.Format("{0}{1}", strRmaNo[iRm], (iRm == strRmaNo.Length - 1) ? "" : ","));
                        }
                        if (NoOfRMANos != strRmaNo.Length)
                            sbRMANos.Append("...");
                        grdBody.SetCellText(e.RowIndex, m_iRMACol, sbRMANos, true);
                        break;
                    case VTFIELDID.BATCH:
                        // On inward documents, the batch is typed by the user. It is checked for
                        // duplicates and skid rules, remembered for auto-fill, and given dates.
                        if (m_bInwardsDoc)
                        {
                            if (bIsChanged && !m_bLoading)
                            {
                                m_bBatchModified = true;
                            }
                            //if items Maintained by batch then duplicate batch is not allowed
                            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.MaintainItemsByBatches) > 0
                                && (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) != OTHCONSTANTS.StockJournal)
                            {
                                //if batch num enter by user retain back batch count duplicate batch...                                
                                string tmpBatch = Convert.ToString(grdBody.GetText(e.RowIndex, e.ColumnIndex));

                                int iLastEditRow = grdBody.GetLastEditRowIndex();
                                for (int i = 0; i < iLastEditRow; i++)
                                {
                                    //If same grid row same batch ignore...
                                    if (i != e.RowIndex)
                                    {
                                        var objNewBatchNo = grdBody.GetText(i, e.ColumnIndex);
                                        // The comparison ignores case through ToUpper, so "b-01"
                                        // counts as a duplicate of "B-01".
                                        if (objNewBatchNo != null && tmpBatch.ToUpper() == objNewBatchNo.ToString().ToUpper())
                                        {
                                            GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("msgDuplicateBatch"), GlobalPref.GetResourceValueResx("msgDuplicateBatchAsSetting"));
                                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                                            return;
                                        }
                                    }
                                    else
                                        continue;
                                }
                            }
                            // With the skid preference, one skid holds one batch. A different
                            // batch in the same skid is cleared.
                            if (!m_bLoading && bIsChanged && m_bInwardsDoc && m_iSkidCol > 0 && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)Prefs.PlaceSameBatchNoInSkid) > 0)
                            {
                                // The skid rule applies only to a user change on an inward
                                // document with a skid column, under the PlaceSameBatchNoInSkid
                                // preference.
                                string iTransfBatch = Convert.ToString(grdBody.GetText(e.RowIndex, e.ColumnIndex));
                                int iSelVal = grdBody.GetValue(e.RowIndex, m_iSkidCol);
                                if (iSelVal > 0 && !string.IsNullOrEmpty(iTransfBatch))
                                {
                                    int iLastEditRow = grdBody.GetLastEditRowIndex();
                                    for (int i = 0; i < iLastEditRow; i++)
                                    {
                                        if (i != e.RowIndex)
                                        {
                                            string iOldBatch = Convert.ToString(grdBody.GetText(i, m_iBatchCol));

                                            if (!string.IsNullOrEmpty(iOldBatch))
                                            {
                                                int iTransfValue = grdBody.GetValue(i, m_iSkidCol);
                                                if (iTransfValue != 0 && iSelVal == iTransfValue)
                                                {
                                                    // Batches are compared case-insensitively through
                                                    // ToLower. The first earlier row in the same skid
                                                    // that has a batch decides.
                                                    if (iTransfBatch.ToLower() != iOldBatch.ToLower())
                                                    {
                                                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, "Different batches cannot be placed in same skid.", "Focus9");

                                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                                                        return;
                                                    }
                                                    else

                                                        break;
                                                }
                                            }
                                        }
                                        else
                                            continue;
                                    }
                                }
                            }
                            // The last entered batch number is remembered for auto-fill, per
                            // product, or under key 0 when items are kept by batch.
                            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.AutoFillBatchNo) > 0)
                            {
                                // m_strLastBatch keeps the text just entered for the auto-fill
                                // preference.
                                m_strLastBatch = (grdBody.GetText(e.RowIndex, e.ColumnIndex)).ToString();
                                int iProductId = GetTagValue(e.RowIndex, GlobalPref.Pref.InvTag, true);
                                if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.MaintainItemsByBatches) > 0)
                                    iProductId = 0;
                                // Only an existing entry's Name is updated. No entry is added here
                                // when the key is missing.
                                for (int i = 0; i < m_lstUsedBatchNo.Count; i++)
                                {
                                    if (m_lstUsedBatchNo[i].ID == iProductId)
                                    {
                                        m_lstUsedBatchNo[i].Name = m_strLastBatch;
                                        break;
                                    }
                                }
                            }
                            #region Date EditorHandling

                            //Check whether dateeditors can be hanlded
                            bool bCalculateExpiry = false;
                            // A fresh manufacture date defaults to the document date. Expiry is
                            // computed straight away as date plus the item's validity days, so 30
                            // days after the document date when validity is 30.
                            if (!m_bLoading && m_iMfgDateCol > 0)
                            {
                                // A null manufacture date is treated as fresh and set to the
                                // document date.
                                if ((grdBody.GetText(e.RowIndex, m_iMfgDateCol)) == null)//if mfg is fresh new set a default date
                                {
                                    grdBody.SetCellText(e.RowIndex, m_iMfgDateCol, dtDate.Date, true);
                                    if (m_iExpDateCol > 0 && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.CalculateExpdateImmediately) == 1)
                                        bCalculateExpiry = true;
                                }
                            }
                            // Expiry is also computed when there is no manufacture date column but
                            // an expiry column exists and immediate calculation is on.
                            if (!m_bLoading && (bCalculateExpiry || ((m_iMfgDateCol < 0 && m_iExpDateCol > 0) && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.CalculateExpdateImmediately) == 1)))
                            {
                                if ((grdBody.GetText(e.RowIndex, m_iExpDateCol)) == null)
                                {
                                    int iValue = grdBody.GetValue(e.RowIndex, m_iItemCol);
                                    // The validity days come from the server through
                                    // GetProdAccount with BatchValidityDays for the row's item.
                                    int iBatchDays = Convert.ToInt32(Connection.CallServeRequest(ServiceType.TransactionsServer, TransMethods.GetProdAccount, iValue, ProdAccountTypes.BatchValidityDays).ReturnData);
                                    Date dtExpDate = new Date(dtDate.Date, GlobalPref.CalType) + iBatchDays;
                                    grdBody.SetCellText(e.RowIndex, m_iExpDateCol, dtExpDate.Value, true);
                                }
                            }
                        }
                        #endregion
                        //autofills batch normalizing the batch
                        else
                        {
                            // On outward documents, the batch text always comes from the
                            // allocation. Typed text is overwritten, or cleared when nothing is
                            // allocated.
                            var arrInvBatches = m_lstInvBatches.Where(p => p.ID == e.RowIndex).ToArray();

                            // Only the first allocation for the row is used for the batch text.
                            if (arrInvBatches.Length != 0)
                            {
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, (arrInvBatches[0].Tag as BatchData).BatchNo, true);
                            }
                            else
                            {
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, "", true);
                            }
                        }

                        break;
                    case VTFIELDID.UNIT:
                        {
                            // The conversion factor is the unit's factor plus its additional
                            // quantity. A missing or 0 factor counts as 1.
                            decimal dXF = (grdBody.GetMandatoryValues("Unit", e.RowIndex, "fXFactor + fAdditionalQty", 0)).ToString() == string.Empty ? 0 : Convert.ToDecimal(grdBody.GetMandatoryValues(e.ColumnIndex, 0));

                            if (dXF == 0)
                                dXF = 1;

                            // The unit's decimal count is read by row, with a default of 0 passed.
                            object objDecimals = grdBody.GetMandatoryValues("Unit", e.RowIndex, "iNoOfDecimals", 0);
                            string strDecimalsInQty;
                            // The unit's decimal count is used for the quantity, with the global
                            // quantity decimals as fallback.
                            if (objDecimals != null && objDecimals.ToString() != "")
                            {
                                strDecimalsInQty = objDecimals.ToString();
                            }
                            else
                            {
                                byte noOfDecimals = GlobalPref.Pref.DecimalsInQty;
                                strDecimalsInQty = noOfDecimals.ToString();
                            }
                            int i = 0;
                            for (; i < m_lstUnitConversion.Count; i++)
                            {
                                if (m_lstUnitConversion[i].ID == e.RowIndex)
                                {
                                    m_lstUnitConversion[i].Tag = dXF;
                                    // Name keeps the decimals as text and Tag keeps the factor.
                                    // The quantity branch reads Tag when converting batch and
                                    // release quantities.
                                    m_lstUnitConversion[i].Name = strDecimalsInQty;
                                    break;
                                }
                            }
                            if (i == m_lstUnitConversion.Count)
                                m_lstUnitConversion.Add(new IdNamePair(e.RowIndex, strDecimalsInQty, dXF));

                            //if entered editing unit then we need to reset few values to recalculate
                            if (bIsChanged && !m_bLoading)
                            {
                                m_bBatchModified = true;
                                // A changed unit clears rate and gross so they are priced in the
                                // new unit. The first unit set, where the previous value is null,
                                // keeps the rate under don't-refresh-rate.
                                if (m_iRateCol > 0 && m_dRatePreload == 0)
                                {
                                    // The rate reset needs a rate column and no stored rate
                                    // preload (m_dRatePreload of 0).
                                    bool bSkipFlipping = false;
                                    // A null previous value means no unit was set before, so under
                                    // DontRefreshRate the first unit keeps the rate.
                                    if (m_objPrevCellValue == null && m_objVoucherSettings.Inventory.DontRefreshRate)
                                    {
                                        bSkipFlipping = true;
                                    }

                                    if (!bSkipFlipping)
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_iRateCol, "0", true);
                                        if (m_iGrossCol > 0)
                                        {
                                            grdBody.SetCellText(e.RowIndex, m_iGrossCol, "0", true);
                                        }
                                    }
                                }

                                //If fixed units are used for an item and the quantity has more decimals than the unit allows,
                                //the quantity is not refreshed through cell enter. So it is rounded here.
                                if (m_iQtyCol > 0)
                                {
                                    decimal dQty = Convert.ToDecimal(grdBody.GetText(e.RowIndex, m_iQtyCol));

                                    if (dQty != 0)
                                    {
                                        // The quantity is rounded to the unit's decimals. With 0
                                        // decimals, 2.6 becomes 3 and gross is recomputed.
                                        decimal dNewQty = Math.Round(dQty, Convert.ToInt32(strDecimalsInQty));
                                        // Math.Round uses banker's rounding, so with 0 decimals
                                        // 2.5 becomes 2 and 3.5 becomes 4.
                                        if (dQty != dNewQty)
                                        {
                                            grdBody.SetCellText(e.RowIndex, m_iQtyCol, dNewQty, true);
                                            //now after updating quantity.
                                            if (m_iRateCol > 0 && m_iGrossCol > 0)
                                            {
                                                // Gross is the new quantity times the rate, with no
                                                // RoundOff.
                                                grdBody.SetCellText(e.RowIndex, m_iGrossCol, dNewQty * Convert.ToDecimal(grdBody.GetText(e.RowIndex, m_iRateCol)), true);
                                            }
                                        }

                                    }
                                }
                            }
                            // Batch and bin allocations are held in base quantities, so a new unit
                            // invalidates them.
                            if (bIsChanged && !m_bLoading)
                            {
                                // Outward batch allocations, both bin columns and their first
                                // entries for the row are cleared for a user unit change.
                                if (!m_bInwardsDoc && m_iBatchCol > 0)
                                {
                                    for (i = 0; i < m_lstInvBatches.Count; i++)
                                    {
                                        if (m_lstInvBatches[i].ID == e.RowIndex)
                                        {
                                            grdBody.SetCellText(e.RowIndex, m_iBatchCol, "", true);
                                            m_lstInvBatches.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                                if (m_iBinsCol > 0)
                                {
                                    for (i = 0; i < m_lstBins.Count; i++)
                                    {
                                        if (m_lstBins[i].ID == e.RowIndex)
                                        {
                                            grdBody.SetCellText(e.RowIndex, m_iBinsCol, "", true);
                                            m_lstBins.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                                if (m_iBins2Col > 0)
                                {
                                    for (i = 0; i < m_lstBins2.Count; i++)
                                    {
                                        if (m_lstBins2[i].ID == e.RowIndex)
                                        {
                                            grdBody.SetCellText(e.RowIndex, m_iBins2Col, "", true);
                                            m_lstBins2.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }

                                // Totals are refreshed after the unit change, once the resets are
                                // done.
                                SetSummaryInfo(0, e.RowIndex, false);
                            }

                        }
                        break;
                    case VTFIELDID.CURRENCY:
                        {
                            int iCurrencyId = grdBody.GetValue(e.RowIndex, e.ColumnIndex);
                            // dValue is read through GetMandatoryValues on this column and becomes
                            // the row's exchange rate.
                            decimal dValue = Convert.ToDecimal(grdBody.GetMandatoryValues(e.ColumnIndex, 0));

                            decimal dTmpValue = 0;

                            decimal dTmpEx = Convert.ToDecimal(grdBody[e.RowIndex, m_iExchangeRateCol]);

                            // An empty exchange rate is handled as a change, so the currency's
                            // rate is loaded even when the currency is the same.
                            if (dTmpEx == 0 || bIsChanged)
                            {
                                // bIsChanged stays forced true for the billwise and local rate
                                // steps below and for every step after the switch.
                                bIsChanged = true;
                            }
                            int i = 0;
                            if (bIsChanged)
                            {
                                // In m_lstCurrencyExchange, ID is a row, Name is the currency id
                                // text and Tag is the exchange rate.
                                for (i = 0; i < m_lstCurrencyExchange.Count; i++)
                                {

                                    if (m_lstCurrencyExchange[i].ID == e.RowIndex)
                                    {
                                        m_lstCurrencyExchange[i].Tag = dValue;
                                        m_lstCurrencyExchange[i].Name = iCurrencyId.ToString();
                                        break;
                                    }
                                }
                            }
                            // When the currency is unchanged, i stays 0, so this adds an entry
                            // only while the list is empty.
                            if (i == m_lstCurrencyExchange.Count)
                                m_lstCurrencyExchange.Add(new IdNamePair(e.RowIndex, iCurrencyId.ToString(), dValue));

                            // The exchange rate cell is written only when it was empty or the
                            // currency changed, so a rate typed for an unchanged currency is kept.
                            if (m_iExchangeRateCol >= 0 && (dTmpEx == 0 || bIsChanged)) //load the exchange rate of the currency.
                                grdBody.SetCellText(e.RowIndex, m_iExchangeRateCol, dValue, true);
                            // While loading, the case ends here, after the row's exchange entry is
                            // stored.
                            if (m_bLoading)
                                break;
                            if (bIsChanged)
                            {
                                if (m_iBillwiseCol > 0/*(Account or Source or Dest Account)only*/)
                                {
                                    bool bReceivables = false;
                                    if (m_lstBodyCodeType.Count > e.RowIndex)
                                    {
                                        AccountTypes eType = (AccountTypes)m_lstBodyCodeType.Where(p => p.Tag is AccountTypes).ToArray()[0].Tag;
                                        if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                                        {
                                            bReceivables = true;
                                        }
                                    }
                                    if (!bReceivables && m_lstBodyBookType.Count > e.RowIndex)
                                    {
                                        AccountTypes eType = (AccountTypes)m_lstBodyBookType.Where(p => p.Tag is AccountTypes).ToArray()[0].Tag;
                                        if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                                        {
                                            bReceivables = true;
                                        }
                                    }
                                    if (bReceivables && m_lstOpenBillPop.Where(p => p == e.RowIndex).ToArray().Length == 0)
                                        m_lstOpenBillPop.Add(e.RowIndex);
                                }

                                // The local exchange rate is looked up for the row's fixed asset
                                // ledger and currency on the document date. A rate of 0 gives a
                                // warning and is still written.
                                if (m_iLocalExchangeRateCol > 0)
                                {
                                    // The local rate lookup needs both a currency and the row's
                                    // fixed asset tag value. Without them, the local rate cell is
                                    // cleared.
                                    int iFALedger = GetTagValue(e.RowIndex, GlobalPref.Pref.FATag, true);
                                    if (iCurrencyId > 0 && iFALedger > 0)
                                    {
                                        int iPreference = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Masters, (int)Prefs.FALedger);
                                        // GetCurExgRate receives the fixed asset ledger, currency,
                                        // FALedger preference, document date and current time.
                                        var objValue = GlobalPref.CallServeRequest(TransMethods.GetCurExgRate, iFALedger, iCurrencyId, iPreference, dtDate.Date, Time.Now.Value);
                                        if (objValue != null)
                                        {
                                            dTmpValue = Convert.ToDecimal(objValue.ReturnData);
                                            if (dTmpValue == 0)
                                                FMessageBox.Show("Local exchange rate has not been defined.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                            grdBody.SetCellText(e.RowIndex, m_iLocalExchangeRateCol, dTmpValue.ToString(), true);
                                        }
                                    }
                                    else
                                        grdBody.SetCellText(e.RowIndex, m_iLocalExchangeRateCol, "", true);
                                }
                            }
                            // The summary is refreshed even for an unchanged currency, as long as
                            // the leave is not loading.
                            SetSummaryInfo(0, e.RowIndex, false);
                        }
                        break;
                    case VTFIELDID.XRATE:
                        int ji;
                        decimal mdXRate = Convert.ToDecimal(grdBody[e.RowIndex, e.ColumnIndex]);

                        // The base currency's exchange rate is always forced to 1.
                        if (System.Convert.ToInt32(GetCurrencyId(e.RowIndex)) == GlobalPref.DefaultCurrency.CurrencyId && mdXRate != 1)
                        {
                            // The base currency rate is rewritten as 1, and the local copy follows
                            // so the stored entry matches the cell.
                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 1, true);
                            mdXRate = 1;
                        }
                        // The rate is stored against the row. A new entry created here has no
                        // currency name, unlike the CURRENCY case.
                        for (ji = 0; ji < m_lstCurrencyExchange.Count; ji++)
                        {
                            if (m_lstCurrencyExchange[ji].ID == e.RowIndex)
                            {
                                m_lstCurrencyExchange[ji].Tag = mdXRate;
                                break;
                            }
                        }
                        if (ji == m_lstCurrencyExchange.Count)
                            m_lstCurrencyExchange.Add(new IdNamePair(e.RowIndex, mdXRate));

                        if (!m_bLoading && bIsChanged)
                        {

                            if (m_iBillwiseCol > 0/*(Account or Source or Dest Account)only*/)
                            {
                                bool bReceivables = false;
                                if (m_lstBodyCodeType.Count > e.RowIndex)
                                {
                                    AccountTypes eType = (AccountTypes)m_lstBodyCodeType.Where(p => p.Tag is AccountTypes).ToArray()[0].Tag;
                                    if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                                    {
                                        bReceivables = true;
                                    }
                                }
                                if (!bReceivables && m_lstBodyBookType.Count > e.RowIndex)
                                {
                                    AccountTypes eType = (AccountTypes)m_lstBodyBookType.Where(p => p.Tag is AccountTypes).ToArray()[0].Tag;
                                    if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                                    {
                                        bReceivables = true;
                                    }
                                }
                                if (bReceivables && m_lstOpenBillPop.Where(p => p == e.RowIndex).ToArray().Length == 0)
                                    m_lstOpenBillPop.Add(e.RowIndex);
                            }
                        }
                        break;
                    case VTFIELDID.CREDITDAYS:
                        // Credit days read the row's code account type. Without an entry, the case
                        // ends.
                        var arrPartyInfo = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex).ToArray();
                        if (arrPartyInfo.Length == 0)
                            break;
                        // An existing entry with a null Tag would throw in this cast.
                        AccountTypes eCrDays = (AccountTypes)arrPartyInfo[0].Tag;
                        // A user change of credit days on a receivable, credit or credit card row
                        // queues the row for the open-bill popup.
                        if (!m_bLoading && (eCrDays == AccountTypes.Receivables || eCrDays == AccountTypes.CreditCard || eCrDays == AccountTypes.Credit) &&
                            bIsChanged && m_iBillwiseCol > 0/*(Account or Source or Dest Account)only*/)
                        {
                            if (m_lstOpenBillPop.Where(p => p == e.RowIndex).ToArray().Length == 0)
                                m_lstOpenBillPop.Add(e.RowIndex);
                        }
                        break;
                    case VTFIELDID.CODE:
                        {
                            // Without an entry for this row in m_lstBodyCodeType, the CODE case
                            // ends here, before the type, currency, due date and dependent masters
                            // are handled.
                            var arrDrCrInfo = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex).ToArray();
                            if (arrDrCrInfo.Length == 0)
                                break;
                            // On cash memo and credit note, the row account may not equal the
                            // header debit/credit account.
                            if (m_iVoucherType == (int)VOUCHERTYPE.CashMemo || m_iVoucherType == (int)VOUCHERTYPE.CreditNote)
                            {
                                // The header DRCR field is the account on the other side, and it
                                // is compared with this row's account.
                                var arrRows = m_lstHeaderFields.Where(p => p.FieldId == (int)VTFIELDID.DRCR).ToArray();

                                if (arrRows.Length > 0 && (arrRows[0].Control as FOptionControl).SelectedID > 0)
                                {
                                    if ((arrRows[0].Control as FOptionControl).SelectedID == grdBody.GetValue(e.RowIndex, e.ColumnIndex))
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDrCrCantBeSame"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                        return;
                                    }
                                }
                            }
                            else if ((m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.Journal & OTHCONSTANTS.AccountingTransactionCompareValue))
                            {
                                if (grdBody.GetValue(e.RowIndex, m_iBookCol) == grdBody.GetValue(e.RowIndex, m_iCodeCol))
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDrCrCantBeSame"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
                                    grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                    return;
                                }
                                // Journals: on rows after the first, an empty account to the right
                                // of the book copies the previous row's account. When the book is
                                // empty, it copies the previous book.
                                if (e.RowIndex > 0)
                                {
                                    //If selected value is none then transfer the previous row values to the existing items
                                    if (grdBody.GetValue(e.RowIndex, e.ColumnIndex) <= 0)
                                    {
                                        // With row 2's code empty and its book set, and code to
                                        // the right of book, the code is copied from row 1.
                                        if (m_iBookCol < e.ColumnIndex && grdBody.GetValue(e.RowIndex, m_iBookCol) > 0)
                                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, grdBody.GetValue(e.RowIndex - 1, e.ColumnIndex), true);
                                    }
                                    else if (m_iBookCol < e.ColumnIndex && grdBody.GetValue(e.RowIndex, m_iBookCol) <= 0)
                                    {
                                        // With the code set and the book empty, the book is copied
                                        // from the previous row.
                                        grdBody.SetCellText(e.RowIndex, m_iBookCol, grdBody.GetValue(e.RowIndex - 1, m_iBookCol), true);
                                    }
                                }
                            }
                            else if ((m_iVoucherType & OTHCONSTANTS.StockCompareValue) == (OTHCONSTANTS.SalesReturn & OTHCONSTANTS.StockCompareValue))
                            {
                                //set the return flag
                                if (bIsChanged && m_iRctDiscountCol != -1)
                                {
                                    // On a sales return, a changed account writes 0 into the
                                    // receipt discount column.
                                    grdBody.SetCellText(e.RowIndex, m_iRctDiscountCol, 0, true);
                                }
                            }

                            int iCreditDays = 0;
                            if (!m_bLoading)
                            {
                                // With credit days taken from the account (mode 2), the due date
                                // becomes account credit days from the start date. Rows with an LR
                                // date column wait for that instead.
                                if (m_iPickCreditDaysFrom == 2)
                                {
                                    // m_iDueDateType and m_iDueDateValue are window fields. Mode 2
                                    // overwrites them with type 0 and the account's iCreditDays
                                    // before GetDueDate reads them.
                                    m_iDueDateType = 0;
                                    m_iDueDateValue = Convert.ToInt32(grdBody.GetMandatoryValues(e.ColumnIndex, "iCreditDays"));
                                }

                                //Credit Days Should be loaded only when Head OR Truck number is Changed...
                                if (m_iLRDateCol == -1)
                                {
                                    // The row's due date is stored in m_lstDueDates, updated in
                                    // place or appended.
                                    for (iCreditDays = 0; iCreditDays < m_lstDueDates.Count; iCreditDays++)
                                    {
                                        if (m_lstDueDates[iCreditDays].ID == e.RowIndex)
                                        {
                                            m_lstDueDates[iCreditDays].Tag = GetDueDate(GetStartDateForDueDate(), m_iDueDateType, m_iDueDateValue);
                                            break;
                                        }
                                    }
                                    if (iCreditDays == m_lstDueDates.Count)
                                        m_lstDueDates.Add(new IdNamePair(e.RowIndex, GetDueDate(GetStartDateForDueDate(), m_iDueDateType, m_iDueDateValue)));
                                }
                            }
                            AccountTypes eType = AccountTypes.None; // to hold tag value
                            // The account type is read by column name, row and default 0, then
                            // cast through a byte to AccountTypes. An empty value stays None.
                            string strTmpValue = grdBody.GetMandatoryValues(grdBody.Columns[e.ColumnIndex].Name, e.RowIndex, "iAccountTypeId", 0).ToString();
                            if (!string.IsNullOrEmpty(strTmpValue))
                            {
                                eType = (AccountTypes)((byte)Convert.ToInt32(strTmpValue));
                            }
                            // The row's two accounts cannot both be receivable, credit or credit
                            // card. The second one of that kind is cleared.
                            if (eType == AccountTypes.Receivables || eType == AccountTypes.CreditCard || eType == AccountTypes.Credit)
                            {
                                //applicable only for the first account  i.e OP
                                if (m_lstBodyBookType.Count > e.RowIndex)
                                {
                                    // This indexes the book list by position and assumes entry i
                                    // belongs to row i.
                                    if ((AccountTypes)m_lstBodyBookType[e.RowIndex].Tag == AccountTypes.Receivables ||
                                        (AccountTypes)m_lstBodyBookType[e.RowIndex].Tag == AccountTypes.Credit ||
                                         (AccountTypes)m_lstBodyBookType[e.RowIndex].Tag == AccountTypes.CreditCard)
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPartyAcSameType"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                        return;
                                    }
                                }
                            }

                            //Set Corress Currency for the above party
                            if (m_iCurrencyCol > 0)
                            {
                                // The account's default currency is applied and processed through
                                // its own cell leave.
                                int iDefaultCurr = Convert.ToInt32(grdBody.GetMandatoryValues(e.ColumnIndex, "iDefaultCurrency"));
                                if (iDefaultCurr > 0)
                                {
                                    grdBody.SetCellText(e.RowIndex, m_iCurrencyCol, iDefaultCurr, true);
                                    FGrid.CellLeaveEventArgs ev = new FGrid.CellLeaveEventArgs(e.RowIndex, m_iCurrencyCol, null, "");
                                    // The nested currency leave runs before m_lstBodyCodeType is
                                    // updated below, so it sees this row's previous account type.
                                    grdBody_CellLeave(grdBody, ev);
                                }
                            }

                            //update the account type only 
                            for (iCreditDays = 0; iCreditDays < m_lstBodyCodeType.Count; iCreditDays++)
                            {
                                // The row's code type is stored after the currency leave, for use
                                // by the billwise, VAT and later leaves.
                                if (m_lstBodyCodeType[iCreditDays].ID == e.RowIndex)
                                {
                                    m_lstBodyCodeType[iCreditDays].Tag = eType;
                                    break;
                                }
                            }
                            if (iCreditDays == m_lstBodyCodeType.Count)
                                m_lstBodyCodeType.Add(new IdNamePair(e.RowIndex, eType));

                            // InvalidateBillwise gets the new account type and whether it changed,
                            // so bill references can be redone.
                            InvalidateBillwise(bIsChanged, eType, e.RowIndex);

                            // Account-dependent masters are filled only outside loading, when the
                            // voucher has masters and an AccountDepandencyMaster list.
                            if (m_bLoading || m_objVoucherSettings.Documents.VoucherMasters == null || m_objVoucherSettings.Documents.VoucherMasters.Length == 0
                                || m_objVoucherSettings.Documents.AccountDepandencyMaster == null)
                                break;
                            //Load the Automatic Master List Based on Account.
                            for (int iAccDepMaster = 0; iAccDepMaster < m_objVoucherSettings.Documents.AccountDepandencyMaster.Length; iAccDepMaster++)
                            {
                                int iMasterId = m_objVoucherSettings.Documents.AccountDepandencyMaster[iAccDepMaster].ID;
                                string iMasterField = m_objVoucherSettings.Documents.AccountDepandencyMaster[iAccDepMaster].Name;
                                if (iMasterId > 0 && !string.IsNullOrEmpty(iMasterField))
                                {
                                    //Fetch Master From Account Master
                                    string strValue = (grdBody.GetMandatoryValues(e.ColumnIndex, iMasterField)).ToString();
                                    int iMasterValue = 0;
                                    if (strValue != string.Empty)
                                        iMasterValue = Convert.ToInt32(strValue);

                                    //Assigning The Value to the Dependent LIst
                                    if (iMasterValue > 0)
                                    {
                                        // iCreditDays is reused here as the column index of the
                                        // scan.
                                        for (iCreditDays = 0; iCreditDays < grdBody.Columns.Count; iCreditDays++)
                                        {
                                            if (grdBody.Columns[iCreditDays].MasterTypeId == iMasterId)
                                            {
                                                grdBody.SetCellText(e.RowIndex, iCreditDays, iMasterValue, true);
                                                FOptionControl objMasterControl = grdBody.GetOptionControl(iCreditDays);
                                                if (objMasterControl != null && objMasterControl.SelectedID != iMasterValue)
                                                {
                                                    objMasterControl.GroupId = iMasterValue;
                                                }
                                                // This dereferences objMasterControl even when it is
                                                // null. When the control does not take the group,
                                                // the column scan stops.
                                                if (objMasterControl.GroupId != iMasterValue)
                                                    break;

                                                var arrFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                if (arrFilter.Length != 0)
                                                {
                                                    List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                    if (arrFilter[0].Tag != null)
                                                        lstMasterIds = (arrFilter[0].Tag as List<IdNamePair>);
                                                    int iNdx = 0;
                                                    for (; iNdx < lstMasterIds.Count; iNdx++)
                                                    {
                                                        if (lstMasterIds[iNdx].ID == iCreditDays)
                                                        {
                                                            lstMasterIds[iNdx].Tag = iMasterValue;
                                                            break;
                                                        }
                                                    }
                                                    if (iNdx == lstMasterIds.Count || lstMasterIds.Count == 0)
                                                        lstMasterIds.Add(new IdNamePair() { ID = iCreditDays, Tag = iMasterValue });

                                                    iNdx = 0;
                                                    for (; iNdx < m_lstColumnGroupFilter.Count; iNdx++)
                                                    {
                                                        if (m_lstColumnGroupFilter[iNdx].ID == e.RowIndex)
                                                        {
                                                            m_lstColumnGroupFilter[iNdx].Tag = lstMasterIds;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    IdNamePair objMaster = new IdNamePair();
                                                    objMaster.ID = iCreditDays;
                                                    objMaster.Tag = iMasterValue;
                                                    List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                    lstMasterIds.Add(objMaster);
                                                    m_lstColumnGroupFilter.Add(new IdNamePair() { ID = e.RowIndex, Tag = lstMasterIds });
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        ((FOptionControl)e.Control).GroupId = 0;
                                        // With no master value, the group on this leave's own
                                        // editor control is cleared first. Then the row filter
                                        // entry of the first column of that master type is zeroed,
                                        // and the scan stops after that column.
                                        for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
                                        {
                                            if (grdBody.Columns[iCol].MasterTypeId == iMasterId)
                                            {
                                                var arrFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                if (arrFilter.Length == 0)
                                                    break;
                                                List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                if (arrFilter[0].Tag != null)
                                                    lstMasterIds = (arrFilter[0].Tag as List<IdNamePair>);
                                                int iNdx = 0;
                                                for (; iNdx < lstMasterIds.Count; iNdx++)
                                                {
                                                    if (lstMasterIds[iNdx].ID == iCol)
                                                    {
                                                        lstMasterIds[iNdx].Tag = 0;
                                                        break;
                                                    }
                                                }
                                                if (iNdx == lstMasterIds.Count)
                                                    break;
                                                iNdx = 0;
                                                for (; iNdx < m_lstColumnGroupFilter.Count; iNdx++)
                                                {
                                                    if (m_lstColumnGroupFilter[iNdx].ID == e.RowIndex)
                                                    {
                                                        m_lstColumnGroupFilter[iNdx].Tag = lstMasterIds;
                                                        break;
                                                    }
                                                }

                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case VTFIELDID.BOOK:
                        {
                            // BOOK mirrors CODE: the same journal account checks and receivable
                            // pairing rule, with the roles swapped.
                            if ((m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.Journal & OTHCONSTANTS.AccountingTransactionCompareValue))
                            {
                                // BOOK applies the same journal checks as CODE, with code and book
                                // swapped.
                                if (grdBody.GetValue(e.RowIndex, m_iBookCol) == grdBody.GetValue(e.RowIndex, m_iCodeCol))
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDrCrCantBeSame"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
                                    grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                    return;
                                }
                                if (e.RowIndex > 0)
                                {
                                    //If selected value is none then transfer the previous row values to the existing items
                                    if (grdBody.GetValue(e.RowIndex, e.ColumnIndex) <= 0)
                                    {
                                        // With row 2's book empty, its code set, and book to the
                                        // right of code, the book is copied from row 1.
                                        if (m_iCodeCol < e.ColumnIndex && grdBody.GetValue(e.RowIndex, m_iCodeCol) > 0)
                                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, grdBody.GetValue(e.RowIndex - 1, e.ColumnIndex), true);
                                    }
                                    else if (m_iCodeCol < e.ColumnIndex && grdBody.GetValue(e.RowIndex, m_iCodeCol) <= 0)
                                    {
                                        grdBody.SetCellText(e.RowIndex, m_iCodeCol, grdBody.GetValue(e.RowIndex - 1, m_iCodeCol), true);
                                    }
                                }
                            }

                            AccountTypes eBook = AccountTypes.None; // to hold book type
                            string strTmpBookVal = grdBody.GetMandatoryValues(grdBody.Columns[e.ColumnIndex].Name, e.RowIndex, "iAccountTypeId", 0).ToString();
                            if (!string.IsNullOrEmpty(strTmpBookVal))
                            {
                                eBook = (AccountTypes)((byte)Convert.ToInt32(strTmpBookVal));
                            }
                            if (eBook == AccountTypes.Receivables || eBook == AccountTypes.CreditCard || eBook == AccountTypes.Credit)
                            {
                                //applicable only for the first account  i.e OP
                                if (m_lstBodyCodeType.Count > e.RowIndex)
                                {
                                    // m_lstBodyCodeType is indexed by position here, so entry i
                                    // stands for row i.
                                    if ((AccountTypes)m_lstBodyCodeType[e.RowIndex].Tag == AccountTypes.Receivables ||
                                        (AccountTypes)m_lstBodyCodeType[e.RowIndex].Tag == AccountTypes.Credit ||
                                         (AccountTypes)m_lstBodyCodeType[e.RowIndex].Tag == AccountTypes.CreditCard)
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPartyAcSameType").ToString(), "Focus9", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                                        return;
                                    }
                                }
                            }

                            int iCreditDays;
                            // The row's book type is stored, updated in place or appended, before
                            // billwise is invalidated.
                            for (iCreditDays = 0; iCreditDays < m_lstBodyBookType.Count; iCreditDays++)
                            {
                                if (m_lstBodyBookType[iCreditDays].ID == e.RowIndex)
                                {
                                    m_lstBodyBookType[iCreditDays].Tag = eBook;
                                    break;
                                }
                            }
                            if (iCreditDays == m_lstBodyBookType.Count)
                                m_lstBodyBookType.Add(new IdNamePair(e.RowIndex, eBook));

                            InvalidateBillwise(bIsChanged, eBook, e.RowIndex);
                        }
                        break;
                    case VTFIELDID.DUEDATE:
                        // The due date is stored as the cell's integer date value and pushed into
                        // every bill adjustment of the row.
                        int iAbsValue = grdBody.GetValue(e.RowIndex, e.ColumnIndex);
                        // The due date goes into m_lstDueDates first, even when the row has no
                        // bill data.
                        int iEntry = 0;
                        for (; iEntry < m_lstDueDates.Count; iEntry++)
                        {
                            if (m_lstDueDates[iEntry].ID == e.RowIndex)
                            {
                                m_lstDueDates[iEntry].Tag = iAbsValue;
                                break;
                            }
                        }
                        if (iEntry == m_lstDueDates.Count)
                            m_lstDueDates.Add(new IdNamePair(e.RowIndex, iAbsValue));

                        var arrBillwiseData = m_lstBillwiseData.Where(p => p.ID == e.RowIndex).ToArray();
                        if (arrBillwiseData.Length == 0)
                            break;

                        for (iEntry = 0; iEntry < m_lstBillwiseData.Count; iEntry++)
                        {
                            // Every BillAdjustment of the row's first non-null entry gets the new
                            // due date. The array is changed in place and stored back.
                            if (m_lstBillwiseData[iEntry].ID == e.RowIndex && m_lstBillwiseData[iEntry].Tag != null)
                            {
                                BillAdjustment[] objBillInfo = (m_lstBillwiseData[iEntry].Tag as BillAdjustment[]);
                                for (int u = 0; u < objBillInfo.Length; u++)
                                {
                                    objBillInfo[u].dDueDate = iAbsValue;
                                }
                                m_lstBillwiseData[iEntry].Tag = objBillInfo;
                                break;
                            }
                        }
                        break;
                    //Release Column
                    case VTFIELDID.RELEASE:
                        decimal dValuString = Convert.ToDecimal(grdBody[e.RowIndex, e.ColumnIndex]);
                        var arrRelease = m_lstRelease.Where(p => p.ID == e.RowIndex).ToArray();
                        if (arrRelease.Length != 0)
                        {
                            // A release cannot exceed the stock available to release. Without a
                            // release entry it is forced to 0.
                            if ((dValuString > (arrRelease[0].Tag as StockToRelease).Quantity))
                            {
                                // With 10 available and 15 entered, the release cell becomes 10.
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, (arrRelease[0].Tag as StockToRelease).Quantity, true);
                            }
                        }
                        else
                        {
                            grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                        }
                        break;
                    case VTFIELDID.RESERVE:
                        // A disabled editor means the value came from the system, so billwise is
                        // not invalidated.
                        if (!(e.Control as FTextBox).IsEnabled)
                            bIsChanged = false;
                        // The cell text is read with GetText and ToString.
                        string sCellText = grdBody.GetText(e.RowIndex, e.ColumnIndex).ToString();
                        if (!string.IsNullOrEmpty(sCellText))
                        {
                            // An amount goes on one side only. A non-zero value clears the
                            // opposite column, and negatives are made positive.
                            if (Convert.ToDecimal(sCellText) == 0)
                            {
                                // In this case, a zero clears the debit column, and a non-zero
                                // value is made positive and clears the credit column.
                                grdBody.SetCellText(e.RowIndex, m_iDebitCol, "", true);
                            }
                            else
                            {
                                if (Convert.ToDecimal(sCellText) < 0)
                                    grdBody.SetCellText(e.RowIndex, e.ColumnIndex, Math.Abs(Convert.ToDecimal(sCellText)), true);
                                grdBody.SetCellText(e.RowIndex, m_iCreditCol, "", true);
                            }
                        }
                        // Billwise is invalidated only when the row has a code type entry with a
                        // non-null Tag.
                        var arrCodeTypes = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                        if (arrCodeTypes.Length == 0)
                            break;
                        AccountTypes eCodeTypeRR = (AccountTypes)arrCodeTypes[0].Tag;
                        InvalidateBillwise(bIsChanged, eCodeTypeRR, e.RowIndex);
                        break;

                    // An amount goes on one side only. Zero clears the credit column. A non-zero
                    // value is made positive and clears the debit column.
                    case VTFIELDID.AMOUNTDR:

                        if (!(e.Control as FTextBox).IsEnabled)
                            bIsChanged = false;
                        string strDrAmt = grdBody.GetText(e.RowIndex, e.ColumnIndex).ToString();
                        if (!string.IsNullOrEmpty(strDrAmt))
                        {
                            // AMOUNTDR keeps the opposite pairing from RESERVE: zero clears
                            // credit, and non-zero clears debit.
                            if (Convert.ToDecimal(strDrAmt) == 0)
                            {
                                grdBody.SetCellText(e.RowIndex, m_iCreditCol, "", true);
                            }
                            else
                            {
                                if (Convert.ToDecimal(strDrAmt) < 0)
                                    grdBody.SetCellText(e.RowIndex, e.ColumnIndex, Math.Abs(Convert.ToDecimal(strDrAmt)), true);
                                grdBody.SetCellText(e.RowIndex, m_iDebitCol, "", true);
                            }
                        }
                        var arrCodeTypesRC = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                        if (arrCodeTypesRC.Length == 0)
                            break;
                        AccountTypes eCodeType = (AccountTypes)arrCodeTypesRC[0].Tag;
                        InvalidateBillwise(bIsChanged, eCodeType, e.RowIndex);
                        break;
                    case VTFIELDID.BATCHNO:
                        {
                            // The batch number edit is handled only on inward documents.
                            if (!m_bInwardsDoc)
                                break;
                            //Used to set flag that batch has been modified.
                            if (bIsChanged && !m_bLoading)
                            {
                                m_bBatchModified = true;
                            }
                            // The batch number edit recomputes expiry as manufacture date plus
                            // validity days only when immediate expiry calculation is on.
                            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.CalculateExpdateImmediately) != 1)
                                break;
                            int iValue = grdBody.GetValue(e.RowIndex, m_iItemCol);
                            int iBatchDays = Convert.ToInt32(Connection.CallServeRequest(ServiceType.TransactionsServer, TransMethods.GetProdAccount, iValue, ProdAccountTypes.BatchValidityDays).ReturnData);
                            // Expiry is the manufacture date column's value plus the validity
                            // days, built with the configured calendar type.
                            Date dtExpiryDate = new Date(grdBody.GetValue(e.RowIndex, m_iMfgDateCol), GlobalPref.CalType) + iBatchDays;
                            grdBody.SetCellText(e.RowIndex, m_iExpDateCol, dtExpiryDate.Value, true);
                        }
                        break;
                    case VTFIELDID.EXPIRYDATE:
                        // Expiry changes mark batches modified only for a user change on an inward
                        // document.
                        if (!m_bInwardsDoc || !bIsChanged || m_bLoading)
                            break;
                        m_bBatchModified = true;
                        break;
                    case VTFIELDID.BINSEDITOR:
                        // An unchanged bins editor value ends the case before the bin flag and bin
                        // reset below.
                        if (!bIsChanged)
                            break;
                        if (bIsChanged && !m_bLoading)
                        {
                            m_bBatchModified = true;
                            // m_iVoucherType is switched to stock journal for a moment so
                            // GetTagValue reads the source warehouse from the header. It is then
                            // restored.
                            int iVoucherType = m_iVoucherType;
                            // iToItem is this column's value, and iDestItem is the header's
                            // warehouse read while m_iVoucherType is temporarily stock journal.
                            int iToItem = grdBody.GetValue(e.RowIndex, e.ColumnIndex);
                            m_iVoucherType = (int)VOUCHERTYPE.StockJournal;
                            int iDestItem = this.GetTagValue(0, GlobalPref.Pref.InvTag, true);
                            m_iVoucherType = iVoucherType;
                            // Without bins, the issue and receipt warehouse cannot be the same.
                            if (iToItem != 0 && iToItem == iDestItem && m_iBinsCol < 0)//no bins
                            {
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgIssRcvCantBeSame"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                            }
                        }

                        if (m_iBins2Col > 0)
                        {
                            // The DontMaintainBin flag is read from this column's master.
                            bool bNoBins = Convert.ToBoolean(grdBody.GetMandatoryValues(e.ColumnIndex, Column.DontMaintainBin));
                            int g = 0;
                            // This loop has no break, so g always ends at Count and a new entry is
                            // appended even when one already exists.
                            for (; g < m_lstNoWH2Bins.Count; g++)
                            {
                                if (m_lstNoWH2Bins[g].ID == e.RowIndex)
                                {
                                    m_lstNoWH2Bins[g].Tag = bNoBins;
                                }
                            }

                            if (g == m_lstNoWH2Bins.Count)
                                m_lstNoWH2Bins.Add(new IdNamePair(e.RowIndex, bNoBins));

                            if (!m_bLoading)
                            {
                                // Outside loading, the second bins allocation for the row is
                                // dropped and its cell cleared.
                                int iBinIndex = m_lstBins2.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                       {
                                                                           return Obj.ID == e.RowIndex;
                                                                       }));

                                if (iBinIndex >= 0)
                                    m_lstBins2.RemoveAt(iBinIndex);
                                grdBody.SetCellText(e.RowIndex, m_iBins2Col, "", true);
                            }
                        }
                        break;
                    case VTFIELDID.BROWSEBILLWISE:
                        if (!bIsChanged)
                            break;
                        // The wait cursor stays on while bill data for the entered reference loads
                        // into this row.
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            TransBody objTmp = new TransBody() { sCode = Convert.ToString(grdBody.GetText(e.RowIndex, e.ColumnIndex)) };
                            // DisplayBodyData is awaited inside the using block, so the wait
                            // cursor is restored only after the bill data for the entered code has
                            // loaded into this row.
                            await DisplayBodyData(new TransBody[] { objTmp }, e.RowIndex, true, CallingDisplayFrom.Display, LinkField.Amount, 0);
                        }
                        break;
                }

                //Calculate the VAT of the row from its tax code
                if (m_objVoucherSettings.Misc.PostVAT && !m_bLoading && bIsChanged)
                {
                    // VAT posting runs only for a user change with PostVAT on. Both columns start
                    // at -1, meaning not found.
                    int iTaxCodeCol = -1;
                    int iVATCol = -1;
                    // The tax code and VAT columns are found by field name in the layout columns.
                    // The names are matched case-insensitively and case-sensitively respectively,
                    // and the scan stops once both are found.
                    for (int iLayout = 0; iLayout < m_lstLayoutColIndex.Count; iLayout++)
                    {
                        FieldProperties objLayoutField = (FieldProperties)grdBody.Columns[m_lstLayoutColIndex[iLayout]].Tag;
                        // The tax code column is matched case-insensitively by field name, and the
                        // VAT column only by the exact name "VAT".
                        if (objLayoutField.FieldName.ToLower() == "taxcode")
                            iTaxCodeCol = m_lstLayoutColIndex[iLayout];
                        if (objLayoutField.FieldName == "VAT")
                            iVATCol = m_lstLayoutColIndex[iLayout];
                        if (iTaxCodeCol > 0 && iVATCol > 0)
                            break;
                    }

                    int iTaxCode = grdBody.GetValue(e.RowIndex, iTaxCodeCol);
                    bool bTaxCodeChanged = false;
                    // Leaving the tax code with code 7 zeroes VAT. Any other changed code triggers
                    // the recalculation below.
                    if (e.ColumnIndex == iTaxCodeCol)
                    {
                        // Tax code 7 sets VAT to 0.
                        if (iTaxCode == 7)
                            grdBody.SetCellText(e.RowIndex, iVATCol, 0, true);
                        else if (bIsChanged)
                            bTaxCodeChanged = true;
                    }

                    // VAT is recalculated when credit days, debit amount, reserve, code or book is
                    // left, or when the tax code changes.
                    if (objField.FieldId == (int)VTFIELDID.CREDITDAYS || objField.FieldId == (int)VTFIELDID.AMOUNTDR || objField.FieldId == (int)VTFIELDID.RESERVE
                        || objField.FieldId == (int)VTFIELDID.CODE || objField.FieldId == (int)VTFIELDID.BOOK || bTaxCodeChanged)
                    {
                        var arrAccountType = m_lstBodyCodeType.Where(p => p.ID == e.RowIndex).ToArray();
                        AccountTypes eCodeAccType = AccountTypes.None;
                        AccountTypes eBookAccType = AccountTypes.None;
                        if (arrAccountType.Length != 0)
                            eCodeAccType = (AccountTypes)arrAccountType[0].Tag;
                        arrAccountType = m_lstBodyBookType.Where(p => p.ID == e.RowIndex).ToArray();
                        if (arrAccountType.Length != 0)
                            eBookAccType = (AccountTypes)arrAccountType[0].Tag;

                        // Rows posting to a receivable, credit or credit card account get no VAT.
                        bool bApplyVAT = true;
                        if (eCodeAccType == AccountTypes.Receivables || eCodeAccType == AccountTypes.CreditCard || eCodeAccType == AccountTypes.Credit)
                            bApplyVAT = false;
                        if (eBookAccType == AccountTypes.Receivables || eBookAccType == AccountTypes.CreditCard || eBookAccType == AccountTypes.Credit)
                            bApplyVAT = false;

                        if (bApplyVAT)
                        {
                            int iAmountCol = -1;
                            // The amount comes from this column for the amount-like fields.
                            // Otherwise it comes from the amount column, else the non-empty debit,
                            // else the non-empty credit.
                            if (objField.FieldId == (int)VTFIELDID.CREDITDAYS || objField.FieldId == (int)VTFIELDID.AMOUNTDR || objField.FieldId == (int)VTFIELDID.RESERVE)
                                iAmountCol = e.ColumnIndex;
                            else if (m_iAmountCol > 0)
                                iAmountCol = m_iAmountCol;
                            else if (m_iDebitCol > 0 && Convert.ToString(grdBody.GetText(e.RowIndex, m_iDebitCol)) != "")
                                iAmountCol = m_iDebitCol;
                            else if (m_iCreditCol > 0 && Convert.ToString(grdBody.GetText(e.RowIndex, m_iCreditCol)) != "")
                                iAmountCol = m_iCreditCol;

                            // An empty amount cell converts to 0, which gives 0 VAT.
                            decimal dAmount = Convert.ToDecimal(grdBody.GetText(e.RowIndex, iAmountCol));
                            decimal dVATPerc = 0;
                            // Tax codes 24 to 27 use 5% and the others use the voucher rate. When
                            // VAT does not apply, the rate is 0.
                            if (IsVatApplicable(e.RowIndex))
                                dVATPerc = (iTaxCode >= 24 && iTaxCode <= 27) ? 5 : m_dVATPerc;

                            switch (iTaxCode)
                            {
                                case 1:
                                case 18:
                                case 19:
                                case 24:
                                case 25:
                                case 26:
                                case 27:
                                    // These codes treat the amount as VAT-inclusive. At 5%, 105
                                    // holds 105 × 5 / 105 = 5 VAT.
                                    grdBody.SetCellText(e.RowIndex, iVATCol, dAmount * dVATPerc / (100 + dVATPerc), true);
                                    // Codes 1, 18, 19 and 24 to 27 take VAT out of the amount.
                                    break;
                                // Codes not listed here leave the VAT cell untouched.
                                case 8:
                                    // Code 8 adds VAT on top. At 5%, 100 carries 5.
                                    grdBody.SetCellText(e.RowIndex, iVATCol, dAmount * dVATPerc / 100, true);
                                    break;
                            }
                        }
                        else
                        {
                            // A row on a receivable, credit or credit card account gets 0 VAT.
                            grdBody.SetCellText(e.RowIndex, iVATCol, 0, true);
                        }
                    }
                }

                if (!m_bLoading && objField.MasterTypeId > 0 && bIsChanged && e.RowIndex >= 0)
                {
                    // Any changed master column outside loading has its link values rechecked in
                    // the OnlyName format.
                    CheckForLinkValueChanges(objField.FieldId, e.RowIndex, (int)HelpFormat.OnlyName);
                }

                // On saved inward rows, a change to master type 1006 is reverted to the previous
                // value.
                if (m_objTrans.Header.Flags.Editing && !m_bLoading && m_bInwardsDoc && objField.MasterTypeId == 1006 && bIsChanged && Convert.ToInt32(grdBody[e.RowIndex, 0]) > 0)
                {
                    FMessageBox.Show("Allocation status cannot be modified.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Only rows with a body id above 0 in column 0 are protected, and the cell is
                    // rewritten with m_iPrevCellValue.
                    grdBody.SetCellText(e.RowIndex, e.ColumnIndex, m_iPrevCellValue, true);
                }

                // A changed inventory tag (warehouse) invalidates the row's bins and outward
                // batches, since stock differs per location.
                if ((GlobalPref.Pref.InvTag > 0 && objField.MasterTypeId == GlobalPref.Pref.InvTag) && bIsChanged)
                {
                    // A changed warehouse tag refreshes the row's bin flag in m_lstNoWHBins and,
                    // outside loading, drops its bins, unless the field is the bins editor.
                    if (m_iBinsCol > 0 && objField.FieldId != (int)VTFIELDID.BINSEDITOR)
                    {
                        bool bNoBins = Convert.ToBoolean(grdBody.GetMandatoryValues(e.ColumnIndex, Column.DontMaintainBin));
                        int iBin = 0;
                        // This loop has no break, so an existing entry leads to a duplicate being
                        // appended.
                        for (; iBin < m_lstNoWHBins.Count; iBin++)
                        {
                            if (m_lstNoWHBins[iBin].ID == e.RowIndex)
                            {
                                m_lstNoWHBins[iBin].Tag = bNoBins;
                            }
                        }

                        if (iBin == m_lstNoWHBins.Count)
                            m_lstNoWHBins.Add(new IdNamePair(e.RowIndex, bNoBins));
                        if (!m_bLoading)
                        {
                            int iBinIndex = m_lstBins.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                   {
                                                                       return Obj.ID == e.RowIndex;
                                                                   }));

                            if (iBinIndex >= 0)
                                m_lstBins.RemoveAt(iBinIndex);
                            grdBody.SetCellText(e.RowIndex, m_iBinsCol, "", true);
                        }
                    }
                    // Outward documents lose their batch allocation. Inward documents keep the
                    // typed batch but still mark batches modified.
                    if (m_iBatchCol > 0 && !m_bLoading)
                    {
                        if (!m_bInwardsDoc)
                        {
                            int iBatchIndex = m_lstInvBatches.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                                                   {
                                                                       return Obj.ID == e.RowIndex;
                                                                   }));
                            if (iBatchIndex >= 0)
                                m_lstInvBatches.RemoveAt(iBatchIndex);
                            grdBody.SetCellText(e.RowIndex, m_iBatchCol, "", true);
                        }
                        if (bIsChanged)
                        {
                            m_bBatchModified = true;
                        }
                    }
                }
                else if ((GlobalPref.Pref.InvTag > 0 && objField.MasterTypeId == GlobalPref.Pref.InvTag && m_iRMACol > 0) && bIsChanged && !m_bLoading)
                {
                    int iIndex = m_lstRMANos.FindIndex(new Predicate<IdNamePair>(delegate(IdNamePair Obj)
                                           {
                                               return Obj.ID == e.RowIndex;
                                           }));
                    if (iIndex >= 0)
                        m_lstRMANos.RemoveAt(iIndex);
                    grdBody.SetCellText(e.RowIndex, m_iRMACol, "", true);
                }

                //Fixed asset tag given in body then load currency

                if ((GlobalPref.Pref.FATag > 0 && objField.MasterTypeId == GlobalPref.Pref.FATag) && bIsChanged && !m_bLoading && m_iCurrencyCol > 0)
                {
                    // A changed fixed asset tag loads the asset's currency into the row. It needs
                    // a non-empty iCurrencyId and a non-null currency cell.
                    var objCurrId = grdBody.GetMandatoryValues(e.ColumnIndex, "iCurrencyId");
                    if (objCurrId != null && objCurrId.ToString() != "" && (object)grdBody[e.RowIndex, m_iCurrencyCol] != null)
                    {
                        int iCurrId = Convert.ToInt32(objCurrId);
                        grdBody.SetCellText(e.RowIndex, m_iCurrencyCol, iCurrId, true);
                        grdBody_CellLeave(grdBody, new FGrid.CellLeaveEventArgs(grdBody.CurrentRowIndex, m_iCurrencyCol, null, ""));
                    }
                }
                // Price book handling needs an item column, a rate column and a user change of the
                // price book tag column.
                if ((m_iPricebookTag > 0 && m_iItemCol > 0 && objField.MasterTypeId == m_iPricebookTag && !m_bLoading) && bIsChanged && m_iRateCol > 0)
                {

                    // Rates preloaded from price lists ("purrt" or "salrt") depend on the price
                    // book tag. After confirmation the rate and gross are recalculated. Cancel
                    // restores the last master id.
                    if ((grdBody.Columns[m_iRateCol].Tag as FieldProperties).Preload.Contains("purrt") || (grdBody.Columns[m_iRateCol].Tag as FieldProperties).Preload.Contains("salrt"))
                    {
                        if (grdBody.GetValue(e.RowIndex, m_iItemCol) > 0)
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgChangingPricebookTag"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                            {
                                //recalc rate
                                decimal dblValue = EvaluateBodyFormula((grdBody.Columns[m_iRateCol].Tag as FieldProperties).Preload, e.RowIndex);
                                // The confirmed rate is the preload formula evaluated again for
                                // this row.
                                grdBody.SetCellText(e.RowIndex, m_iRateCol, dblValue.ToString(), true);
                                if (m_iGrossCol > 0)
                                {
                                    decimal dQty = Convert.ToDecimal(grdBody.GetText(e.RowIndex, m_iQtyCol));
                                    // Gross is quantity times the new rate, with no RoundOff, and
                                    // totals are refreshed.
                                    grdBody.SetCellText(e.RowIndex, m_iGrossCol, dQty * dblValue, true);
                                    grdBody.RefreshTotals();
                                }
                            }
                            else
                            {
                                //reset to the previous value
                                grdBody.SetCellText(e.RowIndex, e.ColumnIndex, m_iLastBodyMasterId, true);
                            }
                    }

                }

                #region Set Quantity

                // Editing the set count scales every set row's quantity by new/old. From 2 sets to
                // 3, a member's 4 becomes 6. A non-header row is forced to 0 and a zero header to
                // 1.
                if (e.ColumnIndex == m_iSetQtyCol)
                {
                    if (m_objPrevCellValue != null)
                    {
                        if (string.IsNullOrEmpty(m_objPrevCellValue.ToString()))
                            m_objPrevCellValue = "0";
                    }
                    else
                        m_objPrevCellValue = "0";

                    if (objData != null)
                    {
                        if (string.IsNullOrEmpty(objData.ToString()))
                            objData = "0";
                    }
                    else
                        objData = "0";

                    // Both values are whole set counts, read with Convert.ToInt32.
                    int iPreviousValue = Convert.ToInt32(m_objPrevCellValue);
                    int iNewValue = Convert.ToInt32(objData);

                    int iSetId = 0;

                    // When the row belongs to no set, arrSetId stays empty and iSetId stays 0.
                    var arrSetId = m_lstSetIds.Where(p => p.ID == e.RowIndex).ToArray();

                    if (arrSetId.Length != 0)
                    {
                        // The Tag is cast to int, which matches the item ids the ITEM case stores.
                        iSetId = (int)arrSetId[0].Tag;
                    }
                    //If already set row is assigned value
                    if (iSetId != 0)
                    {
                        arrSetId = m_lstSetIds.Where(p => (int)(p.Tag) == iSetId).ToArray();
                    }
                    //If new zero row is changed then make it as 1
                    if (iNewValue == 0 && arrSetId[0].ID == e.RowIndex)
                    {
                        iNewValue = 1;
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 1, true);
                    }
                    //If No of sets reduced then reduce/increase other rows
                    else if (arrSetId[0].ID != e.RowIndex)
                    {
                        iNewValue = 0;
                        grdBody.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                    }

                    // Scaling starts at k = 0, so the header scales too. Going from 1 set to 2
                    // turns a header quantity of 1 into 2 and a member's 4 into 8.
                    if (iPreviousValue != 0 && arrSetId[0].ID == e.RowIndex)
                    {
                        for (int k = 0; k < arrSetId.Length; k++)
                        {
                            // Quantity is divided by the old count and multiplied by the new one
                            // in decimal arithmetic, and gross below is recomputed without
                            // RoundOff.
                            grdBody.SetCellText(arrSetId[k].ID, m_iQtyCol, (Convert.ToDecimal(grdBody[(arrSetId[k].ID), m_iQtyCol]) / (iPreviousValue) * (iNewValue)), true);

                            if (m_iRateCol != -1 && m_iGrossCol != -1)
                            {
                                grdBody.SetCellText(arrSetId[k].ID, m_iGrossCol, Convert.ToDecimal(grdBody.GetText(arrSetId[k].ID, m_iQtyCol)) * Convert.ToDecimal(grdBody.GetText(arrSetId[k].ID, m_iRateCol)), true);
                            }
                        }
                    }
                }
                #endregion Set Quantity


                #region Dependent Masters
                // While loading, dependent masters are filled from the chosen master. The old
                // value is put back when the picker does not accept the new one. The nested leave
                // carries on down the dependency chain.
                if (m_bLoading && objField.MasterTypeId > (int)VOUCHERFIELDTYPE.Account)
                {
                    // Dependent masters apply only to fields whose id carries the QuickOrDefMaster
                    // or Default bit.
                    if ((objField.FieldId & (int)VOUCHERTYPE.QuickOrDefMaster) > 0 || (objField.FieldId & (int)VOUCHERTYPE.Default) > 0)
                    {
                        if (m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length != 0)
                        {
                            // Only the dependency list of VoucherMasters[0] is used.
                            for (int i = 0; i < m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster.Length; i++)
                            {
                                // In ArrDependentMaster, Tag is the source master type, ID is the
                                // dependent master type, and Name is the field read from the
                                // source.
                                if ((int)m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].Tag == objField.MasterTypeId && m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].ID > 0)
                                {
                                    string strValue = grdBody.GetMandatoryValues(e.ColumnIndex, m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].Name).ToString();
                                    int iValue = 0;
                                    if (strValue != string.Empty)
                                        iValue = Convert.ToInt32(strValue);

                                    if (iValue > 0)
                                    {
                                        for (int j = 0; j < grdBody.Columns.Count; j++)
                                        {
                                            if (grdBody.Columns[j].MasterTypeId == m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].ID)
                                            {


                                                // The old value is kept so it can be put back if the
                                                // picker rejects the new one.
                                                int iOldValue = grdBody.GetValue(e.RowIndex, j);

                                                grdBody.SetCellText(e.RowIndex, j, iValue, true);
                                                FOptionControl objMasterControl = grdBody.GetOptionControl(j);
                                                if (objMasterControl != null && objMasterControl.SelectedID != iValue)
                                                {
                                                    grdBody.SetCellText(e.RowIndex, j, iOldValue, true);
                                                    objMasterControl.GroupId = iValue;
                                                }
                                                //for Order Dispatch Item Preload to load the first list controls based on Item Group.
                                                if (grdBody.Columns[j].MasterTypeId == 2) //Item Master
                                                {
                                                    // A dependent item master (type 2) also stores the
                                                    // value in m_iItemPreload.
                                                    m_iItemPreload = iValue;
                                                }
                                                // The row filter is recorded only when the control's
                                                // GroupId took the value.
                                                if (objMasterControl.GroupId == iValue)
                                                {
                                                    var iGroupFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                    if (iGroupFilter.Length != 0)
                                                    {
                                                        List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                        if (iGroupFilter[0].Tag != null)
                                                            lstMasterIds = (iGroupFilter[0].Tag as List<IdNamePair>);

                                                        int kCnt = 0;
                                                        for (; kCnt < lstMasterIds.Count; kCnt++)
                                                        {
                                                            if (lstMasterIds[kCnt].ID == j)
                                                            {
                                                                lstMasterIds[kCnt].Tag = iValue;
                                                                break;
                                                            }

                                                        }
                                                        if (kCnt == lstMasterIds.Count || lstMasterIds.Count == 0)
                                                            lstMasterIds.Add(new IdNamePair() { ID = j, Tag = iValue });

                                                        kCnt = 0;
                                                        for (; kCnt < m_lstColumnGroupFilter.Count; kCnt++)
                                                        {
                                                            if (m_lstColumnGroupFilter[kCnt].ID == e.RowIndex)
                                                            {
                                                                m_lstColumnGroupFilter[kCnt].Tag = lstMasterIds;
                                                                break;
                                                            }

                                                        }
                                                    }
                                                    else
                                                    {
                                                        IdNamePair objMaster = new IdNamePair();
                                                        objMaster.ID = j;
                                                        objMaster.Tag = iValue;
                                                        List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                        lstMasterIds.Add(objMaster);
                                                        m_lstColumnGroupFilter.Add(new IdNamePair() { ID = e.RowIndex, Tag = lstMasterIds });

                                                    }
                                                }
                                                FGrid.CellLeaveEventArgs ev3 = new FGrid.CellLeaveEventArgs(e.RowIndex, j, null, "");
                                                // The nested leave, still in loading mode, walks
                                                // further down the dependency chain. The scan stops
                                                // after the first matching column.
                                                grdBody_CellLeave(grdBody, ev3);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Dependent Masters On Sale and Purchase

                // The same dependent master fill for a user change. A value of 0 clears the group
                // on this control and in the row filter.
                if (!m_bLoading && bIsChanged && objField.MasterTypeId > (int)VOUCHERFIELDTYPE.Account)
                {
                    // User changes fill dependent masters the same way as loading, without
                    // restoring the old value.
                    if ((objField.FieldId & (int)VOUCHERTYPE.QuickOrDefMaster) > 0 || (objField.FieldId & (int)VOUCHERTYPE.Default) > 0)
                    {
                        if (m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length != 0)
                        {
                            for (int i = 0; i < m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster.Length; i++)
                            {
                                if ((int)m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].Tag == objField.MasterTypeId && m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].ID > 0)
                                {
                                    string strValue = grdBody.GetMandatoryValues(e.ColumnIndex, m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].Name).ToString();
                                    int iValue = 0;
                                    if (strValue != string.Empty)
                                        iValue = Convert.ToInt32(strValue);

                                    if (iValue > 0)
                                    {
                                        for (int j = 0; j < grdBody.Columns.Count; j++)
                                        {
                                            if (grdBody.Columns[j].MasterTypeId == m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].ID)
                                            {
                                                // The new value stays in the cell even when the
                                                // control's selection differs.
                                                grdBody.SetCellText(e.RowIndex, j, iValue, true);
                                                FOptionControl objMasterControl = grdBody.GetOptionControl(j);
                                                if (objMasterControl != null && objMasterControl.SelectedID != iValue)
                                                {
                                                    objMasterControl.GroupId = iValue;
                                                }
                                                if (objMasterControl.GroupId == iValue)
                                                {
                                                    var iGroupFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                    if (iGroupFilter.Length != 0)
                                                    {
                                                        List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                        if (iGroupFilter[0].Tag != null)
                                                            lstMasterIds = (iGroupFilter[0].Tag as List<IdNamePair>);

                                                        int kCnt = 0;
                                                        for (; kCnt < lstMasterIds.Count; kCnt++)
                                                        {
                                                            if (lstMasterIds[kCnt].ID == j)
                                                            {
                                                                lstMasterIds[kCnt].Tag = iValue;
                                                                break;
                                                            }

                                                        }
                                                        if (kCnt == lstMasterIds.Count || lstMasterIds.Count == 0)
                                                            lstMasterIds.Add(new IdNamePair() { ID = j, Tag = iValue });

                                                        kCnt = 0;
                                                        for (; kCnt < m_lstColumnGroupFilter.Count; kCnt++)
                                                        {
                                                            if (m_lstColumnGroupFilter[kCnt].ID == e.RowIndex)
                                                            {
                                                                m_lstColumnGroupFilter[kCnt].Tag = lstMasterIds;
                                                                break;
                                                            }

                                                        }
                                                    }
                                                    else
                                                    {
                                                        IdNamePair objMaster = new IdNamePair();
                                                        objMaster.ID = j;
                                                        objMaster.Tag = iValue;
                                                        List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                        lstMasterIds.Add(objMaster);
                                                        m_lstColumnGroupFilter.Add(new IdNamePair() { ID = e.RowIndex, Tag = lstMasterIds });

                                                    }
                                                }
                                                FGrid.CellLeaveEventArgs ev3 = new FGrid.CellLeaveEventArgs(e.RowIndex, j, null, "");
                                                grdBody_CellLeave(grdBody, ev3);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ((FOptionControl)e.Control).GroupId = 0;
                                        // With no value, this leave's own editor group is cleared,
                                        // and the row filter entry for the first dependent column
                                        // is zeroed.
                                        for (int iCol = 0; iCol < grdBody.Columns.Count; iCol++)
                                        {
                                            if (grdBody.Columns[iCol].MasterTypeId == m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster[i].ID)
                                            {
                                                var arrFilter = m_lstColumnGroupFilter.Where(p => p.ID == e.RowIndex && p.Tag != null).ToArray();
                                                if (arrFilter.Length == 0)
                                                    break;
                                                List<IdNamePair> lstMasterIds = new List<IdNamePair>();
                                                if (arrFilter[0].Tag != null)
                                                    lstMasterIds = (arrFilter[0].Tag as List<IdNamePair>);
                                                int iNdx = 0;
                                                for (; iNdx < lstMasterIds.Count; iNdx++)
                                                {
                                                    if (lstMasterIds[iNdx].ID == iCol)
                                                    {
                                                        lstMasterIds[iNdx].Tag = 0;
                                                        break;
                                                    }
                                                }
                                                if (iNdx == lstMasterIds.Count)
                                                    break;
                                                iNdx = 0;
                                                for (; iNdx < m_lstColumnGroupFilter.Count; iNdx++)
                                                {
                                                    if (m_lstColumnGroupFilter[iNdx].ID == e.RowIndex)
                                                    {
                                                        m_lstColumnGroupFilter[iNdx].Tag = lstMasterIds;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                }

                #endregion Dependent Masters On Sale and Purchase

                // The master id is kept so a cancelled price book change can be restored.
                if (objField.MasterTypeId > 0)
                {
                    // m_iLastBodyMasterId is updated after the price book step, so a cancelled
                    // change leaves the restored id here.
                    m_iLastBodyMasterId = grdBody.GetValue(e.RowIndex, e.ColumnIndex);
                }

                //If the value is changed from whatever to zero recalculate the totals...
                if (!m_bExplicitlyDeleting && IsRowValid(e.RowIndex) && (objField.DataTypeId == (int)DataType.Number || objField.FieldId == (int)VTFIELDID.BATCH ||
                    objField.FieldId == (int)VTFIELDID.UNIT || e.ColumnIndex == grdBody.Columns.Count - 1) && bIsChanged && !m_bLoading)
                    SetSummaryInfo(0, e.RowIndex, false);

                // Schemes run only when the flag still holds and the field is rate or quantity,
                // and the await completes the scheme before the stock check.
                if (bValidatedData && m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme &&
                    (objField.FieldId == (int)VTFIELDID.RATE || objField.FieldId == (int)VTFIELDID.QUANTITY))
                {
                    await ApplyScheme(e.RowIndex);
                }
                // Outward quantity edits ask the server whether stock would go negative, only as a
                // warning.
                if (objField.FieldId == (int)VTFIELDID.QUANTITY && !FConvert.IsItInwardVoucher(m_iVoucherType) && Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.ShowWarningAboutNegativeBalanceDuringSales) > 0 && !m_bLoading)
                {
                    // The server is asked only when inventory is updated, or for a delivery
                    // voucher with the delivery planning preference.
                    if (m_objTrans.Header.Flags.UpdateInv || (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, (int)Prefs.ShowWarningAboutNegativeBalanceDeliveryPlanning) > 0 && (m_iVoucherType & OTHCONSTANTS.AccountingTransactionCompareValue) == (OTHCONSTANTS.Delivery & OTHCONSTANTS.AccountingTransactionCompareValue)))
                    {
                        // QuantityLeftBalanceNegative receives the whole m_objTrans and the row
                        // index, and its result is cast to bool.
                        bool bQtyLeft = (bool)GlobalPref.CallServeRequest(TransMethods.QuantityLeftBalanceNegative, m_objTrans, e.RowIndex).ReturnData;
                        if (!bQtyLeft)
                        {
                            // The quantity is kept after the warning.
                            FMessageBox.Show("This transaction will make stock negative.");
                        }
                    }
                }

                // IsFieldInRule screens all voucher rules first, so a field named in no rule skips
                // the filtering below.
                if (bIsChanged && m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length != 0
                    && IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, objField.FieldId))
                {
                    // Leave rules are chosen by edit or new mode. A document with a header id uses
                    // edit rules only, then only the rules that name this field.
                    Rules[] arrRules = null;
                    // Only active leave rules are kept: edit rules while editing, new-record rules
                    // otherwise.
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => (p.onLeave == true) && p.Edit == true && p.IsRuleActive).ToArray();

                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => (p.onLeave == true) && p.NewRecord && p.IsRuleActive).ToArray();

                    // A document with a header id above 0 keeps only edit rules, even for
                    // new-record rules that were selected.
                    if (m_objTrans.Header.HeaderId > 0) //if it is a preloaded value
                        arrRules = arrRules.Where(p => p.Edit == true).ToArray();

                    List<Rules> lstRules = new List<Rules>();
                    for (int i = 0; i < arrRules.Length; i++)
                    {
                        // Each rule is checked alone, so only rules that name this field are
                        // applied.
                        if (IsFieldInRule(new Rules[] { arrRules[i] }, objField.FieldId))
                        {
                            lstRules.Add(arrRules[i]);
                        }
                    }
                    if (lstRules.Count > 0)
                    {
                        // ApplyRule gets the cell text as read at the start, or "0" after the set
                        // normalisation.
                        ApplyRule(lstRules.ToArray(), objData.ToString(), false, false, e.RowIndex, false);
                    }
                }

                //Set Body .Info Values if available so that load panel should be independent
                if (!m_bLoading && m_arrVWInfoPanel != null)
                {
                    // Info panel values are refreshed outside loading whenever m_arrVWInfoPanel
                    // exists.
                    SetInfoPanelValues(objField.FieldId, e.RowIndex);
                }
                // An OnFieldLeave module that handles the field ends with a synthetic Tab to move
                // on.
                if (m_bExternalModules && !m_bLoading && bIsChanged && objField.ExternalModules != null && objField.ExternalModules.Length > 0 && objField.ExternalModules.Where(p => (p.OnEvent == (int)FieldExternalModuleEvents.OnFieldLeave)).ToArray().Length != 0)
                {
                    // The leave module runs only for a user change outside loading, with external
                    // modules enabled.
                    if (CallExternalModuleOnField(FieldExternalModuleEvents.OnFieldLeave, objField.FieldId, objField.FieldName, e.RowIndex))
                    {
                        await ProcessAfterExternalModule(false, false);
                        //now simulate a tab to move to the next cell.
                        grdBody.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(grdBody), 0, Key.Tab) { RoutedEvent = Keyboard.PreviewKeyDownEvent });
                    }
                }
                // Both locals are cleared only on a normal finish. Early returns leave them as
                // they were.
                objField = null;
                objData = null;
            }
            catch (Exception ex)
            {
                // General.TraceError receives only ex.Message, and cell writes made before the
                // failure remain in the grid.
                General.TraceError(ex.Message);
            }
        }
    }
}
