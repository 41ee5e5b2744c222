/*
 * Builds HTML table fragments for a GST returns screen and sends them back inside JSON results, so
 * the page can insert them as markup. The HSN and invoice-wise actions filter table-summary
 * records that an earlier request must have stored in session under "TableSummary". The sub-grid
 * action reads "MainSummary" from session instead. If a key is empty, the cast yields null and the
 * following LINQ call throws; actions with a try block report that as status 1. Header names come
 * from NewGSTReturnsBLW by row index, so the cell order written here must stay aligned with them.
 * The upload action extracts a zip into a temporary folder, loads its first JSON file and returns
 * fixed match-summary rows.
 */
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// To Load Grid With Summary HSN Wise
        /// </summary>
        /// <param name="sDocNumber"></param>
        /// <param name="sDocDate"></param>
        /// <param name="iVoucherType"></param>
        /// <param name="irowindex"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Ret1ANX2HSNWiseGridCreation(string sDocNumber, string sDocDate, int iVoucherType, int irowindex)
        {
            // Any exception, including the one raised when the session list is missing, is turned
            // into a status 1 result carrying the exception message.
            try
            {
                // A voucher type of zero or below is rejected with status 1 before session data or
                // the business layer is touched.
                if (iVoucherType > 0)
                {
                    NewGSTReturnsBLW oGSTReturnBLW = new NewGSTReturnsBLW();
                    List<DradeVel.DataStructs.SummaryHSNWise> oSummaryHSN2 = new List<DradeVel.DataStructs.SummaryHSNWise>();
                    // The list is only read here, never written back, so the session copy stays as
                    // the earlier request left it.
                    List<Annexure1TableSummary> oNormalData = (List<Annexure1TableSummary>)Session["TableSummary"];
                    // Keeps records that match both the voucher type and the document number. For
                    // every row index except 9, records with an e-commerce GSTIN are also dropped;
                    // row 9 keeps both kinds. Example: with irowindex 3, a matching record whose
                    // EcommerceGSTIN is non-blank is excluded, while with irowindex 9 it stays.
                    List<Annexure1TableSummary> oHsnNormal = oNormalData.Where(x => x.VoucherType == iVoucherType && x.DocumentNumber == sDocNumber
                                                                       && ((irowindex != 9) ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                    if (oHsnNormal.Count > 0)
                    {
                        // Each matching record becomes one output row with no grouping, so a
                        // document with two HSN lines yields two rows even though the target
                        // fields are named as totals.
                        oSummaryHSN2 = oHsnNormal.Select(x =>
                        {
                            DradeVel.DataStructs.SummaryHSNWise o = new DradeVel.DataStructs.SummaryHSNWise();
                            o.DocNo = x.DocumentNumber;
                            o.DocDate = x.Documentdate;
                            o.HSNCode = x.HSN;
                            o.Totaltaxablevalue = x.TaxableValue;
                            o.TotalIntegratedtax = x.Integratedtax;
                            o.TotalCentraltax = x.Centraltax;
                            o.TotalStateUTtax = x.StateUTtax;
                            o.TotalCess = x.Cess;
                            return o;
                        }).ToList();
                    }
                    // Header names are looked up for this row index with the second argument 2;
                    // the invoice-wise grid passes 3 for its own set.
                    List<string> sColNames = oGSTReturnBLW.GetAnx2ColNames(irowindex, 2);
                    string row = string.Empty;
                    row += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
                    row += "<thead><tr>";
                    foreach (string sColName in sColNames)
                    {
                        row += "<th>" + sColName + "</th>";
                    }
                    row += "</tr></thead>";
                    row += "<tbody>";
                    // Each body row writes exactly six cells in a fixed order (HSN, taxable value,
                    // three taxes, cess), so the header list is expected to hold six names in the
                    // same order.
                    for (int i = 0; i < oSummaryHSN2.Count; i++)
                    {
                        row += "<tr>";
                        row += "<td>" + oSummaryHSN2[i].HSNCode + "</td>";
                        row += "<td style='text-align:right;'>" + oSummaryHSN2[i].Totaltaxablevalue + "</td>";
                        row += "<td style='text-align:right;'>" + oSummaryHSN2[i].TotalIntegratedtax + "</td>";
                        row += "<td style='text-align:right;'>" + oSummaryHSN2[i].TotalCentraltax + "</td>";
                        row += "<td style='text-align:right;'>" + oSummaryHSN2[i].TotalStateUTtax + "</td>";
                        row += "<td style='text-align:right;'>" + oSummaryHSN2[i].TotalCess + "</td>";
                        row += "</tr>";
                    }
                    row += "</tbody></table>";
                    // When nothing matched, the table has headers and an empty body but the status
                    // is still 0. The requested number and date are echoed back under docnoindex
                    // and docdateindex.
                    return Json(new { status = 0, data = row, docnoindex = sDocNumber, docdateindex = sDocDate });
                }
                else
                {
                    return Json(new { status = 1, data = "VoucherType Value Cannot be 0;" });
                }

            }
            catch (Exception ex)
            {
                return Json(new { status = 1, data = ex.Message.ToString() });
            }
        }

        /// <summary>
        /// Has no try block, so a missing session list or a failing business-layer call propagates
        /// out of the action instead of becoming a status field.
        /// </summary>
        [HttpPost]
        public ActionResult Ret1Anx2InvoiceWiseSummary(int irowIndex, string sGSTIN, string sCustVendCode)
        {
            NewGSTReturnsBLW oGSTReturnBLW = new NewGSTReturnsBLW();
            // The third argument 3 selects the header set for this invoice-wise grid, in contrast
            // to the 2 used by the HSN grid.
            List<string> sColNames = oGSTReturnBLW.GetAnx2ColNames(irowIndex, 3);
            // The row index is mapped to a business type, and that type is then matched against
            // each record's NRBusinessType below.
            string sBustype = oGSTReturnBLW.GetBusinessTypeByIndexAnn2(irowIndex);
            List<DradeVel.DataStructs.SummaryInvoiceWise> oSummaryInvWise = new List<DradeVel.DataStructs.SummaryInvoiceWise>();
            List<Annexure1TableSummary> oSummaryData = (List<Annexure1TableSummary>)Session["TableSummary"];
            // Filters by customer or vendor code and by business type. It uses the same rule as
            // the HSN grid: outside row index 9, records carrying an e-commerce GSTIN are left
            // out.
            List<Annexure1TableSummary> oNormalData = oSummaryData.Where(x => x.CustomerVendorCode == sCustVendCode && x.NRBusinessType == sBustype && ((irowIndex != 9) ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
            if (oNormalData.Count > 0)
            {
                // Copies each matching record field by field into a SummaryInvoiceWise; no totals
                // are computed and the record order is kept.
                oSummaryInvWise = oNormalData.Select(x =>
                {
                    DradeVel.DataStructs.SummaryInvoiceWise o = new DradeVel.DataStructs.SummaryInvoiceWise();
                    o.GSTIN = x.GSTIN;
                    o.VoucherType = x.VoucherType;
                    o.DocumentNumber = x.DocumentNumber;
                    o.Documentdate = x.Documentdate;
                    o.DocumentType = x.DocumentType;
                    o.HSN = x.HSN;
                    o.PlaceofSupply = x.PlaceofSupply;
                    o.InvoiceValue = x.InvoiceValue;
                    o.TaxableValue = x.TaxableValue;
                    o.Integratedtax = x.Integratedtax;
                    o.Centraltax = x.Centraltax;
                    o.StateUTtax = x.StateUTtax;
                    o.Cess = x.Cess;
                    o.ExportType = x.ExportType;
                    o.PortCode = x.PortCode;
                    o.ShippingBillNumber = x.ShippingBillNumber;
                    o.ShippingBilldate = x.ShippingBilldate;
                    o.Billofentrynumber = x.Billofentrynumber;
                    o.Billofentrydate = x.Billofentrydate;
                    o.Billofentryvalue = x.Billofentryvalue;
                    o.BillNumber = x.BillNumber;
                    o.Billdate = x.Billdate;
                    o.OriginalDocumentNumber = x.OriginalDocumentNumber;
                    o.OriginalDocumentdate = x.OriginalDocumentdate;
                    o.OriginalDocumenttype = x.OriginalDocumenttype;
                    o.OriginalInvoicevalue = x.OriginalInvoicevalue;
                    o.RevisedDocumentNumber = x.RevisedDocumentNumber;
                    o.RevisedDocumentdate = x.RevisedDocumentdate;
                    o.RevisedDocumenttype = x.RevisedDocumenttype;
                    o.RevisedInvoicevalue = x.RevisedInvoicevalue;
                    return o;
                }).ToList();
            }
            string row = string.Empty;
            row += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
            row += "<thead><tr>";
            foreach (string sColName in sColNames)
            {
                // The VoucherType header is hidden so that it lines up with the hidden
                // voucher-type cell written in each body row.
                if (sColName == "VoucherType")
                {
                    row += "<th hidden='hidden'>" + sColName + "</th>";
                }
                else
                {
                    row += "<th>" + sColName + "</th>";
                }
            }
            row += "</tr></thead>";
            row += "<tbody id='tbodyInvoicewise'>";
            // Row counter used only to build a distinct id for each row's checkbox.
            int r = 0;
            foreach (var prdItem in oSummaryInvWise)
            {
                row += "<tr>";
                // Cells are written only for row indexes 1, 2 and 3. Any other index still gets
                // the header row, but each body row is an empty tr.
                if (irowIndex == 1 || irowIndex == 2 || irowIndex == 3)
                {
                    // Each row starts with a checkbox that calls the client-side
                    // selectedInvoicewiseCheckbox handler with itself when clicked.
                    row += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clsInvoicechkselection' id='" + r + 1 + "INVWCheckbox' OnClick='selectedInvoicewiseCheckbox(this);'></td>";
                    // The voucher-type, document-number and document-date cells carry invwise
                    // class names that scripts can select on, and the document number is
                    // HTML-encoded.
                    row += "<td class='invwisevoucherType' hidden='hidden'>" + prdItem.VoucherType + "</td>";
                    row += "<td class='invwiseDocnumber'>" + System.Web.HttpUtility.HtmlEncode(prdItem.DocumentNumber) + "</td>";
                    row += "<td class='invwiseDocDate'>" + prdItem.Documentdate + "</td>";
                    // Only row 3 adds a document type column.
                    if (irowIndex == 3)
                    {
                        row += "<td>" + prdItem.DocumentType + "</td>";
                    }
                    row += "<td>" + prdItem.PlaceofSupply + "</td>";
                    // Rows 2 and 3 add bill-of-entry number, date and value. Cell count per row:
                    // row 1 gives 14, row 2 gives 17 and row 3 gives 13, because row 3 skips the
                    // five tax columns.
                    if (irowIndex == 2 || irowIndex == 3)
                    {
                        row += "<td>" + prdItem.Billofentrynumber + "</td>";
                        row += "<td>" + prdItem.Billofentrydate + "</td>";
                        row += "<td>" + prdItem.Billofentryvalue + "</td>";
                    }
                    row += "<td>" + prdItem.BillNumber + "</td>";
                    row += "<td>" + prdItem.Billdate + "</td>";
                    row += "<td style='text-align:right;'>" + prdItem.InvoiceValue + "</td>";
                    // Taxable value and the four tax amounts appear only for rows 1 and 2.
                    if (irowIndex == 1 || irowIndex == 2)
                    {
                        row += "<td style='text-align:right;'>" + prdItem.TaxableValue + "</td>";
                        row += "<td style='text-align:right;'>" + prdItem.Integratedtax + "</td>";
                        row += "<td style='text-align:right;'>" + prdItem.Centraltax + "</td>";
                        row += "<td style='text-align:right;'>" + prdItem.StateUTtax + "</td>";
                        row += "<td style='text-align:right;'>" + prdItem.Cess + "</td>";
                    }
                    row += "<td style='text-align:right;'>" + prdItem.Status + "</td>";
                }
                row += "</tr>";
                r++;
            }
            row += "</tbody></table>";
            // Returns the GSTIN of the first matching record, or an empty string when nothing
            // matched.
            string gstinvalue = string.Empty;
            if (oSummaryInvWise.Count > 0)
            {
                gstinvalue = oSummaryInvWise[0].GSTIN;
            }
            return Json(new { status = 0, data = row, value = gstinvalue });
        }

        /// <summary>
        /// To Recon Annexure 1 from GSTR2 Json
        /// </summary>
        /// <param name="myFile"></param>
        /// <returns></returns>
        public ActionResult RecoRet1Anx2(int iCompanyID, HttpPostedFileBase myFile)
        {
            // Failures anywhere in saving, extracting or reading the upload become status false
            // with the exception message.
            try
            {
                string sPath = string.Empty;
                string row = string.Empty;
                string row2 = string.Empty;
                // A missing or zero-length upload skips all processing, and the action still
                // returns status true with empty row strings.
                if (myFile != null && myFile.ContentLength != 0)
                {
                    var appDirectory = "";
                    // The upload is written into an "Uploads" folder under the system temp path.
                    appDirectory = System.IO.Path.GetTempPath() + "Uploads";
                    // The helper's result decides whether the file is saved. The path below is
                    // built either way.
                    bool isExists = CreateFolderIfNeeded(appDirectory);
                    // GetFileName drops any directory part that the client sent in the file name,
                    // keeping only the last segment.
                    string sFileName = System.IO.Path.GetFileName(myFile.FileName);
                    if (isExists)
                    {
                        myFile.SaveAs(System.IO.Path.Combine(appDirectory, sFileName));
                    }
                    string url = System.IO.Path.Combine(appDirectory, sFileName);

                    GSTR2_Total oGSTR2 = new GSTR2_Total();
                    string filePath = url;

                    if (string.IsNullOrWhiteSpace(filePath))
                        return null;
                    // Four fixed summary rows, each pairing two result labels. Every count starts
                    // at zero and nothing in this action changes them.
                    List<MatchingResults> oVoucherWiseresult = new List<MatchingResults> {
                         new MatchingResults{ MatchingResult1 ="Matched", NumberofRecords1 = 0, MatchingResult2="Mis Matched", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Exact match", NumberofRecords1 = 0,MatchingResult2="Unmatched", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Partial match", NumberofRecords1 = 0,MatchingResult2="Not in Accounts", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Probable match", NumberofRecords1 = 0, MatchingResult2="Available in Accounts", NumberofRecords2 =0 },
                    };
                    List<MatchingResults> oItemwiseresult = new List<MatchingResults> {
                         new MatchingResults{ MatchingResult1 ="Matched", NumberofRecords1 = 0, MatchingResult2="Mis Matched", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Exact match", NumberofRecords1 = 0,MatchingResult2="Unmatched", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Partial match", NumberofRecords1 = 0,MatchingResult2="Not in Accounts", NumberofRecords2 =0 },
                         new MatchingResults{ MatchingResult1 ="Probable match", NumberofRecords1 = 0, MatchingResult2="Available in Accounts", NumberofRecords2 =0 },
                    };

                    string sTempDir = Path.GetTempPath();
                    string sExtractDir = sTempDir + "GSTExtractJson";
                    // Builds a fresh folder for each upload: the first three characters of the
                    // temp path (the drive root on a Windows path such as "C:\"), then
                    // "GSTExtractJson", then a new Guid in "N" format (32 hex digits, no hyphens).
                    // The separate folder keeps repeat uploads from colliding.
                    sExtractDir = sTempDir.Substring(0, 3) + "GSTExtractJson\\" + Guid.NewGuid().ToString("N");

                    // Extraction throws for a file that is not a valid zip archive. The catch then
                    // reports the message as status false.
                    ZipFile.ExtractToDirectory(filePath, sExtractDir);
                    sPath = sExtractDir;
                    if (!Directory.Exists(sPath))
                    {
                        return Json(new { status = false, message = "Selected directory not exist." });
                    }
                    DirectoryInfo oDirectoryInfo = new DirectoryInfo(sPath);
                    // Only .json files at the top level of the extracted folder are found. The
                    // first one returned is used, and GetFiles does not guarantee any order.
                    FileInfo[] oFileInfo = oDirectoryInfo.GetFiles("*.json");
                    if (oFileInfo != null && oFileInfo.Count() > 0)
                    {
                        sPath = sPath + "\\" + oFileInfo[0].Name;
                        if (!System.IO.File.Exists(sPath))
                        {
                            return Json(new { status = false, message = "Selected file not exist." });
                        }
                        // sPath is reused to hold the file's text rather than its path from here
                        // on.
                        sPath = System.IO.File.ReadAllText(sPath);
                    }
                    else
                    {
                        return Json(new { status = false, message = "No json file found in imported zip file." });
                    }
                    // A JSON file that is empty or whitespace only is reported as having no data.
                    if (string.IsNullOrWhiteSpace(sPath))
                    {
                        return Json(new { status = false, message = "No data found in imported file." });
                    }

                    // Builds the voucher-wise summary rows into row2, one tr with four cells for
                    // each result pair.
                    for (int i = 0; i < oVoucherWiseresult.Count(); i++)
                    {
                        row2 += "<tr>";
                        row2 += "<td>" + oVoucherWiseresult[i].MatchingResult1 + "</td>";
                        row2 += "<td class='totalrow'>" + oVoucherWiseresult[i].NumberofRecords1 + "</td>";
                        row2 += "<td>" + oVoucherWiseresult[i].MatchingResult2 + "</td>";
                        row2 += "<td class='totalrow'>" + oVoucherWiseresult[i].NumberofRecords2 + "</td>";
                        row2 += "</tr>";
                    }
                    // Builds the rows that go into row. The loop count comes from the item-wise
                    // list.
                    for (int j = 0; j < oItemwiseresult.Count(); j++)
                    {
                        row += "<tr>";
                        row += "<td>" + oVoucherWiseresult[j].MatchingResult1 + "</td>";
                        row += "<td class='totalrow'>" + oVoucherWiseresult[j].NumberofRecords1 + "</td>";
                        row += "<td>" + oVoucherWiseresult[j].MatchingResult2 + "</td>";
                        row += "<td class='totalrow'>" + oVoucherWiseresult[j].NumberofRecords2 + "</td>";
                        row += "</tr>";
                    }
                }
                // row2 is returned as data and row as data1, so the client must read the two in
                // that order.
                return Json(new { status = true, data = row2, data1 = row });
            }
            catch (Exception e)
            {
                return Json(new { status = false, message = e.Message });
            }

        }


        /// <summary>
        /// Returns only tr elements, not a full table, so the caller is expected to place them
        /// inside an existing table body.
        /// </summary>
        [HttpPost]
        public ActionResult SahajAnx1SummarySubGrid(int rowindex)
        {
            try
            {
                NewGSTReturnsBLW oGSTReturnBLW = new NewGSTReturnsBLW();

                List<Annexure1Summary> oMainSummaryData = new List<Annexure1Summary>();

                // The normal Annexure 1 rows are fetched fresh on every call. Indexing them with
                // rowindex throws when the index is outside the list, and the catch below reports
                // that.
                List<Annexure1Summary> oFillAnx1Data = oGSTReturnBLW.GetNormalAnnexure1Data();

                string DocumentValue = oFillAnx1Data[rowindex].OutwardInwardSupplyType;

                // Reads the summary list that an earlier request stored in session. A missing
                // entry makes the Where call throw.
                oMainSummaryData = (List<Annexure1Summary>)Session["MainSummary"];

                // SNO is compared as text with rowindex.ToString(), so rowindex 4 matches an SNO
                // of "4" but not "04".
                List<Annexure1Summary> subsummarydata = oMainSummaryData.Where(x => x.SNO == rowindex.ToString()).ToList();

                string subrow = string.Empty;
                // Builds one row per matching record. The first cell is empty, and the invoice
                // count is a link that calls funGotoTblsummary with the record's SNO.
                foreach (Annexure1Summary res in subsummarydata)
                {
                    subrow += "<tr>";
                    subrow += "<td></td>" +
                                "<td>" + res.DocumentType + "</td>" +
                                "<td style='text-align:center;width:12%;'><a data-toggle='tooltip' title='For Detailed view click hear' style='text-align:center' onclick='funGotoTblsummary(" + res.SNO + ")'>" + res.NoofInvoices + "</a></td>" +
                    "<td style='text-align:right;width:11%;'>" + res.Totaltaxablevalue + "</td>" +
                    "<td style='text-align:right;width:12%;'>" + res.Integratedtax + "</td>" +
                    "<td style =' text-align:right;width:12%'>" + res.Centraltax + "</td>" +
                    "<td style='text-align:right;width:10%'>" + res.StatetaxUTtax + "</td>" +
                    "<td style='text-align:right'>" + res.Cess + "</td>";

                }
                return Json(new { status = 0, data = subrow });

            }
            catch (Exception e)
            {
                // Writes a timestamped line naming this action and the error message to a log file
                // before returning status 1.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [GSTController] : SahajAnx1SummarySubGrid" + e.Message);
                return Json(new { status = 1, data = e.Message });

            }
        }

        [HttpPost]
        public ActionResult GetSahajAnx1SWDWTables(int rowindex, int iDocumentType = 0)
        {
            try
            {
                NewGSTReturnsBLW oGSTReturnBLW = new NewGSTReturnsBLW();
                string sDocType = string.Empty;
                // Maps the numeric document type to the text filter passed to the document-wise
                // query. Values other than 1, 2 and 3 leave it empty, the same as 0.
                switch (iDocumentType)
                {
                    case 0:
                        sDocType = "";
                        break;
                    case 1:
                        sDocType = "Invoice";
                        break;
                    case 2:
                        sDocType = "Debit Note";
                        break;
                    case 3:
                        sDocType = "Credit Note";
                        break;
                }
                // Argument 0 selects the supply-wise header set and 1 the document-wise set for
                // the same row index.
                List<string> sColNamesFsw = oGSTReturnBLW.GetSahajAnx1ColNames(rowindex, 0);
                List<string> sColNamesFdw = oGSTReturnBLW.GetSahajAnx1ColNames(rowindex, 1);

                // The supply-wise data is always fetched with an empty document type, so only the
                // document-wise table follows iDocumentType.
                List<Annexure1TableSummary> oSummarySWData = oGSTReturnBLW.GetSahajTableSummaryData(0, rowindex, 1, "");
                List<Annexure1TableSummary> oSummaryDWData = oGSTReturnBLW.GetSahajTableSummaryData(1, rowindex, 1, sDocType);
                string sSupplyWiseTable = string.Empty;
                sSupplyWiseTable += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
                sSupplyWiseTable += "<thead><tr>";
                foreach (string sColName in sColNamesFsw)
                {
                    // Internal field names are written as hidden headers so they stay aligned with
                    // the hidden voucher-type and customer-code cells in each row. The same list
                    // is repeated for the document-wise headers below.
                    if (sColName == "bExpand" || sColName == "VoucherType" || sColName == "CustomerVendorCode" || sColName == "Id" || sColName == "VType" || sColName == "HeaderBodyId" || sColName == "NRBusinessType")
                    {
                        sSupplyWiseTable += "<th hidden='hidden'>" + sColName + "</th>";
                    }
                    else
                    {
                        sSupplyWiseTable += "<th>" + sColName + "</th>";
                    }
                }
                sSupplyWiseTable += "</tr></thead>";
                sSupplyWiseTable += "<tbody id='tblbodySupplyWise'>";
                // Counter used to number the checkboxes. p is j + 1, so the first row's checkbox
                // id is "1SWCheckbox", the second's "2SWCheckbox" and so on.
                int j = 0;
                foreach (var prdItem in oSummarySWData)
                {
                    int p = j + 1;
                    sSupplyWiseTable += "<tr>";
                    // Rows are filled only for row index 1 or 2; any other index leaves empty tr
                    // elements under the headers.
                    if (rowindex == 1)
                    {
                        // Row 1 shows the customer or vendor and place of supply before the
                        // invoice count, and the hidden customer code cell carries the CusVendCode
                        // class.
                        sSupplyWiseTable += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + p + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        sSupplyWiseTable += "<td hidden='hidden'>" + prdItem.VoucherType + "</td>";
                        sSupplyWiseTable += "<td hidden='hidden' class='CusVendCode'>" + prdItem.CustomerVendorCode + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.SNO + "</td>";
                        sSupplyWiseTable += "<td>" + System.Web.HttpUtility.HtmlEncode(prdItem.Customervendor) + "</td>";
                        sSupplyWiseTable += "<td class='placeofSupl'>" + prdItem.PlaceofSupply + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.NoofInvoices + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalInvoicevalue + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.Totaltaxablevalue + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalIntegratedtax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalCentraltax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalStateUTtax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalCess + "</td>";
                    }
                    else if (rowindex == 2)
                    {
                        // Row 2 shows the customer or vendor name and GSTIN, then the invoice
                        // count before the place of supply. That is a different cell order from
                        // row 1, matching its own header set.
                        sSupplyWiseTable += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + p + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        sSupplyWiseTable += "<td hidden='hidden'>" + prdItem.VoucherType + "</td>";
                        sSupplyWiseTable += "<td hidden='hidden'  class='CusVendCode'>" + prdItem.CustomerVendorCode + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.SNO + "</td>";
                        sSupplyWiseTable += "<td>" + System.Web.HttpUtility.HtmlEncode(prdItem.Customervendorname) + "</td>";
                        sSupplyWiseTable += "<td class='GSTIN'>" + prdItem.GSTIN + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.NoofInvoices + "</td>";
                        sSupplyWiseTable += "<td class='placeofSupl'>" + prdItem.PlaceofSupply + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalInvoicevalue + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.Totaltaxablevalue + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalIntegratedtax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalCentraltax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalStateUTtax + "</td>";
                        sSupplyWiseTable += "<td>" + prdItem.TotalCess + "</td>";
                    }
                    sSupplyWiseTable += "</tr>";
                    j += 1;
                }
                sSupplyWiseTable += "</tbody></table>";

                string sDocWiseTable = string.Empty;
                sDocWiseTable += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
                sDocWiseTable += "<thead><tr>";
                foreach (string sColName in sColNamesFdw)
                {
                    if (sColName == "bExpand" || sColName == "VoucherType" || sColName == "CustomerVendorCode" || sColName == "Id" || sColName == "VType" || sColName == "HeaderBodyId" || sColName == "NRBusinessType")
                    {
                        sDocWiseTable += "<th hidden='hidden'>" + sColName + "</th>";
                    }
                    else
                    {
                        sDocWiseTable += "<th>" + sColName + "</th>";
                    }
                }
                sDocWiseTable += "</tr></thead>";
                sDocWiseTable += "<tbody id='tblbodyDocWise'>";
                // Same numbering scheme as above, with ids such as "1DWCheckbox" tied to the
                // selectedDWCheckbox handler.
                int i = 0;
                foreach (var prdItem in oSummaryDWData)
                {
                    int p = i + 1;
                    sDocWiseTable += "<tr>";
                    if (rowindex == 1)
                    {
                        // Row 1 writes 14 document-wise cells. The voucher-type, document-number
                        // and document-date cells carry classes, and the customer name and
                        // document number are HTML-encoded.
                        sDocWiseTable += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + p + "DWCheckbox' OnClick='selectedDWCheckbox(this);'></td>";
                        sDocWiseTable += "<td hidden='hidden' class='iVoucherType'>" + prdItem.VoucherType + "</td>";
                        sDocWiseTable += "<td>" + prdItem.SNO + "</td>";
                        sDocWiseTable += "<td>" + System.Web.HttpUtility.HtmlEncode(prdItem.Customervendorname) + "</td>";
                        sDocWiseTable += "<td class='docnumber'>" + System.Web.HttpUtility.HtmlEncode(prdItem.DocumentNumber) + "</td>";
                        sDocWiseTable += "<td class='docDate'>" + prdItem.Documentdate + "</td>";
                        sDocWiseTable += "<td>" + prdItem.DocumentType + "</td>";
                        sDocWiseTable += "<td>" + prdItem.PlaceofSupply + "</td>";
                        sDocWiseTable += "<td>" + prdItem.InvoiceValue + "</td>";
                        sDocWiseTable += "<td>" + prdItem.TaxableValue + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Integratedtax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Centraltax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.StateUTtax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Cess + "</td>";
                    }
                    else if (rowindex == 2)
                    {
                        // Row 2 adds the recipient GSTIN and the bill number and date, giving 17
                        // cells per row.
                        sDocWiseTable += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + p + "DWCheckbox' OnClick='selectedDWCheckbox(this);'></td>";
                        sDocWiseTable += "<td hidden='hidden' class='iVoucherType'>" + prdItem.VoucherType + "</td>";
                        sDocWiseTable += "<td>" + prdItem.SNO + "</td>";
                        sDocWiseTable += "<td>" + System.Web.HttpUtility.HtmlEncode(prdItem.Customervendorname) + "</td>";
                        sDocWiseTable += "<td>" + prdItem.RecipientGSTINUIN + "</td>";
                        sDocWiseTable += "<td class='docnumber'>" + System.Web.HttpUtility.HtmlEncode(prdItem.DocumentNumber) + "</td>";
                        sDocWiseTable += "<td class='docDate'>" + prdItem.Documentdate + "</td>";
                        sDocWiseTable += "<td>" + prdItem.DocumentType + "</td>";
                        sDocWiseTable += "<td>" + prdItem.PlaceofSupply + "</td>";
                        sDocWiseTable += "<td style='text-align:right;'>" + prdItem.BillNumber + "</td>";
                        sDocWiseTable += "<td style='text-align:right;'>" + prdItem.Billdate + "</td>";
                        sDocWiseTable += "<td>" + prdItem.InvoiceValue + "</td>";
                        sDocWiseTable += "<td>" + prdItem.TaxableValue + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Integratedtax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Centraltax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.StateUTtax + "</td>";
                        sDocWiseTable += "<td>" + prdItem.Cess + "</td>";
                    }
                    sDocWiseTable += "</tr>";
                    i += 1;
                }
                sDocWiseTable += "</tbody></table>";

                // The document-wise table goes out as data and the supply-wise table as data1,
                // which is the reverse of the order in which they are built.
                return Json(new { status = 0, data = sDocWiseTable, data1 = sSupplyWiseTable });

            }
            catch (Exception e)
            {
                return Json(new { status = 1, data = e.Message.ToString() });

            }
        }

    }
}
