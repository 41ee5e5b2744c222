/*
 * Evaluates a voucher's configured rules against field values and applies each rule's outcome to
 * the entry screen. For each rule, the conditions of each body are built into a formula string and
 * evaluated with FFormula. The first body that yields "1" is chosen, and the last body acts as a
 * default. The chosen body may show a message that can abort processing. Its formatting entries
 * are then routed to a header field, a footer field or a body grid column, where layout, mandatory
 * flags and values are set. Grid value changes keep gross, quantity and rate consistent, and a
 * footer or grid value change triggers one summary recalculation at the end unless the screen is
 * loading.
 */
using System;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using CompareWith = Focus.Masters.DataStructs.CompareWith;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FocusWpfControls;
using Focus.Masters.DataStructs;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using WindowsForms= System.Windows.Forms;
using Focus.Printing.UI;
using Focus.RD.DataStructs;
using System.Data.SqlClient;
using System.Data;
using Microsoft.VisualBasic;
using Focus.TranSettings.DataStructs;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Text;
using System.Windows.Threading;
using FControls;
using Image = System.Windows.Controls.Image;
using Focus.Conn;
using Focus.MRP.DataStructs;
using Label = System.Windows.Controls.Label;
using Focus.Pos.BusinessObjects;
using Timer = System.Threading.Timer;
using Focus.Masters.UI;
using Focus.TranSettings.UI;
using System.Windows.Markup;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Runs each rule in arrRules in order. It returns true when all of them were processed,
        /// and false when a settings gate skips them, a message stops them or an exception occurs.
        /// strValue is the left operand used when bLocal is true. bHeader makes grid value changes
        /// apply to every edited row instead of only iRowIndex. bSaving suppresses visual and value
        /// changes but still applies mandatory flags.
        /// </summary>
        private bool ApplyRule(Rules[] arrRules, string strValue, bool bLocal, bool bHeader,  int iRowIndex = 0, bool bSaving = false)
        {
            // RuleOption is a bit mask from the voucher settings. Each of the three checks below
            // returns false before any rule runs when its loading mode is active and its bit is
            // clear. Example: while a linked entry is loading and the RunWhenLoadingLinkedEntry
            // bit is 0, no rule is evaluated and the caller gets false.
            if (m_bLoadingFromLinkCheckRule && (m_objVoucherSettings.Misc.RuleOption & (byte)TranSettings.DataStructs.Miscellaneous.RulesOptions.RunWhenLoadingLinkedEntry) == 0)
            {
                return false;
            }
            // Same gate for calls made by an external module: without the
            // RunWhenCalledByExternalModule bit, nothing is evaluated.
            if (m_bExernalModuleCalling && (m_objVoucherSettings.Misc.RuleOption & (byte)TranSettings.DataStructs.Miscellaneous.RulesOptions.RunWhenCalledByExternalModule) == 0)
            {
                return false;
            }
            // Same gate while a set is being loaded, controlled by the RunLoadingSet bit.
            if (m_bLoadingSet && (m_objVoucherSettings.Misc.RuleOption & (byte)TranSettings.DataStructs.Miscellaneous.RulesOptions.RunLoadingSet) == 0)
            {
                return false;
            }
            // Any exception raised while building formulas, locating controls or converting values
            // ends all remaining rules. The catch below then makes the method return false.
            try
            {
                // Set when a footer value or a grid value is changed by a rule. The summary is
                // then recomputed once after all rules, instead of after each change.
                bool bCalculate = false;
                for (int iRuleIndex = 0; iRuleIndex < arrRules.Length; iRuleIndex++)
                {
                    // Holds "1" when the current body's conditions hold. The body loop stops at
                    // the first such body.
                    string strEvaluation = string.Empty;
                    // Declared outside the loop because its final value identifies the chosen body
                    // after the loop ends.
                    int iBodyIndex;
                    // Bodies act like an if / else-if chain: they are tried in order and the first
                    // one whose conditions hold wins.
                    for (iBodyIndex = 0; iBodyIndex < arrRules[iRuleIndex].RuleBody.Length; iBodyIndex++)
                    {
                        // The last body is never evaluated; it is forced to "1" so that it acts as
                        // the default branch. Example: with bodies A, B and C, if A and B both
                        // evaluate to "0", C is chosen. With a single body, that body is always
                        // chosen.
                        if (iBodyIndex == arrRules[iRuleIndex].RuleBody.Length - 1)
                        {
                            strEvaluation = "1";
                        }
                        else
                        {
                            // Built per body as a boolean expression. Each condition contributes
                            // its open brackets, left value, operator, right value and close
                            // brackets, and consecutive conditions are joined by && or ||.
                            // Example: two And conditions on values 8 and 12 are compared with 5
                            // and 10. The first has "(" and the second ")", and the operators are
                            // ">" and "<". This gives "(8>5&&12<10)".
                            StringBuilder strBodyFormula = new StringBuilder("");
                            for (int iConditionIndex = 0; iConditionIndex < arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition.Length; iConditionIndex++)
                            {
                                strBodyFormula.Append(arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].OpenBrackets);

                                // The left operand is looked up by the condition's FieldId unless
                                // bLocal is true. In that case the strValue passed in is used
                                // unchanged for every condition.
                                IdNamePair[] tmpFieldIdValuePair = {
                                        new IdNamePair
                                            {
                                                ID = arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].FieldId
                                            }
                                    };

                                if (!bLocal)
                                {
                                    // Once reassigned here, strValue keeps this value for later
                                    // conditions and bodies, since the parameter itself is
                                    // overwritten.
                                    GetFieldValues(ref tmpFieldIdValuePair, true, false);
                                    if (tmpFieldIdValuePair[0].Tag == null)
                                    {
                                        strValue = "";
                                    }
                                    else
                                    {
                                        // Boolean field values are written as "1" or "0" so they
                                        // can be compared numerically in the formula. A null value
                                        // becomes an empty string, and other values use ToString.
                                        strValue = tmpFieldIdValuePair[0].Tag is bool ? ((bool)tmpFieldIdValuePair[0].Tag ? "1" : "0") : tmpFieldIdValuePair[0].Tag.ToString();
                                    }
                                }

                                strBodyFormula.Append(strValue);
                                // The operator id is cast to RuleOperators, and FConvert supplies
                                // its text form for the formula.
                                strBodyFormula.Append(FConvert.GetRuleOperator((RuleOperators)arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].OperatorId));

                                // The right operand comes from the condition. It is a literal
                                // Value, another field named by LinkID, or a variable expression
                                // evaluated by EvaluateBodyFormula.
                                switch (arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].CompareWith)
                                {
                                    case CompareWith.Value:
                                        strBodyFormula.Append(arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].Value);
                                        break;
                                    case CompareWith.Field:
                                        // The array is replaced so the lookup targets LinkID
                                        // instead of FieldId. Under bLocal no lookup happens and
                                        // the same strValue is appended, so both sides of the
                                        // comparison carry the same text.
                                        tmpFieldIdValuePair = new[]
                                                {
                                                    new IdNamePair
                                                        {
                                                            ID = arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].LinkID
                                                        }
                                                };

                                        if (!bLocal)
                                        {
                                            GetFieldValues(ref tmpFieldIdValuePair, true, false);
                                            if (tmpFieldIdValuePair[0].Tag == null)
                                            {
                                                strValue = "";
                                            }
                                            else
                                            {
                                                strValue = tmpFieldIdValuePair[0].Tag is bool ? ((bool)tmpFieldIdValuePair[0].Tag ? "1" : "0") : tmpFieldIdValuePair[0].Tag.ToString();
                                            }
                                        }

                                        strBodyFormula.Append(strValue);
                                        break;
                                    case CompareWith.Variable:
                                        // A negative row index is clamped to 0, so a call with
                                        // iRowIndex of -1 evaluates the variable against the first
                                        // grid row.
                                        strBodyFormula.Append(EvaluateBodyFormula(arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].Value, iRowIndex >= 0 ? iRowIndex : 0));
                                        break;
                                }

                                strBodyFormula.Append(arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].CloseBrackets);
                                // No conjunction is appended after the last condition, so the
                                // formula never ends with a trailing && or ||.
                                if (iConditionIndex != arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition.Length - 1)
                                {
                                    if (arrRules[iRuleIndex].RuleBody[iBodyIndex].RuleCondition[iConditionIndex].Conjunction == ConjunctionType.And)
                                    {
                                        strBodyFormula.Append("&&");
                                    }
                                    else
                                    {
                                        strBodyFormula.Append("||");
                                    }
                                }
                            }

                            // Check the body formula string
                            string strTmp = strBodyFormula.ToString();
                            // GlobalPref.CalType selects the FFormula calculation type used by
                            // both evaluation paths below.
                            FFormula objTmpFormula = new FFormula(GlobalPref.CalType);
                            // Formulas containing the "!-" sequence are passed to
                            // StringExpressionEvalution as they are. All others get "?1:0"
                            // appended so that Result returns "1" or "0". Example: "(8>5)" becomes
                            // "(8>5)?1:0" and evaluates to "1".
                            if (strTmp.Contains("!-"))
                            {
                                strEvaluation = objTmpFormula.StringExpressionEvalution(strTmp);
                            }
                            else
                            {
                                strEvaluation = objTmpFormula.Result(strTmp + "?1:0", false);
                            }
                        }

                        // Stops at the first body that holds. Any other result, including an empty
                        // string from the evaluator, moves on to the next body.
                        if (strEvaluation == "1")
                        {
                            break;
                        }
                    }

                    // iIndex names the chosen body. Because the last body is forced to "1", the
                    // index always points inside RuleBody when it has at least one entry.
                    int iIndex = iBodyIndex;

                    // These hold the target of the current formatting entry. The two flags are
                    // reset to false for each entry and set again by the lookup. When both stay
                    // false, the target is the grid column in iGridColIndex.
                    Label lblControl = null;
                    UIElement objControl = null;
                    bool bHeaderField = true;
                    bool bFooterField = true;
                    int iGridColIndex = 0;
                    int iColIndex = 0;

                    // A body message is handled before its formatting. A No answer or a StopSaving
                    // message therefore leaves this rule's formatting unapplied and skips all
                    // later rules. A message type other than the three below shows nothing.
                    if (!string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].GeneralMessage))
                    {
                        switch (arrRules[iRuleIndex].RuleBody[iIndex].MessageType)
                        {
                            // Information only; processing continues with the formatting.
                            case (byte)Rules.MessageAction.Intimation:
                                FMessageBox.Show(arrRules[iRuleIndex].RuleBody[iIndex].GeneralMessage, GlobalPref.GetResourceValueResx("Alert"), MessageBoxButton.OK, MessageBoxImage.Information);
                                break;
                            // Answering No returns false at once; Yes continues with this body's
                            // formatting.
                            case (byte)Rules.MessageAction.Conformation:
                                if (FMessageBox.Show(arrRules[iRuleIndex].RuleBody[iIndex].GeneralMessage, GlobalPref.GetResourceValueResx("Alert"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                                {
                                    return false;
                                }
                                break;
                            // Returns false after the error is shown, whatever the value of
                            // bSaving.
                            case (byte)Rules.MessageAction.StopSaving:
                                FMessageBox.Show(arrRules[iRuleIndex].RuleBody[iIndex].GeneralMessage, GlobalPref.GetResourceValueResx("Alert"), MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                        }
                    }

                    // Each formatting entry is handled on its own. An entry whose field is found
                    // in neither the header, the footer nor the grid is skipped by the continue
                    // below.
                    if (arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting != null)
                    {
                        for (int iFormat = 0; iFormat < arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting.Length; iFormat++)
                        {
                            bFooterField = false;
                            bHeaderField = false;
                            // Field id 1 goes straight to the document number label and text box
                            // and is treated as a header field.
                            if (arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId == 1)
                            {
                                lblControl = lblDocNo;
                                objControl = txtDocNo;
                                bHeaderField = true;
                            }
                            else
                            {
                                // Header fields are searched first. On a match the loop breaks,
                                // leaving iColIndex at the matching position for the control
                                // lookup below.
                                for (iColIndex = 0; iColIndex < m_lstHeaderFields.Count; iColIndex++)
                                {
                                    if (m_lstHeaderFields[iColIndex].FieldId == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId)
                                    {
                                        bHeaderField = true;
                                        break;
                                    }
                                }

                                // iColIndex equal to the count means no header field matched, so
                                // the footer fields are searched next.
                                if (iColIndex == m_lstHeaderFields.Count)
                                {
                                    for (iColIndex = 0; iColIndex < m_lstFooterFields.Count; iColIndex++)
                                    {
                                        // A footer entry matches by its own FieldId or by a
                                        // computed id for one of its extra controls. The id is
                                        // 134217728 + index + 1001 for CtrlAcc1 and 134217728 +
                                        // index + 2001 for CtrlAcc2, each only when that control
                                        // exists. Example: for the footer entry at index 2, an id
                                        // of 134218731 targets its CtrlAcc1.
                                        if (m_lstFooterFields[iColIndex].FieldId == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId || 
                                            ((134217728 + iColIndex + 1001) == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId && m_lstFooterFields[iColIndex].CtrlAcc1  != null) ||
                                            ((134217728 + iColIndex + 2001) == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId && m_lstFooterFields[iColIndex].CtrlAcc2 != null))
                                        {
                                            bFooterField = true;
                                            break;
                                        }
                                    }
                                }

                                // The body grid is searched only when neither list matched. The
                                // scan starts at column 1, so column 0 is never a rule target and
                                // any located column index is positive.
                                if (!bHeaderField && !bFooterField)
                                {
                                    for (iColIndex = 1; iColIndex < grdBody.Columns.Count; iColIndex++)
                                    {
                                        if (((FieldProperties)grdBody.Columns[iColIndex].Tag).FieldId == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId)
                                            {
                                                break;
                                            }
                                    }

                                    if (iColIndex == grdBody.Columns.Count)
                                    {
                                        // No grid column carries this field id, so this formatting
                                        // entry is skipped and the next one is processed.
                                        continue;
                                    }
                                    else
                                    {
                                        iGridColIndex = iColIndex;
                                    }
                                }

                                // For grid targets neither flag is set, so lblControl and
                                // objControl keep their previous values and the grid column index
                                // is used instead.
                                if (bHeaderField)
                                {
                                    lblControl = m_lstHeaderFields[iColIndex].Label;
                                    objControl = m_lstHeaderFields[iColIndex].Control;
                                }
                                else if (bFooterField)
                                {
                                    // The same three id tests used in the search are repeated to
                                    // pick which control of the matched footer entry is targeted.
                                    // Its label is taken from that control's Tag.
                                    if (m_lstFooterFields[iColIndex].FieldId == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId)
                                    {
                                        lblControl = ((FrameworkElement)m_lstFooterFields[iColIndex].TextControl).Tag as Label;
                                        objControl = (UIElement)m_lstFooterFields[iColIndex].TextControl;
                                    }
                                    else if ((134217728 + iColIndex + 1001) == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId && m_lstFooterFields[iColIndex].CtrlAcc1 != null)
                                    {
                                        lblControl = ((FrameworkElement)m_lstFooterFields[iColIndex].CtrlAcc1).Tag as Label;
                                        objControl = (UIElement)m_lstFooterFields[iColIndex].CtrlAcc1;
                                    }
                                    else if ((134217728 + iColIndex + 2001) == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].FieldId && m_lstFooterFields[iColIndex].CtrlAcc2 != null)
                                    {
                                        lblControl = ((FrameworkElement)m_lstFooterFields[iColIndex].CtrlAcc2).Tag as Label;
                                        objControl = (UIElement)m_lstFooterFields[iColIndex].CtrlAcc2;
                                    }
                                }
                            }

                            // Alignment, font, caption, visibility and enabled state are skipped
                            // while saving. A save pass therefore only refreshes the mandatory
                            // flags below.
                            if (!bSaving)
                            {
                                // Alignment applies only to header labels: 1 is left, 2 right and
                                // 3 center. Any other value leaves the current alignment
                                // unchanged.
                                if (bHeaderField)
                                {
                                    switch (arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Alignment)
                                    {
                                        case 1:
                                            lblControl.HorizontalContentAlignment = HorizontalAlignment.Left;
                                            break;
                                        case 2:
                                            lblControl.HorizontalContentAlignment = HorizontalAlignment.Right;
                                            break;
                                        case 3:
                                            lblControl.HorizontalContentAlignment = HorizontalAlignment.Center;
                                            break;
                                    }
                                }

                                if (arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Font != null)
                                {
                                    // The font settings are stored as a serialized byte array and
                                    // turned back into a FontClass here.
                                    FontClass objTmpFont = FConvert.ByteArrayToObject(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Font) as FontClass;

                                    if (bHeaderField || bFooterField)
                                    {
                                        // For header and footer targets the label takes the font.
                                        // FontWeight 1 means bold and FontStyle 1 italic, 2
                                        // oblique. Anything else is regular or normal. Colours are
                                        // converted by generalMethods.ConvertToColor.
                                        lblControl.FontFamily = new FontFamily(objTmpFont.FontFamily);
                                        lblControl.FontSize = objTmpFont.FontSize;
                                        lblControl.FontWeight = objTmpFont.FontWeight == 1 ? FontWeights.Bold : FontWeights.Regular;
                                        lblControl.FontStyle = objTmpFont.FontStyle == 1 ? FontStyles.Italic : (objTmpFont.FontStyle == 2 ? FontStyles.Oblique : FontStyles.Normal);
                                        lblControl.Foreground = new SolidColorBrush { Color = generalMethods.ConvertToColor(objTmpFont.Foreground) };
                                        lblControl.Background = new SolidColorBrush { Color = generalMethods.ConvertToColor(objTmpFont.Background) };
                                    }
                                    else
                                    {
                                        // For grid columns only the background colour is turned
                                        // into a brush. It is read as a packed integer whose three
                                        // low bytes are red, green and blue. Example: 0x336699
                                        // gives R 0x33, G 0x66 and B 0x99.
                                        Color tmpBackColor = new Color();
                                        tmpBackColor.R = (byte)((objTmpFont.Background & 16711680) >> 16);
                                        tmpBackColor.G = (byte)((objTmpFont.Background & 65280) >> 8);
                                        tmpBackColor.B = (byte)((objTmpFont.Background & 255));

                                        // The whole FontClass is also stored on the column as
                                        // ColumnFormatting. The grid is then re-laid out and
                                        // redrawn so the change shows at once.
                                        grdBody.Columns[iGridColIndex].Color = new SolidColorBrush(tmpBackColor);
                                        grdBody.Columns[iGridColIndex].ColumnFormatting = objTmpFont;
                                        grdBody.UpdateLayout();
                                        grdBody.InvalidateVisual();
                                    }
                                }

                                // An empty caption leaves the existing label text or column header
                                // unchanged.
                                if (!string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Caption))
                                {
                                    if (bHeaderField || bFooterField)
                                    {
                                        lblControl.Content = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Caption;
                                    }
                                    else
                                    {
                                        grdBody.Columns[iGridColIndex].HeaderText = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Caption;
                                        grdBody.UpdateLayout();
                                        grdBody.InvalidateVisual();
                                    }
                                }

                                // Hidden collapses both the label and its control, so no empty
                                // space is left. IsEnabled is set to the inverse of the Enabled
                                // flag, so Enabled true disables the control. This matches the
                                // grid branch, where Enabled sets ReadOnly.
                                if (bHeaderField || bFooterField)
                                {
                                    lblControl.Visibility = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Hidden ? Visibility.Collapsed : Visibility.Visible;
                                    objControl.Visibility = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Hidden ? Visibility.Collapsed : Visibility.Visible;
                                    objControl.IsEnabled = !arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Enabled;
                                }
                                else
                                {
                                    // Grid columns get the same hidden and read-only settings. The
                                    // column's FieldProperties tag also records the mandatory
                                    // flag.
                                    grdBody.Columns[iGridColIndex].Hidden = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Hidden;
                                    grdBody.Columns[iGridColIndex].ReadOnly = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Enabled;
                                    ((FieldProperties)grdBody.Columns[iGridColIndex].Tag).Mandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                                    grdBody.UpdateLayout();
                                    grdBody.InvalidateVisual();
                                }
                            }

                            // Mandatory flags are applied whether or not the entry is being saved,
                            // so a rule can make a field required during the save pass.
                            if (bHeaderField || bFooterField)
                            {
                                // Only these four control types receive the mandatory flag; for
                                // any other control type it is not applied. A text box also takes
                                // the banner text as its watermark when one is set.
                                if (objControl is FTextBox)
                                {
                                    ((FTextBox)objControl).IsMandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                                    if (!string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].BannerText))
                                    {
                                        ((FTextBox)objControl).WaterMarkText = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].BannerText;
                                    }
                                }
                                else if (objControl is FPasswordBox)
                                {
                                    ((FPasswordBox)objControl).IsMandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                                }
                                else if (objControl is FComboBox)
                                {
                                    ((FComboBox)objControl).IsMandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                                }
                                else if (objControl is FOptionControl)
                                {
                                    ((FOptionControl)objControl).IsMandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                                }
                            }
                            else
                            {
                                // For a grid target the column's own IsMandatory is set.
                                grdBody.Columns[iGridColIndex].IsMandatory = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Mandatory;
                            }

                            // Values are written only outside saving, so a save pass never changes
                            // field contents.
                            if (!bSaving)
                            {
                                // ValueType chooses the value source. None leaves the value alone,
                                // and Value uses the literal text. Field copies another field
                                // named by LinkID, and Variable evaluates a formula.
                                switch (arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].ValueType)
                                {
                                    case CompareWith.None:
                                        break;
                                    case CompareWith.Value:
                                        // Header targets receive the literal according to their
                                        // control type.
                                        if (bHeaderField)
                                        {
                                            if (objControl is FTextBox)
                                            {
                                                ((FTextBox)objControl).FText = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                            }
                                            else if (objControl is FPasswordBox)
                                            {
                                                ((FPasswordBox)objControl).Text = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                            }
                                            else if (objControl is FOptionControl)
                                            {
                                                // A break inside this case ends value handling for
                                                // the current formatting entry. Empty or unmatched
                                                // values therefore leave the control as it is.
                                                if (String.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value)) break;
                                                // For an option control only the first
                                                // comma-separated id is used. Example: "3,5" selects
                                                // id 3.
                                                string[] arrValues = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value.Split(',');
                                                if (arrValues == null || arrValues.Length == 0) break;
                                                ((FOptionControl)objControl).SelectedID = Convert.ToInt32(arrValues[0]);
                                            }
                                            else if (objControl is ComboBox)
                                            {
                                                // A drop-down field is set only when the literal,
                                                // read as an integer, equals the ID of an entry in
                                                // its IdNamePair items. Other combo boxes get the
                                                // literal string as SelectedValue.
                                                if (m_lstHeaderFields[iColIndex].DataTypeId == (byte)SpecialDataType.DropDown)
                                                {
                                                    if (((ComboBox)objControl).ItemsSource == null) break;
                                                    IdNamePair[] arrItemSource = ((ComboBox)objControl).ItemsSource as IdNamePair[];
                                                    IdNamePair[] arrMatch = arrItemSource.Where(match => match.ID == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value.toInt()).ToArray();
                                                    if (arrMatch.Length == 0) break;
                                                    ((ComboBox)objControl).SelectedValue = arrMatch[0].ID;
                                                }
                                                else
                                                {
                                                    ((ComboBox)objControl).SelectedValue = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Footer targets always request a summary
                                            // recalculation, even when the literal is empty and
                                            // the value is left unchanged.
                                            if (bFooterField)
                                            {
                                                bCalculate = true;
                                                if (string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value))
                                                {
                                                    break;
                                                }
                                                ((FTextBox)objControl).FText = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                            }
                                            else if (grdBody.Columns[iGridColIndex].ColumnType == GridColumnType.Formula)
                                            {
                                                // With bHeader the value goes to every row from 0 up
                                                // to, but not including, GetLastEditRowIndex().
                                                // Otherwise only iRowIndex is changed.
                                                if (bHeader)
                                                {
                                                    for (int iTempRowIndex = grdBody.GetLastEditRowIndex(), iTempIndex = 0; iTempIndex < iTempRowIndex; iTempIndex++)
                                                    {
                                                        grdBody.SetCellText(iTempIndex, iGridColIndex, arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value);
                                                        // Gross, quantity and rate are kept consistent after
                                                        // one of them is set. A new gross gives rate = gross
                                                        // / quantity, a new quantity gives gross = quantity
                                                        // * rate, and a new rate gives gross = rate *
                                                        // quantity. A positive column index means that
                                                        // column exists. Example: gross 100 with quantity 4
                                                        // sets rate to 25.
                                                        if (iGridColIndex == m_iGrossCol)
                                                        {
                                                            if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                            {
                                                                grdBody.SetCellText(iTempIndex, m_iRateCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) / Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                            }
                                                        }
                                                        else if (iGridColIndex == m_iQtyCol)
                                                        {
                                                            if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                            {
                                                                grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iRateCol)));
                                                            }
                                                        }
                                                        else if (iGridColIndex == m_iRateCol)
                                                        {
                                                            if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                            {
                                                                grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Single-row form of the same literal assignment,
                                                    // followed by the same gross, quantity and rate
                                                    // recalculation on iRowIndex.
                                                    grdBody.SetCellText(iRowIndex, iGridColIndex, arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value);
                                                    if (iGridColIndex == m_iGrossCol)
                                                    {
                                                        if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iRateCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) / Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                        }
                                                    }
                                                    else if (iGridColIndex == m_iQtyCol)
                                                    {
                                                        if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iRateCol)));
                                                        }
                                                    }
                                                    else if (iGridColIndex == m_iRateCol)
                                                    {
                                                        if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                        }
                                                    }
                                                }
                                                // Set after any formula column change, so the
                                                // summary is recomputed once after all rules.
                                                bCalculate = true;
                                            }
                                            else if (grdBody.Columns[iGridColIndex].ColumnType == GridColumnType.Check)
                                            {
                                                // For integer check columns with a ComboDataSource,
                                                // the literal is matched against the source's IDs,
                                                // and -1 is written when none matches. Without a
                                                // data source, 0 is written. Example: literal "2"
                                                // with source IDs 1 and 2 writes 2.
                                                if (grdBody.Columns[iGridColIndex].DataType == ColumnDataType.Int)
                                                {
                                                    int iCheckValue = 0;
                                                    if (grdBody.Columns[iGridColIndex].ComboDataSource != null)
                                                    {
                                                        IdNamePair[] arrItemSource = grdBody.Columns[iGridColIndex].ComboDataSource as IdNamePair[];
                                                        IdNamePair[] arrMatch = arrItemSource.Where(match => match.ID == arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value.toInt()).ToArray();
                                                        iCheckValue = arrMatch.Length != 0 ? arrMatch[0].ID : -1;
                                                    }

                                                    if (bHeader)
                                                    {
                                                        for (int iTempRowIndex = grdBody.GetLastEditRowIndex(), iTempIndex = 0; iTempIndex < iTempRowIndex; iTempIndex++)
                                                        {
                                                            grdBody.SetCellText(iTempIndex, iGridColIndex, iCheckValue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        grdBody.SetCellText(iRowIndex, iGridColIndex, iCheckValue);
                                                    }
                                                }
                                                else
                                                {
                                                    // Non-integer check columns receive the literal text
                                                    // on iRowIndex only, even when bHeader is set.
                                                    grdBody.SetCellText(iRowIndex, iGridColIndex, arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value);
                                                }
                                            }
                                        }
                                        break;
                                    case CompareWith.Field:
                                        // The source field is named by LinkID. Nothing is written
                                        // if the lookup returns false or yields a null Tag.
                                        IdNamePair[] tmpFieldIdValuePair = { new IdNamePair { ID = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].LinkID } };
                                        if (GetFieldValues(ref tmpFieldIdValuePair, false, false))
                                        {
                                            if (tmpFieldIdValuePair[0].Tag != null)
                                            {
                                                // Text boxes take the value as text and option
                                                // controls as an integer id. Any other target is
                                                // written only when a grid column was located.
                                                if (objControl is FTextBox)
                                                {
                                                    ((FTextBox)objControl).FText = (tmpFieldIdValuePair[0].Tag).ToString();
                                                }
                                                else if (objControl is FOptionControl)
                                                {
                                                    ((FOptionControl)objControl).SelectedID = Convert.ToInt32(tmpFieldIdValuePair[0].Tag);
                                                }
                                                else
                                                {
                                                    // iGridColIndex above 0 shows that a grid column was
                                                    // found, since the grid search starts at column 1.
                                                    if (iGridColIndex > 0)
                                                    {
                                                        if (bHeader)
                                                        {
                                                            for (int iTempRowIndex = grdBody.GetLastEditRowIndex(), iTempIndex = 0; iTempIndex < iTempRowIndex; iTempIndex++)
                                                            {
                                                                // Each edited row gets the field value, followed by
                                                                // the same gross, quantity and rate recalculation as
                                                                // for literals.
                                                                grdBody.SetCellText(iTempIndex, iGridColIndex, tmpFieldIdValuePair[0].Tag);
                                                                if (iGridColIndex == m_iGrossCol)
                                                                {
                                                                    if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                                    {
                                                                        grdBody.SetCellText(iTempIndex, m_iRateCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) / Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                                    }
                                                                }
                                                                else if (iGridColIndex == m_iQtyCol)
                                                                {
                                                                    // The quantity cell-leave handler is run as if the
                                                                    // user had left the quantity cell of each row, so
                                                                    // that the logic tied to quantity changes runs after
                                                                    // the value is set.
                                                                    FGrid.CellLeaveEventArgs e1 = new FGrid.CellLeaveEventArgs(iTempIndex, m_iQtyCol, null, "");
                                                                    // Runs before gross is recomputed, so the quantity
                                                                    // logic sees the new quantity first.
                                                                    grdBody_CellLeave(grdBody, e1);
                                                                    if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                                    {
                                                                        grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iRateCol)));
                                                                    }
                                                                }
                                                                else if (iGridColIndex == m_iRateCol)
                                                                {
                                                                    if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                                    {
                                                                        grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The cell's old value is kept in m_objPrevCellValue
                                                            // before it is overwritten.
                                                            m_objPrevCellValue = grdBody.GetText(iRowIndex, iGridColIndex);
                                                            grdBody.SetCellText(iRowIndex, iGridColIndex, tmpFieldIdValuePair[0].Tag);
                                                            if (iGridColIndex == m_iGrossCol)
                                                            {
                                                                if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                                {
                                                                    grdBody.SetCellText(iRowIndex, m_iRateCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) / Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                                }
                                                            }
                                                            else if (iGridColIndex == m_iQtyCol)
                                                            {
                                                                // As in the all-rows branch, the quantity cell-leave
                                                                // handler runs before gross is recomputed.
                                                                FGrid.CellLeaveEventArgs e1 = new FGrid.CellLeaveEventArgs(iRowIndex, m_iQtyCol, null, "");
                                                                grdBody_CellLeave(grdBody, e1);
                                                                if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                                {
                                                                    grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iRateCol)));
                                                                }
                                                            }
                                                            else if (iGridColIndex == m_iRateCol)
                                                            {
                                                                if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                                {
                                                                    grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(tmpFieldIdValuePair[0].Tag) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case CompareWith.Variable:
                                        // A variable value for a text box is evaluated with row 0
                                        // or -1, not iRowIndex, so it does not depend on the
                                        // current grid row. Footer text boxes also request a
                                        // summary recalculation.
                                        if (objControl is FTextBox)
                                        {
                                            if (bFooterField)
                                            {
                                                bCalculate = true;
                                            }

                                            if (!string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value))
                                            {
                                                // A value made of exactly one variable is read
                                                // directly through GetVariableValue. Anything else
                                                // is evaluated as a whole by EvaluateBodyFormula.
                                                string[] arrVar = new FFormula(GlobalPref.CalType).GetVariables(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value);
                                                if (arrVar.Length == 1)
                                                {
                                                    VariablePar objTmpVarPar = new VariablePar();
                                                    objTmpVarPar.Var = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                                    ((FTextBox)objControl).FText = GetVariableValue(objTmpVarPar, 0).ToString();
                                                }
                                                else
                                                {
                                                    ((FTextBox)objControl).FText = EvaluateBodyFormula(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value, -1).ToString();
                                                }
                                            }
                                        }
                                        else if (objControl is FOptionControl)
                                        {
                                            // Option controls select the id that the formula
                                            // evaluates to. An empty formula leaves the selection
                                            // unchanged.
                                            if (!string.IsNullOrEmpty(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value))
                                            {
                                                ((FOptionControl)objControl).SelectedID = Convert.ToInt32(EvaluateBodyFormula(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value, -1));
                                            }
                                        }
                                        else
                                        {
                                            // For grid columns with bHeader, every edited row is
                                            // evaluated separately with its own row index, so
                                            // row-dependent formulas give per-row results.
                                            if (iGridColIndex > 0)
                                            {
                                                if (bHeader)
                                                {
                                                    for (int iTempRowIndex = grdBody.GetLastEditRowIndex(), iTempIndex = 0; iTempIndex < iTempRowIndex; iTempIndex++)
                                                    {
                                                        decimal value = EvaluateBodyFormula(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value, iTempIndex);
                                                        grdBody.SetCellText(iTempIndex, iGridColIndex, value);
                                                        if (iGridColIndex == m_iGrossCol)
                                                        {
                                                            if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                            {
                                                                grdBody.SetCellText(iTempIndex, m_iRateCol, Convert.ToDecimal(value) / Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                            }
                                                        }
                                                        else if (iGridColIndex == m_iQtyCol)
                                                        {
                                                            if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                            {
                                                                // Unlike the Field case, gross is recomputed here
                                                                // before the quantity cell-leave handler runs.
                                                                grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(value) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iRateCol)));
                                                            }
                                                            FGrid.CellLeaveEventArgs e1 = new FGrid.CellLeaveEventArgs(iTempIndex, m_iQtyCol, null, "");
                                                            grdBody_CellLeave(grdBody, e1);
                                                        }
                                                        else if (iGridColIndex == m_iRateCol)
                                                        {
                                                            if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                            {
                                                                grdBody.SetCellText(iTempIndex, m_iGrossCol, Convert.ToDecimal(value) * Convert.ToDecimal(grdBody.GetText(iTempIndex, m_iQtyCol)));
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // In the single-row case a one-variable value is
                                                    // read with GetVariableValue for iRowIndex.
                                                    // Otherwise the whole formula is evaluated, and the
                                                    // old cell value is saved to m_objPrevCellValue
                                                    // first.
                                                    string[] arrVar = new FFormula(GlobalPref.CalType).GetVariables(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value, false);

                                                    decimal iTmpCellValue = 0;

                                                    if (arrVar.Length == 1)
                                                    {
                                                        VariablePar objTmpVarPar = new VariablePar();
                                                        objTmpVarPar.Var = arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value;
                                                        var value = GetVariableValue(objTmpVarPar, iRowIndex);
                                                        // A null variable value leaves the cell alone. A
                                                        // non-numeric value is written, but iTmpCellValue
                                                        // stays 0, and that 0 feeds the derived columns
                                                        // below. Example: "N/A" written to the gross column
                                                        // sets rate to 0 when quantity is nonzero.
                                                        if (value != null)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, iGridColIndex, value);
                                                            if (FConvert.IsNumeric(Convert.ToString(value)))
                                                            {
                                                                iTmpCellValue = Convert.ToDecimal(value);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        iTmpCellValue = EvaluateBodyFormula(arrRules[iRuleIndex].RuleBody[iIndex].RuleFormatting[iFormat].Value, iRowIndex);
                                                        m_objPrevCellValue = grdBody.GetText(iRowIndex, iGridColIndex);
                                                        grdBody.SetCellText(iRowIndex, iGridColIndex, iTmpCellValue);
                                                    }

                                                    // Derived gross or rate is recomputed from
                                                    // iTmpCellValue. A quantity change then runs the
                                                    // quantity cell-leave handler after gross.
                                                    if (iGridColIndex == m_iGrossCol)
                                                    {
                                                        if (m_iRateCol > 0 && m_iQtyCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iRateCol, Convert.ToDecimal(iTmpCellValue) / Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                        }
                                                    }
                                                    else if (iGridColIndex == m_iQtyCol)
                                                    {
                                                        if (m_iRateCol > 0 && m_iGrossCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(iTmpCellValue) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iRateCol)));
                                                        }
                                                        FGrid.CellLeaveEventArgs e1 = new FGrid.CellLeaveEventArgs(iRowIndex, m_iQtyCol, null, "");
                                                        grdBody_CellLeave(grdBody, e1);
                                                    }
                                                    else if (iGridColIndex == m_iRateCol)
                                                    {
                                                        if (m_iQtyCol > 0 && m_iGrossCol > 0)
                                                        {
                                                            grdBody.SetCellText(iRowIndex, m_iGrossCol, Convert.ToDecimal(iTmpCellValue) * Convert.ToDecimal(grdBody.GetText(iRowIndex, m_iQtyCol)));
                                                        }
                                                    }
                                                }
                                                // Any grid variable assignment requests a summary
                                                // recalculation, in both bHeader and single-row
                                                // mode.
                                                bCalculate = true;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // The summary is skipped while the entry or a linked entry is loading. With
                // bHeader the row argument is -1; otherwise it is the row that the rules changed.
                if (bCalculate && !m_bLinkLoading && !m_bLoading)
                {
                    SetSummaryInfo(0, bHeader ? -1 : iRowIndex);
                }
                // Reaching here means every rule ran without a stop message, a No answer or an
                // exception.
                return true;
            }
            catch (Exception e)
            {
                // The exception is neither rethrown nor reported, so the caller only sees false.
                return false;
            }
        }
    }
}
