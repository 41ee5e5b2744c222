/*
 * Handles a change of selection in any header option control of the transaction window and spreads
 * that change to the rest of the voucher. The handler finds the header field that owns the sender,
 * then follows one of two dependency paths. Account fields use the account dependency masters;
 * other masters use the dependent masters of the voucher settings. Either path may set, filter or
 * group other header controls and body columns, and it re-enters this handler for each dependent
 * control it changes. It then runs branch-specific work for the customer/book, payment term, code,
 * production order, branch tag and currency fields. Shared flags such as m_bLoading,
 * m_bLinkLoading, m_bResetting and m_bFromConvert tell interactive edits apart from programmatic
 * loads, and many steps are skipped while they are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.Common.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.UI.VoucherPopups;
using Focus.Common.UI;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Control Events
        /// <summary>
        /// Event handler for the client code control. Loads data for all other controls dependent on
        /// the selected client code
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private async void optGeneric_SelectedIDChanged(object sender, RoutedEventArgs e)
        {
            // The sender is either the control the user changed or a dependent control passed in
            // by one of the nested calls below. Those nested calls pass null for the event args,
            // and the args are never read.
            FOptionControl optControl = sender as FOptionControl;

            // The sender must be a control registered in m_lstHeaderFields. If no entry matches,
            // indexing the empty array with [0] throws IndexOutOfRangeException before any other
            // work is done.
            HeaderFieldProperties objProp = m_lstHeaderFields.Where(p => p.Control == optControl).ToArray<HeaderFieldProperties>()[0];

            // If it is a preload field, then this should trigger a load of those options that
            // depend on this for being loaded
            if (!m_bLoading)
                SetDirty(false);
            // Only account-master header fields with a FieldId below 100 take the account
            // dependency path. Every other field, and any field while m_bLoading is set, falls to
            // the else branch, which checks m_bLoading again, so no dependency is propagated
            // during a load.
            if (!m_bLoading && objProp.MasterTypeId == (int)MasterType.Account && objProp.FieldId < 100)
            {
                // Each AccountDepandencyMaster entry pairs a target master type (ID) with a Name.
                // The Name is either a mandatory-value column of the selected account or, when it
                // ends with "__", a name handed to the server.
                if (m_objVoucherSettings.Documents.AccountDepandencyMaster != null && m_objVoucherSettings.Documents.AccountDepandencyMaster.Length > 0)
                {
                    for (int i = 0; i < m_objVoucherSettings.Documents.AccountDepandencyMaster.Length; i++)
                    {
                        // Entries with an ID of zero or less are skipped and do not touch any
                        // control.
                        if (m_objVoucherSettings.Documents.AccountDepandencyMaster[i].ID > 0)
                        {
                            // Only one of these two values gets filled for an entry. iIDVal holds
                            // a single id read from the account, and strIds holds a server-built
                            // id list. Both start empty, so a failed lookup ends up in the
                            // single-id path with 0.
                            int iIDVal = 0;
                            string strIds = string.Empty;
                            // A Name ending in "__" asks the server for a list of ids instead of
                            // reading one value from the selected account's mandatory values.
                            if (m_objVoucherSettings.Documents.AccountDepandencyMaster[i].Name.EndsWith("__"))
                            {
                                // With no account selected, strIds stays empty and iIDVal stays 0,
                                // so the dependent control is later set to 0.
                                if (optControl.SelectedID > 0)
                                {
                                    // This is a blocking server call with master type Account, the
                                    // selected account id and the entry name. Its result is read
                                    // as text and used verbatim inside an IN filter.
                                    Output objOutput = GlobalPref.CallServeRequest(TransMethods.FetchGroupSP, (int)MasterType.Account, optControl.SelectedID, m_objVoucherSettings.Documents.AccountDepandencyMaster[i].Name);
                                    // A null ReturnData leaves strIds empty, so the code falls
                                    // through to the single-id assignment with iIDVal 0.
                                    if (objOutput.ReturnData != null)
                                        strIds = Convert.ToString(objOutput.ReturnData);
                                }
                            }
                            else
                            {
                                // The named mandatory column of the selected account holds the id
                                // of the dependent master. An empty string leaves iIDVal at 0.
                                string strIDValue = optControl.GetMandatoryValue(m_objVoucherSettings.Documents.AccountDepandencyMaster[i].Name).ToString();
                                if (strIDValue != string.Empty)
                                    iIDVal = Convert.ToInt32(strIDValue);
                            }

                            // A product-category dependency has no header control of its own. The
                            // value is only stored in m_iItemPreload and nothing on screen changes
                            // here.
                            if (m_objVoucherSettings.Documents.AccountDepandencyMaster[i].ID == (int)MasterType.ItemType) // ie ProductCategory
                            {
                                m_iItemPreload = iIDVal;
                            }
                            else
                            {
                                // Only the first header field carrying the target master type is
                                // driven. Any further fields of that type are ignored.
                                HeaderFieldProperties[] lst = m_lstHeaderFields.Where(p => p.MasterTypeId == m_objVoucherSettings.Documents.AccountDepandencyMaster[i].ID).ToArray<HeaderFieldProperties>();
                                // When no header field has this master type, the dependency is
                                // applied to the first body column of that master type instead.
                                if (lst.Length > 0)
                                {
                                    // A server id list restricts the dependent control without
                                    // changing its selection. For example, strIds "3,7" yields the
                                    // filter "a.iMasterId in (3,7)".
                                    if (strIds != string.Empty)
                                    {
                                        (lst[0].Control as FOptionControl).Filter = string.Format("a.iMasterId in ({0})", strIds);
                                    }
                                    else
                                    {
                                        (lst[0].Control as FOptionControl).Filter = "";
                                        (lst[0].Control as FOptionControl).SelectedID = iIDVal;
                                        // After SelectedID is assigned iIDVal, the control is read
                                        // back. A reading of 0 means the value did not stick as a
                                        // selection, so iIDVal is applied as a GroupId instead.
                                        // Otherwise GroupId is reset to 0 and the dependent
                                        // control is processed further.
                                        if ((lst[0].Control as FOptionControl).SelectedID == 0)
                                        {
                                            (lst[0].Control as FOptionControl).GroupId = iIDVal;
                                        }
                                        else
                                        {
                                            //Save the credit time period in a global variable so that
                                            //the value can be automatically filled in on the Due date on the header
                                            //Change the group id to 0, else if this is not changed, the move from one valid
                                            //to another will not correctly fill up the next value
                                            if (lst[0].FieldId == (int)FieldNames.Header.PmtTerm)
                                                m_objTrans.Header.PmtTerm = iIDVal;
                                            (lst[0].Control as FOptionControl).GroupId = 0;

                                            // When schemes are active and the customer changed
                                            // interactively, the selected account is copied into
                                            // the first body row's Book. That row must exist
                                            // whenever BodyData is non-null.
                                            if (!m_bLoading && !m_bLinkLoading && m_Schemes != null && objProp.FieldId == (int)FieldNames.Header.Customer && m_objTrans.BodyData != null)
                                            {
                                                m_objTrans.BodyData[0].Book = optControl.SelectedID;
                                            }
                                            // The dependent control is pushed through this same
                                            // handler and its Leave handler, so chains of
                                            // dependencies cascade. The nested call is an async
                                            // void call and is not awaited, so any awaited work
                                            // inside it can finish after this method moves on.
                                            optGeneric_SelectedIDChanged(lst[0].Control, null);
                                            optGeneric_Leave(lst[0].Control, null);
                                        }
                                    }
                                }
                                else
                                {
                                    // Body fallback: the loop stops at the first column whose
                                    // master type matches, because of the break at the end of the
                                    // match.
                                    for (int j = 0; j < grdBody.Columns.Count; j++)
                                    {

                                        if (grdBody.Columns[j].MasterTypeId == m_objVoucherSettings.Documents.AccountDepandencyMaster[i].ID)
                                        {
                                            grdBody.GetOptionControl(j);
                                            // m_lstColumnGroupFilter keeps one entry keyed by
                                            // AccountGroup. Its Tag is a List<IdNamePair> in which
                                            // ID is a body column index and Tag is the group id
                                            // for that column.
                                            IdNamePair[] arColumnGroupFilter = m_lstColumnGroupFilter.Where(p => p.ID == (int)FieldNames.Body.AccountGroup).ToArray<IdNamePair>();

                                            // On first use the keyed entry is created. For
                                            // example, column 4 with group 12 becomes
                                            // (AccountGroup, [ {ID=4, Tag=12} ]).
                                            if (arColumnGroupFilter.Length == 0)
                                            {
                                                IdNamePair ignpNew = new IdNamePair();
                                                ignpNew.ID = j;
                                                ignpNew.Tag = iIDVal;
                                                List<IdNamePair> lstTmpBD = new List<IdNamePair>();
                                                lstTmpBD.Add(ignpNew);
                                                m_lstColumnGroupFilter.Add(new IdNamePair((int)FieldNames.Body.AccountGroup, lstTmpBD));
                                            }
                                            else
                                            {
                                                // The existing per-column list is reused. If the
                                                // entry's Tag is null, a fresh empty list stands in
                                                // and is written back further down.
                                                List<IdNamePair> oTmpNPD = new List<IdNamePair>();
                                                if (arColumnGroupFilter[0].Tag != null)
                                                    oTmpNPD = arColumnGroupFilter[0].Tag as List<IdNamePair>;

                                                int iTmp = 0;
                                                // A linear search for column j. When found, the
                                                // stored group is overwritten in place and the loop
                                                // exits with iTmp pointing at that element.
                                                while (iTmp < oTmpNPD.Count)
                                                {
                                                    if (oTmpNPD[iTmp].ID == j)
                                                    {
                                                        oTmpNPD[iTmp].Tag = iIDVal;
                                                        break;
                                                    }
                                                    iTmp++;
                                                }

                                                // iTmp equal to Count means column j was not found,
                                                // so a new column/group pair is appended.
                                                if (iTmp == oTmpNPD.Count || oTmpNPD.Count == 0)
                                                {
                                                    oTmpNPD.Add(new IdNamePair() { ID = j, Tag = iIDVal });
                                                }

                                                // The list is written back to the keyed entry. This
                                                // matters when the Tag was null and a new list was
                                                // built, because otherwise the new pair would be
                                                // lost.
                                                iTmp = 0;
                                                while (iTmp < m_lstColumnGroupFilter.Count)
                                                {
                                                    if (m_lstColumnGroupFilter[iTmp].ID == (int)FieldNames.Body.AccountGroup)
                                                    {
                                                        m_lstColumnGroupFilter[iTmp].Tag = oTmpNPD;
                                                        break;
                                                    }
                                                    iTmp++;
                                                }
                                            }

                                            // Only the first matching body column receives the
                                            // group filter.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-account masters, or account fields with FieldId 100 or more, are handled
                // here. Nothing runs while loading.
                if (!m_bLoading && objProp.MasterTypeId > 0)
                {
                    // Bank column nos have changed, recalc prev references to it also
                    // If it is a product model column, product item column must be nonzero
                    if (objProp.MasterTypeId == m_iPricebookTag && m_iRateCol > 0 && m_iItemCol > 0 && grdBody.GetLastEditRowIndex() > 0 &&
                        m_objVoucherSettings.RateFormula != null && m_objVoucherSettings.RateFormula.StartsWith("&"))
                    {
                        // Changing the price book tag while rows exist and the rate formula starts
                        // with "&" asks for confirmation. Accepting re-prices every row;
                        // cancelling restores the previous header master id.
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgChangingPricebookTag"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                        {
                            // Every edited row is re-evaluated from the rate column's Preload
                            // formula. Gross becomes quantity times the new rate, for example 5 ×
                            // 12.5 = 62.5, but only when a gross column exists.
                            int lastRow = grdBody.GetLastEditRowIndex();
                            for (int k = 0; k < lastRow; k++)
                            {
                                decimal decTemp = EvaluateBodyFormula((grdBody.Columns[m_iRateCol].Tag as FieldProperties).Preload, k);
                                grdBody.SetCellText(k, m_iRateCol, decTemp.ToString());

                                if (m_iGrossCol > 0)
                                    grdBody.SetCellText(k, m_iGrossCol, (Convert.ToDecimal(grdBody.GetText(k, m_iQtyCol)) * decTemp).ToString());
                            }
                            // Totals are refreshed once, after all rate and gross cells are
                            // rewritten.
                            grdBody.RefreshTotals();
                        }
                        else
                        {
                            // Rejecting the change puts back the master id held in
                            // m_iLastHeaderMasterId instead of the user's choice.
                            optControl.SelectedID = m_iLastHeaderMasterId;
                        }
                    }

                    // Schemes are re-evaluated only for interactive edits. They are skipped while
                    // resetting, converting or loading, and when the voucher has no scheme
                    // settings.
                    if (!m_bResetting && !m_bFromConvert && !m_bLoading && m_objVoucherSettings.VoucherScheme != null)
                    {
                        // Schemes are tied to one tag master, taken from the inventory SchemeTag
                        // preference. Only a change of that tag re-applies them.
                        if (m_objVoucherSettings.VoucherScheme.bEnableScheme &&
                            objProp.MasterTypeId == GlobalPref.Preferences.GetValue(PreferenceCategories.Inventory, (int)InventoryPref.SchemeTag))
                        {
                            if (m_objTrans.BodyData != null)
                            {

                                // The new tag value is copied into every body row, into InvTag or
                                // FATag depending on which global tag the scheme master is, so the
                                // schemes are evaluated against it.
                                if (objProp.MasterTypeId == GlobalPref.Pref.InvTag)
                                {
                                    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                                    {
                                        m_objTrans.BodyData[i].InvTag = optControl.SelectedID;
                                    }
                                }
                                else if (objProp.MasterTypeId == GlobalPref.Pref.FATag)
                                {
                                    for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                                    {
                                        m_objTrans.BodyData[i].FATag = optControl.SelectedID;
                                    }
                                }
                            }

                            // Existing scheme rows are removed before schemes are applied again.
                            // Running ApplyScheme first would evaluate against rows that are about
                            // to be removed.
                            await RemoveSchemes();
                            await ApplyScheme(-1);
                        }
                    }

                    // This path runs outside a link load, or during one when bit 0x10 of
                    // RuleOption is set. It also needs a dependent-master list on the first
                    // VoucherMasters entry.
                    if ((!m_bLinkLoading || ((m_objVoucherSettings.Misc.RuleOption & 0x10) != 0)) &&
                        m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length > 0 &&
                    m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster != null)
                    {
                        VWVoucherMasters[] oVWVM = m_objVoucherSettings.Documents.VoucherMasters.Where(p => p.MasterType == objProp.MasterTypeId).ToArray<VWVoucherMasters>();
                        // The dependency entries are taken from the first VoucherMasters element
                        // and selected by an ID equal to this field's FieldId. The same ID is then
                        // used as the target master type below.
                        IdNamePair[] arrTemp = m_objVoucherSettings.Documents.VoucherMasters[0].ArrDependentMaster.Where(p => p.ID == objProp.FieldId).ToArray<IdNamePair>();
                        if (arrTemp.Length > 0)
                        {
                            // Only fields flagged DependantMaster1 or DependantMaster2 drive
                            // dependents on this path.
                            if ((objProp.FieldId & (int)FieldTag.DependantMaster1) > 0 || (objProp.FieldId & (int)FieldTag.DependantMaster2) > 0)
                            {
                                for (int i = 0; i < arrTemp.Length; i++)
                                {
                                    if (arrTemp[i].ID > 0)
                                    {
                                        int iIDVal = 0;
                                        string strIds = string.Empty;
                                        // This uses the same "__" convention as the account path:
                                        // a server-built id list, or otherwise a single id read
                                        // from the selected record's mandatory values.
                                        if (arrTemp[i].Name.EndsWith("__"))
                                        {
                                            if (optControl.SelectedID > 0)
                                            {
                                               Output objOutput = GlobalPref.CallServeRequest(TransMethods.FetchGroupSP, (int)objProp.MasterTypeId, optControl.SelectedID, arrTemp[i].Name);
                                                if (objOutput.ReturnData != null)
                                                    strIds = Convert.ToString(objOutput.ReturnData);
                                            }
                                        }
                                        else
                                        {
                                            string strIDValue = optControl.GetMandatoryValue(arrTemp[i].Name).ToString();
                                            if (strIDValue != string.Empty)
                                                iIDVal = Convert.ToInt32(strIDValue);
                                        }

                                        // A product-category target only updates m_iItemPreload,
                                        // as on the account path.
                                        if (arrTemp[i].ID == (int)MasterType.ItemType) // ie ProductCategory
                                        {
                                            m_iItemPreload = iIDVal;
                                        }
                                        else
                                        {
                                            if (m_bLoading)
                                                break;
                                            // The first header field with the target master type
                                            // is the dependent control.
                                            HeaderFieldProperties[] lst = m_lstHeaderFields.Where(p => p.MasterTypeId == arrTemp[i].ID).ToArray<HeaderFieldProperties>();
                                            if (lst.Length > 0)
                                            {
                                                // A server id list becomes an IN filter and leaves
                                                // the selection untouched.
                                                if (strIds != string.Empty)
                                                {
                                                    (lst[0].Control as FOptionControl).Filter = string.Format("a.iMasterId in ({0})", strIds);
                                                }
                                                else
                                                {
                                                    (lst[0].Control as FOptionControl).SelectedID = iIDVal;
                                                    // If the control does not hold iIDVal after the
                                                    // assignment, iIDVal becomes its GroupId and the
                                                    // control is cleared. Unlike the account path, Leave
                                                    // and the nested pass through this handler run in
                                                    // both cases.
                                                    if ((lst[0].Control as FOptionControl).SelectedID != iIDVal)
                                                    {
                                                        (lst[0].Control as FOptionControl).GroupId = iIDVal;
                                                        (lst[0].Control as FOptionControl).Clear();
                                                    }
                                                    optGeneric_Leave(lst[0].Control, null);
                                                    optGeneric_SelectedIDChanged(lst[0].Control, null);
                                                }
                                            }
                                            else
                                            {
                                                // Without a header field, the first body column with
                                                // the target master type that is also flagged
                                                // DependantMaster1 receives the dependency.
                                                for (int j = 0; j < grdBody.Columns.Count; j++)
                                                {

                                                    if (grdBody.Columns[j].MasterTypeId == arrTemp[i].ID &&
                                                        ((grdBody.Columns[j].Tag as FieldProperties).FieldId & (int)FieldTag.DependantMaster1) > 0)
                                                    {

                                                        FControls.FOptionControl oControl = grdBody.GetOptionControl(j);
                                                        // The GroupId is set only when the column's control
                                                        // is not already showing iIDVal as its selection.
                                                        if (oControl != null && oControl.SelectedID != iIDVal)
                                                        {
                                                            oControl.GroupId = iIDVal;
                                                        }

                                                        // If the GroupId does not equal iIDVal, for example
                                                        // because the control already had iIDVal selected,
                                                        // no group filter is recorded for this column.
                                                        if (oControl.GroupId != iIDVal)
                                                            break;

                                                        IdNamePair[] arColumnGroupFilter = m_lstColumnGroupFilter.Where(p => p.ID == (int)FieldNames.Body.AccountGroup).ToArray<IdNamePair>();
                                                        if (arColumnGroupFilter.Length == 0)
                                                        {
                                                            // Unlike the account path, a new filter entry is
                                                            // created only for a positive group id.
                                                            if (iIDVal > 0)
                                                            {
                                                                IdNamePair ignpNew = new IdNamePair();
                                                                ignpNew.ID = j;
                                                                ignpNew.Tag = iIDVal;
                                                                List<IdNamePair> lstTmpBD = new List<IdNamePair>();
                                                                lstTmpBD.Add(ignpNew);
                                                                m_lstColumnGroupFilter.Add(new IdNamePair((int)FieldNames.Body.AccountGroup, lstTmpBD));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // This updates or appends the column/group pair and
                                                            // writes the list back, in the same way as on the
                                                            // account path.
                                                            List<IdNamePair> oTmpNPD = new List<IdNamePair>();
                                                            if (arColumnGroupFilter[0].Tag != null)
                                                                oTmpNPD = arColumnGroupFilter[0].Tag as List<IdNamePair>;

                                                            int iTmp = 0;
                                                            while (iTmp < oTmpNPD.Count)
                                                            {
                                                                if (oTmpNPD[iTmp].ID == j)
                                                                {
                                                                    oTmpNPD[iTmp].Tag = iIDVal;
                                                                    break;
                                                                }
                                                                iTmp++;
                                                            }

                                                            if (iTmp == oTmpNPD.Count || oTmpNPD.Count == 0)
                                                            {
                                                                oTmpNPD.Add(new IdNamePair() { ID = j, Tag = iIDVal });
                                                            }

                                                            iTmp = 0;
                                                            while (iTmp < m_lstColumnGroupFilter.Count)
                                                            {
                                                                if (m_lstColumnGroupFilter[iTmp].ID == (int)FieldNames.Body.AccountGroup)
                                                                {
                                                                    m_lstColumnGroupFilter[iTmp].Tag = oTmpNPD;
                                                                    break;
                                                                }
                                                                iTmp++;
                                                            }
                                                        }
                                                        // Only the first matching body column is processed.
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
            }

            // Customer/book field handling. Parts of it still run while loading, for example the
            // currency locking and the letter-of-credit filter.
            if (objProp.FieldId == (int)FieldNames.Header.Customer)
            {
                // The checks in this block need a real account selection.
                if (optControl.SelectedID > 0)
                {
                    // Do the recal only if this is manual
                    if (!m_bLoading && GlobalPref.Preferences.GetValue(PreferenceCategories.Vouchering, (int)VoucheringPref.BillStatus) > 0 && m_bSalesType && 
                        !FConvert.IsItInwardVoucher(m_iVoucherType))                
                    {
                        // The overdue-bill check runs for manual sales documents that are not
                        // inward, when the BillStatus preference is on. It also requires either
                        // UpdateFA or a voucher type whose masked high byte equals 0x1600.
                        if (m_objVoucherSettings.Misc.UpdateFA || ((m_iVoucherType & 0xff00) == 0x1600))
                        {
                            // The server returns pairs in which ID is a message code and Tag is a
                            // number of days. A result of any other type becomes null through the
                            // as cast and is skipped.
                            IdNamePair[] lstNPD = (GlobalPref.CallServeRequest(TransMethods.GetOverdueBills, optControl.SelectedID, 0, dtDate.Date).ReturnData as IdNamePair[]);
                            if (lstNPD != null)
                            {
                                for (int i = 0; i < lstNPD.Length; i++)
                                {
                                    switch (lstNPD[i].ID)
                                    {
                                        // The warning code only informs the user. The selection
                                        // stays as it is.
                                        case (byte)MessagesToUI.APPaymentTermWarn:
                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsWarn") + string.Format(". A bill is pending for {0} days.", Convert.ToInt32(lstNPD[i].Tag)),
                                                                              "Focus9", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            break;
                                        // The stop code reports the pending days and then sets
                                        // both the int and the long selection to -1.
                                        case (byte)MessagesToUI.APPaymentTermStop:
                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsStop") + string.Format(". A bill is pending for {0} days.", Convert.ToInt32(lstNPD[i].Tag)),
                                                                              "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            optControl.SelectedID = -1;
                                            optControl.SelectedIdLong = -1;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // The book and the header Code account (m_iHeaderCode, set in the Code branch
                    // below) may not be the same account. The selection is reset to 0 and the
                    // handler returns, skipping every later step including the formula refresh.
                    if (m_iHeaderCode > 0 && optControl.SelectedID == m_iHeaderCode)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDrCrCantBeSame"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                        optControl.SelectedID = 0;
                        return;
                    }
                    // m_iHeaderBookNo records the accepted book before the body-row checks below.
                    m_iHeaderBookNo = optControl.SelectedID;
                    
                    // Summary info is reset only when rows are shown in the grid but no BodyData
                    // has been built yet.
                    if (!m_bLoading && !m_bLinkLoading && !m_bSaving && !m_bResetting && grdBody.GetLastEditRowIndex() > 0 )
                    {
                        if (m_objTrans.BodyData == null)
                        {
                            SetSummaryInfo(0);
                        }
                    }


                    // No non-total body row may carry the same account as the book. A clash resets
                    // the selection to 0 and stops the handler.
                    if (m_iCodeCol > 0 && m_objTrans.BodyData != null)
                    {
                        for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                        {
                            if (m_objTrans.BodyData[i].RowType != _RowType.Total && m_objTrans.BodyData[i].Code == optControl.SelectedID)
                            {
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDrCrCantBeSame"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                                optControl.SelectedID = 0;
                                return;
                            }
                        }
                    }

                    // Schemes depend on the book, so the first row's Book is updated and the
                    // schemes are re-applied in remove-then-apply order.
                    if (!m_bLoading && !m_bFromConvert && m_Schemes != null)
                    {
                        if (m_objTrans.BodyData != null)
                        {
                            m_objTrans.BodyData[0].Book = optControl.SelectedID;
                        }
                        await RemoveSchemes();
                        await ApplyScheme(-1);
                    }

                    // The account type of the selected book decides the currency and due-date
                    // handling below. If reading or converting it fails, m_BookHeader keeps its
                    // previous value.
                    try
                    {
                        m_BookHeader = (AccountTypes)Convert.ToByte(optControl.GetMandatoryValue("iAccountTypeId"));
                    }
                    catch (Exception)
                    { }

                    // If it is the DEbitor/Creditor, then the following code needs to be executed
                    if ((m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Both) || (m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Book))
                    {
                        // The due date comes from the book's credit days as a plain day count, so
                        // the due-date type is reset to 0.
                        m_iDueDateType = 0;
                        
                        try
                        {
                            m_iDueDateValue = Convert.ToInt32(optControl.GetMandatoryValue("iCreditDays"));
                        }
                        catch (Exception)
                        { }

                        // With the Book setting the due date is set now. With Both it is set later
                        // from the payment term, and only when the account has one.
                        if (m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Book)
                            SetHeaderDueDate();
                    }
                    
                    {
                        // When the voucher keeps a cheque series, the next cheque number for this
                        // ledger is fetched from the server and shown.
                        if (!m_bLoading && m_objVoucherSettings.Misc.MaintainChequeSeries)
                        {
                            Output objOut = null;
                            // The wait cursor is shown only for the duration of the blocking
                            // server call and is restored when the using block disposes it.
                            using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
                            {
                                objOut = GlobalPref.CallServeRequest(TransMethods.GetLedgerChequeSeries, optControl.SelectedID);
                            }
                            if (objOut.ReturnData != null)
                            {
                                // The cheque-number field is found by the field name "sChequeNo"
                                // and may be either a text box or an option control.
                                HeaderFieldProperties[] lst = m_lstHeaderFields.Where(p => p.FieldName == "sChequeNo").ToArray<HeaderFieldProperties>();
                                if (lst.Length > 0)
                                {
                                    if (lst[0].Control is FControls.FTextBox)
                                        (lst[0].Control as FControls.FTextBox).Text = objOut.ReturnData.ToString();
                                    else
                                        (lst[0].Control as FOptionControl).Text = objOut.ReturnData.ToString();
                                }
                                    
                            }
                        }
                    }
                    

                    // During a load the currency field is located by a linear scan. If there are 6
                    // header fields and currency is at index 2, the scan stops at 2; with no
                    // currency field it ends at 6, which equals Count.
                    if (m_bLoading)
                    {
                        int iCurrencyField = 0;
                        for (; iCurrencyField < m_lstHeaderFields.Count; iCurrencyField++)
                        {
                            if (m_lstHeaderFields[iCurrencyField].FieldId == (int)FieldNames.Header.Currency)
                                break;
                        }

                        // iCurrencyField equals Count when the header has no currency field.
                        if ((iCurrencyField != m_lstHeaderFields.Count) && (m_BookHeader == AccountTypes.Cash))
                        {

                            // Check if the book has an associated currency. If it does, make the
                            // default currency readonly
                            int iIDVal = 0;
                            // A Cash book with a default currency locks the currency field, so a
                            // loaded cash voucher keeps its book's currency.
                            string strIDValue = Convert.ToString(optControl.GetMandatoryValue("iDefaultCurrency"));
                            if (strIDValue != string.Empty)
                            {
                                iIDVal = Convert.ToInt32(strIDValue);

                            }

                            if ((m_BookHeader == AccountTypes.Cash) && (iIDVal > 0))
                            {
                                (m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl).IsEnabled = false;
                            }
                        }
                    }
                    
                    // Interactive change: the book's default currency, if it has one, is pushed
                    // into the header currency field.
                    if (!m_bLoading && ! m_bLinkLoading )
                    {
                        int iCurrencyField = 0;
                        for (; iCurrencyField < m_lstHeaderFields.Count; iCurrencyField++)
                        {
                            if (m_lstHeaderFields[iCurrencyField].FieldId == (int)FieldNames.Header.Currency)
                                break;
                        }

                        if (iCurrencyField != m_lstHeaderFields.Count)
                        {
                            // Check if the book has an associated currency. If it does, make the
                            // default currency readonly
                            if (m_BookHeader == AccountTypes.Cash || m_BookHeader == AccountTypes.Employee || 
                                m_BookHeader == AccountTypes.Customer || m_BookHeader == AccountTypes.Supplier)
                            {
                                // iDefaultCurrency comes from the selected book. An empty value
                                // leaves 0, and no currency is set.
                                int iIDVal = 0;
                                string strIDValue = Convert.ToString(optControl.GetMandatoryValue("iDefaultCurrency"));
                                if (strIDValue != string.Empty)
                                {
                                    iIDVal = Convert.ToInt32(strIDValue);
                                }

                                // Setting the currency also runs its Leave handler and a nested
                                // pass through this handler. That pass takes the Currency branch
                                // below, which refreshes local exchange rates and open-bill rows.
                                if (iIDVal > 0)
                                {
                                    (m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl).SelectedID = iIDVal;
                                    optGeneric_Leave(m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl, null);
                                    optGeneric_SelectedIDChanged(m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl, null);

                                    // m_iHeaderLocExchangeIndex is an index into m_lstHeaderFields
                                    // for the local exchange-rate text box. It is filled only when
                                    // that field exists, with a currency and a book both chosen.
                                    if (m_iHeaderLocExchangeIndex > 0 && iIDVal > 0 && optControl.SelectedID > 0)
                                    {
                                        // The rate is requested for the branch tag value of row 0,
                                        // the book currency, the home currency preference, the
                                        // voucher date and the current time.
                                        Output objOut = GlobalPref.CallServeRequest(TransMethods.GetExchangeRate,
                                            GetTagValue(0, GlobalPref.Pref.FATag), iIDVal, (int)GlobalPref.Preferences.GetValue(PreferenceCategories.General, (int)GeneralPref.HomeCurrency), dtDate.Date, global::Focus.Common.DataStructs.Time.Now.Value);
                                        if (objOut != null)
                                        {
                                            decimal decTemp = Convert.ToDecimal(objOut.ReturnData);
                                            // A missing rate comes back as 0. The user is told,
                                            // and the field is still written with 0.
                                            if (decTemp == 0)
                                            {
                                                FMessageBox.Show("Local exchange rate has not been defined.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            }
                                            (m_lstHeaderFields[m_iHeaderLocExchangeIndex].Control as FControls.FTextBox).FText = decTemp.ToString();
                                        }
                                    }
                                }

                                // Cash books lock the currency field once it has been set from the
                                // book.
                                if (m_BookHeader == AccountTypes.Cash)
                                {
                                    if (iIDVal > 0)
                                    {
                                        (m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl).IsEnabled = false;
                                    }
                                }
                            }
                            else if (iCurrencyField != m_lstHeaderFields.Count)
                            {
                                (m_lstHeaderFields[iCurrencyField].Control as FControls.FOptionControl).IsEnabled = true;
                            }
                        }
                    }

                    // With PostVAT on, the tax-code column is re-evaluated for purchase or sales
                    // invoices and orders. The voucher type is compared on its masked high byte.
                    if (m_objVoucherSettings.Misc.PostVAT)
                    {
                        if (((m_iVoucherType & 0xff00) == (int)VoucherTypes.PurchaseInvoice) ||
                                       (m_iVoucherType & 0xff00) == (int)VoucherTypes.PurchaseOrder ||
                              (m_iVoucherType & 0xff00) == (int)VoucherTypes.SalesInvoice ||
                             (m_iVoucherType & 0xff00) == (int)VoucherTypes.SalesOrder)
                        {
                            // The first body column named "taxcode" (case-insensitive) with a
                            // default value starting with "#" is used. The text after "#" is a
                            // formula evaluated per row, so "#abc" evaluates "abc".
                            for (int i = 0; i < grdBody.Columns.Count; i++)
                            {
                                if (grdBody.Columns[i].Name.ToLower() == "taxcode" && !string.IsNullOrEmpty((grdBody.Columns[i].Tag as FieldProperties).DefaultValue)
                                    && (grdBody.Columns[i].Tag as FieldProperties).DefaultValue.StartsWith("#"))
                                {
                                    int lastRow = grdBody.GetLastEditRowIndex();
                                    for (int k = 0; k < lastRow; k++)
                                    {
                                        decimal decTemp = EvaluateBodyFormula((grdBody.Columns[i].Tag as FieldProperties).DefaultValue.Substring(1), k);
                                        // Each edited row gets its own evaluated tax code, written
                                        // through the decimal overload of SetCellText.
                                        grdBody.SetCellText(k, i, decTemp);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                // Preload the payment terms of the selected account
                HeaderFieldProperties[] lstPmtTerm = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.PmtTerm).ToArray<HeaderFieldProperties>();
                // The payment term follows the selected account, but only for interactive changes
                // with a real selection and a payment-term field present.
                if (lstPmtTerm.Length > 0 && !m_bLoading && optControl.SelectedID > 0)
                {
                    FOptionControl optPmtTerm = lstPmtTerm[0].Control as FOptionControl;
                    int iPmtTerm = 0;
                    try
                    {
                        // iPaymentTerms is read from the account. A failed conversion leaves 0,
                        // which clears the payment-term selection below.
                        iPmtTerm = Convert.ToInt32(optControl.GetMandatoryValue("iPaymentTerms"));
                    }
                    catch (Exception)
                    { }

                    if (iPmtTerm > 0)
                    {
                        // The nested pass through this handler takes the PmtTerm branch below when
                        // the Both setting is active, so the due date can be set from the term
                        // there and again just after.
                        optPmtTerm.SelectedID = iPmtTerm;
                        optGeneric_Leave(optPmtTerm, null);
                        optGeneric_SelectedIDChanged(optPmtTerm, null);

                        if (m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Both)
                        {
                            try
                            {
                                // With Both, the due-date type and value come from the payment
                                // term rather than from the book's credit days. Conversion
                                // failures keep the previous values.
                                m_iDueDateType = Convert.ToInt32(optPmtTerm.GetMandatoryValue("iDueDateType"));
                                m_iDueDateValue = Convert.ToInt32(optPmtTerm.GetMandatoryValue("iDueDateValue"));
                            }
                            catch (Exception)
                            { }
                            SetHeaderDueDate();
                        }
                    }
                    else
                    {
                        // -1 clears the payment-term selection when the account has none.
                        optPmtTerm.SelectedID = -1;
                    }
                }

                // Filter the letters of credit of the selected account
                HeaderFieldProperties[] lstLC = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.LetterOfCredit).ToArray<HeaderFieldProperties>();
                // The letter-of-credit selection is always cleared first, then its list is
                // filtered for the new account.
                if (lstLC.Length > 0)
                {
                    FOptionControl optLC = lstLC[0].Control as FOptionControl;
                    optLC.SelectedID = -1;
                    if (optControl.SelectedID > 0)
                    {
                        // Reloading a saved voucher that has an LC uses a loose filter: account
                        // and direction for sales, none otherwise. This lets the saved LC be found
                        // whatever its status or expiry.
                        if (m_bLoading && m_objTrans.Header.LC > 0)
                        {
                            // For sales, iTransactionType is 1 for inward documents and 0
                            // otherwise.
                            if (FConvert.IsItSales(m_iVoucherType))
                                optLC.Filter = string.Format("iAccountId={0} and iTransactionType={1}", optControl.SelectedID.ToString(), m_bInwardsDoc ? 1 : 0);
                            else
                                optLC.Filter = "";
                        }
                        else if (!FConvert.IsItSales(m_iVoucherType))
                        {
                            // For non-sales vouchers the filter keeps LCs whose status is not 2 or
                            // 5 and that have not expired by the voucher date. It does not filter
                            // by account.
                            optLC.Filter = string.Format("iStatusID not in (2,5) and iExpiryDate >= {0}", dtDate.Date);
                        }
                        else if (!FConvert.IsItOrder(m_iVoucherType))
                        {
                            // Sales documents that are not orders also restrict the LCs to the
                            // selected account and the document direction.
                            optLC.Filter = string.Format("iStatusID not in (2,5) and iAccountId={0} and iTransactionType={1} and iExpiryDate >= {2}", optControl.SelectedID.ToString(), m_bInwardsDoc ? 1 : 0, dtDate.Date);
                        }
                        else
                        {
                            // Sales orders accept only LCs with status 4, together with the
                            // account, direction and expiry conditions.
                            optLC.Filter = string.Format("iStatusID=4 and iAccountId={0} and iTransactionType={1} and iExpiryDate >= {2}", optControl.SelectedID.ToString(), m_bInwardsDoc ? 1 : 0, dtDate.Date);
                        }
                    }
                }

                // Restrict the items to those supplied by the selected account
                if (m_bSalesType && m_iItemCol > 0 && (m_objVoucherSettings.Inventory.InventoryFlag & 0x100000UL) > 0)
                {
                    // The supplier condition is appended straight after m_strItemFilter with no
                    // separator added. It limits items to products whose other-details record
                    // names this account as supplier.
                    string strSupplierFilter = m_strItemFilter + string.Format("a.iMasterId in (select iMasterId from muCore_Product_OtherDetails_Details where iSupplier = {0})", optControl.SelectedID);
                    // The filter is set on both the column definition and its option control, so
                    // both the column and its editor apply the supplier restriction.
                    grdBody.Columns[m_iItemCol].Filter = strSupplierFilter;
                    grdBody.GetOptionControl(m_iItemCol).Filter = strSupplierFilter;

                    string strItem = string.Empty;
                    // Each row's item cell is written as "0" and then back to its previous value,
                    // so the grid sees a change of value in every row under the new filter.
                    for (int i = 0; i < ((object[][])grdBody.ArrayDataSource).Length; i++)
                    {
                        strItem = grdBody.GetValue(i, m_iItemCol).ToString();
                        grdBody.SetCellText(i, m_iItemCol, "0", true);
                        grdBody.SetCellText(i, m_iItemCol, strItem, true);
                    }
                }

                // Link-related values are rechecked only when the customer really changed from
                // LastSelectedID.
                if (optControl.SelectedID != optControl.LastSelectedID)
                {
                    CheckForLinkValueChanges((int)FieldNames.Header.Customer, -1, 0);
                }
            }
            else if (objProp.FieldId == (int)FieldNames.Header.PmtTerm && m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Both)
            {
                // Payment-term branch, used only when credit days come from both the book and the
                // term. The term's due-date type and value drive the header due date.
                if (optControl.SelectedID > 0)
                {
                    // Check if the pmt term has an associated credit days field. If it does, preload it into the Due date
                    // fields
                    try
                    {
                        m_iDueDateType = Convert.ToInt32(optControl.GetMandatoryValue("iDueDateType"));
                        m_iDueDateValue = Convert.ToInt32(optControl.GetMandatoryValue("iDueDateValue"));
                    }
                    catch (Exception)
                    { }
                    // SetHeaderDueDate runs even if the reads failed, in which case it uses the
                    // previous due-date values.
                    SetHeaderDueDate();
                }
            }
            else if (objProp.FieldId == (int)FieldNames.Header.Code && optControl.SelectedID > 0)
            {
                // Code branch. The accepted account is kept in m_iHeaderCode so that the book
                // branch above can reject a book equal to it.
                if (optControl.SelectedID > 0)
                {
                    m_iHeaderCode = optControl.SelectedID;

                    try
                    {
                        // The account type of the code account is stored in m_CodeHeader. A failed
                        // read keeps the old value.
                        m_CodeHeader = (AccountTypes)Convert.ToByte(optControl.GetMandatoryValue("iAccountTypeId"));
                    }
                    catch (Exception)
                    { }
                    // When credit days come from the Account setting, the code account's credit
                    // days set the due date as a plain day count.
                    if (m_iPickCreditDaysFrom == (int)GetHeaderDefaults.Account)
                    {
                        m_iDueDateType = 0;

                        try
                        {
                            m_iDueDateValue = Convert.ToInt32(optControl.GetMandatoryValue("iCreditDays"));
                        }
                        catch (Exception)
                        { }
                        SetHeaderDueDate();
                    }

                    // As in the book branch, summary info is reset only when grid rows exist but
                    // no BodyData is built.
                    if (!m_bLoading && !m_bLinkLoading && !m_bSaving && !m_bResetting && grdBody.GetLastEditRowIndex() > 0)
                    {
                        if (m_objTrans.BodyData == null)
                        {
                            SetSummaryInfo(0);
                        }
                    }
                }

            }
            else if (objProp.FieldId == (int)FieldNames.Header.ProductionName && optControl.SelectedIdLong > 0)
            {
                // Production orders are identified by the long id, so this branch tests
                // SelectedIdLong rather than SelectedID.
                long iSelectedID = optControl.SelectedIdLong;
                // The order's due date is read as an integer and compared directly with
                // dtDate.Date. A value of 0 means no due date and disables the check.
                int iDueDt = Convert.ToInt32(optControl.GetMandatoryValue("iDueDate"));

                // These production preferences go to the receipt server calls, and can gain
                // costing percentages before the receipt request.
                Focus.MRP.DataStructs.ProdPreferences prodPref = new Focus.MRP.DataStructs.ProdPreferences();
                prodPref.DecimalsInQty = GlobalPref.Pref.DecimalsInQty;
                prodPref.GeneralRoundOff = GlobalPref.DefaultCurrency.GeneralRoundOff;
                prodPref.RoundingType = (RoundingType)GlobalPref.DefaultCurrency.RoundingType;

                // Consumption issues after the order's due date are refused. An edited voucher
                // keeps its data but has Save disabled; a new voucher has its selection cleared.
                // Either way the handler stops.
                if ((((m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousConsumptionIssue) || ((m_iVoucherType & 0xff00) == (int)VoucherTypes.ContractorConsumptionIssue))
                    && dtDate.Date > iDueDt && iDueDt > 0)
                {
                    FMessageBox.Show("Raw materials cannot be issued after due date.", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    if (m_objTrans.Header.Flags.Editing)
                    {
                        rbnTrans.DisableButton("btn_Save");
                    }
                    else
                    {
                        optControl.SelectedIdLong = optControl.SelectedID = 0;
                    }
                    return;
                }

                // Check if a Purchase order has been raised for this Production  order
                if ((Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)Modules.PUR) > 0)
                {
                    // When the purchasing module bit is set, a purchase order must exist for the
                    // production order. Otherwise the voucher is reloaded (when editing) or the
                    // screen is reset, and the handler stops.
                    bool isPOExists = (bool)GlobalPref.CallServeRequest(TransMethods.IsPOExistsForAProduction, iSelectedID).ReturnData;

                    if (!isPOExists)
                    {
                        FMessageBox.Show("Purchase order for this Production Order is Pending, you cannot continue with this transaction", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // Editing reloads the saved voucher by its number, which drops the invalid
                        // choice. A new voucher resets the screen instead.
                        if (m_objTrans.Header.Flags.Editing)
                        {
                            await LoadVoucher(txtDocNo.Text);
                        }
                        else
                        {
                            await ResetScreen(false, true, false);
                        }
                        return;

                    }
                }

                if ((m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousRawMaterialsReturn)
                {

                    // For raw-material returns the server returns two flags: whether an issue to
                    // production exists, and whether the date order is valid.
                    Output objOpsForDoc = GlobalPref.CallServeRequest(TransMethods.IsIssueToProductionExistsForAProduction, iSelectedID, dtDate.Date);
                    // When the first flag is true, the second is read as well, so the returned
                    // array must have at least two elements.
                    bool[] lstOps = (bool[])objOpsForDoc.ReturnData;

                    if (lstOps != null && lstOps.Length > 0)
                    {
                        if (!lstOps[0])
                        {
                            FMessageBox.Show("Issue to production for the Selected Production order is not done", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            if (m_objTrans.Header.Flags.Editing)
                            {
                                await LoadVoucher(txtDocNo.Text);
                            }
                            else
                            {
                                await ResetScreen(false, true, false);
                            }
                            return;

                        }

                        //**** This function for the Server function is designed for ByDocs too. So the function name remains the same for all.
                        if (!lstOps[1])
                        {
                            FMessageBox.Show("Receipt From production date cannot be prior to Issue date", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

                            if (m_objTrans.Header.Flags.Editing)
                            {
                                await LoadVoucher(txtDocNo.Text);
                            }
                            else
                            {
                                await ResetScreen(false, true, false);
                            }
                            return;

                        }
                    }
                }

                // With process-wise production entry off, the whole order is loaded into the body
                // here. With it on, only the process order list is filtered and the load waits for
                // the ProdOrdNo branch.
                if (GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.ProcWiseProdEntry) == 0)
                {
                    // The DueDate header field's text box holds the maximum issue or receipt
                    // quantity. It is written from m_dMaxIssueRct below and read back when
                    // editing.
                    HeaderFieldProperties[] lstMaxQty = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.DueDate).ToArray<HeaderFieldProperties>();
                    Output objOutput = null;
                    Output objOutputMax = null;

                    if (lstMaxQty.Length > 0)
                    {
                        // Issue types are consumption issues, production issues and the exact
                        // receipt-from-process type. That last type counts as an issue here but is
                        // excluded from the subtraction below.
                        bool bIsIssue = (m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousConsumptionIssue || (m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousProductionIssue ||
                            m_iVoucherType == (int)VoucherTypes.AnonymousReceiptFromProcess;
                        bool bIsRcptFromProcess = m_iVoucherType == (int)VoucherTypes.AnonymousReceiptFromProcess;

                        decimal decOrderQty = 0;
                        try
                        {
                            // The order quantity from the production order. A failed read leaves
                            // 0.
                            decOrderQty = Convert.ToDecimal(optControl.GetMandatoryValue("fQuantity"));
                        }
                        catch (Exception)
                        { }

                        // New vouchers ask the server for the quantity already moved. Issue types
                        // subtract it from the order quantity (order 100, already issued 30 gives
                        // a maximum of 70); other types use the returned value as is.
                        if (!m_objTrans.Header.Flags.Editing)
                        {
                            objOutputMax = GlobalPref.CallServeRequest(TransMethods.GetMaxQtyToReceipFromProd, m_iVoucherType, iSelectedID);
                            if (objOutputMax.ReturnData != null)
                            {
                                if ((bIsIssue && m_iVoucherType != (int)VoucherTypes.AnonymousReceiptFromProcess) || (m_iVoucherType & 0xff00) == (int)VoucherTypes.ContractorConsumptionIssue)
                                    m_dMaxIssueRct = decOrderQty - Convert.ToDecimal(objOutputMax.ReturnData);
                                else
                                    m_dMaxIssueRct = Convert.ToDecimal(objOutputMax.ReturnData);
                            }
                        }
                        else
                        {
                            // When editing, the maximum is taken from the DueDate text box, so
                            // that box must hold a decimal.
                            m_dMaxIssueRct = Convert.ToDecimal((lstMaxQty[0].Control as FControls.FTextBox).FText);
                        }

                        // For new receipts with nothing available, the user is only warned.
                        // Loading of the body still goes on.
                        if (!m_objTrans.Header.Flags.Editing && !bIsIssue && (m_iVoucherType & 0xff00) != (int)VoucherTypes.ContractorConsumptionIssue && m_dMaxIssueRct == 0)
                        {
                            FMessageBox.Show("Issues to production not available for this production order", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }

                        // While loading a saved voucher, its own ProductionSize is added back. A
                        // maximum of 40 with 10 already on this voucher becomes 50.
                        if (m_bLoading)
                            m_dMaxIssueRct += m_objTrans.Header.ProductionSize;

                        // The excess-issue and BOM-wise issue preferences travel with the issue
                        // request as id/value pairs.
                        List<IdNamePair> lstProdPref = new List<IdNamePair>();
                        lstProdPref.Add(new IdNamePair() { ID = (int)ManufacturingPref.IssueExcessQty, Tag = GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.IssueExcessQty) });
                        lstProdPref.Add(new IdNamePair() { ID = (int)ManufacturingPref.IssueBOMWise, Tag = GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.IssueBOMWise) });

                        // The body is rebuilt from the server only for interactive selection. A
                        // load keeps the saved rows.
                        if (!m_bLoading)
                        {
                            (lstMaxQty[0].Control as FControls.FTextBox).FText = m_dMaxIssueRct.ToString();

                            // Contractor consumption issues first fetch issue rows. Their
                            // quantities are negated and their gross amounts summed so that the
                            // total can be charged to the output row later.
                            decimal decContractorGross = 0;
                            List<TransBody> lstBody = new List<TransBody>();
                            if ((m_iVoucherType & 0xff00) == (int)VoucherTypes.ContractorConsumptionIssue)
                            {
                                objOutput = GlobalPref.CallServeRequest(TransMethods.GetIssueDocData, iSelectedID, m_dMaxIssueRct, lstProdPref, bIsRcptFromProcess);
                                if (objOutput.ReturnData != null)
                                {
                                    objProductionRetData = (Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData;
                                    lstBody.AddRange(((Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData).arrTransBody);
                                    for (int i = 0; i < lstBody.Count; i++)
                                    {
                                        // Negation turns the fetched issue lines into
                                        // opposite-signed rows. For example, a quantity of 4
                                        // becomes -4.
                                        lstBody[i].Sales.Quantity *= decimal.MinusOne;
                                        decContractorGross += lstBody[i].Sales.OrigGross;
                                    }
                                }
                            }

                            if (bIsIssue)
                            {
                                objOutput = GlobalPref.CallServeRequest(TransMethods.GetIssueDocData, iSelectedID, m_dMaxIssueRct, lstProdPref, bIsRcptFromProcess);
                            }
                            else
                            {
                                // Costing Percentages
                                if (GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.CostingPercentages) > 0)
                                {
                                    // With costing percentages on, the output split is fetched. If
                                    // there is more than one output, the user may adjust it in a
                                    // dialog; an accepted dialog also passes the adjusted split to
                                    // the receipt request through prodPref.
                                    this.lstProdOutPutCostingPerData = null;

                                    Output objOutputPer = GlobalPref.CallServeRequest(TransMethods.FetchProdOutPutCostingData, iSelectedID, 0);
                                    this.lstProdOutPutCostingPerData = (List<Focus.MRP.DataStructs.ProdOutPutCostingPerData>)objOutputPer.ReturnData;
                                    if (this.lstProdOutPutCostingPerData.Count > 1)
                                    {
                                        wndProdCostPercentAdjustments frm = new wndProdCostPercentAdjustments();
                                        frm.lstCostPercentageData = lstProdOutPutCostingPerData;
                                        bool? bRet = frm.ShowDialog();

                                        if (bRet.HasValue && bRet == true)
                                        {
                                            prodPref.ProdOutPutCostingPercentages = frm.lstCostPercentageData;
                                            this.lstProdOutPutCostingPerData = prodPref.ProdOutPutCostingPercentages;
                                        }
                                    }
                                    else
                                    {
                                        // With one output or none, no costing split is kept.
                                        this.lstProdOutPutCostingPerData = null;
                                    }
                                }
                                // Receipt types fetch receipt rows, passing the preferences
                                // assembled above.
                                objOutput = GlobalPref.CallServeRequest(TransMethods.GetReceiptDocData, iSelectedID, m_dMaxIssueRct, prodPref);
                            }

                            if (objOutput.ReturnData != null)
                            {
                                TransBody[] arrBody = null;
                                if (bIsIssue)
                                {
                                    // For issues, the server rows are appended after any
                                    // contractor rows. Rate is rounded by currency rules, quantity
                                    // to the configured decimals, and gross is recomputed from the
                                    // rounded values.
                                    objProductionRetData = (Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData;
                                    lstBody.AddRange(((Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData).arrTransBody);
                                    arrBody = lstBody.ToArray();
                                    for (int i = 0; i < arrBody.Length; i++)
                                    {
                                        arrBody[i].Sales.OrigRate = FConvert.RoundOff(arrBody[i].Sales.OrigRate, GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType);
                                        // For example, a quantity of 2.3333 with 2 quantity
                                        // decimals becomes 2.33, and gross is then the rounded
                                        // rate × 2.33.
                                        arrBody[i].Sales.Quantity = Math.Round(arrBody[i].Sales.Quantity, (int)GlobalPref.Pref.DecimalsInQty);
                                        arrBody[i].Sales.OrigGross = arrBody[i].Sales.OrigRate * arrBody[i].Sales.Quantity;
                                    }
                                }
                                else
                                {
                                    // For receipts the server returns an object array: element 0
                                    // is the TransBody rows and element 1 is the production order
                                    // header.
                                    object[] objReceiptDoc = (object[])objOutput.ReturnData;
                                    lstBody.AddRange((TransBody[])objReceiptDoc[0]);
                                    arrBody = lstBody.ToArray();
                                    objProductionHeader = (Focus.MRP.DataStructs.ProductionOrderHeader)objReceiptDoc[1];
                                }

                                // When contractor consumption was summed, the last row's rate is
                                // set so that its gross equals that sum. For example, 500 over a
                                // quantity of 20 gives a rate of 25 and a gross of 500.
                                if (decContractorGross != 0)
                                {
                                    arrBody[arrBody.Length - 1].Sales.OrigRate = decContractorGross / arrBody[arrBody.Length - 1].Sales.Quantity;
                                    arrBody[arrBody.Length - 1].Sales.OrigGross = arrBody[arrBody.Length - 1].Sales.OrigRate * arrBody[arrBody.Length - 1].Sales.Quantity;
                                }

                                if (arrBody.Length > 0)
                                {
                                    // BodyData is assigned before PrefetchMasters and
                                    // DisplayBodyData, which work from the new rows.
                                    m_objTrans.BodyData = arrBody;
                                    await PrefetchMasters();
                                    using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
                                    {
                                        // The wait cursor covers only the grid display. Summary
                                        // and totals are refreshed after the rows are on screen.
                                        await DisplayBodyData(arrBody, 0, true, CallingDisplayFrom.Display, LinkField.Amount, 0);
                                    }
                                    SetSummaryInfo(0);
                                    grdBody.RefreshTotals();

                                    // The first row's rate and product are kept as the preload
                                    // rate and output item.
                                    m_dRatePreload = arrBody[0].Sales.OrigRate;
                                    m_iOutputiItem = arrBody[0].Sales.Product;
                                    if (!bIsIssue)
                                    {
                                        // For receipts, each row's displayed gross is recorded in
                                        // m_lstReceiptGross, in row order, after display, so it
                                        // reflects any rounding the grid applied.
                                        m_lstReceiptGross.Clear();
                                        for (int i = 0; i < arrBody.Length; i++)
                                        {
                                            m_lstReceiptGross.Add(Convert.ToDecimal(grdBody.GetText(i, m_iGrossCol)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Process-wise entry limits the process order control to the chosen production
                    // order. This needs a ProdOrdNo header field; without one, indexing [0]
                    // throws.
                    FOptionControl oControlProcProdCode = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.ProdOrdNo).ToArray<HeaderFieldProperties>()[0].Control as FControls.FOptionControl;

                    oControlProcProdCode.Filter = string.Format(" iProdOrderId = {0}", optControl.SelectedIdLong);
                }
            }
            else if (objProp.FieldId == (int)FieldNames.Header.ProdOrdNo && optControl.SelectedID > 0)
            {
                // Process order branch: the same flow as above, but for one process of the
                // production order, using the partial issue and receipt server calls.
                HeaderFieldProperties[] lstDueDate = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.DueDate).ToArray<HeaderFieldProperties>();
                HeaderFieldProperties[] lstProductionName = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.ProductionName).ToArray<HeaderFieldProperties>();

                Focus.MRP.DataStructs.ProdPreferences prodPref = new Focus.MRP.DataStructs.ProdPreferences();
                prodPref.DecimalsInQty = GlobalPref.Pref.DecimalsInQty;
                prodPref.GeneralRoundOff = GlobalPref.DefaultCurrency.GeneralRoundOff;
                prodPref.RoundingType = (RoundingType)GlobalPref.DefaultCurrency.RoundingType;

                if (lstDueDate.Length > 0 && lstProductionName.Length > 0)
                {
                    // The production order id comes from the ProductionName control. The process
                    // id is this control's own selection.
                    long iSelectedID = (lstProductionName[0].Control as FOptionControl).SelectedIdLong;
                    Output objOutput = null;

                    Output objOutputWS = null;

                    bool isProduction = (m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousConsumptionIssue || (m_iVoucherType & 0xff00) == (int)VoucherTypes.AnonymousProductionIssue ||
                        m_iVoucherType == (int)VoucherTypes.AnonymousReceiptFromProcess;
                    // bIsProdOrRec marks the receipt types and is sent with the partial issue
                    // request.
                    bool bIsProdOrRec = m_iVoucherType == (int)VoucherTypes.AnonymousReceiptFromProcess || m_iVoucherType == (int)VoucherTypes.ContractorReceiptFromProcess ||
                        m_iVoucherType == (int)VoucherTypes.AnonymousProductionReceipt || m_iVoucherType == (int)VoucherTypes.ContractorProductionReceipt;

                    decimal decOrderQty = 0;
                    try
                    {
                        decOrderQty = Convert.ToDecimal((lstProductionName[0].Control as FOptionControl).GetMandatoryValue("fQuantity"));
                    }
                    catch (Exception)
                    { }

                    // The server returns an object array: element 0 is the quantity already issued
                    // and element 1 is the quantity pending for the process.
                    objOutputWS = GlobalPref.CallServeRequest(TransMethods.GetMaxQtyToReceipFromProd, m_iVoucherType, iSelectedID, optControl.SelectedID);
                    if (objOutputWS.ReturnData != null)
                    {
                        object[] arrQty = (object[])objOutputWS.ReturnData;
                        decimal decIssuedQty = Convert.ToDecimal(arrQty[0]);
                        decimal decPendingQty = Convert.ToDecimal(arrQty[1]);
                        // A positive pending quantity replaces the order quantity. With order 100,
                        // pending 60 and issued 20, issue types get 60 - 20 = 40; other types get
                        // 20.
                        if (decPendingQty > 0)
                            decOrderQty = decPendingQty;

                        if ((isProduction && m_iVoucherType != (int)VoucherTypes.AnonymousReceiptFromProcess) || (m_iVoucherType & 0xff00) == (int)VoucherTypes.ContractorConsumptionIssue)
                            m_dMaxIssueRct = decOrderQty - decIssuedQty;
                        else
                            m_dMaxIssueRct = decIssuedQty;
                    }

                    // As in the production branch, a loaded voucher adds back its own
                    // ProductionSize.
                    if (m_bLoading)
                        m_dMaxIssueRct += m_objTrans.Header.ProductionSize;

                    List<IdNamePair> lstProdPref = new List<IdNamePair>();
                    lstProdPref.Add(new IdNamePair() { ID = (int)ManufacturingPref.IssueExcessQty, Tag = GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.IssueExcessQty) });
                    lstProdPref.Add(new IdNamePair() { ID = (int)ManufacturingPref.IssueBOMWise, Tag = GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.IssueBOMWise) });

                    // Only interactive selection writes the maximum into the DueDate box and
                    // reloads the body.
                    if (!m_bLoading)
                    {
                        (lstDueDate[0].Control as FControls.FTextBox).FText = m_dMaxIssueRct.ToString();

                        decimal decContractorGross = 0;
                        List<TransBody> arrTmpBody = new List<TransBody>();
                        // Contractor consumption issues fetch partial issue rows first, negate
                        // their quantities and sum their gross, as in the production branch.
                        if ((m_iVoucherType & 0xff00) == (int)VoucherTypes.ContractorConsumptionIssue)
                        {
                            objOutput = GlobalPref.CallServeRequest(TransMethods.GetPartialIssueDocData, iSelectedID, optControl.SelectedID, m_dMaxIssueRct, lstProdPref, bIsProdOrRec);
                            if (objOutput.ReturnData != null)
                            {
                                objProductionRetData = (Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData;
                                arrTmpBody.AddRange(((Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData).arrTransBody);
                                for (int i = 0; i < arrTmpBody.Count; i++)
                                {
                                    arrTmpBody[i].Sales.Quantity *= decimal.MinusOne;
                                    decContractorGross += arrTmpBody[i].Sales.OrigGross;
                                }
                            }
                        }

                        if (isProduction)
                        {
                            objOutput = GlobalPref.CallServeRequest(TransMethods.GetPartialIssueDocData, iSelectedID, optControl.SelectedID, m_dMaxIssueRct, lstProdPref, bIsProdOrRec);
                        }
                        else
                        {
                            // Costing Percentages
                            if (GlobalPref.Preferences.GetValue(PreferenceCategories.Manufacturing, (int)ManufacturingPref.CostingPercentages) > 0)
                            {
                                this.lstProdOutPutCostingPerData = null;

                                // The costing split is requested for this specific process, not
                                // for process 0 as in the production branch.
                                Output objOutputPer = GlobalPref.CallServeRequest(TransMethods.FetchProdOutPutCostingData, iSelectedID, optControl.SelectedID);
                                this.lstProdOutPutCostingPerData = (List<Focus.MRP.DataStructs.ProdOutPutCostingPerData>)objOutputPer.ReturnData;
                                if (this.lstProdOutPutCostingPerData.Count > 1)
                                {
                                    wndProdCostPercentAdjustments frm = new wndProdCostPercentAdjustments();
                                    frm.lstCostPercentageData = lstProdOutPutCostingPerData;
                                    bool? bRet = frm.ShowDialog();

                                    if (bRet.HasValue && bRet == true)
                                    {
                                        prodPref.ProdOutPutCostingPercentages = frm.lstCostPercentageData;
                                        this.lstProdOutPutCostingPerData = prodPref.ProdOutPutCostingPercentages;
                                    }
                                }
                                else
                                {
                                    this.lstProdOutPutCostingPerData = null;
                                }
                            }
                            // Process receipts use the partial receipt call with the process id
                            // and the maximum quantity.
                            objOutput = GlobalPref.CallServeRequest(TransMethods.GetPartialReceiptDocData, iSelectedID, optControl.SelectedID, m_dMaxIssueRct, prodPref);
                        }

                        if (objOutput.ReturnData != null)
                        {
                            TransBody[] arrTransData = null;
                            if (isProduction)
                            {
                                objProductionRetData = (Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData;
                                arrTmpBody.AddRange(((Focus.MRP.DataStructs.ProductionReturnData)objOutput.ReturnData).arrTransBody);
                                arrTransData = arrTmpBody.ToArray();
                                for (int i = 0; i < arrTransData.Length; i++)
                                {
                                    // Rate rounding goes through this class's RoundOff rather than
                                    // FConvert.RoundOff; quantity and gross are handled as in the
                                    // production branch.
                                    arrTransData[i].Sales.OrigRate = RoundOff(arrTransData[i].Sales.OrigRate, GlobalPref.DefaultCurrency.GeneralRoundOff, GlobalPref.DefaultCurrency.RoundingType);
                                    arrTransData[i].Sales.Quantity = Math.Round(arrTransData[i].Sales.Quantity, (int)GlobalPref.Pref.DecimalsInQty);
                                    arrTransData[i].Sales.OrigGross = arrTransData[i].Sales.OrigRate * arrTransData[i].Sales.Quantity;
                                }
                            }
                            else
                            {
                                // Here element 0 of the receipt result is a ProductionReturnData
                                // whose rows are appended. In the production branch it is the row
                                // array itself.
                                object[] objReceiptDoc = (object[])objOutput.ReturnData;
                                objProductionRetData = (Focus.MRP.DataStructs.ProductionReturnData)objReceiptDoc[0];
                                arrTmpBody.AddRange(objProductionRetData.arrTransBody);
                                arrTransData = arrTmpBody.ToArray();
                                objProductionHeader = (Focus.MRP.DataStructs.ProductionOrderHeader)objReceiptDoc[1];
                            }

                            // Contractor gross is moved onto the last row, so that row's gross
                            // equals the consumed total.
                            if (decContractorGross != 0)
                            {
                                arrTransData[arrTransData.Length - 1].Sales.OrigRate = decContractorGross / arrTransData[arrTransData.Length - 1].Sales.Quantity;
                                arrTransData[arrTransData.Length - 1].Sales.OrigGross = arrTransData[arrTransData.Length - 1].Sales.OrigRate * arrTransData[arrTransData.Length - 1].Sales.Quantity;
                            }

                            // Display, summary and the recorded receipt gross follow the same
                            // sequence as the production branch.
                            if (arrTransData.Length > 0)
                            {
                                m_objTrans.BodyData = arrTransData;
                                await PrefetchMasters();
                                using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
                                {
                                    await DisplayBodyData(arrTransData, 0, true, CallingDisplayFrom.Display, LinkField.Amount, 0);
                                }
                                SetSummaryInfo(0);
                                grdBody.RefreshTotals();

                                m_dRatePreload = arrTransData[0].Sales.OrigRate;
                                m_iOutputiItem = arrTransData[0].Sales.Product;
                                if (!isProduction)
                                {
                                    m_lstReceiptGross.Clear();
                                    for (int i = 0; i < arrTransData.Length; i++)
                                    {
                                        m_lstReceiptGross.Add(Convert.ToDecimal(grdBody.GetText(i, m_iGrossCol)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (GlobalPref.Pref.FATag > 0 && objProp.MasterTypeId == GlobalPref.Pref.FATag)
            {
                // Branch-tag (FATag) header: on interactive change, the currency choices and the
                // local exchange rate follow the branch.
                if (!m_bLoading && !m_bLinkLoading)
                {
                    int iCurrencyId = 0;
                    // The branch's iCurrencyId is read as text. An empty value leaves 0.
                    string strCurrencyId = Convert.ToString(optControl.GetMandatoryValue("iCurrencyId"));
                    if (strCurrencyId != string.Empty)
                        iCurrencyId = Convert.ToInt32(strCurrencyId);

                    // With currencies restricted by branch, the currency field allows only the
                    // home default currency and the branch currency, for example "iCurrencyId in
                    // (1, 5)". A branch without a currency removes the restriction.
                    if (GlobalPref.Preferences.GetValue(PreferenceCategories.General, (int)GeneralPref.RestrictCurrencyByBranch) > 0)
                    {
                        HeaderFieldProperties[] lstCurrency = m_lstHeaderFields.Where(p => p.FieldId == (int)FieldNames.Header.Currency).ToArray<HeaderFieldProperties>();
                        if (iCurrencyId > 0)
                        {
                            if (lstCurrency.Length > 0)
                                (lstCurrency[0].Control as FOptionControl).ExtraFilter = string.Format("iCurrencyId in ({0}, {1})", GlobalPref.DefaultCurrency.CurrencyId, iCurrencyId);
                        }
                        else if (lstCurrency.Length > 0)
                        {
                            (lstCurrency[0].Control as FOptionControl).ExtraFilter = "";
                        }
                    }

                    // The local rate is refreshed from the branch control with the current
                    // m_iCurrencyId, passing true from this branch.
                    if (GlobalPref.Preferences.GetValue(PreferenceCategories.General, (int)GeneralPref.UseLocalExchangeRate) > 0)
                        UpdateLocalExchangeRate(optControl, m_iCurrencyId, true);
                }
            }
            else if (objProp.FieldId == (int)FieldNames.Header.Currency && !m_bLoading && optControl.SelectedID != optControl.LastSelectedID)
            {
                // Currency change: the local rate is refreshed from the first branch-tag header
                // control with the new currency, passing false from this branch.
                if (GlobalPref.Preferences.GetValue(PreferenceCategories.General, (int)GeneralPref.UseLocalExchangeRate) > 0 && GlobalPref.Pref.FATag > 0)
                {
                    HeaderFieldProperties[] lstFATag = m_lstHeaderFields.Where(p => p.MasterTypeId == GlobalPref.Pref.FATag).ToArray<HeaderFieldProperties>();
                    if (lstFATag.Length > 0)
                        UpdateLocalExchangeRate(lstFATag[0].Control as FOptionControl, optControl.SelectedID, false);
                }

                // With a bill-wise column, every edited row whose code or book account is an
                // employee, customer or supplier is queued in m_lstOpenBillPop, so its bill
                // references are revisited.
                if (m_iBillwiseCol > 0)
                {
                    int iLastEditIndex = grdBody.GetLastEditRowIndex();
                    if (iLastEditIndex >= 0)
                    {
                        for (int i = 0; i < iLastEditIndex; i++)
                        {
                            bool bOpenBill = false;
                            if (m_lstBodyCodeType.Count > i)
                            {
                                // The Count check only guards the lookup by position. The lookup
                                // itself matches ID equal to the row index.
                                AccountTypes iValType = (AccountTypes)m_lstBodyCodeType.Where(p => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                                if (iValType == AccountTypes.Employee || iValType == AccountTypes.Customer || iValType == AccountTypes.Supplier)
                                   bOpenBill = true;
                            }

                            if (!bOpenBill && m_lstBodyBookType.Count > i)
                            {
                                AccountTypes iValType = (AccountTypes)m_lstBodyBookType.Where(p => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                                if (iValType == AccountTypes.Employee || iValType == AccountTypes.Customer || iValType == AccountTypes.Supplier)
                                    bOpenBill = true;
                            }

                            if (bOpenBill)
                            {
                                // A row index is queued only once.
                                if (m_lstOpenBillPop.Where(p => p == i).ToArray<int>().Length == 0)
                                    m_lstOpenBillPop.Add(i);
                            }                                

                        }
                        
                    }
                }
            }

            // Warehouse-type header (InvTag) that is not an extra header: it records whether the
            // warehouse keeps bins and, on interactive change, clears stock details tied to the
            // old warehouse.
            if (objProp.MasterTypeId == GlobalPref.Pref.InvTag && (objProp.FieldId & (int)FieldTag.HeaderExtra) == 0 && GlobalPref.Pref.InvTag > 0)
            {
                if (!m_bLoading)
                    m_bBatchModified = true;

                // A null or empty bDontMaintainBin counts as false, which means bins are
                // maintained.
                object oBin = optControl.GetMandatoryValue("bDontMaintainBin");
                bool bNoBin = false;
                if (oBin != null)
                {
                    if (oBin.ToString() != string.Empty)
                    {
                        bNoBin = Convert.ToBoolean(oBin);
                    }
                }
                // The second warehouse and the main warehouse keep separate no-bin flags.
                if (objProp.FieldId == (int)FieldNames.Header.Warehouse2)
                {
                    m_bNoWH2Bin = bNoBin;
                }
                else
                {
                    m_bNoWHBin = bNoBin;
                }

                // Only an interactive change of the main warehouse clears the dependent batch,
                // bin, RMA and reservation data. The second warehouse is left alone.
                if (!m_bLoading && objProp.FieldId != (int)FieldNames.Header.Warehouse2)
                {
                    //Clear the controls that are dependent on this
                    if (m_iBatchCol > 0 && !FConvert.IsItInwardVoucher(m_iVoucherType))
                    {
                        // Batches are cleared only for outward documents. The cached batch list
                        // and every non-empty batch cell in the edited rows are emptied.
                        m_lstInvBatches.Clear();
                        int iLastRowIndex = grdBody.GetLastEditRowIndex();

                        for (int j = 0; j < iLastRowIndex; j++)
                        {
                            if (grdBody[j, m_iBatchCol] != null && grdBody[j, m_iBatchCol] != string.Empty)
                                grdBody.SetCellText(j, m_iBatchCol, "", true);
                        }
                    }

                    if (m_iBinsCol > 0)
                    {
                        m_lstBins.Clear();
                        // Both bin caches are emptied along with the bin cells.
                        m_lstBins2.Clear();
                        int iLastRowIndex = grdBody.GetLastEditRowIndex();

                        for (int j = 0; j < iLastRowIndex; j++)
                        {
                            if (grdBody[j, m_iBinsCol] != null && grdBody[j, m_iBinsCol] != string.Empty)
                                grdBody.SetCellText(j, m_iBinsCol, "", true);
                        }
                    }

                    // RMA numbers are cleared only when the document is not inward.
                    if (m_iRMACol > 0 && !m_bInwardsDoc)
                    {
                        m_lstRMANos.Clear();
                        int iLastRowIndex = grdBody.GetLastEditRowIndex();

                        for (int j = 0; j < iLastRowIndex; j++)
                        {
                            if (grdBody[j, m_iRMACol] != null && grdBody[j, m_iRMACol] != string.Empty)
                                grdBody.SetCellText(j, m_iRMACol, "", true);
                        }
                    }

                    if (m_iReserveCol > 0)
                    {
                        // Reservations are cleared the same way, by emptying the cache and then
                        // the cells.
                        m_lstReservation.Clear();

                        int iLastRowIndex = grdBody.GetLastEditRowIndex();

                        for (int j = 0; j < iLastRowIndex; j++)
                        {
                            if (grdBody[j, m_iReserveCol] != null && grdBody[j, m_iReserveCol] != string.Empty)
                                grdBody.SetCellText(j, m_iReserveCol, "", true);
                        }
                    }

                    // For transfers without a bin column, the header warehouse may not match any
                    // row's body warehouse. The first body tag column of the warehouse master type
                    // is used for the comparison.
                    if (FConvert.IsItTransfer(m_iVoucherType) && optControl.SelectedID > 0 && m_iBinsCol < 0)
                    {
                        int iLastRow = grdBody.GetLastEditRowIndex();
                        int iLocBodyTag = -1;
                        for (int i = 0; i <  m_lstTagsColIndex.Count; i++)
                        {
                            if ((grdBody.Columns[m_lstTagsColIndex[i]].Tag as FieldProperties).MasterTypeId == GlobalPref.Pref.InvTag)
                            {
                                iLocBodyTag = m_lstTagsColIndex[i];
                                break;
                            }
                        }
                        if (iLastRow > 0  && iLocBodyTag >= 0)
                        {
                            for (int i = 0; i < iLastRow; i++)
                            {
                                // The first clashing row shows the error and resets the header
                                // selection to 0.
                                if (grdBody.GetValue(i, iLocBodyTag) == optControl.SelectedID)
                                {
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgIssRcvCantBeSame"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    optControl.SelectedID = 0;
                                    break;
                                }
                            }

                        }

                    }
                }                   
            }

            if (!m_bLoading && objProp.MasterTypeId > 0)
            {
                // A change of the ledger tag or offset ledger tag master also queues open-bill
                // rows, using the same employee, customer or supplier test as the Currency branch.
                if (m_iBillwiseCol > 0 && ( objProp.MasterTypeId == GlobalPref.Preferences.GetValue(PreferenceCategories.Vouchering, (int)VoucheringPref.LedgerTag) || objProp.MasterTypeId == GlobalPref.Preferences.GetValue(PreferenceCategories.Vouchering, (int)VoucheringPref.OffsetLedgerTag)))
                {
                    int iLastEditIndex = grdBody.GetLastEditRowIndex();
                    if (iLastEditIndex >= 0)
                    {
                        for (int i = 0; i < iLastEditIndex; i++)
                        {
                            bool bOpenBill = false;
                            if (m_lstBodyCodeType.Count > i)
                            {
                                AccountTypes iValType = (AccountTypes)m_lstBodyCodeType.Where(p => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                                if (iValType == AccountTypes.Employee || iValType == AccountTypes.Customer || iValType == AccountTypes.Supplier)
                                    bOpenBill = true;
                            }

                            if (!bOpenBill && m_lstBodyBookType.Count > i)
                            {
                                AccountTypes iValType = (AccountTypes)m_lstBodyBookType.Where(p => p.ID == i).ToArray<IdNamePair>()[0].Tag;
                                if (iValType == AccountTypes.Employee || iValType == AccountTypes.Customer || iValType == AccountTypes.Supplier)
                                    bOpenBill = true;
                            }

                            if (bOpenBill)
                            {
                                if (m_lstOpenBillPop.Where(p => p == i).ToArray<int>().Length == 0)
                                    m_lstOpenBillPop.Add(i);
                            }

                        }

                    }
                }
            }

            // Link-related values are rechecked for this field whenever the selection differs from
            // LastSelectedID.
            if (optControl.SelectedID != optControl.LastSelectedID)
            {
                CheckForLinkValueChanges(objProp.FieldId, -1, 0);
            }


            // If it is an inventory header, need to save it in the preferences
            if ((objProp.FieldId & (int)FieldTag.HeaderExtra) > 0 && m_objTrans.HeaderExtra != null)
            {
                // Extra header fields keep their value in HeaderExtra, keyed by FieldId. If no
                // entry exists yet, FillHeader is called instead of adding one here.
                Boolean bExtraHeaderFound = false;
                for (int i = 0; i < m_objTrans.HeaderExtra.Length; i++)
                {
                    if (m_objTrans.HeaderExtra[i].ID == objProp.FieldId)
                    {
                        m_objTrans.HeaderExtra[i].Tag = optControl.SelectedID;
                        bExtraHeaderFound = true;
                        break;
                    }
                }
                if (!bExtraHeaderFound)
                    FillHeader();
            }

            // If it is a new voucher, inscode combo has changed and this is a fresh
            // transaction, then change the series if necessary
            if (!m_objTrans.Header.Flags.Editing && (sender as FOptionControl).OptionType == OptionControlType.InsCode &&
                (sender as FOptionControl).MasterTypeId > (int)MasterType.ItemType)
            {
                // New vouchers whose instrument-code control changes may switch the numbering
                // series. A series matches when its Type is above Normal and Type - 2 equals the
                // control's master type, so master type 7 matches series Type 9.
                bool bSeriesFound = false;
                if (m_objVoucherSettings.VoucherSeries != null)
                {
                    for (int r = 0; r < m_objVoucherSettings.VoucherSeries.Length; r++)
                    {
                        if (m_objVoucherSettings.VoucherSeries[r].Type > (int)InstCodeType.Normal &&
                            (m_objVoucherSettings.VoucherSeries[r].Type - 2) == (sender as FOptionControl).MasterTypeId)
                        {
                            bSeriesFound = true;
                            break;
                        }
                    }
                }

                // Without a matching series the handler returns here and skips the final formula
                // refresh.
                if (!bSeriesFound)
                    return;

                // The new number is also stored in m_strOldVoucherNo, which tracks the number
                // assigned by the series.
                txtDocNo.Text = GetNewVoucherNoForSeries();
                m_strOldVoucherNo = txtDocNo.Text;
            }
            
            if (!m_bLoading && !m_bResetting)
            {
                // Header formulas are recomputed last, after every field this change set, except
                // during load or reset.
                CheckAllHeaderFieldsForFormula();
            }
        }
        #endregion

    }
}
