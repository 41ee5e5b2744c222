/*
 * Decides, for the bulk e-Way Bill grid, whether ticking a row's Select cell is allowed, and
 * validates or clears an edited cell when focus leaves it. FgBulkEWayBill_CheckedChanged reads the
 * row's cells (ServiceItemsOnly, sEWBOriginalNo, CancelReason, TripsheetNo, validity and
 * generation dates) and picks its checks by the mode radio buttons. It refuses a row by writing 0
 * to its Select cell, and ticks or clears rows that share a TripsheetNo together.
 * EWBValidityExpiry turns a validity or generation date text into the yes/no expiry answer those
 * checks use. State carried across calls lives in fields: iEven counts calls so error boxes appear
 * only on every second call, sValidationMsg suppresses an immediate repeat of the same box, and
 * sPrevTrip and sPrevId carry a one-shot "Trip" marker. Every loop over grid rows stops at the
 * first row whose iSId is blank.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using Focus.Common.DataStructs;
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shell;
using System.Windows.Ink;
using System.Windows.Documents;
using System.Windows.Media.Effects;


using Forms = System.Windows.Forms;

using System.Linq;
using System.Web.Script.Serialization;
using System.Diagnostics.Eventing.Reader;
using Focus.GSTN.API;
namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill
    {
        /// <summary>
        /// Runs on each check change in the grid. A ServiceItemsOnly row is handled first; any
        /// other row is checked only when objGSTEWayBill.iSendMsgType is 2, so with another value
        /// the call changes nothing for it. When a mode button other than rbNone is checked, the
        /// checks run only for rows that already carry sEWBOriginalNo. When rbNone is checked, no
        /// e-Way Bill checks run and only rows of the same trip are grouped.
        /// </summary>
        private void FgBulkEWayBill_CheckedChanged(object sender, FControls.FGrid.CheckedChangedEventArgs e)
        {
            // Starting from zero, iEven becomes 1 on one call and 2 on the next. On the second
            // call 2 is copied to iChecked and iEven is reset to 0. After this block iEven is
            // therefore 0 on every second call and 1 otherwise, and each later (iEven % 2) == 0
            // test uses this to show a message only on those calls. On the odd calls iChecked
            // stays 0.
            int iChecked = 0;
            iEven++;
            if ((iEven % 2) == 0)
            {
                iChecked = iEven;
                iEven = 0;
            }

            int iRow = e.RowIndex;
            int iColumn = e.ColumnIndex;
            // The cell is converted to text and compared with "1". Any other value, blank
            // included, sends the row on to the mode checks.
            if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "ServiceItemsOnly")) == "1")
            {
                //Only Service HSN, So dont allow to generate EWayBill.
                string sId = Convert.ToString(fgBulkEWayBill.GetText(iRow, "iSId"));
                // Throughout this handler, a Select reading of false or blank is the case that
                // gets checked, and a refused row has Select written back to 0. For a service-only
                // row whose Select reads true, nothing changes.
                string sChecked = Convert.ToString(fgBulkEWayBill.GetText(iRow, "Select"));
                if (sChecked.ToLower().Equals("false") || string.IsNullOrWhiteSpace(sChecked))
                {
                    if ((iEven % 2) == 0)
                    {
                        iEven = 0;
                        // sValidationMsg holds the text of the last box shown. When the same text
                        // comes up again, the box is skipped and the field is cleared. Repeated
                        // refusals of the same kind therefore show the box, skip it, then show it
                        // again, and so on.
                        if (sValidationMsg != "HSN code of at least one item should be of goods to generate e-Way Bill.")
                        {
                            FControls.FMessageBox.Show("HSN code of at least one item should be of goods to generate e-Way Bill.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            sValidationMsg = "HSN code of at least one item should be of goods to generate e-Way Bill.";
                        }
                        else
                            sValidationMsg = string.Empty;
                    }
                    fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                    // sPrevId takes the refused row's iSId. In the rbNone branch the same field is
                    // compared with the "Trip" marker.
                    sPrevId = sId;
                }
            }
            else if (objGSTEWayBill.iSendMsgType == 2)
            {
                // IsChecked is a nullable bool and .Value is read directly, so each radio button
                // must be checked or unchecked, not null, or the read throws.
                if (!rbNone.IsChecked.Value)
                {
                    string sId = Convert.ToString(fgBulkEWayBill.GetText(iRow, "iSId"));
                    string sChecked = Convert.ToString(fgBulkEWayBill.GetText(iRow, "Select"));
                    // bEWBPendingForGen is set true as soon as Select reads false or blank and is
                    // never reset below. Inside that branch, every test that combines it with
                    // another value is decided by the other operand.
                    bool bEWBPendingForGen = false, bCancelled = false;
                    if (sChecked.ToLower().Equals("false") || string.IsNullOrWhiteSpace(sChecked))
                    {
                        bEWBPendingForGen = true;

                        // Rows without an e-Way Bill number skip every check below in this mode
                        // and keep their tick.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "sEWBOriginalNo"))))
                        {
                            // A row counts as cancelled only when CancelReason holds a reason
                            // (its value, not the reason's text) and a cancel date is present.
                            if (fgBulkEWayBill.GetValue(iRow, "CancelReason") > 0
                                && !string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "EWBCancelDt"))))
                                bCancelled = true;

                            // sMsg receives voucher text only for a cancelled row, so the test
                            // after it is true exactly when bCancelled is true.
                            string sMsg = string.Empty;

                            if (bCancelled)
                            {
                                sMsg += (string.IsNullOrWhiteSpace(sMsg) ? "" : "\n") + " Voucher Type: " + Convert.ToString(fgBulkEWayBill.GetText(iRow, "sVoucherType")) + " and Voucher No: " + Convert.ToString(fgBulkEWayBill.GetText(iRow, "sInvoiceNo"));
                                fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                sPrevId = sId;
                            }

                            // The single & evaluates both sides. Both are plain bools, so the
                            // result matches &&. Returning keeps a cancelled row away from every
                            // mode check below, including trip grouping.
                            if (!string.IsNullOrWhiteSpace(sMsg) & bEWBPendingForGen)
                            {
                                if ((iEven % 2) == 0)
                                {
                                    iEven = 0;
                                    if (sValidationMsg != "E-Way Bill is already Cancelled for selected invoice.")
                                    {
                                        FControls.FMessageBox.Show("E-Way Bill is already Cancelled for selected invoice.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        sValidationMsg = "E-Way Bill is already Cancelled for selected invoice.";
                                    }
                                    else
                                        sValidationMsg = string.Empty;
                                }
                                fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                sPrevId = sId;
                                return;
                            }
                            else if (rbEWBGenerate.IsChecked.Value)
                            {
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "SubTypeCode"))))
                                {
                                    int iSubTypeCode = 0;
                                    string sSubTypeCode = Convert.ToString(fgBulkEWayBill.GetText(iRow, "SubTypeCode"));
                                    // A SubTypeCode that is not a number leaves iSubTypeCode at 0,
                                    // which falls in the same case group as 0, 2, 6, 7 and 9.
                                    // Codes outside that group skip the e-invoice test.
                                    int.TryParse(sSubTypeCode, out iSubTypeCode);
                                    switch (iSubTypeCode)
                                    {
                                        case 0:
                                        case 2:
                                        case 6:
                                        case 7:
                                        case 9:
                                            // An e-invoice is demanded only when EInvEnabled is
                                            // exactly "1" and IRNNumber is blank. For example,
                                            // SubTypeCode 6 with EInvEnabled "1" and no IRN shows
                                            // the e-invoice message, unticks the row and returns.
                                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "EInvEnabled"))) && Convert.ToString(fgBulkEWayBill.GetText(iRow, "EInvEnabled")) == "1")
                                            {
                                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "IRNNumber"))))
                                                {
                                                    if ((iEven % 2) == 0)
                                                    {
                                                        iEven = 0;
                                                        if (sValidationMsg != "Generate e-invoice before generating e-waybill.")
                                                        {
                                                            FControls.FMessageBox.Show("Generate e-invoice before generating e-waybill.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                            sValidationMsg = "Generate e-invoice before generating e-waybill.";
                                                        }
                                                        else
                                                            sValidationMsg = string.Empty;
                                                    }
                                                    fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                                    sPrevId = sId;
                                                    return;
                                                }
                                            }
                                            break;
                                    }
                                }

                                // Every generate-mode row that passed the e-invoice test reaches
                                // this refusal, since bEWBPendingForGen is true here.
                                if (bEWBPendingForGen)
                                {
                                    if ((iEven % 2) == 0)
                                    {
                                        iEven = 0;
                                        if (sValidationMsg != "E-Way Bill is already generated for selected invoice.")
                                        {
                                            FControls.FMessageBox.Show("E-Way Bill is already generated for selected invoice.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            sValidationMsg = "E-Way Bill is already generated for selected invoice.";
                                        }
                                        else
                                            sValidationMsg = string.Empty;
                                    }
                                    fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                    sPrevId = sId;
                                }
                            }
                            else if (rbEWBConsolidate.IsChecked.Value)
                            {
                                // Consolidate mode refuses only rows that already have a
                                // TripsheetNo. Rows without one keep their tick.
                                if (bEWBPendingForGen)
                                {
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"))))
                                    {
                                        // Besides the even-call test, iChecked must be 2, which
                                        // holds on those calls when iEven counts from zero. The
                                        // row is unticked either way; only the box depends on this
                                        // test.
                                        if ((iEven % 2) == 0 && iChecked == 2)
                                        {
                                            iEven = 0;
                                            if (sValidationMsg != "E-Way Bill is already consolidated for selected invoice.")
                                            {
                                                FControls.FMessageBox.Show("E-Way Bill is already consolidated for selected invoice.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                sValidationMsg = "E-Way Bill is already consolidated for selected invoice.";
                                            }
                                            else
                                                sValidationMsg = string.Empty;
                                        }
                                        fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                        sPrevId = sId;
                                    }
                                }
                            }
                            else
                            {
                                // A blank EWBValiduptoDt skips both the expiry test and, for
                                // cancel mode, the 24-hour test, since that test sits inside this
                                // block.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "EWBValiduptoDt"))))
                                {
                                    // True means today's date is past the validity date. A
                                    // validity date of yesterday gives true; today's date gives
                                    // false.
                                    bool bIsValid = EWBValidityExpiry(Convert.ToString(fgBulkEWayBill.GetText(iRow, "EWBValiduptoDt")));
                                    if (bIsValid & bEWBPendingForGen)
                                    {
                                        if ((iEven % 2) == 0)
                                        {
                                            iEven = 0;
                                            if (sValidationMsg != "Selected E-Way bill validity period is expired.")
                                            {
                                                FControls.FMessageBox.Show("Selected E-Way bill validity period is expired.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                sValidationMsg = "Selected E-Way bill validity period is expired.";
                                            }
                                            else
                                                sValidationMsg = string.Empty;
                                        }
                                        fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                        sPrevId = sId;
                                        // Returning here skips trip grouping, so the other rows of
                                        // the same trip keep their current ticks.
                                        return;
                                    }
                                    else if (rbEWBCancel.IsChecked.Value)
                                    {
                                        // For cancel, the generation date and time are tested.
                                        // True means they are earlier than the time 24 hours ago,
                                        // outside the 24-hour cancel window.
                                        bIsValid = EWBValidityExpiry(Convert.ToString(fgBulkEWayBill.GetText(iRow, "EWBGenDt")), true);
                                        if (bIsValid & bEWBPendingForGen)
                                        {
                                            if ((iEven % 2) == 0)
                                            {
                                                iEven = 0;
                                                if (sValidationMsg != "E-Way Bill was generated before 24 hours.")
                                                {
                                                    FControls.FMessageBox.Show("E-Way Bill was generated before 24 hours.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    sValidationMsg = "E-Way Bill was generated before 24 hours.";
                                                }
                                                else
                                                    sValidationMsg = string.Empty;
                                            }
                                            fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                            sPrevId = sId;
                                            // As with the expiry refusal, the early return leaves
                                            // the rest of the trip's ticks untouched.
                                            return;
                                        }
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"))))
                                {
                                    bool bSkipTrip = false;
                                    List<int> linRows = new List<int>();
                                    int iVal = 0;
                                    // Within this branch bEWBPendingForGen is true, so sPrevTrip
                                    // becomes "Trip" and iVal becomes 1. The marker tells the next
                                    // call that reads Select true for a trip row to keep the group
                                    // just ticked.
                                    if (bEWBPendingForGen)
                                    {
                                        sPrevTrip = "Trip";
                                        iVal = 1;
                                    }
                                    else
                                        sPrevTrip = string.Empty;

                                    // Only these six modes group rows by trip. If none of them is
                                    // checked, a trip row keeps its own tick and no other row
                                    // changes.
                                    if (rbEWBUpdateVehicle.IsChecked.Value || rbEWBCancel.IsChecked.Value || rbEWBReject.IsChecked.Value || rbEWBUpdateTransporter.IsChecked.Value || rbEWBExtendValidity.IsChecked.Value || rbEWBRegenConsol.IsChecked.Value)
                                    {
                                        string sTrip = Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"));
                                        // The first pass collects rows of the same trip whose
                                        // validity date is present and not past. One expired row
                                        // stops the scan and refuses the whole group. Rows of the
                                        // trip with a blank validity date are not collected, so
                                        // the second pass clears them.
                                        for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                                        {
                                            string sCheckTrip = Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"));
                                            if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                                break;

                                            if (sTrip == sCheckTrip)
                                            {
                                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))))
                                                {
                                                    bool bIsValid = EWBValidityExpiry(Convert.ToString(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))));
                                                    // On this break, the rows collected so far are not
                                                    // used, because the skip path never reads linRows.
                                                    if (bIsValid)
                                                    {
                                                        bSkipTrip = true;
                                                        break;
                                                    }
                                                    linRows.Add(i);
                                                }
                                            }
                                        }

                                        if (!bSkipTrip)
                                        {
                                            // The second pass rewrites Select on every data row:
                                            // collected rows get iVal and all others get 0, which
                                            // drops any tick outside the trip. Example: trip rows
                                            // 1, 3 and 4, where row 3 has no validity date, give
                                            // linRows {1, 4}. Rows 1 and 4 are ticked, and rows 0,
                                            // 2, 3 and any later rows are set to 0.
                                            for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                                            {
                                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                                    break;

                                                if (linRows.IndexOf(i) > -1)
                                                    fgBulkEWayBill.SetCellText(i, "Select", iVal);
                                                else
                                                    fgBulkEWayBill.SetCellText(i, "Select", 0);
                                            }
                                        }
                                        else
                                        {
                                            if ((iEven % 2) == 0)
                                            {
                                                iEven = 0;
                                                if (sValidationMsg != "Tripsheet E-Way bill validity period is expired.")
                                                {
                                                    FControls.FMessageBox.Show("Tripsheet E-Way bill validity period is expired.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                    sValidationMsg = "Tripsheet E-Way bill validity period is expired.";
                                                }
                                                else
                                                    sValidationMsg = string.Empty;
                                            }
                                            // Only the clicked row is unticked; ticks already set
                                            // on other rows stay.
                                            fgBulkEWayBill.SetCellText(iRow, "Select", 0);
                                        }
                                    }
                                }
                                else
                                {
                                    // A row without a trip clears Select on every other row that
                                    // has one, so trip rows and non-trip rows are never left
                                    // ticked together by this path.
                                    for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                                    {
                                        if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                            break;

                                        if (!(iRow == i))
                                        {
                                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"))))
                                                fgBulkEWayBill.SetCellText(i, "Select", 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (sChecked.ToLower().Equals("true"))
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"))))
                        {
                            if (sPrevTrip != "Trip")
                            {
                                if (rbEWBUpdateVehicle.IsChecked.Value || rbEWBCancel.IsChecked.Value || rbEWBReject.IsChecked.Value || rbEWBUpdateTransporter.IsChecked.Value || rbEWBExtendValidity.IsChecked.Value || rbEWBRegenConsol.IsChecked.Value)
                                {
                                    string sTrip = Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"));
                                    for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                                    {
                                        string sCheckTrip = Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"));
                                        if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                            break;

                                        if (!string.IsNullOrWhiteSpace(sCheckTrip))
                                            fgBulkEWayBill.SetCellText(i, "Select", 0);
                                    }
                                }
                            }
                            else
                                sPrevTrip = string.Empty;
                        }
                    }
                }
                else if (rbNone.IsChecked.Value)
                {
                    string sMsg = string.Empty;
                    string sId = Convert.ToString(fgBulkEWayBill.GetText(iRow, "iSId"));
                    string sChecked = Convert.ToString(fgBulkEWayBill.GetText(iRow, "Select"));
                    if (sChecked.ToLower().Equals("false") || string.IsNullOrWhiteSpace(sChecked))
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"))))
                        {
                            sPrevId = "Trip";
                            string sTrip = Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"));
                            // Every row of the same trip gets 1 and every other data row gets 0,
                            // with no validity test, unlike the grouping in the modes above.
                            for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                            {
                                string sCheckTrip = Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"));
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                    break;

                                if (sTrip == sCheckTrip)
                                    fgBulkEWayBill.SetCellText(i, "Select", 1);
                                else
                                    fgBulkEWayBill.SetCellText(i, "Select", 0);
                            }
                        }
                    }
                    else if (sChecked.ToLower().Equals("true"))
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"))))
                        {
                            // This uses the same one-shot marker. The first true reading after a
                            // group was ticked only clears sPrevId; later ones clear Select on
                            // every trip row, the clicked one included.
                            if (sPrevId != "Trip")
                            {
                                string sTrip = Convert.ToString(fgBulkEWayBill.GetText(iRow, "TripsheetNo"));
                                for (int i = 0; i < fgBulkEWayBill.GridRows; i++)
                                {
                                    string sCheckTrip = Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"));
                                    if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "iSId")).Trim()))
                                        break;

                                    if (!string.IsNullOrWhiteSpace(sCheckTrip))
                                        fgBulkEWayBill.SetCellText(i, "Select", 0);
                                }
                            }
                            else
                                sPrevId = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when today's date is strictly later than the date part of sValidate.
        /// It returns false for an empty string and on the same day. The name reads the other way,
        /// so callers treat true as expired. With bGenerated, the date and its time are compared
        /// with the time 24 hours ago instead.
        /// </summary>
        private bool EWBValidityExpiry(string sValidate, bool bGenerated = false)
        {
            // Blank input counts as not expired, so a row without a date is never refused by this
            // test.
            if (string.IsNullOrWhiteSpace(sValidate))
                return false;

            bool bMatch = false;

            // Today is written as zero-padded dd/MM/yyyy text and parsed by the same
            // objDt.StringToDate as the input, so both dates come from the same parser.
            DateTime dtToday = DateTime.Now;
            string sSelected = (dtToday.Day.ToString().Length == 1 ? "0" + dtToday.Day.ToString() : dtToday.Day.ToString())
                        + "/" + (dtToday.Month.ToString().Length == 1 ? "0" + dtToday.Month.ToString() : dtToday.Month.ToString())
                        + "/" + dtToday.Year.ToString();

            dtToday = (DateTime)objDt.StringToDate(sSelected);

            // The date is the text before the first space; the time part is read only with
            // bGenerated. The input must contain a date with three parts, otherwise indexing
            // datecomp throws.
            string[] lArray = sValidate.Split(new string[] { " " }, StringSplitOptions.None);
            // A date part containing "/" is read as day/month/year. Otherwise it is split on "-"
            // and read as year-month-day.
            string[] datecomp = lArray[0].Contains("/") ? lArray[0].Split(new string[] { "/" }, StringSplitOptions.None) : lArray[0].Split(new string[] { "-" }, StringSplitOptions.None);
            string check = "";
            // Both shapes are rebuilt as zero-padded day/month/year with the year left as it is.
            // For example, 5/3/YYYY becomes 05/03/YYYY, and YYYY-3-5 also becomes 05/03/YYYY.
            if (lArray[0].Contains("/"))
            {
                check = (datecomp[0].Length == 1 ? "0" + datecomp[0] : datecomp[0]) + "/" + (datecomp[1].Length == 1 ? "0" + datecomp[1] : datecomp[1]) + "/" + datecomp[2];
            }
            else
            {
                check = (datecomp[2].Length == 1 ? "0" + datecomp[2] : datecomp[2]) + "/" + (datecomp[1].Length == 1 ? "0" + datecomp[1] : datecomp[1]) + "/" + datecomp[0];
            }

            DateTime dtDate = (DateTime)objDt.StringToDate(check);
            // A generation date is taken with its time and compared with the time 24 hours ago.
            if (bGenerated)
                return DateTime.Compare(DateTime.Now.AddHours(-24), objDt.AddGenTime(dtDate, lArray)) > 0;
            // Compare is above zero only when dtToday is later, so a date equal to today returns
            // false. On this path the time after the space is ignored.
            if (DateTime.Compare(dtToday, dtDate) > 0)
                bMatch = true;

            return bMatch;
        }

        /// <summary>
        /// Runs when focus leaves a cell and acts by the column's name. It applies length limits to
        /// the vehicle and transport document numbers, a numeric cleanup to distance, and clears or
        /// checks ship-to and dispatch-from fields according to sTransactionType. Any exception
        /// raised inside is shown in a box and written to BeldaVikUI.log with the current time
        /// instead of leaving the handler.
        /// </summary>
        private void FgBulkEWayBill_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRow = e.RowIndex;
                int iColumn = e.ColumnIndex;
                if (e.ColumnName == "sVehicleNo")
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "sVehicleNo")).Trim()))
                    {
                        // The length is counted after Trim, but a value over the limit clears the
                        // whole cell. An 11-character number is cleared, while 10 characters with
                        // surrounding spaces pass.
                        if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sVehicleNo")).Trim().Length > 10)
                        {
                            FControls.FMessageBox.Show("Vehicle number can not exceed 10 characters.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            fgBulkEWayBill.SetCellText(iRow, "sVehicleNo", "");
                            fgBulkEWayBill.Focus();
                        }
                    }
                }
                else if (e.ColumnName == "sTransDocNo")
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransDocNo")).Trim()))
                    {
                        // The same rule applies with a limit of 20: the length is counted after
                        // Trim, and a longer value empties the cell and returns focus to the grid.
                        if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransDocNo")).Trim().Length > 20)
                        {
                            FControls.FMessageBox.Show("Trans DocNo can not exceed 20 characters.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            fgBulkEWayBill.SetCellText(iRow, "sTransDocNo", "");
                            fgBulkEWayBill.Focus();
                        }
                    }
                }
                else if (e.ColumnName == "RemaingDistance")
                {
                    // This branch reads and writes through sender rather than fgBulkEWayBill, so
                    // it acts on whichever grid raised the event. Text that fails
                    // objBE.IsValidDigit, or is empty, is replaced by 0; otherwise the text is
                    // written back as a decimal.
                    string sRemainingDistance = Convert.ToString((sender as FControls.FGrid).GetText(e.RowIndex, "RemaingDistance"));
                    if (!objBE.IsValidDigit(sRemainingDistance) || sRemainingDistance == "")
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "RemaingDistance", 0);
                    else
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "RemaingDistance", Convert.ToDecimal(sRemainingDistance));
                }
                else if (e.ColumnName == "iShipToState")
                {
                    // Ship-to state, city and pin are cleared for "Regular" and "Bill From-Ship
                    // From", so they are kept only for other types such as "Bill To-Ship To".
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill From-Ship From")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "iShipToState", "");
                    }
                }
                else if (e.ColumnName == "iDispatchFromState")
                {
                    // Dispatch-from fields mirror the ship-to rule: they are cleared for "Regular"
                    // and "Bill To-Ship To".
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill To-Ship To")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "iDispatchFromState", "");
                    }
                }
                else if (e.ColumnName == "sShipToCity")
                {
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill From-Ship From")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "sShipToCity", "");
                    }
                }
                else if (e.ColumnName == "sDispatchFromCity")
                {
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill To-Ship To")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "sDispatchFromCity", "");
                    }
                }
                else if (e.ColumnName == "sShipToPin")
                {
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill From-Ship From")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "sShipToPin", "");
                    }
                    else
                    {
                        // For types that keep the pin, a non-blank pin needs a ship-to state
                        // first. Without one the pin is cleared and the user is asked to select
                        // the state.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "sShipToPin")).Trim()))
                        {
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iShipToState")).Trim()))
                            {
                                // The state comes first and the pin second. A result above 0
                                // accepts the pin; zero or below clears it and returns focus to
                                // the grid.
                                int iPincode_fromPinState = objBLGen.GetPincode_fromState(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iShipToState")).Trim(), Convert.ToString(fgBulkEWayBill.GetText(iRow, "sShipToPin")).Trim());
                                if (!(iPincode_fromPinState > 0))
                                {
                                    FControls.FMessageBox.Show("Ship To PinCode is not valid for the selected Ship To State.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    fgBulkEWayBill.SetCellText(iRow, "sShipToPin", "");
                                    fgBulkEWayBill.Focus();
                                }
                            }
                            else
                            {
                                FControls.FMessageBox.Show("Select Ship To State.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                fgBulkEWayBill.SetCellText(iRow, "sShipToPin", "");
                                fgBulkEWayBill.Focus();
                            }
                        }
                    }
                }
                else if (e.ColumnName == "sDispatchFromPin")
                {
                    if (Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Regular" || Convert.ToString(fgBulkEWayBill.GetText(iRow, "sTransactionType")).Trim() == "Bill To-Ship To")
                    {
                        fgBulkEWayBill.SetCellText(iRow, "sDispatchFromPin", "");
                    }
                    else
                    {
                        // The dispatch-from pin follows the same steps as the ship-to pin, checked
                        // against iDispatchFromState.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "sDispatchFromPin")).Trim()))
                        {
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iDispatchFromState")).Trim()))
                            {
                                int iPincode_fromPinState = objBLGen.GetPincode_fromState(Convert.ToString(fgBulkEWayBill.GetText(iRow, "iDispatchFromState")).Trim(), Convert.ToString(fgBulkEWayBill.GetText(iRow, "sDispatchFromPin")).Trim());
                                if (!(iPincode_fromPinState > 0))
                                {
                                    FControls.FMessageBox.Show("Ship To PinCode is not valid for the selected Ship To State.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    fgBulkEWayBill.SetCellText(iRow, "sDispatchFromPin", "");
                                    fgBulkEWayBill.Focus();
                                }
                            }
                            else
                            {
                                FControls.FMessageBox.Show("Select Ship To State.", "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                fgBulkEWayBill.SetCellText(iRow, "sDispatchFromPin", "");
                                fgBulkEWayBill.Focus();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "BeldaVik", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // The log line holds the current time, the class and handler name, and the
                // exception message only.
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdEWayBill] FgBulkEWayBill_CellLeave : " + ex.Message);
            }
        }
    }
}
