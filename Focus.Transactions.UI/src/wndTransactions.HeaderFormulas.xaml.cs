/*
 * Evaluates formula-driven default values of transaction header fields and writes the results into
 * each field's control. CheckAllHeaderFieldsForFormula calls FillHeader, then walks
 * m_lstHeaderFields and hands each field to CheckAndEvaluateHeaderFormula. That method chooses
 * between a variable lookup and a body-formula evaluation, sets the control according to its type
 * and FieldBehaviour, and then passes the resulting string to ApplyRule for matching on-leave
 * voucher rules. It reads the shared flags m_bLoading and m_bResetting,
 * m_objVoucherSettings.ArrVoucherRules and m_objTrans.Header.Flags.Editing.
 */
using System;
using System.Linq;
using System.Data;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.UI;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : System.Windows.Controls.Grid, Common.DataStructs.ITabMdi, ITabClose
    {
        /// <summary>
        /// Recomputes every header field whose default is a formula, in the order the fields appear
        /// in m_lstHeaderFields.
        /// </summary>
        private void CheckAllHeaderFieldsForFormula()
        {
            // FillHeader runs once, before any field is evaluated, so every formula in the loop
            // works against the same header state.
            FillHeader();

            for (int idx = 0; idx < m_lstHeaderFields.Count; idx++)
            {
                // Passing true limits this pass to defaults that start with "&".
                CheckAndEvaluateHeaderFormula(m_lstHeaderFields[idx], true);
            }
        }

        /// <summary>
        /// Only defaults that contain "#" and start with "&amp;" reach evaluation, whatever
        /// bOnlyAmp is; other defaults leave the control untouched.
        /// </summary>
        private void CheckAndEvaluateHeaderFormula(HeaderFieldProperties objProp, bool bOnlyAmp)
        {
            // Fields with no default value have no formula, so they are skipped.
            if (string.IsNullOrEmpty(objProp.DefaultValue))
                return;

            if (objProp.DefaultValue.Contains("#"))//for those fields which are handled by formulas
            {
                bool bAmpersand = objProp.DefaultValue.StartsWith("&");

                if (bOnlyAmp && bAmpersand == false)
                    return;

                //this is the code for evaluating header formula                
                if (bAmpersand == true)//if first char is &, handled by formula expression
                {
                    Common.DataStructs.VariablePar objPar = new Common.DataStructs.VariablePar();
                    // In this branch bAmpersand is always true, so the first two characters are
                    // dropped: "&#Amt" becomes "Amt".
                    objPar.Var = objProp.DefaultValue.Substring(bAmpersand ? 2 : 1);

                    int iMasterId = Common.DataStructs.FConvert.GetMasterTypeIdFromVariable(objPar.Var);
                    Common.DataStructs.FFormula objFormula = new Common.DataStructs.FFormula(GlobalPref.CalType);
                    // A null result from GetVariables means nothing is evaluated and no rule is
                    // applied.
                    string[] strArrFormulas = objFormula.GetVariables(objPar.Var, true);

                    if (strArrFormulas != null)
                    {
                        string strValue = string.Empty;
                        // A variable tied to a master type, or a formula with exactly one
                        // variable, is read directly. Anything else, such as a two-variable
                        // formula, goes to EvaluateBodyFormula with -1 as its second argument.
                        if (iMasterId > 0 || strArrFormulas.Length == 1)//formulas availables for masters
                        {
                            object objValue = GetVariableValue(objPar, 0, null);
                            strValue = Convert.ToString(objValue);

                            if (objProp.Control is FControls.FOptionControl)
                            {
                                if (objProp.FieldBehaviour == (int)FControls.FOptionControl.FOptionControlType.NumericWithText)
                                {
                                    (objProp.Control as FControls.FOptionControl).Text = objValue.ToString();
                                }
                                else if (string.IsNullOrEmpty(Convert.ToString(objValue)) == false)
                                {
                                    (objProp.Control as FControls.FOptionControl).SelectedID = Convert.ToInt32(objValue);
                                    // If the value does not select an item and SelectedID reads
                                    // back 0, the same number is tried as the control's GroupId
                                    // instead.
                                    if ((objProp.Control as FControls.FOptionControl).SelectedID == 0)
                                        (objProp.Control as FControls.FOptionControl).GroupId = Convert.ToInt32(objValue);
                                }
                                // strValue is replaced with the option control's displayed text,
                                // so the rules see that text rather than the raw id.
                                strValue = (objProp.Control as FControls.FOptionControl).Text;
                            }
                            else if (objProp.Control is FControls.FDateTimePicker)
                            {
                                // A non-numeric value leaves the date unchanged, but strValue
                                // still carries the raw value to the rules.
                                if (Common.DataStructs.FConvert.IsNumeric(Convert.ToString(objValue)))
                                    (objProp.Control as FControls.FDateTimePicker).Date = Convert.ToInt32(objValue);
                            }
                            else if (objProp.FieldBehaviour == (int)FControls.FTextBox.FTextBoxType.NumericWithTextBox)
                                ((objProp.Control as FControls.FTextBox) as TextBox).Text = objValue.ToString();
                            else if (objProp.FieldBehaviour == (int)FControls.FPasswordBox.AppPwdType.NumericWithText)
                                (objProp.Control as FControls.FPasswordBox).Text = objValue.ToString();
                        }
                        else//formulas available for body columns
                        {
                            // The trailing ToString makes objValue a string, so the
                            // Convert.ToInt32 calls below parse text.
                            object objValue = EvaluateBodyFormula(objProp.DefaultValue.Substring(bAmpersand ? 2 : 1), -1).ToString();

                            if (objProp.Control is FControls.FDateTimePicker)
                                (objProp.Control as FControls.FDateTimePicker).Date = Convert.ToInt32(objValue);
                            else if (objProp.Control is FControls.FOptionControl)
                            {
                                if (string.IsNullOrEmpty(Convert.ToString(objValue)) == false)
                                    (objProp.Control as FControls.FOptionControl).SelectedID = Convert.ToInt32(objValue);
                            }
                            else if (objProp.FieldBehaviour == (int)FControls.FTextBox.FTextBoxType.NumericWithTextBox)
                                ((objProp.Control as FControls.FTextBox) as TextBox).Text = objValue.ToString();
                            else if (objProp.FieldBehaviour == (int)FControls.FPasswordBox.AppPwdType.NumericWithText)
                                (objProp.Control as FControls.FPasswordBox).Text = objValue.ToString();
                            else if (objProp.FieldBehaviour == (int)FControls.FOptionControl.FOptionControlType.NumericWithText)
                                (objProp.Control as FControls.FOptionControl).Text = objValue.ToString();

                            strValue = objValue.ToString();
                        }

                        // Rules are applied only outside loading and resetting, and only when the
                        // full rule set references this field at all.
                        if (m_bLoading == false && m_bResetting == false && m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0 && IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, objProp.FieldId))
                        {
                            Focus.Masters.DataStructs.Rules[] objRuleCollection = null;
                            // Editing an existing voucher uses rules flagged Edit, while a new
                            // record uses rules flagged NewRecord. Both sets must also be onLeave
                            // and active.
                            if (m_objTrans.Header.Flags.Editing)
                                objRuleCollection = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.Edit == true && p.IsRuleActive == true).ToArray();
                            else
                                objRuleCollection = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave == true && p.NewRecord == true && p.IsRuleActive == true).ToArray();

                            if (m_bLoading)
                                objRuleCollection = objRuleCollection.Where(p => p.Load == true).ToArray();

                            List<Focus.Masters.DataStructs.Rules> objRuleList = new List<Focus.Masters.DataStructs.Rules>();

                            // Each rule is tested on its own, so only the rules that reference
                            // this field are collected.
                            for (int iRuleCntr = 0; iRuleCntr < objRuleCollection.Length; iRuleCntr++)
                                if (this.IsFieldInRule(new Focus.Masters.DataStructs.Rules[] { objRuleCollection[iRuleCntr] }, objProp.FieldId) == true)
                                    objRuleList.Add(objRuleCollection[iRuleCntr]);

                            // ApplyRule receives the per-field subset and strValue; the other
                            // arguments are fixed literals.
                            if (objRuleCollection.Length != 0)
                                ApplyRule(objRuleList.ToArray(), strValue, false, true, 0, false);
                        }
                    }
                }
            }
        }
    }
}
