/*
 * Loads a voucher into the transaction window, reads the status that the loader signals through
 * the header id, and then, on first use, adopts the voucher type, security rights and voucher
 * settings. After that it can turn the loaded voucher into a new bill entry, display it and enable
 * ribbon buttons according to rights. GetFieldValues fills the Tag of each requested field id with
 * the current value, taken from the header controls or else from the current body grid row.
 * SetSummaryInfo totals screen columns and footer values into the summary bar, and
 * ResetSummaryInfo zeroes the same slots. All these methods share m_objTrans, m_iVoucherType,
 * m_bSalesType, m_bToggleSummary and the grid column lists.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;

using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Export;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using Focus.Masters.UI;


using FControls;
using Focus.Synchronization.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Replaces m_objTrans with the voucher fetched by id and then updates the screen for the
        /// outcome. The current m_objTrans must be non-null on entry, because its header id is
        /// passed to the loader. Any exception is caught at the end, traced and swallowed.
        /// </summary>
        public async Task LoadVoucher(long iId, LoadTransactionBy objType, bool bBill = false)
        {

            try
            {
                // Blocks user input while the load is awaited; the catch block turns it back on if
                // the load throws.
                IsEnabled = false;
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The header id of the transaction currently on screen is sent along with the
                    // requested id and load mode.
                    m_objTrans = await General.LoadVoucherByIdAsync(m_iVoucherType,
                                     iId, objType, m_objTrans.Header.HeaderId);
                }
                IsEnabled = true;
                // The grid is rebuilt before the result is checked, so it is reinitialised even
                // when the load fails.
                ReInitializeGrid();

                // Check if voucher load failed.
                if (m_objTrans == null)
                {
                    // A null result is reported on the status bar and replaced with an empty
                    // Transaction, so the reset and later code can still dereference m_objTrans.
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), ""); // "Error loading voucher."
                    if (m_objTrans == null)
                        m_objTrans = new Transaction();
                    await ResetScreen(true, true, false);
                }
                else if (m_objTrans.Header.HeaderId == 0)
                {
                    // If HeaderId is zero (to indicate that no record is found)
                    await ResetScreen(false, true, false);
                }
                else if (m_objTrans.Header.HeaderId == -1)
                {
                    // A header id of -1 shows the read-lock warning. The screen is reset and
                    // editing is cleared afterwards, so whatever ResetScreen set for the flag is
                    // overridden.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgReadLock"), GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    await ResetScreen(true, true, false);
                    m_objTrans.Header.Flags.Editing = false;
                }
                else if (m_objTrans.Header.HeaderId == -2)
                {
                    // A header id of -2 shows the no-access warning and leaves the screen reset
                    // and out of edit mode.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoAccess"), GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    await ResetScreen(true, true, false);
                    m_objTrans.Header.Flags.Editing = false;
                }
                else if (m_objTrans.Header.HeaderId == -3)
                {
                    // A header id of -3 shows the already-loaded warning and leaves the screen
                    // reset and out of edit mode.
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAlreadyLoaded"), GlobalPref.GetResourceValueResx("ErrorLoadingVoucher"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    await ResetScreen(true, true, false);
                    m_objTrans.Header.Flags.Editing = false;
                }
                else
                {
                    // Any other header id is a real voucher; its suspended flag is remembered
                    // before anything else changes it.
                    m_bPrevSuspended = m_objTrans.Header.Flags.Suspended;
                    // Set here only when nothing is cached yet; it is overwritten unconditionally
                    // after the scheme handling below.
                    if (m_strOldVoucherNo == null)
                        m_strOldVoucherNo = m_objTrans.Header.DocNo;
                    
                    // A window opened with voucher type 0 adopts the loaded voucher's type and
                    // takes its rights from the first menu permission for that transaction type.
                    // If no permission matches, m_arrSecurityRights keeps its previous value.
                    if (m_iVoucherType == 0)
                    {
                        m_iVoucherType = m_objTrans.Header.VoucherType;
                        m_bSalesType = FConvert.IsItSales(m_iVoucherType);
                        DetailedMenuPermission[] arrPermissions = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.MenuType == (int)MenuType.Transaction && p.TypeId == m_iVoucherType).ToArray(); ;
                        if (arrPermissions.Length > 0)
                        {
                            m_arrSecurityRights = arrPermissions[0].ActionId;
                        }
                        arrPermissions = null;
                    }
                    // Voucher settings are fetched only once; later loads in the same window reuse
                    // the cached settings.
                    if (m_objVoucherSettings == null)
                    {
                        m_bSalesType = FConvert.IsItSales(m_objTrans.Header.VoucherType);
                        // The header's voucher type is used here; when m_iVoucherType was 0 it has
                        // just been set to the same value above.
                        Output Output = GlobalPref.CallServeRequest(TransMethods.GetVoucherSettings, m_objTrans.Header.VoucherType);
                        m_objVoucherSettings = Output.ReturnData as VWVoucherSettings;
                        // Billwise-on-save needs UpdateFA plus either a sales type or a base class
                        // (the type masked with BASE_CLASS) of purchase order or sales order.
                        m_bOnSaveBillwise = (m_objVoucherSettings.Misc.UpdateFA &&
                                                (m_bSalesType || (m_iVoucherType & (int)VTTYPE.BASE_CLASS) == (int)VTTYPE.PURCHASE_ORDER ||
                                                 (m_iVoucherType & (int)VTTYPE.BASE_CLASS) == (int)VTTYPE.SALES_ORDER));
                        // Starts from the global transaction-settings preference, which a
                        // voucher-level behaviour may override just below.
                        ROUNDOFF = Convert.ToBoolean(TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.TransactionSettings, 42));

                        //Check if voucher level roundoff behavior is set then bind that value        
                        if (m_objVoucherSettings != null)
                        {
                            // A behaviour of 0 keeps the preference. Otherwise behaviour minus one
                            // is converted, so 1 gives 0 and false, and 2 gives 1 and true.
                            if (m_objVoucherSettings.Misc.RoundOffBehaviour > 0)
                                ROUNDOFF = Convert.ToBoolean(m_objVoucherSettings.Misc.RoundOffBehaviour - 1);
                        }
                    }

                    // Recomputed on every load, even with cached settings, so it reflects the
                    // current m_iVoucherType and m_bSalesType.
                    if (m_objVoucherSettings != null)
                    {
                        m_bOnSaveBillwise = (m_objVoucherSettings.Misc.UpdateFA &&
                                                (m_bSalesType || (m_iVoucherType & (int)VTTYPE.BASE_CLASS) == (int)VTTYPE.PURCHASE_ORDER ||
                                                 (m_iVoucherType & (int)VTTYPE.BASE_CLASS) == (int)VTTYPE.SALES_ORDER));
                    }
                    if (m_bOnSaveBillwise)
                    {
                        // Bill adjustments are read from the first body row, so BodyData must have
                        // at least one row here.
                        m_arrBillAdjusted = m_objTrans.BodyData[0].BillwiseData;
                    }

                    // Until the window is marked loaded, only the data and settings above are set;
                    // all display and ribbon work below is skipped.
                    if (!bLoaded)
                        return;

                    // The Save Version button is enabled when the rights contain SaveVersion; it
                    // is not disabled here when they don't.
                    if (m_arrSecurityRights.Where(p => p == (int)eTransaction.SaveVersion).ToArray().Length > 0)
                    {
                        rbnTrans.EnableButton("btn_SaveVersion");
                    }
                    /* Display the versions of the voucher (if any) */
                    if (m_objTrans.Header.Versions.Length > 0)
                    {
                        // The pager gets one page per stored version plus one for the current
                        // voucher, and selects the last page. For example, 2 versions give 3 pages
                        // with page 3 selected.
                        m_lstVersion = m_objTrans.Header.Versions.ToList();
                        m_lstVersion.Sort();
                        rvPager.Visibility = System.Windows.Visibility.Visible;
                        rvPager.NoofPages = m_objTrans.Header.Versions.Length + 1;
                        rvPager.SelectedPage = m_objTrans.Header.Versions.Length + 1;
                        rvPager.StartNmuber = 1;
                    }
                    else if (!m_bLoadingFromVersion)
                    {
                        // The pager is hidden only when this load is not itself a version load, so
                        // browsing versions keeps it visible.
                        rvPager.Visibility = System.Windows.Visibility.Collapsed;
                        if (m_lstVersion != null) { m_lstVersion.Clear(); }
                    }
                    // Bill mode turns the loaded voucher into a new single-row entry. The bill
                    // amount is fetched, the header id is cleared to mark it new, only rows with
                    // Sequence 0 are kept, Book moves into Code, and the billwise, link and sales
                    // data are dropped.
                    if (bBill)
                    {
                        decimal dVoucherAmt = 0;
                        Output oPut = null;
                        // Must run before HeaderId is cleared below, because the request is keyed
                        // on the loaded voucher's id.
                        oPut = GlobalPref.CallServeRequest(TransMethods.GetBillAmountForVoucher, m_objTrans.Header.HeaderId);
                        if (oPut != null && (oPut.ReturnData) != null)
                            dVoucherAmt = Convert.ToDecimal(oPut.ReturnData);

                        // For example, a returned -1500 becomes 1500. OriginalAmounts[0] then gets
                        // -1500 when m_bNegative is set, while Amounts[1] and OrigAmount get 1500.
                        dVoucherAmt = Math.Abs(dVoucherAmt);
                        m_objTrans.Header.HeaderId = 0;
                        m_objTrans.Header.Flags.Editing = false;
                        m_objTrans.Header.VoucherType = m_iVoucherType;
                        // If no row has Sequence 0 the array becomes empty, and the next line
                        // throws into the catch block.
                        m_objTrans.BodyData = m_objTrans.BodyData.Where(p => p.Sequence == 0).ToArray();
                        m_objTrans.BodyData[0].Code = m_objTrans.BodyData[0].Book;
                        m_objTrans.BodyData[0].Book = 0;
                        m_objTrans.BodyData[0].OriginalAmounts[0] = (m_bNegative == true) ? -dVoucherAmt : dVoucherAmt;
                        m_objTrans.BodyData[0].Amounts[1] = dVoucherAmt;
                        m_objTrans.BodyData[0].OrigAmount = dVoucherAmt;
                        m_objTrans.BodyData[0].BillwiseData = null;
                        m_objTrans.BodyData[0].Links = null;
                        m_objTrans.BodyData[0].Sales = null;
                    }
                    // Masters are prefetched before schemes are restored and the transaction is
                    // displayed.
                    await PrefetchMasters();
                    if (m_objTrans.SchemeApplied != null)
                    {
                        // The scheme screen-tag preference decides which first-row tag supplies
                        // the id for restoring schemes: InvTag, FATag, or the matching entry in
                        // Tags. When nothing matches the id stays 0, and when several Tags entries
                        // match the last one wins.
                        int iInvId = 0, iScreenTag = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Schemes, (int)PreferenceSchemes.SchemeScreenTag);
                        if (iScreenTag == GlobalPref.Pref.InvTag)
                        {
                            iInvId = m_objTrans.BodyData[0].InvTag;
                        }
                        else if (iScreenTag == GlobalPref.Pref.FATag)
                        {
                            iInvId = m_objTrans.BodyData[0].FATag;
                        }
                        else
                        {
                            for (int i = 0; i < m_objTrans.BodyData[0].Tags.Length; i++)
                            {
                                if (m_objTrans.BodyData[0].Tags[i].ID == iScreenTag)
                                    iInvId = Convert.ToInt32(m_objTrans.BodyData[0].Tags[i].Tag);

                            }
                        }

                        // Applied schemes are restored only when the voucher settings enable
                        // schemes.
                        if (m_objVoucherSettings.VoucherScheme != null && m_objVoucherSettings.VoucherScheme.bEnableScheme)
                        {
                            m_Schemes.LoadTransSchemesApplied(m_objTrans.SchemeApplied, iInvId, m_objTrans.BodyData[0].Book, m_objTrans.Header.Date);
                        }
                    }
                    // Cache the old voucher number. This is required in case the doc no is changed
                    m_strOldVoucherNo = m_objTrans.Header.DocNo;

                    // Records free-quantity rows in m_lstFreeRows. iBodyRow starts at -1 and
                    // counts item rows only, so the first item row gets 0. For example, rows Item
                    // then Item(free) record ID 1.
                    for (int i = 0, iBodyRow = -1; i < m_objTrans.BodyData.Length; i++)
                    {
                        if (m_objTrans.BodyData[i].RowType == _RowType.Item)
                            iBodyRow++;
                        if (m_objTrans.BodyData[i].Flags.FreeQty && m_objTrans.BodyData[i].Sales != null)
                        {
                            // The Tag carries the scheme source and scheme body id, and the Name
                            // carries the scheme id as text.
                            int[] arrSchemeSource = { m_objTrans.BodyData[i].Sales.SchemeSource, m_objTrans.BodyData[i].Sales.SchemeBodyId };
                            m_lstFreeRows.Add(new IdNamePair { ID = iBodyRow, Name = m_objTrans.BodyData[i].Sales.SchemeId.ToString(), Tag = arrSchemeSource });
                            arrSchemeSource = null;
                        }
                    }

                    // m_bLoading stays true across display and quantity inversion and is cleared
                    // after the grid redraw.
                    m_bLoading = true;
                    await DisplayTransaction();
                    // if the quantities are negative for transactions apart from stock transfers, then we need to invert the quantities
                    if (!FConvert.IsItTransfer(m_iVoucherType) && m_objTrans.BodyData[0].Sales != null && !m_bInwardsDoc)
                    {
                        // Every row with sales data is negated. Stock journal rows with a negative
                        // quantity are flipped twice: -5 becomes 5 and then -5 again, so Quantity
                        // and AlternateQuantity end unchanged and only BaseQuantity changes sign.
                        for (int iBodyIndex = 0; iBodyIndex < m_objTrans.BodyData.Length; iBodyIndex++)
                        {
                            if (m_objTrans.BodyData[iBodyIndex].Sales != null)
                            {
                                if((m_iVoucherType & (int)VTTYPE.BASE_CLASS) == (int)VTTYPE.STOCK_JOURNAL && m_objTrans.BodyData[iBodyIndex].Sales.Quantity < 0)
                                {
                                    m_objTrans.BodyData[iBodyIndex].Sales.Quantity *= -1;
                                    m_objTrans.BodyData[iBodyIndex].Sales.AlternateQuantity *= -1;
                                }
                                m_objTrans.BodyData[iBodyIndex].Sales.Quantity *= -1;
                                m_objTrans.BodyData[iBodyIndex].Sales.BaseQuantity *= -1;
                                m_objTrans.BodyData[iBodyIndex].Sales.AlternateQuantity *= -1;                            
                            }
                        }
                    }
                    // Forces the grid to re-measure and repaint after the quantities are adjusted.
                    grdBody.UpdateLayout();
                    grdBody.InvalidateVisual();
                    m_bLoading = false;

                    /* Select the doc no on initial load ? */
                    txtDocNo.SelectAll();
                    // Authorize, Reject and Stop are each enabled by their own right only when
                    // authorization data exists and the voucher isn't write-locked. Otherwise all
                    // three are disabled, and the enabling branch never disables a button the user
                    // lacks rights for.
                    if (m_objTrans.AuthData != null && m_objTrans.AuthData.Length > 0 && !m_objTrans.Header.Flags.WriteLocked)
                    {
                        if (m_arrSecurityRights.Where(p => p == (int)eTransaction.Authorize).ToArray().Length > 0)
                        {
                            rbnTrans.EnableButton("btn_Authorize");
                        }
                        if (m_arrSecurityRights.Where(p => p == (int)eTransaction.Reject).ToArray().Length > 0)
                        {
                            rbnTrans.EnableButton("btn_Reject");
                        }
                        if (m_arrSecurityRights.Where(p => p == (int)eTransaction.Stop).ToArray().Length > 0)
                        {
                            rbnTrans.EnableButton("btn_Stop");
                        }
                    }
                    else
                    {
                        rbnTrans.DisableButton("btn_Authorize");
                        rbnTrans.DisableButton("btn_Reject");
                        rbnTrans.DisableButton("btn_Stop");
                    }
                }
            }
            catch (Exception exc)
            {
                // Re-enables the window so a failed load does not leave it locked; only the
                // exception message is traced.
                IsEnabled = true;
                General.TraceError(exc.Message);
            }
        }


        /// <summary>
        /// Whether the field is currently in the list of header fields...
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <returns></returns>
        private bool IsHeaderField(int iFieldId)
        {
            // Scanning starts at index 1, so the first entry of m_lstHeaderFields is never
            // matched.
            for (int iOuter = 1; iOuter < m_lstHeaderFields.Count; iOuter++)
                if (iFieldId == m_lstHeaderFields[iOuter].FieldId)
                    return true;
            return false;
        }

        /// <summary>
        /// Calculates the header values and stores them in a array of IdNamePair object.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        private bool GetFieldValues(ref IdNamePair[] arrFields, bool bFillAll, bool bOnlyHeader)
        {
            // Becomes false only when a header field has no value and bFillAll is false. Fields
            // found in the body grid never make it false.
            bool bSuccess = true;
            int iOuter;
            bool bHeaderField = false;

            for (int i = 0; i < arrFields.Length; i++)
            {
                bHeaderField = false;
                // The first header field that matches wins. A match is an equal id, or equal low
                // 24 bits with one id carrying 0x20000000 and the other 0x10000000. For example,
                // 0x20000005 matches 0x10000005.
                for (iOuter = 0; iOuter < m_lstHeaderFields.Count; iOuter++)
                {
                    // If the field id if the header field
                    if (arrFields[i].ID == m_lstHeaderFields[iOuter].FieldId ||
                         ((arrFields[i].ID & 0x00FFFFFF) == (m_lstHeaderFields[iOuter].FieldId & 0x00FFFFFF) &&
                        (((arrFields[i].ID & 0x20000000) > 0 && (m_lstHeaderFields[iOuter].FieldId & 0x10000000) > 0)
                        || ((arrFields[i].ID & 0x10000000) > 0 && (m_lstHeaderFields[iOuter].FieldId & 0x20000000) > 0) )))
                    {

                        // How the value is read depends on the header field's data type; each
                        // control is cast to the type expected for that data type.
                        switch ((MasterDataType)m_lstHeaderFields[iOuter].DataTypeId)
                        {
                            case MasterDataType.CheckBox:
                                arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as CheckBox).IsChecked.Value;
                                break;
                            case MasterDataType.Date:
                                arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as FDateTimePicker).Date;
                                break;
                            case MasterDataType.Time:
                                arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as FTimePickerControl).Time;
                                break;
                            case MasterDataType.LedgerFilter:
                                // An id of 0 or less counts as no selection. It is kept when
                                // bFillAll is set; otherwise the Tag is null and the method fails.
                                int iId = (m_lstHeaderFields[iOuter].Control as FOptionControl).SelectedID;

                                if (!bFillAll && iId <= 0)
                                {
                                    arrFields[i].Tag = null;
                                    bSuccess = false;
                                }
                                else
                                    arrFields[i].Tag = iId;
                                break;
                            case MasterDataType.LookUp:
                                // When nothing is selected the Tag is "0" if bFillAll is set,
                                // otherwise null, which fails the method.
                                if ((m_lstHeaderFields[iOuter].Control as FComboBox).SelectedIndex >= 0)
                                    arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as FComboBox).SelectedValue.ToString();
                                else
                                {
                                    arrFields[i].Tag = bFillAll ? (object)"0" : null;
                                    if (arrFields[i].Tag == null)
                                        bSuccess = false;
                                }
                                break;
                            case MasterDataType.Option:
                                // The same as LookUp, except that the fill-all placeholder is an
                                // empty string.
                                if ((m_lstHeaderFields[iOuter].Control as FComboBox).SelectedIndex >= 0)
                                    arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as FComboBox).SelectedValue.ToString();
                                else
                                {
                                    arrFields[i].Tag = bFillAll ? (object)string.Empty : null;
                                    if (arrFields[i].Tag == null)
                                        bSuccess = false;
                                }
                                break;
                            case MasterDataType.Parameter:                                
                                // The selected id is always stored as text and never fails the
                                // method.
                                arrFields[i].Tag = (m_lstHeaderFields[iOuter].Control as FOptionControl).SelectedID.ToString();
                                break;
                            default:
                                // Field ids 11 and 145 are parsed as decimals from the text box.
                                if (m_lstHeaderFields[iOuter].FieldId == 11)
                                {
                                    arrFields[i].Tag = Convert.ToDecimal((m_lstHeaderFields[iOuter].Control as FTextBox).FText);
                                }
                                else if (m_lstHeaderFields[iOuter].FieldId == 145)
                                {
                                    arrFields[i].Tag = Convert.ToDecimal((m_lstHeaderFields[iOuter].Control as FTextBox).FText);
                                }
                                else
                                    if ((m_lstHeaderFields[iOuter].FieldId & 0x04000000) > 0)
                                {
                                    string strVal;
                                    if (m_lstHeaderFields[iOuter].FieldBehaviour == 1)
                                        strVal = (m_lstHeaderFields[iOuter].Control as FPasswordBox).Text;
                                    else if (m_lstHeaderFields[iOuter].FieldBehaviour == 2)
                                        strVal = (m_lstHeaderFields[iOuter].Control as FOptionControl).Text;
                                    else if ((m_lstHeaderFields[iOuter].Control is FOptionControl))
                                        strVal = (m_lstHeaderFields[iOuter].Control as FOptionControl).SelectedID.ToString();
                                    else
                                        strVal = (m_lstHeaderFields[iOuter].Control as FTextBox).FText;

                                    // Blank or whitespace text keeps the raw string when bFillAll
                                    // is set; otherwise the Tag is null and the method fails.
                                    if (strVal.Trim() == "")
                                    {
                                        arrFields[i].Tag = bFillAll ? (object)strVal : null;
                                        if (arrFields[i].Tag == null)
                                            bSuccess = false;
                                    }
                                    else
                                    {
                                        arrFields[i].Tag = strVal;
                                    }
                                }
                                break;
                        }
                        // Marks the id as found and stops the header scan at the first match.
                        bHeaderField = true;
                        break;
                    }
                }

                // Fields not found in the header are read from the current grid row, unless only
                // header fields are wanted. Column 0 is skipped.
                if (!bHeaderField && !bOnlyHeader)
                {
                    int iRow = grdBody.CurrentRowIndex;
                    for (iOuter = 1; iOuter < grdBody.Columns.Count; iOuter++)
                    {
                        // IMPORTANT : In stock ledger taxes the body tag always has device ledger flag,
                        // so ignoring device ledger flag in case field id is operand.
                        if ((grdBody.Columns[iOuter].Tag as FieldProperties).DataTypeId == (int)MasterDataType.LedgerFilter)
                        {
                            // Ledger-filter columns match on the low 24 bits only, so flag bits in
                            // either id are ignored; all other columns need an exact id.
                            if ((arrFields[i].ID & 0x00FFFFFF) != ((grdBody.Columns[iOuter].Tag as FieldProperties).FieldId & 0x00FFFFFF))
                            {
                                continue;
                            }
                            // A positive id is stored. A non-positive id is stored only when
                            // bFillAll is set; otherwise the Tag is null, but the result stays
                            // true.
                            int iTemp = grdBody.GetValue(iRow, iOuter);
                            if (iTemp > 0)
                                arrFields[i].Tag = iTemp;
                            else if (bFillAll)
                                arrFields[i].Tag = iTemp;
                            else
                                arrFields[i].Tag = null;
                            bHeaderField = true;
                            break;
                        }
                        else if (arrFields[i].ID == (grdBody.Columns[iOuter].Tag as FieldProperties).FieldId)
                        {
                            // Option and NameFilter columns follow the ledger rule above, LookUp
                            // and Filter columns store the raw GetValue, and any other column
                            // stores the cell content.
                            if (grdBody.Columns[iOuter].ColumnType == GridColumnType.Option || grdBody.Columns[iOuter].ColumnType == GridColumnType.NameFilter)
                            {
                                int iTemp = grdBody.GetValue(iRow, iOuter);
                                if (iTemp > 0)
                                    arrFields[i].Tag = iTemp;
                                else if (bFillAll)
                                    arrFields[i].Tag = iTemp;
                                else
                                    arrFields[i].Tag = null;
                            }
                            else if (grdBody.Columns[iOuter].ColumnType == GridColumnType.NameFilter || grdBody.Columns[iOuter].ColumnType == GridColumnType.Option
                                      || grdBody.Columns[iOuter].ColumnType==GridColumnType.LookUp || grdBody.Columns[iOuter].ColumnType==GridColumnType.Filter)
                            {
                                arrFields[i].Tag = grdBody.GetValue(iRow, iOuter);
                            }
                            else
                                arrFields[i].Tag = grdBody[iRow, iOuter];
                            bHeaderField = true;
                            break;
                        }
                    }
                }
            }
            // Ids found in neither the header nor the grid keep whatever Tag they came with.
            return bSuccess;
        }

        /// <summary>
        /// Displays the summary bar at the bottom of the window
        /// </summary>
        /// <param name="dNet">Net field of the summary</param>
        /// <param name="iRowIndex">Row of the grid that was recalculated</param>
        /// <remarks></remarks>
        private void SetSummaryInfo(decimal dNet = 0, int iRowIndex = -1, bool bLoading = false)
        {
            // If a row has free qty, then we need to force a recalculation of entire transaction. Can't do it here as it will 
            // cause infinite function calls. So, leave it to the caller.

            // If summaries are being placed while saving the transaction, no data is to be calculated.
            if (!m_bSaving)
                dNet = GetNetAmount(iRowIndex,bLoading);
            // If body data is empty, dont show summary
            if (m_objTrans.BodyData == null || m_objTrans.BodyData.Length == 0)
                return;

            // Masking with BASE_CLASS gives the base voucher class, which decides the layout of
            // both summary sides.
            VTTYPE iBaseType = (VTTYPE)(m_iVoucherType & ((int)VTTYPE.BASE_CLASS));
            if (m_bSalesType || iBaseType == VTTYPE.STOCK_JOURNAL)
            {
                if (m_objTrans.BodyData[0].Sales != null)
                {
                    // One slot per screen-data entry of the first row plus one per footer entry.
                    // Each slot starts with ID 0 and a decimal 0 Tag, so the additions below can
                    // unbox it.
                    IdNamePair[] arrSummary = new IdNamePair[(m_objTrans.BodyData[0].Sales.ScreenData == null ? 0 : m_objTrans.BodyData[0].Sales.ScreenData.Length) + (m_objTrans.Footer == null ? 0 : m_objTrans.Footer.Length)];
                    for (int v = 0; v < arrSummary.Length; v++)
                    {
                        arrSummary[v] = new IdNamePair(0, (Decimal)0);
                    }

                    decimal dGross = 0;
                    // Gross comes from the "tgr" body formula only when a gross column exists.
                    if (m_iGrossCol > 0)
                        dGross = Convert.ToDecimal(EvaluateBodyFormula("tgr", 0));

                    // The sales amounts must be initialized to receiptid
                    int iDiv = FConvert.IsItTransfer(m_iVoucherType) ? 2 : 1;
                    // Transfers halve every screen value, so a value of 100 adds 50.
                    int iFilled = 0;
                    // Each row's screen-data entry i is added into slot i, so the same slot
                    // accumulates across rows. For example, 100 and 50 in two rows with rate 1
                    // give 150. Base-currency columns multiply by the row's exchange rate and
                    // round after every addition.
                    for (int iBodyIndex = 0; iBodyIndex < m_objTrans.BodyData.Length; iBodyIndex++)
                    {
                        if (m_objTrans.BodyData[iBodyIndex].Sales != null && m_objTrans.BodyData[iBodyIndex].Sales.ScreenData!=null)
                        {
                            for (iFilled = 0; iFilled < m_objTrans.BodyData[iBodyIndex].Sales.ScreenData.Length; iFilled++)
                            {
                                int iColIndex = 0;
                                for (; iColIndex < m_lstScreenColIndex.Count; iColIndex++)
                                {
                                    if ((grdBody.Columns[m_lstScreenColIndex[iColIndex]].Tag as FieldProperties).ColMap == m_objTrans.BodyData[iBodyIndex].Sales.ScreenData[iFilled].ColMap)
                                        break;
                                }
                                // A screen entry whose ColMap matches no screen column leaves its
                                // slot with ID 0 and no added value.
                                if (iColIndex != m_lstScreenColIndex.Count)
                                { 
                                    arrSummary[iFilled].ID = (grdBody.Columns[m_lstScreenColIndex[iColIndex]].Tag as FieldProperties).FieldId;
                                    arrSummary[iFilled].Name = grdBody.Columns[m_lstScreenColIndex[iColIndex]].HeaderText;
                                    arrSummary[iFilled].Tag = (decimal)arrSummary[iFilled].Tag + ((grdBody.Columns[m_lstScreenColIndex[iColIndex]].Tag as FieldProperties).ValueInBaseCurrency == true ? m_objTrans.BodyData[iBodyIndex].ExchangeRate : 1m) 
                                        * m_objTrans.BodyData[iBodyIndex].Sales.ScreenData[iFilled].Value / iDiv;
                                    if ((grdBody.Columns[m_lstScreenColIndex[iColIndex]].Tag as FieldProperties).ValueInBaseCurrency)
                                    {
                                        arrSummary[iFilled].Tag = RoundOff(Convert.ToDecimal(arrSummary[iFilled].Tag), (grdBody.Columns[m_lstScreenColIndex[iColIndex]].Tag as FieldProperties).RoundOffTo, m_iRoundingType);
                                    }
                                }                                    
                            }
                        }
                    }

                    // Footer slots start at iFilled, which is left equal to the screen-data length
                    // of the last row that had screen data, or 0 if none did. Footer values use
                    // the first row's exchange rate when they are in base currency.
                    if (m_objTrans.Footer != null)
                    {
                        int iFillCnt = 0;
                        while (iFillCnt < m_objTrans.Footer.Length)
                        {
                            // Footer entries beyond the configured footer fields keep zero slots
                            // but still advance the index.
                            if (iFillCnt < m_lstFooterFields.Count)
                            {
                                arrSummary[iFilled].ID = m_lstFooterFields[iFillCnt].FieldId;
                                arrSummary[iFilled].Name = m_lstFooterFields[iFillCnt].FieldName;
                                arrSummary[iFilled].Tag = (m_lstFooterFields[iFillCnt].ValueInBaseCurrency ? m_objTrans.BodyData[0].ExchangeRate : 1) * ((ScreenData)m_objTrans.Footer[iFillCnt]).Value;
                            }
                            iFillCnt++;
                            iFilled++;
                        }
                    }

                    /* Display gross */
                    if ((m_iGrossCol > 0) && (!grdBody.Columns[m_iGrossCol].Hidden))
                        pnlSummaryBar.SetValue(m_bToggleSummary, (int)(enumBodyCol.Gross), grdBody.Columns[m_iGrossCol].HeaderText, dGross);

                    // Every slot is pushed to the summary bar, including unmatched ones with ID 0.
                    for (int i = 0; i < arrSummary.Length; i++)
                    {
                        pnlSummaryBar.SetValue(m_bToggleSummary, arrSummary[i].ID, arrSummary[i].Name, (decimal)arrSummary[i].Tag);
                    }

                    /* Display Net */
                    pnlSummaryBar.SetValue(m_bToggleSummary, (int)(SummaryFields.Net), GlobalPref.GetResourceValueResx("Net"), dNet);

                }
            }
            // Journal, contra and purchase vouchers show debit and credit totals and their
            // difference on the other summary side. For example, debits of 1000 and credits of 400
            // give a balance of 600. All other types show net there.
            if ((iBaseType == VTTYPE.JOURNAL || iBaseType == VTTYPE.CONTRA
                || iBaseType == VTTYPE.PURCHASE))
            {
                /* Display Debit */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Debit"), (decimal)grdBody.GetTotal(m_iDebitCol));
                /* Display Credit */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Credit"), (decimal)grdBody.GetTotal(m_iCreditCol));
                /* Display closing */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Balance"), (decimal)grdBody.GetTotal(m_iDebitCol) - (decimal)grdBody.GetTotal(m_iCreditCol));
            }
            else
            {
                /* Display Net */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Net"), dNet);
            }
        }


        /// <summary>
        /// Resets the summaryinfo display to their initial state.
        /// </summary>
        /// <remarks></remarks>
        private void ResetSummaryInfo()
        {
            // Mirrors SetSummaryInfo with zeros, using the same base-class test and the same
            // toggle side for each block.
            VTTYPE iBaseType = (VTTYPE)(m_iVoucherType & ((int)VTTYPE.BASE_CLASS));
            if (m_bSalesType || iBaseType == VTTYPE.STOCK_JOURNAL)
            {

                /* Reset the net */
                pnlSummaryBar.SetValue(m_bToggleSummary, (int)(SummaryFields.Net), GlobalPref.GetResourceValueResx("Net"), (decimal)0);

                /* Display Gross */
                if ((m_iGrossCol > 0) && (!grdBody.Columns[m_iGrossCol].Hidden))
                    pnlSummaryBar.SetValue(m_bToggleSummary, (grdBody.Columns[m_iGrossCol].Tag as FieldProperties).FieldId, grdBody.Columns[m_iGrossCol].HeaderText, (decimal)0);

                // Each screen column is reset under its FieldId and header text.
                for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                {
                    pnlSummaryBar.SetValue(m_bToggleSummary, (grdBody.Columns[m_lstScreenColIndex[i]].Tag as FieldProperties).FieldId, grdBody.Columns[m_lstScreenColIndex[i]].HeaderText, (decimal)0);
                }

                // Each footer field is reset under its FieldId and name.
                for (int i = 0; i < m_lstFooterFields.Count; i++)
                {
                    pnlSummaryBar.SetValue(m_bToggleSummary, m_lstFooterFields[i].FieldId, m_lstFooterFields[i].FieldName, (decimal)0);
                }
            }
            // Only debit and credit are reset on this side; the balance entry is not touched here.
            if (iBaseType == VTTYPE.JOURNAL || iBaseType == VTTYPE.CONTRA || iBaseType == VTTYPE.PURCHASE)
            {
                /* Reset Debit */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Debit"), (decimal)0);
                /* Reset Credit */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Credit"), (decimal)0);
            }
            else
            {
                /* Reset  Net */
                pnlSummaryBar.SetValue(!m_bToggleSummary, (int)SummaryFields.Net, GlobalPref.GetResourceValueResx("Net"), (decimal)0);
            }
        }
    }
}
