/*
 * Handles focus, hover and double-click events for a transaction window's header fields and body
 * grid. Text, password and combo handlers each find the field's entry in m_lstHeaderFields by
 * matching the sender to the entry's Control. On entering a field they record it in
 * m_objLastControl and the starting value in m_objPrevCellValue, fill defaults, and fire "entered"
 * external modules. On leaving they compare with that starting value to mark the window dirty,
 * then validate, load pending documents and fire "exited" modules. The grid double-click opens a
 * master editor or a line-details popup, and GetCurrencyId resolves a row's currency.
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
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;

namespace Focus.Transactions.UI
{
    public partial class wndTransactions
    {
        /// <summary>
        /// Runs when a header text box gets focus; it must run before the matching LostFocus,
        /// because the value stored here in m_objPrevCellValue decides there whether the window
        /// becomes dirty.
        /// </summary>
        private async void txtGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            // A toggle button showing "1" while m_bToggleHeader is false makes the handler call
            // MaximizeHeader(false) before anything else.
            if ((this.btnToggleHeader.Content as string) == "1" && (m_bToggleHeader == false))
            {
                MaximizeHeader(false);
            }

            m_objLastControl = sender as FTextBox;
            FTextBox objText = sender as FTextBox;
            this.m_objPrevCellValue = objText.Text;

            // If no header entry owns the sender, iIndex stays 0 and the first field's settings
            // are used from here on.
            int iIndex = 0;
            int iFieldId;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (this.m_lstHeaderFields[i].Control == sender as FTextBox)
                {
                    iIndex = i;
                    iFieldId = this.m_lstHeaderFields[i].FieldId;
                    break;
                }
            }

            // A default value containing "#" is a variable or formula. A leading "&" makes it
            // apply on every entry; otherwise it only fills a box that is empty or holds a numeric
            // zero, such as "0.00".
            if (string.IsNullOrEmpty(m_lstHeaderFields[iIndex].DefaultValue) == false && m_lstHeaderFields[iIndex].DefaultValue.Contains("#"))
            {
                bool bStarted = m_lstHeaderFields[iIndex].DefaultValue.StartsWith("&");
                if (bStarted || (objText.Text.Trim() == string.Empty || (FConvert.IsNumeric(objText.Text.Trim()) && Convert.ToDecimal(objText.Text) == decimal.Zero)))
                {
                    // With unsaved changes and the window not closing, FillData and FillFinal run
                    // first, so they complete before the default is evaluated.
                    if (m_bDirty == true && m_bClosing == false)
                    {
                        FillData(true, false, -1, true);
                        FillFinal(true);
                    }


                    VariablePar objVar = new VariablePar();
                    // The marker characters are cut off: "&#Qty" skips two characters and "#Qty"
                    // skips one, so both give "Qty".
                    objVar.Var = m_lstHeaderFields[iIndex].DefaultValue.Substring(bStarted ? 2 : 1);

                    int iMasterTypeIdFromVariable = FConvert.GetMasterTypeIdFromVariable(objVar.Var);
                    string[] arrVars = new FFormula(GlobalPref.CalType).GetVariables(objVar.Var, true);
                    if (arrVars != null)
                    {
                        // A variable tied to a master type, or a text holding exactly one
                        // variable, is read directly through GetVariableValue. Anything else goes
                        // to EvaluateBodyFormula with row -1. When GetVariables returns null, the
                        // box is left unchanged.
                        if (iMasterTypeIdFromVariable > 0 || arrVars.Length == 1)
                        {
                            objText.FText = GetVariableValue(objVar, 0, null).ToString();
                        }
                        else
                        {
                            objText.FText = this.EvaluateBodyFormula(m_lstHeaderFields[iIndex].DefaultValue.Substring(bStarted ? 2 : 1), -1).ToString();
                        }
                        // The computed text is selected so that typing replaces it.
                        objText.SelectAll();
                    }

                }
            }

            // Previous-value pick-up only happens outside reset and load, and only while the box
            // is still empty.
            if ((this.m_bResetting == false) && (this.m_bLoading == false) && (objText.Text == string.Empty))
            {
                if ((m_lstHeaderFields[iIndex].FieldBehaviour == FieldBehaviour.AutoPickPreviousValue) || (m_lstHeaderFields[iIndex].FieldBehaviour == FieldBehaviour.AutoPickPreviousMasterValue))
                {
                    int iMasterId = 0;
                    // For the per-master variant, the value is scoped by the master id read from
                    // the MasterName tag of row 0. For the plain variant the id stays 0.
                    if (m_lstHeaderFields[iIndex].FieldBehaviour == FieldBehaviour.AutoPickPreviousMasterValue)
                    {
                        iMasterId = GetTagValue(0, (int)FieldId.MasterName, true);
                    }
                    Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetLastLineValue,
                        (int)m_iVoucherType, iMasterId, m_lstHeaderFields[iIndex].FieldName, true);
                    // When the server returns no previous value, the box stays empty.
                    if (objOutput.ReturnData != null)
                    {
                        objText.FText = Convert.ToString(objOutput.ReturnData);
                    }
                }
            }

            // The module call happens only when module support is on and the field has at least
            // one module registered for the entered event. A true result from the call triggers
            // ProcessAfterExternalModule(false, true).
            if (this.m_bExternalModules && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.EntredAndNotChanged).ToArray().Length != 0)
            {
                if (this.CallExternalModuleOnField(FieldExternalModuleEvents.EntredAndNotChanged, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                {
                    await this.ProcessAfterExternalModule(false, true);
                }
            }
        }

        /// <summary>
        /// Runs when a header text box loses focus. Any difference from the value stored on
        /// GotFocus marks the window dirty.
        /// </summary>
        async void txtGeneric_LostFocus(object sender, RoutedEventArgs e)
        {
            FTextBox objText = sender as FTextBox;
            object objValue = objText.Text;
            if (this.m_objPrevCellValue != null && this.m_objPrevCellValue.ToString() != objValue.ToString())
            {
                this.SetDirty(false);
            }

            #region "ForSalesInvoice, When Time To Enter Invoice No, We also want user to select Invoice from which the invoice No Was Generated and continue that transaction"

            // The mask keeps bits 8–15 of the voucher type, so every voucher type in the Invoice
            // group matches. Only a box named "invoiceno", compared without regard to case, takes
            // this branch.
            if (((m_iVoucherType & 0xFF00) == (int)MenuParent.Invoice) && objText.Name.ToLower() =="invoiceno")
            {
                // Looks up the ledger transactions for the typed number. A non-array result leaves
                // the window unchanged.
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetLedgerTransactions, objText.Text);
                Transaction[] arrTrans = objOutput.ReturnData as Transaction[];

                if (arrTrans != null)
                {

                    // A single match is loaded at once under a wait cursor. For several matches,
                    // the user picks one by document number in a dialog, and the chosen index
                    // points back into arrTrans.
                    if (arrTrans.Length == 1)
                    {                       
                       using (OverrideCursor objCursor = new OverrideCursor(Cursors.Wait))
                       {
                           await this.DisplayBodyData(arrTrans[0].BodyData,0,false, CallingDisplayFrom.LoadTransaction);                           
                       }

                    }
                    else if (arrTrans.Length > 1)
                    {
                        List<string> lstTrans = new List<string>();
                        for (int iCounter = 0; iCounter < arrTrans.Length; iCounter++)
                        {
                            lstTrans.Add(arrTrans[iCounter].Header.DocNo);
                        }

                        Transactions.UI.VoucherPopups.wndOptions objOption = new Transactions.UI.VoucherPopups.wndOptions(lstTrans, "Select Invoice");
                        objOption.ShowDialog();

                        if (objOption.DialogResult == true)
                        {
                            using (OverrideCursor objCursor = new OverrideCursor(Cursors.Wait))
                            {
                                await this.DisplayBodyData(arrTrans[objOption.SelectedIndex].BodyData, 0, false, CallingDisplayFrom.LoadTransaction);                            
                            }
                        }
                    }                 
                }
            }
            else
            {
                #region "Regular Expression for data"

                // The invoice branch and the steps below are exclusive, so an invoice-number box
                // skips validation, pending links, modules and the info panel.
                int iIndex = 0;
                int iFieldId = 0;
                for (int i = 0; i < m_lstHeaderFields.Count; i++)
                {
                    if (this.m_lstHeaderFields[i].Control == sender as FTextBox)
                    {
                        iIndex = i;
                        iFieldId = this.m_lstHeaderFields[i].FieldId;
                        break;
                    }
                }

                // A failed regular-expression match shows the field's error message, clears the
                // box and returns. Mandatory marking, pending links, modules and the info panel
                // are then skipped.
                if (string.IsNullOrEmpty(m_lstHeaderFields[iIndex].RegularExpression) == false)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch((string)objText.Text, m_lstHeaderFields[iIndex].RegularExpression) == false)
                    {
                        FMessageBox.Show(m_lstHeaderFields[iIndex].ErrorMessage, GlobalPref.GetResourceValueResx("RegexFailed"),
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        objText.Text = "";
                        return;
                    }
                }

                #endregion

                #region "If Field is Mandatory"

                // For mandatory fields, blank or whitespace-only text sets the "ValueMandatory"
                // error, and any other text clears it by setting an empty message. Both calls are
                // skipped when no error provider exists.
                if (m_lstHeaderFields[iIndex].Mandatory == true)
                {
                    if (objText.Text.Trim() == string.Empty && objFErrorProvider != null)
                    {
                        objFErrorProvider.SetError(objText, GlobalPref.GetResourceValueResx("ValueMandatory"));
                    }
                    else if (objFErrorProvider != null)
                    {
                        objFErrorProvider.SetError(objText, "");
                    }
                }

                #endregion

                #region "LoadPendingDocument"
                FieldProperties objFieldPro;
                LinkDefinition objLinkDef;
                int iTempId;
                byte bIsPrimary;
                // Scans the body grid for ReferenceNo columns whose link definition names this
                // field as its load field and has LoadPendingDoc set to 1. For each match, pending
                // documents are loaded for the typed text.
                for (int iCount = 0; iCount < grdBody.Columns.Count; iCount++)
                {
                    objFieldPro = grdBody.Columns[iCount].Tag as FieldProperties;
                    if (objFieldPro.FieldId == (int)FieldId.ReferenceNo)
                    {
                        objFieldPro = grdBody.Columns[iCount].Tag as FieldProperties;
                        objLinkDef = objFieldPro.Tag as LinkDefinition;
                        // MasterLink packs two values: the low 16 bits give the id and bits 24–31
                        // the primary flag. For 0x01000005 this yields iTempId 5 and bIsPrimary 1.
                        iTempId = objFieldPro.MasterLink & 0xFFFF;
                        bIsPrimary = (byte)((objFieldPro.MasterLink & 0xFF000000) >> 24);

                        if (objLinkDef != null && objLinkDef.LoadField == iFieldId && objLinkDef.LoadPendingDoc == 1)
                        {
                            // The id is passed negated, so 5 is sent as -5.
                            await this.LoadPendingLinks(objLinkDef.LinkId, -iTempId, bIsPrimary, null, objLinkDef, objText.Text);
                        }
                    }
                }
                #endregion

                #region External Modules

                // Exit modules do not fire while the window is loading. This handler passes true
                // as the first argument to ProcessAfterExternalModule, where the other exit
                // handlers pass false.
                if (this.m_bExternalModules && (this.m_bLoading == false) && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                    && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.Exited).ToArray().Length != 0)
                {
                    if (this.CallExternalModuleOnField(FieldExternalModuleEvents.Exited, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                    {
                        await this.ProcessAfterExternalModule(true, true);
                    }
                }

                #endregion

                // After validation and links, the info panel is refreshed for this field when a
                // panel is configured.
                if (m_arrVWInfoPanel != null)
                {
                    SetInfoPanelValues(this.m_lstHeaderFields[iIndex].FieldId, (int)LocationFrom.HeaderPanel);
                }
            }
            #endregion
        }

        /// <summary>
        /// Password-box counterpart of txtGeneric_GotFocus. It does not maximize the header. Only a
        /// default value that starts with "#" is used, with no "&amp;" form, and only while the box
        /// is blank.
        /// </summary>
        private async void txtPWGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            m_objLastControl = sender as FPasswordBox;
            FPasswordBox objText = sender as FPasswordBox;
            this.m_objPrevCellValue = objText.Text;

            #region "Default Value"

            int iIndex = 0;
            int iFieldId;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (this.m_lstHeaderFields[i].Control == sender as FPasswordBox)
                {
                    iIndex = i;
                    iFieldId = this.m_lstHeaderFields[i].FieldId;
                    break;
                }
            }

            if (string.IsNullOrEmpty(m_lstHeaderFields[iIndex].DefaultValue) == false && m_lstHeaderFields[iIndex].DefaultValue.StartsWith("#") &&
                objText.Text.Trim() == string.Empty)
            {
                VariablePar objVar = new VariablePar();
                // Drops the leading "#" and writes the variable's value straight into Text.
                objVar.Var = m_lstHeaderFields[iIndex].DefaultValue.Substring(1);
                objText.Text = GetVariableValue(objVar, 0, null).ToString();
            }

            #endregion

            #region External Modules

            if (this.m_bExternalModules && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.EntredAndNotChanged).ToArray().Length != 0)
            {
                if (this.CallExternalModuleOnField(FieldExternalModuleEvents.EntredAndNotChanged, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                {
                    await this.ProcessAfterExternalModule(false, true);
                }
            }

            #endregion
        }


        /// <summary>
        /// Password-box counterpart of txtGeneric_LostFocus. Here the invoice-number branch is not
        /// exclusive: after it, regex, mandatory, pending-link, module and info-panel steps still
        /// run.
        /// </summary>
        async void txtPWGeneric_LostFocus(object sender, RoutedEventArgs e)
        {
            FPasswordBox objText = sender as FPasswordBox;
            object objValue = objText.Text;
            if (this.m_objPrevCellValue != null && this.m_objPrevCellValue.ToString() != objValue.ToString())
            {
                this.SetDirty(false);
            }

            #region "ForSalesInvoice, When Time To Enter Invoice No, We also want user to select Invoice from which the invoice No Was Generated and continue that transaction"

            if (((this.m_iVoucherType & 0xFF00) == (int)MenuParent.Invoice) && (objText as FPasswordBox).Name.ToLower() == "invoiceno")
            {
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetLedgerTransactions, objText.Text);
                Transaction[] arrTrans = objOutput.ReturnData as Transaction[];

                if (arrTrans != null)
                {
                    // Exactly one match loads directly. Any other count goes through the selection
                    // dialog built from the document numbers.
                    if (arrTrans.Length == 1)
                    {
                        using (OverrideCursor objCursor = new OverrideCursor(Cursors.Wait))
                        {
                            await this.DisplayBodyData(arrTrans[0].BodyData, 0, false, CallingDisplayFrom.LoadTransaction, LinkField.NA, 0);
                        }
                    }
                    else
                    {

                        List<string> lstTrans = new List<string>();
                        for (int iCounter = 0; iCounter < arrTrans.Length; iCounter++)
                        {
                            lstTrans.Add(arrTrans[iCounter].Header.DocNo);
                        }

                        Transactions.UI.VoucherPopups.wndOptions objOption = new Transactions.UI.VoucherPopups.wndOptions(lstTrans, "Select Invoice");
                        objOption.ShowDialog();

                        if (objOption.DialogResult == true)
                        {
                            using (OverrideCursor objCursor = new OverrideCursor(Cursors.Wait))
                            {
                                await this.DisplayBodyData(arrTrans[objOption.SelectedIndex].BodyData, 0, false, CallingDisplayFrom.LoadTransaction, LinkField.NA, 0);
                            }
                        }
                    }
                }
            }

            #endregion

            #region "Regular Expression for data"

            int iIndex = 0;
            int iFieldId = 0;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (this.m_lstHeaderFields[i].Control == sender as FPasswordBox)
                {
                    iIndex = i;
                    iFieldId = this.m_lstHeaderFields[i].FieldId;
                    break;
                }
            }

            if (string.IsNullOrEmpty(m_lstHeaderFields[iIndex].RegularExpression) == false)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch((string)objText.Text, m_lstHeaderFields[iIndex].RegularExpression) == false)
                {
                    FMessageBox.Show(m_lstHeaderFields[iIndex].ErrorMessage, GlobalPref.GetResourceValueResx("RegexFailed"),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    objText.Text = "";
                    // Returning after clearing the box skips every step below, as in the text-box
                    // handler.
                    return;
                }
            }

            #endregion

            #region "If Field is Mandatory"

            // The error provider is used here without the null checks that the text-box handler
            // applies.
            if (m_lstHeaderFields[iIndex].Mandatory == true)
            {
                if (objText.Text.Trim() == string.Empty)
                {
                    objFErrorProvider.SetError(objText, GlobalPref.GetResourceValueResx("ValueMandatory"));
                }
                else
                {
                    objFErrorProvider.SetError(objText, "");
                }
            }

            #endregion

            #region "LoadPendingDocument"

            FieldProperties objFieldPro;
            LinkDefinition objLinkDef;
            int iTempId;
            byte bIsPrimary;
            // Same ReferenceNo scan as for text boxes, with false passed as LoadPendingLinks'
            // extra final argument.
            for (int iCount = 0; iCount < grdBody.Columns.Count; iCount++)
            {
                objFieldPro = grdBody.Columns[iCount].Tag as FieldProperties;
                if (objFieldPro.FieldId == (int)FieldId.ReferenceNo)
                {
                    objFieldPro = grdBody.Columns[iCount].Tag as FieldProperties;
                    objLinkDef = objFieldPro.Tag as LinkDefinition;
                    iTempId = objFieldPro.MasterLink & 0xFFFF;
                    bIsPrimary = (byte)((objFieldPro.MasterLink & 0xFF000000) >> 24);

                    if (objLinkDef != null && objLinkDef.LoadField == iFieldId && objLinkDef.LoadPendingDoc == 1)
                    {
                        await this.LoadPendingLinks(objLinkDef.LinkId, -iTempId, bIsPrimary, null, objLinkDef, objText.Text, false);
                    }
                }
            }

            #endregion

            #region External Modules

            if (this.m_bExternalModules && (this.m_bLoading == false) && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.Exited).ToArray().Length != 0)
            {
                if (this.CallExternalModuleOnField(FieldExternalModuleEvents.Exited, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                {
                    await this.ProcessAfterExternalModule(false, true);
                }
            }

            #endregion

            if (m_arrVWInfoPanel != null)
            {
                SetInfoPanelValues(this.m_lstHeaderFields[iIndex].FieldId, (int)LocationFrom.HeaderPanel);
            }
        }

        /// <summary>
        /// Combo-box counterpart of txtGeneric_GotFocus. It maximizes the header and sets
        /// m_objLastControl but stores no previous value. Its only field-specific step is the
        /// entered-event module.
        /// </summary>
        async private void cmbGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((this.btnToggleHeader.Content as string) == "1" && (m_bToggleHeader == false))
            {
                MaximizeHeader(false);
            }

            m_objLastControl = sender as FComboBox;
            FComboBox objText = sender as FComboBox;

            int iIndex = 0;
            int iFieldId;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (this.m_lstHeaderFields[i].Control == sender as FComboBox)
                {
                    iIndex = i;
                    iFieldId = this.m_lstHeaderFields[i].FieldId;
                    break;
                }
            }

            if (this.m_bExternalModules && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.EntredAndNotChanged).ToArray().Length != 0)
            {
                if (this.CallExternalModuleOnField(FieldExternalModuleEvents.EntredAndNotChanged, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                {
                    await this.ProcessAfterExternalModule(false, true);
                }
            }
        }

        /// <summary>
        /// On leaving a combo box, the field is not marked dirty. The handler only applies the
        /// mandatory check and fires exit modules.
        /// </summary>
        async void cmbGeneric_LostFocus(object sender, RoutedEventArgs e)
        {
            FComboBox objText = sender as FComboBox;
             
            int iIndex = 0;
            int iFieldId;
            for (int i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (this.m_lstHeaderFields[i].Control == sender as FComboBox)
                {
                    iIndex = i;
                    iFieldId = this.m_lstHeaderFields[i].FieldId;
                    break;
                }
            }

            #region "If Field is Mandatory"

            if (m_lstHeaderFields[iIndex].Mandatory == true)
            {
                // A combo counts as empty when nothing is selected, meaning SelectedIndex is -1,
                // whatever text it shows.
                if (objText.SelectedIndex < 0)
                {
                    objFErrorProvider.SetError(objText, GlobalPref.GetResourceValueResx("ValueMandatory"));
                }
                else
                {
                    objFErrorProvider.SetError(objText, "");
                }
            }

            #endregion


            // Exit modules fire only when not loading and the field registers an Exited module.
            if (this.m_bExternalModules && (this.m_bLoading == false) && (m_lstHeaderFields[iIndex].ExternalModules != null) && (m_lstHeaderFields[iIndex].ExternalModules.Length != 0)
                && m_lstHeaderFields[iIndex].ExternalModules.Where(p => p.OnEvent == (int)FTransactionExternalModules.Exited).ToArray().Length != 0)
            {
                if (this.CallExternalModuleOnField(FieldExternalModuleEvents.Exited, m_lstHeaderFields[iIndex].FieldId, m_lstHeaderFields[iIndex].FieldName))
                {
                    await this.ProcessAfterExternalModule(false, true);
                }
            }
        }

        /// <summary>
        /// Restores the label's black text and the arrow cursor set on mouse enter.
        /// </summary>
        private void lblGeneric_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Foreground = Brushes.Black;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Blue text and a hand cursor on hover paired with lblGeneric_MouseLeave.
        /// </summary>
        private void lblGeneric_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Label).Foreground = Brushes.Blue;
            this.Cursor = Cursors.Hand;
        }
        
        /// <summary>
        /// Double-click on the body grid. A negative RowIndex means a header cell, which may open a
        /// master editor; a data row may show line details.
        /// </summary>
        private void grdBody_DoubleClick(object Sndr, FControls.FGrid.DoubleClickEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                // Header cells of columns without FieldProperties, or whose data type is not
                // master selection, are ignored.
                if (this.grdBody.Columns[e.ColumnIndex].Tag == null)
                    return;
                if ((this.grdBody.Columns[e.ColumnIndex].Tag as Transactions.DataStructs.FieldProperties).DataTypeId != (int)DataTypes.MasterSelection)
                    return;
                int iMasterTypeId = 0;
                // The item-name column always opens the Item master. Other columns use the master
                // type set on their FieldProperties, and 0 means nothing opens.
                if ((this.grdBody.Columns[e.ColumnIndex].Tag as Transactions.DataStructs.FieldProperties).FieldId == (int) FieldId.ItemName)
                {
                    iMasterTypeId = (int)MasterType.Item;
                }
                else
                {
                    iMasterTypeId = (this.grdBody.Columns[e.ColumnIndex].Tag as Transactions.DataStructs.FieldProperties).MasterTypeId;                
                }
                if (iMasterTypeId != 0)
                {
                    // The editor is shown modally only when CanMasterShowdialog allows it; the
                    // cache below is cleared either way.
                    Masters.UI.wndUserMaster objMaster = new Masters.UI.wndUserMaster(iMasterTypeId, 0, 0);
                    if(objMaster.CanMasterShowdialog)
                         objMaster.ShowDialog();
                    // Removes every cached m_lstMasterVars entry of this master type. The index
                    // steps back after each RemoveAt so the element that shifts into the slot is
                    // still checked.
                    for (int iIndex = 0; iIndex < this.m_lstMasterVars.Count; iIndex++)
                    {
                        if (this.m_lstMasterVars[iIndex].MasterTypeId == iMasterTypeId)
                        {
                            this.m_lstMasterVars.RemoveAt(iIndex);
                            iIndex--;
                        }
                    }                    
                    return;
                }
            }
            else
            {
                // Column 0 of a data row holds the body id. Only positive ids are looked up in
                // m_lstLoadedData.
                int iBodyId = Convert.ToInt32(grdBody[e.RowIndex, 0]);
                if (iBodyId > 0 )
                {
                    LoadedData[] arrLoaded = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                    if (arrLoaded.Length != 0)
                    {
                        // Line details are fetched by the first loaded entry's transactionId.
                        Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetLineDetails, arrLoaded[0].transactionId);
                        if (objOutput != null)
                        {
                            // The popup is placed inside border, which becomes popAmount's child,
                            // and popAmount is then opened.
                            Transactions.UI.VoucherPopups.LineDetailsPopup objLine = new Transactions.UI.VoucherPopups.LineDetailsPopup(objOutput.ReturnData as LineInfo);
                            popAmount.Child = border;
                            border.Child = objLine;
                            popAmount.IsOpen = true;
                        }
                    }
                }
            }
        }
         
        /// <summary>
        /// Returns the currency id for a body row as a double.
        /// </summary>
        private double GetCurrencyId(int iRowIndex)
        {
            
            // A Currency field in the header makes m_iCurrencyId apply to every row, and iRowIndex
            // is ignored.
            if (this.m_lstHeaderFields.Where(p => p.FieldId == (int)FieldId.Currency).ToArray().Length != 0)
            {
                return Convert.ToDouble(m_iCurrencyId);
            }
            else
            {                
                // Otherwise m_lstCurrencyExchange maps a row index (ID) to a currency id stored as
                // text in Name. For example, a pair (3, "2") gives row 3 the value 2.0.
                IdNamePair[] objIdNamePair = m_lstCurrencyExchange.Where(p => p.ID == iRowIndex).ToArray();
                if (objIdNamePair.Length != 0)
                {
                    return Convert.ToDouble(objIdNamePair[0].Name);
                }                
                else 
                {
                    // Rows with no entry fall back to the global default currency.
                    return GlobalPref.DefaultCurrency.CurrencyId;
                }
            }
        }
    }
}
