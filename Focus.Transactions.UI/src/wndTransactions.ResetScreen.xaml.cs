/*
 * Returns the transaction entry screen to a blank new document and refills its header, footer and
 * grid state from the voucher's configured defaults. ResetScreen works entirely on fields shared
 * across this partial class. It first resets the round-off choice and posting checks, and clears
 * the loaded marker. It stops early when the screen has not finished loading. Otherwise it clears
 * the grid, the header object and the per-document caches, then optionally asks the server for a
 * new document number and sets the document date. After that it walks every header field to apply
 * its default, adjusts read-only state for some voucher types, fills footer defaults, seeds a
 * batch number and runs any active load rules.
 */
using System;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlTypes;
using System.Resources;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Masters.DataStructs;
using Focus.Security.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Conn;
using Focus.Transactions.UI;
using Forms = System.Windows.Forms;
using System.Reflection.Emit;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// bResetDocNo asks for a fresh document number and drops the header id and editing flag.
        /// bUnload allows the current document's loaded marker to be removed and makes each account
        /// header field run its leave and selection-changed handlers during the field loop.
        /// </summary>
        public async Task ResetScreen(bool bResetDocNo, bool bUnload = true, bool bCalledAfterSave = false)
        {
            // Round-off starts from the global voucher-settings preference and is overridden only
            // when the voucher's RoundOffBehaviour is above zero. A value of 1 gives 1 - 1 = 0,
            // which converts to false, and a value of 2 gives 1, which converts to true.
            ROUNDOFF = Convert.ToBoolean(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.VOUCHERSETTINGS, 42));
            if (m_objVoucherSettings != null
                && m_objVoucherSettings.Misc.RoundOffBehaviour > 0)
                ROUNDOFF = Convert.ToBoolean(m_objVoucherSettings.Misc.RoundOffBehaviour - 1);

            // The VAT percentage is set to 5 on every reset; GetVATPerc further down may replace
            // it when the voucher posts VAT and a global tax rate table exists.
            m_dVATPerc = 5;
            // if the transaction is not null then Call ServeRequest to remove it from table
            if ((m_objTrans.Header.HeaderId > 0) && bUnload && !m_objTrans.Header.Flags.AlreadyLoaded)
                GlobalPref.CallServeRequest(TransMethods.RemoveLoaded, m_objTrans.Header.HeaderId);

            m_iHeaderCode = m_iHeaderBookNo = 0;

            rvPager.Visibility = Visibility.Collapsed;
            // The version list may be null here, so it is cleared only when it exists; scheme
            // prompts are cleared only when the voucher has an enabled scheme.
            if (m_lstVersion != null)
                m_lstVersion.Clear();
            if (m_objVoucherSettings != null && m_objVoucherSettings.VoucherScheme != null
                && m_objVoucherSettings.VoucherScheme.bEnableScheme)
                m_Schemes.ClearSchemeAppliedPrompts();
            m_iLastSaveIndex = -1;

            // All six posting checks are switched back on, so a check turned off while working on
            // the previous document starts enabled for the next one.
            m_objFlags.CheckCreditLimit = true;
            m_objFlags.CheckOverdueBills = true;
            m_objFlags.CheckNegativeBudget = true;
            m_objFlags.CheckNegativeCash = true;
            m_objFlags.CheckNegativeStock = true;
            m_objFlags.CheckReorderLevel = true;
            rbnTrans.SetButtonText("btn_CloseLink", GlobalPref.GetResourceValueResx("CloseLink"));
            // When the screen has not finished loading, only the steps above take effect. The flag
            // records that a reset was asked for but stopped here, and nothing below is applied,
            // including the new document number.
            if (!bLoaded)
            {
                bResetCalledNotDone = true;
                return;
            }

            m_lstColumnGroupFilter.Clear();
            ImplementDefaultSecurity();
            grdBody.Reset();
            grdBody.ClearMarkings(null);

            ResetSummaryInfo();
            m_objTrans.Header.Reset();
            if (img != null)
                img.Source = null;

            // Only a request for a new number turns off editing and zeroes the header id. Without
            // it, whatever id the header holds after Reset stays in place and decides the date
            // branch below.
            if (bResetDocNo)
            {
                m_objTrans.Header.Flags.Editing = false;
                m_objTrans.Header.HeaderId = 0;
            }

            // The voucher mode goes back to Normal, and its Createdby, Createdtime, Editedby,
            // Editedtime, BillStatus and NextAuth texts are emptied so the previous document's
            // details are not shown.
            objVoucherMode.VoucherMode = VoucherMode.Normal;
            objVoucherMode.Createdby = string.Empty;
            objVoucherMode.Createdtime = string.Empty;
            objVoucherMode.Editedby = string.Empty;
            objVoucherMode.Editedtime = string.Empty;
            objVoucherMode.BillStatus = string.Empty;
            objVoucherMode.NextAuth = string.Empty;
            // Unit data, the preloaded item and rate, and the receipt gross list are dropped
            // together with the rest of the per-document state.
            m_arrUnitData = null;
            m_iOutputiItem = 0;
            m_dRatePreload = 0;
            m_lstReceiptGross.Clear();
            // Body and footer are dropped, and a new number is requested using the date the picker
            // holds at this moment, which is before the date is reset further down. If the request
            // throws, the error is traced and whatever text txtDocNo already held stays as the
            // document number.
            if (bResetDocNo)
            {
                try
                {
                    m_objTrans.BodyData = null;
                    m_objTrans.Footer = null;
                    SeriesValues objSeriesValues = new SeriesValues();
                    objSeriesValues.VoucherDate = new Date(dtDate.Date, GlobalPref.CalType);
                    Output op = GlobalPref.CallServeRequest(TransMethods.GetNewDoc, m_iVoucherType, objSeriesValues);
                    txtDocNo.Text = (string)op.ReturnData;
                    m_strOldVoucherNo = txtDocNo.Text;
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
                finally
                {

                }
            }

            // The header takes the number shown in the box, whether it was just fetched or kept
            // from before.
            m_objTrans.Header.DocNo = txtDocNo.Text;
            bool bDocDateChanged = false;
            // The mask keeps only the high byte of the voucher type, so for example 0x0105 &
            // 0xFF00 gives 0x0100 and takes this branch. For these two groups, a document with no
            // header id gets special date handling; every other voucher type gets today's date.
            if (((m_iVoucherType & 0xFF00) == 0x0100) || ((m_iVoucherType & 0xFF00) == 0x0200))
            {
                if (m_objTrans.Header.HeaderId <= 0)
                {
                    // The date becomes one day before the accounting date, and the date-change
                    // handling is awaited before continuing; the flag then skips the currency
                    // filter rebuild below.
                    dtDate.Date = new Date(GlobalPref.iAccoutingDate, GlobalPref.CalType).Add(-1, DateAdd.DayOfYear).Value;
                    await ImplementDocDateChange();
                    bDocDateChanged = true;
                }
                else
                {
                    // A document in these groups that still has a header id is dated today, like
                    // other voucher types.
                    dtDate.Date = new Date().GetToday(GlobalPref.CalType).Value;
                }
            }
            else
                dtDate.Date = new Date().GetToday(GlobalPref.CalType).Value;

            // Header fields with FieldId 10 are collected, and only the first match is used.
            HeaderFieldProperties[] ctrlCurrency = m_lstHeaderFields.Where(p => p.FieldId == 10).ToArray();
            // This runs only when the date-change handling above did not. The filter joins each
            // currency's exchange row to its latest effective date on or before the document date
            // for the base currency, so each currency appears once with its most recent rate not
            // after that date.
            if (!bDocDateChanged && ctrlCurrency.Length != 0)
            {
                (ctrlCurrency[0].Control as FOptionControl).Filter = string.Format(
                                                            @"vCore_CurrencyExchange a
                                                                    join
                                                                    (
                                                                        select iBaseCurrencyId, iCurrencyId iCurrId, MAX(iEffectiveDate) iDate from vCore_CurrencyExchange
                                                                        where iBaseCurrencyId = {0} and iEffectiveDate <= {1}
                                                                        group by iBaseCurrencyId, iCurrencyId
                                                                    )curr
                                                                    on a.iBaseCurrencyId = curr.iBaseCurrencyId and a.iCurrencyId = curr.iCurrId and a.iEffectiveDate = curr.iDate",
                                                                                            m_iBaseCurrency, new FDateTime(new Date(dtDate.Date, GlobalPref.CalType), GlobalPref.CalType).Value);



                (ctrlCurrency[0].Control as FOptionControl).TableView = @"vCore_CurrencyExchange";

                // The current selection is kept, the control is zeroed and cleared, and the same
                // id is assigned again so it is selected under the new filter and view. The cached
                // currency id is zeroed afterwards.
                int iPrevMasterId = (ctrlCurrency[0].Control as FOptionControl).SelectedID;
                (ctrlCurrency[0].Control as FOptionControl).SelectedID = 0;

                (ctrlCurrency[0].Control as FOptionControl).Clear();
                (ctrlCurrency[0].Control as FOptionControl).SelectedID = iPrevMasterId;

                m_iCurrencyId = 0;
            }

            // Only with VAT posting on and a global tax rate table loaded can GetVATPerc replace
            // the 5 set earlier.
            if (m_objVoucherSettings.Misc.PostVAT)
            {
                if (GlobalPref.TaxRate != null)
                {
                    GetVATPerc();
                }
            }
            // Every per-document cache (exchange rates, unit conversions, due dates, batches,
            // bins, links, reservations, rates and the rest) is emptied so nothing from the
            // previous document carries into the next.
            m_lstCurrencyExchange.Clear();
            m_lstUnitConversion.Clear();
            m_lstDueDates.Clear();
            m_lstBodyCodeType.Clear();
            m_lstBodyBookType.Clear();
            m_lstInvBatches.Clear();
            m_lstRMANos.Clear();
            m_lstBins.Clear();
            m_lstBins2.Clear();
            m_lstAccoutToPost.Clear();
            m_lstLinks.Clear();
            m_lstSetIds.Clear();
            m_lstLoadedData.Clear();
            m_lstBillwiseData.Clear();
            m_lstNoBatches.Clear();
            m_lstNoExpiry.Clear();
            m_lstNoMfg.Clear();
            m_lstNoRma.Clear();
            m_lstProdBinCapacity.Clear();
            m_lstNoBins.Clear();
            m_lstNoWHBins.Clear();
            m_lstNoWH2Bins.Clear();
            m_lstAppropriation.Clear();
            m_lstReservation.Clear();
            m_lstRelAllocation.Clear();
            m_lstRelease.Clear();
            m_lstMaxQtyForLink.Clear();
            m_lstItemRates.Clear();

            // Exchange rate and currency id go back to 0, and the entry time is stamped with the
            // current time.
            m_dExchangeRate = 0;
            m_iCurrencyId = 0;
            m_iTime = (int)Time.Now;
            m_arrBillAdjusted = null;
            m_arrOldReservations.Clear();
            m_lstUsedBatchNo.Clear();
            m_lstFreeRows.Clear();
            m_lstOpenBillPop.Clear();
            m_bNoWHBin = m_bNoWH2Bin = false;
            // bAutoFilled becomes true only when Party2 takes the voucher's DefaultAccount2. It
            // then changes how a BillDiscountAmount field that comes later in the list is handled.
            bool bAutoFilled = false;
            // m_bResetting stays true from here until the header and footer defaults are applied
            // and focus is back on the document number box.
            m_bResetting = true;
            m_bLoadingSet = false;
            m_bLoadingFromLinkCheckRule = false;
            m_bExernalModuleCalling = false;
            // Holds the indexes of header fields that were auto-selected from a single permitted
            // master, so their handlers can be fired after the loop.
            List<int> lstDefaultMasterList = new List<int>();
            // Each header field is reset according to its data type. The order of
            // m_lstHeaderFields matters, because bAutoFilled set by Party2 affects only the fields
            // after it.
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                MasterDataType fieldtype = ((MasterDataType)m_lstHeaderFields[i].DataTypeId);
                switch (fieldtype)
                {
                    case MasterDataType.LARGEIMAGE:
                        (m_lstHeaderFields[i].Control as FControls.FDocumentControl).ImageSource = null;
                        (m_lstHeaderFields[i].Control as FControls.FDocumentControl).DocName = string.Empty;
                        break;
                    case MasterDataType.MICROIMAGE:
                        (m_lstHeaderFields[i].Control as FControls.FDocumentControl).ByteSource = null;
                        (m_lstHeaderFields[i].Control as FControls.FDocumentControl).DocName = string.Empty;
                        break;
                    // Only a default of "True" or "1" ticks the box; any other text, including an
                    // empty default, leaves it unticked.
                    case MasterDataType.YESNO:
                        (m_lstHeaderFields[i].Control as CheckBox).IsChecked = (m_lstHeaderFields[i].DefaultValue == "True"
                                                            || m_lstHeaderFields[i].DefaultValue == "1");
                        break;
                    case MasterDataType.DATETIME:
                        // The document date picker is skipped because it was set above. A default
                        // starting with "#" is evaluated as a formula with row -1. Otherwise, a
                        // picker that allows blank dates is set to 0 and any other picker gets
                        // today.
                        if ((m_lstHeaderFields[i].Control as FDateTimePicker) != dtDate)
                        {
                            if (m_lstHeaderFields[i].DefaultValue.StartsWith("#"))
                                (m_lstHeaderFields[i].Control as FDateTimePicker).Date = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue.Substring(1),-1));
                            else if ((m_lstHeaderFields[i].Control as FDateTimePicker).BlankDate)
                            {
                                (m_lstHeaderFields[i].Control as FDateTimePicker).Date = 0;
                                (m_lstHeaderFields[i].Control as FDateTimePicker).Date = 0;
                            }
                            else
                                (m_lstHeaderFields[i].Control as FDateTimePicker).Date = new Date().GetToday(GlobalPref.CalType).Value;
                        }
                        break;
                    // Time and date fields always take the current moment, whatever their default.
                    case MasterDataType.TIME:
                        (m_lstHeaderFields[i].Control as FTimePickerControl).Time = (int)new Time(DateTime.Now);
                        break;
                    case MasterDataType.DATE:
                        (m_lstHeaderFields[i].Control as FDateTimePicker).SelectedDate = DateTime.Now;
                        break;

                    case MasterDataType.ACCOUNT_OBSOLETE:
                    case MasterDataType.ACCOUNT:
                        {
                            // For Party1, when m_bView is set and a default exists, the regex
                            // matches only a list of at least two numbers joined by commas. For
                            // example, "12,15" appends " and a.iMasterId in (12,15)" to the filter
                            // and leaves nothing selected, while a lone "12" does not match and is
                            // evaluated as a formula instead.
                            if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Party1)
                            {
                                if (m_bView && m_lstHeaderFields[i].DefaultValue != string.Empty)
                                {
                                    if (System.Text.RegularExpressions.Regex.IsMatch(m_lstHeaderFields[i].DefaultValue, @"^[0-9]+(,[0-9]+)+$"))
                                    {
                                        var t = (m_lstHeaderFields[i].Control as FOptionControl);
                                        t.Filter = t.Filter + string.Format(" and a.iMasterId in ({0})", m_lstHeaderFields[i].DefaultValue);
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = 0;
                                    }
                                    else
                                    {
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                        // If the control does not keep the evaluated id, the same
                                        // value is applied as a group id instead.
                                        if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID != Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1)))
                                            (m_lstHeaderFields[i].Control as FOptionControl).GroupId = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                    }
                                }
                                else if (m_objVoucherSettings.Misc.DefaultAccount1 > 0)
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = m_objVoucherSettings.Misc.DefaultAccount1;
                                    // The same fallback applies to the voucher's DefaultAccount1:
                                    // when the control does not keep it as a selection, it becomes
                                    // the group id.
                                    if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID != m_objVoucherSettings.Misc.DefaultAccount1)
                                        (m_lstHeaderFields[i].Control as FOptionControl).GroupId = m_objVoucherSettings.Misc.DefaultAccount1;
                                }
                                else
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = -1;
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedIdLong = -1;
                                }
                            }
                            else if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Party2)
                            {
                                // Party2 follows the same rules as Party1, with one more form of
                                // default: "grp(...)" sets the allowed groups.
                                if (m_bView && m_lstHeaderFields[i].DefaultValue != string.Empty)
                                {
                                    if (System.Text.RegularExpressions.Regex.IsMatch(m_lstHeaderFields[i].DefaultValue, @"^[0-9]+(,[0-9]+)+$"))
                                    {
                                        var t = (m_lstHeaderFields[i].Control as FOptionControl);
                                        t.Filter = t.Filter + string.Format(" and a.iMasterId in ({0})", m_lstHeaderFields[i].DefaultValue);
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = 0;
                                    }
                                    else if (m_lstHeaderFields[i].DefaultValue.ToLower().StartsWith("grp("))
                                    {
                                        // The text between "grp(" and the last character is taken.
                                        // For "grp(3,4)" the length is 8, so Substring(4, 3) gives
                                        // "3,4".
                                        string strGroups = m_lstHeaderFields[i].DefaultValue.Substring(4, m_lstHeaderFields[i].DefaultValue.Length - 5);
                                        (m_lstHeaderFields[i].Control as FOptionControl).Groups = FConvert.CommaSeparatedToArray(strGroups);
                                    }
                                    else
                                    {
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                        if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID != Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1)))
                                            (m_lstHeaderFields[i].Control as FOptionControl).GroupId = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                    }
                                }
                                else if (m_objVoucherSettings.Misc.DefaultAccount2 > 0)
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = m_objVoucherSettings.Misc.DefaultAccount2;
                                    if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID != m_objVoucherSettings.Misc.DefaultAccount2)
                                        (m_lstHeaderFields[i].Control as FOptionControl).GroupId = m_objVoucherSettings.Misc.DefaultAccount2;
                                    // This mark makes a later BillDiscountAmount field bypass the
                                    // general branch and use only the narrower default handling at
                                    // the end of this case.
                                    bAutoFilled = true;
                                }
                                else
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = -1;
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedIdLong = -1;
                                }
                            }
                            else if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Vouchers)
                            {
                                (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = m_objVoucherSettings.Misc.DefaultAccount2;
                                (m_lstHeaderFields[i].Control as FOptionControl).Filter = FConvert.IsItSales(m_iVoucherType) ? string.Format("iStatusID not in (2,5) and iAccountId={0} and iTransactionType={1} and iExpiryDate >= {2}",
                                    0, m_bInwardsDoc ? 1 : 0, dtDate.Date) : "";

                            }
                            else if (!(bAutoFilled && m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.BillDiscountAmount))
                            {
                                // This branch covers any other account field, plus
                                // BillDiscountAmount unless Party2 was auto-filled. This local
                                // flag marks a selection that is already settled, so the final
                                // branch does not clear it.
                                bool bLoaded = false;
                                // Selecting default currently, reculrsive call on Document date change will change to correct exchange rate
                                if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Currency && m_lstHeaderFields[i].DefaultValue == string.Empty)
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = GlobalPref.DefaultCurrency.CurrencyId;
                                    bLoaded = true;
                                }
                                // SortOrder without a default gets an order-status range that
                                // depends on whether the voucher is a journal order, and its long
                                // selection is cleared.
                                if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.SortOrder && m_lstHeaderFields[i].DefaultValue == string.Empty)
                                {
                                    if (m_iVoucherType == (int)VoucherTypes.JournalOrder)
                                        (m_lstHeaderFields[i].Control as FOptionControl).Filter = "iOrderStatus BETWEEN 3 AND 4";
                                    else
                                        (m_lstHeaderFields[i].Control as FOptionControl).Filter = "iOrderStatus BETWEEN 2 AND 3";
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedIdLong = -1;
                                }
                                // AgainstAuthCopy always has its filter and selection cleared,
                                // whatever its default.
                                if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.AgainstAuthCopy )
                                {
                                        (m_lstHeaderFields[i].Control as FOptionControl).Filter = "";
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = -1;
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedIdLong = -1;
                                }
                                else if (m_lstHeaderFields[i].DefaultValue.StartsWith("#"))
                                {
                                    // A "#" default is evaluated as a formula. If the control
                                    // keeps the id, the field counts as settled; otherwise the id
                                    // is applied as a group.
                                    int iMasterId = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue.Substring(1), -1));
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = iMasterId;
                                    if ((m_lstHeaderFields[i].Control as FOptionControl).SelectedID != iMasterId)
                                        (m_lstHeaderFields[i].Control as FOptionControl).GroupId = iMasterId;
                                    else
                                        bLoaded = true;
                                }
                                else if (!string.IsNullOrEmpty(m_lstHeaderFields[i].DefaultValue))
                                {
                                    // For ACCOUNT_OBSOLETE fields only, a comma list of ids
                                    // narrows the filter, and "and" is inserted only when a filter
                                    // already exists. So an empty filter with "12,15" gets the
                                    // in-clause with no leading "and".
                                    bool bGroups = false;
                                    if (m_lstHeaderFields[i].DataTypeId == (int)MasterDataType.ACCOUNT_OBSOLETE)
                                    {
                                        if (System.Text.RegularExpressions.Regex.IsMatch(m_lstHeaderFields[i].DefaultValue, @"^[0-9]+(,[0-9]+)+$"))
                                        {
                                            var t = (m_lstHeaderFields[i].Control as FOptionControl);
                                            t.Filter = t.Filter + string.Format(" {0} a.iMasterId in ({1})", (m_lstHeaderFields[i].Control as FOptionControl).Filter == "" ? "" : "and", m_lstHeaderFields[i].DefaultValue);
                                            (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = 0;
                                            bGroups = true;
                                        }
                                        else if (m_lstHeaderFields[i].DefaultValue.ToLower().StartsWith("grp("))
                                        {
                                            string strGroups = m_lstHeaderFields[i].DefaultValue.Substring(4, m_lstHeaderFields[i].DefaultValue.Length - 5);
                                            (m_lstHeaderFields[i].Control as FOptionControl).Groups = FConvert.CommaSeparatedToArray(strGroups);
                                        }
                                    }
                                    // A grp(...) default sets Groups but still reaches this step,
                                    // so the whole text is also evaluated as a formula for
                                    // SelectedID; only the id-list case skips it.
                                    if (!bGroups)
                                    {
                                        int iDefaultValue = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = iDefaultValue;
                                    }
                                }
                                else if (!bLoaded)
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = -1;
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedIdLong = -1;
                                    (m_lstHeaderFields[i].Control as FOptionControl).GroupId = 0;
                                }
                            }
                            else if (m_lstHeaderFields[i].DefaultValue != string.Empty)
                            {
                                // A BillDiscountAmount field that follows an auto-filled Party2
                                // reaches here only with a non-empty default; with an empty
                                // default nothing is assigned to it.
                                bool bLoaded = false;
                                int iMasterId = 0;
                                if (m_lstHeaderFields[i].DefaultValue.StartsWith("#"))
                                {
                                    iMasterId = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue.Substring(1), -1));
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = iMasterId;
                                }
                                else
                                {
                                    if (m_lstHeaderFields[i].DataTypeId == (int)MasterDataType.ACCOUNT_OBSOLETE)
                                    {
                                        if (System.Text.RegularExpressions.Regex.IsMatch(m_lstHeaderFields[i].DefaultValue, @"^[0-9]+(,[0-9]+)+$"))
                                        {
                                            var t = (m_lstHeaderFields[i].Control as FOptionControl);
                                            t.Filter = t.Filter + string.Format(" and a.iMasterId in ({0})", m_lstHeaderFields[i].DefaultValue);
                                            (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = 0;
                                            bLoaded = true;
                                        }
                                        else if (m_lstHeaderFields[i].DefaultValue.ToLower().StartsWith("grp("))
                                        {
                                            string strGroups = m_lstHeaderFields[i].DefaultValue.Substring(4, m_lstHeaderFields[i].DefaultValue.Length - 5);
                                            (m_lstHeaderFields[i].Control as FOptionControl).Groups = FConvert.CommaSeparatedToArray(strGroups);
                                        }
                                    }
                                    if (!bLoaded)
                                    {
                                        iMasterId = Convert.ToInt32(EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, -1));
                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = iMasterId;
                                    }
                                }
                                // Only fields tied to a master type fall back to a group id when
                                // the selection did not take. In the id-list case iMasterId stays
                                // 0.
                                if (m_lstHeaderFields[i].MasterTypeId > 0 && (m_lstHeaderFields[i].Control as FOptionControl).SelectedID != iMasterId)
                                    (m_lstHeaderFields[i].Control as FOptionControl).GroupId = iMasterId;
                            }

                        }
                        // For any user id other than 1, an account field still empty after its
                        // defaults may take the one master the user is permitted for that master
                        // type. This needs a restriction table to be present and exactly one
                        // permitted master, without the BranchTransfer type bit.
                        if (GlobalPref.iUserId != 1 && (m_lstHeaderFields[i].Control as FOptionControl).SelectedID <= 0 && m_lstHeaderFields[i].MasterTypeId > 0
                            && Application.Current.Properties["MasterRestriction"] != null)
                        {
                            #region New Code Login Restriction
                            MasterPermission[] arrMasterPermission = (MasterPermission[])Application.Current.Properties["MasterRestriction"];

                            // Only the first permission entry for the field's master type is
                            // consulted.
                            arrMasterPermission = arrMasterPermission.Where(p => p.MasterType == m_lstHeaderFields[i].MasterTypeId).ToArray();

                            if (arrMasterPermission.Length > 0 && arrMasterPermission[0].Masters != null && arrMasterPermission[0].Masters.Length == 1
                                && (arrMasterPermission[0].Masters[0].Type & (int)SpecialMasterTypes.BranchTransfer) == 0)
                            {
                                (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = arrMasterPermission[0].Masters[0].MasterId;
                                // The index is recorded so the handlers can run again after the
                                // loop when a new number was requested.
                                lstDefaultMasterList.Add(i);
                            }
                            #endregion
                        }
                        // ACCOUNT fields with FilterCriteria get an empty filter here. Because
                        // this runs after the branches above, any id list appended to their filter
                        // does not survive.
                        if (m_lstHeaderFields[i].DataTypeId == (int)MasterDataType.ACCOUNT && m_lstHeaderFields[i].FilterCriteria != null)
                        {
                            (m_lstHeaderFields[i].Control as FOptionControl).Filter = "";
                        }
                        // With bUnload, the leave and selection-changed handlers are invoked
                        // directly for every account field, with a null event argument.
                        if (bUnload)
                        {
                            optGeneric_Leave(m_lstHeaderFields[i].Control as FOptionControl, null);
                            optGeneric_SelectedIDChanged(m_lstHeaderFields[i].Control as FOptionControl, null);
                        }
                        break;
                    // Combos go back to their first entry. For voucher high bytes 0x24 and 0x23,
                    // when m_bLoading is not set, a field named receipttype in any letter case
                    // takes its index from the POS DefaultMode preference.
                    case MasterDataType.COMBO:
                        (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedIndex = 0;
                        if (!m_bLoading)
                        {
                            if ((m_iVoucherType & 0xFF00) == 0x2400 || (m_iVoucherType & 0xFF00) == 0x2300)
                            {
                                if (m_lstHeaderFields[i].FieldName.ToLower() == "receipttype")
                                {
                                    (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedIndex = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.POS, (int)PreferencesRPCMode.DefaultMode);
                                }
                            }
                        }
                        break;
                    case MasterDataType.YESNOCOMBO:
                        (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedIndex = 0;
                        break;
                    default:
                        // A plain default is copied into the control. Defaults starting with "#"
                        // or "&#" are not used as literal text, so the control is emptied instead.
                        // Password and read-only behaviours use their own control types.
                        if (!m_lstHeaderFields[i].DefaultValue.StartsWith("#") && !m_lstHeaderFields[i].DefaultValue.StartsWith("&#"))
                        {
                            if (m_lstHeaderFields[i].FieldBehaviour == (int)FieldBehaviours.PasswordChar)
                                (m_lstHeaderFields[i].Control as FControls.FPasswordBox).Text = m_lstHeaderFields[i].DefaultValue;
                            else if (m_lstHeaderFields[i].FieldBehaviour == (int)FieldBehaviours.ReadOnly)
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).Text = m_lstHeaderFields[i].DefaultValue;
                            else
                            {
                                // Any other field is treated as an FTextBox. If it is not one, the
                                // as-cast yields null, the assignment throws, and the exception is
                                // swallowed, leaving the control unchanged. The field at
                                // m_iHeaderExchangeIndex is skipped, so its value is not
                                // overwritten.
                                try
                                {
                                    if (i != m_iHeaderExchangeIndex)
                                        (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = m_lstHeaderFields[i].DefaultValue;
                                }
                                catch (Exception)
                                { }
                            }
                        }
                        else
                        {
                            if (m_lstHeaderFields[i].FieldBehaviour == (int)FieldBehaviours.PasswordChar)
                                (m_lstHeaderFields[i].Control as FControls.FPasswordBox).Text = "";
                            else if (m_lstHeaderFields[i].FieldBehaviour == (int)FieldBehaviours.ReadOnly)
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).Text = "";
                            else
                                (m_lstHeaderFields[i].Control as FControls.FTextBox).Text = "";
                        }
                        break;
                }
            }
            // Only when a new number was requested do the fields set from a single permitted
            // master get their handlers fired here; with bUnload they have already run once inside
            // the loop.
            if (bResetDocNo && lstDefaultMasterList.Count > 0)
            {
                for (int iIndex = 0; iIndex < lstDefaultMasterList.Count; iIndex++)
                {
                    optGeneric_Leave(m_lstHeaderFields[lstDefaultMasterList[iIndex]].Control as FOptionControl, null);
                    optGeneric_SelectedIDChanged(m_lstHeaderFields[lstDefaultMasterList[iIndex]].Control as FOptionControl, null);
                }
            }
            // For voucher high bytes 0x13 and 0x12, the read-only state of the amount, code and
            // currency columns is restored from the field definitions. A column is touched only
            // when its index is above 0, and each lookup takes the first definition with that
            // field id, which must exist.
            if (((m_iVoucherType & 0xFF00) == 0x1300) || ((m_iVoucherType & 0xFF00) == 0x1200))
            {
                if (m_iAmountCol > 0)
                    grdBody.Columns[m_iAmountCol].ReadOnly = m_arrFields.Where(p => p.iFieldId == (int)GridColumns.ProductNetAmount).ToArray()[0].bReadOnly;
                if (m_iCodeCol > 0)
                    grdBody.Columns[m_iCodeCol].ReadOnly = m_arrFields.Where(p => p.iFieldId == (int)GridColumns.ProductMasterId).ToArray()[0].bReadOnly;
                if (m_iCurrencyCol > 0)
                    grdBody.Columns[m_iCurrencyCol].ReadOnly = m_arrFields.Where(p => p.iFieldId == (int)GridColumns.Currency).ToArray()[0].bReadOnly;
                else
                {
                    // When there is no currency column, the first header Currency field is enabled
                    // or disabled to match its definition instead.
                    for (int i = 0; i < m_lstHeaderFields.Count; i++)
                    {
                        if (m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Currency)
                        {
                            (m_lstHeaderFields[i].Control as FControls.FOptionControl).IsEnabled = !m_arrFields.Where(p => p.iFieldId == (int)VWHeaderFileds.Currency).ToArray()[0].bReadOnly;
                            break;
                        }
                    }
                }
                // The field at m_iHeaderExchangeIndex gets back its configured read-only state,
                // but only when that index is above 0.
                if (m_iHeaderExchangeIndex > 0)
                    (m_lstHeaderFields[m_iHeaderExchangeIndex].Control as FTextBox).IsReadOnly = m_lstHeaderFields[m_iHeaderExchangeIndex].ReadOnly;


                // The first cheque field, named either sChequeNo or ChequeNo, is made editable
                // again, whether it is a text box or an option control.
                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                {
                    if ((m_lstHeaderFields[i].FieldName == "sChequeNo") || (m_lstHeaderFields[i].FieldName == "ChequeNo"))
                    {
                        if (m_lstHeaderFields[i].Control is FTextBox)
                            (m_lstHeaderFields[i].Control as FTextBox).IsReadOnly = false;
                        else if (m_lstHeaderFields[i].Control is FOptionControl)
                            (m_lstHeaderFields[i].Control as FOptionControl).IsEnabled = true;
                        break;
                    }
                }

                // The first Party2 field is enabled or disabled to match its field definition.
                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                {
                    if ((m_lstHeaderFields[i].FieldId == (int)VWHeaderFileds.Party2))
                    {
                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).IsEnabled = !m_arrFields.Where(p => p.iFieldId == (int)VWHeaderFileds.Party2).ToArray()[0].bReadOnly;
                        break;
                    }
                }
            }
            // Each footer text gets its default, or "0" when none is set. Each account control
            // gets its configured account; if the control then shows no selection (id 0 or less),
            // the value is applied as a group id instead.
            for (int i = 0; i < m_lstFooterFields.Count; i++)
            {
                if (!string.IsNullOrEmpty(m_lstFooterFields[i].DefaultValue))
                    m_lstFooterFields[i].TextControl.FText = m_lstFooterFields[i].DefaultValue;
                else
                    m_lstFooterFields[i].TextControl.FText = "0";

                if (m_lstFooterFields[i].CtrlAcc1 != null)
                {
                    m_lstFooterFields[i].CtrlAcc1.SelectedID = m_lstFooterFields[i].Account1;
                    if (m_lstFooterFields[i].CtrlAcc1.SelectedID <= 0)
                        m_lstFooterFields[i].CtrlAcc1.GroupId = m_lstFooterFields[i].Account1;
                }
                if (m_lstFooterFields[i].CtrlAcc2 != null)
                {
                    m_lstFooterFields[i].CtrlAcc2.SelectedID = m_lstFooterFields[i].Account2;
                    if (m_lstFooterFields[i].CtrlAcc2.SelectedID <= 0)
                        m_lstFooterFields[i].CtrlAcc2.GroupId = m_lstFooterFields[i].Account2;
                }
            }
            // For inward documents with a batch column, no global batch series and a DefaultBatch
            // preference above 0, the next batch number is fetched. A non-null result is also
            // added to the used-batch list with ID 0, while a null result leaves the last batch
            // empty.
            if (m_bInwardsDoc && m_iBatchCol > 0 && GlobalPref.BatchSeries == null && Preference.GetValue(GlobalPref.Preferences,
                    PreferenceCategories.Registers, (int)PreferenceRegisters.DefaultBatch) > 0)
            {
                Output op = Connection.CallServeRequest(default(ServiceType), TransMethods.GetNewBatchSeries, m_iVoucherType, 0);
                if (op.ReturnData == null)
                {
                    m_strLastBatch = "";
                }
                else
                {
                    m_strLastBatch = op.ReturnData.ToString();
                    m_lstUsedBatchNo.Add(new IdNamePair
                                             {
                                                 ID = 0,
                                                 Name = m_strLastBatch
                                             });
                }
            }
            // Dirty and modified flags are cleared only after all defaults are assigned, so the
            // reset screen counts as unchanged. The previous cell value goes back to null and -1.
            m_iItemPreload = 0;
            m_bDirty = false;
            m_bBodyDirty = false;
            m_objPrevCellValue = null;
            m_iPrevCellValue = -1;
            // Focus returns to the document number box before m_bResetting is cleared, and the
            // header tab is switched to its first page.
            txtDocNo.Focus();
            m_bResetting = false;
            tbHeader.SelectedIndex = 0;
            m_bLinkModified = false;
            m_bBatchModified = false;
            m_bBinModified = false;
            m_objTrans.Header.TriggerBaseHeaderId = 0;
            // Load rule
            if (bResetDocNo && m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length != 0)
            {
                // Only when a new number was requested are the voucher's rules flagged Load and
                // active applied, with an empty argument.
                Rules[] arrRule = m_objVoucherSettings.ArrVoucherRules.Where(p => p.Load && p.IsRuleActive).ToArray();
                if (arrRule.Length != 0)
                    ApplyRule(arrRule, "", false, false, 0, false);
            }
        }
    }
}
