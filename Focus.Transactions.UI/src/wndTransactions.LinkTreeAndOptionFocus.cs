/*
 * Handles user events on the transaction window's link tree, document number box and header option
 * controls. A double click on a link node finds a target document in one of three ways: from the
 * HO server, from the links stored for grid rows, or through a base-document picker. It then opens
 * that document in a wndVoucherPopup, or constructs one from the current header. Focusing an
 * option control records it and its selected id, builds its lookup filters from other header
 * values, evaluates # defaults and runs on-enter rules and external modules. Leaving it updates
 * info fields, currency precision or cheque checks, the mandatory error, on-leave rules and
 * external modules, then recomputes read-only # defaults. The shared fields m_objLastControl and
 * m_iLastHeaderMasterId connect these handlers, and m_bLoading and m_bResetting hold back later
 * steps while set.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Documents;
using FControls;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.MRP.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using Focus.Security.DataStructs;
using Focus.Synchronization.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using FocusWpfControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// This class handles all transacions in the Focus Package
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Handles the Child Link Node Double Click
        /// </summary>
        private async void objLinkCtrl_NodeDoubleClick(object sender, IdNamePair e)
        {
            // Double-clicking the node of the current voucher type itself does nothing.
            if (e.ID == m_iVoucherType) return;

            // iTransId ends as a positive reference id to open, -1 to construct a new linked
            // popup, or 0 when nothing was found. arrLinkedItems and bExistOnHOServer are set only
            // by the HO server branch.
            Int64 iTransId = 0;
            IdNamePair[] arrLinkedItems = null;
            bool bExistOnHOServer = false;

            //If the link node that is clickd
            if (m_objTrans.Header.HeaderId > 0 && m_objVoucherSettings.NextVouchers.Where(p => p.ID == e.ID).ToArray().Length > 0)
            {
                // Reached only for a saved document (HeaderId > 0) whose settings list the clicked
                // type as a next voucher. The server is asked, with both voucher types and a
                // transaction id, whether matching documents exist on the HO server.
                long lTransId = 0;
                if (grdBody.SelectedRowIndex != null && grdBody.SelectedRowIndex.Length > 0)
                {
                    // Column 0 of the first selected grid row holds the body id, and its
                    // loaded-data entry supplies the transaction id. If no entry matches, or no
                    // row is selected, the negated header id is sent instead, e.g. header 120
                    // gives -120.
                    var arrLoaded = m_lstLoadedData.Where(p => p.BodyId == Convert.ToInt32(grdBody.GetText(grdBody.SelectedRowIndex[0],0))).ToArray();
                    lTransId = arrLoaded.Length > 0 ? arrLoaded[0].transactionId : -m_objTrans.Header.HeaderId;
                }
                else
                    lTransId = -m_objTrans.Header.HeaderId;
                
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.IsBaseDocAvaliableOnHOServer, m_iVoucherType, e.ID, lTransId);
                // Non-null data is read as an array of id/name pairs to list. Null makes iTransId
                // -1, which sends control to the final branch that constructs a new
                // wndVoucherPopup.
                if (objOutput.ReturnData != null)
                {
                    arrLinkedItems = (IdNamePair[])objOutput.ReturnData;
                    bExistOnHOServer = true;
                }
                else
                {
                    iTransId = -1;
                }
                // An empty returned array also sets iTransId to -1 while bExistOnHOServer stays
                // true. The later check then skips the open path because iTransId is negative.
                if (arrLinkedItems == null || arrLinkedItems.Length == 0)
                {
                    iTransId = -1;
                }
            }
            else if(m_objLastControl == null)
            {
                // While no option control has been focused, the link entry whose ID equals the
                // current grid row index is looked up, and the first DataLink of the clicked
                // voucher type gives the reference id. No match leaves iTransId 0, so nothing
                // opens.
                IdNamePair[] lstRowId = m_lstLinks.Where(p => p.ID == grdBody.CurrentRowIndex).ToArray();
                if (lstRowId.Length > 0)
                {
                    DataLink[] arrLink = lstRowId[0].Tag as DataLink[];
                    if (arrLink != null)
                    {
                        arrLink = arrLink.Where(p => p.VoucherType == e.ID).ToArray();
                        if (arrLink.Length > 0)
                            iTransId = arrLink[0].RefId;
                    }
                }
            }
            else
            {
                // The link key puts the clicked type in the high 16 bits and the current type in
                // the low bits, since << binds before |: clicked 5 and current 3 give 5 << 16 | 3
                // = 327683.
                int iLinkId = e.ID << 16 | m_iVoucherType;
                List<IdNamePair> lstIdName = new List<IdNamePair>();
                //For Finding the One and Only Linked Base 
                if (m_lstLinks?.Count > 0)
                {
                    // Every row's links are scanned for this key, collecting one entry per
                    // distinct voucher number with its reference id in Tag. Two rows linked to the
                    // same base number therefore add a single entry.
                    for (int i = 0; i < m_lstLinks.Count; i++)
                    {
                        DataLink[] arrLink = m_lstLinks[i].Tag as DataLink[];
                        if (arrLink != null)
                        {
                            for (int j = 0; j < arrLink.Length; j++)
                            {
                                if (arrLink[j].LinkId == iLinkId)
                                {
                                    if (lstIdName.FindIndex(p => p.Name == arrLink[j].VoucherNo) == -1)
                                    {
                                        lstIdName.Add(new IdNamePair()
                                            {
                                                Tag = arrLink[j].RefId,
                                                Name = arrLink[j].VoucherNo
                                            });
                                    }
                                }
                            }
                        }
                    }
                }
                // The user picks only when more than one distinct base document matches. If the
                // dialog is cancelled, nothing is done.
                if (lstIdName.Count > 1)
                {

                    // The dialog lists the distinct base documents, and its SelectedId becomes the
                    // reference id to open.
                    wndVoucherViews objList = new wndVoucherViews(lstIdName.ToArray(), "Select base document","BASE");
                    bool? bResult = objList.ShowDialog();

                    if (bResult == true)
                    {
                        iTransId = objList.SelectedId;
                    }
                    else
                        return;
                }
                else
                {
                    // With zero or one distinct match, the current row's own link of the clicked
                    // type is used, as in the branch for no focused control.
                    IdNamePair[] lstRowId = m_lstLinks.Where(p => p.ID == grdBody.CurrentRowIndex).ToArray();
                    if (lstRowId.Length > 0)
                    {
                        DataLink[] arrLink = lstRowId[0].Tag as DataLink[];
                        if (arrLink != null)
                        {
                            arrLink = arrLink.Where(p => p.VoucherType == e.ID).ToArray();
                            if (arrLink.Length > 0)
                                iTransId = arrLink[0].RefId;
                        }
                    }
                }
            }
            // A value of 0 reaches this branch only for documents found on the HO server. With no
            // link found for the row, nothing is done.
            if (iTransId > 0 || (iTransId == 0 && bExistOnHOServer))
            {
                // Server results are shown in a picker, and a confirmed choice loads that view id
                // into a fresh popup.
                if (bExistOnHOServer)
                {
                    if (arrLinkedItems.Length > 0)
                    {
                        wndVoucherViews objList = new wndVoucherViews(arrLinkedItems, "Select document", "Raise document");
                        bool? bResult = objList.ShowDialog();

                        if (bResult == true)
                        {
                            wndVoucherPopup objTrans = new wndVoucherPopup();
                            await objTrans.LoadDocAsync(e.ID, objList.VoucherViewId);
                        }
                        else if(objList.VoucherViewId == -2)
                        {
                            // A dialog closed without confirmation but with view id -2 constructs
                            // a popup from the current type, clicked type and header id. This is
                            // the same call used when iTransId is negative.
                            new wndVoucherPopup(m_iVoucherType, e.ID, m_objTrans.Header.HeaderId);
                        }
                    }
                }
                else
                {
                    // A link found locally opens the referenced document by its transaction id.
                    wndVoucherPopup objTrans = new wndVoucherPopup();
                    await objTrans.LoadDocAsync(e.ID, iTransId, LoadTransactionBy.LoadbyTransId);
                }
            }
            else if (iTransId < 0)
                new wndVoucherPopup(m_iVoucherType, e.ID, m_objTrans.Header.HeaderId);
        }

        /// <summary>
        /// Handles LostFocus for Document Number Combo Box. 
        /// </summary>
        private async void txtDocNo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only a changed number triggers a load, so leaving the box without edits does not
            // reload the voucher.
            if (txtDocNo.Text != m_strOldVoucherNo)
            {
                // The ribbon is disabled while the voucher loads so its commands cannot act on a
                // half-loaded document. It is enabled again after the await.
                rbnTrans.IsEnabled = false;
                await LoadVoucher(txtDocNo.Text);
                rbnTrans.IsEnabled = true;
                // A header id of 0 or less after loading leaves the typed text in place, so
                // surrounding blanks are trimmed from it.
                if (m_objTrans.Header.HeaderId <= 0)
                {
                    txtDocNo.Text = txtDocNo.Text.TrimStart();         // txtDocNo contains lot no as well ,so we have to trim 
                    txtDocNo.Text = txtDocNo.Text.TrimEnd();
                }

                // Storing the final text makes the next focus loss compare against it, so the same
                // number is not loaded twice.
                m_strOldVoucherNo = txtDocNo.Text;
            }
        }
        
        /// <summary>
        /// Handles the GotFocus event for Master option Controls
        /// </summary>
        private async void optGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            // Expand the Header when focus set to any Field .                
            if (btnToggleHeader.Content as string == "1" && m_bToggleHeader == false)
                MaximizeHeader(false);

            // The last focused option control is kept. objLinkCtrl_NodeDoubleClick takes its
            // branch for no focused control only while this is still null.
            m_objLastControl = (FOptionControl)sender;
            FOptionControl objControl = (FOptionControl)sender;
            
            // optGeneric_Leave compares this value with the selection at leave time to decide
            // whether voucher-level field rules run.
            m_iLastHeaderMasterId = objControl.SelectedID;   //Used for Vertical Tab alignment
            
            // The header field entry that owns this control is found by reference. If none
            // matches, index 0 is used.
            int iIndex=0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == objControl)
                {
                    iIndex = i;
                    break;
                }
            }
            // Account master fields receive the value currently held for the FA tag as their
            // lookup parameter.
            if (m_lstHeaderFields[iIndex].MasterTypeId == (int)Masters.UI.StudioSettings.Account)
            {
               objControl.Param = GetTagValue(0,GlobalPref.Pref.FATag);
            }

            if (m_lstHeaderFields[iIndex].FieldId == (int)HeaderFields.Godowns)
            {
                // The godown lookup is filtered only when some header field is of the inventory
                // tag master type. That tag's current value limits rows to warehouse id 0 or less,
                // or equal to it.
                if (m_lstHeaderFields.Where(p => p.MasterTypeId == GlobalPref.Pref.InvTag).ToArray().Length > 0)
                {
                    int iInvId = GetTagValue(0,GlobalPref.Pref.InvTag);
                    // Outside these three voucher types the order status range 2 to 3 is added,
                    // e.g. inventory value 8 gives "iOrderStatus BETWEEN 2 AND 3 AND (iWareHouseId
                    // <= 0 OR iWareHouseId = 8) ". Without an inventory value only the status
                    // range applies.
                    if (m_iVoucherType != (int)Vouchers.MaterialAllocation && m_iVoucherType != (int)Vouchers.OrderProcessing && m_iVoucherType != (int)Vouchers.PostingNote)
                    {
                        if (iInvId > 0)
                        {
                            if (m_iVoucherType == (int)Vouchers.MaterialAllocation)
                                ((m_lstHeaderFields[iIndex].Control) as FOptionControl).Filter = String.Format("iOrderStatus BETWEEN 3 AND 4 AND (iWareHouseId <= 0 OR iWareHouseId = {0}) ", iInvId);
                            else
                                ((m_lstHeaderFields[iIndex].Control) as FOptionControl).Filter = String.Format("iOrderStatus BETWEEN 2 AND 3 AND (iWareHouseId <= 0 OR iWareHouseId = {0}) ", iInvId);
                        }
                        else
                        {
                            if (m_iVoucherType == (int)Vouchers.MaterialAllocation)
                                ((m_lstHeaderFields[iIndex].Control) as FOptionControl).Filter = "iOrderStatus BETWEEN 3 AND 4 ";
                            else
                                ((m_lstHeaderFields[iIndex].Control) as FOptionControl).Filter = "iOrderStatus BETWEEN 2 AND 3 ";
                        }
                    }
                    else
                    {
                        // For the three listed types only the warehouse condition is set, and only
                        // when an inventory value exists.
                        if (iInvId > 0)
                            ((m_lstHeaderFields[iIndex].Control) as FOptionControl).Filter = String.Format("(iWareHouseId <= 0 OR iWareHouseId = {0}) ", iInvId);
                    }
                }
            }

            // A default containing # is a formula. A leading & means it is evaluated again even
            // when the control already has a selection; otherwise it is evaluated only when the
            // selection is 0 or less.
            if (!String.IsNullOrEmpty(m_lstHeaderFields[iIndex].DefaultValue) && m_lstHeaderFields[iIndex].DefaultValue.Contains("#"))
            {
                bool bEditMode = m_lstHeaderFields[iIndex].DefaultValue.StartsWith("&");

                if (bEditMode || (objControl as FOptionControl).SelectedID <= 0)
                {
                    VariablePar obj_VariablePar = new VariablePar();
                    // Substring drops two characters for an & default and one otherwise, so "&#F"
                    // and "#F" both yield "F". The evaluated result is converted to an int and
                    // becomes the selected id.
                    obj_VariablePar.Var = m_lstHeaderFields[iIndex].DefaultValue.Substring((bEditMode?2:1));
                    (objControl as FOptionControl).SelectedID = Convert.ToInt32(EvaluateBodyFormula(obj_VariablePar.Var,-1));
                }
            }
            
            // The account lookup is narrowed by the current value of the configured filter master.
            // With no value (0 or less), the extra filter is left unchanged in the __ case and
            // cleared in the other case.
            if (m_lstHeaderFields[iIndex].FieldId == (int)HeaderFields.Account && m_objVoucherSettings.Documents.AccountFilterMaster > 0)
            {
                if (m_objVoucherSettings.Documents.AccountFilterField.EndsWith("__"))
                {
                    int iMasterId = GetTagValue(0, m_objVoucherSettings.Documents.AccountFilterMaster);

                    if (iMasterId > 0)
                    {
                        string strMasterFilter = string.Empty;
                        // A field name ending in __ asks the server for account ids under that
                        // master, and the returned string becomes an IN list. For example "4,7"
                        // gives "a.iMasterId in (4,7)", and an empty result clears the filter.
                        Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetMastersWithParent, (int)MasterType.Account, iMasterId, m_objVoucherSettings.Documents.AccountFilterField, true);
                        if (objOutput.ReturnData != null)
                        {
                            strMasterFilter = Convert.ToString(objOutput.ReturnData);
                        }

                        if (strMasterFilter != string.Empty)
                            objControl.ExtraFilter = String.Format("a.iMasterId in ({0})", strMasterFilter);
                        else
                            objControl.ExtraFilter = "";
                    }
                }
                else
                {
                    // Otherwise the field is compared directly, e.g. field F with master id 12
                    // gives "F = 12".
                    int iMasterId = GetTagValue(0, m_objVoucherSettings.Documents.AccountFilterMaster);

                    if (iMasterId > 0)
                        objControl.ExtraFilter = String.Format("{0} = {1}", m_objVoucherSettings.Documents.AccountFilterField, iMasterId);
                    else
                        objControl.ExtraFilter = "";
                }
            }

            // HasReference is tested as a bit flag in the field id, so fields with other bits also
            // set still match.
            if ((m_lstHeaderFields[iIndex].FieldId & (int)HeaderFields.HasReference) > 0)
            {
                // Only the first voucher-master entry for this master type is used. The current
                // value of its dependent master is appended to the field's own base filter.
                VWVoucherMasters[] arrReferFrom = m_objVoucherSettings.Documents.VoucherMasters.Where(p => p.MasterType == m_lstHeaderFields[iIndex].MasterTypeId).ToArray();
                if (arrReferFrom.Length > 0 && arrReferFrom[0].DependentMaster > 0)
                {
                    if (m_lstHeaderFields[iIndex].Filter != null)
                        objControl.Filter = m_lstHeaderFields[iIndex].Filter;
                    else
                        objControl.Filter = string.Empty;

                    int iMasterId = GetTagValue(0, arrReferFrom[0].DependentMaster);

                    if (iMasterId > 0)
                    {
                        // The leading space keeps the join well formed: base X with dependent
                        // value 9 on field N gives "X AND N = 9", and an empty base gives " N =
                        // 9".
                        string strFilter = string.Format(" {0} = {1}", arrReferFrom[0].FieldName, iMasterId);
                        if (objControl.Filter == string.Empty)
                            objControl.Filter = strFilter;
                        else
                            objControl.Filter += " AND" + strFilter;
                    }
                }
            }
                        
            // Only the first filter criterion is used, and assigning Filter here replaces whatever
            // the steps above set.
            if (m_lstHeaderFields[iIndex].FilterCriteria != null && m_lstHeaderFields[iIndex].FilterCriteria.Length > 0)
            {
                string strFilter = m_lstHeaderFields[iIndex].FilterCriteria[0].FilterOnColumn;
                int iOperatorID = m_lstHeaderFields[iIndex].FilterCriteria[0].OperatorID;

                strFilter = strFilter + "=";
                // CompareWith 1 takes the value of another header field, read through
                // GetFieldValues. A null value becomes 0, so column C gives "C=0".
                if (m_lstHeaderFields[iIndex].FilterCriteria[0].CompareWith == 1)
                {
                    IdNamePair[] idNamePair = new IdNamePair[1];
                    idNamePair[0] = new IdNamePair();
                    idNamePair[0].ID = m_lstHeaderFields[iIndex].FilterCriteria[0].FilterFieldID;
                    GetFieldValues(ref idNamePair, false, true);
                    if (idNamePair[0].Tag == null) idNamePair[0].Tag = 0;
                    strFilter = strFilter + Convert.ToString(idNamePair[0].Tag);
                    objControl.Filter = strFilter;
                }
                else if (m_lstHeaderFields[iIndex].FilterCriteria[0].CompareWith == 0)
                {
                    // CompareWith 0 compares with fixed text written as an N-prefixed literal with
                    // single quotes doubled, e.g. A'B gives N'A''B'. For master fields, sName and
                    // sCode are prefixed with "a.".
                    string strVal = m_lstHeaderFields[iIndex].FilterCriteria[0].FilterField;
                    if (m_lstHeaderFields[iIndex].MasterTypeId > 0)
                    {
                        if (strFilter == "sName=" || strFilter == "sCode=")
                            strFilter = "a." + strFilter;
                    }
                    strFilter = strFilter + "N'" + strVal?.Replace("'", "''") + "'";
                    objControl.Filter = strFilter;
                }
            }
             

            /// CALL ON ENTER RULE (FIELD BASED RULE)
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0 && IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iIndex].FieldId))
            {
                // Voucher rules fire on enter only if this field appears in some voucher rule. The
                // Edit or NewRecord flag is matched against whether the document is being edited,
                // and every active on-enter rule for that mode is applied, not only rules naming
                // this field.
                Rules[] arrRule = null;
                if (m_objTrans.Header.Flags.Editing)
                    arrRule = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter && p.Edit && p.IsRuleActive).ToArray();
                else
                    arrRule = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter && p.NewRecord && p.IsRuleActive).ToArray();
                if (arrRule.Length > 0)
                    ApplyRule(arrRule, objControl.Text, false, true);
            }

            /// CALL ON ENTER RULE (GRID BASED RULE)
            if (m_lstHeaderFields[iIndex].Rules != null && m_lstHeaderFields[iIndex].Rules.Length > 0)
            {
                // Rules attached to the header field itself need only be active and on-enter. The
                // third ApplyRule argument is true here and false for voucher rules.
                Rules[] arrRule = m_lstHeaderFields[iIndex].Rules.Where(p => p.onEnter && p.IsRuleActive).ToArray();
                if (arrRule.Length > 0)
                    ApplyRule(arrRule, objControl.Text, true, true);
            }

                
            // External modules registered for the GotFocus event run only when external modules
            // are enabled, and a true return triggers ProcessAfterExternalModule.
            if (m_bExternalModules)
            {
                if (m_lstHeaderFields[iIndex].ExternalModules != null && m_lstHeaderFields[iIndex].ExternalModules.Length > 0)
                {
                    if (m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (byte)FieldExternalModuleEvents.GotFocus).ToArray().Length > 0)
                    {
                        FConvert.LogFile("Trans.log", "External module calling");
                        if (CallExternalModuleOnField(FieldExternalModuleEvents.GotFocus, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName,0))
                        {
                            FConvert.LogFile("Trans.log", "External module Returned");
                            try
                            {
                                await ProcessAfterExternalModule(true, true);
                            }
                            catch (Exception ex)
                            {
                                // Clearing the loading and resetting flags on failure matters
                                // because optGeneric_Leave skips external modules, the info panel
                                // and the default refresh while these flags are set.
                                m_bLoading = false;
                                m_bResetting = false;
                                FConvert.LogFile("Trans.log", "Exception in External module " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Leave event for Master option Controls
        /// </summary>
        /// <param name="o">Holds argument for Selected ID and Name as well as other Column values</param>
        private async void optGeneric_Leave(object sender, OptionArgs o)
        {
            FOptionControl objOptionCtrl = (FOptionControl)sender;

            // The id saved at GotFocus is captured before it is overwritten, so voucher-level
            // rules below run only when the selection changed during this visit.
            int iOldMasterId = m_iLastHeaderMasterId;    //Used for Vertical Tab alignment
            m_iLastHeaderMasterId = objOptionCtrl.SelectedID;

            int iIndex = 0;

            // In view mode, info columns tied to this field's index are filled from the named
            // columns of the selected row. Each value goes into a password box or a text box,
            // chosen by the target field's behaviour.
            if (m_bView)
            {
                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                {
                    if (m_lstHeaderFields[i].Control == objOptionCtrl)
                    {
                        iIndex = i;
                        break;
                    }
                }

                InfoColumns[] arrInfoFields = m_lstInfoFields.Where(p => p.ColId == iIndex).ToArray();

                if (arrInfoFields.Length > 0)
                {
                    for (int j = 0; j < (arrInfoFields[0].InfoFields.Count); j++)
                    {
                        if (m_lstHeaderFields[arrInfoFields[0].InfoFields[j].ID].FieldBehaviour == (int)HeaderControlTypes.PasswordBox)
                        {
                            ((FPasswordBox)(m_lstHeaderFields[arrInfoFields[0].InfoFields[j].ID].Control)).Text = objOptionCtrl.GetMandatoryValue(arrInfoFields[0].InfoFields[j].Name).ToString();
                        }
                        else
                        {
                            ((FTextBox)(m_lstHeaderFields[arrInfoFields[0].InfoFields[j].ID].Control)).FText = objOptionCtrl.GetMandatoryValue(arrInfoFields[0].InfoFields[j].Name).ToString();
                        }
                    }
                }
            }

            // A currency change reads the exchange rate from mandatory column 0, then the
            // currency's decimals and rounding. If one of these reads fails, values read before it
            // are kept and the rest stay as they were.
            if (((FrameworkElement)objOptionCtrl).Name == "Currency")
            {
                if ((objOptionCtrl.SelectedID > 0) && (m_iCurrencyId!=objOptionCtrl.SelectedID))
                {
                    m_dExchangeRate = Convert.ToDecimal(objOptionCtrl.GetMandatoryValue((byte)0));
                    try
                    {
                        m_iNoOfDecimals = Convert.ToInt32(objOptionCtrl.GetMandatoryValue("iNoOfDecimals"));
                        m_dGeneralRoundOff = Convert.ToDecimal(objOptionCtrl.GetMandatoryValue("fGeneralRoundOff"));
                        m_iRoundingType = Convert.ToByte(objOptionCtrl.GetMandatoryValue("iRoundingType"));
                    }
                    catch (Exception ex)
                    {
                    }
                    // Recording the id stops precision from being applied again when the same
                    // currency is left again.
                    m_iCurrencyId = objOptionCtrl.SelectedID;

                    // Amount columns take the currency's decimals, and the rate column gets four
                    // more when rates are not rounded, e.g. 2 decimals give a rate precision of 6.
                    // Column indexes of 0 or less are skipped.
                    if (m_iRateCol > 0)
                    {
                        if (m_objVoucherSettings.Inventory.DoNotRoundOffRate)
                        {
                            grdBody.SetPrecision(m_iRateCol, m_iNoOfDecimals + 4);
                        }
                        else
                        {
                            grdBody.SetPrecision(m_iRateCol, m_iNoOfDecimals);
                        }
                    }

                    if (m_iGrossCol > 0)
                        grdBody.SetPrecision(m_iGrossCol, m_iNoOfDecimals);

                    if (m_iAmountCol > 0)
                        grdBody.SetPrecision(m_iAmountCol, m_iNoOfDecimals);

                    if (m_iDebitCol > 0)
                        grdBody.SetPrecision(m_iDebitCol, m_iNoOfDecimals);

                    if (m_iCreditCol > 0)
                        grdBody.SetPrecision(m_iCreditCol, m_iNoOfDecimals);

                    // The header exchange-rate text box, when present, shows the new rate.
                    if (m_iHeaderExchangeIndex >= 0)
                    {
                        (((FTextBox)(m_lstHeaderFields[m_iHeaderExchangeIndex].Control)).FText) = m_dExchangeRate.ToString();
                    }
                }
            }
            else if (((FrameworkElement)objOptionCtrl).Name == "sChequeNo" && m_objVoucherSettings.Misc.MaintainChequeSeries)
            {
                //Check Whether the Cheque No has already been Used or nor, only when it leaves 
                HeaderFieldProperties[] arrAccountDetails = m_lstHeaderFields.Where(p => p.FieldId == (int)HeaderFields.Account).ToArray();
                // The cheque number is checked on the server against this header and the selected
                // account. A false result shows the invalid-cheque message and clears the text,
                // and without an Account header field no check is made.
                if (arrAccountDetails.Length > 0 && 
                    !(bool)GlobalPref.CallServeRequest(TransMethods.CheckIssuedChqNoDetails,m_objTrans.Header.HeaderId,objOptionCtrl.Text, (arrAccountDetails[0].Control as FOptionControl).SelectedID).ReturnData)
                {                    
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidCheque"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Hand);
                    objOptionCtrl.Text = "";
                }
            }

            // The field index is looked up again here because the earlier search runs only in view
            // mode.
            iIndex = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == objOptionCtrl)
                {
                    iIndex = i;
                    break;
                }
            }
                        
            int iSelectedId = (m_lstHeaderFields[iIndex].Control as FOptionControl).SelectedID;
            long iSelectedIdLong = (m_lstHeaderFields[iIndex].Control as FOptionControl).SelectedIdLong;
            // A mandatory field is marked in error only when both the int and long selected ids
            // are 0 or less. Any other case clears the error.
            if (iSelectedId <= 0 && iSelectedIdLong <= 0 && objOptionCtrl.IsMandatory)
            {
                objFErrorProvider.SetError((m_lstHeaderFields[iIndex].Control as FOptionControl), GlobalPref.GetResourceValueResx("MandatoryFld"));
            }
            else
            {
                objFErrorProvider.SetError((m_lstHeaderFields[iIndex].Control as FOptionControl), "");
            }

            /// CALL ON LEAVE RULE (FIELD BASED RULE)
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0 &&
                IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iIndex].FieldId) &&
                iOldMasterId != iSelectedId)
            {
                 // During a load only rules marked Load are kept. Each remaining rule is then
                 // checked alone, so only rules that involve this field are applied, unlike the
                 // on-enter path.
                 Rules [] arrRule = null;
                if (m_objTrans.Header.Flags.Editing)
                    arrRule = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.Edit && p.IsRuleActive).ToArray();
                else
                    arrRule = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.NewRecord && p.IsRuleActive).ToArray();

                if (m_bLoading)
                    arrRule = arrRule.Where(p => p.Load) != null ? arrRule.Where(p => p.Load).ToArray() : null;

                List<Rules> lstRules = new List<Rules>();

                for (int i = 0; i < arrRule.Length; i++)
                {
                    if (IsFieldInRule(new Rules[] {  arrRule[i] }, m_lstHeaderFields[iIndex].FieldId))
                        lstRules.Add(arrRule[i]);
                }

                if (arrRule.Length > 0)
                    ApplyRule(lstRules.ToArray(), objOptionCtrl.Text, false, true);
            }

            /// CALL ON LEAVE RULE (GRID BASED RULE)
            if (m_lstHeaderFields[iIndex].Rules != null && m_lstHeaderFields[iIndex].Rules.Length > 0)
            {
                // Rules attached to the field run on every leave, with no check for a changed
                // selection.
                Rules[] arrRule = m_lstHeaderFields[iIndex].Rules.Where(p => p.onLeave && p.IsRuleActive).ToArray();
                if (arrRule.Length > 0)
                    ApplyRule(arrRule, objOptionCtrl.Text, true, true);
            }
           
            // External modules on leave are skipped while resetting or loading. A failure clears
            // both flags, as in optGeneric_GotFocus.
            if (!m_bResetting && this.m_bExternalModules && m_bLoading == false)
            {
                if (m_lstHeaderFields[iIndex].ExternalModules != null && m_lstHeaderFields[iIndex].ExternalModules.Length > 0)
                {
                    if (m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (byte)FieldExternalModuleEvents.LostFocus).ToArray().Length > 0)
                    {
                        if (CallExternalModuleOnField(FieldExternalModuleEvents.LostFocus, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName,0))
                        {
                            try
                            {
                                await ProcessAfterExternalModule(true, true);
                            }
                            catch (Exception ex)
                            {
                                m_bLoading = false;
                                m_bResetting = false;
                            }
                        }
                    }
                }
            }

            /// For Information Panel
            if (m_arrVWInfoPanel != null && m_arrVWInfoPanel.Length > 0 && m_bResetting == false)
            {
                // The information panel is refreshed for this field unless a reset is in progress.
                SetInfoPanelValues(m_lstHeaderFields[iIndex].FieldId);
            }

            // Read-only fields with # defaults are evaluated again after each leave of an enabled
            // control, using the header values as they now stand.
            if (m_bLoading==false && m_bResetting == false)
            {
                // This will reset the values of the control which is on leave. This feature purely depends upon the second condition 
                // second condition validates the field specific behaviour that it shold be read only and must have # as a defalt value. 

                if ((sender as UIElement).IsEnabled)
                {
                    for (int i = 0; i < m_lstHeaderFields.Count; i++)
                    {
                        if (m_lstHeaderFields[i].ReadOnly && !String.IsNullOrEmpty(m_lstHeaderFields[i].DefaultValue) && m_lstHeaderFields[i].DefaultValue.Contains("#"))
                        {
                            bool bEditMode = m_lstHeaderFields[i].DefaultValue.StartsWith("&");
                            VariablePar obj_VariablePar = new VariablePar();
                            obj_VariablePar.Var = m_lstHeaderFields[i].DefaultValue.Substring((bEditMode ? 2 : 1));
                            // Only option controls are updated. optGeneric_SelectedIDChanged is
                            // called directly with null arguments so its handling runs for the new
                            // id.
                            if (m_lstHeaderFields[i].Control is FOptionControl)
                            {
                                (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = Convert.ToInt32(EvaluateBodyFormula(obj_VariablePar.Var, -1));
                                optGeneric_SelectedIDChanged(m_lstHeaderFields[i].Control as FOptionControl, null);
                            }
                        }
                    }
                }
            }
        }
    }
}
