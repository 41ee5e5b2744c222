using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using ComboBox = FControls.FComboBox;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Control Events

        //VWVoucherSetting dynamic control events
        #region TextBox & RefTextBox Field Events

        private void txtGeneric_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Field lookup falls back to index 0 when the sender is not in m_lstHeaderFields, so
            // an unregistered control is checked against the first header field's rules.
            FTextBox ctrlSender = sender as FTextBox;
            int iFieldIndex = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == ctrlSender)
                {
                    iFieldIndex = i;
                    break;
                }
            }
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0)
            {
                // The document number box is matched in voucher rules as field id 1, whatever its
                // entry in the header list says. Any other control uses the FieldId of its header
                // entry.
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, (ctrlSender == txtDocNo) == true ? 1 : m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules = null;
                    // Voucher-level rules are picked by mode. Editing an existing voucher uses
                    // rules flagged Edit, and a new voucher uses rules flagged NewRecord. Only
                    // active rules that fire on leave are kept.
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    // While the screen is loading, only rules also flagged Load may run, so
                    // loading a saved voucher does not trigger every leave rule.
                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load == true).ToArray();
                    }
                    // IsFieldInRule is called once per rule here so that only rules with a
                    // condition on this field are passed on. The earlier call only told whether
                    // any rule at all refers to the field.
                    List<Rules> specificRuleMasterList = new List<Rules>();
                    for (int i = 0; i < arrRules.Length; i++)
                    {
                        if (IsFieldInRule(new Rules[] { arrRules[i] }, (ctrlSender == txtDocNo) == true ? 1 : m_lstHeaderFields[iFieldIndex].FieldId))
                        {
                            specificRuleMasterList.Add(arrRules[i]);
                        }
                    }
                    // The guard tests the full filtered array, not the narrowed list. ApplyRule
                    // can therefore be called with an empty list when other leave rules exist but
                    // none refer to this field.
                    if (arrRules.Length > 0 && !ApplyRule(specificRuleMasterList.ToArray(), ctrlSender.FText, false, true, 0, false))
                    {
                        // Marking the event handled cancels the focus change, so the user stays in
                        // the field until the rule passes.
                        e.Handled = true;
                    }
                }
            }
            // Field-level rules run after the voucher-level rules and can also keep focus. The
            // true third argument to ApplyRule separates them from the voucher-level call, which
            // passes false.
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onLeave == true && p.IsRuleActive == true).ToArray();
                if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.FText, true, true, 0, false))
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region PasswordBox Field Events

        /// <summary>
        /// Password fields check rules on entering as well as on leaving. This entry handler has no
        /// Load filter, so enter rules run during loading too.
        /// </summary>
        private void txtPWGeneric_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FPasswordBox ctrlSender = sender as FPasswordBox;
            int iFieldIndex = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == ctrlSender)
                {
                    iFieldIndex = i;
                    break;
                }
            }
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0)
            {
                // Unlike the text box handler, the whole filtered set is passed to ApplyRule
                // without being narrowed to rules that mention this field.
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules = null;
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, false, true, 0, false))
                    {
                        e.Handled = true;
                    }
                }
            }
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onEnter == true && p.IsRuleActive == true).ToArray();
                if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, true, true, 0, false))
                {
                    e.Handled = true;
                    // Returning after setting Handled is the last step anyway. It only matters if
                    // more steps are added below.
                    return;
                }
            }
        }

        private void txtPWGeneric_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FPasswordBox ctrlSender = sender as FPasswordBox;
            int iFieldIndex = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == ctrlSender)
                {
                    iFieldIndex = i;
                    break;
                }
            }
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0)
            {
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules;
                    if (m_objTrans.Header.Flags.Editing)

                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    // During loading, leave rules are reduced to those flagged Load, the same as
                    // in the text box handler.
                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load == true).ToArray();
                    }
                    // All active leave rules for the current mode are applied here, not only those
                    // whose conditions name this password field.
                    if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, false, true, 0, false))
                    {
                        e.Handled = true;
                    }
                }
            }
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onLeave == true && p.IsRuleActive == true).ToArray();
                if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, true, true, 0, false))
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region ComboBox Field Events
        /// <summary>
        /// Combo boxes apply the same leave rules, but a failing voucher-level rule does not set
        /// Handled, so focus still moves. Only a failing field-level rule keeps the user in the
        /// combo box.
        /// </summary>
        private void cmbGeneric_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ComboBox ctrlSender = sender as ComboBox;
            int iFieldIndex = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (m_lstHeaderFields[i].Control == ctrlSender)
                {
                    iFieldIndex = i;
                    break;
                }
            }
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0)
            {
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules;
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load == true).ToArray();
                    }
                    List<Rules> specificRuleMasterList = new List<Rules>();
                    for (int i = 0; i < arrRules.Length; i++)
                    {
                        if (IsFieldInRule(new Rules[] { arrRules[i] }, m_lstHeaderFields[iFieldIndex].FieldId))
                        {
                            specificRuleMasterList.Add(arrRules[i]);
                        }
                    }
                    // The return value of ApplyRule is ignored here on purpose. It matches the
                    // rule above, where a failed voucher-level rule does not block leaving the
                    // combo box.
                    if (arrRules.Length > 0)
                        ApplyRule(specificRuleMasterList.ToArray(), ((System.Windows.Controls.ComboBox)ctrlSender).Text, false, true, 0, false);
                }
            }
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onLeave == true && p.IsRuleActive == true).ToArray();
                if (arrRules.Length > 0 && !ApplyRule(arrRules, ((System.Windows.Controls.ComboBox)ctrlSender).Text, true, true, 0, false))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Update Local Exchange Rate on the basis of selected Currency and Voucher Date
        /// </summary>
        /// <param name="optControl">FOptionControl object</param>
        private void UpdateLocalExchangeRate(FOptionControl optControl, int iCurrencyId, bool bFromFA)
        {
            //Get the selected ID of the control
            object mValue = optControl.GetMandatoryValue("iCurrencyId");
            // The reference comparison against string.Empty only catches that exact instance. An
            // empty string from elsewhere reaches Convert.ToInt32.
            if (mValue != null && mValue != (object)string.Empty)
            {
                int iSelectedID = Convert.ToInt32(mValue);
                // The non-short-circuit & evaluates both sides. The effect is the same as &&
                // because both operands are plain bools.
                if (iSelectedID > 0 & bFromFA)
                {
                    int iFieldIndex = 0;
                    for (; iFieldIndex < m_lstHeaderFields.Count; iFieldIndex++)
                    {
                        // Searches for header field id 10, which is then treated as an option
                        // control. The loop index equals the list count when no such field is
                        // found.
                        if (m_lstHeaderFields[iFieldIndex].FieldId == 10)
                            break;
                    }
                    if (iFieldIndex != m_lstHeaderFields.Count)
                    {
                        (m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedID = iSelectedID;
                        // If the option control rejected the id, it is cleared with -1 and the
                        // currency id becomes 0, which skips the rate request below.
                        if ((m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedID <= 0)
                        {
                            (m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedIdLong = -1;
                            iSelectedID = 0;
                        }
                        iCurrencyId = iSelectedID;
                        // Calling the change and leave handlers directly makes the header field go
                        // through the same rule and rate steps as a user selection.
                        optGeneric_SelectedIDChanged(m_lstHeaderFields[iFieldIndex].Control as FOptionControl, null);
                        optGeneric_Leave(m_lstHeaderFields[iFieldIndex].Control as FOptionControl, null);
                    }
                }
                // The index must be above 0, so a local exchange rate box stored at header index 0
                // is never filled.
                if (m_iHeaderLocExchangeIndex > 0 && iCurrencyId > 0)
                {
                    //Get the output from the server
                    int iOptionID = optControl.SelectedID;
                    if (iOptionID > 0)
                    {
                        // Asks the server for the rate for this option id, the currency, currency
                        // preference 24, the voucher date and the current time.
                        Output Output = GlobalPref.CallServeRequest(TransMethods.GetLocalExchangeRate, iOptionID, iCurrencyId, Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Currency, 24), dtDate.Date, Time.Now.Value);
                        if (Output != null)
                        {
                            decimal dRate = Convert.ToDecimal(Output.ReturnData);
                            // A zero rate is still written to the box after the message, so the
                            // field shows 0 and is not left with its old value.
                            if (dRate == 0)
                            {
                                FMessageBox.Show("Local exchange rate has not been defined.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            }
                            (m_lstHeaderFields[m_iHeaderLocExchangeIndex].Control as FTextBox).FText = dRate.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is async void because rule windows are awaited inside. Exceptions after an await
        /// cannot reach the caller, and the handler returns to the dispatcher at the first await.
        /// </summary>
        private async void optGeneric_SelectedIDChanged(object sender, OptionArgs o)
        {
            FOptionControl optControl = (FOptionControl)sender;

            //Get the selected ID of the control
            object mValue = optControl.GetMandatoryValue(OptionArgs.MasterType);
            // mValue is an object, so comparing it with "" compares references. Only the interned
            // empty literal is caught.
            if (mValue != null && mValue != "")
            {
                int iSelectedID = Convert.ToInt32(mValue);
                // For controls that are not forced to a specific record, the selection is recorded
                // for analysis against the voucher date converted to the other calendar. HomeId
                // becomes the recent id, or -1 when nothing is selected.
                if (!optControl.ForceSpecific)
                {
                    int iRecentId = -1;
                    if (optControl.SelectedID > 0)
                    {
                        DateTime detTime = Time.Now.Value;
                        GlobalPref.AddCostCenterForAnalysis(optControl.FData[0].XMLMasterList[0], optControl.FData[0].MasterId, optControl.SelectedText, optControl.SelectedID, out iRecentId, GlobalPref.CalType == CalendarType.Nepali ? new Date(dtDate.Date, CalendarType.English).DotNetDate : new Date(dtDate.Date, CalendarType.Nepali).DotNetDate, detTime.ToUniversalTime());
                    }
                    optControl.HomeId = iRecentId;
                }
                if (m_lstHeaderFields.Count > 0)
                {
                    try
                    {
                        // Rule windows are only considered when the header holds more than one
                        // field of data type 12 and at least one voucher rule exists.
                        if (m_lstHeaderFields.Count(p => p.DataTypeId == 12) > 1 && optControl != null)
                        {
                            if (m_objVoucherSettings.ArrVoucherRules.Any() && optControl != null)
                            {
                                // iFieldIndex is read from the first rule's first condition but is
                                // not used afterwards. It still throws if that rule has no body or
                                // condition, and the catch then ends the handler.
                                int iFieldIndex = m_objVoucherSettings.ArrVoucherRules[0].RuleBody[0].RuleCondition[0].FieldId;
                                Rules[] arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true).ToArray();
                                foreach (Rules rule in arrRules)
                                {
                                    foreach (RuleBody body in rule.RuleBody)
                                    {
                                        foreach (RuleCondition rul in body.RuleCondition)
                                        {
                                            // A rule window opens for each "And" condition on a
                                            // header field whose default id equals the new
                                            // selection. Several matching conditions open the
                                            // window several times.
                                            if (m_lstHeaderFields.Where(k => k.FieldId == rul.FieldId).Count() > 0 && rul.Condition == "And")
                                            {
                                                if ((optControl as FOptionControl).SelectedID == m_lstHeaderFields.Where(k => k.FieldId == rul.FieldId).ToArray().FirstOrDefault().DefaultValueId)
                                                    await rule.LoadWindow(this, "", optControl.Data[0].MasterCode, iSelectedID, "");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the rule window step ends the handler. The currency, data
                        // carrier and cost-centre steps below are then skipped for this change.
                        return;
                    }
                    if (optControl.IsDataCarrier)
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            int j = 0;
                            while (j < GlobalPref.AdditionalReference.Count)
                            {
                                // When this control carries data, every other header field whose
                                // master type appears in the additional reference list becomes a
                                // data carrier too.
                                if (m_lstHeaderFields[i].MasterTypeId == Convert.ToInt32(GlobalPref.AdditionalReference[j][0]) && m_lstHeaderFields[i].MasterTypeId != optControl.Data[0].MasterId)
                                    (m_lstHeaderFields[i].Control as FOptionControl).IsDataCarrier = true;
                                j++;
                            }
                        }
                    //If control is that for the Currency
                    if (optControl.Data[0].XMLMasterList[0] == "XmlMultiCurrencyMasters")
                    {
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            // Default values that contain "#" are formulas. They are evaluated
                            // again with the new currency id when they mention this control's
                            // name.
                            if (m_lstHeaderFields[i].DefaultValue.Contains("#") && m_lstHeaderFields[i].DefaultValue.Contains(optControl.Control.Name))
                            {
                                object objResult = EvaluateBodyFormula(m_lstHeaderFields[i].DefaultValue, iSelectedID);
                                (m_lstHeaderFields[i].Control as FTextBox).FText = objResult as string;

                                //Trigger the Leave event to calculate the Book Exchange Rate
                                var lostfocus = UIElement.LostFocusEvent;
                                RoutedEventArgs re = new RoutedEventArgs(lostfocus);
                                m_lstHeaderFields[i].Control.RaiseEvent(re);
                            }

                            if (m_objVoucherSettings.ArrFinalBillFields.Contains(m_lstHeaderFields[i].FieldId))
                            {
                                // The index is -1 when there is no book exchange rate field. The
                                // server result below is written through this index without
                                // checking it.
                                int iBookExchangeRateFieldIndex = m_lstHeaderFields.FindIndex(x => x.FieldId == (int)FinalBillFields.BookExchangeRate);

                                // If Currency selected is Base Currency & Exchange Rate control is exists in the collection
                                if (iBookExchangeRateFieldIndex > -1 && Convert.ToInt32(Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Currency, Common.Attributes.Currency)) == iSelectedID)
                                {
                                    (m_lstHeaderFields[iBookExchangeRateFieldIndex].Control as FTextBox).FText = "1";
                                }

                                if (iSelectedID > 0)
                                {
                                    Output Output = GlobalPref.CallServeRequest(TransMethods.GetBookExchangeRate,
                                        iSelectedID, dtDate.Date,
                                        (((FOptionControl)(m_lstHeaderFields[i].Control)).SelectedID), m_objTrans.Header.BookId);

                                    if (Output != null)
                                    {
                                        // The return data is cast straight to decimal. Any other
                                        // boxed type throws InvalidCastException, unlike the
                                        // Convert used for the local rate.
                                        decimal dRate = Convert.ToDecimal((decimal)Output.ReturnData);
                                        (m_lstHeaderFields[iBookExchangeRateFieldIndex].Control as FTextBox).FText = dRate.ToString();
                                    }
                                    (m_lstHeaderFields[m_iHeaderLocExchangeIndex].Control as FTextBox).FText = "Fetching...";
                                    UpdateLocalExchangeRate(((FOptionControl)(m_lstHeaderFields[i].Control)), iSelectedID,
                                        optControl.Id == 10 && (o.IsChangeFromTransaction == false));
                                }
                            }
                        }
                    }
                    {
                        // Automated rules run for every selection change, even for non-currency
                        // controls and whether or not the currency branch ran.
                        ApplyAutomatedRules(sender, "Option");

                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            if (m_lstHeaderFields[i].GridCell != null)
                            {
                                int iRow = m_lstHeaderFields[i].GridCell.RowIndex;
                                int iCol = m_lstHeaderFields[i].GridCell.ColumnIndex;
                                if (m_lstHeaderFields[i].GridCell.Grid.CheckIfValidDataCell(iRow, iCol))
                                {
                                    // Walks down the column from the header's cell and stops at
                                    // the first cell that is not a valid data cell. Past the first
                                    // row, it also stops at the first cell that runs grid
                                    // processing.
                                    for (int j = iRow; j < m_lstHeaderFields[i].GridCell.Grid.TotalRows; j++)
                                    {
                                        if (m_lstHeaderFields[i].GridCell.Grid.CheckIfValidDataCell(j, iCol))
                                        {
                                            if (m_lstHeaderFields[i].GridCell.Grid.IsGridProcess(j, iCol) && j > iRow)
                                                break;
                                            if (optControl.IsFAControl)
                                            {
                                                FOptionControl optionDCControl = (FOptionControl)m_lstHeaderFields[i].Control;
                                                // For fixed asset controls, analysis is only
                                                // recorded when the previous header field has the
                                                // same master id. The inner loop ends after the
                                                // first matching row.
                                                if ((i > 0 && optControl.FData[0].MasterId ==
                                                    ((FOptionControl)m_lstHeaderFields[i - 1].Control).Data[0].MasterId))
                                                {
                                                    int iRecentId = -1;
                                                    if (optControl.SelectedID > 0)
                                                    {
                                                        GlobalPref.AddCostCenterForAnalysis(
                                                            optControl.XMLMasterLists[0],
                                                            optControl.MasterId,
                                                            optControl.SelectedText, optControl.SelectedID,
                                                            out iRecentId, GlobalPref.CalType == CalendarType.Nepali ? new Date(dtDate.Date, CalendarType.English).DotNetDate : new Date(dtDate.Date, CalendarType.Nepali).DotNetDate);
                                                    }
                                                    if (optionDCControl.XMLMasterLists[0] == "XmlDebitCreditDetails")
                                                    {
                                                        // AreValuesConflicting may change iSelectedID
                                                        // through ref. The changed value is then used by the
                                                        // later steps in this handler.
                                                        if (optionDCControl.AreValuesConflicting(ref iSelectedID))
                                                        {
                                                            optionDCControl.SelectedID = iSelectedID;
                                                        }
                                                    }
                                                    optionDCControl.HomeId = iRecentId;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (m_lstHeaderFields[i].GridCell.Grid.IsCostControl(j, iCol))
                                                {
                                                    dynamic dynData = m_lstHeaderFields[i].GridCell.Grid.GetDataCellDetails(j, iCol);
                                                    dynamic dynAdditionalData = null;
                                                    if (m_lstHeaderFields[i].GridCell.Grid.CheckAdditionalData(j, iCol))
                                                        dynAdditionalData =
                                                            m_lstHeaderFields[i].GridCell.Grid.GetAdditionalData(j,
                                                                iCol);
                                                    XMLMasterList[] arrMasterLists = dynData.XMLMasterList;
                                                    // If the cell has more than one master list and the
                                                    // first has XmlRpt 30, the additional data's lists
                                                    // are used instead. That data is null unless
                                                    // CheckAdditionalData was true.
                                                    if (arrMasterLists.Length > 1 && arrMasterLists[0].XmlRpt == 30)
                                                        arrMasterLists = dynAdditionalData.XMLMasterList;
                                                    int iId = -1;
                                                    if (optControl.SelectedID > 0)
                                                    {
                                                        GlobalPref.AddCostCenterForAnalysis(arrMasterLists[0], optControl.MasterId,
                                                            optControl.SelectedText, optControl.SelectedID, out iId,
                                                            GlobalPref.CalType == CalendarType.Nepali
                                                                ? new Date(dtDate.Date, CalendarType.English).DotNetDate
                                                                : new Date(dtDate.Date, CalendarType.Nepali).DotNetDate);
                                                    }
                                                    m_lstHeaderFields[i].GridCell.Grid.SetRecentID(iId, j, iCol);
                                                    m_lstHeaderFields[i].GridCell.Grid.UpdateHeights();
                                                    break;
                                                }
                                                else
                                                    break;
                                            }
                                        }
                                        else
                                            break;
                                    }
                                }
                            }

                            if (m_lstHeaderFields[i].DataTypeId == 12)
                            {
                                if (m_lstHeaderFields[i].MasterTypeId == optControl.MasterId)
                                {
                                    if (m_lstHeaderFields[i].Rules != null && m_lstHeaderFields[i].Rules.Length > 0)
                                    {
                                        // Keeps rules that do not fire on enter. The lists scanned
                                        // below, however, come from the voucher rules, not from
                                        // these field rules.
                                        Rules[] arrRules = m_lstHeaderFields[i].Rules.Where(p => p.onEnter == false && p.IsRuleActive == true).ToArray();
                                        if (arrRules.Length > 0)
                                        {
                                            if (m_lstHeaderFields[i].Rules != null)
                                            {
                                                List<Rules> lstRules = null;
                                                if (m_objTrans.Header.Flags.Editing)
                                                    lstRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.Edit == true && p.onLeave == true).ToList();
                                                else
                                                    lstRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.NewRecord == true && p.onLeave == true).ToList();

                                                if (lstRules != null && lstRules.Count > 0)
                                                {
                                                    foreach (Rules r in lstRules)
                                                    {
                                                        for (int ai = 0; ai < r.RuleBody.Length; ai++)
                                                        {
                                                            for (int ao = 0; ao < r.RuleBody[ai].RuleCondition.Length; ao++)
                                                            {
                                                                if (r.RuleBody[ai].RuleCondition[ao].FieldId == m_lstHeaderFields[i].FieldId)
                                                                {
                                                                    if (r.RuleBody[ai].RuleCondition[ao].Operator == "$=")
                                                                    {
                                                                        // The "$=" operator is an ends-with test,
                                                                        // case-insensitive, against the field text.
                                                                        if ((m_lstHeaderFields[i].Control as FOptionControl).Text.ToLower().EndsWith(r.RuleBody[ai].RuleCondition[ao].Value.ToLower()))
                                                                        {
                                                                            if (r.RuleBody[ai].ReferMasterType != null)
                                                                            {
                                                                                if ((m_lstHeaderFields[i].Control as FOptionControl).HomeName.ToLower().Contains(r.RuleBody[ai].ReferMasterType.ToLower()))
                                                                                {
                                                                                    string fieldName = m_objVoucherSettings.Name;
                                                                                    // Voucher names decide the behaviour. "Receipt from
                                                                                    // Customers" and "Sales" keep the current selection,
                                                                                    // and "Payment to Suppliers" also pulls the pending
                                                                                    // reference and amount.
                                                                                    if (!fieldName.Contains("Receipt from Customers") && !fieldName.Contains("Sales"))
                                                                                        (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = (m_lstHeaderFields[i].Control as FOptionControl).HomeId;
                                                                                    if (fieldName.Contains("Payment to Suppliers"))
                                                                                    {
                                                                                        System.Windows.Markup.IComponentConnector mMainPage = (Application.Current.MainWindow as ControlContainer);
                                                                                        dynamic dLib = mMainPage as dynamic;
                                                                                        dLib.RefType = "V";
                                                                                        if (mMainPage != null)
                                                                                        {
                                                                                            Date dtTempDate = new Date(dtDate.Date, GlobalPref.CalType);
                                                                                            // The result is expected as a string array:
                                                                                            // reference text at index 0 and amount at index 1.
                                                                                            // The amount goes into header field id 42.
                                                                                            object objMasterId = dLib.wndVoucher.GetFromRefTransactions(iSelectedID, o.Value is string && o.Value as string == o.Text, dtTempDate.DotNetDate);
                                                                                            if (objMasterId != null)
                                                                                            {
                                                                                                string sRef = (objMasterId as string[])[0];
                                                                                                (m_lstHeaderFields[i].Control as FTextBox).FText = sRef;
                                                                                                string sAmt = (objMasterId as string[])[1];
                                                                                                for (int x = 0; x < m_lstHeaderFields.Count; x++)
                                                                                                {
                                                                                                    if (m_lstHeaderFields[x].FieldId == 42)
                                                                                                    {
                                                                                                        (m_lstHeaderFields[x].Control as FTextBox).FText = sAmt;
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
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if ((m_lstHeaderFields[i].Control as FOptionControl).HomeId == optControl.MasterId)
                                {
                                    (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = (m_lstHeaderFields[i].Control as FOptionControl).HomeId;
                                }
                            }
                        }
                        for (int i = 0; i < m_lstHeaderFields.Count; i++)
                        {
                            // Project and cost centre header fields that use the same master
                            // follow the new selection, unless they are fixed asset controls.
                            if (m_lstHeaderFields[i].FieldId == Convert.ToInt32(Common.Attributes.Project) || m_lstHeaderFields[i].FieldId == Convert.ToInt32(Common.Attributes.CostCentre))
                            {
                                if (!((FOptionControl)m_lstHeaderFields[i].Control).IsFAControl)
                                {
                                    FOptionControl optionControl = (FOptionControl)m_lstHeaderFields[i].Control;
                                    if (optionControl.MasterId == optControl.MasterId)
                                    {
                                        {
                                            (m_lstHeaderFields[i].Control as FOptionControl).SelectedID = iSelectedID;
                                        }
                                    }
                                }
                            }
                        }

                        //Check the Control is a Ledger and Control's Name contains "txtCashBankAccount".
                        if (optControl.Data[0].XMLMasterList[0] == "XmlLedgers" && optControl.Name.Contains("txtCashBankAccount"))
                        {
                            // A selected cash or bank ledger is shown in the credit colour, and
                            // Tag "1" is set on it.
                            if (optControl.SelectedID != -1)
                            {
                                optControl.Foreground = (Brush)RoutedEvents.GetFromResourceDictionary("clrCredit");
                                optControl.Tag = "1";
                            }

                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Collects the selected ids of the option fields that tag the numbering series and asks
        /// the server for the next number on the voucher date. A first field with id 2 is skipped.
        /// </summary>
        private string GetNewVoucherNoForSeries()
        {
            List<IdNamePair> idPairs = new List<IdNamePair>();
            int iStartIndex = 0;
            if (m_lstHeaderFields[iStartIndex].FieldId == 2)
                iStartIndex++;
            int iMandatoryFilled = 0;
            for (; iStartIndex < m_lstHeaderFields.Count; iStartIndex++)
            {
                if (m_lstHeaderFields[iStartIndex].DataTypeId == 12)
                {
                    iMandatoryFilled = ((FOptionControl)m_lstHeaderFields[iStartIndex].Control).SelectedID;
                    // FieldId bit 268435456 marks fields sent by master type id, and bit 67108864
                    // marks fields sent by field id. The first bit wins when both are set.
                    if ((m_lstHeaderFields[iStartIndex].FieldId & 268435456) > 0)
                    {
                        idPairs.Add(new IdNamePair(m_lstHeaderFields[iStartIndex].MasterTypeId, iMandatoryFilled));
                    }
                    else if ((m_lstHeaderFields[iStartIndex].FieldId & 67108864) > 0)
                    {
                        idPairs.Add(new IdNamePair(m_lstHeaderFields[iStartIndex].FieldId, iMandatoryFilled));
                    }
                }
            }
            SeriesValues oSeriesValues = new SeriesValues();
            oSeriesValues.VoucherDate = new Date(dtDate.Date, GlobalPref.CalType);
            oSeriesValues.TagValues = idPairs.ToArray();

            Output Output = GlobalPref.CallServeRequest(TransMethods.GetNewNumberingSeries, m_iVoucherType, oSeriesValues);

            // Assumes the server returned output. A null Output throws here.
            return (string)Output.ReturnData;
        }

        /// <summary>
        /// Header field id 6 is the due date. A "#" formula, optionally led by "&amp;", is
        /// evaluated after its one- or two-character prefix. A result of zero or less leaves the
        /// date as it is.
        /// </summary>
        private void SetHeaderDueDate()
        {
            HeaderFieldProperties[] arrTmp = m_lstHeaderFields.Where(p => p.FieldId == 6).ToArray();
            if (arrTmp.Length > 0)
            {
                if (!string.IsNullOrEmpty(arrTmp[0].DefaultValue) && arrTmp[0].DefaultValue.Contains("#"))
                {
                    int iOffset = 1;
                    // With "&#..." the offset is 2, so both marker characters are removed before
                    // evaluation. Otherwise only the first character is removed.
                    if (arrTmp[0].DefaultValue.StartsWith("&"))
                        iOffset = 2;
                    int iRes = Convert.ToInt32(EvaluateBodyFormula(arrTmp[0].DefaultValue.Substring(iOffset), 0));
                    if (iRes > 0)
                    {
                        ((FDateTimePicker)arrTmp[0].Control).Date = iRes;
                    }
                }
                else
                {
                    ((FDateTimePicker)arrTmp[0].Control).Date = (int)GetDueDate(GetStartDateForDueDate(), m_iDueDateType, m_iDueDateValue);
                }
            }
        }

        private Date GetHeaderDueDate()
        {
            // Reads the on-screen due date when the header has one. Otherwise it computes the date
            // the same way as SetHeaderDueDate.
            if (m_iHeaderDueDateIndex >= 0)
            {
                return new Date(((FDateTimePicker)m_lstHeaderFields[m_iHeaderDueDateIndex].Control).Date, GlobalPref.CalType);
            }
            else
            {
                return GetDueDate(GetStartDateForDueDate(), m_iDueDateType, m_iDueDateValue);
            }
        }

        #region Miscellaneous Functions
        /// <summary>
        /// True as soon as any condition in any body of the given rules refers to iFieldId. An
        /// empty array gives false. Null bodies or condition arrays throw.
        /// </summary>
        private bool IsFieldInRule(Rules[] arrRules, int iFieldId)
        {
            for (int i = 0; i < arrRules.Length; i++)
            {
                for (int ai = 0; ai < arrRules[i].RuleBody.Length; ai++)
                {
                    for (int ao = 0; ao < arrRules[i].RuleBody[ai].RuleCondition.Length; ao++)
                    {
                        if (iFieldId == arrRules[i].RuleBody[ai].RuleCondition[ao].FieldId)
                            return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
