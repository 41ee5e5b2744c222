/*
 * Finishes a voucher save for the transactions tab once the save progress reports completion,
 * using the VoucherPostStatus held in m_objReturn. For a background save that has already posted,
 * it clears the form at once. Otherwise it sends any queued mails and walks the status messages.
 * Approval messages re-send SaveVoucher with one check turned off and restart the scan on the new
 * status; warning and stop messages only show a dialog, sometimes marking grid rows. A posted
 * voucher then gets its number, header id and per-row transaction ids written back, escalation
 * jobs queued and the form reset, while a failed new voucher gets a fresh document number.
 */
using System;
using ReturnData = Focus.Common.DataStructs.Output;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Focus.Common;
using System.Timers;
using System.Windows.Media.Effects;
using System.Data;
using System.IO.Packaging;
using System.Media;
using System.Resources;

using Microsoft.Win32;

using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Focus.Conn;
using Focus.TranSettings.UI;
using Focus.CoreMasters.DataStructs;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Focus.Masters.DataStructs;
using Focus.Synchronization.DataStructs;
using System.Windows.Threading;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Grid, ITabMdi, ITabClose
    {
        /// <summary>
        /// Runs as the completion handler of the save progress. It is async void, so no caller
        /// awaits it, and each await on ResetScreen only holds back the rest of this handler. Every
        /// SaveVoucher re-send below is a plain CallServeRequest call whose result is used at once,
        /// so the handler waits on each one before going on.
        /// </summary>
        private async void objProgSave_OnProgressComplated(object sender, EventArgs e)
        {
            // Set first, before any dialog or server call below can hold this handler up.
            m_bSavingFinished = true;
            // PostingFromUI is set on the shared m_objTrans, so every SaveVoucher re-send made
            // later in this handler carries it as well.
            m_objTrans.Header.Flags.PostingFromUI = true;
            // Only when m_bSmsRemoved is set are the trigger actions changed; otherwise
            // m_arrTriggers is left as it is.
            if (m_bSmsRemoved)
            {
                // The loop bound comes from m_lstSms.Count, but the loop indexes m_arrTriggers, so
                // m_arrTriggers needs at least that many entries.
                for (int i = 0; i < m_lstSms.Count; i++)
                {
                    // OR-ing 8 keeps the action's other bits: an iAction of 3 becomes 11, and a
                    // value that already holds 8 stays the same.
                    m_arrTriggers[i].iAction = Convert.ToByte(m_arrTriggers[i].iAction | 8);
                }
            }
            // ReturnData is cast without a type check, so m_objReturn must hold a
            // VoucherPostStatus when this handler runs. objStat is replaced after each re-send
            // below, so later steps always read the latest status.
            VoucherPostStatus objStat = (VoucherPostStatus)m_objReturn.ReturnData;
            // The ribbon is re-enabled on every path, whether or not the voucher posted.
            rbnTrans.IsEnabled = true;
            // When SaveInThread and Posted are both true, the form is cleared straight away. None
            // of the mails, messages, id write-back or error handling below runs for this save.
            if (m_objTrans.Header.Flags.SaveInThread && objStat.Posted)
            {
                await ResetScreen(true, true, true); //To clear the form
                // The background-save message is set only after ResetScreen has finished.
                GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Normal, "Saving in background");
            }
            else
            {
                // Regular mails are sent only when the status lists any; a null or empty SendMail
                // array skips this block.
                if (objStat.SendMail != null && objStat.SendMail.Length > 0)
                {
                    // One wndVoucherLayout instance sends every mail in this list.
                    wndVoucherLayout objvch = new wndVoucherLayout();
                    // The try wraps the whole loop, so an exception on one entry ends the
                    // remaining entries of this list. The exception is caught and the handler
                    // moves on to the authorization mails.
                    try
                    {
                        for (int nM = 0; nM < objStat.SendMail.Length; nM++)
                        {
                            // Entries with an ID of 0 or less are skipped.
                            if (objStat.SendMail[nM].ID > 0)
                                objvch.SendMail(m_objTrans, objStat.SendMail[nM].ID, objStat.SendMail[nM].Name, null, null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Authorization mails follow the same pattern with their own wndVoucherLayout and
                // their own try around the loop.
                if (objStat.AuthMails != null && objStat.AuthMails.Length > 0)
                {
                    wndVoucherLayout objvch = new wndVoucherLayout();
                    try
                    {
                        for (int nM = 0; nM < objStat.AuthMails.Length; nM++)
                        {
                            // Each mail goes to a single recipient name with a fixed subject text
                            // and the entry's Tag as a string. A null Tag throws inside the try
                            // and ends the loop like any other exception.
                            if (objStat.AuthMails[nM].ID > 0)
                                objvch.SendAuthMail(m_objTrans, objStat.AuthMails[nM].ID, new string[] { objStat.AuthMails[nM].Name }, "Document needs your authorization", objStat.AuthMails[nM].Tag.ToString());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Taken before the message loop. The elapsed time later shown on success therefore
                // runs only up to this point and leaves out time spent in dialogs and any re-sends
                // they trigger.
                DateTime dtAfterPosting = DateTime.Now;
                // With no messages the loop is skipped and the outcome rests on Posted alone.
                if (objStat.Messages != null)
                {
                    // The condition re-reads objStat.Messages on every pass because a re-send may
                    // replace objStat. After an accepted re-send, i = -1 makes the next pass start
                    // at 0 on the new messages. If the new status has none, i is left alone and
                    // the null check ends the loop. For example, with [NegativeStock_Approve,
                    // ReorderLevel_Warn] and a Yes answer that returns [ReorderLevel_Approve],
                    // scanning restarts at index 0 and the old warning is never shown. There is no
                    // cap on rounds.
                    for (int i = 0; objStat.Messages != null && i < objStat.Messages.Length; i++)
                    {
                        // Cases come in three kinds. _Approve cases ask Yes/No and, on Yes, change
                        // one flag in Header.Flags and re-send. _Warn cases only inform. _Stop and
                        // most remaining cases report a failed save under the msgSavingFailed
                        // caption. A message value with no case shows nothing.
                        switch (objStat.Messages[i])
                        {
                            case MessagesToUI.NegativeCash_Approve:
                                // On Yes, CheckNegativeCash is cleared on m_objTrans itself, so it
                                // stays off for every later re-send in this handler. This case has
                                // no No branch, so m_objReturn.Message is left as the server
                                // returned it.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckNegativeCash = false;
                                    // The re-send replaces m_objReturn as well as objStat. The
                                    // status bar error text and the UniqueConstraintViolated case
                                    // read the newer result.
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                break;
                            // A warning only shows an OK dialog. The loop goes on to the next
                            // message, and Posted still decides the outcome afterwards.
                            case MessagesToUI.NegativeCash_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            // Stop messages make no re-send, so the status stays as returned and
                            // the save ends in the not-posted branch unless Posted is set.
                            case MessagesToUI.NegativeCash_Stop:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CreditLimitExceeded_Approve:
                                // Same approve-and-resend pattern as negative cash, here clearing
                                // CheckCreditLimit.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckCreditLimit = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    // Answering No clears m_objReturn.Message, so the not-posted
                                    // status bar error at the end shows no server detail text.
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.CreditLimitExceeded_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;
                            case MessagesToUI.CreditLimitExceeded_Stop:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.OverdueBills_Approve:
                                // Overdue bills follow the same pattern with CheckOverdueBills.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckOverdueBills = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.ProdQtyLess_Approve:
								// The question text is fixed English rather than a resource
								// lookup.
								if (FControls.FMessageBox.Show("Issues already made for this Production order, the current action will Issue more than required QTY. Do you want to continue?", GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
									// This approval sets DontCheckProdQty to true, the opposite
									// sense from the Check flags that the other approvals set to
									// false.
									m_objTrans.Header.Flags.DontCheckProdQty = true;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.OverdueBills_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                break;
                            case MessagesToUI.OverdueBills_Stop:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;

                            case MessagesToUI.NegativeStock_Approve:
                                // Negative stock approval clears CheckNegativeStock and re-sends,
                                // restarting the scan if the new status has messages.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckNegativeStock = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.NegativeStock_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            case MessagesToUI.NegativeStock_Stop:
                                // The rows named in BodyIds are highlighted in grdBody before the
                                // dialog, and only when the array is non-empty.
                                if (objStat.BodyIds != null && objStat.BodyIds.Length > 0)
                                    grdBody.MarkRows(objStat.BodyIds);
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.ReorderLevel_Approve:
                                // Reorder level approval clears CheckReorderLevel and re-sends in
                                // the same way.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgReorderApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckReorderLevel = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.ReorderLevel_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgReorderWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            case MessagesToUI.ReorderLevel_Stop:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgReorderStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.LCError:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLCError"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            case MessagesToUI.NegativeBudget_Approve:
                                // Both negative budget approval cases clear the same
                                // CheckNegativeBudget flag and re-send. They differ only in the
                                // resource text shown.
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBudgetNotDefined"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckNegativeBudget = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.NegativeBudget_Approve_SendMailToApproval:
                                if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objTrans.Header.Flags.CheckNegativeBudget = false;
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.NegativeBudget_Warn:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            case MessagesToUI.NegativeBudget_Stop:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.DuplicateBatch:
                                // As with negative stock, the affected body rows are marked first
                                // when the status names any.
                                if (objStat.BodyIds != null && objStat.BodyIds.Length > 0)
                                    grdBody.MarkRows(objStat.BodyIds);
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDuplicateBatch"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.NoCogsAccount:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoCogsAccount"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.BaseNotFoundForCogs:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBaseNotFoundForCogs"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.LinkExhausted:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLinkExhausted"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.ToleranceLinkExhausted:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLinkToleranceExhausted"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.BaseAlreadyLinked:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBaseAlreadyLinked"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
							// One of several cases whose dialog text is fixed English rather than
							// a resource string.
							case MessagesToUI.CannotDeleteMainActivity:
                                FControls.FMessageBox.Show("Row(s) cannot be deleted as they are used in links.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.NoVoucherTag:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTagMissing"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;

                            case MessagesToUI.NoFutureTransactions:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoFutureTrans"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotAddTransactionsAfter:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotAddAfter"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotEditTransactionsAfter:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotEditAfter"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotAddTransactionsAfterCutoff:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotAddAfterCutoff"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotEditTransactionsAfterCutoff:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotEditAfterCutoff"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.DocDateCantBePrior:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDocDateCantBePrior"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.RmaUsedInOther:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMAUsedInOther"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.BatchUsedInOther:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchUsedInOther"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.OldAdjNotSuspended:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCantSuspendBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.OldAdjCantBeModified:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCantModBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotAdjAnothersBill:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPartyBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.AccountTypeNoChange:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAccountTypeNoChange"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotAdjAnotherLocationBill:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBillsAdjOtherLoc"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.DemoTransLimitExceeded:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDemoTransLimit"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotAdjAnotherDeptBill:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDeptBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.CannotSaveDueToWriteLock:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgWriteLock"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.FailedBatchCheck:
                                // Rows are marked in the grid here too, guarded by the same null
                                // and empty check.
                                if (objStat.BodyIds != null && objStat.BodyIds.Length > 0)
                                    grdBody.MarkRows(objStat.BodyIds);
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchNotAvailable"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.RmaNotAvailable:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMANotAvailable"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.RmaNotUnique:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMANotUnique"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;

                            case MessagesToUI.VoucherDrCrRequiredFailed:
                                // The resource text is a format string whose {0} receives the
                                // voucher number from the current status.
                                FControls.FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgDrCrRequiredFailed"), objStat.VoucherNo), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.VoucherLinkBaseClosed:
                                FControls.FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgLinkBaseClosed"), objStat.VoucherNo), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;

                            case MessagesToUI.UniqueConstraintViolated:
                                // m_objReturn.Message, the text that came back with the current
                                // result, fills the format placeholder here instead of the voucher
                                // number.
                                FControls.FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgUniqueConstraintViolated"), m_objReturn.Message), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.ReplicationFailed:
                                // The retry re-sends the same m_objTrans without changing any
                                // flag. Each Yes retries until the server returns a different
                                // status or the user answers No.
                                if (FControls.FMessageBox.Show("Transaction server is busy at the moment. Would you like to try again now?", GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    m_objReturn = GlobalPref.CallServeRequest(TransMethods.SaveVoucher, m_objTrans, GlobalPref.LogId);
                                    objStat = (VoucherPostStatus)m_objReturn.ReturnData;
                                    if (objStat.Messages != null)
                                        i = -1;
                                }
                                else
                                {
                                    m_objReturn.Message = string.Empty;
                                }
                                break;
                            case MessagesToUI.QCReasonFailed:
                                FControls.FMessageBox.Show("An error occurred while raising QC.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.BaseDocDateOutOfRange:
                                FControls.FMessageBox.Show("Document date cannot be prior to base document.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.EditLockFailed:
                                FControls.FMessageBox.Show("You do not have editing rights for this document.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.BinUsedInOther:
                                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBinUsedInOther"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.DuplicateVoucher:
                                FControls.FMessageBox.Show("Duplicate document no. generated. Please retry.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.DocumentAmended:
                                FControls.FMessageBox.Show("This document has already been amended.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            case MessagesToUI.SkidCapacityExceeded:
                                FControls.FMessageBox.Show("Skid capacity exceeded. Change the skid or reduce quantity.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                // The skid and production-plan cases mark rows after the dialog
                                // rather than before it.
                                grdBody.MarkRows(objStat.BodyIds);
                                break;
                            case MessagesToUI.SkidEditNotAllowed:
                                FControls.FMessageBox.Show("This skid has already been used, and, cannot be changed.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                grdBody.MarkRows(objStat.BodyIds);
                                break;
                            case MessagesToUI.PlanItemModificationNotAllowed:
                                // VoucherNo holds '^'-separated parts here, and only the first is
                                // shown as the production order number. For "P7^40" the text names
                                // order P7.
                                FControls.FMessageBox.Show(String.Format("The item has been used in production order#{0}, and, cannot be changed.", objStat.VoucherNo.Split('^')[0]), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                grdBody.MarkRows(objStat.BodyIds);
                                break;
                            case MessagesToUI.ProductionOrdersIssueQty:
                                // The second '^' part is the planned quantity: "P7^40" gives order
                                // P7 and quantity 40. VoucherNo must hold at least one '^' for
                                // this message, or index 1 does not exist.
                                FControls.FMessageBox.Show(String.Format("This item has been planned in production order#{0} with quantity {1}. Quantity cannot be decreased.", objStat.VoucherNo.Split('^')[0], objStat.VoucherNo.Split('^')[1]), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                                grdBody.MarkRows(objStat.BodyIds);
                                break;
                        case MessagesToUI.DuplicateSkidNo:
                            FControls.FMessageBox.Show("Saving this document will make skids duplicate.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case MessagesToUI.ReferenceSaveFailed:
                            FControls.FMessageBox.Show("Failed to save references, refer log file for details.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case MessagesToUI.ReservationSaveFailed:
                            FControls.FMessageBox.Show("Failed to save reservation, refer log file for details.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case MessagesToUI.voucheradjustment:
                            FControls.FMessageBox.Show("Voucher amount is not matching with bill amount.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case MessagesToUI.AccountingTagEnabled:
                            FControls.FMessageBox.Show("Accounting tag must be enabled.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.LedgerTagMapped:
                            FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotChangeTag"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.CadjCurrencychanged:
                            FControls.FMessageBox.Show("Currency cannot be changed as bills are adjusted against this document.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.BatcheEditError:
                            FControls.FMessageBox.Show("Editing this document will cause inventory to suspend and the batch will go negative. It cannot be edited.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.ProdReceiveIssueQtyRange:
                            FControls.FMessageBox.Show("Selected Production Order Issued Quantity is less the reciving Quantity, Voucher Cannot be Saved", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.AlreadyClosedProdOrder:
                            FControls.FMessageBox.Show("Selected Production Order is Already closed", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.DuplicateBarcode:
                            FControls.FMessageBox.Show("Cannot insert duplicate barcode in Item, Voucher Cannot be Saved", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        case MessagesToUI.RoundOffExchGainLossAcNotDefined:
                            FControls.FMessageBox.Show("Round off Exchange gain/loss account not defined, Voucher Cannot be Saved", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        case MessagesToUI.ForexGainLossAcNotFound:
                            FControls.FMessageBox.Show("Forex gain/loss account not found, document Could not be Saved", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
						}
                    }
                }

                // Posted comes from the last status received. A save that succeeded only after an
                // approved re-send still takes this branch.
                if (objStat.Posted)
                {
                    // A dialog appears only when TriggerMessage is set and GetMessageString
                    // returns non-empty text. TriggerDocSuspended alone enters the block but shows
                    // nothing, because strMsg stays empty.
                    if (objStat.TriggerDocSuspended || objStat.TriggerMessage != MessagesToUI.None)
                    {
                        String strMsg = "";
                        if (objStat.TriggerMessage != MessagesToUI.None)
                        {
                            strMsg = GetMessageString(objStat.TriggerMessage);
                        }

                        if (strMsg != "")
                        {
                            FControls.FMessageBox.Show(strMsg, "Error in trigger", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    // objRet, a class field, records the saved state and the final document
                    // number.
                    objRet.Saved = true;
                    objRet.DocNo = objStat.VoucherNo;
                    // dtStart is read here but not set in this handler. For example, VoucherNo
                    // "A12" with 1.23456 s elapsed appends ": A12 1.235s" to the success text,
                    // since "f3" keeps three decimals.
                    TimeSpan ts = dtAfterPosting - dtStart;
                    string strDocNoMsg = ": " + objStat.VoucherNo + " " + ts.TotalSeconds.ToString("f3") + "s";
                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx("VoucherSavedSucessfully") + strDocNoMsg);
                    // Server transaction ids are paired in order with Normal rows only. rts holds
                    // the index of the last row filled, and each id goes to the next Normal row
                    // after it.
                    int rts = -1;
                    // For rows [Normal, other, Normal] and DefTransIds [101, 102], row 0 gets 101
                    // and row 2 gets 102. Ids beyond the number of Normal rows find no row and are
                    // left unused. DefTransIds is read without a null check, so a posted status
                    // must carry it.
                    for (int im = 0; im < objStat.DefTransIds.Length; im++)
                    {
                        for (int j = rts + 1; j < m_objTrans.BodyData.Length; j++)
                        {
                            if (m_objTrans.BodyData[j].RowType == _RowType.Normal)
                            {
                                m_objTrans.BodyData[j].TransactionId = objStat.DefTransIds[im];
                                rts = j;
                                break;
                            }
                        }
                    }

                    // Escalation jobs are queued only when the status carries a schedule list.
                    if (objStat.Escalations != null && objStat.Escalations.lstSchedules != null)
                    {
                        // lstSchedules and lstEscalate are read with the same index, so
                        // lstEscalate must be at least as long as lstSchedules.
                        for (int i = 0; i < objStat.Escalations.lstSchedules.Count; i++)
                        {
                            // Each schedule queues a job through the scheduler proxy to run
                            // Transactions.EscalateAuthorization from Focus.Transactions.BL.dll.
                            // The job is given the authorization ids whose Tag equals that
                            // escalation's AuthorizationDetailId, the escalation entry and
                            // GlobalPref.iCompId, along with the schedule, the company id from
                            // CurrentData and the current time in the GlobalPref.CalType calendar.
                            // Each Tag is cast to int, so it must hold a boxed int.
                            global::Focus.Conn.Connection.CallServeRequest(global::Focus.Common.DataStructs.ServiceType.SchedulerProxy, new object[]{global::Focus.Common.DataStructs.SchedulerMethods.QueueJob,
                            2,0,"Focus.Transactions.BL.dll",
                            "Transactions.EscalateAuthorization",new object[]{objStat.Escalations.lstAuthIds.Where(p=>((int)p.Tag == objStat.Escalations.lstEscalate[i].AuthorizationDetailId)).ToArray(),objStat.Escalations.lstEscalate[i],GlobalPref.iCompId},
                            objStat.Escalations.lstSchedules[i],global::Focus.TranSettings.DataStructs.CurrentData.get().CompanyId,new FDateTime().NowFDateTime(GlobalPref.CalType),0});
                        }
                    }

                    // The saved number and header id are written to m_objTrans before
                    // CallExternalModule and before ResetScreen clears the form. The label print
                    // call is therefore made with the saved document's values in place.
                    m_objTrans.Header.DocNo = objStat.VoucherNo;
                    m_objTrans.Header.HeaderId = objStat.HeaderId;
                    CallExternalModule(VoucherExternalModuleEvents.Print_LablePrint);
                    await ResetScreen(true, true, true); //To clear the form
                }
                else //Error
                {
                    // The status bar shows the generic error with m_objReturn.Message as detail,
                    // which is empty after a declined approval or retry.
                    GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("ErrorSavingVoucher"), m_objReturn.Message);
                    // Only a new document, with HeaderId 0, gets a fresh number; an edited
                    // document keeps the one it had.
                    if (m_objTrans.Header.HeaderId == 0)
                    {
                        string strDocNo = m_objTrans.Header.DocNo;
                        // When the voucher settings define series, GetNewVoucherNoForSeries
                        // supplies the number. Otherwise the server's GetVoucherNo is asked for
                        // m_iVoucherType on the date in dtDate.
                        if (m_objVoucherSettings.VoucherSeries != null && m_objVoucherSettings.VoucherSeries.Length > 0)
                        {
                            strDocNo = GetNewVoucherNoForSeries();
                        }
                        else
                        {
                            SeriesValues objValue = new SeriesValues();
                            objValue.VoucherDate = new Date(dtDate.Date, GlobalPref.CalType);
                            ReturnData ret = GlobalPref.CallServeRequest(TransMethods.GetVoucherNo, m_iVoucherType, objValue);
                            // ReturnData is cast straight to string, so GetVoucherNo must return
                            // the number as a string.
                            strDocNo = (string)ret.ReturnData;
                        }
                        txtDocNo.Text = strDocNo;
                        // m_strOldVoucherNo is set to the same value as the text box, so both hold
                        // the regenerated number.
                        m_strOldVoucherNo = txtDocNo.Text;
                    }
                }
            }
        }
    }
}
