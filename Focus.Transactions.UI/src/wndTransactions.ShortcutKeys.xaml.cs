/*
 * Handles keyboard shortcuts for the transaction entry screen in one async KeyDown handler. Each
 * key combination is sent to a screen action, such as closing with a draft auto-save,
 * external-module hooks, alternate-item lookups, zoom, save, print, row editing, bill adjustment
 * or voucher linking. Dispatch runs through two separate if/else chains. The first covers Escape,
 * Alt plus a function key and the unmodified F4, F8, F9, F11 and F12 keys; the second covers zoom
 * and the Control, Alt+Control and Control+Shift combinations. A key that passes through the first
 * chain without returning is then tested against the second. Most branches work on the grid
 * grdBody, the transaction m_objTrans and the dirty flag m_bDirty, and row-editing branches call
 * SetSummaryInfo afterwards.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq;

using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Security;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using Focus.MRP.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region ShortCutKeys

        /// <summary>
        /// Being async void, each awaited branch lets the key event finish before its awaited work
        /// completes, so e.Handled is set before the first await wherever it matters to routing.
        /// </summary>
        private async void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports the key as Key.System and puts the real key in
            // SystemKey. Because of this, k is used to detect Alt plus a function key, while most
            // later tests read e.Key directly.
            Key k = e.Key == Key.System ? e.SystemKey : e.Key;
            // F3 is marked handled on every press, with or without modifiers, so it never reaches
            // any later default handling.
            if (k == Key.F3)
                e.Handled = true;

            if (e.Key == Key.Escape)
            {
                // Unsaved changes on a draft voucher are auto-saved without a prompt. A non-draft
                // voucher asks for confirmation, and Cancel keeps the screen open.
                if (m_bDirty)
                {
                    if (m_objTrans.Header.Flags.Draft)
                    {
                        // The save works on a clone, so filtering rows and post-processing never
                        // touch the transaction still shown on screen.
                        Transaction tempTr = (Transaction)GlobalPref.CloneObject(m_objTrans);
                        for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                        {
                            // Each body row is rebuilt with the TransBody copy constructor, so the
                            // clone's rows are separate objects from the on-screen rows.
                            tempTr.BodyData[i] = new TransBody(m_objTrans.BodyData[i]);
                        }
                        // Only rows with a positive sales quantity are saved in the draft. For
                        // example, rows with quantities 2, 0 and 5 leave two rows.
                        tempTr.BodyData = tempTr.BodyData.Where(o => o.Sales.Quantity > 0).ToArray();

                        Transaction objTrans = FTransUtils.ProcessAfterLoading(tempTr);
                        // The draft flag is set again after ProcessAfterLoading, so the result is
                        // saved as a draft whatever that processing did to the flags.
                        objTrans.Header.Flags.Draft = true;
                        GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.None, "Auto saving...", "");
                        var output = await GlobalPref.CallServeRequestAsync(TransMethods.SaveTrnsactionData, objTrans, GlobalPref.LogId, null);

                        // The status message is cleared after the awaited save returns.
                        GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.None, "", "");
                    }
                    else if (FMessageBox.Show(GlobalPref.GetResourceValueResx("ContentChanged"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                // The ribbon's click values are updated before the screen closes, on both the
                // draft and the confirmed paths.
                rbnTrans.UpdateClickValuesForForm();
                e.Handled = true;
                this.CloseScreen(false);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Alt && (k == Key.F1 || k == Key.F2 || k == Key.F3 || k == Key.F4 || k == Key.F5 || k == Key.F6 ||
                k == Key.F7 || k == Key.F8 || k == Key.F9 || k == Key.F10 || k == Key.F11 || k == Key.F12))
            {
                // Alt plus a function key is always marked handled, but only reaches an external
                // module when m_bExternalModules is set.
                bool bExternalAppCalled = false;

                e.Handled = true;

                if (m_bExternalModules)
                {
                    // The focused field is searched in a fixed order: document number, then header
                    // fields, then footer fields, then the body grid. The first match wins, and a
                    // field id of 0 means nothing has been found yet.
                    int iInnerItemLength = 0;
                    int iHeaderFieldID = 0;
                    string strHeaderFieldName = string.Empty;
                    if (txtDocNo.IsKeyboardFocusWithin)
                    {
                        iHeaderFieldID = (int)FieldNames.DocNo;
                        strHeaderFieldName = "DocNo";
                    }
                    else
                    {
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            if (m_lstHeaderFields[i].Control.IsKeyboardFocusWithin)
                            {
                                iHeaderFieldID = m_lstHeaderFields[i].FieldId;
                                strHeaderFieldName = m_lstHeaderFields[i].FieldName;
                                break;
                            }
                        }
                        if (iHeaderFieldID == 0)
                        {
                            for (int i = 0; i < m_lstFooterFields.Count; i++)
                            {
                                if (m_lstFooterFields[i].TextControl.IsKeyboardFocusWithin)
                                {
                                    iHeaderFieldID = m_lstFooterFields[i].FieldId;
                                    strHeaderFieldName = m_lstFooterFields[i].FieldName;
                                    break;
                                }
                            }
                        }
                        if (iHeaderFieldID == 0)
                        {
                            // A grid column is used only when its index is above 0, and then the
                            // current row index is passed on as iInnerItemLength.
                            if (grdBody.CurrentColumnIndex > 0)
                            {
                                iHeaderFieldID = (grdBody.Columns[grdBody.CurrentColumnIndex].Tag as FieldProperties).FieldId;
                                strHeaderFieldName = (grdBody.Columns[grdBody.CurrentColumnIndex].Tag as FieldProperties).FieldName;
                                iInnerItemLength = grdBody.CurrentRowIndex;
                            }
                        }
                    }

                    // F1 to F12 map one-to-one onto External_1_ID to External_12_ID. For example,
                    // Alt+F5 raises External_5_ID.
                    VoucherExternalModuleEvents eType = VoucherExternalModuleEvents.External_1_ID;
                    switch (k)
                    {
                        case Key.F1: eType = VoucherExternalModuleEvents.External_1_ID; break;
                        case Key.F2: eType = VoucherExternalModuleEvents.External_2_ID; break;
                        case Key.F3: eType = VoucherExternalModuleEvents.External_3_ID; break;
                        case Key.F4: eType = VoucherExternalModuleEvents.External_4_ID; break;
                        case Key.F5: eType = VoucherExternalModuleEvents.External_5_ID; break;
                        case Key.F6: eType = VoucherExternalModuleEvents.External_6_ID; break;
                        case Key.F7: eType = VoucherExternalModuleEvents.External_7_ID; break;
                        case Key.F8: eType = VoucherExternalModuleEvents.External_8_ID; break;
                        case Key.F9: eType = VoucherExternalModuleEvents.External_9_ID; break;
                        case Key.F10: eType = VoucherExternalModuleEvents.External_10_ID; break;
                        case Key.F11: eType = VoucherExternalModuleEvents.External_11_ID; break;
                        case Key.F12: eType = VoucherExternalModuleEvents.External_12_ID; break;
                    }

                    e.Handled = true;
                    // The screen is filled before the module is called, and
                    // ProcessAfterExternalModule runs only when CallExternalModule returns true.
                    FillData(true, false, -1, true);
                    FillFinal(true);

                    // To Check if the External Delegate is Called
                    bExternalAppCalled = CallExternalModule(eType, iHeaderFieldID, strHeaderFieldName, iInnerItemLength) == true;
                    if (bExternalAppCalled)
                    {
                        await ProcessAfterExternalModule();
                    }
                    // The body is marked dirty after every external call attempt, whether or not a
                    // module ran.
                    m_bBodyDirty = true;
                }
            }
            else if (e.Key == Key.F4 && grdBody.CurrentColumnIndex == m_iItemCol)
            {
                // F4 on the item column looks up alternates for the item in the current row, using
                // the voucher date and the row's inventory tag value.
                int iItemId = grdBody.GetValue(grdBody.CurrentRowIndex, m_iItemCol);
                if (iItemId > 0)
                {
                    var output = GlobalPref.CallServeRequest(TransMethods.GetAlternateItems, iItemId
                        , dtDate.Date
                        , GetTagValue(grdBody.CurrentRowIndex,GlobalPref.Pref.InvTag)
                        ,GlobalPref.LanguageId);

                    if(output != null && output.ReturnData != null)
                    {
                        if ((output.ReturnData as IdNamePair[]).Length > 0)
                        {
                            wndAlternateItem all = new wndAlternateItem(output.ReturnData as IdNamePair[]);
                            // When the dialog is confirmed, the chosen item is written to the
                            // cell. CellLeave is then raised by hand so that the item goes through
                            // the same handling as a typed entry.
                            if (all.ShowDialog().GetValueOrDefault() == true)
                            {
                                grdBody.SetCellText(grdBody.CurrentRowIndex, m_iItemCol, all.Item);
                                grdBody_CellLeave(grdBody, new FControls.FGrid.CellLeaveEventArgs(grdBody.CurrentRowIndex, (int)m_iItemCol, null, ""));
                            }
                        }
                        else
                        {
                            GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "No alternate defined.", "");
                            // When no alternates are found, the original item is written back and
                            // CellLeave is raised again, so the row is refreshed from the same
                            // item.
                            grdBody.SetCellText(grdBody.CurrentRowIndex, m_iItemCol, iItemId);
                            grdBody_CellLeave(grdBody, new FControls.FGrid.CellLeaveEventArgs(grdBody.CurrentRowIndex, (int)m_iItemCol, null, ""));
                        }
                    }
                    // The key is handled and the method returns only when the row has an item.
                    // With no item, control falls through to the second chain.
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.F12)
            {
                btnToggleHeader_Click(this.btnToggleHeader, null);
            }
            else if (e.Key == Key.F11)
            {
                ToggleState();
            }
            else if (e.Key == Key.F9)
            {
                RowDefinition rwd = grdScreen.RowDefinitions[4];
                // F9 switches body row 4 between a height of 64 and its MaxHeight. If the height
                // equals MaxHeight it becomes 64; any other height becomes MaxHeight.
                rwd.Height = new GridLength((rwd.Height.Value == grdScreen.RowDefinitions[4].MaxHeight) ? 64 : grdScreen.RowDefinitions[4].MaxHeight);
            }
            else if (e.Key == Key.F8 && grdBody.CurrentColumnIndex == m_iItemCol)
            {
                // Masking with 0xFF00 keeps only the high byte of the voucher type. For example,
                // 0x1234 & 0xFF00 gives 0x1200, which is compared with the current-stock type.
                if ((m_iVoucherType & 0xFF00) == (int)(TransType.TranCurrentStock)) //Current Stock
                {
                    int iItemId = grdBody.GetValue(grdBody.CurrentRowIndex, m_iItemCol);
                    if (iItemId > 0)
                    {
                        HeaderFieldProperties hfpVariant = null;
                        HeaderFieldProperties hfpQty = null;
                        HeaderFieldProperties hfpSuperSeded = null;
                        // The header fields are scanned once to pick out the location tag,
                        // superseded and required-quantity fields by their field id.
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            if (m_lstHeaderFields[i].FieldId == (int)FieldNames.LocationTag)
                            {
                                hfpVariant = m_lstHeaderFields[i];
                            }
                            else if (m_lstHeaderFields[i].FieldId == (int)FieldNames.Superseded)//Superseded
                            {
                                hfpSuperSeded = m_lstHeaderFields[i];
                            }
                            else if (m_lstHeaderFields[i].FieldId == (int)FieldNames.RequiredQty)
                            {
                                hfpQty = m_lstHeaderFields[i];
                            }
                        }

                        // The lookup assumes the LocationTag, RequiredQty and Superseded header
                        // fields all exist. If one is not configured, its variable stays null and
                        // the cast below throws. An empty or non-numeric quantity text is treated
                        // as no quantity, so F8 does nothing.
                        decimal dReqQty;
                        if (((FControls.FOptionControl)hfpVariant.Control).SelectedIdLong > 0 && decimal.TryParse(((FControls.FTextBox)hfpQty.Control).Text, out dReqQty) && dReqQty > 0)
                        {
                            int iSuppersede = 0;
                            // When the alternate stock tag allocation preference is 1, a
                            // superseded selection is required. With nothing selected, F8 returns
                            // without opening the dialog.
                            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.MRP, (int)MRPPreferences.AlternateStockTagAllocation) == 1
                                && ((FControls.FOptionControl)hfpSuperSeded.Control).SelectedID == 0)
                            {
                                return;
                            }

                            // The superseded id is passed on only under that preference; otherwise
                            // 0 is sent.
                            if (Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.MRP, (int)MRPPreferences.AlternateStockTagAllocation) == 1)
                            {
                                iSuppersede = ((FControls.FOptionControl)hfpSuperSeded.Control).SelectedID;
                            }

                            // The screen data is filled before the alternates dialog opens, and
                            // m_objTrans.BodyData is read afterwards to build the new rows.
                            FillData(true, false, -1, true);

                            var win = new wndIssuesAlternates(((FControls.FOptionControl)hfpVariant.Control).SelectedIdLong
                                , iSuppersede
                                , Convert.ToInt32(((FControls.FOptionControl)hfpVariant.Control).GetMandatoryValue("iItem")), iItemId, Convert.ToDecimal(((FControls.FTextBox)hfpQty.Control).Text)
                                , dtDate.Date
                                , GetTagValue(grdBody.CurrentRowIndex,GlobalPref.Pref.InvTag)
                                , Convert.ToInt32(((FControls.FOptionControl)hfpVariant.Control).GetMandatoryValue("iVariantId")));

                            if (win.ShowDialog().GetValueOrDefault() == true)
                            {
                                var arrAlternatesSelected = win.arrAlternatesSelected;

                                var temp = m_objTrans.BodyData.ToList();
                                // The current row is replaced by the selected alternates at the
                                // same position. For example, rows [A, B, C] with row 1 current
                                // and alternates [X, Y] become [A, X, Y, C].
                                temp.RemoveAt(grdBody.CurrentRowIndex);
                                temp.InsertRange(grdBody.CurrentRowIndex, arrAlternatesSelected);
                                for (int i = 0; i < temp.Count; i++)
                                {
                                    // Every row, not only the new ones, has its rate rounded with
                                    // the default currency settings and its quantity rounded to
                                    // DecimalsInQty. Gross is then recomputed as rate times
                                    // quantity without further rounding. For example, rate 10.456
                                    // becomes 10.46 and quantity 2.3333 becomes 2.33 at two
                                    // decimals, giving a gross of 24.3718.
                                    temp[i].Sales.OrigRate = RoundOff(temp[i].Sales.OrigRate,
                                            GlobalPref.DefaultCurrency.GeneralRoundOff,
                                            GlobalPref.DefaultCurrency.RoundingType);
                                    temp[i].Sales.Quantity = Math.Round(temp[i].Sales.Quantity, (int)GlobalPref.Pref.DecimalsInQty);
                                    temp[i].Sales.OrigGross = temp[i].Sales.OrigRate * temp[i].Sales.Quantity;
                                }

                                // The body is replaced and redisplayed only when at least one row
                                // remains.
                                if (temp.Count > 0)
                                {
                                    m_objTrans.BodyData = temp.ToArray();

                                    PrefetchMasters();

                                    // The wait cursor stays for the whole awaited redisplay and is
                                    // restored when the using block ends.
                                    using (OverrideCursor objOverrideCursor = new OverrideCursor(Cursors.Wait))
                                        await DisplayBodyData(temp.ToArray(), 0, true, CallingDisplayFrom.Display);

                                    SetSummaryInfo(0, -1);
                                    grdBody.RefreshTotals();
                                    // The rate preload and output item are taken from row 0 of the
                                    // new list.
                                    m_dRatePreload = temp[0].Sales.OrigRate;
                                    m_iOutputiItem = temp[0].Sales.Product;
                                }
                            }
                        }
                        // Every F8 press on the item column of a current-stock voucher with an
                        // item returns here, whether or not the dialog changed anything.
                        return;
                    }
                }
            }

            #region zoom
            // The second chain starts here as a separate if, so keys not returned above are tested
            // again against these Control combinations.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Multiply)
            {
                // The rotation uses the current angle and then adds 90, so presses give 0, 90, 180
                // and so on, assuming the angle starts at 0. Assigning LayoutTransform replaces
                // any zoom scale in effect.
                this.LayoutTransform = new RotateTransform(m_dAngle);
                m_dAngle = m_dAngle + 90;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.Add || e.Key == Key.OemPlus))
            {
                // The limit is checked before the increase, so zoom rises in steps of 0.05 from
                // 1.0 to 1.05, 1.10 and so on, up to about 1.5.
                if (m_dScaleX < 1.5)
                {
                    m_dScaleX = m_dScaleX + 0.05;
                    m_dSCaleY = m_dSCaleY + 0.05;
                    this.LayoutTransform = new ScaleTransform(m_dScaleX, m_dSCaleY);
                    // The slider handler is detached while the slider is set in code, so
                    // slZoom_ValueChanged does not run for this change, and is then attached
                    // again.
                    slZoom.ValueChanged -= slZoom_ValueChanged;
                    slZoom.Value = m_dSCaleY * 100;
                    slZoom.ValueChanged += slZoom_ValueChanged;
                    // The label shows the X scale as a whole percent. For example, 1.05 shows as
                    // 105%.
                    lblZoom.Content = Convert.ToInt32(m_dScaleX * 100).ToString() + "%";
                }

            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.Subtract || e.Key == Key.OemMinus))
            {
                // Zoom falls in steps of 0.05 while the scale is above 0.8, so the lowest value
                // reached is about 0.8. A new ScaleTransform replaces any rotation.
                if (m_dScaleX > 0.8)
                {
                    m_dScaleX = m_dScaleX - 0.05;
                    m_dSCaleY = m_dSCaleY - 0.05;
                    this.LayoutTransform = new ScaleTransform(m_dScaleX, m_dSCaleY);
                    slZoom.ValueChanged -= slZoom_ValueChanged;
                    slZoom.Value = m_dSCaleY * 100;
                    slZoom.ValueChanged += slZoom_ValueChanged;
                    lblZoom.Content = Convert.ToInt32(m_dScaleX * 100).ToString() + "%";
                }

            }
            #endregion zoom
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
            {
                #region LoadPendingOrders
                e.Handled = true;
                // Ctrl+L loads pending orders. If focus is on a header option control, focus moves
                // to a neighbouring field first, which commits the option's pending value before
                // the links load. With only one header field, focus is not moved.
                dtDate.RefreshDate();
                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                {
                    if (m_lstHeaderFields[i].Control.IsKeyboardFocusWithin && m_lstHeaderFields[i].Control is FControls.FOptionControl)
                    {
                        if (i != (m_lstHeaderFields.Count - 1))
                            m_lstHeaderFields[i + 1].Control.Focus();
                        else if (i > 0)
                            m_lstHeaderFields[i - 1].Control.Focus();
                        break;
                    }
                }

                await LoadPendingLinks();
                return;
                #endregion LoadPendingOrders
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.F)
            {
                #region LoadAllocated
                // Ctrl+F calls the browse button's click handler with null arguments and does not
                // set e.Handled.
                btnBrowse_Click(null, null);
                #endregion LoadAllocated
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                #region Save
                // Save runs only when the ribbon's save button is enabled. The key is handled
                // either way, so Ctrl+S never passes on.
                if (rbnTrans.IsButtonEnabled("btn_Save"))
                {
                    await SaveData(true, false);
                }
                e.Handled = true;
                #endregion Save
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.P)
            {
                // Print follows the same rule as save: it is gated on the ribbon button, and the
                // key is handled either way.
                if (rbnTrans.IsButtonEnabled("btn_Print"))
                {
                    await PrintDoc();
                }
                e.Handled = true;
                return;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.R)
            {
                // Ctrl+R spreads the value in the current numeric column over the rows in
                // proportion to each row's gross. The rate, quantity and gross columns themselves
                // are excluded.
                if (m_iGrossCol > 0 && IsFocusInGrid())
                {
                    if (grdBody.Columns[grdBody.CurrentColumnIndex].DataType == FControls.ColumnDataType.Int32 ||
                            grdBody.Columns[grdBody.CurrentColumnIndex].DataType == FControls.ColumnDataType.Decimal ||
                            grdBody.Columns[grdBody.CurrentColumnIndex].DataType == FControls.ColumnDataType.Integer ||
                            grdBody.Columns[grdBody.CurrentColumnIndex].DataType == FControls.ColumnDataType.Int64)
                    {
                        if (grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType == FControls.GridColumnType.Number &&
                            grdBody.CurrentColumnIndex != m_iRateCol && grdBody.CurrentColumnIndex != m_iQtyCol && grdBody.CurrentColumnIndex != m_iGrossCol)
                        {
                            decimal dTot = 0;
                            // While the cell is being edited, the value is read from the focused
                            // text box, so an entry not yet committed is used.
                            if (Keyboard.FocusedElement is FControls.FTextBox)
                                dTot = Convert.ToDecimal(((FControls.FTextBox)Keyboard.FocusedElement).FText);
                            else
                                dTot = Convert.ToDecimal(grdBody.GetText(grdBody.CurrentRowIndex, grdBody.CurrentColumnIndex));

                            decimal dTemp = 0;

                            decimal dTotAmt = Convert.ToDecimal(grdBody.GetTotal(m_iGrossCol));
                            int iLastIndex = grdBody.GetLastEditRowIndex();
                            if (dTot > 0 && dTotAmt > 0)
                            {
                                // Each row up to the last edited row gets total times row gross
                                // over total gross. For example, a value of 100 over grosses 30
                                // and 70 gives 30 and 70.
                                for (int i = 0; i < iLastIndex; i++)
                                {
                                    grdBody.SetCellText(i, grdBody.CurrentColumnIndex, dTot / dTotAmt * Convert.ToDecimal(grdBody.GetText(i, m_iGrossCol)));
                                    dTemp += Convert.ToDecimal(grdBody.GetText(i, grdBody.CurrentColumnIndex));

                                }
                            }

                            // Any gap between the distributed sum and the entered value goes to
                            // the last edited row. For example, if 100 over three equal grosses is
                            // stored as 33.33 each, the sum is 99.99 and the last row becomes
                            // 33.34.
                            if (dTemp != dTot)
                            {
                                decimal dDiff = dTot - dTemp;
                                dTemp = Convert.ToDecimal(grdBody.GetText(iLastIndex - 1, grdBody.CurrentColumnIndex));
                                grdBody.SetCellText(iLastIndex - 1, grdBody.CurrentColumnIndex, dTemp + dDiff);
                            }

                            // Summary information is refreshed after the column is rewritten.
                            SetSummaryInfo(0, -1);

                        }
                    }
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.G)
            {
                #region Grid Value Update
                // Ctrl+G fills the current cell's value down to the rows below it. This applies
                // only to editable, non-checkbox columns while focus is in the grid.
                if (IsFocusInGrid() &&
                    grdBody.Columns[grdBody.CurrentColumnIndex].ReadOnly == false &&
                    grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType != FControls.GridColumnType.CheckBox)
                {
                    int iLastIndex = grdBody.GetLastEditRowIndex();
                    string strValue = string.Empty;

                    #region GetCellValue

                    if (grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType == FControls.GridColumnType.Number || grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType == FControls.GridColumnType.Integer ||
                        grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType == FControls.GridColumnType.Percentage ||
                        grdBody.Columns[grdBody.CurrentColumnIndex].ColumnType == FControls.GridColumnType.Value)
                    {
                        // Number-type columns are read as decimal text, so any fractional part is
                        // carried to the other rows. An empty cell gives 0.
                        decimal dValue;
                        decimal.TryParse(Convert.ToString(grdBody.GetText(grdBody.CurrentRowIndex, grdBody.CurrentColumnIndex)), out dValue);
                        strValue = dValue.ToString();
                    }
                    else
                    {
                        strValue = grdBody.GetText(grdBody.CurrentRowIndex, grdBody.CurrentColumnIndex).ToString();
                    }

                    #endregion GetCellValue

                    // Rows from the next one up to, but not including, the last edited row index
                    // are filled. For example, current row 2 with last index 6 fills rows 3, 4 and
                    // 5.
                    for (int i = grdBody.CurrentRowIndex + 1; i < iLastIndex; i++)
                    {
                        // Each row's previous value is stored before it is overwritten, so the
                        // manually raised CellLeave can see what the cell held before.
                        m_objPrevCellValue = grdBody.GetText(i, grdBody.CurrentColumnIndex);
                        grdBody.SetCellText(i, grdBody.CurrentColumnIndex, strValue, true);

                        grdBody_CellLeave(grdBody, new FControls.FGrid.CellLeaveEventArgs(i, grdBody.CurrentColumnIndex, null, ""));
                    }
                    SetSummaryInfo(0, -1);
                }
                e.Handled = true;

                #endregion
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.N)
            {
                // Ctrl+N resets to a new voucher after confirmation if there are unsaved changes.
                // On Cancel the key is left unhandled.
                bool bRet = true;
                if (m_bDirty)
                {
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx("ContentChanged").ToString(), GlobalPref.GetResourceValueResx("Warning").ToString(),
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                        bRet = true;
                    else
                        bRet = false;
                }

                if (bRet)
                {
                    await ResetScreen(true);
                    e.Handled = true;
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Q)
            {
                #region Item Master Redirection

                // Ctrl+Q acts only on the details-of-jobs column, and only when the row has an
                // item.
                if ((grdBody.Columns[grdBody.CurrentColumnIndex].Tag as FieldProperties).FieldId == (int)FieldNames.DetailsOfJobs)
                {
                    int iItemId = grdBody.GetValue(grdBody.CurrentRowIndex, m_iItemCol);
                    if (iItemId > 0)
                    {
                        // The shared application event object is taken from the application
                        // properties, and the item id is raised through it with the
                        // OpenVoucherFromSalesReport event.
                        AppEvents EventObject = (AppEvents)System.Windows.Application.Current.Properties["EventObject"];
                        IdNamePair pair = new IdNamePair();
                        pair.ID = iItemId;
                        EventObject.OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.OpenVoucherFromSalesReport, pair));
                    }
                }
                #endregion Item Master Redirection
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) &&
                e.Key == Key.I)
            {
                #region Row Insert (duplicate)
                grdBody.DuplicateRows(grdBody.CurrentRowIndex);
                SetSummaryInfo(0, -1);
                #endregion Row Insert (duplicate)
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) &&
                e.Key == Key.C)
            {
                #region Copy
                CopyToClipboard();
                #endregion Copy
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) &&
                e.Key == Key.V)
            {
                #region Paste from Clipboard
                await PasteFromClipboard(false);
                #endregion Paste from Clipboard
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) &&
                e.Key == Key.D)
            {
                #region Copy Doc
                await CopyDocument();
                #endregion Copy Doc
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control) && e.Key == Key.D)
            {
                #region Grid - Delete Row
                if (grdBody.CurrentRowIndex >= 0)
                    grdBody.DeleteRow(grdBody.CurrentRowIndex);
                e.Handled = true;
                #endregion Grid - Delete Row
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control) && e.Key == Key.I)
            {
                #region Grid - Insert Row
                if (grdBody.CurrentRowIndex >= 0)
                    grdBody.InsertRow(grdBody.CurrentRowIndex + 1);
                e.Handled = true;
                #endregion Grid - Insert Row
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.R)
            {
                #region Cheque Return
                await RaiseChequeReturn();
                #endregion Cheque Return
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.B)
            {
                #region Barcode Print
                await PrintBarcode();
                #endregion Barcode Print
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.Z)
            {
                #region Undo Changes
                // Alt+Ctrl+Z undoes changes by reloading the voucher by its document number, after
                // confirmation when the screen is dirty.
                bool bRet = true;
                if (m_bDirty)
                {
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx("ContentChanged"),
                                             GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OKCancel,
                                             MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                        bRet = true;
                    else
                        bRet = false;
                }

                if (bRet)
                    await LoadVoucher(txtDocNo.Text);
                #endregion Undo Changes
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.S)
            {
                #region Transaction Settings
                // Alt+Ctrl+S opens the transaction settings and handles the key.
                OpenSettings();
                e.Handled = true;
                #endregion Transaction Settings
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.A)
            {
                #region Bill Adjustment
                // Bill adjustment only runs when the voucher updates finance and adjusts bills on
                // save. Row 0 decides the AR and AP tags, the debit side and the account type, so
                // nothing runs when the body has no rows.
                if (m_objVoucherSettings.Misc.UpdateFA && m_bOnSaveBillwise && m_objTrans.BodyData != null && m_objTrans.BodyData.Length > 0)
                {
                    AdjustmentBill BA = new AdjustmentBill();
                    bool bAddCode = false, bAddBook = false;
                    List<BillAdjustment> lstBillAdjust = new List<BillAdjustment>();
                    // The two bill adjustment tag preferences are each matched against the
                    // inventory tag, the finance tag or the row's own tag list, checked in that
                    // order, to decide whether row 0 carries that tag.
                    int iARTagId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Finance, (int)FinancePreferences.BillAdjustmentForThisTranTag);
                    int iAPTagId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Finance, (int)FinancePreferences.BillAdjustmentForThisTranTag3);
                    bool bARTag = false;
                    if (iARTagId == GlobalPref.Pref.InvTag && m_objTrans.BodyData[0].InvTag > 0)
                        bARTag = true;
                    else if (iARTagId == GlobalPref.Pref.FATag && m_objTrans.BodyData[0].FATag > 0)
                        bARTag = true;
                    else
                        bARTag = m_objTrans.BodyData[0].Tags.Where(o => o.ID == iARTagId).ToArray().Length > 0;

                    bool bAPTag = false;
                    if (iAPTagId == GlobalPref.Pref.InvTag && m_objTrans.BodyData[0].InvTag > 0)
                        bAPTag = true;
                    else if (iAPTagId == GlobalPref.Pref.FATag && m_objTrans.BodyData[0].FATag > 0)
                        bAPTag = true;
                    else
                        bAPTag = m_objTrans.BodyData[0].Tags.Where(o => o.ID == iAPTagId).ToArray().Length > 0;

                    bool bIsDR = false;
                    AccountTypes eTags = AccountTypes.AccountPayable;
                    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                    {
                        // A finance-suspended row is skipped when its loaded data entry, matched
                        // on head and body, has the SuspendAtFA status.
                        if (m_objTrans.BodyData[i].Flags.SuspendFA)
                        {
                            LoadedData[] arrData = m_lstLoadedData.Where(o => o.Head == m_objTrans.BodyData[i].LData.Head
                                                                            && o.Body == m_objTrans.BodyData[i].LData.Body).ToArray();
                            if (arrData.Length > 0)
                            {
                                if (arrData[0].AuthStatus == _AuthStatus.SuspendAtFA)
                                    continue;
                            }
                        }
                        // The book and code account types are read from lists indexed in step with
                        // the body rows. A row joins bill adjustment when either side is payable,
                        // receivable or other internal.
                        bAddBook = m_lstBookTypes[i] == AccountTypes.AccountPayable || m_lstBookTypes[i] == AccountTypes.AccountReceivable ||
                                                    m_lstBookTypes[i] == AccountTypes.OtherInternal;

                        // Row 0 decides the debit side and the account type passed on. Its book
                        // side is preferred, then its code side, and the type stays AccountPayable
                        // when neither side qualifies.
                        if (i == 0)
                            bIsDR = bAddBook;

                        bAddCode = m_lstCodeTypes[i] == AccountTypes.AccountPayable || m_lstCodeTypes[i] == AccountTypes.AccountReceivable ||
                                                    m_lstCodeTypes[i] == AccountTypes.OtherInternal;

                        if (i == 0)
                        {
                            if (bAddBook)
                                eTags = m_lstBookTypes[i];
                            else if (bAddCode)
                                eTags = m_lstCodeTypes[i];
                        }

                        if (bAddBook || bAddCode)
                        {
                            BillAdjustment objBill = new BillAdjustment();
                            objBill.dDueDate = m_objTrans.BodyData[i].DueDate;
                            // When the code side qualifies, the bill is booked against the row's
                            // book account with amount index 0; otherwise it goes against the code
                            // account with index 1. If both sides qualify, the code-side rule is
                            // used.
                            objBill.iAccount = bAddCode ? m_objTrans.BodyData[i].Book : m_objTrans.BodyData[i].Code;
                            objBill.iCurrencyId = m_objTrans.BodyData[i].CurrencyId;
                            objBill.mBAIDInvoiceCurrency = objBill.mBATDBillCurrency = m_objTrans.BodyData[i].OriginalAmounts[bAddCode ? 0 : 1];
                            objBill.mBATDBaseCurrency = m_objTrans.BodyData[i].Amounts[bAddCode ? 0 : 1];
                            objBill.mBAIDConversionRate = objBill.mBATDConversionRate = m_objTrans.BodyData[i].ExchangeRate;
                            objBill.mBAIDLocalConversionRate = objBill.mBATDLocalConversionRate = m_objTrans.BodyData[i].LocalExchangeRate;
                            if (m_bSalesType && m_objTrans.BodyData[i].Sales != null)
                                objBill.iProduct = m_objTrans.BodyData[i].Sales.Product;
                            // Each bill's AR and AP tag values come from the same source that
                            // matched on row 0. For a generic tag, the first matching entry in the
                            // row's tag list is used.
                            if (bARTag)
                            {
                                if (iARTagId == GlobalPref.Pref.FATag)
                                    objBill.iARTag = m_objTrans.BodyData[i].FATag;
                                else if (iARTagId == GlobalPref.Pref.InvTag)
                                    objBill.iARTag = m_objTrans.BodyData[i].InvTag;
                                else
                                    objBill.iARTag = (int)m_objTrans.BodyData[i].Tags.Where(o => o.ID == iARTagId).ToArray()[0].Tag;
                            }
                            if (bAPTag)
                            {
                                if (iAPTagId == GlobalPref.Pref.FATag)
                                    objBill.iAPTag = m_objTrans.BodyData[i].FATag;
                                else if (iAPTagId == GlobalPref.Pref.InvTag)
                                    objBill.iAPTag = m_objTrans.BodyData[i].InvTag;
                                else
                                    objBill.iAPTag = (int)m_objTrans.BodyData[i].Tags.Where(o => o.ID == iAPTagId).ToArray()[0].Tag;
                            }
                            objBill.iBodyId = m_objTrans.BodyData[i].BodyId;
                            lstBillAdjust.Add(objBill);
                        }
                    }

                    // The adjustment dialog opens only when at least one row qualified.
                    if (lstBillAdjust.Count > 0)
                    {
                        if (m_arrBillAdjusted != null)
                        {
                            for (int i = 0; i < m_arrBillAdjusted.Length; i++)
                            {
                                // Every bill adjusted earlier is flagged as belonging to the
                                // current row before being passed back in.
                                m_arrBillAdjusted[i].CurrentRow = true;
                            }
                        }

                        var trackObj = (TransactionRights)System.Windows.Application.Current.Properties["TransRights"];

                        string strNarration = string.Empty;
                        if (m_objVoucherSettings.Misc.NarrationFieldId > 0)
                        {
                            IdNamePair[] objFields = new IdNamePair[1];
                            objFields[0] = new IdNamePair();
                            // The narration field id is combined with the accounts transaction
                            // type before its value is read. An empty value leaves the narration
                            // as an empty string.
                            objFields[0].ID = m_objVoucherSettings.Misc.NarrationFieldId | (int)TransType.TranAccounts;
                            GetFieldValues(ref objFields, false, true);
                            if (objFields[0].Tag != null)
                                strNarration = Convert.ToString(objFields[0].Tag);
                        }

                        // The calling type is Advance for a cash-entry voucher and otherwise comes
                        // from the voucher settings. The party account is row 0's book when the
                        // debit side came from the book, and row 0's code otherwise.
                        BA.AdjustBill(lstBillAdjust.ToArray(), m_arrBillAdjusted, m_objTrans.Header.Flags.PostCashEntry ? CallingType.Advance : (CallingType)m_objVoucherSettings.Misc.ARAPBillAdj, (ReferenceType)m_objVoucherSettings.Misc.ARAPOptions, m_objTrans.Header.Date, m_objTrans.Header.CreatedTime, m_bSalesType,
                                    bIsDR ? m_objTrans.BodyData[0].Book : m_objTrans.BodyData[0].Code, m_objTrans.Header.HeaderId, (m_objVoucherSettings.Inventory.InventoryFlag & 0x0000001000) != 0,
                                    (lstBillAdjust[0].mBAIDInvoiceCurrency > 0), trackObj.AllowOnAccount, m_objTrans.Header.DocNo, m_objTrans.BodyData[0].FATag, (VTTYPE)(m_iVoucherType & 0xFF00), eTags, false, strNarration, "", (double)m_dGeneralRoundOff, m_iRoundingType);
                    }
                }
                e.Handled = true;
                #endregion Bill Adjustment
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.L)
            {
                #region Link Voucher
                // Ctrl+Shift+L acts only on the link-name column. It opens the voucher that the
                // column's link points to.
                if ((grdBody.Columns[grdBody.CurrentColumnIndex].Tag as FieldProperties).FieldId == (int)FieldNames.LinkName)
                {
                    int iBaseVoucher = 0;
                    // The low 16 bits of the column's master link give the base voucher type. For
                    // example, 0x00010203 & 0xFFFF gives 0x0203.
                    iBaseVoucher = (grdBody.Columns[grdBody.CurrentColumnIndex].Tag as FieldProperties).MasterLink & 0xFFFF;
                    IdNamePair[] arrLinksFiltered = m_lstLinks.Where(o => o.ID == iBaseVoucher).ToArray();
                    long iRefId = 0;
                    if (arrLinksFiltered.Length > 0)
                    {
                        DataLink[] arrDataLink = arrLinksFiltered[0].Tag as DataLink[];
                        if (arrDataLink != null)
                        {
                            // Among the link's data entries, only those with DocId 1 are kept, and
                            // the first one's reference id is used.
                            arrDataLink = arrDataLink.Where(o => o.DocId == 1).ToArray();
                            if (arrDataLink.Length > 0)
                            {
                                iRefId = arrDataLink[0].RefId;
                            }
                        }
                    }
                    if (iRefId >= 0)
                    {
                        wndVoucherPopup win = new wndVoucherPopup();
                        // The linked voucher is loaded into a popup by header id.
                        await win.LoadDocAsync(iBaseVoucher, iRefId, LoadTransactionBy.HeaderId);
                    }
                }
                e.Handled = true;
                #endregion Link Voucher
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.B)
            {
                #region Auto Allocation
                // Ctrl+Shift+B handles the key only when AutoAllocate returns true.
                e.Handled = await AutoAllocate();
                #endregion Auto Allocation
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.N)
            {
                #region Copy Prev Voucher

                // The next document number is fetched before the reset, because ResetScreen clears
                // the number shown on the screen. The prompt is shown when there are unsaved
                // changes.
                var output = GlobalPref.CallServeRequest(TransMethods.GetNextDocNo, m_iVoucherType, txtDocNo.Text);

                // The key is marked handled before the prompt, so cancelling still uses up the
                // key.
                e.Handled = true;
                if (m_bDirty && FMessageBox.Show(GlobalPref.GetResourceValueResx("ContentChanged"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                    return;
                await ResetScreen(false);
                // The fetched number is put back in place after the reset. If the server returns
                // nothing, the number set by the reset is kept.
                if (output.ReturnData != null)
                {
                    m_strOldVoucherNo = output.ReturnData as string;
                    txtDocNo.Text = m_strOldVoucherNo;
                }
                #endregion Copy Prev Voucher
            }
        }
        #endregion ShortCutKeys
    }
}
