/*
 * Renders GST documents as HTML strings for display or printing. GenerateOnlinePrint turns an
 * e-way bill print object into a printable page with a QR image and a Code 128 barcode, each
 * embedded as a base64 PNG data URI. Whether PrintObj.Mode is blank decides between a full e-Way
 * Bill layout with Part-A and Part-B and a shorter Part-A slip. GenerateEinvoicePreview renders a
 * single-row summary table of e-invoice value totals, hiding some columns for the bCNDN case.
 * Neither method keeps state between calls, so they can be called in any order.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.Mvc;
using DataTable = System.Data.DataTable;
using GSTN = Focus.GSTN.API.Models;
using DradeVel.UI;
using Focus.GSTN.API.Models.EWayBill;
using BarcodeLib;
using SysImg = System.Drawing.Imaging;
using QRCoder;
using DradeVel.Help;
using Focus.Transactions.DataStructs;
using System.Globalization;
using System.Security.Cryptography;
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.EInvoice;
using ClosedXML.Excel;

namespace NorvaRa.Controllers {
    public partial class GSTTriggersController : Controller {
        /// <summary>
        /// Builds the page in three steps. It encodes the two images first, then the header table,
        /// then a second table of labelled rows that both branches leave open until the closing
        /// footer rows. Mode is tested three times with the same condition, so the header, the
        /// Part-A labels and the Part-B/footer stay consistent for one call.
        /// </summary>
        public string GenerateOnlinePrint(GSTN.EWayBill.PrintEWB PrintObj) {
            string strHtmlContent = string.Empty;
            // The QR payload is plain text, not base64: bill number, Entered_By and bill date
            // joined by "/", e.g. "123/ABC/01-01-2024" for those three values.
            string _qrBase64Data = PrintObj.EWay_Bill_no + "/" + PrintObj.Entered_By + "/" + PrintObj.EWay_Bill_Date;
            string strBarCode = string.Empty;
            string strQR = string.Empty;
            using (var stream = new MemoryStream()) {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // ECC level L is the lowest QR error-correction level, which gives the densest
                // code with the fewest modules for this short payload.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(_qrBase64Data, QRCodeGenerator.ECCLevel.L);
                QRCode qrCode = new QRCode(qrCodeData);
                // GetGraphic(20) draws each QR module as 20 pixels. The PNG bytes are read back
                // from the same stream while it is still open. This QR data URI is kept in
                // strBarCode and shown in the header only when Mode is set.
                using (Bitmap bitMap = qrCode.GetGraphic(20)) {
                    bitMap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    strBarCode = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
                }
            }

            // A Code 128 barcode of the bill number alone. Its data URI is kept in strQR and
            // placed near the bottom of both layouts.
            BarcodeLib.Barcode b = new BarcodeLib.Barcode();
            b.Encode(BarcodeLib.TYPE.CODE128, PrintObj.EWay_Bill_no);
            MemoryStream ms = new MemoryStream();
            b.SaveImage(ms, BarcodeLib.SaveTypes.PNG);
            ms.Seek(0, SeekOrigin.Begin);
            strQR = "data:image/png;base64," + Convert.ToBase64String(ms.GetBuffer());

            strHtmlContent += "<table align='center' width='100%' border='0' cellspacing='0' cellpadding='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;padding:25px 0px 0px 0px'>";
            strHtmlContent += "<tbody><tr><td style='border:none'><table width='100%' border='0' cellspacing='5' cellpadding='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'>";
            strHtmlContent += "<tbody><tr><td><p align='center'><span style='font-size:20px;font-family:Algerian;'>E-WAY BILL SYSTEM</span></p></td></tr>";
            // A non-blank Mode selects the full e-Way Bill header with the QR image. A blank or
            // whitespace Mode gives the "Part - A Slip" header with no QR. Both branches close the
            // header tables.
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode)) {
                strHtmlContent += "<tr><td style='border: none;'></td></tr><tr><td><p align='center' style='margin-top: 20px;'><span><strong style='font-size: 16px;'>e-Way Bill</strong></span></p></td></tr>";
                strHtmlContent += "<tr><td><p align='center'><span><img style='width:115px;' src='" + strBarCode + "'></span></p></td></tr></tbody></table></td></tr></tbody></table>";
            } else {
                strHtmlContent += "<tr><td style='border: none;'></td></tr><tr><td><p align='center' style='margin-top: 20px;'><span><strong style='font-size: 16px;'>Part - A Slip</strong></span></p></td></tr></tbody></table></td></tr></tbody></table>";
            }
            // The full layout labels the rows E-Way Bill No/Date/Generated By and adds Valid
            // Until. The slip reuses the same fields under Unique No./Entered Date/Entered By and
            // has no Valid Until row.
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode)) {
                strHtmlContent += "<table align='center' width='60%' border='0' cellspacing='0' cellpadding='7' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'><tbody>";
                strHtmlContent += "<tr style='font-size:9px;'><td width='35%'>E-Way Bill No:</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>E-Way Bill Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_Date) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Generated By:</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.Generated_By) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Valid From:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_From) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Valid Until:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_To) + "</strong></td></tr>";
                // The IRN, Ack No and Ack Date rows appear only when IRNNumber has non-whitespace
                // content. AckNo and AckDt are not checked on their own.
                if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber)) {
                    strHtmlContent += "<tr style='font-size:9px;'><td>IRN:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.IRNNumber) + "</strong></td></tr>";
                    strHtmlContent += "<tr style='font-size:9px;'><td>Ack No:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckNo) + "</strong></td></tr>";
                    strHtmlContent += "<tr style='font-size:9px;'><td>Ack Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckDt) + "</strong></td></tr>";
                }
                // The Part-A divider ends both branches identically, so the rows below are shared
                // by both layouts.
                strHtmlContent += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-A</strong></td></tr>";
            } else {
                strHtmlContent += "<table align='center' width='60%' border='0' cellspacing='0' cellpadding='7' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'><tbody>";
                strHtmlContent += "<tr style='font-size:9px;'><td width='35%'>Unique No.</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Entered Date</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_Date) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Entered By</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.Generated_By) + "</strong></td></tr>";
                strHtmlContent += "<tr style='font-size:9px;'><td>Valid From:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_From) + "</strong></td></tr>";
                if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber)) {
                    strHtmlContent += "<tr style='font-size:9px;'><td>IRN:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.IRNNumber) + "</strong></td></tr>";
                    strHtmlContent += "<tr style='font-size:9px;'><td>Ack No:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckNo) + "</strong></td></tr>";
                    strHtmlContent += "<tr style='font-size:9px;'><td>Ack Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckDt) + "</strong></td></tr>";
                }
                strHtmlContent += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-A</strong></td></tr>";
            }
            // Every free-text field goes through HtmlEncode before it is concatenated. This keeps
            // characters such as < or & in party names from altering the table markup.
            strHtmlContent += "<tr style='font-size:9px;'><td>GSTIN of Supplier</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.GSTIN_of_Supplier) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Place of Dispatch</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Place_of_Dispatch) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>GSTIN of Recipient</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.GSTIN_of_Recipient) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Place of Delivery</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Place_of_Delivery) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Document No.</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Document_No) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Document Date</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Document_Date) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Transaction Type</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Transaction_Type) + "</strong></td></tr>";
            // The value is converted to decimal and printed with two fixed decimals in invariant
            // culture after the rupee sign entity. For example, 1234.5 becomes 1234.50 with a dot
            // separator whatever the server culture.
            strHtmlContent += "<tr style='font-size:9px;'><td>Value of Goods</td><td><strong>&#x20b9;" + Convert.ToDecimal(PrintObj.Value_of_Goods).ToString("F02", CultureInfo.InvariantCulture) + "</strong></td></tr>";
            // Only one leading zero is added when the HSN code is shorter than four characters, so
            // "998" becomes "0998" but "99" becomes only "099". A null HSNCode throws here,
            // because Length is read before any check.
            strHtmlContent += "<tr style='font-size:9px;'><td>HSN Code</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.HSNCode.Length < 4 ? "0" + PrintObj.HSNCode : PrintObj.HSNCode) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Reason for Transportation</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Reason_for_Transportation) + "</strong></td></tr>";
            strHtmlContent += "<tr style='font-size:9px;'><td>Transporter</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Transporter) + "</strong></td></tr>";
            // Only the full layout gets the Part-B transport table, and its seven headers must
            // stay in step with the seven cells written below.
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode)) {
                strHtmlContent += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-B</strong></td></tr>";
                strHtmlContent += "<tr><td colspan=2><table align='center' width='100%' border='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:8px;border:1px solid gray;'>";
                // The CEWB and multi-vehicle columns are always printed as "-", because this
                // method has no data for them.
                strHtmlContent += "<tr><th>Mode</th><th>Vehicle/Trans<br />Doc No & Dt.</th><th>From</th><th>Entered Date</th><th>Entered By</th><th>CEWB<br /> No.<br />(if any)</th><th>Multi<br /> Veh.Info<br />(if any)</th></tr>";
                strHtmlContent += "<tbody>";
                strHtmlContent += "<tr style='font-size:9px;'>";
                strHtmlContent += "<td>" + HttpUtility.HtmlEncode(PrintObj.Mode) + "</td>";
                strHtmlContent += "<td>" + HttpUtility.HtmlEncode(PrintObj.Veh_No_or_Transdoc_No) + "</td>";
                strHtmlContent += "<td>" + HttpUtility.HtmlEncode(PrintObj.FromPlace) + "</td>";
                strHtmlContent += "<td>" + HttpUtility.HtmlEncode(PrintObj.Entered_Date) + "</td>";
                strHtmlContent += "<td>" + HttpUtility.HtmlEncode(PrintObj.Entered_By) + "</td>";
                strHtmlContent += "<td>-</td>";
                strHtmlContent += "<td>-</td>";
                strHtmlContent += "</tr>";
                strHtmlContent += "</tbody></table></td></tr>";
                // The barcode image is followed by the bill number in small text, so the number
                // can still be read if the barcode does not scan. The footer rows then close the
                // table opened in the Mode branch above.
                strHtmlContent += "<tr><td colspan=2 style='padding: 0px;'><p align='center' style='margin-top: 25px;'><span><img style='height: 30px;width: 100px;' src='" + strQR + "'></span></p></td></tr>";
                strHtmlContent += "<tr><td colspan=2 style='padding: 0px;'><p align='center'><span><strong style='font-size: 8px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></span></p></td></tr>";
                strHtmlContent += "<tr><td colspan=2 style='padding: 10px 0px 0px 0px;'><hr style='margin: 0;'/></td></tr><tr style='font-size:6px;'><td colspan=2 style='padding: 0;'>Generated from FOCUS</tr></tbody></table>";
            } else {
                // The slip skips Part-B and the printed number but still shows the barcode and
                // closes the same open table.
                strHtmlContent += "<tr><td colspan=2 style='padding: 0px;'><p align='center' style='margin-top: 25px;'><span><img style='height: 30px;width: 100px;' src='" + strQR + "'></span></p></td></tr>";
                strHtmlContent += "<tr><td colspan=2 style='padding: 10px 0px 0px 0px;'><hr style='margin: 0;'/></td></tr><tr style='font-size:6px;'><td colspan=2 style='padding: 0;'>Generated from FOCUS</tr></tbody></table>";
            }
            // The caller gets a bare HTML fragment with no html or body wrapper. The images are
            // inline, so no other files are needed to render it.
            return strHtmlContent;
        }

        /// <summary>
        /// Produces a header row and one value row with the same column order. With bCNDN true, the
        /// Footer Disc. and Footer R.Off columns are still written but hidden, and the other-charge
        /// header reads "OthChrg" instead of "Footer OthChrg".
        /// </summary>
        public string GenerateEinvoicePreview(bool bCNDN, ValDtls ValDtls) {
            string strHtmlContent = string.Empty;
            strHtmlContent += "<table class='table table-hover table-bordered pursal-tax-table'>";
            strHtmlContent += "<thead> ";
            strHtmlContent += "<tr> ";
            strHtmlContent += "<th><label class='control-label glabel'>Taxable Value</label></th> ";
            strHtmlContent += "<th><label class='control-label glabel'>CGST</label></th> ";
            strHtmlContent += "<th><label class='control-label glabel'>SGST</label></th> ";
            strHtmlContent += "<th><label class='control-label glabel'>IGST</label></th> ";
            strHtmlContent += "<th><label class='control-label glabel'>Cess/NonAdvl</label></th> ";
            strHtmlContent += "<th><label class='control-label glabel'>S.Cess/NonAdvl</label></th> ";
            // The hidden columns are written rather than left out so that every table has ten
            // columns whichever way bCNDN is set.
            if (bCNDN) {
                strHtmlContent += "<th style='display:none;'><label class='control-label glabel'>Footer Disc.</label></th> ";
                strHtmlContent += "<th><label class='control-label glabel'>OthChrg</label></th> ";
                strHtmlContent += "<th style='display:none;'><label class='control-label glabel'>Footer R.Off</label></th> ";
            } else {
                strHtmlContent += "<th><label class='control-label glabel'>Footer Disc.</label></th> ";
                strHtmlContent += "<th><label class='control-label glabel'>Footer OthChrg</label></th> ";
                strHtmlContent += "<th><label class='control-label glabel'>Footer R.Off</label></th> ";
            }
            strHtmlContent += "<th><label class='control-label glabel'>Invoice Value</label></th> ";
            strHtmlContent += "</tr> ";
            strHtmlContent += "</thead> ";

            // Each value cell uses text-align-last: right so the numbers line up on the right
            // edge. The values are inserted through their default string conversion, with no
            // number formatting applied here.
            strHtmlContent += "<tbody class='operation-params'> ";
            strHtmlContent += "<tr> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.AssVal + "</label></td> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.CgstVal + "</label></td> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.SgstVal + "</label></td> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.IgstVal + "</label></td> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.CesVal + "</label></td> ";
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.StCesVal + "</label></td> ";
            // This branch must mirror the header branch above, because adding or hiding a column
            // on only one side would shift every value after it under the wrong heading.
            if (bCNDN) {
                strHtmlContent += "<td style='text-align-last: right;display:none;'><label class='control-label glabel' >" + ValDtls.Discount + "</label></td> ";
                strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.OthChrg + "</label></td> ";
                strHtmlContent += "<td style='text-align-last: right;display:none;'><label class='control-label glabel' >" + ValDtls.RndOffAmt + "</label></td> ";
            } else {
                strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.Discount + "</label></td> ";
                strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.OthChrg + "</label></td> ";
                strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.RndOffAmt + "</label></td> ";
            }
            // The invoice total is taken from TotInvVal as given and is not recomputed from the
            // other columns, so any rounding comes from whoever filled in ValDtls.
            strHtmlContent += "<td style='text-align-last: right;'><label class='control-label glabel' >" + ValDtls.TotInvVal + "</label></td> ";
            strHtmlContent += "</tr> ";
            strHtmlContent += "</tbody> ";
            strHtmlContent += "</table> ";

            return strHtmlContent;
        }
    }
}
