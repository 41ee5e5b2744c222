/*
 * Builds the HTML fragments for the Annexure-1 screens of the normal GST return and sends them
 * back as JSON. NormalAnx1SummarySubGrid expands one summary row into sub rows, using the list
 * that an earlier request stored in session under MainSummary. GetAnx1SWDWTables asks
 * NewGSTReturnsBLW for column names and summary data, then renders two complete tables: an SW
 * table with counts and totals per customer/vendor, and a DW table with one row per document. Both
 * methods take a rowindex that picks the annexure table, and the markup differs by that index.
 * Both answer with CustomMessage 0 plus markup on success, or CustomMessage 1 plus the exception
 * message on failure. The markup carries checkboxes and links whose onclick attributes call
 * client-side functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using PagedList;
using DradeVel.IXVEBEX;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Data;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using ClosedXML;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Office2013.Word;
using System.Xml.Serialization;

// GST loging
using FocusTranBL = Focus.Transactions.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Normal-->Anx1-->Summary
        // Summary Sub Grid
        [HttpPost]
        public ActionResult NormalAnx1SummarySubGrid(int rowindex)
        {
            // Any failure below ends in the catch and comes back as CustomMessage 1, not as an
            // HTTP error. That includes an out-of-range rowindex, a missing session list or a
            // failing business-layer call.
            try
            {
                // A new business-layer object is created for each request. The only state shared
                // between calls is the session entry read below.
                NewGSTReturnsBLW Datamn = new NewGSTReturnsBLW();
                List<Annexure1Summary> Annexure1List = new List<Annexure1Summary>();

                // summaryList is indexed directly with the incoming rowindex, so rowindex must be
                // below its count. With 16 rows, 0 to 15 are accepted and 16 throws
                // ArgumentOutOfRangeException, which is caught below.
                var summaryList = Datamn.GetNormalAnnexure1Data();
                var OutwardInwardSupplyType = summaryList[rowindex].OutwardInwardSupplyType;

                // Precondition: an earlier request must have stored the main summary list in
                // Session["MainSummary"]. If it is absent, the cast yields null and the Where call
                // below throws ArgumentNullException. If a different type is stored there, the
                // cast throws InvalidCastException.
                Annexure1List = (List<Annexure1Summary>)Session["MainSummary"];

                // Rows are matched by comparing the SNO text with rowindex as passed in, before
                // the decrement below. Every entry whose SNO equals it becomes one table row. No
                // match gives an empty list, and the reply then carries an empty string.
                var Annexure1 = Annexure1List.Where(x => x.SNO == rowindex.ToString()).ToList();


                string SummarySubGrid = string.Empty;
                List<string> columnNames = new List<string>();
                // From here on, rowindex is one less than the SNO used for matching, and the
                // layout tests below use the shifted value. For example, a request with rowindex 3
                // matches SNO "3", but as 2 it gets the short layout.
                rowindex = rowindex - 1;

                // These shifted indices get the short layout, without Central tax and State tax/UT
                // tax. Every other index gets all seven columns.
                if (rowindex == 2 || rowindex == 3 || rowindex == 7 || rowindex == 8 || rowindex == 9 || rowindex == 15)
                {
                    columnNames = new List<string>() { "Document Type", "No of Invoices", "Total taxable value", "Integrated tax", "Cess" };
                }
                else
                {
                    columnNames = new List<string>() { "Document Type", "No of Invoices", "Total taxable value", "Integrated tax", "Central tax", "State tax/UT tax", "Cess" };
                }
                // Rows are built by string concatenation in list order. Amounts are inserted with
                // their default ToString text, so any rounding or formatting must already be in
                // the data.
                foreach (var item in Annexure1)
                {
                    SummarySubGrid += "<tr>";
                    // This is the same test as for the column list. A short row is one empty cell
                    // plus five cells: document type, invoice count, taxable value, integrated tax
                    // and cess. A long row adds central and state/UT tax, giving one plus seven.
                    if (rowindex == 2 || rowindex == 3 || rowindex == 7 || rowindex == 8 || rowindex == 9 || rowindex == 15)
                    {
                        // The leading empty cell leaves the first column blank in every sub row.
                        SummarySubGrid += "<td></td>" +
                            "<td>" + item.DocumentType + "</td>";
                        // The invoice count is the clickable part of the row. funGotoTblsummary
                        // receives the row's SNO, which is always equal to the incoming rowindex
                        // here because of the filter above.
                        SummarySubGrid += "<td style='text-align:center;width:12%;'>" + "<a data-toggle='tooltip' title='" + "For Detailed view click hear" + "' style='text-align:center' onclick='funGotoTblsummary(" + item.SNO + ")'>" + "" + item.NoofInvoices + "" + "</a>" + "</td>";
                        SummarySubGrid += "<td style='text-align:right;width:11%;'>" + item.Totaltaxablevalue + "</td>" +
                            "<td style='text-align:right;width:12%;'>" + item.Integratedtax + "</td>" +
                            "<td style='text-align:right'>" + item.Cess + "</td>";
                    }
                    else
                    {
                        // The long layout starts with the same cells as the short one. The central
                        // and state/UT tax amounts then come between Integrated tax and Cess.
                        SummarySubGrid += "<td></td>" +
                          "<td>" + item.DocumentType + "</td>";
                        SummarySubGrid += "<td style='text-align:center;width:12%;'>" + "<a data-toggle='tooltip' title='" + "For Detailed view click hear" + "' style='text-align:center' onclick='funGotoTblsummary(" + item.SNO + ")'>" + "" + item.NoofInvoices + "" + "</a>" + "</td>";
                        SummarySubGrid += "<td style='text-align:right;width:11%;'>" + item.Totaltaxablevalue + "</td>" +
                            "<td style='text-align:right;width:12%;'>" + item.Integratedtax + "</td>" +
                            "<td style =' text-align:right;width:12%'>" + item.Centraltax + "</td>" +
                            "<td style='text-align:right;width:10%'>" + item.StatetaxUTtax + "</td>" +
                            "<td style='text-align:right'>" + item.Cess + "</td>";
                    }
                    SummarySubGrid += "</tr>";
                }
                // On success, Val1 holds only tr elements, with no table or tbody wrapper around
                // them.
                return Json(new 
                {
                    CustomMessage = 0,
                    Val1 = SummarySubGrid
                });

            }
            catch (Exception ex)
            {
                // Failures are appended to Focus8GSTWUI.log with the current time and the method
                // tag before the reply is sent.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : SummarySubGrid" + ex.Message);
                // The error reply has the same shape as the success reply, so only CustomMessage
                // tells the two apart. Val1 then holds message text, not markup.
                return Json(new
                { 
                    CustomMessage = 1,
                    Val1 = ex.Message
                });
            }
        }

        // To get The Tables and Tables Summery Fileds

        [HttpPost]
        public ActionResult GetAnx1SWDWTables(int rowindex,int iDocumentType=0)
        {
            // Returns two complete tables for one annexure table index. The SW table comes from
            // GetTableSummaryData mode 0 and the DW table from mode 1. Each has a header from
            // GetAnx1ColNames and body cells chosen by rowindex. Unlike the sub grid, rowindex is
            // used as passed, with no decrement.
            try
            {
                // documenttype stays empty unless iDocumentType is 1, 2 or 3. Any other value,
                // including negatives or 4, leaves it empty, just like 0.
                string documenttype = string.Empty;
                NewGSTReturnsBLW Datamn = new NewGSTReturnsBLW();

                // These are the header names for the SW table (second argument 0) and the DW table
                // (1). Body cells are matched to these names only by position. A cell added or
                // removed for a rowindex needs the matching name in GetAnx1ColNames, or the
                // columns below it shift.
                List<string> tablesummaryList = Datamn.GetAnx1ColNames(rowindex, 0);
                List<string> AnnexureList = Datamn.GetAnx1ColNames(rowindex, 1);

                // Maps the numeric filter to the document type text for the DW query. For example,
                // iDocumentType 2 gives "Debit Note" and 3 gives "Credit Note".
                switch (iDocumentType)
                {
                    case 0:
                        documenttype = "";
                        break;
                    case 1:
                        documenttype = "Invoice";
                        break;
                    case 2:
                        documenttype = "Debit Note";
                        break;
                    case 3:
                        documenttype = "Credit Note";
                        break;
                }

                // The SW query always passes an empty document type, so the filter affects only
                // the DW table. Both calls pass 1 as the third argument.
                List<Annexure1TableSummary> AnnexureSWSummaryList = Datamn.GetTableSummaryData(0, rowindex, 1, "");
                List<Annexure1TableSummary> AnnexureDWSummaryList = Datamn.GetTableSummaryData(1, rowindex, 1, documenttype);

                // Table Header
                string dynamicAnnexupreSW = string.Empty;
                #region StateWise Table Head
                // The SW markup is built as one string: table, header, then body rows. The table
                // closes after the loop.
                dynamicAnnexupreSW += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
                dynamicAnnexupreSW += "<thead><tr>";
                foreach (var item in tablesummaryList)
                {
                    // Names in this set are technical columns. They keep a header cell but it is
                    // hidden, so the visible headers still line up with hidden body cells such as
                    // VoucherType and CustomerVendorCode.
                    if (item == "bExpand" || item == "VoucherType" || item == "CustomerVendorCode" || item == "Id" || item=="VType" || item=="HeaderBodyId" || item=="NRBusinessType")
                    {
                        dynamicAnnexupreSW += "<th hidden='hidden'>" + item + "</th>";
                    }
                    else
                    {
                        dynamicAnnexupreSW += "<th>" + item + "</th>";
                    }
                }
                dynamicAnnexupreSW += "</tr></thead>";
                #endregion
                // The id tblbodySupplyWise marks the SW body. The DW body below uses
                // tblbodyDocWise.
                dynamicAnnexupreSW += "<tbody id='tblbodySupplyWise'>";
                // i counts the rendered rows, and iNum = i + 1 gives 1-based checkbox ids. For
                // example, the third row gets id 3SWCheckbox.
                int i = 0;
                #region For B2B-->Invoices,Debit Notes,Credit Note
                foreach (var item in AnnexureSWSummaryList)
                {
                    int iNum = i + 1;
                    dynamicAnnexupreSW += "<tr>";
                    // rowindex 1 and 2 share one layout that includes Central and State/UT tax.
                    // Index 2 adds a GSTIN cell after SNO, and index 1 adds a place-of-supply cell
                    // after the customer/vendor name.
                    if (rowindex == 1 || rowindex == 2)
                    {
                        // Every SW branch starts the same way. First a checkbox whose click passes
                        // the checkbox element to selectedSWCheckbox, then the hidden VoucherType
                        // and CustomerVendorCode cells, then the SNO.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        if (rowindex == 2)
                            dynamicAnnexupreSW += "<td class='GSTIN'>" + item.GSTIN + "</td>";

                        // Party names go through HtmlEncode, so a name containing < or & displays
                        // as text. Totals are inserted with default formatting.
                        dynamicAnnexupreSW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.Customervendor) + "</td>";
                        if (rowindex == 1) { dynamicAnnexupreSW += "<td class='placeofSupl'>" + item.PlaceofSupply + "</td>"; }
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCentraltax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalStateUTtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 3)
                    {
                        // rowindex 3 has no central or state tax cells. Its name cell carries the
                        // GSTIN class even though it holds Customervendor.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendor) + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 4)
                    {
                        // rowindex 4 uses Customervendorname and the recipient GSTIN/UIN, and
                        // shows only Integrated tax and Cess as tax amounts.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.RecipientGSTINUIN + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 5)
                    {
                        // rowindex 5 matches rowindex 4, with Central and State/UT tax added
                        // before Cess.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.RecipientGSTINUIN + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCentraltax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalStateUTtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 7)
                    {
                        // rowindex 7 is the widest SW layout. It has GSTIN, invoice count, place
                        // of supply, bill number and date, then all four tax amounts.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.GSTIN + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.PlaceofSupply + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.BillNumber + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.Billdate + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCentraltax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalStateUTtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 8 || rowindex == 9 || rowindex == 10)
                    {
                        // rowindex 8, 9 and 10 share the short tax layout (Integrated tax and
                        // Cess). Index 8 adds place of supply, index 10 adds GSTIN, and index 9
                        // adds neither, so its rows are the shortest of the three.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendor) + "</td>";           
                        if (rowindex == 8) {
                            dynamicAnnexupreSW += "<td class='placeofSupl'>" + item.PlaceofSupply + "</td>";
                        }
                        if (rowindex == 10)
                            dynamicAnnexupreSW += "<td>" + item.GSTIN + "</td>";

                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 13)
                    {
                        // rowindex 13 shows the e-commerce GSTIN after the name and carries all
                        // tax amounts.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.EcommerceGSTIN + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCentraltax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalStateUTtax + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }
                    else if (rowindex == 14 || rowindex == 15 || rowindex == 16 || rowindex == 17)
                    {
                        // rowindex 14 to 17 show the original and revised party details side by
                        // side, followed by the amounts.
                        dynamicAnnexupreSW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + iNum + "SWCheckbox' OnClick='selectedSWCheckbox(this);'></td>";
                        dynamicAnnexupreSW += "<td hidden='hidden'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreSW += "<td hidden='hidden' class='CusVendCode'>" + item.CustomerVendorCode + "</td>";
                        dynamicAnnexupreSW += "<td>" + item.SNO + "</td>";
                        // Indices 14 and 15 use OriginalCustomervendor and OriginalGSTIN and
                        // include the invoice count. Indices 16 and 17 use the name and recipient
                        // GSTIN/UIN fields and emit no count cell, so their rows are one cell
                        // shorter.
                        if (rowindex == 14 || rowindex == 15)
                        {
                            dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.OriginalCustomervendor) + "</td>";
                            dynamicAnnexupreSW += "<td>" + item.OriginalGSTIN + "</td>";
                            dynamicAnnexupreSW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.RevisedCustomervendor) + "</td>";
                            dynamicAnnexupreSW += "<td>" + item.RevisedGSTIN + "</td>";
                            dynamicAnnexupreSW += "<td>" + item.NoofInvoices + "</td>";
                        }
                        else if(rowindex == 16 || rowindex == 17)
                        {
                            dynamicAnnexupreSW += "<td class='GSTIN'>" + System.Web.HttpUtility.HtmlEncode(item.OriginalCustomervendorname) + "</td>";
                            dynamicAnnexupreSW += "<td>" + item.OriginalRecipientGSTINUIN + "</td>";
                            dynamicAnnexupreSW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.RevisedCustomervendor) + "</td>";
                            dynamicAnnexupreSW += "<td>" + item.RevisedGSTIN + "</td>";
                        }                       
                       
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalInvoicevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.Totaltaxablevalue + "</td>";
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalIntegratedtax + "</td>";
                        // Central and State/UT tax are left out only for 16. Indices 14, 15 and 17
                        // carry them.
                        if (rowindex != 16)
                        {
                            dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCentraltax + "</td>";
                            dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalStateUTtax + "</td>";
                        }                      
                        dynamicAnnexupreSW += "<td style='text-align:right;'>" + item.TotalCess + "</td>";
                    }

                    // A rowindex outside every branch (0, 6, 11, 12 or above 17) still emits one
                    // empty tr per data item, in both tables.
                    dynamicAnnexupreSW += "</tr>";
                    i++;
                }
                #endregion
                    // Closes the SW body and table. An empty data list still yields the header
                    // with an empty body.
                    dynamicAnnexupreSW += "</tbody></table>";

                // The DW table follows the same hidden-header rule, using the second column list.
                string dynamicAnnexupreDW = string.Empty;
                #region DocumentWise Table Head
                dynamicAnnexupreDW += "<table class='table table-hover table-bordered pursal-tax-table' style='white-space: nowrap;'>";
                dynamicAnnexupreDW += "<thead><tr>";
                foreach (var item in AnnexureList)
                {
                    if (item == "bExpand" || item == "VoucherType" || item == "CustomerVendorCode" || item == "Id" || item == "VType" || item == "HeaderBodyId" || item == "NRBusinessType")
                    {
                        dynamicAnnexupreDW += "<th hidden='hidden'>" + item + "</th>";
                    }
                    else
                    {
                        dynamicAnnexupreDW += "<th>" + item + "</th>";
                    }
                }
                dynamicAnnexupreDW += "</tr></thead>";
                #endregion
                dynamicAnnexupreDW += "<tbody id='tblbodyDocWise'>";
                // j and inum give 1-based DW checkbox ids such as 1DWCheckbox. The DW and SW
                // suffixes keep the two tables' ids distinct when both are on one page.
                int j = 0;
                #region For B2B-->Invoices,Debit Notes,Credit Note
                foreach (var item in AnnexureDWSummaryList)
                {
                    int inum = j + 1;
                    dynamicAnnexupreDW += "<tr>";
                    // These indices share one DW layout. Unlike SW, the row has a hidden
                    // VoucherType cell with class iVoucherType, but no hidden CustomerVendorCode
                    // cell.
                    if (rowindex == 1 || rowindex == 2 || rowindex == 4 || rowindex == 5 || rowindex == 7 || rowindex == 8 || rowindex == 9 || rowindex == 10 || rowindex == 13)
                    {
                        dynamicAnnexupreDW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + inum + "DWCheckbox' OnClick='selectedDWCheckbox(this);'></td>";
                        dynamicAnnexupreDW += "<td hidden='hidden' class='iVoucherType'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        // One identifier cell follows the name: GSTINUIN for 2, recipient
                        // GSTIN/UIN for 4, 5 and 7, and the e-commerce GSTIN for 13. Indices 1, 8,
                        // 9 and 10 get none.
                        if (rowindex == 2)
                            dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.GSTINUIN) + "</td>";
                        else if (rowindex == 4 || rowindex == 5 || rowindex == 7)
                            dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.RecipientGSTINUIN) + "</td>";
                        else if (rowindex == 13)
                            dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.EcommerceGSTIN) + "</td>";

                        // The document number and date carry the docnumber and docDate classes.
                        // The amendment branch puts these classes on the revised values instead.
                        dynamicAnnexupreDW += "<td class='docnumber'>" + System.Web.HttpUtility.HtmlEncode(item.DocumentNumber) + "</td>";
                        dynamicAnnexupreDW += "<td class='docDate'>" + System.Web.HttpUtility.HtmlEncode(item.Documentdate) + "</td>";
                        dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.DocumentType) + "</td>";
                        dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.PlaceofSupply) + "</td>";
                        // rowindex 7 adds bill number and date. Indices 9 and 10 add the bill of
                        // entry number, date and value, plus bill number and date. All of these
                        // come before the amount cells.
                        if (rowindex == 7)
                        {
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.BillNumber + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Billdate + "</td>";
                        }
                        if (rowindex == 9 || rowindex == 10)
                        {
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Billofentrynumber + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Billofentrydate + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Billofentryvalue + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.BillNumber + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Billdate + "</td>";
                        }
                        dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.InvoiceValue + "</td>";
                        dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.TaxableValue + "</td>";
                        dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Integratedtax + "</td>";                    
                        // Central and State/UT tax appear for 1, 2, 5, 7 and 13. For example, a
                        // rowindex 4 row ends with invoice value, taxable value, integrated tax
                        // and cess only.
                        if (rowindex == 1 || rowindex == 2 || rowindex == 5 || rowindex == 7 || rowindex == 13)
                        {
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Centraltax + "</td>";
                            dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.StateUTtax + "</td>";

                        }
                        dynamicAnnexupreDW += "<td style='text-align:right;'>" + item.Cess + "</td>";
                    }
                    else if (rowindex == 14 || rowindex == 15 || rowindex == 16 || rowindex == 17)
                    {
                        // Amendment rows show the original document number, date and type, then
                        // the revised ones. They have no party name cell, and the revised invoice
                        // value is the only invoice value.
                        dynamicAnnexupreDW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + inum + "DWCheckbox' OnClick='selectedDWCheckbox(this);'></td>";
                        dynamicAnnexupreDW += "<td hidden='hidden' class='iVoucherType'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.OriginalDocumentNumber) + "</td>";
                        dynamicAnnexupreDW += "<td >" + item.OriginalDocumentdate + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.OriginalDocumenttype + "</td>";
                        dynamicAnnexupreDW += "<td class='docnumber'>" + System.Web.HttpUtility.HtmlEncode(item.RevisedDocumentNumber) + "</td>";
                        dynamicAnnexupreDW += "<td class='docDate'>" + item.RevisedDocumentdate + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.RevisedDocumenttype + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.RevisedInvoicevalue + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.PlaceofSupply + "</td>";
                        // rowindex 16 adds bill of entry and bill details before the taxable
                        // value. Central and State/UT tax then appear for 14, 15 and 17, matching
                        // the SW rule that drops them only for 16.
                        if (rowindex == 16)
                        {
                            dynamicAnnexupreDW += "<td>" + item.Billofentrynumber + "</td>";
                            dynamicAnnexupreDW += "<td>" + item.Billofentrydate + "</td>";
                            dynamicAnnexupreDW += "<td>" + item.Billofentryvalue + "</td>";
                            dynamicAnnexupreDW += "<td>" + item.BillNumber + "</td>";
                            dynamicAnnexupreDW += "<td>" + item.Billdate + "</td>";
                        }
                        
                        dynamicAnnexupreDW += "<td>" + item.TaxableValue + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.Integratedtax + "</td>";
                        if (rowindex == 14 || rowindex == 15 || rowindex == 17)
                        {
                            dynamicAnnexupreDW += "<td>" + item.Centraltax + "</td>";
                            dynamicAnnexupreDW += "<td>" + item.StateUTtax + "</td>";
                        }
                        dynamicAnnexupreDW += "<td>" + item.Cess + "</td>";
                    }
                    else if (rowindex == 3) // For Export Order
                    {
                        // Export rows add export type, port code and shipping bill number and
                        // date. Their only tax amounts are Integrated tax and Cess.
                        dynamicAnnexupreDW += "<td style='padding: 0px;text-align-last: center;'><input style='border-radius: 0px; height: 25px; border: 1px solid #fff;' type='checkbox' class='clschkselection' id='" + inum + "DWCheckbox' OnClick='selectedDWCheckbox(this);'></td>";
                        dynamicAnnexupreDW += "<td hidden='hidden' class='iVoucherType'>" + item.VoucherType + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.SNO + "</td>";
                        dynamicAnnexupreDW += "<td>" + System.Web.HttpUtility.HtmlEncode(item.Customervendorname) + "</td>";
                        dynamicAnnexupreDW += "<td class='docnumber'>" + System.Web.HttpUtility.HtmlEncode(item.DocumentNumber) + "</td>";
                        dynamicAnnexupreDW += "<td class='docDate'>" + item.Documentdate + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.DocumentType + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.PlaceofSupply + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.ExportType + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.PortCode + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.ShippingBillNumber + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.ShippingBilldate + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.InvoiceValue + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.TaxableValue + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.Integratedtax + "</td>";
                        dynamicAnnexupreDW += "<td>" + item.Cess + "</td>";
                    }
                   
                    dynamicAnnexupreDW += "</tr>";
                    j++;
                }
                #endregion
                dynamicAnnexupreDW += "</tbody></table>";

                // Both tables go back in one reply. Anx1DWTabSummary and Anx1SWTabSummary each
                // hold a complete table with header, unlike the sub grid's bare rows.
                return Json(new { CustomMessage = 0, Anx1DWTabSummary = dynamicAnnexupreDW, Anx1SWTabSummary = dynamicAnnexupreSW });

            }
            catch (Exception ex)
            {               
                // Errors use the sub grid's error shape: CustomMessage 1 with the message in Val1.
                // Here nothing is written to the log file.
                return Json(new { CustomMessage = 1, Val1 = ex.Message.ToString() });
            }
        }
        #endregion
    }

}
