/*
 * Runs one bulk e-way bill action, picked by a button code, over the ticked rows of the
 * fgBulkEWayBill grid, and reports the outcome through message boxes and a 0, 1 or 2 result. Row
 * cells are checked first. They are then copied onto the matching entries of the shared
 * lstEWayBillExcelJSONData cache, which are changed in place, and each voucher's first entry is
 * turned into a request object serialised with Newtonsoft.Json. Buttons 0–5 make one
 * objBLEWaybill.EWaybillAPI call per voucher, while buttons 6 and 7 make a single call for the
 * whole batch. Successful results are written back into grid cells, and trip sheet results are
 * also saved through objBLGen.UpdateExtraFieldData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Focus.GSTN.API.Models.EWayBill;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.EWaybill;
using TelsaRix.Schema;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Runs one permit operation for every ticked grid row. iBtnType selects it: 0 generate, 1
        /// update Part B (vehicle), 2 cancel, 3 reject, 4 update transporter, 5 extend validity, 6
        /// consolidate into a trip sheet, 7 regenerate a trip sheet. Work happens in passes: first
        /// check every selected row, then copy row values onto the cached voucher data, then run
        /// the pre-call checks and confirmation, then call the service. Returns 0 when nothing is
        /// sent (dialog answered No, a failed first-pass check, or no selection), 1 on any error,
        /// and 2 when everything succeeded.
        /// </summary>
        private int EwayBillAPI(string sName, int iBtnType, List<EWayBillExcelJSON> lstEWBReasonPopup)
        {

            // ErrorMessage is passed by ref to the schema validator, to GetTypeOfVoucher and to
            // the service call, so any of them may overwrite it. It is cleared before each schema
            // check. After a failed service call, its text becomes the bracketed reason shown for
            // that voucher.
            string ErrorMessage = string.Empty;
            // Collects every cached entry of every selected voucher during the second pass, not
            // just the first entry of each. Only generation reads this list. It filters the list
            // again by voucher type and invoice number, so each generation request is built from
            // all of that voucher's lines.
            List<EWayBillExcelJSON> lstVehicleEXcelJSON = new List<EWayBillExcelJSON>();

            // validateMessage gathers the failures found after the confirmation step: cancelled
            // vouchers, schema errors, the transporter recheck, the HSN check and service errors.
            // Any text left in it at the end makes the method return 1 instead of 2.
            string validateMessage = string.Empty;
            // distanceValidateMessage holds the date-based failures of the first pass. For buttons
            // 1, 4, 6 and 7 these are valid-upto dates that have already passed. For button 2 they
            // are bills outside the 24-hour generation window.
            string distanceValidateMessage = string.Empty;
            // mandatoryMessage serves three roles. It is first the list of rows missing a bill or
            // trip sheet number (for generation, rows that already have one). It then becomes the
            // assembled dialog text. Later it is reused as the list of vouchers missing a
            // transport document number, and it starts empty there because that code runs only
            // when the first pass flagged nothing.
            string mandatoryMessage = string.Empty;
            // Holds each button's second per-row requirement: the update-vehicle reason for
            // buttons 1 and 7, the cancel reason for 2, the extension reason for 5, and a usable
            // transporter id for 4.
            string mandatoryVehicleReasonMessage = string.Empty;
            // Filled only by button 5, for a remaining distance that is blank, zero or negative.
            string mandatoryRemaingDistanceMessage = string.Empty;
            // i is declared outside both loops and reused by them. The lambda that looks up cached
            // entries captures i, and ToList runs that query at once, so the lookup always reads
            // the row being processed at that moment.
            int i = 0;

            try
            {
                // The grid is filled from the top. The first row with an empty voucher type ends
                // the scan, so rows below it are never checked or sent.
                for (i = 0; i < fgBulkEWayBill.GridRows; i++)
                {
                    if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sVoucherType"))))
                    {
                        break;
                    }
                    // The Select cell is read as text, lower-cased and compared with "true". Any
                    // other text, including an empty cell, counts as unticked, so the row is
                    // skipped but the scan goes on to the next row.
                    if (Convert.ToString(fgBulkEWayBill.GetText(i, "Select")).ToLower().Equals("true"))
                    {
                        // A button code outside 0–7 matches no case. Its rows then flag nothing
                        // here, and the method continues to the second pass.
                        switch (iBtnType)
                        {
                            case 0:
                                // For generation the bill number check is reversed. A row that
                                // already shows a bill number is flagged, and an empty number
                                // passes, because the later message asks the user to untick rows
                                // that already have a bill.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    // Each flagged row adds one entry of the form " Voucher Type:
                                    // <type text> and Voucher No: <invoice text>", with a newline
                                    // before every entry after the first. For example, two flagged
                                    // rows give " Voucher Type: Sales and Voucher No: S1\n Voucher
                                    // Type: Sales and Voucher No: S2". Every list in this method
                                    // is built with this same pattern.
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                break;
                            case 1:
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // The reason cell is read as a number, and any value below 1
                                // counts as no reason chosen. Zero is also what a successful
                                // generation writes back into this cell, so a freshly generated
                                // row always needs a reason to be picked before Part B.
                                if (fgBulkEWayBill.GetValue(i, "UpdateVehicleReason") < 1)
                                {
                                    mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // An empty valid-upto cell skips the expiry check, so the row
                                // passes this test with no date at all.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))))
                                {
                                    string sEwayValidDate = Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"));
                                    // DateTime.Now is read once per row, so rows checked just
                                    // around midnight can be compared against different days.
                                    DateTime currentDate = DateTime.Now;
                                    // Today's date is rebuilt as a dd/MM/yyyy string and parsed
                                    // again, which drops the time of day. The comparison below is
                                    // therefore by calendar date only. For example, 05/03/2024
                                    // 14:30 becomes 05/03/2024 00:00.
                                    string tempDate = currentDate.Day.ToString("00") + "/" + currentDate.Month.ToString("00") + "/" + currentDate.Year;
                                    currentDate = (DateTime)objDt.StringToDate(tempDate);
                                    // Only the text before the first space is used. A slash form
                                    // is read as day/month/year. A dash form is read as
                                    // year-month-day and reversed. Single-digit parts are
                                    // zero-padded, so "7/3/2024 11:59:00 PM" and "2024-3-7 23:59"
                                    // both become "07/03/2024".
                                    var sArrValidupto = sEwayValidDate.Split(' ');
                                    // Text with neither a slash nor a dash splits into a single
                                    // part. Reading the third part then throws, and the outer
                                    // catch shows the message and returns 1.
                                    string[] valdDatearr = sArrValidupto[0].Contains("/") ? sArrValidupto[0].Split('/') : sArrValidupto[0].Split('-');
                                    string validDate = "";
                                    if (sArrValidupto[0].Contains("/"))
                                    {
                                        validDate = (valdDatearr[0].Length == 1 ? "0" + valdDatearr[0] : valdDatearr[0]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[2];
                                    }
                                    else
                                    {
                                        validDate = (valdDatearr[2].Length == 1 ? "0" + valdDatearr[2] : valdDatearr[2]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[0];
                                    }
                                    // Today's date and the valid-upto date both go through
                                    // objDt.StringToDate as dd/MM/yyyy text, so they are parsed
                                    // the same way before they are compared.
                                    DateTime validuptoDt = (DateTime)objDt.StringToDate(validDate);

                                    // A bill counts as expired only when today is strictly after
                                    // its valid-upto date. On the last valid day the row still
                                    // passes.
                                    if (DateTime.Compare(currentDate, validuptoDt) > 0)
                                    {
                                        // Expired rows are listed in distanceValidateMessage and
                                        // not in the reason list, so they get their own heading in
                                        // the dialog.
                                        distanceValidateMessage = distanceValidateMessage + (string.IsNullOrWhiteSpace(distanceValidateMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                break;
                            case 2:
                                // Cancel needs an existing bill number and a cancel reason, and it
                                // is refused once the bill is older than the generation window
                                // checked below.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // The same below-1 rule as for the update reason, applied here to
                                // the cancel reason cell.
                                if (fgBulkEWayBill.GetValue(i, "CancelReason") < 1)
                                {
                                    mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // An empty generation date skips the window check, so such a row
                                // is not blocked by the bill's age.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBGenDt"))))
                                {
                                    string sEwayGenDate = Convert.ToString(fgBulkEWayBill.GetText(i, "EWBGenDt"));
                                    // The generation time, when present, is added to the date.
                                    // A bill is flagged once more than 24 hours have passed
                                    // since it was generated.
                                    if (EWBValidityExpiry(sEwayGenDate, true))
                                    {
                                        distanceValidateMessage = distanceValidateMessage + (string.IsNullOrWhiteSpace(distanceValidateMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                break;
                            case 3:
                                // Reject checks only that a bill number exists. It needs no
                                // reason, date or transporter value.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                break;
                            case 4:
                                // Update transporter needs a bill number, a transporter id of the
                                // right form and a bill that has not expired.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // A blank id is flagged here, and the else branch runs the length
                                // and GSTIN checks only on ids that are not blank. So one row adds
                                // at most one entry to this list.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "transporterId"))))
                                {
                                    mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                else
                                {
                                    // The id is read as grid text without the quote doubling used
                                    // later, so the check runs on exactly what the user typed.
                                    string transporterId = Convert.ToString(fgBulkEWayBill.GetText(i, "transporterId"));
                                    // A transporter id must be at least 15 characters and pass the
                                    // GSTIN check. Empty, short and invalid ids all land in the
                                    // same message list.
                                    if (transporterId.Length < 15 || !new BussinessEntities().IsValidGSTIN(transporterId))
                                    {
                                        mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                // The valid-upto check repeats the Part B steps: today at midnight
                                // against the normalised valid-upto date, flagged only when today
                                // is later.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))))
                                {
                                    string sEwayValidDate = Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"));
                                    DateTime currentDate = DateTime.Now;
                                    string tempDate = currentDate.Day.ToString("00") + "/" + currentDate.Month.ToString("00") + "/" + currentDate.Year;
                                    currentDate = (DateTime)objDt.StringToDate(tempDate);
                                    var sArrValidupto = sEwayValidDate.Split(' ');
                                    string[] valdDatearr = sArrValidupto[0].Contains("/") ? sArrValidupto[0].Split('/') : sArrValidupto[0].Split('-');
                                    string validDate = "";
                                    if (sArrValidupto[0].Contains("/"))
                                    {
                                        validDate = (valdDatearr[0].Length == 1 ? "0" + valdDatearr[0] : valdDatearr[0]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[2];
                                    }
                                    else
                                    {
                                        validDate = (valdDatearr[2].Length == 1 ? "0" + valdDatearr[2] : valdDatearr[2]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[0];
                                    }
                                    DateTime validuptoDt = (DateTime)objDt.StringToDate(validDate);

                                    if (DateTime.Compare(currentDate, validuptoDt) > 0)
                                    {
                                        distanceValidateMessage = distanceValidateMessage + (string.IsNullOrWhiteSpace(distanceValidateMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                break;
                            case 5:
                                // Extend validity checks the bill number, the reason and the
                                // remaining distance, but not the valid-upto date. So an expired
                                // bill is not blocked by this pass.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // The extension reason follows the same below-1 rule as the other
                                // reason columns.
                                if (fgBulkEWayBill.GetValue(i, "ExtendValidityReason") < 1)
                                {
                                    mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // Convert.ToInt32 throws on non-numeric text. That exception
                                // reaches the outer catch, which shows it and returns 1.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "RemaingDistance"))) || Convert.ToInt32(fgBulkEWayBill.GetText(i, "RemaingDistance")) < 1)
                                {
                                    // A blank cell short-circuits before Convert.ToInt32, so only
                                    // text that is not blank is parsed. "0" and "-3" are both
                                    // flagged here, while "12" passes.
                                    mandatoryRemaingDistanceMessage = mandatoryRemaingDistanceMessage + (string.IsNullOrWhiteSpace(mandatoryRemaingDistanceMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                break;
                            case 6:
                                // For each row, consolidation checks only the bill number and
                                // expiry. The two-voucher minimum and the matching vehicle or
                                // document checks run later, on the whole batch.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // The same valid-upto comparison as for Part B and update
                                // transporter.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))))
                                {
                                    string sEwayValidDate = Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"));
                                    DateTime currentDate = DateTime.Now;
                                    string tempDate = currentDate.Day.ToString("00") + "/" + currentDate.Month.ToString("00") + "/" + currentDate.Year;
                                    currentDate = (DateTime)objDt.StringToDate(tempDate);
                                    var sArrValidupto = sEwayValidDate.Split(' ');
                                    string[] valdDatearr = sArrValidupto[0].Contains("/") ? sArrValidupto[0].Split('/') : sArrValidupto[0].Split('-');
                                    string validDate = "";
                                    if (sArrValidupto[0].Contains("/"))
                                    {
                                        validDate = (valdDatearr[0].Length == 1 ? "0" + valdDatearr[0] : valdDatearr[0]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[2];
                                    }
                                    else
                                    {
                                        validDate = (valdDatearr[2].Length == 1 ? "0" + valdDatearr[2] : valdDatearr[2]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[0];
                                    }
                                    DateTime validuptoDt = (DateTime)objDt.StringToDate(validDate);

                                    if (DateTime.Compare(currentDate, validuptoDt) > 0)
                                    {
                                        distanceValidateMessage = distanceValidateMessage + (string.IsNullOrWhiteSpace(distanceValidateMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                break;
                            case 7:
                                // Regeneration checks the trip sheet number instead of the bill
                                // number. It shares the update-vehicle reason column with Part B,
                                // so both buttons read the same cell.
                                if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"))))
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                if (fgBulkEWayBill.GetValue(i, "UpdateVehicleReason") < 1)
                                {
                                    mandatoryVehicleReasonMessage = mandatoryVehicleReasonMessage + (string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                }
                                // The same valid-upto check as for Part B.
                                if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"))))
                                {
                                    string sEwayValidDate = Convert.ToString(fgBulkEWayBill.GetText(i, "EWBValiduptoDt"));
                                    DateTime currentDate = DateTime.Now;
                                    string tempDate = currentDate.Day.ToString("00") + "/" + currentDate.Month.ToString("00") + "/" + currentDate.Year;
                                    currentDate = (DateTime)objDt.StringToDate(tempDate);
                                    var sArrValidupto = sEwayValidDate.Split(' ');
                                    string[] valdDatearr = sArrValidupto[0].Contains("/") ? sArrValidupto[0].Split('/') : sArrValidupto[0].Split('-');
                                    string validDate = "";
                                    if (sArrValidupto[0].Contains("/"))
                                    {
                                        validDate = (valdDatearr[0].Length == 1 ? "0" + valdDatearr[0] : valdDatearr[0]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[2];
                                    }
                                    else
                                    {
                                        validDate = (valdDatearr[2].Length == 1 ? "0" + valdDatearr[2] : valdDatearr[2]) + "/" + (valdDatearr[1].Length == 1 ? "0" + valdDatearr[1] : valdDatearr[1]) + "/" + valdDatearr[0];
                                    }
                                    DateTime validuptoDt = (DateTime)objDt.StringToDate(validDate);

                                    if (DateTime.Compare(currentDate, validuptoDt) > 0)
                                    {
                                        distanceValidateMessage = distanceValidateMessage + (string.IsNullOrWhiteSpace(distanceValidateMessage) ? "" : "\n") + " Voucher Type: " + fgBulkEWayBill.GetText(i, "sVoucherType") + " and Voucher No: " + fgBulkEWayBill.GetText(i, "sInvoiceNo");
                                    }
                                }
                                break;
                        }
                    }
                }

                // One flagged row blocks the whole batch and nothing is sent. Control then falls
                // through to the final return, so this path returns 0, not 1.
                if (!string.IsNullOrWhiteSpace(mandatoryMessage) || !string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage) || !string.IsNullOrWhiteSpace(mandatoryRemaingDistanceMessage) || !string.IsNullOrWhiteSpace(distanceValidateMessage))
                {
                    // Each list is wrapped in a headed, bracketed block, and the blocks are joined
                    // into mandatoryMessage, which then holds the whole dialog text.
                    switch (iBtnType)
                    {
                        case 0:
                            // Generation checks only that no bill number exists yet, so only
                            // mandatoryMessage can be filled for this button.
                            mandatoryMessage = "Below voucher's have already got generated EWAY Bill, please uncheck and proceed: \n[" + mandatoryMessage + "]";
                            break;
                        case 1:
                            // When no bill number is missing, mandatoryMessage stays empty and
                            // each following block starts with a newline. The dialog text then
                            // begins with a blank line.
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            // The message parts are joined in a fixed order: missing bill number,
                            // then reason, then expiry. Each is added only if its list is
                            // non-empty.
                            if (!string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage)) mandatoryMessage = mandatoryMessage + "\n Update Vehicle/Regen. Consolidated Reason selection is mandatory for below vouchers: \n[" + mandatoryVehicleReasonMessage + "]";
                            if (!string.IsNullOrWhiteSpace(distanceValidateMessage)) mandatoryMessage = mandatoryMessage + "\n E-Way bill validity period is expired for below vouchers: \n[" + distanceValidateMessage + "]";
                            break;
                        case 2:
                            // Cancel uses the same bill-number heading as Part B, but its reason
                            // block names the cancel reason.
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            if (!string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage)) mandatoryMessage = mandatoryMessage + "\n Cancel Reason selection is mandatory for below vouchers: \n[" + mandatoryVehicleReasonMessage + "]";
                            // For cancel, distanceValidateMessage holds failures of the 24-hour
                            // window and not expiry failures, so this heading differs from the
                            // other buttons.
                            if (!string.IsNullOrWhiteSpace(distanceValidateMessage)) mandatoryMessage = mandatoryMessage + "\n E-Way Bill was generated before 24 hours. For below vouchers: \n[" + distanceValidateMessage + "]";
                            break;
                        case 3:
                            // Reject fills only the bill-number list, so its dialog can have just
                            // this one block.
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            break;
                        case 4:
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            // One heading covers blank, short and invalid transporter ids
                            // together, because all three share a single list.
                            if (!string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage)) mandatoryMessage = mandatoryMessage + "\n Trans Id is mandatory/Trans Id length must be 15 characters/Trans Id is Invalid for below vouchers: \n[" + mandatoryVehicleReasonMessage + "]";
                            if (!string.IsNullOrWhiteSpace(distanceValidateMessage)) mandatoryMessage = mandatoryMessage + "\n E-Way bill validity period is expired for below vouchers: \n[" + distanceValidateMessage + "]";
                            break;
                        case 5:
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            if (!string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage)) mandatoryMessage = mandatoryMessage + "\n Extend validity Reason selection is mandatory for below vouchers: \n[" + mandatoryVehicleReasonMessage + "]";
                            // Button 5 never fills distanceValidateMessage, so no expiry block is
                            // built for it. Its third block comes from the remaining-distance
                            // list.
                            if (!string.IsNullOrWhiteSpace(mandatoryRemaingDistanceMessage)) mandatoryMessage = mandatoryMessage + "\n Remaining Distance must be graterthan zero for below vouchers: \n[" + mandatoryRemaingDistanceMessage + "]";
                            break;
                        case 6:
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "EWB No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            // Consolidation fills no reason list, so only the bill-number and
                            // expiry blocks can appear.
                            if (!string.IsNullOrWhiteSpace(distanceValidateMessage)) mandatoryMessage = mandatoryMessage + "\n E-Way bill validity period is expired for below vouchers: \n[" + distanceValidateMessage + "]";
                            break;
                        case 7:
                            // For regeneration the first block reports missing trip sheet numbers
                            // instead of missing bill numbers.
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage)) mandatoryMessage = "Tripsheet No is mandatory for below vouchers: \n[" + mandatoryMessage + "]";
                            if (!string.IsNullOrWhiteSpace(mandatoryVehicleReasonMessage)) mandatoryMessage = mandatoryMessage + "\n Update Vehicle/Regen. Consolidated Reason selection is mandatory for below vouchers: \n[" + mandatoryVehicleReasonMessage + "]";
                            if (!string.IsNullOrWhiteSpace(distanceValidateMessage)) mandatoryMessage = mandatoryMessage + "\n E-Way bill validity period is expired for below vouchers: \n[" + distanceValidateMessage + "]";
                            break;
                    }
                    // The cursor is forced to an arrow while the dialog is open because a wait
                    // cursor may be active around this call.
                    using (new OverrideCursor(Cursors.Arrow))
                    {
                        // The dialog has only an OK button. After it closes, nothing is sent and
                        // control reaches the final return 0.
                        FMessageBox.Show(mandatoryMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {

                    // These per-voucher values are declared once, outside the loop, and are reset
                    // inside it for every ticked row.
                    string sServiceName = string.Empty;
                    string sMethodName = string.Empty;
                    string sRequestData = string.Empty;
                    string sReasonCode = string.Empty;
                    string sVehicleNo = string.Empty;
                    string sTripSheetNo = string.Empty;
                    string sEWBNo = string.Empty;
                    string sTransDocNo = string.Empty;
                    string sTransId = string.Empty;
                    // The reason and distance integers default to 0, which later stands for "no
                    // value" in both the requests and the reset logic.
                    int iUpdateVehicleReasonCode = 0;
                    int iCancelValidReasonCode = 0;
                    int iExtendValidityReasonCode = 0;
                    int iRemaingDistance = 0;
                    int iGridRowNo = 0;

                    // lTransDocDate holds the grid's integer date code. It is declared long, but
                    // it is filled and read back through Convert.ToInt32.
                    long lTransDocDate = 0;

                    // lstEWayAPI ends up with one entry per ticked row, in grid order. lstEWayTemp
                    // is rebuilt from the cache for each row.
                    List<EWayBillExcelJSON> lstEWayAPI = new List<EWayBillExcelJSON>();
                    List<EWayBillExcelJSON> lstEWayTemp = new List<EWayBillExcelJSON>();

                    // Second pass over the same rows. It is reached only when the first pass
                    // flagged nothing, and it stops at the same first empty voucher type.
                    for (i = 0; i < fgBulkEWayBill.GridRows; i++)
                    {
                        if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sVoucherType"))))
                        {
                            break;
                        }
                        if (Convert.ToString(fgBulkEWayBill.GetText(i, "Select")).ToLower().Equals("true"))
                        {
                            // All per-row values are reset here so that a blank cell in this row
                            // cannot carry the previous row's value into the request.
                            sServiceName = string.Empty;
                            sMethodName = string.Empty;
                            sRequestData = string.Empty;
                            iUpdateVehicleReasonCode = 0;
                            iCancelValidReasonCode = 0;
                            iExtendValidityReasonCode = 0;
                            iRemaingDistance = 0;
                            sTransId = string.Empty;

                            sReasonCode = string.Empty;
                            sVehicleNo = string.Empty;
                            sTripSheetNo = string.Empty;
                            sTransDocNo = string.Empty;
                            sEWBNo = string.Empty;

                            lTransDocDate = 0;

                            // iTransDocDate is an integer date code. It is turned into a DateTime
                            // by objDt.IntToDateTime below, and 0 or less means no date.
                            if (Convert.ToInt32(fgBulkEWayBill.GetValue(i, "iTransDocDate")) > 0)
                            {
                                lTransDocDate = Convert.ToInt32(fgBulkEWayBill.GetValue(i, "iTransDocDate"));
                            }
                            // Text cells are copied only when they are not blank, so a blank cell
                            // leaves the freshly reset empty string in place.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sVehicleNo"))))
                            {
                                // Single quotes are doubled in the text values. That doubled text
                                // is what goes into the cached rows and into the JSON requests
                                // built from them.
                                sVehicleNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sVehicleNo")).Replace("'", "''");
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sTransDocNo"))))
                            {
                                sTransDocNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sTransDocNo")).Replace("'", "''");
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo"))))
                            {
                                sEWBNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sEWBNo")).Replace("'", "''");
                            }
                            // Reason codes are copied only when positive, so a zero or negative
                            // cell is stored as 0 and not as its own value.
                            if (fgBulkEWayBill.GetValue(i, "UpdateVehicleReason") > 0)
                            {
                                iUpdateVehicleReasonCode = fgBulkEWayBill.GetValue(i, "UpdateVehicleReason");
                            }
                            if (fgBulkEWayBill.GetValue(i, "CancelReason") > 0)
                            {
                                iCancelValidReasonCode = fgBulkEWayBill.GetValue(i, "CancelReason");
                            }
                            if (fgBulkEWayBill.GetValue(i, "ExtendValidityReason") > 0)
                            {
                                iExtendValidityReasonCode = fgBulkEWayBill.GetValue(i, "ExtendValidityReason");
                            }
                            // A non-numeric remaining distance throws here, and the catch returns
                            // 1. The first pass parsed this cell only for button 5, so for the
                            // other buttons this is where bad text is first met.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "RemaingDistance"))))
                            {
                                iRemaingDistance = Convert.ToInt32(fgBulkEWayBill.GetText(i, "RemaingDistance"));
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo"))))
                            {
                                sTripSheetNo = Convert.ToString(fgBulkEWayBill.GetText(i, "TripsheetNo")).Replace("'", "''");
                            }
                            // The transporter id is copied for every button, but only update
                            // transporter sends it.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(i, "transporterId"))))
                            {
                                sTransId = Convert.ToString(fgBulkEWayBill.GetText(i, "transporterId")).Replace("'", "''");
                            }

                            // The cached rows for this voucher are found by voucher type and
                            // invoice number. If nothing matches, lstEWayTemp[0] below throws and
                            // the outer catch returns 1.
                            lstEWayTemp = lstEWayBillExcelJSONData.Where(x => x.VType == Convert.ToInt32(fgBulkEWayBill.GetText(i, "iVType")) && x.InvNo == Convert.ToString(fgBulkEWayBill.GetText(i, "sInvoiceNo"))).ToList();
                            // The loop body runs at most once, because of the break at its end.
                            // With no matching entry it does not run at all.
                            foreach (EWayBillExcelJSON jsonRow in lstEWayTemp)
                            {
                                // These assignments change the shared cache entry itself, because
                                // the list built by Where holds the same objects. Later reads of
                                // lstEWayBillExcelJSONData, including the reset after a failed
                                // call, see these grid values.
                                jsonRow.VehicleNo = sVehicleNo;
                                jsonRow.TransDocNo = sTransDocNo;
                                if (lTransDocDate > 0)
                                {
                                    // The integer date code becomes a DateTime through
                                    // objDt.IntToDateTime and is formatted with the invariant
                                    // culture. The day and month order is therefore always
                                    // dd/MM/yyyy, whatever the machine's culture.
                                    jsonRow.TransDate = Convert.ToDateTime(objDt.IntToDateTime(Convert.ToInt32(lTransDocDate))).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    // With no transport document date, today's date is sent
                                    // instead, in dd/MM/yyyy form.
                                    jsonRow.TransDate = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                // The bill number is the grid text with quotes doubled, or empty
                                // when the cell is blank. Cancel, reject, update transporter and
                                // consolidation later convert it to a 64-bit number or copy it as
                                // text.
                                jsonRow.EWayBillNo = sEWBNo;
                                // The header id and voucher type are parsed from grid text.
                                // Non-numeric text throws and ends the method with 1.
                                jsonRow.iHeaderId = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iHeaderId"));
                                // VType and InvNo are written back with the same values that were
                                // used to find this entry, so the later lookups by voucher type
                                // and invoice number still match it.
                                jsonRow.VType = Convert.ToInt32(fgBulkEWayBill.GetText(i, "iVType"));
                                jsonRow.InvNo = Convert.ToString(fgBulkEWayBill.GetText(i, "sInvoiceNo"));
                                // All three reason codes are stored whichever button was pressed.
                                // Each request builder reads only the one that belongs to it.
                                jsonRow.UpdateVehicleReason = iUpdateVehicleReasonCode;
                                jsonRow.CancelReason = iCancelValidReasonCode;
                                jsonRow.ExtendValidityReason = iExtendValidityReasonCode;
                                jsonRow.RemaingDistance = iRemaingDistance;
                                jsonRow.TripsheetNo = sTripSheetNo;
                                jsonRow.TransId = sTransId;
                                // iGridRowNo increases for every scanned row, ticked or not, so it
                                // equals the grid index i. Results are written back to the grid
                                // through it.
                                jsonRow.GridRowNo = iGridRowNo;
                                // Only the first cached row of the voucher receives the grid
                                // values, and only that row is sent to the service.
                                break;
                            }
                            // Every cached row of the voucher is kept here. Generation uses this
                            // list to collect all item lines (with their HSN codes) for the
                            // request.
                            lstVehicleEXcelJSON = lstVehicleEXcelJSON.Concat(lstEWayTemp).ToList();

                            List<EWayBillExcelJSON> lstNewEwayTemp = new List<EWayBillExcelJSON>();
                            // Exactly one entry per selected voucher, so lstEWayAPI.Count equals
                            // the number of selected rows that were processed.
                            lstNewEwayTemp.Add(lstEWayTemp[0]);
                            lstEWayAPI = lstEWayAPI.Concat(lstNewEwayTemp).ToList();
                        }
                        iGridRowNo++;
                    }
                    // A non-empty list means at least one ticked row was processed, since every
                    // ticked row either adds exactly one entry or throws.
                    if (lstEWayAPI.Count > 0)
                    {
                        #region :: Common Block for Trip :: 

                        // A non-numeric id makes Convert.ToInt64 throw, and the catch returns 1
                        // before any call is made.
                        long lPrefId = 0;
                        // An empty id leaves lPrefId at 0, and 0 is what gets passed to the
                        // service call.
                        string sPrefId = objBLGen.GETFocus_CDID(false);
                        if (!string.IsNullOrWhiteSpace(sPrefId))
                        {
                            lPrefId = Convert.ToInt64(sPrefId);
                        }
                        // vehicleReasonCode is declared here so that both the per-voucher branch
                        // and the batch branch can store the GetTypeOfVoucher result in it.
                        int vehicleReasonCode;

                        // For Part B and extend validity, every transport mode except 1 and 5
                        // needs a transport document number. A single missing one stops the batch
                        // before any call is made.
                        if (iBtnType == 1 || iBtnType == 5)
                        {
                            // The filter reads each entry's own transport mode and the TransDocNo
                            // copied from the grid. A mode 1 or 5 voucher with no document number
                            // therefore passes.
                            List<EWayBillExcelJSON> lstEWayReason = lstEWayAPI.Where(x => x.TransModeCode != 1 && x.TransModeCode != 5 && string.IsNullOrWhiteSpace(x.TransDocNo)).ToList();
                            foreach (EWayBillExcelJSON json in lstEWayReason)
                            {
                                // mandatoryMessage is empty at this point, because any first-pass
                                // entry would have taken the other branch. Unlike the first pass,
                                // each entry shows the numeric voucher type from the cache instead
                                // of the grid's voucher type text.
                                mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + json.VType + " and Voucher No: " + json.InvNo;
                            }
                            if (!string.IsNullOrWhiteSpace(mandatoryMessage))
                            {
                                using (new OverrideCursor(Cursors.Arrow))
                                {
                                    FMessageBox.Show("Trans DocNo is mandatory for below voucher(s):\n" + mandatoryMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                                // This return comes before the confirmation dialog, so nothing has
                                // been sent yet.
                                return 1;//0: Dialog-No, 1: Error, 2: Success
                            }
                        }

                        // A voucher that has both a cancel reason and a cancel date counts as
                        // cancelled, and it blocks every button's batch here.
                        List<EWayBillExcelJSON> lstEWayReasonValid = lstEWayAPI.Where(x => x.CancelReason > 0 && !string.IsNullOrWhiteSpace(x.EWBCancelDt)).ToList();
                        foreach (EWayBillExcelJSON json in lstEWayReasonValid)
                        {
                            validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + json.VType + " and Voucher No: " + json.InvNo;
                        }
                        // The cancel date tested here is the cached EWBCancelDt, which the second
                        // pass does not overwrite from the grid. The cancel reason, however, is
                        // the value just copied from the grid.
                        if (!string.IsNullOrWhiteSpace(validateMessage))
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("It is not possible to do this operation, because below voucher(s) Cancelled:\n" + validateMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            return 1;//0: Dialog-No, 1: Error, 2: Success
                        }

                        // Both confirmation dialogs run under an arrow cursor. Answering No
                        // returns 0 before any request is built or sent.
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            // Whether the batch is treated as consolidated is decided from the
                            // first selected voucher's trip sheet number only.
                            if (!string.IsNullOrWhiteSpace(lstEWayAPI[0].TripsheetNo))
                            {
                                // sName is inserted into the question. For example, sName "Cancel"
                                // gives "... Do you want continue to Cancel ?".
                                if (FMessageBox.Show("This is a Consolidated E-Way Bill. Your action will affect all the related vouchers. Do you want continue to " + sName + " ?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                                {
                                    return 0; //0: Dialog-No, 1: Error, 2: Success
                                }
                            }
                            else
                            {
                                // This plain question is used whenever the first selected voucher
                                // has no trip sheet number, even if later vouchers have one.
                                if (FMessageBox.Show("Do you want to " + sName + " for selected voucher(s)?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                                {
                                    return 0; //0: Dialog-No, 1: Error, 2: Success
                                }
                            }
                        }

                        // One SchemaValidator is reused for every voucher. Only Part B and extend
                        // validity requests go through it.
                        SchemaValidator schemaValidator = new SchemaValidator();
                        // sEWayBills collects the values returned by successful calls, joined with
                        // commas, and it feeds the final success message.
                        string sEWayBills = string.Empty;
                        #endregion
                        #region :: Normal Eway Bill Generation ::
                        // Buttons 0–5 make one service call per voucher. Buttons 6 and 7 make a
                        // single call that covers all selected vouchers.
                        if (iBtnType < 6)
                        {
                            // Vouchers are sent one after another in grid order. Each call
                            // finishes before the next voucher's request is built.
                            foreach (EWayBillExcelJSON item in lstEWayAPI)
                            {
                                string sFromPlace = "";
                                int iFromState = 0;
                                // sRequestData is cleared for each voucher. A voucher that fails a
                                // check before serialisation therefore makes no call, even if the
                                // previous voucher made one.
                                sRequestData = string.Empty;

                                // Only Part B and extend validity carry an origin place and state,
                                // so only they ask GetTypeOfVoucher for the voucher's category.
                                if (iBtnType == 1 || iBtnType == 5)
                                {
                                    // GetTypeOfVoucher returns 1–4 as marked in the cases. Any
                                    // other value leaves fromPlace empty and fromState at 0.
                                    vehicleReasonCode = objBLGen.GetTypeOfVoucher(item.VType, ref ErrorMessage);
                                    switch (vehicleReasonCode)
                                    {
                                        // Sales and purchase returns take their origin from the
                                        // PrefCity and PrefStateCode fields, while purchases and
                                        // sales returns use the Cust fields.
                                        case 1://Sales
                                            sFromPlace = item.PrefCity;
                                            iFromState = item.PrefStateCode;
                                            break;
                                        // For purchases the state choice depends on sBType, and
                                        // the city is always CustCity.
                                        case 2://Purchase
                                            sFromPlace = item.CustCity;
                                            // For purchases, the origin state comes from
                                            // CustStateCode when the business type is "IMP", and
                                            // from CustVenStateCode otherwise.
                                            if (item.sBType == "IMP") iFromState = item.CustStateCode; else iFromState = item.CustVenStateCode;
                                            break;
                                        case 3://SalesReturn
                                            sFromPlace = item.CustCity;
                                            iFromState = item.CustStateCode;
                                            break;
                                        case 4://PurchaseReturn
                                            sFromPlace = item.PrefCity;
                                            iFromState = item.PrefStateCode;
                                            break;
                                    }
                                }

                                switch (iBtnType)
                                {
                                    case 0://Generate Eway Bill
                                        // The voucher's lines come from lstVehicleEXcelJSON, which
                                        // holds all cached entries of the selected vouchers, not
                                        // only the first entry used by the other buttons.
                                        List<EWayBillExcelJSON> lstEWBHsnCodes = lstVehicleEXcelJSON.Where(x => x.VType == item.VType && x.InvNo == item.InvNo).ToList();
                                        // A voucher is generated only if at least one of its item
                                        // lines has an HSN code that does not start with "99". If
                                        // every line starts with "99", the voucher gets an error
                                        // message instead.
                                        if (!(lstEWBHsnCodes.Where(x => !x.HSN.StartsWith("99")).Count() > 0))
                                        {
                                            validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[HSN code of at least one item should be of goods to generate e-Way Bill]";
                                        }
                                        else
                                        {
                                            // Ewaybill_JSON receives every line of this voucher
                                            // and returns the serialised generation request.
                                            sRequestData = Ewaybill_JSON(lstEWBHsnCodes);
                                            // An empty request ends the method at once with 1.
                                            // Vouchers earlier in this loop have already been
                                            // sent, and their results are not reported.
                                            if (string.IsNullOrWhiteSpace(sRequestData))
                                            {
                                                return 1;//0: Dialog-No, 1: Error, 2: Success
                                            }
                                            // Each button sets a service name code and a readable
                                            // method name, and both are passed together to
                                            // objBLEWaybill.EWaybillAPI.
                                            sServiceName = "GENEWAYBILL";
                                            sMethodName = "Generate E-Way Bill";
                                        }
                                        break;
                                    case 1://Update Part-B
                                        // Part B is built from the first cached entry, which now
                                        // holds the grid's vehicle number, document number and
                                        // date, and reason.
                                        UpdatePartB objJSON = new UpdatePartB();
                                        // Part B and extend validity send the bill number as text.
                                        // Cancel, reject and update transporter convert it to a
                                        // 64-bit number.
                                        objJSON.ewbNo = Convert.ToString(item.EWayBillNo);
                                        objJSON.vehicleNo = item.VehicleNo;
                                        objJSON.fromPlace = sFromPlace;
                                        objJSON.fromState = iFromState;
                                        // reasonCode is the grid's reason value as text. For
                                        // example, 2 becomes "2".
                                        objJSON.reasonCode = Convert.ToString(item.UpdateVehicleReason);
                                        // reasonRem is the name of the matching entry in
                                        // lstReasonU. If no entry has this ID, indexing [0] throws
                                        // and the catch returns 1.
                                        objJSON.reasonRem = lstReasonU.Where(x => x.ID == item.UpdateVehicleReason).ToList()[0].Name;
                                        // Transport mode mapping: 1 is sent as mode 1 with vehicle
                                        // type "R". 5 is sent as mode 1 with type "O". 6 is sent
                                        // as mode 4 with type "O". Any other mode is sent as is,
                                        // and the vehicle type is left unset.
                                        if (item.TransModeCode == 1)
                                        {
                                            // Mode 1 keeps its own number and gets vehicle type
                                            // "R". Modes 5 and 6 are sent as other mode numbers
                                            // with type "O".
                                            objJSON.vehicleType = "R";
                                            objJSON.transMode = Convert.ToString(item.TransModeCode);
                                        }
                                        else if (item.TransModeCode == 5)
                                        {
                                            objJSON.vehicleType = "O";
                                            objJSON.transMode = "1";
                                        }
                                        else if (item.TransModeCode == 6)
                                        {
                                            objJSON.vehicleType = "O";
                                            objJSON.transMode = "4";
                                        }
                                        else
                                        {
                                            objJSON.transMode = Convert.ToString(item.TransModeCode);
                                        }
                                        // transDocDate is the dd/MM/yyyy string written in the
                                        // second pass. It is today's date when the grid had no
                                        // document date.
                                        objJSON.transDocNo = item.TransDocNo;
                                        objJSON.transDocDate = item.TransDate;

                                        if (objJSON != null)
                                        {
                                            // Cleared first, so that text left from an earlier
                                            // voucher or call cannot make this voucher look
                                            // failed.
                                            ErrorMessage = string.Empty;
                                            // The schema check fills lstErrors. When there are
                                            // errors, they replace ErrorMessage, so either source
                                            // alone marks the voucher as failed and skips its
                                            // call.
                                            List<string> lstErrors = schemaValidator.ValidateOnline_UpdatePartB(objJSON, ref ErrorMessage);
                                            if (lstErrors != null && lstErrors.Count > 0)
                                            {
                                                // Schema errors are joined one per line under a
                                                // fixed header line, and each error is followed by
                                                // Environment.NewLine.
                                                string sErrorMessage = ":: schema validation errors ::" + Environment.NewLine;
                                                foreach (string sErrorText in lstErrors)
                                                {
                                                    sErrorMessage = sErrorMessage + sErrorText + Environment.NewLine;
                                                }
                                                ErrorMessage = sErrorMessage;
                                            }

                                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                            {
                                                // The voucher is recorded and skipped. sRequestData
                                                // stays empty, so no call is made for it, and the
                                                // loop goes on.
                                                validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + ErrorMessage + "]";
                                            }
                                            else
                                            {
                                                // NullValueHandling.Ignore leaves unset properties
                                                // out of the JSON instead of sending nulls.
                                                sRequestData = JsonConvert.SerializeObject(objJSON, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                                sServiceName = "VEHEWB";
                                                sMethodName = "Update Part B";
                                                // Entries in lstReason have a letter and a digit at
                                                // the start of their names: "U" for vehicle update,
                                                // "C" for cancel, "E" for extend. The ID of the
                                                // entry whose digit equals the chosen reason is
                                                // stored as the reason code. For example, reason 2
                                                // matches a name starting "U2". Convert.ToInt32
                                                // throws if the second character is not a digit.
                                                sReasonCode = Convert.ToString(lstReason.Where(y => y.ID > 0).ToList().Where(x => (x.Name.Substring(0, 1) == "U") && Convert.ToInt32(x.Name.Substring(1, 1)) == item.UpdateVehicleReason).ToList()[0].ID);
                                            }
                                        }
                                        break;
                                    case 2://Cancel E Way Bill
                                        // Cancel sends the numeric bill number, the reason code
                                        // from the grid, and the name of the matching lstReasonC
                                        // entry as the remark.
                                        CancelEWayBill objCancel = new CancelEWayBill();
                                        // Convert.ToInt64 throws on a non-numeric bill number, and
                                        // the outer catch then returns 1.
                                        objCancel.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                        objCancel.cancelRsnCode = item.CancelReason;
                                        // If lstReasonC has no entry with this ID, indexing [0]
                                        // throws and the catch returns 1.
                                        objCancel.cancelRmrk = lstReasonC.Where(x => x.ID == item.CancelReason).ToList()[0].Name;
                                        sRequestData = JsonConvert.SerializeObject(objCancel, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                        sServiceName = "CANEWB";
                                        sMethodName = "Cancel E Way Bill";
                                        sReasonCode = Convert.ToString(lstReason.Where(y => y.ID > 0).ToList().Where(x => (x.Name.Substring(0, 1) == "C") && Convert.ToInt32(x.Name.Substring(1, 1)) == item.CancelReason).ToList()[0].ID);
                                        break;
                                    case 3://Reject E Way Bill
                                        // Reject sends only the numeric bill number, and
                                        // sReasonCode is not set for it.
                                        RejectEWayBill objReject = new RejectEWayBill();
                                        objReject.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                        sRequestData = JsonConvert.SerializeObject(objReject, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                        sServiceName = "REJEWB";
                                        sMethodName = "Reject E Way Bill";
                                        break;
                                    case 4://Update Transporter
                                        // Update transporter sends the numeric bill number and the
                                        // transporter id taken from the grid with its quotes
                                        // doubled.
                                        UpdateTransporter objTransport = new UpdateTransporter();
                                        objTransport.ewbNo = Convert.ToInt64(item.EWayBillNo);
                                        objTransport.transporterId = item.TransId;
                                        // This is a second transporter check, done right before
                                        // the call. A failure is recorded for this voucher, and
                                        // the loop moves on to the next voucher.
                                        if (!new BussinessEntities().IsValidTransporter(objTransport.transporterId))
                                        {
                                            validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[Transporter GSTIN/ TRANSIN is not valid]";
                                        }
                                        else
                                        {
                                            sRequestData = JsonConvert.SerializeObject(objTransport, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                            sServiceName = "UPDATETRANSPORTER";
                                            sMethodName = "Update Transporter";
                                        }
                                        break;
                                    case 5://Extend Validity
                                        // Extend validity is built from the first cached entry,
                                        // which now holds the grid's vehicle number, distance and
                                        // reason.
                                        ExtendValidity objValid = new ExtendValidity();
                                        objValid.ewbNo = Convert.ToString(item.EWayBillNo);
                                        objValid.vehicleNo = item.VehicleNo;
                                        objValid.fromPlace = sFromPlace;
                                        objValid.fromState = iFromState;
                                        objValid.remainingDistance = Convert.ToInt32(item.RemaingDistance);
                                        // Mode 5 is sent as 1 and mode 6 as 4, as for Part B. Here
                                        // no vehicle type is set.
                                        if (item.TransModeCode == 5)
                                        {
                                            objValid.transMode = "1";
                                        }
                                        else if (item.TransModeCode == 6)
                                        {
                                            objValid.transMode = "4";
                                        }
                                        else
                                        {
                                            objValid.transMode = Convert.ToString(item.TransModeCode);
                                        }
                                        // The transport document number and date are sent only for
                                        // modes other than 1 and 5.
                                        if (item.TransModeCode != 1 && item.TransModeCode != 5)
                                        {
                                            objValid.transDocNo = item.TransDocNo;
                                            objValid.transDocDate = item.TransDate;
                                        }
                                        // The extension reason code is sent as text, and its
                                        // remark is the name of the matching lstReasonE entry.
                                        objValid.extnRsnCode = Convert.ToString(item.ExtendValidityReason);
                                        // If lstReasonE has no entry with this ID, indexing [0]
                                        // throws and the catch returns 1.
                                        objValid.extnRemarks = lstReasonE.Where(x => x.ID == item.ExtendValidityReason).ToList()[0].Name;
                                        // PrefPIN is converted with Convert.ToInt32, so a
                                        // non-numeric value throws into the catch.
                                        objValid.fromPincode = Convert.ToInt32(item.PrefPIN);
                                        // Every extension request is sent with consignment status
                                        // "M" and an empty transit type and address lines.
                                        objValid.consignmentStatus = "M";
                                        objValid.transitType = "";
                                        objValid.addressLine1 = "";
                                        objValid.addressLine2 = "";
                                        objValid.addressLine3 = "";

                                        if (objValid != null)
                                        {
                                            ErrorMessage = string.Empty;
                                            // The extension request goes through the same schema
                                            // check as Part B. Any returned error list replaces
                                            // ErrorMessage, and the voucher is skipped.
                                            List<string> lstErrors = schemaValidator.ValidateOnline_ExtendValidity(objValid, ref ErrorMessage);

                                            if (lstErrors != null && lstErrors.Count > 0)
                                            {
                                                string sErrorMessage = ":: schema validation errors ::" + Environment.NewLine;
                                                foreach (string sErrorText in lstErrors)
                                                {
                                                    sErrorMessage = sErrorMessage + sErrorText + Environment.NewLine;
                                                }
                                                ErrorMessage = sErrorMessage;
                                            }

                                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                            {
                                                validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + ErrorMessage + "]";
                                            }
                                            else
                                            {
                                                sRequestData = JsonConvert.SerializeObject(objValid, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                                sServiceName = "EXTENDVALIDITY";
                                                sMethodName = "Extend Validity";

                                                // iRemaingDistance is set per voucher only here. For
                                                // the other buttons, the value passed to the service
                                                // is whatever the second pass left: the last ticked
                                                // row's distance, or 0.
                                                iRemaingDistance = item.RemaingDistance;
                                                // Reasons 5 and 99 get the fixed codes 11 and 13.
                                                // Every other reason goes through the lstReason
                                                // lookup, which matches only a single digit and so
                                                // could never match 99.
                                                if (item.ExtendValidityReason == 5)
                                                {
                                                    // These two fixed codes bypass the lstReason name
                                                    // lookup. For example, reason 5 always yields
                                                    // sReasonCode "11".
                                                    sReasonCode = "11";
                                                }
                                                else if (item.ExtendValidityReason == 99)
                                                {
                                                    sReasonCode = "13";
                                                }
                                                else
                                                {
                                                    sReasonCode = Convert.ToString(lstReason.Where(y => y.ID > 0).ToList().Where(x => (x.Name.Substring(0, 1) == "E") && Convert.ToInt32(x.Name.Substring(1, 1)) == item.ExtendValidityReason).ToList()[0].ID);
                                                }
                                            }
                                        }
                                        break;
                                }

                                // The service is called only when a request string exists for this
                                // voucher.
                                if (!string.IsNullOrWhiteSpace(sRequestData))
                                {
                                    // The wait cursor covers the call and the grid updates that
                                    // follow it.
                                    using (new OverrideCursor(Cursors.Wait))
                                    {
                                        EwaybillResponse objResponse = new EwaybillResponse();
                                        // The call receives the voucher type and invoice number,
                                        // the company code from objPref, the entry's PrefGSTIN,
                                        // the stored user name and password, the request, the
                                        // service and method names, the reason code, and the
                                        // distance as text. Its bool result picks the branch
                                        // below.
                                        bool bResult = objBLEWaybill.EWaybillAPI(lPrefId, item.VType, item.InvNo, objPref.sCompanyCode, item.PrefGSTIN, objGSTEWayBill.UserName, objGSTEWayBill.Password, sRequestData, sServiceName, sMethodName, sReasonCode, iRemaingDistance.ToString(), sTripSheetNo, true, ref objResponse, ref ErrorMessage);
                                        // A failed call that leaves ErrorMessage empty matches
                                        // neither branch, so it adds nothing to validateMessage.
                                        if (bResult)
                                        {
                                            //UPDATE GRID WITH CURRRENT RESULTS
                                            switch (iBtnType)
                                            {
                                                case 0://Generate Eway Bill
                                                    // After a successful generation, the new bill number
                                                    // is written into the row and the reason, distance
                                                    // and trip sheet cells are cleared.
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "sEWBNo", objResponse.ewayBillNo);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "UpdateVehicleReason", 0);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "CancelReason", 0);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "ExtendValidityReason", 0);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "RemaingDistance", 0);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "TripsheetNo", "");

                                                    // Each date cell takes the value from the response,
                                                    // or an empty string when the response has none.
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBGenDt", string.IsNullOrWhiteSpace(objResponse.ewayBillDate) ? "" : objResponse.ewayBillDate);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBValiduptoDt", string.IsNullOrWhiteSpace(objResponse.validUpto) ? "" : objResponse.validUpto);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBCancelDt", string.IsNullOrWhiteSpace(objResponse.cancelDate) ? "" : objResponse.cancelDate);
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBRejectDt", string.IsNullOrWhiteSpace(objResponse.ewbRejectedDate) ? "" : objResponse.ewbRejectedDate);
                                                    break;
                                                case 2://Cancel Eway Bill
                                                    // Cancel updates only the cancel date cell of the
                                                    // row.
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBCancelDt", string.IsNullOrWhiteSpace(objResponse.cancelDate) ? "" : objResponse.cancelDate);
                                                    break;
                                                case 5://Extent Validity
                                                    // Extend validity writes the new valid-upto date
                                                    // into the cell that later expiry checks read.
                                                    fgBulkEWayBill.SetCellText(item.GridRowNo, "EWBValiduptoDt", string.IsNullOrWhiteSpace(objResponse.validUpto) ? "" : objResponse.validUpto);
                                                    break;
                                            }
                                            // sTemp is the value added to the success list for
                                            // this voucher.
                                            string sTemp = string.Empty;

                                            // For Part B, the vehicle update date is collected
                                            // instead of the bill number. The success message for
                                            // that button does not show the collected list.
                                            if (iBtnType != 1)
                                            {
                                                sTemp = objResponse.ewayBillNo;
                                            }
                                            else
                                            {
                                                sTemp = objResponse.vehUpdDate;
                                            }

                                            // Empty values are left out, so a success with no
                                            // returned number adds nothing and no extra comma. For
                                            // example, calls returning "111" and then "222" give
                                            // "111,222".
                                            if (!string.IsNullOrWhiteSpace(sTemp))
                                            {
                                                if (string.IsNullOrWhiteSpace(sEWayBills))
                                                {
                                                    sEWayBills = sTemp;
                                                }
                                                else
                                                {
                                                    sEWayBills += "," + sTemp;
                                                }
                                            }
                                        }
                                        else if (!string.IsNullOrWhiteSpace(ErrorMessage) && !bResult)
                                        {
                                            // After a failed call, when lstEWBReasonPopup has
                                            // entries, every selected row is reset to its cached
                                            // values for the columns this button edits.
                                            if (lstEWBReasonPopup.Count > 0)
                                            {
                                                if (iBtnType != 7)
                                                {
                                                    using (new OverrideCursor(Cursors.Wait))
                                                    {
                                                        // The reset walks the whole grid again on every
                                                        // failed call, using the same stopping and selection
                                                        // rules as the two passes.
                                                        for (int x = 0; x < fgBulkEWayBill.GridRows; x++)
                                                        {
                                                            if (string.IsNullOrWhiteSpace(Convert.ToString(fgBulkEWayBill.GetText(x, "sVoucherType"))))
                                                            {
                                                                break;
                                                            }
                                                            if (Convert.ToString(fgBulkEWayBill.GetText(x, "Select")).ToLower().Equals("true"))
                                                            {
                                                                // Each ticked row is matched back to its cached
                                                                // entries by voucher type and invoice number, as in
                                                                // the second pass.
                                                                int iVType = Convert.ToInt32(fgBulkEWayBill.GetText(x, "iVType"));
                                                                string sInvoiceNo = Convert.ToString(fgBulkEWayBill.GetText(x, "sInvoiceNo"));
                                                                List<EWayBillExcelJSON> lstResetTemp = lstEWayBillExcelJSONData.Where(x1 => x1.VType == iVType && x1.InvNo == sInvoiceNo).ToList();
                                                                // Only buttons 1, 2, 4 and 5 have a reset. For other
                                                                // buttons the grid is left as it was.
                                                                if (iBtnType == 1)//Update Part - B
                                                                {
                                                                    int iEWBReason = 0;
                                                                    if (lstResetTemp.Count > 0)
                                                                    {
                                                                        // Stored reasons 1–4 belong to the update and cancel
                                                                        // lists, and the digit in the matching lstReason
                                                                        // name becomes the grid value. Any other stored
                                                                        // reason resets the column to 0.
                                                                        if (lstResetTemp[0].EWBReason >= 1 && lstResetTemp[0].EWBReason <= 4)
                                                                        {
                                                                            iEWBReason = Convert.ToInt32(lstReason.Where(z => z.ID == lstResetTemp[0].EWBReason).ToList()[0].Name.Substring(1, 1));
                                                                        }
                                                                    }
                                                                    fgBulkEWayBill.SetCellText(x, "UpdateVehicleReason", iEWBReason);
                                                                    // This line runs even when no cached row matched,
                                                                    // and in that case indexing [0] throws.
                                                                    fgBulkEWayBill.SetCellText(x, "sVehicleNo", lstResetTemp[0].VehicleNo);
                                                                }
                                                                else if (iBtnType == 2)//Cancel Eway BIll
                                                                {
                                                                    // Cancel resets only its reason column. Its stored
                                                                    // reason is read with the same 1–4 rule as Part B.
                                                                    int iEWBReason = 0;
                                                                    if (lstResetTemp.Count > 0)
                                                                    {
                                                                        if (lstResetTemp[0].EWBReason >= 1 && lstResetTemp[0].EWBReason <= 4)
                                                                        {
                                                                            iEWBReason = Convert.ToInt32(lstReason.Where(z => z.ID == lstResetTemp[0].EWBReason).ToList()[0].Name.Substring(1, 1));
                                                                        }
                                                                    }
                                                                    fgBulkEWayBill.SetCellText(x, "CancelReason", iEWBReason);
                                                                }
                                                                else if (iBtnType == 4)//Update Transporter
                                                                {
                                                                    // The transporter id is set back from the cached
                                                                    // entry. If no entry matched, indexing [0] throws
                                                                    // into the catch.
                                                                    fgBulkEWayBill.SetCellText(x, "transporterId", lstResetTemp[0].TransId);
                                                                }
                                                                else if (iBtnType == 5)//Extend Validity
                                                                {
                                                                    int iEWBReason = 0;
                                                                    if (lstResetTemp.Count > 0)
                                                                    {
                                                                        // Extension reasons are stored as IDs 9–13. Their
                                                                        // name digit becomes the grid value, and any other
                                                                        // ID resets the column to 0.
                                                                        if (lstResetTemp[0].EWBReason >= 9 && lstResetTemp[0].EWBReason <= 13)
                                                                        {
                                                                            iEWBReason = Convert.ToInt32(lstReason.Where(z => z.ID == lstResetTemp[0].EWBReason).ToList()[0].Name.Substring(1, 1));
                                                                        }
                                                                    }
                                                                    fgBulkEWayBill.SetCellText(x, "ExtendValidityReason", iEWBReason);
                                                                    // The distance is taken from the cached entry even
                                                                    // when no entry matched, and in that case [0]
                                                                    // throws.
                                                                    fgBulkEWayBill.SetCellText(x, "RemaingDistance", lstResetTemp[0].RemaingDistance);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // A failed voucher does not stop the loop. Later
                                            // vouchers are still sent, and all errors are shown
                                            // together at the end.
                                            validateMessage = validateMessage + (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + " Voucher Type: " + item.VType + " and Voucher No: " + item.InvNo + "[" + ErrorMessage + "]";
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        #region :: Generate Consolidated E Way Bill ::
                        else
                        {
                            // lstBillNos collects each selected voucher's bill number for the
                            // consolidation request. It is filled inside the equality checks
                            // below.
                            List<TripSheetEwbBill> lstBillNos = new List<TripSheetEwbBill>();
                            string sTemp = string.Empty;
                            if (iBtnType == 6)
                            {
                                // Consolidation needs at least two vouchers.
                                if (lstEWayAPI.Count < 2)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("Minimum of two voucher's must be selected for Consolidated E-Way Bill generation", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    return 1;//0: Dialog-No, 1: Error, 2: Success
                                }
                            }
                            else
                            {
                                // Regenerating needs one common trip sheet number and one common
                                // reason across all selected vouchers.
                                List<string> lstTripsheetNo = lstEWayAPI.Select(x => x.TripsheetNo).Distinct().ToList();
                                // Distinct compares exact strings, so "T1" and "t1" count as two
                                // different trip sheet numbers.
                                if (lstTripsheetNo.Count > 1)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("Tripsheet No must be same for selected vouchers", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    return 1;//0: Dialog-No, 1: Error, 2: Success
                                }

                                List<int> lstReasonCode = lstEWayAPI.Select(x => x.UpdateVehicleReason).Distinct().ToList();
                                // Reasons are compared as integers. The first pass has already
                                // made sure none of them is below 1.
                                if (lstReasonCode.Count > 1)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("Update Vehicle/Regen. Consolidated Reason must be same for selected vouchers", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    return 1;//0: Dialog-No, 1: Error, 2: Success
                                }
                            }

                            // The rule depends on the first voucher's mode. For modes 1 and 5,
                            // every voucher must have the same vehicle number. For other modes,
                            // every voucher needs a transport document number and it must be the
                            // same on all. Each voucher is compared with the one before it.
                            if (lstEWayAPI[0].TransModeCode == 1 || lstEWayAPI[0].TransModeCode == 5)
                            {
                                // sTemp holds the previous voucher's vehicle number. It is empty
                                // before the first voucher, which is never compared.
                                sTemp = string.Empty;
                                // Each bill number is added to lstBillNos as text. For button 6,
                                // the first pass required every row to have one.
                                for (int j = 0; j < lstEWayAPI.Count; j++)
                                {
                                    // The bill number list is built during the same loop, so a
                                    // mismatch found on a later voucher stops the whole batch
                                    // before any call.
                                    lstBillNos.Add(new TripSheetEwbBill { ewbNo = lstEWayAPI[j].EWayBillNo.ToString() });
                                    if (j > 0)
                                    {
                                        // The comparison is exact and case-sensitive, so
                                        // "KA01AB1234" and "ka01ab1234" count as different
                                        // vehicles.
                                        if (sTemp != lstEWayAPI[j].VehicleNo)
                                        {
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FMessageBox.Show("Vehicle Number's must be same for selected vouchers", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            }
                                            return 1;//0: Dialog-No, 1: Error, 2: Success
                                        }
                                    }
                                    sTemp = lstEWayAPI[j].VehicleNo;
                                }
                            }
                            else
                            {
                                // The first voucher's mode chose this branch, but this filter
                                // tests each voucher's own mode. A later mode 1 or 5 voucher with
                                // no document number is not listed here, but the equality loop
                                // below still compares its empty number.
                                List<EWayBillExcelJSON> lstEWBJSONValid = lstEWayAPI.Where(x => x.TransModeCode != 1 && x.TransModeCode != 5 && string.IsNullOrWhiteSpace(x.TransDocNo)).ToList();
                                foreach (EWayBillExcelJSON json in lstEWBJSONValid)
                                {
                                    mandatoryMessage = mandatoryMessage + (string.IsNullOrWhiteSpace(mandatoryMessage) ? "" : "\n") + " Voucher Type: " + json.VType + " and Voucher No: " + json.InvNo;
                                }

                                if (!string.IsNullOrWhiteSpace(mandatoryMessage))
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FMessageBox.Show("Trans DocNo is mandatory for below voucher(s):\n" + mandatoryMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    return 1;//0: Dialog-No, 1: Error, 2: Success
                                }

                                sTemp = string.Empty;
                                for (int j = 0; j < lstEWayAPI.Count; j++)
                                {
                                    // Bill numbers are collected the same way as in the vehicle
                                    // branch, before each comparison.
                                    lstBillNos.Add(new TripSheetEwbBill { ewbNo = lstEWayAPI[j].EWayBillNo.ToString() });
                                    if (j > 0)
                                    {
                                        // The same exact comparison as for vehicle numbers,
                                        // applied to the document numbers copied from the grid.
                                        if (sTemp != lstEWayAPI[j].TransDocNo)
                                        {
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FMessageBox.Show("Trans DocNo must be same for selected vouchers", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                            }
                                            return 1;//0: Dialog-No, 1: Error, 2: Success
                                        }
                                    }
                                    sTemp = lstEWayAPI[j].TransDocNo;
                                }
                            }

                            string sFromPlace = "";
                            int iFromState = 0;
                            // The origin for the combined request is taken from the first voucher
                            // only.
                            vehicleReasonCode = objBLGen.GetTypeOfVoucher(lstEWayAPI[0].VType, ref ErrorMessage);
                            // The same category mapping as the per-voucher branch, applied to the
                            // first voucher only.
                            switch (vehicleReasonCode)
                            {
                                case 1://Sales
                                    sFromPlace = lstEWayAPI[0].PrefCity;
                                    iFromState = lstEWayAPI[0].PrefStateCode;
                                    break;
                                case 2://Purchase
                                    sFromPlace = lstEWayAPI[0].CustCity;
                                    if (lstEWayAPI[0].sBType == "IMP") iFromState = lstEWayAPI[0].CustStateCode; else iFromState = lstEWayAPI[0].CustVenStateCode;
                                    break;
                                case 3://SalesReturn
                                    sFromPlace = lstEWayAPI[0].CustCity;
                                    iFromState = lstEWayAPI[0].CustStateCode;
                                    break;
                                case 4://PurchaseReturn
                                    sFromPlace = lstEWayAPI[0].PrefCity;
                                    iFromState = lstEWayAPI[0].PrefStateCode;
                                    break;
                            }

                            if (iBtnType == 6)//Consolidated Generation
                            {
                                // The consolidation request carries the first voucher's origin,
                                // vehicle, mode and document, plus every selected bill number in
                                // grid order.
                                ConsolidateEWayBill objEWayBill = new ConsolidateEWayBill();
                                objEWayBill.fromPlace = sFromPlace;
                                objEWayBill.fromState = iFromState;
                                objEWayBill.vehicleNo = lstEWayAPI[0].VehicleNo;
                                // The mode mapping matches the per-voucher requests: 5 is sent as
                                // "1", 6 as "4", and other modes as their own number. No vehicle
                                // type is set.
                                if (lstEWayAPI[0].TransModeCode == 5)
                                {
                                    objEWayBill.transMode = "1";
                                }
                                else if (lstEWayAPI[0].TransModeCode == 6)
                                {
                                    objEWayBill.transMode = "4";
                                }
                                else
                                {
                                    objEWayBill.transMode = Convert.ToString(lstEWayAPI[0].TransModeCode);
                                }
                                objEWayBill.transDocNo = lstEWayAPI[0].TransDocNo;
                                // An empty transport document number also clears the date, so no
                                // date is sent without a document number.
                                if (lstEWayAPI[0].TransDocNo == "")
                                {
                                    lstEWayAPI[0].TransDate = "";
                                }
                                objEWayBill.transDocDate = lstEWayAPI[0].TransDate;
                                objEWayBill.tripSheetEwbBills = lstBillNos;
                                sRequestData = JsonConvert.SerializeObject(objEWayBill, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                sServiceName = "GENCEWB";
                                sMethodName = "Consolidated E Way Bill";
                            }
                            else//Regen Consolidated Consolidated
                            {
                                // Regeneration sends the common trip sheet number, the first
                                // voucher's vehicle, origin, mode and document, and the shared
                                // reason with its lstReasonU name.
                                RegenConsolEWB objEWayBill = new RegenConsolEWB();
                                // The trip sheet number is converted to a 64-bit number, so
                                // non-numeric text throws into the catch.
                                objEWayBill.tripSheetNo = Convert.ToInt64(lstEWayAPI[0].TripsheetNo);
                                objEWayBill.vehicleNo = lstEWayAPI[0].VehicleNo;
                                objEWayBill.fromPlace = sFromPlace;
                                objEWayBill.fromState = iFromState;
                                if (lstEWayAPI[0].TransModeCode == 5)
                                {
                                    objEWayBill.transMode = "1";
                                }
                                else if (lstEWayAPI[0].TransModeCode == 6)
                                {
                                    objEWayBill.transMode = "4";
                                }
                                else
                                {
                                    objEWayBill.transMode = Convert.ToString(lstEWayAPI[0].TransModeCode);
                                }
                                objEWayBill.transDocNo = lstEWayAPI[0].TransDocNo;
                                // Unlike consolidation, the document date is sent even when the
                                // document number is empty.
                                objEWayBill.transDocDate = lstEWayAPI[0].TransDate;
                                // The reason is the same for every voucher, as checked above, so
                                // the first voucher's value stands for all.
                                objEWayBill.reasonCode = lstEWayAPI[0].UpdateVehicleReason;
                                objEWayBill.reasonRem = lstReasonU.Where(x => x.ID == lstEWayAPI[0].UpdateVehicleReason).ToList()[0].Name;
                                sRequestData = JsonConvert.SerializeObject(objEWayBill, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                sServiceName = "REGENTRIPSHEET";
                                sMethodName = "Regen Consolidate E Way Bill";
                                sReasonCode = Convert.ToString(lstReason.Where(y => y.ID > 0).ToList().Where(x => (x.Name.Substring(0, 1) == "U") && Convert.ToInt32(x.Name.Substring(1, 1)) == lstEWayAPI[0].UpdateVehicleReason).ToList()[0].ID);
                            }

                            if (!string.IsNullOrWhiteSpace(sRequestData))
                            {
                                using (new OverrideCursor(Cursors.Wait))
                                {
                                    EwaybillResponse objResponse = new EwaybillResponse();
                                    // For one combined call, voucher type 0 and an empty invoice
                                    // number are passed, because the request covers several
                                    // vouchers.
                                    if (objBLEWaybill.EWaybillAPI(lPrefId, 0, "", objPref.sCompanyCode, lstEWayAPI[0].PrefGSTIN, objGSTEWayBill.UserName, objGSTEWayBill.Password, sRequestData, sServiceName, sMethodName, sReasonCode, iRemaingDistance.ToString(), sTripSheetNo, true, ref objResponse, ref ErrorMessage))
                                    {
                                        //UPDATE GRID WITH CURRRENT RESULTS
                                        foreach (EWayBillExcelJSON item in lstEWayAPI)
                                        {
                                            if (iBtnType == 6)//Consolidate
                                            {
                                                // The new consolidated number and date from the
                                                // response are written to the row of every voucher
                                                // in the batch.
                                                fgBulkEWayBill.SetCellText(item.GridRowNo, "TripsheetNo", objResponse.cEwbNo);
                                                fgBulkEWayBill.SetCellText(item.GridRowNo, "TripsheetDt", objResponse.cEwbDate);

                                                // The trip sheet number and date are saved to each
                                                // voucher's stored extra fields, and shown in the
                                                // grid, only after a successful call.
                                                objBLGen.UpdateExtraFieldData(iCompId, item.VType, item.InvNo, "TripsheetNo", objResponse.cEwbNo, ref ErrorMessage);
                                                // The extra-field updates share ErrorMessage, and
                                                // their outcome does not change the result of this
                                                // method.
                                                objBLGen.UpdateExtraFieldData(iCompId, item.VType, item.InvNo, "TripsheetDt", objResponse.cEwbDate, ref ErrorMessage);
                                            }
                                            else
                                            {
                                                // When regenerating, the reason code and new trip
                                                // sheet number are saved for every voucher in the
                                                // batch.
                                                objBLGen.UpdateExtraFieldData(iCompId, item.VType, item.InvNo, "EWBReason", sReasonCode, ref ErrorMessage);
                                                // The returned trip sheet number replaces the grid
                                                // value of every voucher in the batch.
                                                fgBulkEWayBill.SetCellText(item.GridRowNo, "TripsheetNo", objResponse.tripSheetNo);
                                                objBLGen.UpdateExtraFieldData(iCompId, item.VType, item.InvNo, "TripsheetNo", objResponse.tripSheetNo, ref ErrorMessage);
                                            }
                                        }
                                        // The returned number becomes the success text. An empty
                                        // response leaves sEWayBills empty.
                                        if (iBtnType == 6)
                                        {
                                            if (!string.IsNullOrWhiteSpace(objResponse.cEwbNo))
                                            {
                                                // Button 6 reports the consolidated number, and
                                                // button 7 reports the trip sheet number.
                                                sEWayBills = objResponse.cEwbNo;
                                            }
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrWhiteSpace(objResponse.tripSheetNo))
                                            {
                                                sEWayBills = objResponse.tripSheetNo;
                                            }
                                        }
                                    }
                                    else if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                    {
                                        // validateMessage is still empty at this point, so this
                                        // sets it to the error text wrapped in brackets.
                                        validateMessage = (string.IsNullOrWhiteSpace(validateMessage) ? "" : "\n") + "[" + ErrorMessage + "]";
                                    }
                                }
                            }
                        }
                        #endregion
                        // Any recorded error makes the result 1, even though successful vouchers
                        // have already been sent and written back to the grid.
                        if (!string.IsNullOrWhiteSpace(validateMessage))
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("Error :\n" + validateMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            return 1;//0: Dialog-No, 1: Error, 2: Success
                        }

                        // The success text depends on the button. Every button except Part B
                        // quotes the collected numbers; for example, generation with "111,222"
                        // shows "E-Way Bill No.(s) 111,222 Generated Successfully".
                        switch (iBtnType)
                        {
                            case 0:
                                validateMessage = "E-Way Bill No.(s) " + sEWayBills + " Generated Successfully";
                                break;
                            case 1:
                                validateMessage = "Vehicle No. Updated Successfully for selected E-Way Bill No.(s)";
                                break;
                            case 2:
                                validateMessage = "E-Way Bill No.(s) " + sEWayBills + " Cancelled Successfully";
                                break;
                            case 3:
                                validateMessage = "E-Way Bill No.(s) " + sEWayBills + " Rejected Successfully";
                                break;
                            case 4:
                                validateMessage = "E-Way Bill No.(s) " + sEWayBills + " Transporter Updated Successfully";
                                break;
                            case 5:
                                validateMessage = "E-Way Bill No.(s) " + sEWayBills + " Validity Extended Successfully";
                                break;
                            case 6:
                                validateMessage = "TripSheet No. " + sEWayBills + " Generated Successfully";
                                break;
                            case 7:
                                validateMessage = "TripSheet No. " + sEWayBills + " Regenerated Successfully";
                                break;
                        }
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            // The success box uses the information icon, unlike the error boxes,
                            // and 2 is returned only on this path.
                            FMessageBox.Show(validateMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        return 2;//0: Dialog-No, 1: Error, 2: Success
                    }
                    else
                    {
                        // No ticked row had data, so nothing was sent. The method then reaches the
                        // final return 0.
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            FMessageBox.Show("Selection is mandatory in grid", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, an index lookup or the service layer ends up here.
                // It is shown, logged, and reported as 1.
                using (new OverrideCursor(Cursors.Arrow))
                {
                    // The exception message is shown under the same caption and error icon as the
                    // other error dialogs.
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // The log line holds the current time, the class and method names and the
                // exception message. No stack trace is written.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] EwayBillAPI : " + ex.Message);
                return 1;//0: Dialog-No, 1: Error, 2: Success
            }
            // Reached after a failed first-pass check or when nothing was selected. Both count as
            // "nothing done" (0).
            return 0;//0: Dialog-No, 1: Error, 2: Success
        }
    }
}
