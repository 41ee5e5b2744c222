/*
 * Handles part of the transaction screen: showing and hiding rows of grdScreen, setting default
 * books on body rows, computing the voucher's net amount, reading the header controls into the
 * transaction, and working out each body row's screen fields. Shared state sits in the partial
 * class: m_objTrans holds the header and body being edited, m_lstHeaderFields pairs each header
 * field with its control, and grdBody with m_lstScreenColIndex and arrBodyData supplies the body
 * cell values. GetNetAmount refreshes body data through FillData and FillFinal before it sums,
 * unless loading. Cascading screen fields read the Values of earlier screen fields on the same
 * row, so fields must be evaluated in column order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Focus.Masters.DataStructs;
using GlobalPref = global::Focus.Transactions.UI.GlobalPref;
using Focus.Masters;
using Focus.Masters.UI;
using System.Windows.Media.Imaging;
using Focus.Conn;
using Focus.Synchronization;
using Focus.Transactions;
using System.Windows.Markup;
using Focus.Common;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        #region Grid Events
        /// <summary>
        /// Collapses body popup row 2 when it is showing and restores it to dOrigPopupHeight when
        /// it is not. It tests the rendered ActualHeight against 5 pixels, not 0, so a row that is
        /// almost collapsed counts as hidden.
        /// </summary>
        private void ToggleBodyPopupState()
        {
            if (grdScreen.RowDefinitions[2].ActualHeight > 5)
            {
                grdScreen.RowDefinitions[2].Height = new GridLength(0);
            }
            else
            {
                grdScreen.RowDefinitions[2].Height = new GridLength(dOrigPopupHeight);
            }
        }



        /// <summary>
        /// Footer row 4 grows to its own MaxHeight when maximised and otherwise returns to a fixed
        /// 64 pixels.
        /// </summary>
        private void MaximizeFooter(bool bMaximize)
        {
            if (bMaximize)
                grdScreen.RowDefinitions[4].Height = new GridLength(grdScreen.RowDefinitions[4].MaxHeight);
            else
                grdScreen.RowDefinitions[4].Height = new GridLength(64);
        }

        /// <summary>
        /// The branch taken depends on bFullScreen before the flip at the end, so it describes the
        /// mode being left. Leaving full screen restores the header row, centres the tab, shows the
        /// FullScreen icon and maximises the ribbon. Entering full screen collapses the header and
        /// popup rows, right-aligns the tab, shows the NormalScreen icon and minimises the ribbon.
        /// </summary>
        private void ToggleState()
        {

            if (bFullScreen)
            {

                // A MinHeight of 100 stops the header row from being squeezed below 100 pixels
                // while normal mode is active.
                grdScreen.RowDefinitions[1].MinHeight = 100;
                // The screen sits either directly in a TabItem or in a Grid inside a Grid inside a
                // wndTransactionHome whose parent is the TabItem. The FormAlign value is stored in
                // that TabItem's Tag.
                if (this.Parent is TabItem)
                    (this.Parent as TabItem).Tag = FormAlign.Center;
                else if (((Grid)this.Parent).Parent is Grid)
                    (((((Grid)((Grid)this.Parent).Parent).Parent) as wndTransactionHome).Parent as TabItem).Tag = FormAlign.Center;

                grdScreen.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Auto);
                
                btnToggleHeader.Content = "1";
                // The header row ends at a fixed 120 pixels, which is above the MinHeight of 100
                // set earlier.
                grdScreen.RowDefinitions[1].Height = new GridLength(120);
                
                btnToggleState.ImageSource = new BitmapImage(new Uri("/Focus.Transactions.UI;component/Resources/FullScreen.png", UriKind.RelativeOrAbsolute));
                rbnTrans.Maximize();
            }
            else
            {

                // MinHeight is cleared before the heights are set, because a MinHeight of 100
                // would stop the header row from collapsing to 0.
                grdScreen.RowDefinitions[1].MinHeight = 0;
                if (this.Parent is TabItem)
                    (this.Parent as TabItem).Tag = FormAlign.Right;
                else if (((Grid)this.Parent).Parent is Grid)
                    (((((Grid)((Grid)this.Parent).Parent).Parent) as wndTransactionHome).Parent as TabItem).Tag = FormAlign.Right;
                // Both the header row and the popup row are hidden in full-screen mode.
                grdScreen.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                grdScreen.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);

                btnToggleState.ImageSource = new BitmapImage(new Uri("/Focus.Transactions.UI;component/Resources/NormalScreen.png", UriKind.RelativeOrAbsolute));
                rbnTrans.Minimize();
            }
            // The flag is flipped only after the layout changes, so the next call takes the other
            // branch.
            bFullScreen = !bFullScreen;
        }

        #endregion

        /// <summary>
        /// Only the bits kept by the 0xFF00 mask decide the voucher kind; the low byte is dropped.
        /// ALT_PAN vouchers give rows book 1 and PAN_ALT vouchers give rows book 2. A row is
        /// changed when it is a Normal row or has no positive book; other vouchers are left alone.
        /// </summary>
        private void SetDefaultACs()
        {
            VTTYPE v = (VTTYPE)(m_iVoucherType & 0xFF00);

            if (v == VTTYPE.ALT_PAN || v == VTTYPE.PAN_ALT)
            {
                int iHeader = ((v == VTTYPE.ALT_PAN) ? 1 : 2);

                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    if (m_objTrans.BodyData[i].RowType == _RowType.Normal || m_objTrans.BodyData[i].Book <= 0)
                    {
                        m_objTrans.BodyData[i].Book = iHeader;
                    }
                }
            }
        }

        /// <summary>
        /// Unless bLoading is set, body data is first rebuilt from the grid through FillData, and
        /// FillFinal runs when that call returns true. The sum uses OriginalAmounts[1] and counts
        /// only rows in the same book as row 0. A null body gives 0, and so does an empty array,
        /// because BodyData[0] is read only inside the loops.
        /// </summary>
        private decimal GetNetAmount(int iRowIndex, bool bLoading = false)
        {
            if (!bLoading)
            {
                bool bOutLive = FillData(true, false, iRowIndex, true);
                if (m_objTrans.BodyData != null && bOutLive)
                    FillFinal(true);
            }
            decimal dTotal = 0;
            if (m_objTrans.BodyData == null)
                return 0;

            bool bTransfer = FConvert.IsItTransfer(m_iVoucherType);
            _AuthStatus aStatus = _AuthStatus.Authentic;
            // aStatus is reset per row. A row with no matching entry in m_lstLoadedData
            // is treated as Authentic.
            for (int i = 0; i < m_objTrans.BodyData.Length; i++)
            {
                LoadedData[] arrLatestBody = m_lstLoadedData.Where(p => p.BodyId == m_objTrans.BodyData[i].BodyId).ToArray();
                aStatus = (arrLatestBody.Length != 0) ? arrLatestBody[0].AuthStatus : _AuthStatus.Authentic;

                // A SuspendFA row is left out only when its loaded status is Authentic. Suspended
                // rows with any other status still count.
                if (m_objTrans.BodyData[i].Flags.SuspendFA && aStatus == _AuthStatus.Authentic)
                    continue;
                // Rows in another book and Nominal rows never count. On transfer vouchers, footer
                // rows are held back for the second pass.
                if (m_objTrans.BodyData[i].Book != m_objTrans.BodyData[0].Book
                    || m_objTrans.BodyData[i].RowType == _RowType.Nominal
                    || (bTransfer && m_objTrans.BodyData[i].Flags.FooterRow))
                    continue;
                dTotal += m_objTrans.BodyData[i].OriginalAmounts[1];
            }

            if (bTransfer)
            {
                // On transfers, the first-pass sum is halved and then footer rows are added at
                // full value. Example: two rows of 100 plus a footer of 20 give 200 / 2 + 20 =
                // 120.
                dTotal /= 2;
                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    if (!m_objTrans.BodyData[i].Flags.FooterRow)
                        continue;
                    LoadedData[] arrLatestBody = m_lstLoadedData.Where(p => p.BodyId == m_objTrans.BodyData[i].BodyId).ToArray();
                    aStatus = (arrLatestBody.Length != 0) ? arrLatestBody[0].AuthStatus : _AuthStatus.Authentic;
                    // Footer rows follow the same suspend and book rules as the first pass.
                    if (m_objTrans.BodyData[i].Flags.SuspendFA && aStatus == _AuthStatus.Authentic)
                        continue;
                    if (m_objTrans.BodyData[i].Book != m_objTrans.BodyData[0].Book)
                        continue;
                    dTotal += m_objTrans.BodyData[i].OriginalAmounts[1];
                }
            }

            // The sign is flipped unless m_bNegative is set. In the transfer example the result is
            // -120 when m_bNegative is false.
            return ((m_bNegative) ? dTotal : -dTotal);
        }
        /// <summary>
        /// Reads every header control by its data type. Fields whose FieldId has bit 0x04000000 set
        /// go into a list of IdNamePair values. Fixed FieldIds feed dedicated members of the form
        /// or the header. The list then replaces m_objTrans.HeaderExtra as a whole.
        /// </summary>
        private void FillHeader()
        {
            List<IdNamePair> lstHeaderFields = new List<IdNamePair>();
            int iID = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                switch (m_lstHeaderFields[i].DataTypeId)
                {
                    // Buttons and plain links store nothing.
                    case (int)MasterDataType.BUTTON:
                    case (int)MasterDataType.LINK:
                        break;
                    case (int)MasterDataType.CHECKBOX:
                        // A checkbox is stored as 1 or 0. IsChecked must hold a value, because
                        // Nullable.Value throws on null.
                        bool bCBVal = (m_lstHeaderFields[i].Control as CheckBox).IsChecked.Value;
                        if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (bCBVal) ? 1 : 0));
                        }
                        break;
                    case (int)MasterDataType.DATE:
                        if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, ((FDateTimePicker)m_lstHeaderFields[i].Control).Date));
                        }
                        break;
                    case (int)MasterDataType.TIME:
                        if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, ((FTimePickerControl)m_lstHeaderFields[i].Control).Time));
                        }
                        break;
                    case (int)MasterDataType.LINK2:
                        // LINK2 fields are always added with a null value, whatever the 0x04000000
                        // bit holds.
                        lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, null));
                        break;
                    case (int)MasterDataType.LINK1:
                        if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, ((FOptionControl)m_lstHeaderFields[i].Control).SelectedID));
                        }
                        break;
                    case (int)MasterDataType.FOCUS_ID://ParentID
                        // SelectedID is read once, and the FieldId tests below are tried in order,
                        // so the first match decides where the value goes. Any field that matches
                        // the tag mask is handled there and never reaches the HeaderExtra branch.
                        iID = (m_lstHeaderFields[i].Control as FOptionControl).SelectedID;
                        if (m_lstHeaderFields[i].FieldId == 4)
                        {
                            m_iHeaderBookNo = iID;
                        }
                        else if (m_lstHeaderFields[i].FieldId == 3)
                        {
                            m_iHeaderCode = iID;
                        }
                        else if (m_lstHeaderFields[i].FieldId == 10)
                        {

                        }
                        else if (m_lstHeaderFields[i].FieldId == 32)
                        {
                            m_objTrans.Header.PmtTerm = iID;
                        }
                        else if (m_lstHeaderFields[i].FieldId == 29)
                        {
                            m_objTrans.Header.LC = iID;
                        }
                        else if ((m_lstHeaderFields[i].FieldId & (int)HeaderLayoutProperties._Field.AcTagMask) > 0)
                        {
                            // Only tag fields whose master type is the configured FA tag or
                            // inventory tag are stored. Other tag masters are dropped.
                            if (m_lstHeaderFields[i].MasterTypeId == GlobalPref.Pref.FATag)
                            {
                                m_iHeaderFaTag = iID;
                            }
                            else if (m_lstHeaderFields[i].MasterTypeId == GlobalPref.Pref.InvTag)
                            {
                                m_iHeaderInvTag = iID;
                            }
                        }
                        else if (m_lstHeaderFields[i].FieldId == 86)
                        {
                            m_iHeaderInvTag = iID;
                        }
                        else if (m_lstHeaderFields[i].FieldId == 8)
                        {
                            // The production order uses SelectedIdLong rather than the int iID
                            // read above.
                            m_objTrans.Header.ProdOrderId = ((FOptionControl)m_lstHeaderFields[i].Control).SelectedIdLong;
                        }
                        else if (m_lstHeaderFields[i].FieldId == 167)
                        {
                            m_objTrans.Header.ProcessId = (m_lstHeaderFields[i].Control as FOptionControl).SelectedID;
                        }
                        else if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, iID));
                        }
                        break;
                    case (int)MasterDataType.FOCUS_SYSTEM:
                        // A combo box with no selection adds nothing and sets no member.
                        if ((m_lstHeaderFields[i].Control as FComboBox).SelectedIndex < 0) break;
                        if (m_lstHeaderFields[i].FieldId == 31)
                        {
                            // Field 31 is converted to a boolean and inverted before it is stored
                            // in m_bHeaderIssues.
                            m_bHeaderIssues = (!Convert.ToBoolean((m_lstHeaderFields[i].Control as FComboBox).SelectedValue));
                        }
                        else
                        {
                            // Other system fields are stored as the string form of SelectedValue,
                            // even without the 0x04000000 bit.
                            lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FComboBox).SelectedValue.ToString()));
                        }
                        break;
                    case (int)MasterDataType.USER:
                        if ((m_lstHeaderFields[i].Control as FComboBox).SelectedIndex < 0) break;
                        lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FComboBox).SelectedValue.ToString()));
                        break;
                    // This branch covers text-like fields. A field's default formula is evaluated
                    // while not loading, and this runs before the control is read below.
                    default:

                        if (!m_bLoading && !string.IsNullOrEmpty(m_lstHeaderFields[i].DefaultValue))
                        {
                            CheckAndEvaluateHeaderFormula(m_lstHeaderFields[i], false);
                        }
                        if (m_lstHeaderFields[i].FieldId == (int)HeaderLayoutProperties._Field.DocRefNo)
                        {
                            // An empty document reference marks the control as mandatory but
                            // stores no value.
                            if ((m_lstHeaderFields[i].Control as FTextBox).Text == "")
                                objFErrorProvider.SetError(m_lstHeaderFields[i].Control as FTextBox, GlobalPref.GetResourceValueResx("MandatoryFld"));
                        }
                        else if (m_lstHeaderFields[i].FieldId == (int)HeaderLayoutProperties._Field.PartyRef)
                        {
                        }
                        else if (m_lstHeaderFields[i].FieldId == (int)HeaderLayoutProperties._Field.ProdSize)
                        {
                            // An empty production size only sets the mandatory error. Otherwise
                            // FText is parsed with Convert.ToDecimal, which throws on text that is
                            // not numeric.
                            if ((m_lstHeaderFields[i].Control as FTextBox).Text == "")
                            {
                                objFErrorProvider.SetError(m_lstHeaderFields[i].Control as FTextBox, GlobalPref.GetResourceValueResx("MandatoryFld"));
                            }
                            else
                                m_objTrans.Header.ProductionSize = Convert.ToDecimal((m_lstHeaderFields[i].Control as FTextBox).FText);
                        }
                        else if ((m_lstHeaderFields[i].FieldId & 0x04000000) > 0)
                        {
                            // FieldBehaviour decides the control type. Password fields give their
                            // text and Document fields give the option control's text. Other
                            // fields give the option control's SelectedID or the text box's FText.
                            if (m_lstHeaderFields[i].FieldBehaviour == (int)ColumnLayoutProperties.Behaviours.Password)
                                lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FPasswordBox).Text));
                            else if (m_lstHeaderFields[i].FieldBehaviour == (int)ColumnLayoutProperties.Behaviours.Document)
                                lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FOptionControl).Text));
                            else
                            {
                                if (m_lstHeaderFields[i].Control is FOptionControl)
                                    lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FOptionControl).SelectedID));
                                else
                                    lstHeaderFields.Add(new IdNamePair(m_lstHeaderFields[i].FieldId, m_lstHeaderFields[i].FieldName, (m_lstHeaderFields[i].Control as FTextBox).FText));
                            }
                        }
                        break;

                }
            }
            // HeaderExtra is replaced as a whole, so fields left out above disappear from it.
            m_objTrans.HeaderExtra = lstHeaderFields.ToArray();
        }

        /// <summary>
        /// Works out screen field j of body row i. A preload starting with "&amp;" is recalculated
        /// only when not loading and when iRowIndex is -1 (all rows), is this row, or a save is
        /// running. Otherwise Input comes from the cached arrBodyData cell. Value is then derived
        /// from Input according to FormulaBehaviour.
        /// </summary>
        private void EvaluateNonFormulaScreenFields(FieldProperties objProp, int i, int j, int iRowIndex)
        {
            if (!m_bLoading && objProp.Preload.StartsWith("&") && (iRowIndex == -1 || iRowIndex == i || m_bSaving))
            {
                // Old and new values are both read back from the grid text, so voucher rules run
                // only when the displayed value actually changes.
                decimal dOldValue = Convert.ToDecimal(grdBody.GetText(i, m_lstScreenColIndex[j]));
                m_objTrans.BodyData[i].Sales.ScreenData[j].Input = Convert.ToDecimal(EvaluateBodyFormula(objProp.Preload, i));
                grdBody.SetCellText(i, m_lstScreenColIndex[j], m_objTrans.BodyData[i].Sales.ScreenData[j].Input, true);
                decimal dNewValue = Convert.ToDecimal(grdBody.GetText(i, m_lstScreenColIndex[j]));
                if (dOldValue != dNewValue && m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length > 0 && IsFieldInRule(m_objVoucherSettings.ArrVoucherRules, objProp.FieldId))
                {
                    Rules[] arrRules = null;
                    if (m_objTrans.Header.Flags.Editing)
                    {
                        // Only active on-leave rules run, and the edit or new-record flag must
                        // match the current mode of the voucher.
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.Edit && p.IsRuleActive).ToArray();
                    }
                    else
                    {
                        arrRules = m_objVoucherSettings.ArrVoucherRules.Where(p => p.onLeave && p.NewRecord && p.IsRuleActive).ToArray();
                    }

                    if (m_bLoading)
                    {
                        arrRules = arrRules.Where(p => p.Load).ToArray();
                    }
                    List<Rules> arrRuleList = new List<Rules>();

                    // Each rule is tested on its own so that only rules that refer to this field
                    // are applied.
                    for (int l = 0; l < arrRules.Length; l++)
                    {
                        if (IsFieldInRule(new Rules[] { arrRules[l] }, objProp.FieldId))
                        {
                            arrRuleList.Add(arrRules[l]);
                        }
                    }
                    if (arrRules.Length != 0)
                    {
                        // The new value is passed as a string together with row i.
                        ApplyRule(arrRuleList.ToArray(), dNewValue.ToString(), false, false, i);
                    }
                }
            }
            else
                m_objTrans.BodyData[i].Sales.ScreenData[j].Input = Convert.ToDecimal(arrBodyData[i][m_lstScreenColIndex[j]]);

            // Field identity is stamped on every call, because later code looks up screen data by
            // FieldId and ColMap.
            m_objTrans.BodyData[i].Sales.ScreenData[j].ColMap = (short)objProp.ColMap;
            m_objTrans.BodyData[i].Sales.ScreenData[j].FieldId = objProp.FieldId;
            m_objTrans.BodyData[i].Sales.ScreenData[j].FieldName = objProp.FieldName;
            switch (objProp.FormulaBehaviour)
            {
                // In the base-currency variants of each case, Value is divided by the row's
                // ExchangeRate; a zero rate throws DivideByZeroException.
                case (int)Transaction.ScreenProperties.BehaviourType.Amount:
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Input;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;

                case (int)Transaction.ScreenProperties.BehaviourType.Addition:
                    // Input is a percentage of the original gross. Example: gross 1000 and Input 5
                    // give a Value of 50.
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.OrigGross * m_objTrans.BodyData[i].Sales.ScreenData[j].Input / 100;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;

                // The base is the original gross plus the Values of earlier Addition fields and
                // minus the Values of earlier Deduction fields, with each field's type taken from
                // its column Tag. Example: gross 1000, +100 and -50 give a base of 1050, and Input
                // 10 then gives 105.
                case (int)Transaction.ScreenProperties.BehaviourType.AdditionCascading:
                    decimal dGross = m_objTrans.BodyData[i].Sales.OrigGross;
                    for (int k = 0; k < j; k++)
                    {
                        FieldProperties objFld = (FieldProperties)grdBody.Columns[m_lstScreenColIndex[k]].Tag;
                        if (objFld.AddToNet == (int)FieldProperties._AddToNet.Addition)
                            dGross = dGross + m_objTrans.BodyData[i].Sales.ScreenData[k].Value;
                        if (objFld.AddToNet == (int)FieldProperties._AddToNet.Deduction)
                            dGross = dGross - m_objTrans.BodyData[i].Sales.ScreenData[k].Value;
                    }

                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = dGross * m_objTrans.BodyData[i].Sales.ScreenData[j].Input / 100;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;

                case (int)Transaction.ScreenProperties.BehaviourType.GrossAddition:
                    // Input is a rate already included in the gross, so the amount is taken back
                    // out. Example: 1050 * 5 / 105 = 50. An Input of -100 divides by zero.
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.OrigGross * m_objTrans.BodyData[i].Sales.ScreenData[j].Input / (100 + m_objTrans.BodyData[i].Sales.ScreenData[j].Input);
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;
                case (int)Transaction.ScreenProperties.BehaviourType.Deduction:
                    // A deduction is the entered amount with its sign flipped.
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = -m_objTrans.BodyData[i].Sales.ScreenData[j].Input;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;

                case (int)Transaction.ScreenProperties.BehaviourType.Revision:
                    // A revision is a negative percentage of the original gross. Example: 1000 at
                    // 10 gives -100.
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = (-1) * m_objTrans.BodyData[i].Sales.OrigGross * m_objTrans.BodyData[i].Sales.ScreenData[j].Input / 100;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;

                // This uses the same cascading base as AdditionCascading, but the result is
                // negated.
                case (int)Transaction.ScreenProperties.BehaviourType.RevisionCascading:
                    decimal dGross1 = m_objTrans.BodyData[i].Sales.OrigGross;
                    for (int k = 0; k < j; k++)
                    {
                        FieldProperties objFld = (FieldProperties)grdBody.Columns[m_lstScreenColIndex[k]].Tag;
                        if (objFld.AddToNet == (int)FieldProperties._AddToNet.Addition)
                            dGross1 = dGross1 + m_objTrans.BodyData[i].Sales.ScreenData[k].Value;
                        if (objFld.AddToNet == (int)FieldProperties._AddToNet.Deduction)
                            dGross1 = dGross1 - m_objTrans.BodyData[i].Sales.ScreenData[k].Value;
                    }

                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = (-1) * dGross1 * m_objTrans.BodyData[i].Sales.ScreenData[j].Input / 100;
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    break;
            }
            // Base-currency Values are not rounded here. Other Values are rounded using
            // RoundOffTo, with RoundOff + 1 passed as the mode byte.
            if (!objProp.ValueInBaseCurrency)
                m_objTrans.BodyData[i].Sales.ScreenData[j].Value = RoundOff(m_objTrans.BodyData[i].Sales.ScreenData[j].Value, objProp.RoundOffTo, (byte)(objProp.RoundOff + 1));
        }

        /// <summary>
        /// Same Input rules as the non-formula path, but without voucher rules. ScreenData[j] is
        /// replaced first, so nothing from an earlier evaluation survives. Only the Formula
        /// behaviour sets Value; other behaviours leave Value as the new ScreenData has it.
        /// </summary>
        private void EvaluateFormulaScreenFields(FieldProperties objProp, int i, int j, int iRowIndex)
        {
            m_objTrans.BodyData[i].Sales.ScreenData[j] = new ScreenData();

            if (!m_bLoading && objProp.Preload.StartsWith("&") && (iRowIndex == -1 || iRowIndex == i || m_bSaving))
            {
                m_objTrans.BodyData[i].Sales.ScreenData[j].Input = Convert.ToDecimal(EvaluateBodyFormula(objProp.Preload, i));
                grdBody.SetCellText(i, m_lstScreenColIndex[j], m_objTrans.BodyData[i].Sales.ScreenData[j].Input, true);
            }
            else
                m_objTrans.BodyData[i].Sales.ScreenData[j].Input = Convert.ToDecimal(arrBodyData[i][m_lstScreenColIndex[j]]);

            m_objTrans.BodyData[i].Sales.ScreenData[j].FieldId = objProp.FieldId;
            m_objTrans.BodyData[i].Sales.ScreenData[j].FieldName = objProp.FieldName;
            m_objTrans.BodyData[i].Sales.ScreenData[j].ColMap = (short)objProp.ColMap;

            switch (objProp.FormulaBehaviour)
            {
                case (int)Transaction.ScreenProperties.BehaviourType.Formula:
                    // Value comes from the field's own formula, evaluated for row i, rather than
                    // from Input.
                    m_objTrans.BodyData[i].Sales.ScreenData[j].Value = EvaluateBodyFormula(objProp.Formula, i);
                    if (objProp.ValueInBaseCurrency)
                    {
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Value = m_objTrans.BodyData[i].Sales.ScreenData[j].Value / m_objTrans.BodyData[i].ExchangeRate;
                    }
                    // Variable names are lowercased so that the self-reference check, for example
                    // "sb3" when FieldOrder is 3, does not depend on case.
                    string[] strVariables = new FFormula(GlobalPref.CalType).GetVariables(objProp.Formula);
                    for (int k = 0; k < strVariables.Length; k++)
                    {
                        strVariables[k] = strVariables[k].ToLower();
                    }
                    // When the formula does not refer to its own column, the computed Value is
                    // rounded to NoDecimals, copied into Input and shown in the cell. When it does
                    // refer to itself, the typed Input is kept.
                    if (strVariables.Where(p => p == ("sb" + objProp.FieldOrder.ToString())).ToArray().Length == 0)
                    {

                        m_objTrans.BodyData[i].Sales.ScreenData[j].Input = m_objTrans.BodyData[i].Sales.ScreenData[j].Value;
                        m_objTrans.BodyData[i].Sales.ScreenData[j].Input = FConvert.RoundOff(m_objTrans.BodyData[i].Sales.ScreenData[j].Input, objProp.NoDecimals);

                        grdBody.SetCellText(i, m_lstScreenColIndex[j], m_objTrans.BodyData[i].Sales.ScreenData[j].Input, true);
                    }

                    break;
            }
            // Final rounding here depends on the ROUNDOFF flag rather than on ValueInBaseCurrency
            // as in the non-formula path.
            if (ROUNDOFF)
                m_objTrans.BodyData[i].Sales.ScreenData[j].Value = FRoundOff(m_objTrans.BodyData[i].Sales.ScreenData[j].Value, objProp.RoundOffTo, (byte)(objProp.RoundOff + 1));
        }
    }
}
