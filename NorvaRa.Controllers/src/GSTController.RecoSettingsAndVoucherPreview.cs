/*
 * Builds HTML fragments for two GST reconciliation screens. ReconciliationSettings loads the
 * tolerance values for a company and setting name through BLReconciliationSettings and returns
 * them as a table of editable inputs. GetVoucherPreview depends on a G2BITC object already being
 * stored in Session["G2BITCData"]. It takes the book rows (FocusData) that share the voucher
 * number and type, and the portal rows (JsonData) that share the given bill number and business
 * type. It returns JSON holding a status, a message and a side-by-side comparison table in which
 * highlighted rows are turned red.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using System.Globalization;
using DradeVel.DataStructs;
using PagedList;
using System.Dynamic;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using Newtonsoft.Json.Serialization;
using Focus.Common.DataStructs;
using Focus.Masters.BL;
using DocumentFormat.OpenXml.Wordprocessing;
using ClosedXML.Excel;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;
using System.Reflection.Emit;
using Microsoft.CSharp.RuntimeBinder;
using System.Drawing.Imaging;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Reco Settings

        //this function is used to get gst settings data in the grid on change of selection
        [HttpPost]
        public string ReconciliationSettings(int iCompanyId, string Name)
        {
            // Passed by ref so the business layer can report a message; this method does not read
            // it afterwards.
            string sMsg = string.Empty;
            BLReconciliationSettings bl = new BLReconciliationSettings();

            // The five tolerance fields of the returned settings object fill the five rows below,
            // one input each, in the order Taxable Value, CGST, SGST, IGST, Cess.
            RecoSettings s = bl.GetReconciliationSettings(iCompanyId, Name, ref sMsg);
            // The markup is built by plain string concatenation and returned as the raw response
            // body, not as JSON.
            string sbtable = string.Empty;

            #region Header

            // The header row names the two columns: the particular and the tolerance that is
            // ignored in either direction.
            sbtable += "<table class=\"table table-hover table-bordered pursal-tax-table\">";
            sbtable += "<thead><tr>";
            sbtable += "<th>Particulars</th>";
            sbtable += "<th>Ignore Differences up to +/-</th>";
            sbtable += "</tr></thead>";
            #endregion

            #region Row

            sbtable += "<tr><td>Taxable Value</td>";
            // The value attribute is written without quotes. This works because "F02" with the
            // invariant culture yields only digits, a dot and possibly a leading minus, with no
            // spaces. For example, 1.5 becomes value=1.50. The input ids (txtTxVal, txtCGST and so
            // on) are what page script must use to read the edited values back.
            sbtable += "<td class='tableTd'> <input style = 'text-align: right;' id='txtTxVal' type='text' class='form-control input-sm gtextbox' value=" + s.TaxableValue.ToString("F02", CultureInfo.InvariantCulture) + " onkeypress='return decimalNum(event)'></td></tr>";

            sbtable += "<tr><td>CGST</td>";
            sbtable += "<td class='tableTd'> <input style = 'text-align: right;' id='txtCGST' type='text' class='form-control input-sm gtextbox' value=" + s.CGST.ToString("F02", CultureInfo.InvariantCulture) + " onkeypress='return decimalNum(event)'></td></tr>";

            sbtable += "<tr><td>SGST</td>";
            sbtable += "<td class='tableTd'> <input style = 'text-align: right;' id='txtSGST' type='text' class='form-control input-sm gtextbox' value=" + s.SGST.ToString("F02", CultureInfo.InvariantCulture) + " onkeypress='return decimalNum(event)'></td></tr>";

            sbtable += "<tr><td>IGST</td>";
            sbtable += "<td class='tableTd'> <input style = 'text-align: right;' id='txtIGST' type='text' class='form-control input-sm gtextbox' value=" + s.IGST.ToString("F02", CultureInfo.InvariantCulture) + " onkeypress='return decimalNum(event)'></td></tr>";

            sbtable += "<tr><td>Cess</td>";
            sbtable += "<td class='tableTd'> <input style = 'text-align: right;' id='txtCess' type='text' class='form-control input-sm gtextbox' value=" + s.Cess.ToString("F02", CultureInfo.InvariantCulture) + " onkeypress='return decimalNum(event)'></td></tr>";

            #endregion

            #region Footer

            // Only a thead is opened; the data rows are appended directly after it and the table
            // is closed here.
            sbtable += "</table>";

            #endregion
            // The caller receives the whole table as one HTML string.
            return sbtable;

        }
        #endregion
        #region Reco
        /// <summary>
        /// InvNo and VType pick the book rows, and JsonBillNo picks the portal rows. GSTIN is not
        /// read in this method. When either side has no rows, the response has Status false, the
        /// message "No data available" and an empty VoucherDetails.
        /// </summary>
        public ActionResult GetVoucherPreview(string InvNo, int VType, string GSTIN, string JsonBillNo)
        {
            // This is the Status flag in the response; it becomes true only when both sides have
            // rows.
            bool bsItemsFound = false;
            string Output = string.Empty;
            string sResultMessage = string.Empty;
            #region Reco



            G2BITC G2BITCData = new G2BITC();
            // The comparison data lives only in session. If it is absent, the method stops at once
            // with Status false and "Session expired.", and the response carries no VoucherDetails
            // field.
            if (Session["G2BITCData"] != null)
            {
                G2BITCData = (G2BITC)Session["G2BITCData"];
            }
            else
            {
                return Json(new { Status = bsItemsFound, Message = "Session expired." });
            }
            // More than one book row can share a voucher number and type, for example one row per
            // tax line. Their count later decides whether expandable detail rows are drawn.
            var MatchedData = G2BITCData.FocusData.Where(x => x.InvNo == InvNo && x.VType == VType).ToList();
            List<GSTR2Report> JsonData = new List<GSTR2Report>();
            string BusinessType = string.Empty;

            // The business type of the first book row drives the portal filter. If no book rows
            // match, it stays empty and the final check reports no data.
            if (MatchedData != null && MatchedData.Count > 0)
            {
                BusinessType = MatchedData[0].BusinessType;
            }
            // A blank JsonBillNo leaves JsonData empty, so the preview falls through to "No data
            // available".
            if (!string.IsNullOrWhiteSpace(JsonBillNo))
            {
                string DocType = string.Empty;
                // Purchase debit and credit notes are looked up under the CDNR business type,
                // narrowed by DocType: "C" for DN-Purchase and "D" for CN-Purchase. Every other
                // business type is matched by bill number and type alone.
                if (BusinessType == "DN-Purchase")
                {
                    BusinessType = "CDNR";
                    DocType = "C";
                }
                else if (BusinessType == "CN-Purchase")
                {
                    BusinessType = "CDNR";
                    DocType = "D";
                }

                // DocType is set only in the two note cases above, so this choice mirrors that
                // mapping.
                if (!string.IsNullOrWhiteSpace(DocType))
                {
                    JsonData = G2BITCData.JsonData.Where(x => x.InvNo == JsonBillNo && x.BusinessType == BusinessType && x.DocType == DocType).ToList();
                }
                else
                {
                    JsonData = G2BITCData.JsonData.Where(x => x.InvNo == JsonBillNo && x.BusinessType == BusinessType).ToList();
                }
            }
            // Both sides must have at least one row, because every row below indexes
            // MatchedData[0] and JsonData[0].
            if (MatchedData.Count > 0 && JsonData.Count > 0)
            {
                int icount = MatchedData.Count;

                bsItemsFound = true;
                // Descriptive fields are taken from the first row on each side and HTML-encoded
                // before insertion. The first empty cell in each row keeps the column layout
                // aligned with the expandable rows.
                Output += "<tr><td></td><td>Voucher Type</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].VName) + "</td><td>" + HttpUtility.HtmlEncode(JsonData[0].VName) + "</td></tr>";
                // Each red-highlight flag is read from the first book row only, and colours the
                // whole comparison row.
                Output += "<tr " + (MatchedData[0].bGSTNColor ? "style=color:red;" : "") + "><td></td><td>GSTIN</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].GSTIN) + "</td><td>" + HttpUtility.HtmlEncode(JsonData[0].GSTIN) + "</td></tr>";
                // Voucher number and date exist only on the book side, so the portal cell is left
                // empty.
                Output += "<tr><td></td><td>Voucher No</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].InvNo) + "</td><td></td></tr>";
                Output += "<tr><td></td><td>Voucher Date</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].InvDate) + "</td><td></td></tr>";
                // This test uses the book row's own business type, not the local variable that may
                // have been rewritten to CDNR above.
                if (MatchedData[0].BusinessType == "IMP" || MatchedData[0].BusinessType == "SEZ")
                {
                    // For IMP and SEZ, the book column shows the bill-of-entry number and date
                    // instead of the bill number and date. The portal column always shows
                    // JsonBillNo and the first portal row's InvDate.
                    Output += "<tr " + (MatchedData[0].bBillNoColor ? "style=color:red;" : "") + "><td></td><td>Bill No</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].BillofEntryNo) + "</td><td>" + HttpUtility.HtmlEncode(JsonBillNo) + "</td></tr>";
                    Output += "<tr " + (MatchedData[0].bBillDateColor ? "style=color:red;" : "") + "><td></td><td>Bill Date</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].BillofEntryDate) + "</td><td>" + HttpUtility.HtmlEncode(JsonData[0].InvDate) + "</td></tr>";
                }
                else
                {
                    Output += "<tr " + (MatchedData[0].bBillNoColor ? "style=color:red;" : "") + "><td></td><td>Bill No</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].BillNo) + "</td><td>" + HttpUtility.HtmlEncode(JsonBillNo) + "</td></tr>";
                    Output += "<tr " + (MatchedData[0].bBillDateColor ? "style=color:red;" : "") + "><td></td><td>Bill Date</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].BillDate) + "</td><td>" + HttpUtility.HtmlEncode(JsonData[0].InvDate) + "</td></tr>";
                }
                // With several book rows, each tax row becomes a summary row with a toggle icon,
                // plus a hidden child table listing per-row values. The toggle passes the id of
                // the hidden row to show_hide_row. For example, with 2 book rows and 3 portal
                // rows, the totals add all 3 portal rows, while the child table lists only 2
                // pairs.
                if (icount > 1)
                {
                    // Totals are summed across all matched rows on each side and formatted to two
                    // decimals with a dot separator. For example, 1000 + 234.5 is shown as
                    // 1234.50.
                    Output += "<tr " + (MatchedData[0].bTaxableColor ? "style=color:red;" : "") + "><td onclick=\"show_hide_row('sub_row1');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>Taxable Value</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.TaxableValue).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.TaxableValue).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    Output += "<tr><td onclick=\"show_hide_row('sub_row0');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>CGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    // This row starts hidden (display:none) and is revealed client-side by the
                    // toggle whose argument matches its id.
                    Output += "<tr id='sub_row1' style='display:none;'><td></td>";
                    // colspan='999' lets the nested table span every column of the outer table,
                    // whatever its column count.
                    Output += "<td colspan='999'>";
                    Output += "<table class='table table-hover table-bordered pursal-tax-table ChildGrid'>";
                    Output += "<tbody>";

                    // Book and portal rows are paired by position; a book row with no portal row
                    // at its position shows an empty portal cell. Extra portal rows are not listed
                    // here, although the totals above include them.
                    for (int j = 0; j < icount; j++)
                    {
                        // The bounds check on JsonData.Count keeps a shorter portal list from
                        // throwing; the missing value shows as an empty cell.
                        Output += "<tr><td>Taxable Value</td><td style='text-align:right;'>" + Convert.ToString(MatchedData[j].TaxableValue.ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(j < JsonData.Count ? JsonData[j].TaxableValue.ToString("F02", CultureInfo.InvariantCulture) : "") + "</td></tr>";
                    }

                    Output += "</tbody>";
                    Output += "</table>";
                    Output += "</td>";
                    Output += "</tr>";
                }
                else
                {
                    // With a single book row, no child table is drawn. The portal side is still
                    // summed, so several portal rows collapse into one total.
                    Output += "<tr " + (MatchedData[0].bTaxableColor ? "style=color:red;" : "") + "><td></td><td>Taxable Value</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.TaxableValue).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.TaxableValue).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";

                }

                if (icount > 1)
                {
                    // This block follows the same summary-plus-child-table pattern as Taxable
                    // Value, for CGST, highlighted by bCGSTColor.
                    Output += "<tr " + (MatchedData[0].bCGSTColor ? "style=color:red;" : "") + "><td onclick=\"show_hide_row('sub_row1');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>CGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    Output += "<tr id='sub_row1' style='display:none;'><td></td>";
                    Output += "<td colspan='999'>";
                    Output += "<table class='table table-hover table-bordered pursal-tax-table ChildGrid'>";
                    Output += "<tbody>";
                    for (int j = 0; j < icount; j++)
                    {
                        // CGST values are paired by position exactly as in the Taxable Value child
                        // table.
                        Output += "<tr><td>CGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData[j].CGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(j < JsonData.Count ? JsonData[j].CGST.ToString("F02", CultureInfo.InvariantCulture) : "") + "</td></tr>";
                    }

                    Output += "</tbody>";
                    Output += "</table>";
                    Output += "</td>";
                    Output += "</tr>";

                }
                else
                {
                    // The single-row CGST case shows only the two totals.
                    Output += "<tr " + (MatchedData[0].bCGSTColor ? "style=color:red;" : "") + "><td></td><td>CGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.CGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                }
                if (icount > 1)
                {
                    // SGST uses the same pattern, with its own hidden row id sub_row2 so its
                    // toggle does not open another tax's details.
                    Output += "<tr " + (MatchedData[0].bSGSTColor ? "style=color:red;" : "") + "><td onclick=\"show_hide_row('sub_row2');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>SGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.SGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.SGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    Output += "<tr id='sub_row2' style='display:none;'><td></td>";
                    Output += "<td colspan='999'>";
                    Output += "<table class='table table-hover table-bordered pursal-tax-table ChildGrid'>";
                    Output += "<tbody>";
                    for (int j = 0; j < icount; j++)
                    {
                        // SGST values are paired by position, with an empty portal cell where the
                        // portal list is shorter.
                        Output += "<tr><td>SGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData[j].SGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(j < JsonData.Count ? JsonData[j].SGST.ToString("F02", CultureInfo.InvariantCulture) : "") + "</td></tr>";
                    }

                    Output += "</tbody>";
                    Output += "</table>";
                    Output += "</td>";
                    Output += "</tr>";

                }
                else
                {
                    // The single-row SGST case shows only the totals, highlighted by bSGSTColor.
                    Output += "<tr " + (MatchedData[0].bSGSTColor ? "style=color:red;" : "") + "><td></td><td>SGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.SGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.SGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";

                }
                if (icount > 1)
                {


                    // IGST follows the same layout, keyed to sub_row3 and highlighted by
                    // bIGSTColor.
                    Output += "<tr " + (MatchedData[0].bIGSTColor ? "style=color:red;" : "") + "><td onclick=\"show_hide_row('sub_row3');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>IGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.IGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.IGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    Output += "<tr id='sub_row3' style='display:none;'><td></td>";
                    Output += "<td colspan='999'>";
                    Output += "<table class='table table-hover table-bordered pursal-tax-table ChildGrid'>";
                    Output += "<tbody>";
                    for (int j = 0; j < icount; j++)
                    {
                        // IGST values are paired by index j across both lists.
                        Output += "<tr><td>IGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData[j].IGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(j < JsonData.Count ? JsonData[j].IGST.ToString("F02", CultureInfo.InvariantCulture) : "") + "</td></tr>";
                    }

                    Output += "</tbody>";
                    Output += "</table>";
                    Output += "</td>";
                    Output += "</tr>";


                }
                else
                {
                    // The single-row IGST case shows only the totals on each side.
                    Output += "<tr " + (MatchedData[0].bIGSTColor ? "style=color:red;" : "") + "><td></td><td>IGST</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.IGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.IGST).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";

                }
                if (icount > 1)
                {
                    // Cess completes the tax rows, keyed to sub_row4 and highlighted by
                    // bCessColor.
                    Output += "<tr " + (MatchedData[0].bCessColor ? "style=color:red;" : "") + "><td onclick=\"show_hide_row('sub_row4');\" style='text-align-last: center;'><span class='glyphicon glyphicon-menu-down'></span></td><td>CESS</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.Cess).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.Cess).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                    Output += "<tr id='sub_row4' style='display:none;'><td></td>";
                    Output += "<td colspan='999'>";
                    Output += "<table class='table table-hover table-bordered pursal-tax-table ChildGrid'>";
                    Output += "<tbody>";
                    for (int j = 0; j < icount; j++)
                    {
                        // Cess values are paired by position, like the other child tables.
                        Output += "<tr><td>CESS</td><td style='text-align:right;'>" + Convert.ToString(MatchedData[j].Cess.ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(j < JsonData.Count ? JsonData[j].Cess.ToString("F02", CultureInfo.InvariantCulture) : "") + "</td></tr>";
                    }

                    Output += "</tbody>";
                    Output += "</table>";
                    Output += "</td>";
                    Output += "</tr>";
                }
                else
                {


                    // The single-row Cess case shows the two summed values only.
                    Output += "<tr " + (MatchedData[0].bCessColor ? "style=color:red;" : "") + "><td></td><td>CESS</td><td style='text-align:right;'>" + Convert.ToString(MatchedData.Sum(x => x.Cess).ToString("F02", CultureInfo.InvariantCulture)) + "</td><td style='text-align:right;'>" + Convert.ToString(JsonData.Sum(x => x.Cess).ToString("F02", CultureInfo.InvariantCulture)) + "</td></tr>";
                }
                // The integer flags map 0 to "N" and 1 to "Y"; any other value leaves the cell
                // empty. Only the first row on each side is shown.
                Output += "<tr><td></td><td>RevChrg</td><td>" + (MatchedData[0].iRevChrg == 0 ? "N" : MatchedData[0].iRevChrg == 1 ? "Y" : "") + "</td><td>" + (JsonData[0].iRevChrg == 0 ? "N" : JsonData[0].iRevChrg == 1 ? "Y" : "") + "</td></tr>";
                // ITC availability uses the same 0/1 to N/Y mapping as reverse charge.
                Output += "<tr><td></td><td>ITC Avbl</td><td>" + (MatchedData[0].iITCAvbl == 0 ? "N" : MatchedData[0].iITCAvbl == 1 ? "Y" : "") + "</td><td>" + (JsonData[0].iITCAvbl == 0 ? "N" : JsonData[0].iITCAvbl == 1 ? "Y" : "") + "</td></tr>";
                // The return period is taken from the first row on each side, with no comparison
                // highlight.
                Output += "<tr><td></td><td>Return Period</td><td>" + HttpUtility.HtmlEncode(MatchedData[0].ReturnPeriod) + "</td><td>" + HttpUtility.HtmlEncode(JsonData[0].ReturnPeriod) + "</td></tr>";

            }
            else
            {
                // This covers a missing voucher, a blank bill number and a portal search that
                // found nothing.
                sResultMessage = "No data available";
            }
            #endregion

            // VoucherDetails contains only tr elements, so the caller must place them inside its
            // own table.
            return Json(new { Status = bsItemsFound, Message = sResultMessage, VoucherDetails = Output });
        }
        #endregion
    }
}
