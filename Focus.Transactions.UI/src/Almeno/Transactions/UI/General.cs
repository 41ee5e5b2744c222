/*
 * Static helpers for a transaction window, most of which wrap one server call by passing an object
 * array that starts with a TransMethods, RDMethods or CommonMethods code and casting the data that
 * comes back. Voucher loaders release a previously loaded header before fetching the next one.
 * PostVoucher saves a transaction, turns each server message into a dialog, and saves again
 * whenever the user approves a bypass. MapFields pairs fields of two voucher layouts by kind and
 * name, and LoadTransactionTree merges local voucher fields with master fields from the server
 * into a checkable tree whose checkboxes cascade to child nodes. Status bar output and master
 * captions read shared objects kept in Application.Current.Properties.
 */
namespace Focus.Transactions.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using Focus.RD.DataStructs;
    using Focus.Security.DataStructs;
    using Focus.Common.DataStructs;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;

    using Focus.RD;
    using TranSettings.UI;
    using System.Threading.Tasks;
    using FControls;

    public partial class General : Window
    {
        #region Custom methods

        #region Load Default Values

        /// <summary>
        /// Returns department appropriation rows for one account. Like the other loaders here, it
        /// sends the method code followed by its arguments and casts ReturnData, so a null
        /// ReturnData yields null and data of another type throws InvalidCastException.
        /// </summary>
        public static DeptAppropriation[] LoadDeptAppropriation(int iAccountId)
        {
            return (DeptAppropriation[])GlobalPref.CallServeRequest(new object[] { TransMethods.LoadDeptAppropriation, iAccountId }).ReturnData;
        }

        /// <summary>
        /// Releases a previously loaded voucher, then fetches one by type and number. Worked
        /// example: the default iPrevHeaderId of -1 skips the unload and sends 0 as the fourth
        /// argument. A value of 42 with bUnload true unloads header 42 and sends -1. A value of 0
        /// also sends -1 but unloads nothing, because only positive ids are released.
        /// </summary>
        public static Transaction LoadVoucher(int iVoucherType, string strVoucherNo, int iPrevHeaderId = -1, bool bUnload = true)
        {
            // Both conditions must hold, so a caller can pass bUnload false to keep the previous
            // header loaded while still getting the -1 argument for a non-default iPrevHeaderId.
            if (iPrevHeaderId > 0 & bUnload)
            {
                GlobalPref.CallServeRequest(new object[] { TransMethods.UnLoadVoucher, iPrevHeaderId });
            }
            // The fourth argument is 0 only when no previous header was given (-1) and is -1
            // otherwise. The final true is sent unchanged on every call.
            return (Transaction)GlobalPref.CallServeRequest(new object[] { TransMethods.LoadVoucher, iVoucherType, strVoucherNo, iPrevHeaderId == -1 ? 0 : -1, true }).ReturnData;
        }

        /// <summary>
        /// Follows the same request sequence as LoadVoucher, but only the load is awaited. The
        /// unload at the start goes through the blocking CallServeRequest, so it finishes on the
        /// calling thread before the asynchronous load starts.
        /// </summary>
        public static async Task<Transaction> LoadVoucherAsync(int iVoucherType, string strVoucherNo, int iPrevHeaderId = -1, bool bUnload = true)
        {
            if (iPrevHeaderId > 0 & bUnload)
            {
                GlobalPref.CallServeRequest(new object[] { TransMethods.UnLoadVoucher, iPrevHeaderId });
            }
            Output opResult = await GlobalPref.CallServeRequestAsync(new object[] { TransMethods.LoadVoucher, iVoucherType, strVoucherNo, iPrevHeaderId == -1 ? 0 : -1, true });
            // The cast happens after the await, so a ReturnData of the wrong type surfaces as an
            // exception from the awaited task.
            return (Transaction)opResult.ReturnData;
        }

        /// <summary>
        /// Loads a voucher by a numeric key whose meaning is chosen by objType, which defaults to
        /// the header id. Unlike LoadVoucher there is no bUnload switch, so any positive
        /// iPrevHeaderId is released first.
        /// </summary>
        public static Transaction LoadVoucherById(int iVoucherType, long iId, LoadTransactionBy objType = LoadTransactionBy.HeaderId, int iPrevHeaderId = -1)
        {
            if (iPrevHeaderId > 0)
            {
                GlobalPref.CallServeRequest(new object[] { TransMethods.UnLoadVoucher, iPrevHeaderId });
            }
            // Uses the same 0/-1 derivation from iPrevHeaderId as LoadVoucher, with the key kind
            // inserted before it.
            return (Transaction)GlobalPref.CallServeRequest(new object[] { TransMethods.GetVoucherDataById, iVoucherType, iId, objType, iPrevHeaderId == -1 ? 0 : -1, true }).ReturnData;
        }

        /// <summary>
        /// Asynchronous twin of LoadVoucherById. Here objType has no default, so callers must name
        /// the lookup kind. As in LoadVoucherAsync, the unload is a blocking call made before the
        /// await.
        /// </summary>
        public static async Task<Transaction> LoadVoucherByIdAsync(int iVoucherType, long iId, LoadTransactionBy objType, int iPrevHeaderId = -1)
        {
            if (iPrevHeaderId > 0)
            {
                GlobalPref.CallServeRequest(new object[] { TransMethods.UnLoadVoucher, iPrevHeaderId });
            }
            Output opResult = await GlobalPref.CallServeRequestAsync(new object[] { TransMethods.GetVoucherDataById, iVoucherType, iId, objType, iPrevHeaderId == -1 ? 0 : -1, true });
            return (Transaction)opResult.ReturnData;
        }

        /// <summary>
        /// Asks the server for the display value of one master field described by the pair and
        /// returns it as a string.
        /// </summary>
        public static string LoadMasterFieldValue(IdNamePair oInput)
        {
            return (string)GlobalPref.CallServeRequest(new object[] { TransMethods.LoadMasterFieldValue, oInput }).ReturnData;
        }

        /// <summary>
        /// Pairs fields of two voucher layouts that carry the same kind of value. Each field is put
        /// into the Code, Name, Address or GST group by testing its iFieldId against that
        /// PropertyType bit. Within a group, every field of the first set is compared with every
        /// field of the second. Each match adds a pair of the first set's id and then the second
        /// set's id, so the result is ordered by group, then by position in the first set.
        /// </summary>
        public static List<IdNamePair> MapFields(VWVoucherFields[] arrVoucher1, VWVoucherFields[] arrVoucher2)
        {
            List<IdNamePair> result = new List<IdNamePair>();

            int iVouCount = 0;
            int iVouCount2 = 0;
            // A field whose id carries more than one of these bits lands in several groups and can
            // be paired more than once. A null array makes Where throw ArgumentNullException.
            VWVoucherFields[] arrVoucher1Code = (arrVoucher1.Where(p => (p.iFieldId & (int)PropertyType.mCode) > 0)).ToArray();
            VWVoucherFields[] arrVoucher2Code = (arrVoucher2.Where(p => (p.iFieldId & (int)PropertyType.mCode) > 0)).ToArray();

            VWVoucherFields[] arrVoucher1Name = (arrVoucher1.Where(p => (p.iFieldId & (int)PropertyType.mName) > 0)).ToArray();
            VWVoucherFields[] arrVoucher2Name = (arrVoucher2.Where(p => (p.iFieldId & (int)PropertyType.mName) > 0)).ToArray();

            VWVoucherFields[] arrVoucher1Address = (arrVoucher1.Where(p => (p.iFieldId & (int)PropertyType.mAddress) > 0)).ToArray();
            VWVoucherFields[] arrVoucher2Address = (arrVoucher2.Where(p => (p.iFieldId & (int)PropertyType.mAddress) > 0)).ToArray();

            VWVoucherFields[] arrVoucher1GST = (arrVoucher1.Where(p => (p.iFieldId & (int)PropertyType.mGST) > 0)).ToArray();
            VWVoucherFields[] arrVoucher2GST = (arrVoucher2.Where(p => (p.iFieldId & (int)PropertyType.mGST) > 0)).ToArray();

            // Code and Name matches need the same sFieldName, compared with ordinal case-sensitive
            // string equality, and the same iDataTypeId. Example: a first-set Name field "Party"
            // of data type 3, compared against second-set Name fields "Party" of type 3 and
            // "Party" of type 5, gives exactly one pair.
            for (iVouCount = 0; iVouCount < arrVoucher1Code.Length; iVouCount++)
            {
                for (iVouCount2 = 0; iVouCount2 < arrVoucher2Code.Length; iVouCount2++)
                {
                    if (arrVoucher2Code[iVouCount2].sFieldName == arrVoucher1Code[iVouCount].sFieldName && arrVoucher2Code[iVouCount2].iDataTypeId == arrVoucher1Code[iVouCount].iDataTypeId)
                    {
                        // Matches are not exclusive: if two second-set fields share the name and
                        // type, both are paired with the same first-set field.
                        result.Add(new IdNamePair(arrVoucher1Code[iVouCount].iFieldId, arrVoucher2Code[iVouCount2].iFieldId));
                    }
                }
            }

            for (iVouCount = 0; iVouCount < arrVoucher1Name.Length; iVouCount++)
            {
                for (iVouCount2 = 0; iVouCount2 < arrVoucher2Name.Length; iVouCount2++)
                {
                    if (arrVoucher2Name[iVouCount2].sFieldName == arrVoucher1Name[iVouCount].sFieldName && arrVoucher2Name[iVouCount2].iDataTypeId == arrVoucher1Name[iVouCount].iDataTypeId)
                    {
                        result.Add(new IdNamePair(arrVoucher1Name[iVouCount].iFieldId, arrVoucher2Name[iVouCount2].iFieldId));
                    }
                }
            }

            // Address and GST matches compare only sFieldName, so fields of different data types
            // with the same name are still paired.
            for (iVouCount = 0; iVouCount < arrVoucher1Address.Length; iVouCount++)
            {
                for (iVouCount2 = 0; iVouCount2 < arrVoucher2Address.Length; iVouCount2++)
                {
                    if (arrVoucher2Address[iVouCount2].sFieldName == arrVoucher1Address[iVouCount].sFieldName)
                    {
                        result.Add(new IdNamePair(arrVoucher1Address[iVouCount].iFieldId, arrVoucher2Address[iVouCount2].iFieldId));
                    }
                }
            }

            for (iVouCount = 0; iVouCount < arrVoucher1GST.Length; iVouCount++)
            {
                for (iVouCount2 = 0; iVouCount2 < arrVoucher2GST.Length; iVouCount2++)
                {
                    if (arrVoucher2GST[iVouCount2].sFieldName == arrVoucher1GST[iVouCount].sFieldName)
                    {
                        result.Add(new IdNamePair(arrVoucher1GST[iVouCount].iFieldId, arrVoucher2GST[iVouCount2].iFieldId));
                    }
                }
            }

            return result;
        }

        #endregion Load Default Values

        #region Save Voucher

        /// <summary>
        /// Saves a transaction, then walks the server's message list, showing each message. For
        /// approval messages it offers to save again with that check switched off. The returned
        /// status comes from the last save the server answered, so the caller sees the outcome
        /// after every retry the user accepted.
        /// </summary>
        public VoucherPostStatus PostVoucher(Transaction objTrans)
        {
            // The session log id from GlobalPref is sent with every save attempt, including the
            // retries below.
            Output objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
            VoucherPostStatus result = (VoucherPostStatus)objOutput.ReturnData;
            if (result.Messages != null)
            {
                // The null test is repeated in the loop condition because result is replaced after
                // each retry. When a retry comes back with no messages, the loop stops at once.
                for (int iIndex = 0; result.Messages != null && iIndex < result.Messages.Length; iIndex++)
                {
                    // Messages not listed in this switch are skipped without a dialog. Every case
                    // ends in continue, which moves the for loop to the next message rather than
                    // only leaving the switch.
                    switch (result.Messages[iIndex])
                    {
                        case MessagesToUI.NegativeCashApproval:
                            // This approval pattern is shared with the credit limit, overdue
                            // bills, negative stock, reorder level and budget cases. On Yes, the
                            // matching check flag on the header is turned off and the same
                            // transaction is saved again. If the new status still has messages,
                            // iIndex is set to -1 so the loop's increment restarts at 0 on the new
                            // list. Example: for [NegativeCashApproval,
                            // CreditLimitExceededWarning], Yes resaves, the server returns
                            // [CreditLimitExceededWarning], the loop restarts and shows only that
                            // warning, and the second status is returned.
                            if (FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckNegativeCash = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                // Flags switched off in earlier approvals stay off on objTrans, so
                                // each retry carries every check the user has waived so far.
                                result = (VoucherPostStatus)objOutput.ReturnData;

                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            continue;
                        // Warning and stop messages only inform the user. Nothing is resent, and
                        // the loop goes on to the next message.
                        case MessagesToUI.NegativeCashWarning:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        case MessagesToUI.NegativeCashStop:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeCashStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        // Here and in the following approval cases, a No answer clears
                        // objOutput.Message. That text is read only by the
                        // UniqueConstraintViolated case later in the same list.
                        case MessagesToUI.CreditLimitExceededApproval:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckCreditLimit = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });

                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.CreditLimitExceededWarning:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Information);
                            continue;
                        case MessagesToUI.CreditLimitExceededStop:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCreditLimitExceededStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.OverDueBillsApproval:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckOverdueBills = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.OverDueBillsApprovalWarning:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Information);
                            continue;
                        case MessagesToUI.OverDueBillsStop:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgOverDueBillsStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        // Approval, warning and stop messages come in groups of three per check,
                        // each with its own resource key and icon.
                        case MessagesToUI.NegativeStockApproval:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckNegativeStock = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.NegativeStockWarning:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        case MessagesToUI.NegativeStockStop:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        // Reuses the negative stock approval and warning texts, but a Yes here
                        // switches off the reorder level check instead of the negative stock
                        // check.
                        case MessagesToUI.NegativeStockApprovalReOrderLevel:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                objTrans.Header.Flags.CheckReorderLevel = false;
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                    iIndex = -1;
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.NegativeStockWarningReOrderLevel:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        case MessagesToUI.NegativeStockStopReOrderLevel:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeStockStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.LCError:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLCError"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        // BudgetNotDefined and NegativeBudgetApproval both turn off the same
                        // CheckNegativeBudget flag on approval.
                        case MessagesToUI.BudgetNotDefined:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBudgetNotDefined"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckNegativeBudget = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.NegativeBudgetApproval:
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetApproval"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                //user approved. so save forcefully
                                objTrans.Header.Flags.CheckNegativeBudget = false;

                                //save
                                objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.SaveTransaction, objTrans, GlobalPref.LogId });
                                result = (VoucherPostStatus)objOutput.ReturnData;
                                if (result.Messages != null)
                                {
                                    //reset 
                                    iIndex = -1;
                                }
                            }
                            else
                                objOutput.Message = string.Empty;
                            continue;
                        case MessagesToUI.NegativeBudgetWarning:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetWarn"), GlobalPref.GetResourceValueResx("Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            continue;
                        case MessagesToUI.NegativeBudgetStop:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNegativeBudgetStop"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.DuplicateBatch:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDuplicateBatch"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NoCogsAccount:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoCogsAccount"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.BaseNotFoundForCogs:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBaseNotFoundForCogs"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.ExhaustedLinks:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLinkExhausted"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.ExhaustedLinkTolerance:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLinkToleranceExhausted"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.AlreadyCompleted:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBaseAlreadyLinked"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NoTag:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgTagMissing"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NoFutureTrans:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoFutureTrans"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.CannotAddAfter:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotAddAfter"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.CannotEditAfter:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotEditAfter"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.CannotAddAfterCutOff:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotAddAfterCutoff"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.CannotEditAfterCutOff:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCannotEditAfterCutoff"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.DocDateCantBePrior:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDocDateCantBePrior"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.RMAUsedInOther:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMAUsedInOther")
                                , GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.BatchUsedInOther:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchUsedInOther")
                                , GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NotSuspended:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCantSuspendBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NotModifyAfterNewNO:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgCantModBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.PartyOnlyAdjBills:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPartyBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.AccountTypeNoChange:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAccountTypeNoChange"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.BillsAdjOtherLocation:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBillsAdjOtherLoc"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.DemoTransLimit:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDemoTransLimit"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.DeptOnlyAdjBills:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDeptBillsAdj"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.LockNotReleased:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgWriteLock"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.VoucherNotAvailable:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchNotAvailable"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.RMANotAvailable:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMANotAvailable"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.RMANotUnique:
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRMANotUnique"), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.NoAutoTransaction:
                            // The voucher number from the latest status is formatted into the
                            // resource text through its placeholder.
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgDrCrRequiredFailed"), result.VoucherNo), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.Base_Already_Closed:
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgLinkBaseClosed"), result.VoucherNo), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        // The server text in objOutput.Message is placed into the message. It
                        // comes from the latest save response, unless a declined approval earlier
                        // in the list emptied it.
                        case MessagesToUI.UniqueConstraintViolated:
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgUniqueConstraintViolated"), objOutput.Message), GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        // This case and the next two show literal text rather than a resource key.
                        case MessagesToUI.QC_Inspection_Error:
                            FMessageBox.Show("An error occurred while raising QC.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                        case MessagesToUI.Base_Date_Greater:
                            FMessageBox.Show("Document date cannot be prior to base document.", GlobalPref.GetResourceValueResx("msgSavingFailed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;
                            case MessagesToUI.QC_Inspection_Update_Error:
                            FMessageBox.Show("An error occurred while Updating QC", "QC Inspection Already done for some products cannot update QC Details", MessageBoxButton.OK, MessageBoxImage.Stop);
                            continue;

                    }
                }
            }
            return result;
        }

        #endregion Save Voucher

        #region Grid Customization

        /// <summary>
        /// Fetches the saved grid layout headers for a voucher type.
        /// </summary>
        public static GridCustomizationHeader[] LoadGridCustomization(int iVoucherType)
        {
            return (GridCustomizationHeader[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetGridProperties, iVoucherType }).ReturnData;
        }

        /// <summary>
        /// Stores grid layout headers for a screen and returns the server's boolean answer. A null
        /// ReturnData throws when unboxed to bool.
        /// </summary>
        public static bool SaveGridCustomization(GridCustomizationHeader[] objCustomization, int iScreenId)
        {
            return (bool)GlobalPref.CallServeRequest(new object[] { TransMethods.SaveGridProperties, objCustomization, iScreenId }).ReturnData;
        }

        #endregion

        #region LinkData
        /// <summary>
        /// Forwards every link parameter unchanged to the server, in the order listed, and returns
        /// the link rows sent back.
        /// </summary>
        public static Links[] LoadLinkData(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField, int iDate, IdNamePair[] arrIdNamePair, int[] iHeaderIds, bool bCalledFromGetVou, long iTransactionId)
        {
            return (Links[])GlobalPref.CallServeRequest(new object[] { TransMethods.LoadLinkData, iLinkId, iBaseVoucherType, iLinkVoucherType, iLinkField, iDate, arrIdNamePair, iHeaderIds, bCalledFromGetVou, iTransactionId }).ReturnData;
        }
        #endregion
        #region Status Bar

        /// <summary>
        /// Reads the status control the application stored under "StatusBar" in
        /// Application.Current.Properties. It is null when nothing was stored, and throws
        /// InvalidCastException if something of another type was.
        /// </summary>
        public static FControls.FStatusControl StatusBar
        {
            get { return (FControls.FStatusControl)Application.Current.Properties["StatusBar"]; }
        }

        /// <summary>
        /// Shows an informational message with empty detail text. It does nothing when no status
        /// control is registered.
        /// </summary>
        public static void ShowMessage(string strMessage)
        {
            if (StatusBar != null)
                StatusBar.SetMessage(FControls.FStatusControl.ImageType.About, strMessage, "");
        }

        /// <summary>
        /// Unlike ShowMessage, this writes through GlobalPref.StatusBar without a null check, using
        /// a fixed headline with the details as the second text.
        /// </summary>
        public static void TraceError(string strDetails)
        {
            GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Capsule, "Exception handling error", strDetails);
        }

        /// <summary>
        /// Shows a plain message with no icon and no detail text, also through
        /// GlobalPref.StatusBar.
        /// </summary>
        public static void TraceMessage(string strMessage)
        {
            GlobalPref.StatusBar.SetMessage(FControls.FStatusControl.ImageType.None, strMessage, string.Empty);
        }

        #endregion Status Bar

        #region Load Tran Tree View

        /// <summary>
        /// Builds a checkable tree of the fields available to a voucher type. The root holds one
        /// folder per group: transaction fields first, then each master referenced by the voucher
        /// (or every master screen when iVoucherType is not positive), then extra fields.
        /// Master-type fields become sub-folders listing the linked master's own non-master fields,
        /// one level deep, and every other field is a leaf. Each node's Tag carries a field id, or
        /// the master id for group folders.
        /// </summary>
        public static TreeViewItem LoadTransactionTree(Int32 iVoucherType)
        {
            int iMasterCount = 0, iFieldCount = 0;
            int iNCount = 0;

            TreeViewItem tviNode = null, tviRoot = null, tviField = null;
            TreeViewItem tviChildField = null;

            TranMasterData[] arrMasterFieldOne = null, arrMasterFields = null, arrMatserFields = null;
            TranMasterData[] arrSelectMasterFields;
            IdNamePair[] arrFields = null;

            List<Int32> lstOtherAdded = new List<Int32>();

            List<ComboData> lstMasters = new List<ComboData>();
            IdNamePair[] arrMasters = null;
            
            try
            {
                if (iVoucherType > 0)
                {
                    // With no positive voucher type, arrFields stays null. LoadMasterFields below
                    // then asks the server for master id -1 and adds no local transaction fields.
                    CVArrSource oSourse = new CVArrSource();
                    arrFields = oSourse.GetDocFields(iVoucherType);
                }

                lstMasters.Add(new ComboData() { ID = 0, Name = "Transaction Fields" });

                // Only Master-type fields with a positive MasterType yield a group, named after
                // the field. Repeated ids that survive Distinct are also filtered by lstOtherAdded
                // in the loop.
                if (iVoucherType > 0)
                    lstMasters.AddRange((from p in arrFields where (p.Tag as TranMasterInfo).DataType == (int)PropertyDataType.Master && (p.Tag as TranMasterInfo).MasterType > 0 select p).Select(p => new ComboData() { ID = (p.Tag as TranMasterInfo).MasterType, Name = p.Name }).Distinct().ToArray());
                else
                    lstMasters.AddRange(LoadMasters());

                lstMasters.Add(new ComboData() { ID = 0, Name = "Extra Fields" });

                arrMasterFields = LoadMasterFields(arrFields);

                // Captions for master groups come from the "Masters" entry of
                // Application.Current.Properties.
                arrMasters = Application.Current.Properties["Masters"] as IdNamePair[];

                tviRoot = new TreeViewItem();
                // The root's Tag is 0, and DrawNode gives it the same checkbox header as every
                // other node.
                tviRoot.Header = DrawNode("Transaction", TreeItemType.Folder);
                tviRoot.Tag = 0;

                for (iMasterCount = 0; iMasterCount < lstMasters.Count; iMasterCount++)
                {
                    tviNode = new TreeViewItem();
                    tviNode.Tag = lstMasters[iMasterCount].ID;

                    // A positive id that already produced a folder is skipped, so two voucher
                    // fields pointing at the same master give one group.
                    if (lstMasters[iMasterCount].ID > 0)
                    {
                        if (lstOtherAdded.Where(p => p == lstMasters[iMasterCount].ID).Count() > 0)
                            continue;

                        lstOtherAdded.Add(lstMasters[iMasterCount].ID);
                        // The folder caption is looked up from the shared master list by id, not
                        // taken from the ComboData name.
                        tviNode.Header = DrawNode(Preference.GetTagName(arrMasters, lstMasters[iMasterCount].ID), TreeItemType.Folder);
                    }
                    else
                        tviNode.Header = DrawNode(lstMasters[iMasterCount].Name, TreeItemType.Folder);

                    if (lstMasters[iMasterCount].ID == 0)
                    {
                        // Id-0 groups draw from fields with MasterId 0. The first group takes ids
                        // below the mMaster value, and any later id-0 group takes ids above it.
                        // Example: with no voucher type and an empty master-screen answer, the
                        // fallback "Standard" entry is id 0 at index 1, so it gets the same
                        // above-mMaster fields as "Extra Fields".
                        if (iMasterCount == 0)
                            arrSelectMasterFields = (from p in arrMasterFields where p.MasterId == lstMasters[iMasterCount].ID && p.FieldId < (int)MasterFieldName.mMaster select p).ToArray();
                        else
                            arrSelectMasterFields = (from p in arrMasterFields where p.MasterId == lstMasters[iMasterCount].ID && p.FieldId > (int)PropertyType.mMaster select p).ToArray();
                    }
                    else
                        arrSelectMasterFields = (from p in arrMasterFields where p.MasterId == lstMasters[iMasterCount].ID select p).ToArray();
                    
                    arrMatserFields = arrSelectMasterFields;
                    
                    for (iFieldCount = 0; iFieldCount < arrMatserFields.Length; iFieldCount++)
                    {
                        if (arrMatserFields[iFieldCount].TypeId == (Int16)PropertyDataType.Master)
                        {
                            tviField = new TreeViewItem();
                            tviField.Header = DrawNode(arrMatserFields[iFieldCount].Caption, TreeItemType.Folder);
                            tviField.Tag = arrMatserFields[iFieldCount].FieldId;

                            // Children of a master folder are the fields whose MasterId equals
                            // this field's LinkId. Nested Master-type fields among them are left
                            // out, keeping the tree two levels below the group.
                            arrMasterFieldOne = (from p in arrMasterFields where p.MasterId == arrMatserFields[iFieldCount].LinkId select p).ToArray();

                            for (iNCount = 0; iNCount < arrMasterFieldOne.Length; iNCount++)
                            {
                                if (arrMasterFieldOne[iNCount].TypeId != (Int16)PropertyDataType.Master)
                                {
                                    tviChildField = new TreeViewItem();
                                    tviChildField.Header = DrawNode(arrMasterFieldOne[iNCount].Caption, TreeItemType.Item);
                                    tviChildField.Tag = arrMasterFieldOne[iNCount].FieldId;

                                    tviField.Items.Add(tviChildField);
                                }
                            }
                        }
                        else
                        {
                            tviField = new TreeViewItem();
                            tviField.Header = DrawNode(arrMatserFields[iFieldCount].Caption, TreeItemType.Item);
                            tviField.Tag = arrMatserFields[iFieldCount].FieldId;
                        }

                        tviNode.Items.Add(tviField);
                    }
                   
                    // Groups with no fields are not attached, but their id has already been
                    // recorded in lstOtherAdded.
                    if(arrMatserFields.Length > 0)
                        tviRoot.Items.Add(tviNode);
                }

            }
            catch (Exception err)
            {
                // Errors go to GlobalPref.TraceError rather than this class's TraceError, and the
                // partly built tree is returned.
                GlobalPref.TraceError(err.Message);
            }
            // If the exception happened before the root was created, tviRoot is still null here
            // and is returned as is.
            if (tviRoot != null)
                tviRoot.IsExpanded = true;
            return tviRoot;
        }

        /// <summary>
        /// Fetches the master screens for MasterType.TVAT from the RD service, and an exception's
        /// text goes to the status bar. A null or empty answer is replaced by a single "Standard"
        /// entry with id 0, so the caller gets at least one entry.
        /// </summary>
        private static ComboData[] LoadMasters()
        {
            ComboData[] arrComboData = null;
            try
            {
                arrComboData = (ComboData[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetMasterScreens, string.Empty, MasterType.TVAT });
            }
            catch (Exception err)
            {
                ShowMessage(err.Message);
            }

            if (arrComboData == null || arrComboData.Length == 0)
                arrComboData = new[] { new ComboData() { ID = 0, Name = "Standard" } };

            return arrComboData;
        }

        /// <summary>
        /// Convenience overloads: the first takes voucher fields, and the second asks for a single
        /// master type with no voucher fields.
        /// </summary>
        private static TranMasterData[] LoadMasterFields(IdNamePair[] arrFields)
        {
            return LoadMasterFields(arrFields, -1);
        }
        
        private static TranMasterData[] LoadMasterFields(int iMasterTypeId)
        {
            return LoadMasterFields(null, iMasterTypeId);
        }

        /// <summary>
        /// Returns the voucher's own fields as "Transaction" records with MasterId 0, followed by
        /// the server's fields for every distinct master type those fields reference. Each local
        /// record's LinkId is its MasterType, which LoadTransactionTree uses to find a master
        /// folder's children. With arrFields null, only the server fields for iMasterTypeId are
        /// returned.
        /// </summary>
        private static TranMasterData[] LoadMasterFields(IdNamePair[] arrFields, int iMasterTypeId)
        {
            int[] arrMastersId = null;
            List<TranMasterData> lstFields = new List<TranMasterData>();
            if (arrFields != null)
            {
                //Get Master ids
                arrMastersId = (from p in arrFields where (p.Tag as TranMasterInfo).DataType == (int)PropertyDataType.Master select (p.Tag as TranMasterInfo).MasterType).Distinct().ToArray();

                //Initial Data
                lstFields.AddRange((from p in arrFields select new TranMasterData() { MasterId = 0, MasterName = "Transaction", FieldId = p.ID, Caption = p.Name, LinkId = (p.Tag as TranMasterInfo).MasterType, TypeId = (p.Tag as TranMasterInfo).DataType }).ToArray());
            }
            else
                arrMastersId = new[] { iMasterTypeId };

            // The RD call's result is cast directly, not through ReturnData. AddRange throws
            // ArgumentNullException if the server sends null.
            lstFields.AddRange((TranMasterData[])GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetMasterFields, arrMastersId }));

            return lstFields.ToArray();
        }

        /// <summary>
        /// Creates a tree header from a checked 16×16 checkbox, a 16×16 icon chosen by item type
        /// from the Focus.Printing.UI resources, and the label. The checkbox must stay the first
        /// child because CheckAllBaseNodes reads Children[0].
        /// </summary>
        private static StackPanel DrawNode(string strLabel, TreeItemType ItemType)
        {
            BitmapImage objImg = new BitmapImage();
            objImg.BeginInit();
            switch (ItemType)
            {
                case TreeItemType.Folder:
                    objImg.UriSource = new Uri("pack://application:,,,/Focus.Printing.UI;component/Resources/Folder.png");
                    break;
                case TreeItemType.Item:
                    objImg.UriSource = new Uri("pack://application:,,,/Focus.Printing.UI;component/Resources/DocumentBlue.png");
                    break;
                case TreeItemType.Function:
                    objImg.UriSource = new Uri("pack://application:,,,/Focus.Printing.UI;component/Resources/Functions.png");
                    break;
                default:
                    break;
            }
            objImg.EndInit();

            StackPanel stPanel = new StackPanel();

            // The negative left margin moves the header 20 units left of where the TreeViewItem
            // would otherwise place it.
            stPanel.Margin = new Thickness(-20, 0, 0, 0);
            stPanel.Orientation = Orientation.Horizontal;
            // The panel's Tag records whether the node is a folder.
            stPanel.Tag = (ItemType == TreeItemType.Folder);
            stPanel.AllowDrop = true;

            CheckBox chkBox = new CheckBox();
            chkBox.Width = 16;
            chkBox.Height = 16;
            chkBox.IsChecked = true;
            // Every checkbox shares the static chk_Click handler, which cascades its state down
            // the tree.
            chkBox.Click += new RoutedEventHandler(chk_Click);

            Image stImage = new Image();
            stImage.Width = 16;
            stImage.Height = 16;
            stImage.Source = objImg;

            TextBlock txtHeader = new TextBlock();
            txtHeader.Text = strLabel;

            stPanel.Children.Add(chkBox);
            stPanel.Children.Add(stImage);
            stPanel.Children.Add(txtHeader);

            return stPanel;
        }

        /// <summary>
        /// Copies the clicked checkbox's new state to every descendant of the item that owns it.
        /// </summary>
        private static void chk_Click(object sender, RoutedEventArgs e)
        {
            Boolean bValue = false;
            // The checkbox's parent is the header panel, and that panel's parent is the
            // TreeViewItem it heads.
            TreeViewItem tviSelected = ((sender as CheckBox).Parent as StackPanel).Parent as TreeViewItem;
            
            if ((sender as CheckBox).IsChecked == true)   // is checked
                bValue = true;
            else
                bValue = false;

            // The call runs once per direct child, each time over the whole subtree with the same
            // value, so the outcome equals a single call. A leaf item with no children changes
            // nothing.
            for (Int32 iIndex = 0; iIndex < tviSelected.Items.Count; iIndex++)
                CheckAllBaseNodes(tviSelected, bValue);
        }

        /// <summary>
        /// Depth-first recursion that sets the first header child of every descendant. Each item
        /// must be a TreeViewItem whose header is a StackPanel from DrawNode; otherwise the casts
        /// yield null and a NullReferenceException follows.
        /// </summary>
        private static void CheckAllBaseNodes(TreeViewItem tvi, Boolean bChecked)
        {
            TreeViewItem tviNode;
            if (tvi.HasItems)
            {
                foreach (Object nd in tvi.Items)
                {
                    tviNode = nd as TreeViewItem;
                    ((tviNode.Header as StackPanel).Children[0] as CheckBox).IsChecked = bChecked;
                    CheckAllBaseNodes(tviNode, bChecked);
                }
            }

        }

        #endregion Load Tran Tree View

        /// <summary>
        /// Asks the common service for barcode text for the given transactions under the current
        /// company id.
        /// </summary>
        public static string[] GetBarcodeTextTrans(Transaction[] objTran)
        {
            return (string[])GlobalPref.CallServeRequestCommon(new object[] { CommonMethods.GetBarcodeTrans, objTran, GlobalPref.iCompId }).ReturnData;
        }

        /// <summary>
        /// Looks up a localized string by binding a throwaway TextBlock to the property named
        /// strKey on the application resource "Resource", then reading its Text back right after
        /// SetBinding. Any exception, and any missing or empty value, gives string.Empty.
        /// </summary>
        public static string GetResourceValueResx(string strKey)
        {
            try
            {
                Binding myBinding = new Binding(strKey);
                myBinding.Source = Application.Current.TryFindResource("Resource");

                TextBlock txtBlk = new TextBlock();
                txtBlk.SetBinding(TextBlock.TextProperty, myBinding);

                // An empty string from the binding is treated the same as a missing key and falls
                // through to string.Empty.
                if (!string.IsNullOrEmpty(txtBlk.Text))
                    return txtBlk.Text;
            }
            catch { }

            return string.Empty;
        }

        #endregion Custom methods
    }
}
