/*
 * Checks a transaction entered in the window before it is saved, returning false with a message
 * box, a status-bar warning or marked grid rows when something blocks saving, and true otherwise.
 * The checks run in a fixed order: open bill pop-ups, document date limits, negative quantities,
 * the user's date rights, header and footer field rules, bill-wise adjustments, a per-row pass
 * over the body, the debit/credit balance and finally the voucher restrict formula. During the
 * per-row pass m_objTrans.BodyData is narrowed to normal rows, and it is put back from a saved
 * copy before any later return. Per-row problems are gathered into two index lists so that every
 * offending row is marked at once, with one summary message for missing data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using _IdNamePair = Focus.Common.DataStructs.IdNamePair;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using TLPref = Focus.TranSettings.DataStructs.Preference;
using VTTYPE = Focus.Common.DataStructs.VTTYPE;
namespace Focus.Transactions.UI
{
    public partial class wndTransactions
    {
        /// <summary>
        /// Returns true when the transaction may be saved. Each check before the per-row pass shows
        /// its own message and returns at once. Problems in the row pass are only collected, and
        /// they are acted on after the pass ends. Some checks write back: a blank numeric header
        /// control is set to "0", and a due date earlier than the document date may be replaced.
        /// </summary>
        private bool ValidateData()
        {
            // lstErrorRows holds rows with missing mandatory data, and these rows drive the final
            // message that lists column names. lstErrorHIndices holds rows whose problem has
            // already been reported in its own message box, so those rows are only marked.
            // lstErrCols collects the column headers named in the final message.
            int i; bool bErr; List<int> lstErrorRows = new List<int>();
            List<int> lstErrorHIndices = new List<int>();
            bool bBinsNotGiven; List<string> lstErrCols = new List<string>();
            decimal dMax, dMin; string sText;
            string sFormula;
            List<int> lstMandatoryMasters;
            List<TransBody> lTransBody;
            // Clears marks left by an earlier run so that only rows failing this pass end up
            // highlighted.
            grdBody.ClearMarkings(null);
            _IdNamePair[] idNamePairs;

            // Any entry in m_lstOpenBillPop blocks saving outright, and the listed rows are marked
            // so the user can find them.
            if (m_lstOpenBillPop.Count > 0)
            { FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAdjustBillsError"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop); grdBody.MarkRows(m_lstOpenBillPop.ToArray()); return false; }

            // Masking with 0xFF00 keeps bits 8 to 15 of the voucher type and drops the low byte,
            // so 0x1234 becomes 0x1200. Every class comparison below uses this value rather than
            // m_iVoucherType itself.
            VTTYPE voucherClass = (VTTYPE)(m_iVoucherType & 0xFF00);

            // A document date before the accounting date is rejected for every class except the
            // two excluded here. A closing date of zero or less means there is no upper limit;
            // otherwise any date after it is rejected.
            if ((dtDate.Date < GlobalPref.iAccoutingDate) && (int)voucherClass != 512 && (int)voucherClass != 256)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDateLessAccDate"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
            else if ((GlobalPref.iClosingDate > 0) && (dtDate.Date > GlobalPref.iClosingDate))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDateBeyondFiscal"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            // lstErrCols is recreated here, so it starts empty before the row checks fill it.
            lstErrCols = new List<string>();
            int j;
            // This runs only when the voucher settings refuse negative quantities and a quantity
            // column exists. It reads the grid text, not the body data.
            if (m_objVoucherSettings.Inventory.DoNotAcceptNegQty && m_iQtyCol > 0)
            {
                // The loop stops before the index returned by GetLastEditRowIndex, so that row is
                // not checked: an index of 3 checks rows 0, 1 and 2. A cell value below zero puts
                // its row in the error list.
                for (i = grdBody.GetLastEditRowIndex(), j = 0; j < i; j++)
                {
                    if (Convert.ToDecimal(grdBody.GetText(j, (int)m_iQtyCol)) < 0)
                        lstErrorRows.Add(j);
                }
                // Negative rows are marked and reported together, and then validation stops.
                if (lstErrorRows.Count > 0)
                {
                    grdBody.MarkRows(lstErrorRows.ToArray());
                    FControls.FMessageBox.Show("Quantity cannot be negative.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }   
            }
            // The date rights come from the application-wide TransRights property. They are
            // checked for every user except user id 1.
            if (GlobalPref.iUserId != 1)
            {
                var transRights = (TransactionRights)Application.Current.Properties["TransRights"];
                var currentDate = new Date(m_objTrans.Header.Date, GlobalPref.CalType);
                // When the rights forbid future entries, a header date later than today is
                // refused. The comparison uses the integer form of both dates.
                if (transRights.CantAddFutureTransactions && (m_objTrans.Header.Date > (int)new Date().GetToday(GlobalPref.CalType)))
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoRightsFutureDate"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }
                else if (transRights.CannotAddPrevEntries > 0 && (m_objTrans.Header.Date < (int)new Date().GetToday(GlobalPref.CalType)))
                {
                    // Only a date in an earlier month or an earlier year than today is tested
                    // here, and it is refused when its day of month is greater than
                    // CannotAddPrevEntries. With today in March and a limit of 10, a document
                    // dated 20 February is refused and one dated 5 February passes. A date earlier
                    // in the current month always passes this test.
                    if (currentDate.Month < new Date().GetToday(GlobalPref.CalType).Month || currentDate.Year < new Date().GetToday(GlobalPref.CalType).Year)
                    {
                        if (currentDate.Day > transRights.CannotAddPrevEntries)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoRightsBackDate"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            return false;
                        }
                    }
                }
                // This applies only to new documents, not to ones being edited. When the header
                // date is before today and subtracting the two Date values gives more than
                // CantAddAfter, the entry is refused: with a limit of 3, a difference of 5 is
                // refused and a difference of 2 passes.
                if (!m_objTrans.Header.Flags.Editing && transRights.CantAddAfter > 0 && currentDate < new Date().GetToday(GlobalPref.CalType))
                    if (new Date().GetToday(GlobalPref.CalType) - currentDate > transRights.CantAddAfter)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoRightsBackDate"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        return false;
                    }
            }
            // Header fields are checked in list order, and the first field that fails stops
            // validation with its own message.
            for (i = 0; i < m_lstHeaderFields.Count; i++)
            {
                if (!string.IsNullOrEmpty(m_lstHeaderFields[i].RestrictFormula))
                {
                    // A formula without '?' is wrapped as a ternary so that any condition yields 1
                    // or 0; "Amt>500" becomes "Amt>500?1:0". A result above zero means the
                    // restriction applies, and the field's RestrictMessage is shown. Row 0 is
                    // passed because header fields are not tied to a body row.
                    sFormula = m_lstHeaderFields[i].RestrictFormula.Trim();
                    if (!sFormula.Contains('?'))
                        sFormula = string.Format("{0}?1:0", sFormula);
                    if (EvaluateBodyFormula(sFormula, 0) > 0)
                    {
                        FMessageBox.Show(m_lstHeaderFields[i].RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        return false;
                    }
                }
                // Range checks apply only to header fields whose DataTypeId is one of these four
                // values.
                if ((m_lstHeaderFields[i].DataTypeId == 13) ||
                    (m_lstHeaderFields[i].DataTypeId == 6) ||
                    (m_lstHeaderFields[i].DataTypeId == 1) ||
                    (m_lstHeaderFields[i].DataTypeId == 15))
                {
                    // dMax is loaded from MinimumValue and dMin from MaximumValue. In the tests
                    // below, dMax therefore acts as the lower bound and dMin as the upper bound,
                    // and a bound of zero means no bound.
                    dMax = (decimal)m_lstHeaderFields[i].MinimumValue;
                    dMin = (decimal)m_lstHeaderFields[i].MaximumValue;
                    sText = string.Empty;
                    // The control is cast according to FieldBehaviour. A blank control is written
                    // back as "0" so that its text parses, which means an empty field is compared
                    // as zero.
                    if (m_lstHeaderFields[i].FieldBehaviour == 1)
                    {
                        if(((FPasswordBox)m_lstHeaderFields[i].Control).Text.Trim() == string.Empty)
                            ((FPasswordBox)m_lstHeaderFields[i].Control).Text = "0";
                        sText = ((FPasswordBox)m_lstHeaderFields[i].Control).Text.Trim();
                    }
                    else if (m_lstHeaderFields[i].FieldBehaviour == 2)
                    {
                        if(((FOptionControl)m_lstHeaderFields[i].Control).Text.Trim() == string.Empty)
                            ((FOptionControl)m_lstHeaderFields[i].Control).Text = "0";
                        sText = ((FOptionControl)m_lstHeaderFields[i].Control).Text.Trim();
                    }
                    else
                    {
                        if(((System.Windows.Controls.TextBox)(FTextBox)m_lstHeaderFields[i].Control).Text.Trim() == string.Empty)
                            ((System.Windows.Controls.TextBox)(FTextBox)m_lstHeaderFields[i].Control).Text = "0";
                        // On this path the blank check writes Text but the value is read from
                        // FText.
                        sText = ((FTextBox)m_lstHeaderFields[i].Control).FText.Trim();
                    }
                    // With MinimumValue 10 and MaximumValue 100, a value of 5 fails here and a
                    // value of 150 fails in the next block. A blank field also fails here, because
                    // it was turned into "0".
                    if (dMax != 0)
                    {
                        if (Convert.ToDecimal(sText) < dMax)
                        {
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeLessThan"), m_lstHeaderFields[i].FieldName, dMax));
                            return false;
                        }
                    }
                    if (dMin != 0)
                    {
                        if (Convert.ToDecimal(sText) > dMin)
                        {
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeMoreThan"), m_lstHeaderFields[i].FieldName, dMin));
                            return false;
                        }
                    }
                }
            }
            // Footer values are read from m_objTrans.Footer by the same position i, so
            // m_lstFooterFields and the footer array must line up index for index.
            for (i = 0; i < m_lstFooterFields.Count; i++)
            {
                // For a mandatory footer field, an input of zero counts as not given. Minimum and
                // maximum are checked only for mandatory fields, and each is skipped when it is
                // set to zero.
                if (m_lstFooterFields[i].Mandatory)
                {
                    if (((ScreenData)m_objTrans.Footer[i]).Input == 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgProvideMandatoryFooter"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        return false;
                    }
                    if (m_lstFooterFields[i].MinimumValue != 0)
                    {
                        if (((ScreenData)m_objTrans.Footer[i]).Input < Convert.ToDecimal(m_lstFooterFields[i].MinimumValue))
                        {
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeLessThan"), m_lstFooterFields[i].FieldName, m_lstFooterFields[i].MinimumValue), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            return false;
                        }
                    }
                    if (m_lstFooterFields[i].MaximumValue != 0)
                    {
                        if (((ScreenData)m_objTrans.Footer[i]).Input > Convert.ToDecimal(m_lstFooterFields[i].MaximumValue))
                        {
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeMoreThan"), m_lstFooterFields[i].FieldName, m_lstFooterFields[i].MaximumValue), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                            return false;
                        }
                    }
                }
                // The restrict formula is evaluated for every footer field, mandatory or not,
                // after the mandatory checks.
                var sRestrictFormula = m_lstFooterFields[i].RestrictFormula;
                if (!string.IsNullOrEmpty(sRestrictFormula))
                {
                    // If the formula returns only a number, turn it into a condition
                    var sTempRestrictFormula = sRestrictFormula;
                    if(!sTempRestrictFormula.Contains('?'))
                        sTempRestrictFormula = string.Format("{0}?1:0", sTempRestrictFormula);

                    if (EvaluateBodyFormula(sTempRestrictFormula, 0) > 0)
                    {
                        FMessageBox.Show(m_lstFooterFields[i].RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        return false;
                    }
                }
            }
            // With no body rows, the status bar shows a warning instead of a message box.
            if (m_objTrans.BodyData == null || m_objTrans.BodyData.Length == 0)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("ProvideData"), GlobalPref.GetResourceValueResx("AtleastOneRow")); 
                return false;
            }
            // The two discount master types from the general preferences start the list; a
            // preference value of zero adds a zero entry.
            lstMandatoryMasters = new List<int>();
            lstMandatoryMasters.Add(TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.General, GeneralPreferences.DiscountMasterType1));
            lstMandatoryMasters.Add(TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.General, GeneralPreferences.DiscountMasterType2));

            VWVoucherMasters[] vwVoucherMasters;
            // Voucher masters flagged IsMandatorySelection add their master types to the same
            // list. The row pass uses this list only to decide whether any non-zero mandatory
            // master exists.
            if (m_objVoucherSettings.Documents.VoucherMasters != null && m_objVoucherSettings.Documents.VoucherMasters.Length > 0)
            {
                vwVoucherMasters = m_objVoucherSettings.Documents.VoucherMasters.Where(p => p.IsMandatorySelection).ToArray();
                if (vwVoucherMasters.Length > 0)
                {
                    for (int m = 0; m < vwVoucherMasters.Length; m++)
                        lstMandatoryMasters.Add(vwVoucherMasters[m].MasterType);
                }
            }

            // lTransBody keeps the full body, bill-wise rows included. The row pass narrows
            // BodyData to normal rows, and this copy is what restores it.
            lTransBody = new List<TransBody>();
            lTransBody.AddRange(m_objTrans.BodyData);
            // Bill-wise adjustments are checked only when a bill-wise column exists. i walks every
            // body row, while iRow counts only normal rows. m_lstBillwiseData entries are matched
            // by iRow, but m_lstBookTypes and m_lstCodeTypes are indexed by i.
            if (m_iBillwiseCol > 0)
            {
                int iRow = -1;

                for (i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    bErr = false;
                    if (m_objTrans.BodyData[i].RowType == _RowType.Normal)
                    {
                        ++iRow;
                        // Only rows whose book or code account is a customer, vendor or employee
                        // need bill adjustments.
                        if (m_lstBookTypes[i] == AccountTypes.Customer || m_lstBookTypes[i] == AccountTypes.Vendor || m_lstBookTypes[i] == AccountTypes.Employee
                         || m_lstCodeTypes[i] == AccountTypes.Customer || m_lstCodeTypes[i] == AccountTypes.Vendor || m_lstCodeTypes[i] == AccountTypes.Employee)
                        {
                            // A party row with no bill-wise entry shows a message and is flagged.
                            // The message box appears once for each such row.
                            if (m_lstBillwiseData.Where(p => p.ID == iRow).ToArray().Length == 0)
                            {
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAdjustBills"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                bErr = true;
                            }
                            else
                            {
                                decimal dAdjAmt = 0;
                                // For the listed voucher classes, the expected total starts with
                                // the row's OrigAmount and adds the absolute value of every later
                                // bill-wise row attached to it (MainBodyId equal to i) for the
                                // same party. Other classes use only the absolute value of the
                                // row's first original amount.
                                if ((int)voucherClass == 4864 || (int)voucherClass == 4608 || (int)voucherClass == 5120 ||
                                    (int)voucherClass == 7168 || (int)voucherClass == 5888 || (int)voucherClass == 8704 || (int)voucherClass == 3840 ||
                                    (int)voucherClass == 4096)
                                {
                                    dAdjAmt = m_objTrans.BodyData[i].OrigAmount;

                                    // When the code account is the party, attached rows are
                                    // matched on Code and summed from OriginalAmounts[0]. When the
                                    // book account is the party instead, they are matched on Book
                                    // and summed from OriginalAmounts[1].
                                    if (m_lstCodeTypes[i] == AccountTypes.Customer || m_lstCodeTypes[i] == AccountTypes.Vendor || m_lstCodeTypes[i] == AccountTypes.Employee)
                                    {
                                        for (int r = i + 1; r < lTransBody.Count; r++)
                                        {
                                            if (lTransBody[r].RowType == _RowType.BillWise && lTransBody[r].MainBodyId == i && lTransBody[r].Code == lTransBody[i].Code)
                                                dAdjAmt += Math.Abs(lTransBody[r].OriginalAmounts[0]);
                                        }
                                    }
                                    else if (m_lstBookTypes[i] == AccountTypes.Customer || m_lstBookTypes[i] == AccountTypes.Vendor || m_lstBookTypes[i] == AccountTypes.Employee)
                                    {
                                        for (int p = i + 1; p < lTransBody.Count; p++)
                                        {
                                            if (lTransBody[p].RowType == _RowType.BillWise && lTransBody[p].MainBodyId == i && lTransBody[p].Book == lTransBody[i].Book)
                                                dAdjAmt += Math.Abs(lTransBody[p].OriginalAmounts[1]);
                                            // sum of all adjustments for same party
                                        }
                                    }
                                }
                                else
                                    dAdjAmt = Math.Abs(m_objTrans.BodyData[i].OriginalAmounts[0]);

                                idNamePairs = m_lstBillwiseData.Where(p => p.ID == iRow).ToArray();
                                if (idNamePairs.Length > 0)
                                {
                                    // The adjusted amount is stored as text in Name, and both
                                    // sides are compared as absolute values. With an OrigAmount of
                                    // 100 and attached rows of 30 and -20 the total is 150, so a
                                    // stored "150" or "-150" passes and "140" fails.
                                    if (Math.Abs(Convert.ToDecimal(idNamePairs[0].Name)) != Math.Abs(dAdjAmt))
                                    {
                                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgAdjAmtNotMatching"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                        bErr = true;
                                    }
                                }
                            }
                        }
                        // Bill-wise failures go to lstErrorHIndices, so their rows are marked at
                        // the end without being added to the mandatory-data message; their own
                        // message has already been shown.
                        if (bErr)
                            lstErrorHIndices.Add(i);
                    }
                }
            }
            // From here until the restore, BodyData holds only normal rows, so i in the row pass
            // is a position among normal rows. That position is what the lookup lists below match
            // against their ID and what is passed to the grid. Any return before the restore must
            // first put lTransBody back, as the two returns below do.
            m_objTrans.BodyData = lTransBody.Where(p => p.RowType == _RowType.Normal).ToArray();

            for (i = 0; i < m_objTrans.BodyData.Length; i++)
            {
                if (m_objTrans.BodyData[i].RowType == _RowType.Normal)
                {
                    bErr = false;
                    // bErr records missing mandatory data for this row and sends the row to
                    // lstErrorRows. bSkipDateValidations records that a message box has already
                    // been shown for the row and sends it to lstErrorHIndices.
                    bool bSkipDateValidations = false;
                    if (m_objTrans.BodyData[i].Tags != null)
                    {
                        // When at least one non-zero mandatory master type exists, any tag on the
                        // row with a value of zero or less flags the row. No column name is added
                        // in this case.
                        for (j = 0; j < m_objTrans.BodyData[i].Tags.Length; j++)
                        {
                            if (lstMandatoryMasters.Where(p => p != 0).ToArray().Length > 0 && (int)m_objTrans.BodyData[i].Tags[j].Tag <= 0)
                            {
                                bErr = true;
                                break;
                            }
                        }
                    }
                    // A due date earlier than the document date is an error only when a due date
                    // can be edited, through a body column or a header field. Otherwise it is
                    // silently set to the document date: with a header date of 15 and a due date
                    // of 10, the due date becomes 15.
                    if (m_objTrans.BodyData[i].DueDate < m_objTrans.Header.Date)
                    {
                        if (m_iDueDateCol > 0 || m_iHeaderDueDateIndex >= 0)
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDueDtCantLessDocDt"), "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            // BodyData is restored from the full copy before returning, because at
                            // this point it holds only normal rows.
                            m_objTrans.BodyData = lTransBody.ToArray();
                            return false;
                        }
                        else
                            m_objTrans.BodyData[i].DueDate = m_objTrans.Header.Date;
                    }
                    // Production vouchers, except the four listed types, need a non-zero
                    // production size when m_dMaxIssueRct is positive. The test sits inside the
                    // row loop but fails on the first row.
                    if (FConvert.IsItProduction(m_iVoucherType) && m_iVoucherType != 1056 && m_iVoucherType != 1057 && m_iVoucherType != 1058 && m_iVoucherType != 1059 && m_objTrans.Header.ProductionSize == 0)
                        if (m_dMaxIssueRct > 0)
                        {
                            FMessageBox.Show("Production size cannot be zero.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            m_objTrans.BodyData = lTransBody.ToArray();
                            return false;
                        }
                    // When both skid and bin columns exist, a row whose first bin entry has a skid
                    // id of zero is flagged unless the preference for generating skids manually is
                    // set. Each column header is added to lstErrCols only once, and the same
                    // pattern is used for the other columns below.
                    if (m_iSkidCol > 0 && m_iBinsCol > 0)
                    {
                        if (m_objTrans.BodyData[i].Sales.BinsData != null && m_objTrans.BodyData[i].Sales.BinsData.Length > 0)
                        {
                            bool bManualSkid = TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.WPMS, WPMSPreferences.GenerateSkidManually) > 0;
                            if (m_objTrans.BodyData[i].Sales.BinsData[0].SkidId == 0 && !bManualSkid)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iSkidCol].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iSkidCol].HeaderText); 
                            }
                        }
                    }
                    // A journal row needs a debit or credit amount
                    if (voucherClass == VTTYPE.Journal && m_objTrans.BodyData[i].OriginalAmounts[0] == 0)
                    {
                        bErr = true;
                        if(!lstErrCols.Contains("Debit/Credit"))
                            lstErrCols.Add("Debit/Credit");
                    }

                    // Batch checks apply when a batch column exists and is visible and
                    // m_bDontCheckBatch is false. m_lstNoBatches entries are matched to the row by
                    // ID, and each entry's Tag is read as a boolean.
                    if (m_iBatchCol > 0 && !m_bDontCheckBatch && ! grdBody.Columns[m_iBatchCol].Hidden)
                    {
                        bool bItemBatch = false;
                        _IdNamePair[] pairs = m_lstNoBatches.Where(p => p.ID == i).ToArray();
                        if (pairs.Length > 0)
                        {
                            // A false Tag means a batch is required, so a missing BatchNo object
                            // or an empty batch number flags the row. A true Tag sets bItemBatch,
                            // which skips the date checks below. A row with no entry gets no batch
                            // requirement but still gets the date checks if it carries a batch.
                            if (!Convert.ToBoolean(pairs[0].Tag))
                            {
                                if (m_objTrans.BodyData[i].Sales.BatchNo == null)
                                {
                                    bErr = true;
                                    if (lstErrCols.Where(p => p == grdBody.Columns[m_iBatchCol].HeaderText).ToList().Count == 0)
                                        lstErrCols.Add(grdBody.Columns[m_iBatchCol].HeaderText); 
                                }
                                else if (string.IsNullOrEmpty(m_objTrans.BodyData[i].Sales.BatchNo.BatchNo))
                                {
                                    bErr = true;
                                    if (lstErrCols.Where(p => p == grdBody.Columns[m_iBatchCol].HeaderText).ToList().Count == 0)
                                        lstErrCols.Add(grdBody.Columns[m_iBatchCol].HeaderText); 
                                }
                            }
                            else
                                bItemBatch = true;
                        }
                        if (m_objTrans.BodyData[i].Sales.BatchNo != null && !bItemBatch)
                        {
                            // A manufacturing date of zero counts as missing unless m_lstNoMfg
                            // exempts the row with a true Tag. A manufacturing date after the
                            // document date is reported at once, except for voucher class 512, and
                            // the row is marked.
                            if (m_iMfgDateCol > 0)
                            {
                                int iMfg = 0;

                                var mfgPair = m_lstNoMfg.Where(p => p.ID == i).ToArray();
                                if (mfgPair.Length > 0 && Convert.ToBoolean(mfgPair[0].Tag))
                                    iMfg = 1;
                                if (m_objTrans.BodyData[i].Sales.BatchNo.MfgDate.Value == 0 && iMfg == 0)
                                {
                                    bErr = true;
                                    if (lstErrCols.Where(p => p == grdBody.Columns[m_iMfgDateCol].HeaderText).ToList().Count == 0)
                                        lstErrCols.Add(grdBody.Columns[m_iMfgDateCol].HeaderText); 
                                }
                                else if ((int)m_objTrans.BodyData[i].Sales.BatchNo.MfgDate > m_objTrans.Header.Date && (int)voucherClass != 512)
                                {
                                    FMessageBox.Show("Manufacturing date cannot be of future date.", GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                    bSkipDateValidations = true;
                                }
                            }
                            if (m_iExpDateCol > 0)
                            {
                                // The expiry exemption starts from the MaterialAutoCreate
                                // preference, so any non-zero value there exempts every row.
                                // Otherwise a true Tag in m_lstNoExpiry exempts the row. A zero
                                // expiry date without an exemption flags the row and names the
                                // column.
                                int iExp = TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.PackMaterial, PackMaterialPreferences.MaterialAutoCreate);
                                var expPair = m_lstNoExpiry.Where(p => p.ID == i).ToArray();
                                if (expPair.Length > 0 && Convert.ToBoolean(expPair[0].Tag))
                                    iExp = 1;
                                if (m_objTrans.BodyData[i].Sales.BatchNo.ExpDate.Value == 0 && iExp == 0)
                                {
                                    bErr = true;
                                    lstErrCols.Add(grdBody.Columns[m_iExpDateCol].HeaderText);
                                }
                                // The expiry comparisons run only if no mandatory error has been
                                // found on this row so far, including errors from earlier checks
                                // such as the skid or batch checks.
                                if (!bErr)
                                {
                                    // Except for class 1792, a non-zero expiry date before the
                                    // document date is reported and the row is marked.
                                    if ((int)voucherClass != 1792)
                                    {
                                        if (m_objTrans.BodyData[i].Sales.BatchNo.ExpDate.Value != 0 && m_objTrans.BodyData[i].Sales.BatchNo.ExpDate.Value < dtDate.Date)
                                        {
                                            bSkipDateValidations = true;

                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgExpDtCantLessDocDt"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                        }
                                    }
                                    // When bit 0 of InventoryFlag is clear, an expiry date earlier
                                    // than the manufacturing date is reported. This test needs a
                                    // manufacturing column and no expiry exemption.
                                    if ((m_objVoucherSettings.Inventory.InventoryFlag & 1ul) == 0)
                                    {
                                        if (m_iMfgDateCol > 0 && iExp == 0 && m_objTrans.BodyData[i].Sales.BatchNo.ExpDate.Value < m_objTrans.BodyData[i].Sales.BatchNo.MfgDate.Value)
                                        {
                                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgExpDtCantLessMfgDt"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                            bSkipDateValidations = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Bin checks run when the bin column is visible. The warehouse exemption is
                    // looked up by row in m_lstNoWHBins when that list is non-empty and its count
                    // is at least i; otherwise m_bNoWHBin alone decides. A true Tag, or a set
                    // flag, turns the bin requirement off.
                    if (m_iBinsCol > 0 && !grdBody.Columns[m_iBinsCol].Hidden)
                    {
                        bBinsNotGiven = false;
                        _IdNamePair[] pairs = m_lstNoBins.Where(p => p.ID == i).ToArray(), whPairs;
                        bool bApplyWHBinCheck = true;
                        if (m_lstNoWHBins.Count > 0 && m_lstNoWHBins.Count >= i)
                        {
                            whPairs = m_lstNoWHBins.Where(p => p.ID == i).ToArray();
                            if(whPairs.Length > 0 && (bool)whPairs[0].Tag)
                                bApplyWHBinCheck = false;
                        }
                        else
                        {
                            if(m_bNoWHBin)
                                bApplyWHBinCheck = false;
                        }
                        if (bApplyWHBinCheck)
                        {
                            // When the check applies and the row's m_lstNoBins entry has a false
                            // Tag, bins are required, and null or empty BinsData flags the row.
                            if (pairs.Length > 0 && !Convert.ToBoolean(pairs[0].Tag))
                            {
                                bBinsNotGiven = true;
                                if (m_objTrans.BodyData[i].Sales.BinsData == null || m_objTrans.BodyData[i].Sales.BinsData.Length == 0)
                                {
                                    bErr = true;
                                    if (lstErrCols.Where(p => p == grdBody.Columns[m_iBinsCol].HeaderText).ToList().Count == 0)
                                        lstErrCols.Add(grdBody.Columns[m_iBinsCol].HeaderText); 
                                }
                            }
                        }
                        // For rows where bins were required, the warehouse entry is looked up
                        // again. The row is flagged when BinsData is null and neither that entry
                        // nor m_bNoWHBin exempts it.
                        if (bBinsNotGiven)
                        {
                            whPairs = m_lstNoWHBins.Where(p => p.ID == i).ToArray();
                            if (whPairs.Length > 0)
                            {
                                if (!Convert.ToBoolean(whPairs[0].Tag) && m_objTrans.BodyData[i].Sales.BinsData == null)
                                {
                                    bErr = true;
                                    if (lstErrCols.Where(p => p == grdBody.Columns[m_iBinsCol].HeaderText).ToList().Count == 0)
                                        lstErrCols.Add(grdBody.Columns[m_iBinsCol].HeaderText);  
                                }
                            }
                            else
                            {
                                if (!m_bNoWHBin)
                                {
                                    if (m_objTrans.BodyData[i].Sales.BinsData == null)
                                    {
                                        bErr = true;
                                        if (lstErrCols.Where(p => p == grdBody.Columns[m_iBinsCol].HeaderText).ToList().Count == 0)
                                            lstErrCols.Add(grdBody.Columns[m_iBinsCol].HeaderText);  
                                    }
                                }
                            }
                        }
                    }
                    // The second bin column uses m_lstNoBins to decide whether bins are required,
                    // with its own warehouse exemptions in m_lstNoWH2Bins and m_bNoWH2Bin. The
                    // requirement is met only by an entry in m_lstBins2 for this row whose Tag
                    // does not equal a boxed int 0.
                    if (m_iBins2Col > 0 && !grdBody.Columns[m_iBins2Col].Hidden)
                    {
                        _IdNamePair[] pairs = m_lstNoBins.Where(p => p.ID == i).ToArray();
                        bool bApplyWHBinCheck = true;
                        if (m_lstNoWH2Bins.Count > 0 && m_lstNoWH2Bins.Count >= i)
                        {
                            var whPairs = m_lstNoWH2Bins.Where(p => p.ID == i).ToArray();
                            if (whPairs.Length > 0 && (bool)whPairs[0].Tag)
                                bApplyWHBinCheck = false;
                        }
                        else
                        {
                            if (m_bNoWH2Bin)
                                bApplyWHBinCheck = false;
                        }
                        if (bApplyWHBinCheck && pairs.Length > 0 && !Convert.ToBoolean(pairs[0].Tag))
                        {
                            if (m_lstBins2.Where(p => p.ID == i && p.Tag.Equals(0) == false).ToArray().Length == 0)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iBins2Col].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iBins2Col].HeaderText);
                            }
                        }
                    }
                    // Each row is compared with every earlier row. Two rows whose first bin
                    // entries share a skid id but differ in bin id trigger a message, so three
                    // rows on one skid in three bins produce the message three times.
                    if (m_iSkidCol > 0 && m_iBinsCol > 0)
                    {
                        for (j = 0; j < i; j++)
                        {
                            if (m_objTrans.BodyData[j].Sales != null && m_objTrans.BodyData[i].Sales != null)
                            {
                                if (m_objTrans.BodyData[j].Sales.BinsData != null && m_objTrans.BodyData[i].Sales.BinsData != null)
                                {
                                    if ((m_objTrans.BodyData[j].Sales.BinsData.Length > 0) && (m_objTrans.BodyData[i].Sales.BinsData.Length > 0))
                                    {
                                        if ((m_objTrans.BodyData[j].Sales.BinsData[0].SkidId == m_objTrans.BodyData[i].Sales.BinsData[0].SkidId) &&
                                            (m_objTrans.BodyData[j].Sales.BinsData[0].BinId != m_objTrans.BodyData[i].Sales.BinsData[0].BinId))
                                        {
                                            bSkipDateValidations = true;
                                            FMessageBox.Show("Same Skid cannot be present in multiple bins.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Stop);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // RMA numbers are required when the row's m_lstNoRma entry has a false Tag,
                    // and null or empty RMANos flags the row.
                    if (m_iRMACol > 0 && !grdBody.Columns[m_iRMACol].Hidden)
                    {
                        _IdNamePair[] pairs = m_lstNoRma.Where(p => p.ID == i).ToArray();
                        if (pairs.Length > 0 && !Convert.ToBoolean(pairs[0].Tag))
                        {
                            if (m_objTrans.BodyData[i].Sales.RMANos == null)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iRMACol].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iRMACol].HeaderText); 
                            }
                            else if (m_objTrans.BodyData[i].Sales.RMANos.Length == 0)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iRMACol].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iRMACol].HeaderText); 
                            }
                            else if (m_objTrans.BodyData[i].Sales.RMANos.Length != (m_iAltQtyCol > 0 && TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.AlternateUnit, AlternateUnitPreferences.AlternateUnitenable) > 0 ? Math.Abs(m_objTrans.BodyData[i].Sales.AlternateQuantity) : Math.Abs(m_objTrans.BodyData[i].Sales.Quantity)))
                            {
                                FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgRMANotEqual"), new object[0]));
                                bSkipDateValidations = true;
                            }
                        }
                    }
                    // Each of these columns that is present needs a positive account, book or item
                    // id, or, for the amount, a non-zero grid value. A failure flags the row
                    // without naming a column.
                    if (m_iCodeCol > 0)
                    {
                        if (m_objTrans.BodyData[i].Code <= 0)
                            bErr = true;
                    }
                    if (m_iBookCol > 0)
                    {
                        if (m_objTrans.BodyData[i].Book <= 0)
                            bErr = true;
                    }
                    if (m_iItemCol > 0)
                    {
                        if (m_objTrans.BodyData[i].Sales.Product <= 0)
                            bErr = true;
                    }
                    if (m_iAmountCol > 0)
                    {
                        if (Convert.ToDecimal(grdBody[i, m_iAmountCol]) == 0)
                            bErr = true;
                    }
                    // For transfer vouchers, rows in the second half reach continue: with 6 rows,
                    // rows 3 to 5 do. continue ends the work on that row, so the later checks and
                    // the recording of the row in the error lists are skipped too.
                    if (m_lstLinkColumns.Count > 0)
                    {
                        if (FConvert.IsItTransfer(m_iVoucherType))
                        {
                            if (i >= m_objTrans.BodyData.Length / 2)
                                continue;
                        }
                        for (j = 0; j < m_lstLinkColumns.Count; j++)
                        {
                            FieldProperties fp = m_lstLinkColumns[j].Tag as FieldProperties;
                            LinkDefinition ld = fp.Tag as LinkDefinition;
                            // Only mandatory link columns are checked, using the grid text; a null
                            // cell counts as empty.
                            if (fp.Mandatory)
                            {
                                object oTemp = grdBody.GetText(i, m_lstLinkColumns[j].ID);
                                string sTemp = oTemp == null ? "" : oTemp.ToString();
                                bool bErr2 = bErr;
                                if (string.IsNullOrEmpty(sTemp))
                                {
                                    // With a single link column, an empty mandatory cell flags the
                                    // row, names the column and ends the link loop.
                                    if (m_lstLinkColumns.Count == 1)
                                    {
                                        bErr = true;
                                        if (lstErrCols.Where(p => p == grdBody.Columns[m_lstLinkColumns[0].ID].HeaderText).ToList().Count == 0)
                                            lstErrCols.Add(grdBody.Columns[m_lstLinkColumns[0].ID].HeaderText);
                                        break;
                                    }
                                    // For an optional link, the row is flagged and the other link
                                    // columns are scanned. The first one holding text clears the
                                    // flag, unless the row was already in error before this column
                                    // (bErr2), in which case the flag stays. No column name is
                                    // added here.
                                    if (ld.IsLinkOptional)
                                    {
                                        bErr = true;
                                        for (int k = 0; k < m_lstLinkColumns.Count; k++)
                                        {
                                            if (k != j)
                                            {
                                                oTemp = grdBody.GetText(i, m_lstLinkColumns[k].ID);
                                                if (!string.IsNullOrEmpty(oTemp == null ? "" : oTemp.ToString()))
                                                {
                                                    if (bErr2)
                                                        break;
                                                    else
                                                    {
                                                        bErr = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty mandatory link that is not optional flags the
                                        // row and names its column, and the loop goes on to the
                                        // remaining link columns.
                                        bErr = true;
                                        if (lstErrCols.Where(p => p == grdBody.Columns[m_lstLinkColumns[j].ID].HeaderText).ToList().Count == 0)
                                            lstErrCols.Add(grdBody.Columns[m_lstLinkColumns[j].ID].HeaderText);
                                    }
                                }
                            }
                        }
                    }
                    // A mandatory quantity of zero, or a mandatory unit of zero or less, flags the
                    // row and names the column.
                    if (m_iQtyCol > 0)
                    {
                        if ((grdBody.Columns[m_iQtyCol].Tag as FieldProperties).Mandatory)
                        {
                            if (m_objTrans.BodyData[i].Sales.Quantity == 0)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iQtyCol].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iQtyCol].HeaderText);
                            }
                        }
                    }
                    if (m_iUnitCol > 0)
                    {
                        if ((grdBody.Columns[m_iUnitCol].Tag as FieldProperties).Mandatory)
                        {
                            if (m_objTrans.BodyData[i].Sales.Unit <= 0)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_iUnitCol].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_iUnitCol].HeaderText);
                            }
                        }
                    }
                    // Screen columns line up by position j with the row's ScreenData array, so the
                    // j-th entry of m_lstScreenColIndex must describe ScreenData[j]. A column is
                    // mandatory if either its FieldProperties or the grid column says so, and an
                    // input of zero then counts as missing.
                    for (j = 0; j < m_lstScreenColIndex.Count; j++)
                    {
                        if ((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).Mandatory || grdBody.Columns[m_lstScreenColIndex[j]].Mandatory)
                        {
                            int iScreenCol = (grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).ColMap;
                            if (m_objTrans.BodyData[i].Sales.ScreenData[j].Input == 0)
                            {
                                bErr = true;
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_lstScreenColIndex[j]].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_lstScreenColIndex[j]].HeaderText); 
                            }
                        }
                        // A value out of range shows a message at once and marks the row, instead
                        // of adding the column name. A bound of zero means no bound.
                        dMin = Convert.ToDecimal((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).MinimumValue);
                        dMax = Convert.ToDecimal((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).MaximumValue);
                        if (dMin != 0 && m_objTrans.BodyData[i].Sales.ScreenData[j].Input < dMin)
                        {
                            FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeLessThan"), grdBody.Columns[m_lstScreenColIndex[j]].HeaderText, dMin));
                            bSkipDateValidations = true;
                        }
                        if (dMax != 0)
                        {
                            if (m_objTrans.BodyData[i].Sales.ScreenData[j].Input > dMax)
                            {
                                FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeMoreThan"), grdBody.Columns[m_lstScreenColIndex[j]].HeaderText, dMax));
                                bSkipDateValidations = true;
                            }
                        }
                        // Each screen column's restrict formula is wrapped in the same way as the
                        // header formulas and evaluated for this row. A hit shows RestrictMessage
                        // and marks the row.
                        string sRestrictFormula = (grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).RestrictFormula;
                        if (!string.IsNullOrEmpty(sRestrictFormula))
                        {
                            string sTempRestrictFormula = sRestrictFormula;
                            if (!sTempRestrictFormula.Contains('?'))
                                sTempRestrictFormula = string.Format("{0}?1:0", sTempRestrictFormula);
                            if (EvaluateBodyFormula(sTempRestrictFormula, i) > 0)
                            {
                                FMessageBox.Show((grdBody.Columns[m_lstScreenColIndex[j]].Tag as FieldProperties).RestrictMessage, GlobalPref.GetResourceValueResx("EntryRestrict"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                bSkipDateValidations = true;
                            }
                        }
                    }
                    // Layout columns are checked from the grid cells. A mandatory cell that is
                    // null counts as missing, and so does a value of zero or less from GetValue
                    // for a master-type column.
                    for (j = 0; j < m_lstLayoutColIndex.Count; j++)
                    {
                        if ((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).Mandatory)
                        {
                            if (grdBody[i, m_lstLayoutColIndex[j]] == null)
                            {
                                if (lstErrCols.Where(p => p == grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText).ToList().Count == 0)
                                    lstErrCols.Add(grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText);  
                                bErr = true;
                            }
                            else
                            {
                                if ((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).MasterTypeId > 0)
                                {
                                    if (grdBody.GetValue(i, m_lstLayoutColIndex[j]) <= 0)
                                    {
                                        if (lstErrCols.Where(p => p == grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText).ToList().Count == 0)
                                            lstErrCols.Add(grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText); 
                                        bErr = true;
                                    }
                                }
                            }
                        }
                        // Only numeric column types get range checks. Convert.ToDecimal turns a
                        // null cell into 0, so an empty cell fails a non-zero lower bound.
                        if (grdBody.Columns[m_lstLayoutColIndex[j]].DataType == ColumnDataType.Integer ||
                            grdBody.Columns[m_lstLayoutColIndex[j]].DataType == ColumnDataType.Numeric ||
                            grdBody.Columns[m_lstLayoutColIndex[j]].DataType == ColumnDataType.Decimal ||
                            grdBody.Columns[m_lstLayoutColIndex[j]].DataType == ColumnDataType.Currency)
                        {
                            dMin = Convert.ToDecimal((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).MinimumValue);
                            dMax = Convert.ToDecimal((grdBody.Columns[m_lstLayoutColIndex[j]].Tag as FieldProperties).MaximumValue);
                            if (dMin != 0 && Convert.ToDecimal(grdBody[i, m_lstLayoutColIndex[j]]) < dMin)
                            {
                                FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeLessThan"), grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText, dMin));
                                bSkipDateValidations = true;
                            }
                            if (dMax != 0 && Convert.ToDecimal(grdBody[i, m_lstLayoutColIndex[j]]) > dMax)
                            {
                                FMessageBox.Show(string.Format(GlobalPref.GetResourceValueResx("msgCantBeMoreThan"), grdBody.Columns[m_lstLayoutColIndex[j]].HeaderText, dMax));
                                bSkipDateValidations = true;
                            } 
                        }
                    }
                    // A row can land in both lists, and rows from both are marked at the end.
                    if (bErr)
                        lstErrorRows.Add(i);
                    if (bSkipDateValidations)
                        lstErrorHIndices.Add(i);
                }
            }
            // Restores the full body, bill-wise rows included, before the balance check.
            m_objTrans.BodyData = lTransBody.ToArray();

            // Production and journal vouchers must balance. If a currency column exists and the
            // rows differ in CurrencyId, the totals use Amounts[0]; otherwise they use
            // OriginalAmounts[0]. In both cases a negative Amounts[0] puts the row on the debit
            // side.
            if (voucherClass == VTTYPE.Production || voucherClass == VTTYPE.Journal)
            {
                decimal dDr, dCr;
                dDr = 0;
                dCr = 0;
                bool bBaseClone = true;
                if (m_iCurrencyCol > 0)
                {
                    for (int k = 1; k < m_objTrans.BodyData.Length; k++)
                    {
                        if (m_objTrans.BodyData[k].CurrencyId != m_objTrans.BodyData[0].CurrencyId)
                        {
                            bBaseClone = false;
                            break;
                        }
                    }
                }
                for (i = 0; i < m_objTrans.BodyData.Length; i++)
                {
                    // Rows where both amounts are non-zero are left out of both totals.
                    if (((m_objTrans.BodyData[i].Amounts[0] != 0) && (m_objTrans.BodyData[i].Amounts[1] != 0)))
                        continue;
                    if (m_iCurrencyCol > 0 && !bBaseClone)
                    {
                        if (m_objTrans.BodyData[i].Amounts[0] < 0)
                            dDr += Math.Abs(m_objTrans.BodyData[i].Amounts[0]);
                        else
                            dCr += Math.Abs(m_objTrans.BodyData[i].Amounts[0]);
                    }
                    else
                    {
                        if (m_objTrans.BodyData[i].Amounts[0] < 0)
                            dDr += Math.Abs(m_objTrans.BodyData[i].OriginalAmounts[0]);
                        else
                            dCr += Math.Abs(m_objTrans.BodyData[i].OriginalAmounts[0]);
                    }
                }
                // Journal vouchers must match exactly. Production vouchers pass when the gap is
                // within the tolerance share of the larger side: 7 percent by default, replaced by
                // ProdTolerancePer when that preference is positive. With Dr 1000 and Cr 950 at 7
                // percent, the gap of 50 is within 70 and passes; with Cr 900, the gap of 100
                // fails.
                if (dDr != dCr)
                {
                    // if pref tolerance % is given , compare that % with actual % of debit or credit amount
                    decimal dTole = new Decimal(7);
                    decimal dPref = TLPref.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, TransactionsPreferences.ProdTolerancePer);
                    if (dPref > 0)
                        dTole = dPref;
                    dTole = dTole / new Decimal(100);

                    // if voucher = Production , we allow upto tole on the dr or cr larege amount
                    if (voucherClass != VTTYPE.Production || (Math.Abs(dDr - dCr)) > (Math.Max(dDr, dCr) * dTole))
                    {
                        // The status bar shows both totals and how much to add to the smaller
                        // side, for example "Add 100 to Cr side" when debits exceed credits.
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("DrCrNotEqual") + string.Format("Dr - {0} Cr - {1}", dDr, dCr), string.Format("Add {0} to {1} side", Math.Abs(dDr - dCr), (dDr > dCr ? "Cr" : "Dr")));
                        return false;
                    }
                }
            }
            // All flagged rows from both lists are marked together. The message listing the
            // collected column names is shown only when lstErrorRows has entries, because the rows
            // in the other list have already had their message.
            if (lstErrorRows.Count > 0 || lstErrorHIndices.Count > 0)
            {
                List<int> lstErrorRowsTotal = new List<int>();
                lstErrorRowsTotal.AddRange(lstErrorRows);
                lstErrorRowsTotal.AddRange(lstErrorHIndices);
                grdBody.MarkRows(lstErrorRowsTotal.ToArray());
                if (lstErrorRows.Count > 0)
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgProvideMandatoryData") + FConvert.ArrayToCommaSeparated<string>(lstErrCols.ToArray()), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // The voucher-level formula is always wrapped as "(...?1:0)", even when it already
            // contains '?'. It is evaluated for each normal row, and for transfer types, judged
            // from the header's voucher type, only over the first half of the rows.
            if (!string.IsNullOrEmpty(m_objVoucherSettings.RestrictFormula))
            {
                string sTempRestrictFormula = string.Format("({0}?1:0)", m_objVoucherSettings.RestrictFormula);
                for (j = FConvert.IsItTransfer(m_objTrans.Header.VoucherType) ? m_objTrans.BodyData.Length / 2 : m_objTrans.BodyData.Length, i = 0; i < j; i++)
                {
                    if (m_objTrans.BodyData[i].RowType == _RowType.Normal)
                    {
                        if (EvaluateBodyFormula(sTempRestrictFormula, i) > 0)
                        {
                            // Without a custom message, a generic message with a warning icon is
                            // shown. A WarnAndStop of zero returns false on the first hit. Any
                            // other value breaks out of the loop, so validation still returns
                            // true.
                            if (!string.IsNullOrEmpty(m_objVoucherSettings.RestrictFormulaMessage))
                                FMessageBox.Show(m_objVoucherSettings.RestrictFormulaMessage, GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, m_objVoucherSettings.WarnAndStop == 0 ? MessageBoxImage.Stop : MessageBoxImage.Warning);
                            else
                                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgRestrictionCantSaveDoc"), GlobalPref.GetResourceValueResx("Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            if (m_objVoucherSettings.WarnAndStop != 0)
                                break;
                            else
                                return false;
                        }
                    }
                }
            }
            // Reached only when every check passed, or when the voucher restriction was set to
            // warn rather than stop.
            return true;
        }
    }
}
