using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;
using Task = System.Threading.Tasks.Task;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher entry's own piece: the save path (the grid into the transaction, the checks,
    /// the post through the transaction service), the copy, paste, print and export paths and the
    /// voucher-wide steps the pieces call (schemes, the document date, external modules).
    /// </summary>
    public partial class wndTransactions
    {
        #region Fill and save

        /// <summary>
        /// Puts the screen into m_objTrans: with bHeader the header fields, then a body row for
        /// every valid grid row up to iUptoRow (-1: all rows) with its account, book, tags,
        /// product, quantity, rate, gross, amounts and screen and layout columns. With bLive the
        /// rows just read are what the totals are worked from; with bKeepRows the loaded rows'
        /// own data (links, bill-wise, batches) is kept where the row still stands. Gives false
        /// when no row is valid.
        /// </summary>
        private bool FillData(bool bLive, bool bHeader, int iUptoRow = -1, bool bKeepRows = false)
        {
            if (bHeader || !bLive)
            {
                m_objTrans.Header.VoucherType = m_iVoucherType;
                m_objTrans.Header.DocNo = txtDocNo.Text;
                m_objTrans.Header.Date = dtDate.Date;
                FillHeader();
            }

            int iLastRow = grdBody.GetLastEditRowIndex();
            if (iUptoRow >= 0 && iUptoRow < iLastRow)
                iLastRow = iUptoRow + 1;

            TransBody[] arrOld = m_objTrans.BodyData ?? new TransBody[0];
            List<TransBody> lstBody = new List<TransBody>();
            lstIssRct = new List<bool>();
            for (int iRow = 0; iRow < iLastRow; iRow++)
            {
                if (!IsRowValid(iRow))
                    continue;

                int iBodyId = Convert.ToInt32(grdBody[iRow, 0]);
                TransBody objOld = bKeepRows && iBodyId > 0 ? arrOld.FirstOrDefault(p => p.BodyId == iBodyId) : null;
                TransBody objBody = objOld != null ? new TransBody(objOld) : new TransBody();
                objBody.BodyId = iBodyId;
                objBody.RowType = _RowType.Normal;
                objBody.Book = m_iBookCol > 0 ? grdBody.GetValue(iRow, m_iBookCol) : m_iHeaderBookNo;
                objBody.Code = m_iCodeCol > 0 ? grdBody.GetValue(iRow, m_iCodeCol) : m_iHeaderCode;
                if (m_iCurrencyCol > 0)
                    objBody.CurrencyId = grdBody.GetValue(iRow, m_iCurrencyCol);
                if (m_iExchangeRateCol > 0)
                    objBody.ExchangeRate = Convert.ToDecimal(grdBody[iRow, m_iExchangeRateCol] ?? 0);
                if (m_iLocalExchangeRateCol > 0)
                    objBody.LocalExchangeRate = Convert.ToDecimal(grdBody[iRow, m_iLocalExchangeRateCol] ?? 0);
                if (m_iDueDateCol > 0)
                    objBody.DueDate = grdBody.GetValue(iRow, m_iDueDateCol);

                // the tags: the inventory and FA tags in their own members, the others by master type
                List<IdNamePair> lstTags = new List<IdNamePair>();
                for (int j = 0; j < m_lstTagsColIndex.Count; j++)
                {
                    int iTagType = (grdBody.Columns[m_lstTagsColIndex[j]].Tag as FieldProperties).MasterTypeId;
                    int iTagValue = grdBody.GetValue(iRow, m_lstTagsColIndex[j]);
                    if (iTagType == GlobalPref.Pref.InvTag)
                        objBody.InvTag = iTagValue;
                    else if (iTagType == GlobalPref.Pref.FATag)
                        objBody.FATag = iTagValue;
                    else
                        lstTags.Add(new IdNamePair(iTagType, iTagValue));
                }
                objBody.Tags = lstTags.ToArray();

                // the amount: a debit taken off, a credit added, as DisplayBodyData splits it
                decimal dAmount = 0m;
                if (m_iAmountCol > 0)
                    dAmount = Convert.ToDecimal(grdBody[iRow, m_iAmountCol] ?? 0) * (m_bNegative ? -1 : 1);
                else
                {
                    if (m_iDebitCol > 0)
                        dAmount -= Convert.ToDecimal(grdBody[iRow, m_iDebitCol] ?? 0);
                    if (m_iCreditCol > 0)
                        dAmount += Convert.ToDecimal(grdBody[iRow, m_iCreditCol] ?? 0);
                }

                if (m_iItemCol > 0)
                {
                    TransSales objSales = objBody.Sales ?? new TransSales();
                    objSales.Product = grdBody.GetValue(iRow, m_iItemCol);
                    if (m_iUnitCol > 0)
                        objSales.Unit = grdBody.GetValue(iRow, m_iUnitCol);
                    if (m_iRateCol > 0)
                        objSales.OrigRate = Convert.ToDecimal(grdBody[iRow, m_iRateCol] ?? 0);
                    if (m_iQtyCol > 0)
                        objSales.Quantity = Convert.ToDecimal(grdBody[iRow, m_iQtyCol] ?? 0);
                    if (m_iAltQtyCol > 0)
                        objSales.AlternateQuantity = Convert.ToDecimal(grdBody[iRow, m_iAltQtyCol] ?? 0);
                    if (m_iGrossCol > 0)
                        objSales.OrigGross = Convert.ToDecimal(grdBody[iRow, m_iGrossCol] ?? 0);
                    var arrConv = m_lstUnitConversion.Where(p => p.ID == iRow).ToArray();
                    objSales.BaseQuantity = arrConv.Length > 0 ? objSales.Quantity * Convert.ToDecimal(arrConv[0].Tag) : objSales.Quantity;

                    List<ScreenData> lstScreen = new List<ScreenData>();
                    for (int j = 0; j < m_lstScreenColIndex.Count; j++)
                    {
                        FieldProperties objProp = grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties;
                        decimal dInput = Convert.ToDecimal(grdBody[iRow, m_lstScreenColIndex[j]] ?? 0);
                        lstScreen.Add(new ScreenData { FieldId = objProp.FieldId, FieldName = objProp.FieldName, ColMap = (short)objProp.ColMap, Input = dInput, Value = dInput });
                    }
                    objSales.ScreenData = lstScreen.ToArray();
                    objBody.Sales = objSales;
                    if (m_iAmountCol <= 0 && m_iDebitCol <= 0 && m_iCreditCol <= 0)
                        dAmount = objSales.OrigGross * (m_bNegative ? -1 : 1);
                }
                objBody.OriginalAmounts = new decimal[] { dAmount, -dAmount };
                objBody.Amounts = new decimal[] { dAmount * (objBody.ExchangeRate == 0 ? 1 : objBody.ExchangeRate), -dAmount * (objBody.ExchangeRate == 0 ? 1 : objBody.ExchangeRate) };

                // the layout columns, by field id
                List<IdNamePair> lstExtra = new List<IdNamePair>();
                for (int j = 0; j < m_lstLayoutColIndex.Count; j++)
                {
                    FieldProperties objProp = grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties;
                    lstExtra.Add(new IdNamePair(objProp.FieldId, objProp.FieldName, grdBody[iRow, m_lstLayoutColIndex[j]]));
                }
                objBody.BodyExtra = lstExtra.ToArray();

                lstIssRct.Add(m_iRctIssueCol > 0 && grdBody.GetValue(iRow, m_iRctIssueCol) == 1);
                lstBody.Add(objBody);
            }

            m_objTrans.BodyData = lstBody.ToArray();
            return lstBody.Count > 0;
        }

        /// <summary>
        /// Saves the voucher: bSave a full save (else it is suspended), bVersion as a new version
        /// of the document shown. The screen goes into the transaction, the totals are worked
        /// out, the checks run and the voucher is posted through the transaction service (the
        /// save progress); its answer is handled as the save-complete step handles it. With
        /// bAskNothing no confirmation is asked; bSuspendOnly keeps the suspended copy for a
        /// paste back. Gives whether it was saved and its number.
        /// </summary>
        private async System.Threading.Tasks.Task<SaveStatus> SaveData(bool bSave, bool bVersion, bool bAskNothing = false, bool bSuspendOnly = false)
        {
            objRet = new SaveStatus();
            if (m_objTrans.Header.Flags.CantEdit || grdBody.ReadOnly)
                return objRet;

            if (!bAskNothing && !m_bDirty && m_objTrans.Header.HeaderId > 0)
                return objRet;

            if (!FillData(false, true))
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgNoBodyData"));
                return objRet;
            }
            if (!FillFinal(false) || !ValidateData())
                return objRet;

            m_objTrans.Header.Flags.Suspended = !bSave || bSuspendOnly;
            m_bVersion = bVersion;
            dtStart = DateTime.Now;
            rbnTrans.IsEnabled = false;
            GlobalPref.StatusBar.SetMessage(GlobalPref.GetResourceValueResx("Saving"));
            await Task.Run(() => objProgSave_OnProgressWork(this, EventArgs.Empty));
            GlobalPref.StatusBar.SetMessage();
            objProgSave_OnProgressComplated(this, EventArgs.Empty);
            return objRet;
        }

        /// <summary>
        /// Enter, Ctrl+S, Ctrl+P and Ctrl+E save the voucher shown (bVersion: as a new version).
        /// </summary>
        private async void SaveTransactionOnClick(bool bVersion)
        {
            if (!rbnTrans.IsButtonEnabled("btn_Save"))
                return;
            await SaveData(true, bVersion, true);
        }

        /// <summary>
        /// The row-by-row auto save: the rows entered up to iRowIndex are saved as a draft of the
        /// voucher without clearing the screen (drafts are saved the same way on close).
        /// </summary>
        private async Task AutoSave(int iRowIndex)
        {
            if (!FillData(true, true, iRowIndex, true))
                return;
            Transaction objAutoSave = (Transaction)GlobalPref.CloneObject(m_objTrans);
            objAutoSave.BodyData = objAutoSave.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray();
            objAutoSave = FTransUtils.ProcessAfterLoading(objAutoSave);
            objAutoSave.Header.Flags.Draft = true;
            GlobalPref.StatusBar.SetMessage("Auto saving...");
            Output objOut = await GlobalPref.CallServeRequestAsync(TransMethods.SaveVoucher, objAutoSave, GlobalPref.LogId, null);
            GlobalPref.StatusBar.SetMessage();
            if (objOut != null && objOut.ReturnData is VoucherPostStatus && ((VoucherPostStatus)objOut.ReturnData).Posted)
            {
                m_objTrans.Header.HeaderId = ((VoucherPostStatus)objOut.ReturnData).HeaderId;
                m_objTrans.Header.Flags.Draft = true;
            }
            m_iLastSaveIndex = iRowIndex;
        }

        #endregion

        #region Copy, paste, print and export

        /// <summary>
        /// Pastes the transaction on the clipboard (Copy to clipboard, or the suspended copy with
        /// bFromSuspend) as a new voucher of this type: its rows are shown as a copy is.
        /// </summary>
        private async Task PasteFromClipboard(bool bFromSuspend)
        {
            IDataObject objData = Clipboard.GetDataObject();
            Transaction objTrans = objData == null ? null : objData.GetData(typeof(Transaction)) as Transaction;
            if (objTrans == null || objTrans.BodyData == null)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("msgNothingToPaste"));
                return;
            }
            if (!bFromSuspend)
                await ResetScreen(true);
            m_bPasteFromClipboard = true;
            try
            {
                if (!bFromSuspend)
                {
                    objTrans.Header.HeaderId = 0;
                    objTrans.Header.DocNo = txtDocNo.Text;
                }
                objTrans.Header.VoucherType = m_iVoucherType;
                for (int i = 0; i < objTrans.BodyData.Length; i++)
                    objTrans.BodyData[i].BodyId = 0;
                DisplayHeader(objTrans.Header, objTrans.HeaderExtra, objTrans.HeaderDocs);
                await DisplayBodyData(objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray(), 0, m_bInwardsDoc, CallingDisplayFrom.CopyDocument);
                SetSummaryInfo(decimal.Zero, -1, false);
                SetDirty();
            }
            finally
            {
                m_bPasteFromClipboard = false;
            }
        }

        /// <summary>
        /// Copies a document into the voucher: the copy-document window lists a voucher type's
        /// documents, the one picked is loaded and its rows shown as new rows of this voucher.
        /// </summary>
        private async Task CopyDocument()
        {
            wndCopyDocument objCopy = new wndCopyDocument(m_iVoucherType, false);
            if (objCopy.ShowDialog() != true || string.IsNullOrEmpty(objCopy.VoucherNo))
                return;
            Transaction objTrans;
            using (new OverrideCursor(Cursors.Wait))
            {
                objTrans = General.LoadVoucher(objCopy.VoucherType > 0 ? objCopy.VoucherType : m_iVoucherType, objCopy.VoucherNo);
            }
            if (objTrans == null || objTrans.BodyData == null)
                return;
            for (int i = 0; i < objTrans.BodyData.Length; i++)
                objTrans.BodyData[i].BodyId = 0;
            await DisplayBodyData(objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray(), grdBody.GetLastEditRowIndex(), m_bInwardsDoc, CallingDisplayFrom.CopyDocument);
            SetSummaryInfo(decimal.Zero, -1, false);
            SetDirty();
        }

        /// <summary>
        /// Raises the cheque return of the saved receipt or payment shown: the transaction service
        /// posts the return and the voucher is loaded again to show its new state.
        /// </summary>
        private async Task RaiseChequeReturn()
        {
            if (m_objTrans.Header.HeaderId <= 0)
                return;
            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRaiseChequeReturn"), GlobalPref.MessageCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            Output objOut = await GlobalPref.CallServeRequestAsync(TransMethods.RaiseChequeReturn, m_objTrans.Header.HeaderId, GlobalPref.LogId);
            if (objOut != null && objOut.ReturnData is VoucherPostStatus && ((VoucherPostStatus)objOut.ReturnData).Posted)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx("msgChequeReturnRaised") + ": " + ((VoucherPostStatus)objOut.ReturnData).VoucherNo);
                await LoadVoucher(m_objTrans.Header.DocNo);
            }
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgChequeReturnNotRaised"));
        }

        /// <summary>
        /// Prints the voucher: unsaved changes are saved first, then the print options open (the
        /// toolbar's print button).
        /// </summary>
        private async Task PrintDoc()
        {
            if (m_bDirty)
            {
                SaveStatus objStatus = await SaveData(true, false, true);
                if (!objStatus.Saved)
                    return;
                await LoadVoucher(objStatus.DocNo);
            }
            btnPrint.IsChecked = true;
            btnPrint_Click(btnPrint, null);
        }

        /// <summary>
        /// Prints the barcode labels of the voucher's products: the barcode print window
        /// (wndPrintBarcode) opens on the voucher shown, its layouts those of this voucher type.
        /// </summary>
        private Task PrintBarcode()
        {
            if (FillData(true, false, -1, true))
                new wndPrintBarcode(m_arrSecurityRights) { VoucherType = m_iVoucherType, TransactionData = m_objTrans }.ShowDialog();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Writes the voucher shown to an XML file the user names (the transaction as its data
        /// contract serializes it).
        /// </summary>
        private async Task ExportToXML()
        {
            FillData(false, true, -1, true);
            FillFinal(false);
            Microsoft.Win32.SaveFileDialog objDlg = new Microsoft.Win32.SaveFileDialog { Filter = "XML files (*.xml)|*.xml", FileName = m_objTrans.Header.DocNo + ".xml" };
            if (objDlg.ShowDialog() != true)
                return;
            Transaction objTrans = m_objTrans;
            await Task.Run(() =>
            {
                using (System.IO.FileStream objStream = System.IO.File.Create(objDlg.FileName))
                    new System.Runtime.Serialization.DataContractSerializer(typeof(Transaction)).WriteObject(objStream, objTrans);
            });
            GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, objDlg.FileName);
        }

        /// <summary>
        /// Moves to the voucher before or after the one shown (Shift+[ and Shift+]).
        /// </summary>
        private async void GetRecord(GlobalPref.RecordIdentifier eRecord)
        {
            if (m_bDirty && FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged),
                GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                return;
            string strDocNo = eRecord == GlobalPref.RecordIdentifier.PreviousRecord ? FConvert.GetPrevNo(txtDocNo.Text) : FConvert.GetNextNo(txtDocNo.Text);
            if (!string.IsNullOrEmpty(strDocNo))
                await LoadVoucher(strDocNo);
        }

        /// <summary>
        /// Ctrl+Shift+B and the toolbar's auto allocation: the batches of every item row without
        /// a batch are allocated automatically (the batch window run without showing). Gives
        /// whether any row was allocated.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> AutoAllocate()
        {
            if (m_iBatchCol <= 0)
                return false;
            bool bAllocated = false;
            int iLastRow = grdBody.GetLastEditRowIndex();
            for (int iRow = 0; iRow < iLastRow; iRow++)
            {
                if (!IsRowValid(iRow) || !string.IsNullOrEmpty(Convert.ToString(grdBody.GetText(iRow, m_iBatchCol))))
                    continue;
                await LoadBatches(iRow, m_iBatchCol, Convert.ToInt32(grdBody[iRow, 0]), false, true);
                bAllocated = true;
            }
            SetSummaryInfo(decimal.Zero, -1, false);
            return bAllocated;
        }

        #endregion

        #region Schemes, date, VAT, description

        /// <summary>
        /// Applies the point of sale's schemes to a row (-1: every row) after its party, item or
        /// quantity changed: the schemes valid for the row's item category, party and date are
        /// fetched by the engine. Without a schemes engine nothing is applied.
        /// </summary>
        private async Task ApplyScheme(int iRowIndex = -1)
        {
            if (m_Schemes == null || m_bLoading)
                return;
            await Task.Yield();
            int iParty = m_iHeaderCode;
            int iFrom = iRowIndex < 0 ? 0 : iRowIndex, iTo = iRowIndex < 0 ? grdBody.GetLastEditRowIndex() : iRowIndex + 1;
            for (int iRow = iFrom; iRow < iTo; iRow++)
            {
                if (!IsRowValid(iRow) || m_iItemCol <= 0)
                    continue;
                int iItemCategory = Convert.ToInt32(grdBody.GetMandatoryValues("Item", "iCategory") ?? 0);
                m_Schemes.GetValidSchemesData(iItemCategory, iParty, dtDate.Date);
            }
        }

        /// <summary>
        /// Takes the schemes applied back off before the party changes: the engine's prompts are
        /// cleared.
        /// </summary>
        private async Task RemoveSchemes()
        {
            if (m_Schemes == null)
                return;
            await Task.Yield();
            m_Schemes.ClearSchemeAppliedPrompts();
        }

        /// <summary>
        /// The document date changed: the currency look-up is limited to the rates effective on
        /// it, the rates of the rows are taken again, the VAT rate is read for it.
        /// </summary>
        private async Task ImplementDocDateChange()
        {
            await Task.Yield();
            HeaderFieldProperties[] ctrlCurrency = m_lstHeaderFields.Where(p => p.FieldId == 10).ToArray();
            if (ctrlCurrency.Length != 0)
            {
                FOptionControl ocCurrency = ctrlCurrency[0].Control as FOptionControl;
                ocCurrency.Filter = string.Format(
                    @"vCore_CurrencyExchange a
                            join
                            (
                                select iBaseCurrencyId, iCurrencyId iCurrId, MAX(iEffectiveDate) iDate from vCore_CurrencyExchange
                                where iBaseCurrencyId = {0} and iEffectiveDate <= {1}
                                group by iBaseCurrencyId, iCurrencyId
                            )curr
                            on a.iBaseCurrencyId = curr.iBaseCurrencyId and a.iCurrencyId = curr.iCurrId and a.iEffectiveDate = curr.iDate",
                    m_iBaseCurrency, new FDateTime(new Date(dtDate.Date, GlobalPref.CalType), GlobalPref.CalType).Value);
                ocCurrency.TableView = @"vCore_CurrencyExchange";
                int iPrevMasterId = ocCurrency.SelectedID;
                ocCurrency.SelectedID = 0;
                ocCurrency.Clear();
                ocCurrency.SelectedID = iPrevMasterId;
                m_iCurrencyId = 0;
            }
            m_lstCurrencyExchange.Clear();
            if (m_objVoucherSettings.Misc.PostVAT && GlobalPref.TaxRate != null)
                GetVATPerc();
        }

        /// <summary>
        /// The standard VAT rate (category 0) in force on the document date, from the company's
        /// tax rate table.
        /// </summary>
        private void GetVATPerc()
        {
            TaxRates[] arrRates = new TransGeneral().GetTaxRateSubset(GlobalPref.TaxRate, Application.Current.Properties["TaxDate"] as int[], dtDate.Date);
            if (arrRates == null)
                return;
            TaxRates objRate = arrRates.Where(p => p.TaxCat == 0).OrderByDescending(p => p.EffectiveDate).FirstOrDefault();
            if (objRate != null)
                m_dVATPerc = objRate.Perc;
        }

        /// <summary>
        /// The description column of a row takes its product's description (the product master's
        /// name in the user's language) unless the user typed one.
        /// </summary>
        private void SetDescription(int iProduct, int iRowIndex)
        {
            if (m_iDescriptionCol <= 0 || iProduct <= 0)
                return;
            if (!string.IsNullOrEmpty(Convert.ToString(grdBody.GetText(iRowIndex, m_iDescriptionCol))))
                return;
            grdBody.SetCellText(iRowIndex, m_iDescriptionCol, GlobalPref.GetMasterCode((int)MasterType.Product, iProduct, GlobalPref.LanguageId), true);
        }

        /// <summary>
        /// Alt+M on a GST invoice: the invoice's GST return data is processed by the transaction
        /// service for its registration.
        /// </summary>
        private async void ProcessGSTR()
        {
            if (m_objTrans.Header.HeaderId <= 0)
                return;
            Output objOut = await GlobalPref.CallServeRequestAsync(TransMethods.ProcessGSTR, m_objTrans.Header.HeaderId, m_iVoucherType, m_iGSTRegId);
            if (objOut != null && Convert.ToBoolean(objOut.ReturnData ?? false))
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx("msgGSTRProcessed"));
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgGSTRNotProcessed"));
        }

        #endregion

        #region External modules

        /// <summary>
        /// Runs the voucher's external modules registered for eEvent, in their calling order, on
        /// the transaction (with the field and row they are called on). Gives false when a module
        /// answered false (a veto), true when every module ran (or none is registered).
        /// </summary>
        private bool CallExternalModule(VoucherExternalModuleEvents eEvent, int iFieldId = 0, string strFieldName = "", int iRowIndex = -1)
        {
            if (!m_bExternalModules || m_objVoucherSettings.ArrExternalModules == null)
                return true;
            return RunExternalModules(m_objVoucherSettings.ArrExternalModules.Where(p => p.OnEvent == (int)eEvent), iFieldId, strFieldName, iRowIndex);
        }

        /// <summary>
        /// Runs the external modules of a header, footer or body field registered for eEvent.
        /// Gives true when a module ran and answered true (it has taken over the field).
        /// </summary>
        private bool CallExternalModuleOnField(FieldExternalModuleEvents eEvent, int iFieldId, string strFieldName, int iRowIndex = 0)
        {
            ExternalModules[] arrModules = null;
            HeaderFieldProperties objHeader = m_lstHeaderFields.FirstOrDefault(p => p.FieldId == iFieldId);
            if (objHeader != null)
                arrModules = objHeader.ExternalModules;
            else
            {
                FooterFieldProperties objFooter = m_lstFooterFields.FirstOrDefault(p => p.FieldId == iFieldId);
                if (objFooter != null)
                    arrModules = objFooter.ExternalModules;
                else
                {
                    for (int i = 1; i < grdBody.Columns.Count && arrModules == null; i++)
                    {
                        FieldProperties objProp = grdBody.Columns[i].Tag as FieldProperties;
                        if (objProp != null && objProp.FieldId == iFieldId)
                            arrModules = objProp.ExternalModules;
                    }
                }
            }
            if (arrModules == null)
                return false;
            ExternalModules[] arrEvent = arrModules.Where(p => p.OnEvent == (int)eEvent).ToArray();
            if (arrEvent.Length == 0)
                return false;
            m_bExernalModuleCalling = true;
            try
            {
                return RunExternalModules(arrEvent, iFieldId, strFieldName, iRowIndex);
            }
            finally
            {
                m_bExernalModuleCalling = false;
            }
        }

        private bool RunExternalModules(IEnumerable<ExternalModules> arrModules, int iFieldId, string strFieldName, int iRowIndex)
        {
            foreach (ExternalModules objModule in arrModules.OrderBy(p => p.CallingOrder))
            {
                object objResult = new Scheduler().DynamicDllFunctionInvoke(objModule.ModuleName, objModule.ClassName + "." + objModule.FunctionName,
                    m_objTrans, m_objVoucherSettings, iFieldId, strFieldName, iRowIndex);
                if (objResult is bool && !(bool)objResult)
                    return false;
            }
            return true;
        }

        #endregion
    }
}
