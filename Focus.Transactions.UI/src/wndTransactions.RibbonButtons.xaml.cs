/*
 * Handles every ribbon button click on the voucher screen by switching on the clicked FButton's
 * Name and sending each button to a save, reload, server request or popup. All cases share the
 * same screen state: m_objTrans is the voucher being shown, m_bDirty marks unsaved edits, rbnTrans
 * holds the ribbon buttons and grdBody holds the body grid. Many cases first check m_bDirty and
 * either ask the user to discard changes or save them before going on. Authorize, Reject and Stop
 * put the current user's id into Header.ModifiedBy for the server call, restore it afterwards,
 * then reload the document from the server and disable Save. Names that fall through to the
 * default case and start with "btnExternal" run a configured external module function.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.MRP.DataStructs;
using Focus.Conn;

using FControls;
using Focus.Export;

using Scheduler = Focus.Common.DataStructs.Scheduler;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Because the handler is async void, WPF gets control back at the first await that has not
        /// completed. An exception thrown after that point is raised on the dispatcher rather than
        /// returned to the code that raised the click.
        /// </summary>
        private async void HandleBtnEvent(object Sndr, RoutedEventArgs e)
        {
            // The sender must be an FButton, or the cast throws. The button's Name is the only
            // dispatch key, so renaming a ribbon button means changing its case label here too.
            switch (((FButton)Sndr).Name)
            {
                case "btn_Authorize":
                    // With no authorization entries there is nothing to authorize. All three
                    // authorization buttons are disabled so they cannot be clicked again, and the
                    // click ends.
                    if (m_objTrans.AuthData == null || m_objTrans.AuthData.Length == 0)
                    {
                        rbnTrans.DisableButton("btn_Authorize");
                        rbnTrans.DisableButton("btn_Reject");
                        rbnTrans.DisableButton("btn_Stop");
                        break;
                    }

                    // Unsaved edits have to be saved before authorizing. If the user answers
                    // anything but Yes, the click ends and nothing is authorized.
                    if (m_bDirty)
                    {
                        if (FMessageBox.Show("The contents of the document have changed, changes need to be saved before authorizing. Do you want to save the changes?",
                            "Focus9", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            break;

                        // The returned status supplies Saved and DocNo. DocNo is the number used
                        // to reload the voucher just below.
                        var iRes = await SaveData(true, false, true, false);

                        if (iRes.Saved)
                        {
                            using (OverrideCursor ObjCr = new OverrideCursor(Cursors.Wait))
                            {
                                // The voucher is reloaded by its saved number while the wait
                                // cursor shows. The cursor override lasts only for the using
                                // block.
                                m_objTrans = General.LoadVoucher(m_iVoucherType, iRes.DocNo);
                            }

                            await DisplayTransactionObj();

                            if (!rbnTrans.IsButtonEnabled("btn_Authorize"))
                                break;
                        }
                        else
                            break;
                    }
                    
                    // FillData runs before any AuthData flag is read. The authorization below
                    // works on m_objTrans as it stands after this call.
                    FillData(false, true);

                    // Only the first authorization entry's Linewise flag is read, and it decides
                    // for the whole document. False means the whole voucher is authorized here;
                    // true hands it to the line-wise popup in the else branch.
                    if (!m_objTrans.AuthData[0].Linewise)
                    {
                        // The remarks prompt appears only when RemarksOnAuth is set. If the dialog
                        // does not return true, the remarks stay as they were. Otherwise the same
                        // text is copied into every AuthData entry.
                        if (m_objTrans.AuthData[0].RemarksOnAuth)
                        {
                            VoucherPopups.wndRemarks wnd = new VoucherPopups.wndRemarks();
                            if (wnd.ShowDialog() == true)
                                for (int i = 0; i < m_objTrans.AuthData.Length; i++)
                                    m_objTrans.AuthData[i].Remarks = wnd.Remarks;
                        }

                        // ModifiedBy is set to the logged-in user only for this request. The old
                        // value is put back right after, so the local header keeps what it had
                        // before.
                        int iOldModifiedBy = m_objTrans.Header.ModifiedBy;
                        m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;
                        Output objOutput = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.VoucherAuthorize, m_objTrans, m_objTrans.AuthData);
                        m_objTrans.Header.ModifiedBy = iOldModifiedBy;
                        // The reply is read as an IdNamePair array; any other type gives null.
                        // Element 0's Tag reports a blocked or warned outcome, and any later
                        // elements describe authorization mails to send.
                        IdNamePair[] IdData = objOutput.ReturnData as IdNamePair[];

                        // The success status is shown only when the reply is null or empty, or
                        // element 0 has no Tag. A non-null Tag always leads to the length checks
                        // below.
                        if (IdData != null && IdData.Length > 0 && IdData[0].Tag != null)
                        {
                            // The outcome is encoded in the length of the bool array, not in its
                            // values. For example, a two-element array shows the "would exceed the
                            // credit limit" stop message. A length outside 1 to 8 shows no message
                            // at all, not even the success status.
                            bool[] arr = (bool[])IdData[0].Tag;
                            if (arr.Length == 1)
                                FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgApprLimitExhausted), GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 2)
                                FMessageBox.Show("Authorizing this voucher would exceed the credit limit. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Stop);
                            else if (arr.Length == 3)
                                FMessageBox.Show("Authorizing this voucher has exceeded the credit limit.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 4)
                                FMessageBox.Show("Authorizing this voucher would make stock negative. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 5)
                                FMessageBox.Show("Authorizing this voucher would make budget negative. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 6)
                                FMessageBox.Show("Authorizing this voucher would make bills negative. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 7)
                                FMessageBox.Show("Authorizing this voucher would make RMAs negative. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                            else if (arr.Length == 8)
                                FMessageBox.Show("Authorizing this voucher would make links negative. It cannot be authorized.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                            GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Document authorized");

                        // Mails are sent whenever more than one element comes back, even if
                        // element 0 reported a limit problem. Element 0 is skipped. Each later
                        // element passes its ID and its Name split on ';', so a Name with two
                        // ';'-separated entries gives two recipients.
                        if (IdData != null && IdData.Length > 1)
                        {
                            // One layout window instance is reused for every mail sent in this
                            // loop.
                            wndVoucherLayout objVoucherLayout = new wndVoucherLayout();
                            for (int i = 1; i < IdData.Length; i++)
                            {
                                // Entries with an empty Name are skipped. The default subject and
                                // body text are used only when the entry's Tag is null; otherwise
                                // empty strings are passed.
                                if (!string.IsNullOrEmpty(IdData[i].Name))
                                    objVoucherLayout.SendAuthMail(m_objTrans, IdData[i].ID, IdData[i].Name.Split(';'), IdData[i].Tag == null ? "Focus9 Document" : "", IdData[i].Tag == null ? "Please find attached the document." : "");
                            }
                        }
                    }

                    else
                    {
                        // In line-wise mode the popup gets the grid, the authorize event code, the
                        // voucher and its AuthData, and does the per-line authorizing itself. Its
                        // dialog result is not checked, so the reload below runs either way.
                        VoucherPopups.wndLinewiseAuth wnd = new VoucherPopups.wndLinewiseAuth(grdBody, (byte)Vouchers.eBtnEvent.eAuthorize, m_objTrans, m_objTrans.AuthData);
                        wnd.ShowDialog();
                    }

                    // Reloading by DocNo shows the authorization state as the server now holds it.
                    // Save is then disabled, so the reloaded document cannot be saved from the
                    // ribbon until something enables it again.
                    await LoadVoucher(m_objTrans.Header.DocNo);
                    rbnTrans.DisableButton("btn_Save");

                    break;

                // Reject uses the same empty-AuthData guard as Authorize. Unlike Authorize, it
                // does not prompt to save unsaved edits before rejecting.
                case "btn_Reject":
                    if(m_objTrans.AuthData == null || m_objTrans.AuthData.Length == 0)
                    {
                        rbnTrans.DisableButton("btn_Authorize");
                        rbnTrans.DisableButton("btn_Reject");
                        rbnTrans.DisableButton("btn_Stop");
                        break;
                    }       

                    FillData(false, true);
                    TransBody[] arBody = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray();

                    if (!m_objTrans.AuthData[0].Linewise)
                    {
                        // Remarks are asked for on rejection only when RemarksOnRej is set on the
                        // first entry. A returned remark is applied to every entry.
                        if(m_objTrans.AuthData[0].RemarksOnRej)
                        {
                            VoucherPopups.wndRemarks wnd = new VoucherPopups.wndRemarks();
                            if (wnd.ShowDialog() == true)
                                for (int i = 0; i < m_objTrans.AuthData.Length; i++)
                                m_objTrans.AuthData[i].Remarks = wnd.Remarks;
                        }

                        // The ModifiedBy swap and restore works the same way as for authorization.
                        // The "rejected" status is set straight after the call returns.
                        int iOldModifiedBy = m_objTrans.Header.ModifiedBy;
                        m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;
                        Output objOutput = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.RejectAuthorize, m_objTrans, m_objTrans.AuthData);
                        m_objTrans.Header.ModifiedBy = iOldModifiedBy;
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Document rejected");
                    }

                    else
                    {
                        // The line-wise popup gets the reject event code; otherwise it is set up
                        // exactly as for authorization.
                        VoucherPopups.wndLinewiseAuth wnd = new VoucherPopups.wndLinewiseAuth(grdBody, (byte)Vouchers.eBtnEvent.eReject, m_objTrans, m_objTrans.AuthData);
                        wnd.ShowDialog();
                    }

                    // The rejected document is reloaded from the server and Save is disabled, the
                    // same as after authorizing.
                    await LoadVoucher(m_objTrans.Header.DocNo);
                    rbnTrans.DisableButton("btn_Save");
                    break;

                case "btn_Stop":
                    FillData(false, true);
                    arBody = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray();

                    // Reading AuthData[0] requires AuthData to be non-null with at least one entry
                    // whenever Stop is clicked.
                    if (!m_objTrans.AuthData[0].Linewise)
                    {
                        // Unlike Authorize and Reject, the remarks dialog always appears for a
                        // whole-document stop; no flag gates it.
                        VoucherPopups.wndRemarks wnd = new VoucherPopups.wndRemarks();
                        if (wnd.ShowDialog() == true)
                            for (int i = 0; i < m_objTrans.AuthData.Length; i++)
                                m_objTrans.AuthData[i].Remarks = wnd.Remarks;

                        // The current user's id is sent as ModifiedBy for the stop request, then
                        // the old value is restored.
                        int iOldModifiedBy = m_objTrans.Header.ModifiedBy;
                        m_objTrans.Header.ModifiedBy = GlobalPref.iUserId;
                        Output objOutput = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.StopAuthorization, m_objTrans, m_objTrans.AuthData);
                        m_objTrans.Header.ModifiedBy = iOldModifiedBy;

                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Document stopped");
                    }

                    else
                    {
                        // The line-wise popup gets the stop event code; otherwise it is set up as
                        // for authorization.
                        VoucherPopups.wndLinewiseAuth wnd = new VoucherPopups.wndLinewiseAuth(grdBody, (byte)Vouchers.eBtnEvent.eStop, m_objTrans, m_objTrans.AuthData);
                        wnd.ShowDialog();
                    }

                    // The stopped document is reloaded and Save is disabled, as in the other
                    // authorization actions.
                    await LoadVoucher(m_objTrans.Header.DocNo);
                    rbnTrans.DisableButton("btn_Save");
                    break;

                case "btn_Revert_to_lastSave":
                    // Unsaved edits are dropped only after the user confirms; Cancel keeps them
                    // and ends the click.
                    if (m_bDirty)
                    {
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged), 
                            GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            break;
                    }
                    // The reload uses the number currently in txtDocNo, so local edits are
                    // replaced by the last saved copy of that number.
                    await LoadVoucher(txtDocNo.Text);
                    break;

                case "btn_Voucher_Wizard":
                    OpenSettings();
                    break;

                case "btn_Copy_to_Clipboard":
                    CopyToClipboard();
                    break;

                case "btn_Paste_from_clipboard":
                    // The false argument separates this user paste from the paste that restores
                    // the body after a suspend-save, which passes true.
                    await PasteFromClipboard(false);
                    break;

                case "btn_Save":
                case "btn_Suspend":
                    // Save and Suspend share one call. The first argument is true only for
                    // btn_Save, and that is the only difference between them.
                    await SaveData(((FButton)Sndr).Name == "btn_Save", false, false);
                    break;

                case "btn_SaveVersion":
                    // A revision is saved only after the user confirms. The second argument set to
                    // true is what separates it from a normal save.
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgConfirmRevision), GlobalPref.MessageCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        await SaveData(true, true, false);

                    break;

                case "btn_Raise_Chq_Ret":
                    await RaiseChequeReturn();
                    break;

                case "btn_Copydocument":
                    await CopyDocument();
                    break;

                case "btn_Find_and_Load":
                    // The copy-document popup is opened in find mode for the current voucher type.
                    var popup = new wndCopyDocument(m_iVoucherType, true);
                    popup.ShowDialog();

                    // VoucherNo is loaded whatever the dialog returned, so closing the popup still
                    // loads whatever value VoucherNo holds.
                    await LoadVoucher(popup.VoucherNo);
                    break;
                
                case "btn_ExporttoXML":
                    await ExportToXML();
                    break;

                case "btn_Printbarcode":
                    await PrintBarcode();
                    break;

                case "btn_Close":
                    if (m_bDirty)
                    {
                        // A dirty draft is auto-saved without asking. A dirty voucher that is not
                        // a draft needs the user to confirm discarding it, and Cancel leaves the
                        // screen open.
                        if (m_objTrans.Header.Flags.Draft)
                        {
                            // The voucher is cloned, and each body row is rebuilt with the
                            // TransBody copy constructor. The auto-save is then filtered and
                            // processed on this copy, not on m_objTrans.
                            Transaction objAutoSave = (Transaction)GlobalPref.CloneObject(m_objTrans);
                            for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                                objAutoSave.BodyData[i] = new TransBody(m_objTrans.BodyData[i]);
                            /*For Auto save change in normal row will be saved*/
                            objAutoSave.BodyData = objAutoSave.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray();
                            // After post-load processing, Draft is forced back to true so the
                            // auto-saved copy is stored as a draft.
                            objAutoSave = FTransUtils.ProcessAfterLoading(objAutoSave);
                            objAutoSave.Header.Flags.Draft = true;
                            GlobalPref.StatusBar.SetMessage("Auto saving...");
                            // The status bar says "Auto saving..." only while the save request is
                            // awaited, then it is cleared.
                            await GlobalPref.CallServeRequestAsync(TransMethods.SaveVoucher, objAutoSave, GlobalPref.LogId, null);
                            GlobalPref.StatusBar.SetMessage();
                        }
                        else
                        {
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged),
                             GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                                break;
                        }
                    }
                    
                    // DeleteFromMem is sent only for a voucher with a positive HeaderId whose
                    // AlreadyLoaded flag is false.
                    if (m_objTrans.Header.HeaderId > 0 && !m_objTrans.Header.Flags.AlreadyLoaded)
                        GlobalPref.CallServeRequest(TransMethods.DeleteFromMem, m_objTrans.Header.HeaderId);
                    rbnTrans.UpdateClickValuesForForm();
                    // m_bDirty is cleared before CloseScreen, so the unsaved state that was just
                    // handled is not carried into closing.
                    m_bDirty = false;
                    CloseScreen(false);
                    break;

                case "btn_Print":
                    await PrintDoc();
                    break;

                case "btn_SuspendSave":
                    // Suspend-save applies only to a voucher being edited that is not already
                    // suspended; otherwise nothing happens.
                    if (!m_objTrans.Header.Flags.Editing || m_objTrans.Header.Flags.Suspended)
                        break;
                    // The body is copied before saving, so the contents from before the save are
                    // what get pasted back afterwards.
                    CopyToClipboard();

                    // The save status is reduced to 1 for saved and 0 otherwise. Only a successful
                    // save pastes the copied contents back in restore mode.
                    int iRes2 = (await SaveData(false, false, true, true)).Saved ? 1 : 0;
                    
                    if (iRes2 == 1)
                        await PasteFromClipboard(true);
                    break;

                case "btn_ReverseJV":
                    // A dirty voucher must be saved before it can be reversed, and the enabled
                    // state of Save is used as the user's save right. After saving and reloading
                    // m_objTrans the click ends, so the reversal needs a second click. The
                    // reloaded voucher is not redisplayed here.
                    if (m_bDirty)
                    {
                        if (!rbnTrans.IsButtonEnabled("btn_Save"))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgNoSaveRights), 
                                GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            break;
                        }
                        SaveStatus strSaveStatus = await SaveData(true, false, true);
                        
                        if (strSaveStatus.Saved)
                        {
                            using (new OverrideCursor(Cursors.Wait))
                            {
                                m_objTrans = General.LoadVoucher(m_iVoucherType, strSaveStatus.DocNo);
                            }
                        }
                        break;
                    }

                    
                    // Only a saved voucher with a positive HeaderId can be reversed, and only
                    // after OK. Its server memory copy is released, and then the same object is
                    // turned into a new voucher dated today with the ReversalJV source.
                    if(m_objTrans.Header.HeaderId > 0)
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgReverseJV), GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                        {
                            GlobalPref.CallServeRequest(TransMethods.DeleteFromMem, m_objTrans.Header.HeaderId);
                            m_objTrans.Header.HeaderId = 0;

                            m_objTrans.Header.Flags.Editing = false;
                            m_objTrans.Header.Date = new Date().GetToday(GlobalPref.CalType).Value;
                            m_objTrans.Header.Source = VoucherSource.ReversalJV;

                            // BodyIds keeps each row's original id at the same index. These ids
                            // are paired with the reversal's new body ids after saving.
                            int[] BodyIds = new int[m_objTrans.BodyData.Length];

                            // When the voucher type's high byte is 0x22, a row is reversed by
                            // swapping Code and Book. Any other type swaps the first two Amounts
                            // and OriginalAmounts; for example 100 and 0 become 0 and 100. In both
                            // cases row, transaction and bill-wise data are cleared so the rows go
                            // out without their old ids.
                            if ((m_iVoucherType & 0xFF00) == 0x2200)
                            {
                                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                                {
                                    BodyIds[i] = m_objTrans.BodyData[i].BodyId;
                                    m_objTrans.BodyData[i].BodyId = 0;
                                    m_objTrans.BodyData[i].TransactionId = 0;
                                    int iFrom = m_objTrans.BodyData[i].Code;
                                    m_objTrans.BodyData[i].Code = m_objTrans.BodyData[i].Book;
                                    m_objTrans.BodyData[i].Book = iFrom;
                                    m_objTrans.BodyData[i].BillwiseData = null;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < m_objTrans.BodyData.Length; i++)
                                {
                                    BodyIds[i] = m_objTrans.BodyData[i].BodyId;
                                    m_objTrans.BodyData[i].BodyId = 0;
                                    m_objTrans.BodyData[i].TransactionId = 0;
                                    decimal dTmp = m_objTrans.BodyData[i].Amounts[0];
                                    m_objTrans.BodyData[i].Amounts[0] = m_objTrans.BodyData[i].Amounts[1];
                                    m_objTrans.BodyData[i].Amounts[1] = dTmp;
                                    dTmp = m_objTrans.BodyData[i].OriginalAmounts[0];
                                    m_objTrans.BodyData[i].OriginalAmounts[0] = m_objTrans.BodyData[i].OriginalAmounts[1];
                                    m_objTrans.BodyData[i].OriginalAmounts[1] = dTmp;
                                    m_objTrans.BodyData[i].BillwiseData = null;
                                }
                            }

                           
                            // The reversal is saved through the shared m_objReturn field, and its
                            // ReturnData must be a VoucherPostStatus for the cast below.
                            m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);

                            VoucherPostStatus objVoucherStatus = (VoucherPostStatus)m_objReturn.ReturnData;

                            if (objVoucherStatus.Posted)
                            {
                                // Old and new body ids are linked pair by pair by index, but only
                                // when the server returned new ids. The new reversal voucher is
                                // then loaded onto the screen.
                                if (objVoucherStatus.BodyIds.Length != 0)
                                {
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.LinkOriginalWithReversalJV, BodyIds, objVoucherStatus.BodyIds, false);
                                }
                                await LoadVoucher(objVoucherStatus.VoucherNo);
                            }
                        }
                    

                    break;

                case "btn_AddToStock":
                    decimal dVal = 0;
                    // 8704 is 0x2200, the same high-byte test the reversal uses. For these types
                    // the amount comes from the grid rows. For all other types it is the total of
                    // the amount column.
                    if ((m_iVoucherType & 0xFF00) == 8704)
                    {
                        int iLastRow = grdBody.GetLastEditRowIndex();
                        // When GetLastEditRowIndex returns 1, the amount in row 0 is used,
                        // provided an amount column is set. When it returns more, the selected
                        // rows are summed: selected rows holding 10 and 15 give 25. When it
                        // returns 0, the value stays 0.
                        if (iLastRow == 1 && m_iAmountCol > 0)
                            dVal = Convert.ToDecimal(grdBody.GetText(0 , (int)m_iAmountCol));
                        else if (iLastRow > 0)
                        {
                            // With more than one row and nothing selected, the user is asked to
                            // pick a row and the stock window does not open.
                            if (grdBody.SelectedRowIndex == null || grdBody.SelectedRowIndex.Length == 0)
                            {
                                FMessageBox.Show("Select a row to proceed.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                                break;
                            }
                            for (int i = 0; i < grdBody.SelectedRowIndex.Length; i++)
                                dVal += Convert.ToDecimal(grdBody.GetText(grdBody.SelectedRowIndex[i], (int)m_iAmountCol));
                        }
                    }
                    else
                        dVal = (decimal)grdBody.GetTotal((int)m_iAmountCol);
                    wndAddToStock objAddToStock = new wndAddToStock(dVal);
                    objAddToStock.ShowDialog();
                    break;

                case "btn_BOMInput":
                    VoucherPopups.wndBOMInput wndBOM = new VoucherPopups.wndBOMInput();
                    bool? blnRes = wndBOM.ShowDialog();
                    // Only a dialog result of true goes on to request the bill of materials; false
                    // or null ends the click.
                    if (blnRes != null && blnRes == true)
                    {
                        int iBom = wndBOM.BOM;

                        List<IdNamePair> lstArgs = new List<IdNamePair>();
                        // The two merge-item preferences are sent as ID and value pairs with the
                        // request.
                        lstArgs.Add(new IdNamePair() { ID = (int)Preferences.MaterialsConsumptionMergeItem, Tag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Exclude, Preferences.MaterialsConsumptionMergeItem) });
                        lstArgs.Add(new IdNamePair() { ID = (int)Preferences.ComponentsMergeItem, Tag = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Exclude, Preferences.ComponentsMergeItem) });

                        // The BOM value from the dialog is sent negated, together with the
                        // quantity, the preference pairs and false.
                        var objResp = GlobalPref.CallServeRequest(TransMethods.RequestBOM, -iBom, wndBOM.Qty, lstArgs, false);
                        if (objResp.ReturnData != null)
                        {
                            ProductionReturnData objOutput = (ProductionReturnData)objResp.ReturnData;

                            TransBody[] arrTransBody = objOutput.arrTransBody.ToArray();

                            if (arrTransBody.Length != 0)
                            {
                                using (new OverrideCursor(Cursors.Wait))
                                    await DisplayBodyData(arrTransBody, 0, true, CallingDisplayFrom.Display, LinkField.Amount);

                                SetSummaryInfo();
                                grdBody.RefreshTotals();

                                // The first returned row's original rate and product are kept in
                                // m_dRatePreload and m_iOutputiItem after the grid is filled.
                                m_dRatePreload = arrTransBody[0].Sales.OrigRate;
                                m_iOutputiItem = arrTransBody[0].Sales.Product;
                            }
                        }
                    }
                    break;

                case "btn_Delete":
                    // Delete applies only to a voucher being edited, needs the user's Yes, and can
                    // be vetoed by an external module's BeforeDeleting result.
                    if (!m_objTrans.Header.Flags.Editing)
                        break;
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.DocDeleteConfirm), 
                        GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        break;

                    if (CallExternalModule(VoucherExternalModuleEvents.BeforeDeleting, 0) == false)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgExternalModNotDeleting),
                            GlobalPref.GetResourceValueResx(StringResources.Error), MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                    }

                    // The number is captured before the delete and ResetScreen, so it can be put
                    // back into txtDocNo afterwards.
                    string strDeletedDoc = m_objTrans.Header.DocNo;

                    Output objRes = GlobalPref.CallServeRequest(TransMethods.DeleteVoucher, m_iVoucherType, m_objTrans.Header.DocNo, GlobalPref.LogId);
                    VoucherDeleteStatus objStatus = (VoucherDeleteStatus)objRes.ReturnData;
                    // Every message the server reports is shown in order, so one delete can
                    // produce several warnings. Any code not listed here opens a modal error.
                    if (objStatus.Messages != null)
                    {
                        for (int i = 0; i < objStatus.Messages.Length; i++)
                        {
                            switch (objStatus.Messages[i])
                            {
                                case MessagesToUI.VoucherNotFound:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.VoucherNotFound), GlobalPref.GetResourceValueResx(StringResources.VoucherNotFoundDesc));
                                    break;

                                case MessagesToUI.LinkedVoucher:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.VoucherLinked), GlobalPref.GetResourceValueResx(StringResources.VoucherLinkedDesc));
                                    break;

                                case MessagesToUI.VoucherNotDelARAP:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.VoucherNotDelARAP), "");
                                    break;

                                case MessagesToUI.RMAUsedInOtherDoc:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgRMAUsedInOther), "");
                                    break;

                                case MessagesToUI.BatchUsedInOtherDoc:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgBatchUsedInOther), "");
                                    break;

                                case MessagesToUI.BinUsedInOtherDoc:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgBinUsedInOther), "");
                                    break;

                                case MessagesToUI.ErrorInLCUpdate:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgLCDeletionError), "");
                                    break;

                                case MessagesToUI.DocNowHasDuplicateRMA:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("Deleting this document will make RMA duplicate."), "");
                                    break;

                                case MessagesToUI.StockNegative:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("Deleting this document will make stock negative."), "");
                                    break;

                                case MessagesToUI.StockBecameNegative:
                                    FMessageBox.Show(GlobalPref.GetResourceValueResx("Deleting this document has has resulted in negative stock."), GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OK, MessageBoxImage.Warning);
                                    break;

                                case MessagesToUI.NotDeleted:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Document not deleted because of Write lock.", "");
                                    break;

                                case MessagesToUI.ProductionReceiptUsed:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Receipt from production has been raised against this production order.", "");
                                    break;

                                case MessagesToUI.AnotherUserDeleteDoc:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "You do not have rights to delete document entered by others.", "");
                                    break;

                                case MessagesToUI.CantDelAuthorized:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "You do not have rights to delete authorized document.", "");
                                    break;

                                case MessagesToUI.QCUsedInOtherDoc:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Since QC is done for this document, it cannot be deleted.", "");
                                    break;

                                case MessagesToUI.ChequeDiscounted:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Cheque discounted for this document, it cannot be deleted.", "");
                                    break;

                                case MessagesToUI.ChequeRetUsed:
                                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Warning, "Cheque return document has been raised against this document, it cannot be deleted.", "");
                                    break;
                                 
                                default:
                                    FMessageBox.Show("Document could not be deleted. Refer log for more information.",
                                        GlobalPref.GetResourceValueResx(StringResources.msgSavingFailed),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                    break;
                            }
                        }
                    }

                    // Deleted is checked after the messages. An exception is shown only when the
                    // delete did not happen.
                    if (objStatus.Deleted)
                    {
                        GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx(StringResources.VoucherDeletedSucessfully));
                        await ResetScreen(true, true);
                        // When the OpenVchrForEditing preference is 1, the deleted number goes
                        // back into txtDocNo and m_strOldVoucherNo after the screen is reset.
                        if ((int)Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.General, Preferences.OpenVchrForEditing) == 1)
                            txtDocNo.Text = m_strOldVoucherNo = strDeletedDoc;
                    }
                    else if (objStatus.Exception != null)
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning,  GlobalPref.GetResourceValueResx(StringResources.ErrorDeletingVoucher), objStatus.Exception);
                    break;

                case "btn_MarkConvert":
                    if (!m_objTrans.Header.Flags.Editing)
                        break;
                    // The transaction id of every loaded entry is sent, and the server answers
                    // with a bool.
                    List<long> lstTransactionIds = new List<long>();
                    for (int i = 0; i < m_lstLoadedData.Count; i++)
                        lstTransactionIds.Add(m_lstLoadedData[i].transactionId);

                    if ((bool)GlobalPref.CallServeRequest(TransMethods.ConvertPDCAsDirect, lstTransactionIds.ToArray()).ReturnData)
                    {
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx(StringResources.msgPDCConverted));

                        // The flag is set and the button disabled inside the loop, so with no
                        // loaded entries neither happens, even though the success message is
                        // shown.
                        for (int i = 0; i < m_lstLoadedData.Count; i++)
                        {
                            m_objTrans.Header.Flags.FromPDC = true;
                            rbnTrans.DisableButton("btn_MarkConvert");
                        }
                    }
                    else
                    {
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgPDCNotConverted));                        
                    }
                    break;

                case "btn_CloseLink":
                    if (!m_objTrans.Header.Flags.Editing)
                        break;
                    List<long> arLinks = new List<long>();
                    // With no selection array, the user confirms and the links of all loaded
                    // entries are closed. Otherwise, for each selected row, grid column 0 is read
                    // as the body id and only the first matching entry's transaction id is added.
                    if (grdBody.SelectedRowIndex == null)
                    {
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.msgLinkCloseQues), GlobalPref.GetResourceValueResx(StringResources.msgCloseLink), 
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            break;

                        for (int i = 0; i < m_lstLoadedData.Count; i++)
                            arLinks.Add(m_lstLoadedData[i].transactionId);
                    }
                    else
                    {
                        for (int i = 0; i < grdBody.SelectedRowIndex.Length; i++)
                        {
                            int iBodyId = Convert.ToInt32(grdBody[grdBody.SelectedRowIndex[i], 0]);
                            LoadedData[] arSelTransLink = m_lstLoadedData.Where(p => p.BodyId == iBodyId).ToArray();
                            if (arSelTransLink.Length != 0)
                                arLinks.Add(arSelTransLink[0].transactionId);
                        }
                    }
                    
                    // The request closes the chosen links as of today's date and the current time.
                    IdNamePair CloseLink = (IdNamePair)GlobalPref.CallServeRequest(TransMethods.CloseLink, 
                        arLinks.ToArray(), true, new Date().GetToday(GlobalPref.CalType).Value, global::Focus.Common.DataStructs.Time.Now.Value).ReturnData;
                    // Name holds a number that is parsed as Int16 and then turned into a bool. For
                    // example, "1" gives true and shows the closed message.
                    if (Convert.ToBoolean(Convert.ToInt16(CloseLink.Name)))
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx(StringResources.msgLickClosed), "");
                    else
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx(StringResources.msgLickNotClosed), "");

                    // The returned Tag becomes the header's link status. The button text follows
                    // it: NotClosed shows Close Link, Closed shows Open Link, Partial shows
                    // Partial, and any other status shows empty text.
                    m_objTrans.Header.LinkStatus = (LinkStatus)CloseLink.Tag;
                    rbnTrans.SetButtonText("btn_CloseLink", m_objTrans.Header.LinkStatus == LinkStatus.NotClosed ? GlobalPref.GetResourceValueResx(StringResources.CloseLink) : (m_objTrans.Header.LinkStatus == LinkStatus.Closed ? GlobalPref.GetResourceValueResx(StringResources.OpenLink) : (m_objTrans.Header.LinkStatus == LinkStatus.Partial ? GlobalPref.GetResourceValueResx(StringResources.Partial) : String.Empty)));
                    break;

                case "btn_AutoAllocate":
                    await AutoAllocate();
                    break;

                case "btn_UpdateStockVal":
                    // Stock values are synchronized only for a voucher with a positive HeaderId.
                    // The request runs synchronously while the wait cursor shows.
                    if (m_objTrans.Header.HeaderId <= 0)
                        break;

                    using (OverrideCursor ObjCr = new OverrideCursor(Cursors.Wait))
                    {
                        GlobalPref.CallServeRequest(TransMethods.SynchStockWithBranches, m_objTrans.Header.HeaderId);
                        FMessageBox.Show("Stock value updated.", GlobalPref.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    break;

                case "btn_Account":
                    // For transfers, postings are shown only when the ViewTransferPostings
                    // preference is 1. A voucher with no body rows shows nothing.
                    if (((FConvert.IsItTransfer(m_iVoucherType) && (int)Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transfers, Preferences.ViewTransferPostings) != 1)) || m_objTrans.BodyData == null)
                        break;

                    if (m_bDirty)
                        SetSummaryInfo();

                    TransBody[] arTB = m_objTrans.BodyData.Where(p => p.RowType == _RowType.PostingDetails).ToArray();
                    bool blnFetch = true;
                    // Existing PostingDetails rows are reused only when the screen is clean. Dirty
                    // data always makes the code fetch again.
                    if (arTB.Length > 0 && !m_bDirty)
                        blnFetch = false;

                    // Cost-of-sale rows are fetched only when all of these hold: a fetch is
                    // needed, the settings allow COGS posting, the
                    // PostCogsForDocsWithDontAffectStock preference is 1, and the voucher is a
                    // sales type. The type must also be non-inward, or have the high byte 0x07 or
                    // 0x08.
                    if (blnFetch == true && !m_objVoucherSettings.Misc.DontPostCogs && (int)Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Cogs, Preferences.PostCogsForDocsWithDontAffectStock) == 1 && FConvert.IsItSales(m_iVoucherType))
                    {
                        if (FConvert.IsItInwardVoucher(m_iVoucherType) == false || ((m_iVoucherType & 0xFF00) == 0x0700) || ((m_iVoucherType & 0xFF00) == 0x0800))
                        {
                            arTB = (TransBody[])GlobalPref.CallServeRequest(TransMethods.GetCostOfSale, m_objTrans, (AverageRateType)(byte)global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Cogs, Preferences.CostOfSaleComputationConsiderLandingCost), m_objVoucherSettings.Inventory.CostOfIssueAccount, m_objVoucherSettings.Inventory.SalesPurchaseAccount, GlobalPref.DefaultCurrency).ReturnData;

                            if (arTB != null && arTB.Length > 0)
                            {
                                // The fetched cost-of-sale rows are appended to the end of
                                // BodyData. The posting popup is built from the voucher after
                                // this.
                                List<TransBody> lstBody = m_objTrans.BodyData.ToList();
                                lstBody.AddRange(arTB);
                                m_objTrans.BodyData = lstBody.ToArray();
                            }
                        }
                    }

                    PostingDetailsPopup MyControl = new PostingDetailsPopup(m_objTrans);
                    // The border is placed in the popup before it takes the posting details
                    // control, and the popup is then opened.
                    popAmount.Child = border;
                    border.Child = MyControl;
                    popAmount.IsOpen = true;
                    break;


                case "btn_Prev":
                    if (m_bDirty && FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged),
                        GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        break;
                    }

                    // The header field, or failing that the footer field, that has keyboard focus
                    // is remembered so it can be focused again after the number changes.
                    int iPrevLai = 0;
                    UIElement objPrevFocusedControl = null;
                    while (iPrevLai < m_lstHeaderFields.Count)
                    {
                        if (m_lstHeaderFields[iPrevLai].Control.IsKeyboardFocusWithin)
                        {
                            objPrevFocusedControl = m_lstHeaderFields[iPrevLai].Control;
                            break;
                        }
                        iPrevLai++;
                    }

                    if(objPrevFocusedControl == null)
                    {
                        iPrevLai = 0;
                        while (iPrevLai < m_lstFooterFields.Count)
                        {
                            if (m_lstFooterFields[iPrevLai].TextControl.IsKeyboardFocusWithin)
                            {
                                objPrevFocusedControl = m_lstFooterFields[iPrevLai].TextControl;
                                break;
                            }
                            iPrevLai++;
                        }
                    }


                    string strPrevDocNo = txtDocNo.Text;

                    // Stepping to another number is allowed only when VoucherSeries is null or its
                    // last entry's Type is 4. The focus search above has already run by the time
                    // this check is made.
                    if (m_objVoucherSettings.VoucherSeries != null && m_objVoucherSettings.VoucherSeries[m_objVoucherSettings.VoucherSeries.Length - 1].Type != 4)
                        break;

                    strPrevDocNo = FConvert.GetPrevNo(strPrevDocNo);

                    // If GetPrevNo gives an empty string, "1" is used instead.
                    if (strPrevDocNo == string.Empty) strPrevDocNo = "1";

                    txtDocNo.Text = strPrevDocNo;
                    // Calling txtDocNo_LostFocus directly runs the same handling as when the user
                    // leaves the document number box.
                    txtDocNo_LostFocus(txtDocNo, new RoutedEventArgs());
                    
                    if (objPrevFocusedControl != null)
                        objPrevFocusedControl.Focus();
                    break;


                case "btn_Next":
                    if(m_bDirty)
                    {
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged), GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            break;
                    }
                    else if(!m_objTrans.Header.Flags.Editing && m_objTrans.BodyData == null)
                        break;


                    int iNextLai = 0;
                    UIElement objNextFocusedControl = null;                    
                    while (iNextLai < m_lstHeaderFields.Count)
                    {
                        if (m_lstHeaderFields[iNextLai].Control.IsKeyboardFocusWithin)
                        {
                            objNextFocusedControl = m_lstHeaderFields[iNextLai].Control;
                            break;
                        }
                        iNextLai++;
                    }

                    if (objNextFocusedControl == null)
                    {
                        iNextLai = 0;
                        while (iNextLai < m_lstFooterFields.Count)
                        {
                            if (m_lstFooterFields[iNextLai].TextControl.IsKeyboardFocusWithin)
                            {
                                objNextFocusedControl = m_lstFooterFields[iNextLai].TextControl;
                                break;
                            }
                            iNextLai++;
                        }
                    }

                    string strNextDocNo = txtDocNo.Text;

                    if (m_objVoucherSettings.VoucherSeries != null && m_objVoucherSettings.VoucherSeries[m_objVoucherSettings.VoucherSeries.Length - 1].Type != 4)
                        break;

                    // Unlike Prev, the next number is used as GetNextNo returns it, with no
                    // fallback for an empty result.
                    txtDocNo.Text = FConvert.GetNextNo(strNextDocNo);
                    txtDocNo_LostFocus(txtDocNo, new RoutedEventArgs());
                    
                    if (objNextFocusedControl != null)
                        objNextFocusedControl.Focus();
                    break;

                case "btn_New":
                    if (m_bDirty)
                        if (FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged), 
                            GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            break;

                    // After the discard check, the screen is reset for a new document.
                    await ResetScreen(true, true);
                    
                    break;

                default:
                    if (((FButton)Sndr).Name.StartsWith("btnExternal"))
                    {
                        // "btnExternal" is 11 characters, so the rest of the name is read as an
                        // index. For example, "btnExternal0" selects the first module. A suffix
                        // that is not a number throws FormatException.
                        int iExternal = Convert.ToInt32(((FButton)Sndr).Name.Remove(0, 11));
                        
                        // The index counts only modules set for OnClickingInternalButton, in their
                        // configured order. An index past the end throws.
                        ExternalModules objModule = m_objVoucherSettings.ArrExternalModules.Where(p => p.OnEvent == (short)VoucherExternalModuleEvents.OnClickingInternalButton).ToArray()[iExternal];

                        // The module is invoked by module name and "Class.Function" with the
                        // voucher and its settings, and the result must be a bool.
                        bool b = (bool)new Scheduler().DynamicDllFunctionInvoke(objModule.ModuleName, objModule.ClassName + "." + objModule.FunctionName, m_objTrans, m_objVoucherSettings, 0, "", -1);
                    }
                    break;
            }
        }
    }
}
