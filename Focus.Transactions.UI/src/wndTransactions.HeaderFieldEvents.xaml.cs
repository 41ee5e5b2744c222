/*
 * Runs voucher and field validation rules when dynamically built header controls (text boxes,
 * password boxes and combo boxes) gain or lose keyboard focus, and provides header helpers for the
 * local exchange rate, a new series voucher number and the due date. Each focus handler first
 * finds the sender's entry in m_lstHeaderFields by comparing control references. It then applies
 * the voucher-level rules from m_objVoucherSettings, chosen by trigger (enter or leave), by
 * whether the transaction is being edited or is new, and by whether m_bLoading is set. After that
 * it applies the field's own rules. When ApplyRule returns false, the handler marks the preview
 * focus event handled, which in WPF cancels the focus change and keeps the user in the field.
 */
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
            // If the sender is not found in m_lstHeaderFields, iFieldIndex stays 0 and the first
            // header field's id and rules are used.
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
                // The document number box is checked as field id 1 rather than by its list entry.
                // This call only asks whether any condition of any voucher rule mentions the
                // field; it gates the more specific filtering below.
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, (ctrlSender == txtDocNo) == true ? 1 : m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules = null;
                    // Rules flagged Edit run for an existing voucher being edited; rules flagged
                    // NewRecord run for a new one.
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    // While the voucher is loading, only rules also flagged Load remain.
                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load == true).ToArray();
                    }
                    // The filtered set still holds every matching voucher rule, so it is narrowed
                    // one rule at a time to those whose conditions reference this field.
                    List<Rules> specificRuleMasterList = new List<Rules>();
                    for (int i = 0; i < arrRules.Length; i++)
                    {
                        if (IsFieldInRule(new Rules[] { arrRules[i] }, (ctrlSender == txtDocNo) == true ? 1 : m_lstHeaderFields[iFieldIndex].FieldId))
                        {
                            specificRuleMasterList.Add(arrRules[i]);
                        }
                    }
                    // The third argument is false for voucher-level rules and true for the
                    // field-level call below; the control's FText is the value tested.
                    if (arrRules.Length > 0 && !ApplyRule(specificRuleMasterList.ToArray(), ctrlSender.FText, false, true, 0, false))
                    {
                        // Handling PreviewLostKeyboardFocus stops the focus from moving, so a
                        // failed rule keeps the cursor in this text box.
                        e.Handled = true;
                    }
                }
            }
            // Field-level rules run whatever the voucher-level outcome was, and they are filtered
            // only by onLeave and IsRuleActive, not by edit, new or load state.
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
        /// On entering a password box, all active onEnter voucher rules for the current edit or new
        /// state are applied once any voucher rule mentions the field. They are not narrowed to
        /// this field, and no Load filter is used.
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
                bool isFieldInRules = IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, m_lstHeaderFields[iFieldIndex].FieldId);
                if (isFieldInRules)
                {
                    Rules[] arrRules = null;
                    if (m_objTrans.Header.Flags.Editing)
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                    else
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onEnter == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();
                    // Password boxes are evaluated on their Text value rather than FText.
                    if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, false, true, 0, false))
                    {
                        e.Handled = true;
                    }
                }
            }
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                // The field's own onEnter rules follow; a failure cancels the focus change into
                // the password box.
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onEnter == true && p.IsRuleActive == true).ToArray();
                if (arrRules.Length > 0 && !ApplyRule(arrRules, ctrlSender.Text, true, true, 0, false))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Mirrors the text box leave handler, including the Load filter, but passes the whole
        /// filtered voucher rule set to ApplyRule without narrowing it to rules that mention this
        /// field.
        /// </summary>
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
                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load == true).ToArray();
                    }
                    // A false result from the voucher rules holds focus in the password box.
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
        /// For combo boxes, the result of the voucher-level rules is ignored, so only the field's
        /// own rules can keep focus in the control.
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
                    // As with text boxes, the voucher rules are narrowed to those whose conditions
                    // reference this combo's field id.
                    List<Rules> specificRuleMasterList = new List<Rules>();
                    for (int i = 0; i < arrRules.Length; i++)
                    {
                        if (IsFieldInRule(new Rules[] { arrRules[i] }, m_lstHeaderFields[iFieldIndex].FieldId))
                        {
                            specificRuleMasterList.Add(arrRules[i]);
                        }
                    }
                    // The gate tests the filtered set's length, so ApplyRule may receive an empty
                    // array when no remaining rule mentions this field.
                    if (arrRules.Length > 0)
                        ApplyRule(specificRuleMasterList.ToArray(), ((System.Windows.Controls.ComboBox)ctrlSender).Text, false, true, 0, false);
                }
            }
            if (m_lstHeaderFields[iFieldIndex].Rules != null && m_lstHeaderFields[iFieldIndex].Rules.Length > 0)
            {
                Rules[] arrRules = m_lstHeaderFields[iFieldIndex].Rules.Where(p => p.onLeave == true && p.IsRuleActive == true).ToArray();
                // Text is read through the base WPF ComboBox type, using its Text property as the
                // value for the rules.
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
            // Nothing happens unless the option control has a value for iCurrencyId.
            if (mValue != null && mValue != (object)string.Empty)
            {
                int iSelectedID = Convert.ToInt32(mValue);
                // When called with bFromFA and a positive currency, the header field with FieldId
                // 10 is set to that currency first. Its selection-changed and leave handlers are
                // then invoked so its dependent logic runs as if the user had picked it.
                if (iSelectedID > 0 & bFromFA)
                {
                    int iFieldIndex = 0;
                    // The loop ends with iFieldIndex equal to Count when no header field has
                    // FieldId 10, and the block below is then skipped.
                    for (; iFieldIndex < m_lstHeaderFields.Count; iFieldIndex++)
                    {
                        if (m_lstHeaderFields[iFieldIndex].FieldId == 10)
                            break;
                    }
                    if (iFieldIndex != m_lstHeaderFields.Count)
                    {
                        (m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedID = iSelectedID;
                        // If the currency could not be selected in that control, its selection is
                        // cleared with -1 and iCurrencyId becomes 0, which prevents the rate
                        // lookup below.
                        if ((m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedID <= 0)
                        {
                            (m_lstHeaderFields[iFieldIndex].Control as FOptionControl).SelectedIdLong = -1;
                            iSelectedID = 0;
                        }
                        iCurrencyId = iSelectedID;
                        optGeneric_SelectedIDChanged(m_lstHeaderFields[iFieldIndex].Control as FOptionControl, null);
                        optGeneric_Leave(m_lstHeaderFields[iFieldIndex].Control as FOptionControl, null);
                    }
                }
                // The lookup needs a local exchange header field at an index above 0 and a
                // positive currency.
                if (m_iHeaderLocExchangeIndex > 0 && iCurrencyId > 0)
                {
                    //Get the output from the server
                    int iOptionID = optControl.SelectedID;
                    if (iOptionID > 0)
                    {
                        // The server computes the rate from the option id, the currency, a
                        // currency preference value, the voucher date and the current time.
                        Output Output = GlobalPref.CallServeRequest(TransMethods.GetLocalExchangeRate, iOptionID, iCurrencyId, Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Currency, 24), dtDate.Date, Time.Now.Value);
                        if (Output != null)
                        {
                            decimal dRate = Convert.ToDecimal(Output.ReturnData);
                            // A zero rate shows an error, but the rate is still written, so the
                            // field shows 0.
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
        #endregion
        #endregion

        /// <summary>
        /// Builds the tag values the server uses to pick a numbering series and returns the number
        /// it issues. A leading header field with FieldId 2 is skipped. Each option-type field
        /// (DataTypeId 12) contributes its selected id, keyed by MasterTypeId when one flag bit of
        /// FieldId is set, or by FieldId itself when another is set. Fields with neither bit set
        /// are left out.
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
                    // Despite its name, iMandatoryFilled holds the option control's selected id
                    // for the pair being built.
                    iMandatoryFilled = ((FOptionControl)m_lstHeaderFields[iStartIndex].Control).SelectedID;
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
            // The voucher date is sent in the global calendar type so the series can depend on
            // date as well as on tags.
            oSeriesValues.VoucherDate = new Date(dtDate.Date, GlobalPref.CalType);
            oSeriesValues.TagValues = idPairs.ToArray();

            Output Output = GlobalPref.CallServeRequest(TransMethods.GetNewNumberingSeries, m_iVoucherType, oSeriesValues);

            // The server's ReturnData is returned as the voucher number string; the request output
            // must be non-null here.
            return (string)Output.ReturnData;
        }

        /// <summary>
        /// Sets the due date picker of the first header field with FieldId 6, if one exists. A
        /// default value containing "#" is treated as a formula: the first character is dropped, or
        /// the first two when it starts with "&amp;". For example, "&amp;#A" and "#A" both evaluate
        /// "A". Otherwise the date comes from GetDueDate using the start date and the
        /// m_iDueDateType and m_iDueDateValue settings.
        /// </summary>
        private void SetHeaderDueDate()
        {
            HeaderFieldProperties[] arrTmp = m_lstHeaderFields.Where(p => p.FieldId == 6).ToArray();
            if (arrTmp.Length > 0)
            {
                if (!string.IsNullOrEmpty(arrTmp[0].DefaultValue) && arrTmp[0].DefaultValue.Contains("#"))
                {
                    int iOffset = 1;
                    if (arrTmp[0].DefaultValue.StartsWith("&"))
                        iOffset = 2;
                    int iRes = Convert.ToInt32(EvaluateBodyFormula(arrTmp[0].DefaultValue.Substring(iOffset), 0));
                    // A formula result of zero or less leaves the picker's current date unchanged.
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

        /// <summary>
        /// Returns the date shown in the header due date picker when that field exists (index 0 or
        /// above). Otherwise it computes the date the same way as the fallback in SetHeaderDueDate.
        /// </summary>
        private Date GetHeaderDueDate()
        {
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
        /// Returns true as soon as any condition in any body of any given rule has FieldId equal to
        /// iFieldId, and false for an empty array. Every rule must have non-null RuleBody and
        /// RuleCondition arrays. Callers also pass single-rule arrays to test one rule at a time.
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
