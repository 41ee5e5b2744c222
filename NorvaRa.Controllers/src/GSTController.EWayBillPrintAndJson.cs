/*
 * Builds two outputs for e-way bills: a printable HTML page for one bill and a JSON export of
 * selected grid rows. GenerateOnlinePrint turns a PrintEWB into one HTML string. It embeds a QR
 * image from GenerateQRCODE, a CODE128 barcode of the bill number and, for a cancelled bill, a
 * stamp image, each as an inline base64 data URI. A blank or non-blank Mode selects between a
 * Part-A slip and the full e-Way Bill layout. Ewaybill_JSON loads the company's GST preferences
 * and a row list kept in Session under "staticlstEWayBillData", and hands both with the grid rows
 * to EwayBillW.GenerateEWBJSON, sharing the strError field for error text.
 */
using DradeVel.DataStructs;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {       
        #region Methods

        /// <summary>
        /// Returns the markup of one bill as a single div.page string. The same blank-Mode test is
        /// repeated for the header, the first field rows and the closing block, so the header,
        /// field rows and footer of one call always come from the same layout.
        /// </summary>
        public string GenerateOnlinePrint(PrintEWB PrintObj)
        {
            string Html = string.Empty;

            // The QR payload is the bill number, Entered_By and bill date joined by slashes. A
            // null part becomes empty text, which leaves two slashes side by side.
            string combineString = PrintObj.EWay_Bill_no + "/" + PrintObj.Entered_By + "/" + PrintObj.EWay_Bill_Date;            

            // The result goes straight into the src of the QR img in the full e-Way Bill header.
            // It is built even for the Part-A slip, which never shows it.
            string qrcode = GenerateQRCODE(combineString);
            string tempQRCodeBase64 = string.Empty;
            string cancelImgBase64 = string.Empty;
            string cancelImgTag = string.Empty;

            // Any non-blank cancel date marks the bill as cancelled. The stamp file is read from
            // the site's Content/images folder on every such call and inlined as base64, so the
            // page needs no separate image request.
            if (!string.IsNullOrWhiteSpace(PrintObj.EWay_Bill_CancelDate))
            {
                string strCancelled = Server.MapPath("~/Content/images/cancelewb.png");

                using (Image image = Image.FromFile(strCancelled))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        // Saving in RawFormat keeps the file's own encoding, while the data URI
                        // prefix below always declares png.
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        cancelImgBase64 = Convert.ToBase64String(imageBytes);

                        cancelImgBase64 = "data:image/png;base64," + cancelImgBase64;

                        // Absolute positioning with percentage margins draws the stamp over the
                        // tables instead of pushing them down. It is emitted straight after the
                        // opening div, ahead of the header table.
                        cancelImgTag = "<img width='300' height='250' style='position: absolute;margin-left : 30% !important;margin-top : 20% !important;' src='" + cancelImgBase64 + "'>";
                    }
                }
            }

            // The barcode encodes only the bill number, not the slash-joined QR payload.
            BarcodeLib.Barcode barcode = new BarcodeLib.Barcode();
            barcode.Encode(BarcodeLib.TYPE.CODE128, PrintObj.EWay_Bill_no);            

            MemoryStream ms = new MemoryStream();
            // The barcode PNG is written into memory and then rewound. Its buffer becomes a data
            // URI; despite its name, tempQRCodeBase64 holds this barcode, shown near the foot of
            // both layouts.
            barcode.SaveImage(ms, BarcodeLib.SaveTypes.PNG);
            ms.Seek(0, SeekOrigin.Begin);

            tempQRCodeBase64 = "data:image/png;base64," + Convert.ToBase64String(ms.GetBuffer());

            // The outer wrapper div opens here and is closed only at the end of the method. The
            // header title table follows the optional cancel stamp.
            Html += "<div class='page'>";
            Html += cancelImgTag;
            Html += "<table align='center' width='100%' border='0' cellspacing='0' cellpadding='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;padding:25px 0px 0px 0px'>";
            Html += "<tbody><tr><td style='border:none'><table width='100%' border='0' cellspacing='5' cellpadding='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'>";
            Html += "<tbody><tr><td><p align='center'><span style='font-size:20px;font-family:Algerian;'>E-WAY BILL SYSTEM</span></p></td></tr>";

            #region Part B
            // A non-blank Mode means Part-B transport details exist. That case gets the "e-Way
            // Bill" title and the QR image; otherwise only the "Part - A Slip" title is shown,
            // with no QR.
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
            {
                Html = Html + "<tr><td style='border: none;'></td></tr><tr><td><p align='center' style='margin-top: 20px;margin-bottom: 0px;'><span><strong style='font-size: 16px;'>e-Way Bill</strong></span></p></td></tr>";
                Html = Html + "<tr><td><p align='center' style='margin: 0;'><span><img style='width:115px;' src='" + qrcode + "'></span></p></td></tr>";               
            }
            #endregion Part B
            #region Part A
            else
            {
                Html = Html + "<tr><td style='border: none;'></td></tr><tr><td><p align='center' style='margin-top: 20px;margin-bottom: 0px;'><span><strong style='font-size: 16px;'>Part - A Slip</strong></span></p></td></tr>";
            }
            #endregion Part A

            // Both nested header tables are closed before the field table starts, so the header
            // markup is complete whichever title was written.
            Html += "</tbody></table></td></tr></tbody></table>";

            #region Part B
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
            {
                // The 60% wide field table opened here stays open through the shared rows below
                // and is closed in the final Part-B or Part-A block.
                Html += "<table align='center' width='60%' border='0' cellspacing='0' cellpadding='7' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'><tbody>";
                Html = Html + "<tr style='font-size:9px;'><td width='35%'>E-Way Bill No:</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>E-Way Bill Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_Date) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Generated By:</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.Generated_By) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Valid From:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_From) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Valid Until:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_To) + "</strong></td></tr>";
                // IRN rows appear only when IRNNumber is non-blank. Ack No and Ack Date are then
                // printed alongside it even if they are empty.
                if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber))
                {
                    Html = Html + "<tr style='font-size:9px;'><td>IRN:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.IRNNumber) + "</strong></td></tr>";
                    Html = Html + "<tr style='font-size:9px;'><td>Ack No:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckNo) + "</strong></td></tr>";
                    Html = Html + "<tr style='font-size:9px;'><td>Ack Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckDt) + "</strong></td></tr>";
                }
                Html += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-A</strong></td></tr>";
            }
            #endregion Part B
            #region Part A
            else
            {
                Html += "<table align='center' width='60%' border='0' cellspacing='0' cellpadding='7' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:14px;'><tbody>";
                // The slip reuses the same fields under other labels: the bill number as Unique
                // No., the bill date as Entered Date and Generated_By as Entered By. It has no
                // Valid Until row.
                Html = Html + "<tr style='font-size:9px;'><td width='35%'>Unique No.</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Entered Date</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_Date) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Entered By</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.Generated_By) + "</strong></td></tr>";
                Html = Html + "<tr style='font-size:9px;'><td>Valid From:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Valid_From) + "</strong></td></tr>";

                if (!string.IsNullOrWhiteSpace(PrintObj.IRNNumber))
                {
                    Html = Html + "<tr style='font-size:9px;'><td>IRN:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.IRNNumber) + "</strong></td></tr>";
                    Html = Html + "<tr style='font-size:9px;'><td>Ack No:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckNo) + "</strong></td></tr>";
                    Html = Html + "<tr style='font-size:9px;'><td>Ack Date:</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.AckDt) + "</strong></td></tr>";
                }
                Html += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-A</strong></td></tr>";

            }
            #endregion Part A
            // These rows are shared by both layouts. Every text value passes through HtmlEncode,
            // so characters such as < or & in the data print as text instead of altering the
            // markup.
            Html = Html + "<tr style='font-size:9px;'><td>GSTIN of Supplier</td><td><strong style='font-size: 11px;'>" + HttpUtility.HtmlEncode(PrintObj.GSTIN_of_Supplier) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>Place of Dispatch</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Place_of_Dispatch) + "</strong></td></tr>";

            Html = Html + "<tr style='font-size:9px;'><td>GSTIN of Recipient</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.GSTIN_of_Recipient) + "</strong></td></tr>";

            Html = Html + "<tr style='font-size:9px;'><td>Place of Delivery</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Place_of_Delivery) + "</strong></td></tr>";
            

            Html = Html + "<tr style='font-size:9px;'><td>Document No.</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Document_No) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>Document Date</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Document_Date) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>Transaction Type</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Transaction_Type) + "</strong></td></tr>";
            // Value of Goods is not encoded but converted to decimal and formatted with two
            // decimals under the invariant culture, after a rupee-sign entity. For example, 1234.5
            // prints as ₹1234.50, with a dot as the decimal separator whatever the server culture.
            Html = Html + "<tr style='font-size:9px;'><td>Value of Goods</td><td><strong>" + "&#x20b9;" + Convert.ToDecimal(PrintObj.Value_of_Goods).ToString("F02",CultureInfo.InvariantCulture) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>HSN Code</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.HSNCode) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>Reason for Transportation</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Reason_for_Transportation) + "</strong></td></tr>";
            Html = Html + "<tr style='font-size:9px;'><td>Transporter</td><td><strong>" + HttpUtility.HtmlEncode(PrintObj.Transporter) + "</strong></td></tr>";

            #region Part B
            if (!string.IsNullOrWhiteSpace(PrintObj.Mode))
            {
                // Part-B adds a nested table holding one row for the transport entry on this bill.
                // The CEWB and multi-vehicle columns always print a dash.
                Html += "<tr><td colspan=2><hr style='margin: 0;'/></td></tr><tr style='font-size:9px;'><td colspan=2><strong>Part-B</strong></td></tr>";
                Html += "<tr><td colspan=2><table align='center' width='100%' border='0' style='color:#282828;font-family:Arial,Helvetica,sans-serif;font-size:8px;border:1px solid gray;'>";
                Html += "<tr><th>Mode</th><th>Vehicle/Trans<br />Doc No & Dt.</th><th>From</th><th>Entered Date</th><th>Entered By</th><th>CEWB<br /> No.<br />(if any)</th><th>Multi<br /> Veh.Info<br />(if any)</th></tr>";
                Html += "<tbody>";
                Html += "<tr style='font-size:9px;'>";
                Html = Html + "<td>" + HttpUtility.HtmlEncode(PrintObj.Mode) + "</td>";
                Html = Html + "<td>" + HttpUtility.HtmlEncode(PrintObj.Veh_No_or_Transdoc_No) + "</td>";
                Html = Html + "<td>" + HttpUtility.HtmlEncode(PrintObj.FromPlace) + "</td>";
                Html = Html + "<td>" + HttpUtility.HtmlEncode(PrintObj.Entered_Date) + "</td>";
                Html = Html + "<td>" + HttpUtility.HtmlEncode(PrintObj.Entered_By) + "</td>";                
                Html += "<td>-</td>";
                Html += "<td>-</td>";
                Html += "</tr>";
                Html += "</tbody></table></td></tr>";
                // The barcode is printed with the bill number in small text beneath it. The footer
                // row then closes the field table opened earlier.
                Html = Html + "<tr><td colspan=2 style='padding: 0px;'><p align='center' style='margin-top: 25px;margin-bottom: 0px;'><span><img style='height: 30px;width: 100px;' src='" + tempQRCodeBase64 + "'></span></p></td></tr>";
                Html = Html + "<tr><td colspan=2 style='padding: 0px;'><p align='center' style='margin: 0;'><span><strong style='font-size: 8px;'>" + HttpUtility.HtmlEncode(PrintObj.EWay_Bill_no) + "</strong></span></p></td></tr>";
                
                Html += "<tr><td colspan=2 style='padding: 10px 0px 0px 0px;'><hr style='margin: 0;'/></td></tr><tr style='font-size:6px;'><td colspan=2 style='padding: 0;'>Generated from FOCUS</tr></tbody></table>";
            }
            #endregion Part B
            #region Part A
            else
            {
                // The slip ends with the same barcode but no number text under it. Its footer
                // closes the field table just as the Part-B branch does.
                Html = Html + "<tr><td colspan=2 style='padding: 0px;'><p align='center' style='margin-top: 25px;margin-bottom: 0px;'><span><img style='height: 30px;width: 100px;' src='" + tempQRCodeBase64 + "'></span></p></td></tr>";
                Html += "<tr><td colspan=2 style='padding: 10px 0px 0px 0px;'><hr style='margin: 0;'/></td></tr><tr style='font-size:6px;'><td colspan=2 style='padding: 0;'>Generated from FOCUS</tr></tbody></table>";
            }
            #endregion Part A
            // Closes the div.page wrapper opened at the start, so each call yields one
            // self-contained page block.
            Html += "</div>";

            return Html;
        }

        /// <summary>
        /// Returns JSON text for the grid rows in the date range passed as long values. The result
        /// is an empty string when the list is null or empty, or when any step throws.
        /// </summary>
        public string Ewaybill_JSON(int CompanyId, long lFromDate, long lTodate, List<EWayBillExcelJSON> lstGridData, bool ChkProductName, List<EWBTransactionType> lstEWBTransactionType)
        {
            DradeVel.BL.BL_DateTime objBL_DateTime = new DradeVel.BL.BL_DateTime();
            EwayBillW objEwayBill =  new EwayBillW();
            string strStaticlstData = string.Empty;
            try
            {
                if (lstGridData != null)
                {
                    if (lstGridData.Count > 0)
                    {
                        // The year id is derived from the company. Preferences are then loaded for
                        // that company and year, with any error text written into strError.
                        int intYearId = Focus.Common.DataStructs.FConvert.GetYearId(CompanyId);
                        GSTPreferences objGSTPrefer = new DradeVel.BL.BLPreferences().GetPreferencesDetails(CompanyId, intYearId, ref strError);

                        List<EWayBillExcelJSON> lstDistData = new List<EWayBillExcelJSON>();
                        // Uses the list stored in the session when present. Otherwise an empty
                        // list is passed, so GenerateEWBJSON always receives a non-null second
                        // list.
                        if (Session["staticlstEWayBillData"] != null)
                        {
                            lstDistData = (List<EWayBillExcelJSON>)Session["staticlstEWayBillData"];
                        }
                        // strStaticlstData is assigned only after GenerateEWBJSON returns. If that
                        // call throws, the value stays empty for the catch path.
                        strStaticlstData = objEwayBill.GenerateEWBJSON(CompanyId, true, lFromDate, lTodate, lstGridData, lstDistData, ChkProductName, true, lstEWBTransactionType, objGSTPrefer, ref strError);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended with a timestamp to the log file and not
                // rethrown. The caller receives the still-empty string, so an empty result alone
                // does not tell failure from an empty grid.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] Ewaybill_JSON : " + ex.Message.ToString());
                return strStaticlstData;
            }
            return strStaticlstData;
        }

        #endregion Methods
    }
}
