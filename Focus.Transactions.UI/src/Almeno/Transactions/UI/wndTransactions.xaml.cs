/*
 * Finishes the progress-driven load of a transaction into the window. The work handler pushes the
 * loaded body rows into the grid through DisplayBodyData. The completion handler then decides
 * which ribbon buttons stay usable, using the user's security right codes in m_arrSecurityRights,
 * the header and body flags of m_objTrans, the high byte of m_iVoucherType, the print count and
 * the voucher settings. After that it refreshes totals, clears the dirty flags and runs the
 * voucher rules marked for load. Both handlers expect m_objTrans, the rights array and
 * m_objVoucherSettings to be filled before the progress object raises them.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


using FControls;

using Focus.Printing.UI;
using Focus.Masters.UI;
using Focus.TranSettings.UI;
using Focus.Common.UI;
using Focus.Export;

namespace Focus.Transactions.UI
{
    using Masters = Focus.Masters.DataStructs;
    using Common = Focus.Common.DataStructs;
    using Transactions = Focus.Transactions.DataStructs;
    using Settings = Focus.TranSettings.DataStructs;
    using Security = Focus.Security.DataStructs;
    using Reports = Focus.RD.DataStructs;
    using MRP = Focus.MRP.DataStructs;

    /// <summary>
    /// Interaction logic for wndTransactions.xaml
    /// </summary>
    public partial class wndTransactions : Common.ITabMdi, Common.ITabClose
    {
        #region Progress Load Status
        /// <summary>
        /// Runs a fixed sequence of checks, each able to disable ribbon buttons; none of them
        /// enables Save again, so a lock from any earlier check survives all later ones.
        /// </summary>
        private void ObjProgLoad_OnProgressComplated(object sender, EventArgs e)
        {
            // bDocFound is true only when right code 7 is held; every print-button change further
            // down is gated on it.
            bool bDocFound = false;
            // Set by each block that locks saving; several later blocks test it so the first lock
            // keeps its status message and is not reported twice.
            bool bDisableButtonStatus = false;
            // Where plus ToArray serves as a membership test: a non-zero length means the code
            // occurs in m_arrSecurityRights, and duplicates only raise the count.
            int[] arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 7));
            if (arrItemEdit.Length != 0)// Viewing item rights.
                bDocFound = true;

            #region Disable Buttons

            // The block below applies only to an existing document opened for editing; a new entry
            // skips straight to the print and edit-restriction checks.
            if (m_objTrans.Header.Flags.Editing)
            {
                // arrAuthorize holds right 14 here and is read by the entered-by check, then
                // reused for right 20.
                int[] arrAuthorize = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 14));
                arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 3));
                // arrItemEdit now holds the right 3 result, and the message choice in the lock
                // branch below reads it again.
                bool bApproveDoc = arrItemEdit.Length != 0;
                if (!bApproveDoc)
                {
                    // A suspended document still counts as approvable without right 3 when right
                    // 332 is held.
                    if (m_objTrans.Header.Flags.Suspended && Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 332)).Length != 0)
                        bApproveDoc = true;
                }
                #region Print Status Check for SAU Country
                // Applies only for country code "SAU" and the four voucher groups whose high byte
                // matches; for example type 0x0D05 & 0xFF00 gives 0x0D00 and qualifies.
                if (GlobalPref.Country == "SAU")
                {
                    if ((m_iVoucherType & 0xFF00) == 0x0D00 || (m_iVoucherType & 0xFF00) == 0x0700 || (m_iVoucherType & 0xFF00) == 0x0F00 || (m_iVoucherType & 0xFF00) == 0x1000)
                    {
                        // Needs at least one print and a non-empty header field list; the QR lock
                        // then depends on a field named "qrcode", matched case-insensitively
                        // through ToLower.
                        if (m_objTrans.Header.PrintCount > 0 && m_lstHeaderFields.Count > 0)
                        {
                            var isQrAvailable = false;
                            for (var i = 0; i < m_lstHeaderFields.Count; i++)
                            {
                                if (m_lstHeaderFields[i].FieldName.ToLower() == "qrcode")
                                {
                                    isQrAvailable = true;
                                    break;
                                }
                            }

                            if (isQrAvailable)
                            {
                                rbnTrans.DisableButton("btn_Save");
                                rbnTrans.DisableButton("btn_SaveVersion");
                                rbnTrans.DisableButton("btn_Suspend");
                                rbnTrans.DisableButton("btn_Delete");
                                bDisableButtonStatus = true;
                                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgSauPrintedCantModify"), GlobalPref.GetResourceValueResx("msgSauPrintedCantModify"));
                            }
                        }
                    }
                }
                #endregion
                // Disable save and suspend for PO or a Suspended document.
                if (!bApproveDoc || m_objTrans.Header.Flags.CantEdit || Common.FConvert.IsItWMSConfirm( m_iVoucherType))
                {
                    // For WMS confirmation types Save stays enabled only when the high byte is
                    // 0x2C; every other case in this branch disables it, while SaveVersion and
                    // Suspend are always disabled.
                    if (!Common.FConvert.IsItWMSConfirm(m_iVoucherType))
                        rbnTrans.DisableButton("btn_Save");
                    else if ((m_iVoucherType & 0xFF00) != 0x2C00) 
                        rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                    rbnTrans.DisableButton("btn_Suspend");
                    bDisableButtonStatus = true;
                    // Message order: high bytes 0x13 and 0x12 first, then a missing right 3,
                    // otherwise confirmation or synced text.
                    if ((m_iVoucherType & 0xFF00) == 0x1300 || (m_iVoucherType & 0xFF00) == 0x1200)
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), GlobalPref.GetResourceValueResx("msgConvertedFromPDC"));
                    else if (arrItemEdit.Length == 0)
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), "You do not have editing rights.");
                    else GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), Common.FConvert.IsItWMSConfirm(m_iVoucherType) ? "Confirmation documents cannot be edited." : GlobalPref.GetResourceValueResx("msgSyncedCannotEdit"));
                }
                // Set marking the pdc.
                if ((m_iVoucherType & 0xFF00) == 0x1C00 || (m_iVoucherType & 0xFF00) == 0x1700)
                {
                    // The converted lock fires only if nothing earlier locked the document and the
                    // header says it came from a PDC.
                    if (!bDisableButtonStatus && m_objTrans.Header.Flags.FromPDC)
                    {
                        rbnTrans.DisableButton("btn_Save");
                        rbnTrans.DisableButton("btn_SaveVersion");
                        rbnTrans.DisableButton("btn_Suspend");
                        rbnTrans.DisableButton("btn_Delete");
                        bDisableButtonStatus = true;
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), "This document has been already converted.");
                    }
                    // Only the first body row's PDC flag decides whether Mark Convert is disabled,
                    // independent of any lock above.
                    if (m_objTrans.BodyData[0].Flags.PDC)
                        rbnTrans.DisableButton("btn_MarkConvert");
                }

                // These two flags lock without checking bDisableButtonStatus, so their message can
                // replace an earlier one; AlreadyLoaded also shows a warning box, WMSAllocated
                // only a status message.
                if (m_objTrans.Header.Flags.AlreadyLoaded || m_objTrans.Header.Flags.WMSAllocated)
                {
                    if (m_objTrans.Header.Flags.AlreadyLoaded)
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAlreadyLoaded"), GlobalPref.GetResourceValueResx("Focus9"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                    rbnTrans.DisableButton("btn_Suspend");
                    rbnTrans.DisableButton("btn_Delete");
                    bDisableButtonStatus = true;
                    if (m_objTrans.Header.Flags.WMSAllocated)
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), "Allocation has been made for this document.");
                }

                // Poor authorizers cannot edit stuff from higher ups.
                if (!bDisableButtonStatus && m_objTrans.Header.Flags.AuthByHigherUps)
                {
                    // Right 17 exempts the user from this lock on documents authorized at a higher
                    // level.
                    arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 17));
                    if (arrItemEdit.Length == 0)
                    {
                        rbnTrans.DisableButton("btn_Save");
                        rbnTrans.DisableButton("btn_SaveVersion");
                        rbnTrans.DisableButton("btn_Suspend");
                        rbnTrans.DisableButton("btn_Delete");
                        bDisableButtonStatus = true;
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), GlobalPref.GetResourceValueResx("msgAuthHighUps"));
                    }
                }

                // Disabled whenever a cheque return is already flagged, whatever other locks
                // apply.
                if (m_objTrans.Header.Flags.ChequeReturn)
                    rbnTrans.DisableButton("btn_Raise_Chq_Ret");

                // Reconcilation.
                if ((m_iVoucherType & 0xFF00) == 0x1300 || ((m_iVoucherType & 0xFF00) == 0x1200))
                {
                    // Locks only when at least one body row carries the BRS flag and right 16 is
                    // missing.
                    if (!bDisableButtonStatus)
                    {
                        arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 16));
                        if (Enumerable.ToArray(Enumerable.Where(m_objTrans.BodyData, p => p.Flags.BRS)).Length != 0 && arrItemEdit.Length == 0)
                        {
                            rbnTrans.DisableButton("btn_Save");
                            rbnTrans.DisableButton("btn_SaveVersion");
                            rbnTrans.DisableButton("btn_Suspend");
                            bDisableButtonStatus = true;
                            GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), GlobalPref.GetResourceValueResx("msgReconciledDoc"));
                        }
                    }
                }
                if ((m_iVoucherType & 0xFF00) == 0x0E00)
                {
                    // High byte 0x0E plus ForexFlux on the first body row locks saving, but not
                    // Delete.
                    if (!bDisableButtonStatus && m_objTrans.BodyData[0].Flags.ForexFlux)
                    {
                        rbnTrans.DisableButton("btn_Save");
                        rbnTrans.DisableButton("btn_SaveVersion");
                        rbnTrans.DisableButton("btn_Suspend");
                        bDisableButtonStatus = true;
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.none, GlobalPref.GetResourceValueResx("msgDocCantModified"), GlobalPref.GetResourceValueResx("msgForexDoc"));
                    }
                }

                // Can't edit this guy.
                if (m_objTrans.Header.EnteredBy != GlobalPref.iUserId && arrAuthorize.Length == 0)
                {
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                    rbnTrans.DisableButton("btn_Suspend");
                    bDisableButtonStatus = true;
                }

                // Re-printed documents cant be edited.
                arrAuthorize = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 20));
                // Printed documents stay editable only for holders of right 20, and only if no
                // earlier lock applied.
                if (m_objTrans.Header.PrintCount > 0 && arrAuthorize.Length == 0 && !bDisableButtonStatus)
                {
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                    rbnTrans.DisableButton("btn_Suspend");
                    bDisableButtonStatus = true;
                }
                // With NoEditing set, Suspend and Delete are always disabled; Save and SaveVersion
                // are disabled only when no earlier lock already did it.
                if (m_objVoucherSettings.Misc.NoEditing)
                {
                    if (!bDisableButtonStatus)
                    {
                        rbnTrans.DisableButton("btn_Save");
                        rbnTrans.DisableButton("btn_SaveVersion");
                    }
                    rbnTrans.DisableButton("btn_Suspend");
                    rbnTrans.DisableButton("btn_Delete");
                }
            }
            // Runs for new and edited documents alike; an empty or null body array skips the
            // ForexFlux check.
            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length != 0)
            {
                if (m_objTrans.BodyData[0].Flags.ForexFlux)
                {
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                    rbnTrans.DisableButton("btn_Suspend");
                }
            }
            // Print chain: suspended turns Print off; unapproved needs right 10; approved and
            // printed needs right 8; approved but never printed leaves Print untouched. Each
            // change needs bDocFound.
            if (m_objTrans.Header.Flags.Suspended)
            {
                if (bDocFound)
                    rbnTrans.DisableButton("btn_Print");
            }
            else if (!m_objTrans.Header.Flags.Approved)
            {
                if (bDocFound)
                {
                    arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 10));
                    if (arrItemEdit.Length != 0)
                        rbnTrans.EnableButton("btn_Print");
                    else
                        rbnTrans.DisableButton("btn_Print");
                }
            }
            else if (m_objTrans.Header.PrintCount > 0)
            {
                if (bDocFound)
                {
                    arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 8));
                    if (arrItemEdit.Length != 0)
                        rbnTrans.EnableButton("btn_Print");
                    else
                        rbnTrans.DisableButton("btn_Print");
                }

                // Re-printed documents cant be edited.
                arrItemEdit = Enumerable.ToArray(Enumerable.Where(m_arrSecurityRights, p => p == 20));
                // Repeats the reprint lock for this branch; on an edited document the earlier
                // check has usually set bDisableButtonStatus already.
                if (arrItemEdit.Length == 0 && !bDisableButtonStatus && m_objTrans.Header.PrintCount > 0)
                {
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                }
            }

            #endregion

            #region Edit Restrictions

            // Check if can enter and edit other users documents, later than usual and later than usual and specific type of documents.
            if (GlobalPref.iUserId != 1 && !m_objTrans.Header.Flags.Editing)
            {
                // Wraps the integer header date in a Common.Date for the current calendar type so
                // month, year and day can be compared.
                Common.Date dtmTrans = new Common.Date(m_objTrans.Header.Date, GlobalPref.CalType);
                Security.TransactionRights objTransRights = (Security.TransactionRights)Application.Current.Properties["TransRights"];

                // Day-of-month cutoff: with a cutoff of 5 and today in March, a document dated 10
                // February passes the month test and 10 > 5 disables Save; one dated 3 February
                // keeps it.
                if (objTransRights.CantEditAfterDaysOfMon > 0 && m_objTrans.Header.Date < (int)(new Common.Date().GetToday(GlobalPref.CalType)))
                {
                    if (dtmTrans.Month < (new Common.Date().GetToday(GlobalPref.CalType)).Month || dtmTrans.Year < (new Common.Date().GetToday(GlobalPref.CalType)).Year)
                    {
                        if (dtmTrans.Day > objTransRights.CantEditAfterDaysOfMon)
                        {
                            rbnTrans.DisableButton("btn_Save");
                            rbnTrans.DisableButton("btn_SaveVersion");
                        }
                    }
                }

                // Check to disable the save button only.
                if (objTransRights.CantEditAfter > 0 && (new Common.Date().GetToday(GlobalPref.CalType) - dtmTrans) > objTransRights.CantEditAfter)
                {
                    rbnTrans.DisableButton("btn_Save");
                    rbnTrans.DisableButton("btn_SaveVersion");
                }
            }

            #endregion

            // Cancelled documents on a new entry cannot be saved, suspended or printed.
            if (!m_objTrans.Header.Flags.Editing && m_objTrans.Header.Flags.Cancelled)
            {
                rbnTrans.DisableButton("btn_Save");
                rbnTrans.DisableButton("btn_SaveVersion");
                rbnTrans.DisableButton("btn_Suspend");
                rbnTrans.DisableButton("btn_Print");
            }
            // In view mode with authorize-only set, almost every action that changes, copies or
            // prints the document is turned off.
            if (m_bView && m_bAuthOnly)
            {
                rbnTrans.DisableButton("btn_Save");
                rbnTrans.DisableButton("btn_SaveVersion");
                rbnTrans.DisableButton("btn_Suspend");
                rbnTrans.DisableButton("btn_Print");
                rbnTrans.DisableButton("btn_Delete");
                rbnTrans.DisableButton("btn_SuspendSave");
                rbnTrans.DisableButton("btn_Paste_from_clipboard");
                rbnTrans.DisableButton("btn_Raise_Chq_Ret");
                rbnTrans.DisableButton("btn_Copydocument");
                rbnTrans.DisableButton("btn_Raise_Chq_Ret");
                rbnTrans.DisableButton("btn_AddToStock");
                rbnTrans.DisableButton("btn_ReverseJV");
            }
            // Runs after the print chain, so CantPrint overrides an earlier EnableButton on Print.
            if (bDocFound && m_objTrans.Header.Flags.CantPrint)
                rbnTrans.DisableButton("btn_Print");

            // The last argument is false for transfer voucher types, so summary information
            // differs for them.
            SetSummaryInfo(0, -1, !Common.FConvert.IsItTransfer(m_iVoucherType));
            grdBody.RefreshTotals();
            // Dirty flags are cleared only after loading, so filling the grid does not count as a
            // user change.
            m_bDirty = false;
            m_bBodyDirty = false;
            // Only rules flagged both Load and IsRuleActive run once here; no rules or no active
            // ones skips ApplyRule.
            if (m_objVoucherSettings.ArrVoucherRules != null && m_objVoucherSettings.ArrVoucherRules.Length != 0)
            {
                Masters.Rules[] Rules = Enumerable.ToArray(Enumerable.Where(m_objVoucherSettings.ArrVoucherRules, p => p.Load && p.IsRuleActive));
                if (Rules.Length != 0)
                    ApplyRule(Rules, "", false, true, 0, false);
            }
        }
        #endregion

        #region Progress work
        /// <summary>
        /// Async void handler: it awaits DisplayBodyData with the whole body array from index 0,
        /// the inward flag and the LoadTransaction caller kind, with no link field.
        /// </summary>
        private async void ObjProgLoad_OnProgressWork(object sender, EventArgs e)
        {
            await DisplayBodyData(m_objTrans.BodyData, 0, m_bInwardsDoc, CallingDisplayFrom.LoadTransaction, LinkField.NA, 0);
        }
        #endregion
    }

}
