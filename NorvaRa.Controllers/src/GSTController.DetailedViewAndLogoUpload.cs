/*
 * Compares one selected purchase voucher from the books with the matching GSTR-2A rows, and
 * separately uploads a company logo to a remote API. GSTR2ADetaileView1 loads the company
 * preferences and rebuilds the GSTR-2A data with FillGSTR2Data, using the B2B, CDNR and downloaded
 * lists held in Session. It then picks out the rows on each side that share the selected invoice
 * number and GSTIN, and pads the two sides to the same length. It renders both sides as HTML
 * tables, tinting the cells that differ, and returns them as JSON. ConvertionOfImage checks an
 * uploaded image, encodes it as base64, posts it as JSON to the configured API and echoes it back
 * as a data URI; GetBase64StringForImage does the same encoding for a file on disk.
 */
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing.Drawing2D;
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
        #region GSTR1 Detailed view start here

        /// <summary>
        /// Only lstSelected[0] is used, so any further selected rows are ignored. The reply is an
        /// empty body unless gridname is fgMismatchedData or fgDNAAccounts, the selection is
        /// non-empty and its VNo is not blank. Otherwise it is JSON with connectionValue true, or
        /// connectionValue false with the exception message when any step throws.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR2ADetaileView1(int iCompanyId, string gridname, string sDate, List<GSTRFields> lstSelected, GSTR1Filter objfilter)
        {
            // Passed to FillGSTR2Data as the profile and left empty here.
            string sProfile = string.Empty;

            // The company's preferences, as the GSTR-2A data loads them, for the filter and the books side.
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId), ref strError);
            // Turns the posted filter into the list form that FillGSTR2Data takes.
            List<GSTR1Filter> lstFIlters = GSTRFilterdata(iCompanyId, objfilter);

            // Builds the GSTR-2A data and later supplies the GSTIN company name.
            GSTR2AW objGSTR2AW = new GSTR2AW();
            string strCompanyGSTIN = string.Empty;
            string strPurchaseName = string.Empty;
            // FillGSTR2Data fills this through ref with the books-side invoices, and the selected
            // voucher is looked up in it.
            List<B2BIMPRCMInvoices> lstAccountData = new List<B2BIMPRCMInvoices>();
            try
            {
                List<GSTR2Report> lstB2B = new List<GSTR2Report>();
                // Each Session list falls back to an empty list when its key is unset, so the
                // calls and lookups below get an empty list rather than null.
                if (Session["lstG2B2B"] != null)
                {
                    lstB2B = (List<GSTR2Report>)Session["lstG2B2B"];
                }
                List<GSTR2Report> lstCDNR = new List<GSTR2Report>();
                if (Session["lstG2CDNR"] != null)
                {
                    lstCDNR = (List<GSTR2Report>)Session["lstG2CDNR"];
                }
                // lstDBGST, read from the Session key lstDVGST, is the source of the GSTR-2A rows
                // for both grids.
                List<GSTR2Report> lstDBGST = new List<GSTR2Report>();
                if (Session["lstDVGST"] != null)
                {
                    lstDBGST = (List<GSTR2Report>)Session["lstDVGST"];
                }

                // GetSEDatesQry sets these two through ref while it builds the date condition;
                // spaces are stripped from sDate first. Both values are passed on to
                // FillGSTR2Data.
                int iStartDDMMCmp = 0;
                int iEndDDMMCmp = 0;
                string sDateCondition = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iStartDDMMCmp, ref iEndDDMMCmp);

                // The lookups below depend on lstAccountData and strCompanyGSTIN, which this call
                // writes back through ref.
                G2OnlineData data = objGSTR2AW.FillGSTR2Data(iCompanyId, true, sDateCondition, objPref, lstB2B, lstCDNR, sProfile, sDate, lstFIlters, sCustFilterQry, ref lstAccountData, ref strCompanyGSTIN, iStartDDMMCmp, iEndDDMMCmp, null);
                if (gridname == "fgMismatchedData" || gridname == "fgDNAAccounts")
                {
                    // An empty selection skips all the work and falls through to the empty reply.
                    if (lstSelected.Count > 0)
                    {
                        List<B2BIMPRCMInvoices> selectedData = new List<B2BIMPRCMInvoices>();
                        List<GSTR2Report> compairdata = new List<GSTR2Report>();

                        // A null VNo raises an exception here, and the catch turns it into a
                        // connectionValue false reply.
                        if (lstSelected[0].VNo.ToString() != "")
                        {
                            string sCV = string.Empty;
                            string sBillNo = string.Empty;
                            string sBillDate = string.Empty;

                            // The voucher type, number, date and GSTIN of the first selected row
                            // are the key used to match books invoices.
                            int VoucherType = Convert.ToInt32(lstSelected[0].VoucherType);
                            string sVNo = Convert.ToString(lstSelected[0].VNo);
                            string sVDate = Convert.ToString(lstSelected[0].VDate);
                            string sGSTN = Convert.ToString(lstSelected[0].GSTIN);

                            // The bill number and date are read only for the mismatched grid, so
                            // for fgDNAAccounts both stay empty.
                            if (gridname == "fgMismatchedData")
                            {
                                // When BillNo is null, both values stay empty, and the GSTR-2A
                                // lookup below then searches by voucher number instead.
                                if (lstSelected[0].BillNo != null)
                                {
                                    sBillNo = Convert.ToString(lstSelected[0].BillNo);
                                    sBillDate = Convert.ToString(lstSelected[0].BillDate);
                                }
                                else
                                {
                                    sBillNo = string.Empty;
                                    sBillDate = string.Empty;
                                }
                            }

                            // A blank or whitespace voucher number skips the comparison and leads
                            // to the empty reply.
                            if (!string.IsNullOrWhiteSpace(sVNo))
                            {
                                if (gridname == "fgDAAccounts")
                                {
                                    selectedData = lstAccountData.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    if (selectedData.Count() > 0)
                                    {
                                        for (int i = 0; i < selectedData.Count(); i++)
                                        {
                                            compairdata.Add(new GSTR2Report
                                            {
                                                VType = selectedData[i].VType,
                                                VName = selectedData[i].VName,
                                                InvNo = selectedData[i].InvNo,
                                                InvDate = selectedData[i].InvDate,
                                                BillNo = selectedData[i].BillNo,
                                                BillDate = selectedData[i].BillDate,
                                                GSTIN = selectedData[i].GSTIN,
                                                CustomerVendor = selectedData[i].CustomerVendor,
                                                BusinessType = selectedData[i].BusinessType,
                                                HSNSAC = selectedData[i].HSN,
                                                InvValue = Convert.ToDecimal(selectedData[i].InvValue),
                                                TaxableValue = Convert.ToDecimal(selectedData[i].TaxableValue),
                                                CGST = Convert.ToDecimal(selectedData[i].CGST),
                                                SGST = Convert.ToDecimal(selectedData[i].SGST),
                                                IGST = Convert.ToDecimal(selectedData[i].IGST),
                                                Cess = Convert.ToDecimal(selectedData[i].Cess),
                                                Rate = Convert.ToDecimal(selectedData[i].Rate)
                                            });
                                        }
                                    }
                                }
                                else if (gridname == "fgMismatchedData")
                                {
                                    // sCV holds the party name for the IECV field of the reply; it
                                    // stays empty when CustomerVendor is blank.
                                    if (Convert.ToString(lstSelected[0].CustomerVendor) != "")
                                    {
                                        sCV = Convert.ToString(lstSelected[0].CustomerVendor);
                                    }
                                    // Books rows must match all four keys exactly, including the
                                    // date string as it is stored, so a date written in another
                                    // format finds nothing.
                                    selectedData = lstAccountData.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    if (selectedData.Count() > 0)
                                    {
                                        for (int i = 0; i < selectedData.Count(); i++)
                                        {
                                            compairdata.Add(new GSTR2Report
                                            {
                                                VType = selectedData[i].VType,
                                                VName = selectedData[i].VName,
                                                InvNo = selectedData[i].InvNo,
                                                InvDate = selectedData[i].InvDate,
                                                BillNo = selectedData[i].BillNo,
                                                BillDate = selectedData[i].BillDate,
                                                GSTIN = selectedData[i].GSTIN,
                                                CustomerVendor = selectedData[i].CustomerVendor,
                                                BusinessType = selectedData[i].BusinessType,
                                                HSNSAC = selectedData[i].HSN,
                                                InvValue = Convert.ToDecimal(selectedData[i].InvValue),
                                                TaxableValue = Convert.ToDecimal(selectedData[i].TaxableValue),
                                                CGST = Convert.ToDecimal(selectedData[i].CGST),
                                                SGST = Convert.ToDecimal(selectedData[i].SGST),
                                                IGST = Convert.ToDecimal(selectedData[i].IGST),
                                                Cess = Convert.ToDecimal(selectedData[i].Cess),
                                                Rate = Convert.ToDecimal(selectedData[i].Rate)
                                            });
                                        }
                                    }
                                    //check all data slashes or dashes wise
                                    foreach (GSTR2Report item in lstDBGST)
                                    {
                                        // Rewrites each GSTR-2A row's InvDate in place, turning
                                        // dashes into slashes, so 05-04-2020 becomes 05/04/2020.
                                        string sNewDate = item.InvDate;
                                        sNewDate = sNewDate.Replace('-', '/');
                                        item.InvDate = sNewDate;
                                    }
                                    // Searching by bill needs both the bill number and the bill
                                    // date, yet the match itself compares only InvNo with the bill
                                    // number and GSTIN. Otherwise InvNo is compared with the
                                    // voucher number. The result becomes the whole GSTR-2A side.
                                    if (!string.IsNullOrWhiteSpace(sBillNo) && !string.IsNullOrWhiteSpace(sBillDate))
                                    {
                                        compairdata = lstDBGST.Where(x => x.InvNo == sBillNo && x.GSTIN == sGSTN).ToList();
                                    }
                                    else
                                        compairdata = lstDBGST.Where(x => x.InvNo == sVNo && x.GSTIN == sGSTN).ToList();
                                }
                                else if (gridname == "fgDNAAccounts")
                                {
                                    // In this grid only the GSTR-2A side is searched and
                                    // selectedData stays empty. The date takes part in the match,
                                    // so the selected date and every row date are first changed to
                                    // use slashes.
                                    sVDate = sVDate.Replace('-', '/');
                                    if (Convert.ToString(lstSelected[0].CustomerVendor) != "")
                                    {
                                        sCV = Convert.ToString(lstSelected[0].CustomerVendor);
                                    }
                                    foreach (GSTR2Report item in lstDBGST)
                                    {
                                        string sNewDate = item.InvDate;
                                        sNewDate = sNewDate.Replace('-', '/');
                                        item.InvDate = sNewDate;
                                    }
                                    // For example, a selected date of 05-04-2020 and a stored date
                                    // of 05-04-2020 are both compared as 05/04/2020, so the dash
                                    // form matches too.
                                    compairdata = lstDBGST.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN).ToList();
                                }

                                strPurchaseName = objGSTR2AW.GetGSTINCompanyName();

                                // ieCount counts the GSTR-2A rows and iaCount counts the books
                                // rows.
                                int ieCount = compairdata.Count();
                                int iaCount = selectedData.Count();

                                // Pads the shorter list with all-zero rows so both lists have the
                                // same count, which lets the loop below read compairdata[j] and
                                // selectedData[j] together. Example: 1 GSTR-2A row and 3 books
                                // rows add 2 zero rows to compairdata, while 0 and 0 leave both
                                // lists empty.
                                if (ieCount < iaCount)
                                {
                                    for (var i = 0; i < iaCount - ieCount; i++)
                                    {
                                        compairdata.Add(new GSTR2Report
                                        {
                                            Rate = 0,
                                            InvValue = 0,
                                            CGST = 0,
                                            SGST = 0,
                                            IGST = 0,
                                            Cess = 0
                                        });
                                    }
                                }

                                // This is the reverse case: in fgDNAAccounts selectedData starts
                                // empty, so it gets one zero row for each GSTR-2A row.
                                if (ieCount > iaCount)
                                {
                                    for (var i = 0; i < ieCount - iaCount; i++)
                                    {
                                        selectedData.Add(new B2BIMPRCMInvoices
                                        {
                                            Rate = 0,
                                            InvValue = 0,
                                            CGST = 0,
                                            SGST = 0,
                                            IGST = 0,
                                            Cess = 0
                                        });
                                    }
                                }

                                // Both tables use the same seven columns. sIEData starts with its
                                // table open, while the books rows collect in sAData and are
                                // wrapped in a table later.
                                string sIEData = string.Empty;
                                sIEData += "<table class=\"table table-hover table-bordered pursal-tax-table\">";
                                sIEData += "<thead><tr>";
                                sIEData += "<th>Rate</th>";
                                sIEData += "<th>InvValue</th>";
                                sIEData += "<th>TaxableValue</th>";
                                sIEData += "<th>CGST</th>";
                                sIEData += "<th>SGST</th>";
                                sIEData += "<th>IGST</th>";
                                sIEData += "<th>Cess</th>";
                                sIEData += "</tr></thead>";

                                string sAData = string.Empty;
                                // Row j on one side is compared with row j on the other, so rows
                                // are paired by their position in the lists, not by rate or HSN.
                                for (int j = 0; j < compairdata.Count; j++)
                                {
                                    // Both tables share these cell colours, so a difference tints
                                    // the same cell on both sides.
                                    string sBGRate = "white";
                                    string sBGInvV = "white";
                                    string sBGTAXV = "white";
                                    string sBGCGST = "white";
                                    string sBGSGST = "white";
                                    string sBGIGST = "white";
                                    string sBGCess = "white";

                                    // Each of the seven amounts is compared exactly as a decimal.
                                    // Any difference, such as CGST 90.00 against 90.50, gives that
                                    // column a light blue background marked !important.
                                    if (compairdata[j].Rate != Convert.ToDecimal(selectedData[j].Rate))
                                    {
                                        sBGRate = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].InvValue != Convert.ToDecimal(selectedData[j].InvValue))
                                    {
                                        sBGInvV = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].TaxableValue != Convert.ToDecimal(selectedData[j].TaxableValue))
                                    {
                                        sBGTAXV = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].CGST != Convert.ToDecimal(selectedData[j].CGST))
                                    {
                                        sBGCGST = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].SGST != Convert.ToDecimal(selectedData[j].SGST))
                                    {
                                        sBGSGST = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].IGST != Convert.ToDecimal(selectedData[j].IGST))
                                    {
                                        sBGIGST = "#ADD8E6 !important";
                                    }
                                    if (compairdata[j].Cess != Convert.ToDecimal(selectedData[j].Cess))
                                    {
                                        sBGCess = "#ADD8E6 !important";
                                    }

                                    //IE Report
                                    if (compairdata[j].Rate == 0 && compairdata[j].InvValue == 0 && compairdata[j].CGST == 0 && compairdata[j].TaxableValue == 0 && compairdata[j].SGST == 0 && compairdata[j].IGST == 0 && compairdata[j].Cess == 0)
                                    {
                                        // A row whose amounts are all zero is left out, which
                                        // keeps padding rows hidden; a real row with only zero
                                        // amounts is left out as well. Its partner row on the
                                        // other side can still appear with tinted cells.
                                        sIEData += "";
                                    }
                                    else
                                    {
                                        sIEData += "<tr>";
                                        // F02 with the invariant culture prints two decimals with
                                        // a dot separator, so 18 prints as 18.00 whatever the
                                        // server culture.
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGRate + ";\">" + Convert.ToString(compairdata[j].Rate.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGInvV + ";\">" + Convert.ToString(compairdata[j].InvValue.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGTAXV + ";\">" + Convert.ToString(compairdata[j].TaxableValue.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGCGST + ";\">" + Convert.ToString(compairdata[j].CGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGSGST + ";\">" + Convert.ToString(compairdata[j].SGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGIGST + ";\">" + Convert.ToString(compairdata[j].IGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "<td style=\"text-align:right;background-color:" + sBGCess + ";\">" + Convert.ToString(compairdata[j].Cess.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sIEData += "</tr>";
                                    }

                                    //App Data
                                    if (selectedData[j].Rate == 0 && selectedData[j].InvValue == 0 && selectedData[j].CGST == 0 && selectedData[j].TaxableValue == 0 && selectedData[j].SGST == 0 && selectedData[j].IGST == 0 && selectedData[j].Cess == 0)
                                    {
                                        // The books side follows the same rule: a row with
                                        // all-zero amounts adds nothing.
                                        sAData += "";
                                    }
                                    else
                                    {
                                        sAData += "<tr>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGRate + ";\">" + Convert.ToString(selectedData[j].Rate.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGInvV + ";\">" + Convert.ToString(selectedData[j].InvValue.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGTAXV + ";\">" + Convert.ToString(selectedData[j].TaxableValue.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGCGST + ";\">" + Convert.ToString(selectedData[j].CGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGSGST + ";\">" + Convert.ToString(selectedData[j].SGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGIGST + ";\">" + Convert.ToString(selectedData[j].IGST.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "<td style=\"text-align:right;background-color:" + sBGCess + ";\">" + Convert.ToString(selectedData[j].Cess.ToString("F02", CultureInfo.InvariantCulture)) + "</td>";
                                        sAData += "</tr>";
                                    }

                                }
                                // Closes the GSTR-2A table after every row pair has been written.
                                sIEData += "</table>";

                                string sEData = string.Empty;
                                // The books table is built only for the mismatched grid;
                                // fgDNAAccounts replies with the GSTR-2A table alone.
                                if (gridname == "fgMismatchedData")
                                {
                                    sEData += "<table class=\"table table-hover table-bordered pursal-tax-table\">";
                                    sEData += "<thead><tr>";
                                    sEData += "<th>Rate</th>";
                                    sEData += "<th>InvValue</th>";
                                    sEData += "<th>TaxableValue</th>";
                                    sEData += "<th>CGST</th>";
                                    sEData += "<th>SGST</th>";
                                    sEData += "<th>IGST</th>";
                                    sEData += "<th>Cess</th>";
                                    sEData += "</tr></thead>";
                                    sEData += sAData;
                                    sEData += "</table>";
                                }

                                if (gridname == "fgDNAAccounts")
                                {
                                    // The header fields come from the first GSTR-2A row. If no
                                    // GSTR-2A row matched, compairdata is empty, compairdata[0]
                                    // throws, and the catch replies with connectionValue false.
                                    // IEBillNo carries sBillNo, which is always empty for this
                                    // grid.
                                    var data1 = new { connectionValue = true, iedata = sIEData, IEInvoiceNo = compairdata[0].InvNo, IEInvoiceDate = compairdata[0].InvDate, IEBillNo = sBillNo, IEBillDate = compairdata[0].BillDate, IEGSTINNo = compairdata[0].GSTIN, IECV = sCV, gridnameF = gridname };
                                    JObject jsonReply = JObject.FromObject(data1);
                                    return Content(jsonReply.ToString());
                                }
                                else if (gridname == "fgMismatchedData")
                                {
                                    // Sends both tables, with header fields from the first row of
                                    // each side. When a side was padded and has no real rows, its
                                    // header fields come from a zero row whose invoice fields are
                                    // unset.
                                    var data2 = new { connectionValue = true, iedata = sIEData, IEInvoiceNo = compairdata[0].InvNo, IEInvoiceDate = compairdata[0].InvDate, IEGSTINNo = compairdata[0].GSTIN, IECV = sCV, gridnameF = gridname, adata = sEData, AInvoiceNo = selectedData[0].InvNo, AInvoiceDate = selectedData[0].InvDate, ABillNo = selectedData[0].BillNo, ABillDate = selectedData[0].BillDate, AGSTINNO = selectedData[0].GSTIN, ACV = selectedData[0].CustomerVendor };
                                    JObject jsonReply = JObject.FromObject(data2);
                                    return Content(jsonReply.ToString());
                                }

                            }
                        }
                    }
                }
                // Reached when the grid name, the selection or the voucher number does not
                // qualify; the client then gets an empty body, not JSON.
                return Content("");
            }
            catch (Exception ex)
            {
                // The log line carries the current time and the method name; only the message goes
                // back in the JSON reply.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : GSTR2ADetaileView1" + ex.Message);
                var data = new { connectionValue = false, Message = ex.Message };
                JObject jsonReply = JObject.FromObject(data);
                return Content(jsonReply.ToString());
            }
        }
        #endregion"
        #region upload image view in company settings
        /// <summary>
        /// Both paths store iCompanyId in Session, and only the path with a file also stores the
        /// session id. Every reply is JSON with success and responseText.
        /// </summary>
        [HttpPost]
        public ActionResult ConvertionOfImage(HttpPostedFileBase Imagefile, int iCompanyId, string SessionId = "")
        {
            // A missing or zero-length upload goes to the else branch.
            if (Imagefile != null && Imagefile.ContentLength > 0)
            {
                // GSTWriteLog must be present and numeric, or this line throws; a value of 1 turns
                // on the request and response logging below.
                int LogRespons = Convert.ToInt32(ConfigurationManager.AppSettings["GSTWriteLog"].ToString());
                Session["CompanyId"] = iCompanyId;
                Session["sSessionId"] = SessionId;
                // Only these three extensions are accepted.
                string[] extensions = { ".jpg", ".gif", ".png" };

                // The extension is lowercased so that .PNG also passes; the check looks only at
                // the file name, not the file content.
                var ext = Path.GetExtension(Imagefile.FileName).ToLower();

                // 1024 * 1024 is 1,048,576 bytes, and the error message divides it back to give 1
                // MB.
                int maxContentLength = 1024 * 1024; //1 MB
                if (!extensions.Contains(ext))
                {
                    return Json(new { success = false, responseText = "Please select valid image file" });
                }
                else if (Imagefile.ContentLength > maxContentLength)//if condition checks the allowed size
                {
                    return Json(new { success = false, responseText = "Your file is too large, maximum allowed size is: " + (maxContentLength / (1024 * 1024)) + " MB" });
                }
                else
                {
                    // Reads exactly ContentLength bytes from the request stream and closes the
                    // reader before encoding.
                    byte[] data = null;
                    BinaryReader br = new BinaryReader(Imagefile.InputStream);
                    data = br.ReadBytes(Imagefile.ContentLength);
                    br.Close();
                    string md = Convert.ToBase64String(data);

                    // The API call is made only when the encoded string has content.
                    if (!string.IsNullOrWhiteSpace(md))
                    {
                        // The payload is a Test object whose data array holds one LogoData
                        // carrying the base64 logo.
                        List<LogoData> NewID = new List<LogoData>();
                        NewID.Add(new LogoData
                        {
                            CompanyLogo = md
                        });
                        Test StingJSonParm = new Test
                        {
                            data = NewID.ToArray()
                        };
                        JavaScriptSerializer jSearializer = new JavaScriptSerializer();
                        string JsonData = jSearializer.Serialize(StingJSonParm);
                        // The three logging steps below, like this one, run only when GSTWriteLog
                        // is 1.
                        if (LogRespons == 1)
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : " + JsonData);
                        }
                        // The base URL comes from the web config key Focus8APIURL, and
                        // /Company/CompanyLogo is appended to it.
                        string urlDBmodel = BLGeneralW.GetWebConfigValue("Focus8APIURL");
                        using (var clientDBCall = new System.Net.WebClient())
                        {
                            clientDBCall.Headers.Add("Content-Type", "application/json");
                            // The caller's SessionId is sent in the fsessionid header, so the
                            // default empty string sends an empty header.
                            clientDBCall.Headers.Add("fsessionid", SessionId);
                            if (LogRespons == 1)
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : " + urlDBmodel + "/Company/CompanyLogo");
                            }
                            if (LogRespons == 1)
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo JSON : " + JsonData);
                            }
                            // UploadString sends the JSON as a POST. No catch surrounds the call,
                            // so a failed request throws out of the action.
                            String responsecall = clientDBCall.UploadString(urlDBmodel + "/Company/CompanyLogo", JsonData);
                            if (LogRespons == 1)
                            {
                                Focus.Common.DataStructs.FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : " + responsecall);
                            }
                            JavaScriptSerializer serializerdata = new JavaScriptSerializer();
                            // The reply is parsed into RootObjectData and its message is logged
                            // whatever GSTWriteLog is set to; the result does not change what the
                            // action returns.
                            RootObjectData values = serializerdata.Deserialize<RootObjectData>(responsecall);
                            Focus.Common.DataStructs.FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : " + values.message);
                        }
                    }

                    // Success is returned once the file passes the checks. The prefix declares
                    // image/png even for .jpg and .gif uploads.
                    return Json(new { success = true, responseText = "data:image/png;base64," + md });
                }
            }
            else
            {
                // Only the company id is stored on this path.
                Session["CompanyId"] = iCompanyId;
                return Json(new { success = false, responseText = "Please select image file." });
            }

        }
        //Method to convert an image at a path into base64 string format
        public static string GetBase64StringForImage(string imgPath)
        {
            // ReadAllBytes loads the whole file at once, and a missing or unreadable path throws
            // here.
            byte[] imageBytes = System.IO.File.ReadAllBytes(imgPath);
            return Convert.ToBase64String(imageBytes);
        }
        #endregion
    }
}
