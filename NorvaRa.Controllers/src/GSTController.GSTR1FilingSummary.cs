/*
 * Fetches the return summary for one taxpayer number and period from the tax network, renders each
 * return section as HTML table rows, and returns all of them in a single JSON object. The action
 * reads the controller members client and objBLGen. objBLGen turns the month into a period, and
 * client, gstin and that period build the GSTR1Data object whose GetSummary supplies the data.
 * Each table is then built on its own from the same sec_sum list by looking sections up by name,
 * so the order of the table blocks does not matter, only the order of cells inside each row. Any
 * exception from these steps is caught and turned into a failure response.
 */
using DotNet.Highcharts;
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using NorvaRa;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Builds the return summary for one company period as HTML table rows and sends them back
        /// as JSON. A return section missing from the summary leaves its cells empty. Every failure
        /// ends in the catch block and comes back with result false and the exception message. The
        /// method does not throw.
        /// </summary>
        public ActionResult FileGSTR1(int CompanyId, string sMonth, string gstin)
        {
            // The try block wraps every step, including the client check and the final Json call.
            // Errors from the period lookup, the summary fetch or the LINQ queries all land in the
            // single catch at the end. Json is called without JsonRequestBehavior.AllowGet in
            // every branch, so MVC serves these results only to non-GET requests. A GET request
            // fails when the result is executed, after this method has returned, so that failure
            // does not pass through the catch here.
            try
            {
                // client is expected to be set up before this action runs. Without it no call to
                // the tax network can be made, so the action stops here with a fixed message.
                if (client == null) { return Json(new { result = false, message = "Invalid client details.", data = "" }); }

                // Converts the chosen month into the return period string. The same value is
                // passed to both the GSTR1Data constructor and GetSummary, and it is echoed back
                // as RetPeriod in the response.
                var retPeriod = objBLGen.GetRetPeriod(sMonth);

                // gstin is passed on exactly as received and is not checked in this method. An
                // empty or malformed value reaches GSTR1Data, and any exception it causes comes
                // back through the catch block as the message.
                var gstr1Data = new GSTR1Data(client, gstin, retPeriod);

                // GetSummary returns null when the summary cannot be fetched. The next check turns
                // that into a plain error instead of a null dereference further down.
                var displayGSTR = gstr1Data.GetSummary(retPeriod);

                // Each early return uses the same three-field shape as the catch block: result,
                // message and data. The page can treat every failure alike, and only the success
                // response carries the table keys.
                if(displayGSTR == null) { return Json(new { result = false, message = "Internal Server Error.", data = "" }); }

                // Data is read without a null check. If it is null, the first Records.sec_sum
                // access below throws a NullReferenceException, which the catch turns into a
                // failure response carrying that exception's message.
                var GstData = displayGSTR.Data;

                if(displayGSTR==null) { return Json(new { result = false, message = "Internal Server Error.", data = "" }); }

                // Every table below looks sections up in Records.sec_sum by their exact upper-case
                // sec_nm. A section code that does not match any entry leaves its cells empty.
                var Records = GstData;
                // This holds the cpty_sum list of each B2B section, one list per matching section.
                // Only element [0] is read further down, and it is used for the per-counterparty
                // rows.
                var FirstTable_ttl_B2B = (from x in Records.sec_sum where x.sec_nm == "B2B" select x.cpty_sum).ToList();
                // This holds the cpty_sum list of each B2CL section. Element [0] is rendered
                // further down with state_cd as the key column.
                var FirstTable_ttl_CDNR = (from x in Records.sec_sum where x.sec_nm == "B2CL" select x.cpty_sum).ToList();

                // Each row has the same shape: a serial number, a hidden cell naming the source
                // field, a visible label, and then one cell per section. The section order in
                // every row must match the column headers that the page renders for this table.
                string FirstTable = String.Empty;
                //1st Table 

                FirstTable += "<tr>" +
                    "<td>1</td>" +
                    "<td hidden=\"hidden\">sec_nm</td>" +
                    "<td>Return Section</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "</tr>";

                // SingleOrDefault returns null when no section matches, ?. then yields null, and
                // string concatenation renders that as an empty cell. If sec_sum holds two entries
                // with the same sec_nm, SingleOrDefault throws InvalidOperationException, and the
                // whole action fails through the catch instead of picking one of them.
                FirstTable += "<tr>" +
                    "<td>2</td>" +
                    "<td hidden=\"hidden\">chksum</td>" +
                    "<td>Invoice Check sum value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "</tr>";

                // Each cell runs its own query over sec_sum, so the first table alone makes 36
                // scans of the list, nine rows by four sections. For example, a B2B section with
                // ttl_rec 12 makes this row's first value cell read 12, followed by three cells
                // for B2BA, CDNR and CDNRA.
                FirstTable += "<tr>" +
                    "<td>3</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Record Count</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "</tr>";

                // Row 4 reads ttl_val and row 9 reads ttl_tax, so the page shows the records'
                // value and their taxable value as separate rows of the same column.
                FirstTable += "<tr>" +
                    "<td>4</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total records value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "</tr>";

                // IGST, CGST and SGST follow as rows 5 to 7. Each cell shows the section's own
                // total as received, and nothing here adds the rows up or checks them against each
                // other.
                FirstTable += "<tr>" +
                    "<td>5</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total IGST</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "</tr>";

                // Every row lists the same four sections in the same order as row 1, so a column
                // keeps one section from top to bottom. A section missing from the summary gives
                // an empty column all the way down rather than shifting the other columns left.
                FirstTable += "<tr>" +
                    "<td>6</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total CGST</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                    "</tr>";

                // Values become text through plain concatenation, so no rounding or fixed number
                // of decimal places is applied here. Whatever text the value's ToString gives is
                // what appears in the cell.
                FirstTable += "<tr>" +
                    "<td>7</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total SGST</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                    "</tr>";

                // The cess row is the last tax-amount row of this table. Only the taxable-value
                // row follows it.
                FirstTable += "<tr>" +
                    "<td>8</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Cess</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "</tr>";

                // This row ends the first table. Any new row for these four sections needs the
                // same five-part shape and the next serial, 10, so the numbering shown on the page
                // stays consecutive.
                FirstTable += "<tr>" +
                    "<td>9</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total taxable value of records</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2B" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2BA" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNR" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNRA" select x).SingleOrDefault()?.ttl_tax) + "</td>" +

                    "</tr>";

                // This table holds the B2CL and CDNUR sections. It has no CGST or SGST rows, so
                // its numbering runs only to 7.
                string SecondTable = String.Empty;

                // The second table has two value columns, B2CL then CDNUR, and every row below
                // must keep that order.
                SecondTable += "<tr>" +
                    "<td>1</td>" +
                    "<td hidden=\"hidden\">sec_nm</td>" +
                    "<td>Return Section</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "</tr>";

                // The chksum row is row 2 in every section table, so its position stays the same
                // even where the later rows differ from table to table.
                SecondTable += "<tr>" +
                    "<td>2</td>" +
                    "<td hidden=\"hidden\">chksum</td>" +
                    "<td>Invoice Check sum value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "</tr>";

                // Row 3 reads ttl_rec for both sections, just as in the first table.
                SecondTable += "<tr>" +
                    "<td>3</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Record Count</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "</tr>";

                // ttl_val gives the records' value for B2CL and CDNUR. It is kept apart from the
                // taxable value in row 7.
                SecondTable += "<tr>" +
                    "<td>4</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total records value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "</tr>";

                // After IGST this table moves straight on to cess. Rows are numbered by their
                // place in this table and not by the field they show, so Total Cess is row 6 here
                // but row 8 in the first table.
                SecondTable += "<tr>" +
                    "<td>5</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total IGST</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "</tr>";

                // Cess is the only tax row after IGST in this table. A section that has no cess
                // value gives an empty cell here.
                SecondTable += "<tr>" +
                    "<td>6</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Cess</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "</tr>";

                // Row 7 ends the second table. If the summary lacks both B2CL and CDNUR, all seven
                // rows still render, with labels and empty value cells.
                SecondTable += "<tr>" +
                    "<td>7</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total taxable value of records</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CL" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "CDNUR" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "</tr>";

                // This table holds the TXPDA, AT and HSN sections, in that column order.
                string ThirdTable = String.Empty;

                // This table uses the same nine-row layout as the first table, so its rows and
                // serials line up one for one with the B2B table.
                ThirdTable += "<tr>" +
                      "<td>1</td>" +
                      "<td hidden=\"hidden\">sec_nm</td>" +
                      "<td>Return Section</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                      "</tr>";

                // The checksum is copied as received for each of the three sections. Nothing here
                // recomputes or compares it.
                ThirdTable += "<tr>" +
                     "<td>2</td>" +
                     "<td hidden=\"hidden\">chksum</td>" +
                     "<td>Invoice Check sum value</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.chksum) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.chksum) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.chksum) + "</td>" +
                     "</tr>";

                // The record counts for TXPDA, AT and HSN come from each section's own ttl_rec,
                // one query per cell.
                ThirdTable += "<tr>" +
                     "<td>3</td>" +
                     "<td hidden=\"hidden\">ttl_rec</td>" +
                     "<td>Total Record Count</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                     "</tr>";

                // Row 4 reads ttl_val, the same field as row 4 of the first table.
                ThirdTable += "<tr>" +
                     "<td>4</td>" +
                     "<td hidden=\"hidden\">ttl_rec</td>" +
                     "<td>Total records value</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                     "</tr>";

                // The IGST totals for the three sections come in the column order fixed by row 1:
                // TXPDA, AT, HSN.
                ThirdTable += "<tr>" +
                     "<td>5</td>" +
                     "<td hidden=\"hidden\">ttl_rec</td>" +
                     "<td>Total IGST</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                     "</tr>";

                // The CGST row comes sixth here, as in the first table. The fourth table places it
                // fifth.
                ThirdTable += "<tr>" +
                      "<td>6</td>" +
                      "<td hidden=\"hidden\">ttl_rec</td>" +
                      "<td>Total CGST</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                      "</tr>";

                // SGST follows CGST. A section without an SGST value shows an empty cell instead
                // of zero, because null concatenates as an empty string.
                ThirdTable += "<tr>" +
                      "<td>7</td>" +
                      "<td hidden=\"hidden\">ttl_rec</td>" +
                      "<td>Total SGST</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                      "</tr>";

                // Row 8 reads ttl_cess for each section in the same column order.
                ThirdTable += "<tr>" +
                    "<td>8</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Cess</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                    "</tr>";

                // Row 9 ends the third table with the taxable value, matching the last row of the
                // first table.
                ThirdTable += "<tr>" +
                    "<td>9</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total taxable value of records</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "TXPDA" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "AT" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "HSN" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "</tr>";

                // This table holds the B2CS and B2CSA sections. It has no "Total records value"
                // row, so IGST is row 4 here, not row 5 as in the first table.
                string FourthTable = string.Empty;

                // Two value columns, B2CS then B2CSA. Every row below keeps that order, and the
                // page headers for this table must match it.
                FourthTable += "<tr>" +
                      "<td>1</td>" +
                      "<td hidden=\"hidden\">sec_nm</td>" +
                      "<td>Return Section</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                      "</tr>";

                // The checksum sits in row 2 here as in the other section tables.
                FourthTable += "<tr>" +
                     "<td>2</td>" +
                     "<td hidden=\"hidden\">chksum</td>" +
                     "<td>Invoice Check sum value</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.chksum) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.chksum) + "</td>" +
                     "</tr>";

                // ttl_rec gives the record count for each of the two sections.
                FourthTable += "<tr>" +
                     "<td>3</td>" +
                     "<td hidden=\"hidden\">ttl_rec</td>" +
                     "<td>Total Record Count</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                     "</tr>";

                // From row 4 on, the hidden cell in this table names the field the row reads, for
                // example ttl_igst here.
                FourthTable += "<tr>" +
                      "<td>4</td>" +
                      "<td hidden=\"hidden\">ttl_igst</td>" +
                      "<td>Total IGST</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                      "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                      "</tr>";

                // CGST moves up to row 5 in this table because there is no value row before the
                // tax amounts.
                FourthTable += "<tr>" +
                     "<td>5</td>" +
                     "<td hidden=\"hidden\">ttl_cgst</td>" +
                     "<td>Total CGST</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_cgst) + "</td>" +
                     "</tr>";

                // SGST is row 6 here, one place earlier than in the first table.
                FourthTable += "<tr>" +
                     "<td>6</td>" +
                     "<td hidden=\"hidden\">ttl_sgst</td>" +
                     "<td>Total SGST</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_sgst) + "</td>" +
                     "</tr>";

                // Row 7 carries cess for B2CS and B2CSA.
                FourthTable += "<tr>" +
                     "<td>7</td>" +
                     "<td hidden=\"hidden\">ttl_cess</td>" +
                     "<td>Total Cess</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_cess) + "</td>" +
                     "</tr>";

                // Row 8 ends the fourth table with ttl_tax, so this table has eight rows against
                // nine in the first.
                FourthTable += "<tr>" +
                     "<td>8</td>" +
                     "<td hidden=\"hidden\">ttl_tax</td>" +
                     "<td>Total taxable value of records</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CS" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "B2CSA" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                     "</tr>";

                // This table holds the EXP and EXPA sections. It carries IGST only, with no CGST,
                // SGST or cess rows.
                string SeventhTable = String.Empty;

                // Two value columns, EXP then EXPA, held in that order by every row of this table.
                SeventhTable += "<tr>" +
                    "<td>1</td>" +
                    "<td hidden=\"hidden\">sec_nm</td>" +
                    "<td>Return Section</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                    "</tr>";

                // The checksum row is second, as in every section table.
                SeventhTable += "<tr>" +
                    "<td>2</td>" +
                    "<td hidden=\"hidden\">chksum</td>" +
                    "<td>Invoice Check sum value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "</tr>";

                // ttl_rec is the record count for each export section.
                SeventhTable += "<tr>" +
                    "<td>3</td>" +
                    "<td hidden=\"hidden\">ttl_rec</td>" +
                    "<td>Total Record Count</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.ttl_rec) + "</td>" +
                    "</tr>";

                // Row 4 reads ttl_val for both export sections.
                SeventhTable += "<tr>" +
                    "<td>4</td>" +
                    "<td hidden=\"hidden\">ttl_val</td>" +
                    "<td>Total records value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.ttl_val) + "</td>" +
                    "</tr>";

                // Row 5 reads ttl_igst for EXP and EXPA. No other tax field appears in this table.
                SeventhTable += "<tr>" +
                    "<td>5</td>" +
                    "<td hidden=\"hidden\">ttl_igst</td>" +
                    "<td>Total IGS</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.ttl_igst) + "</td>" +
                    "</tr>";

                // Row 6 ends this table with ttl_tax, giving six rows in all.
                SeventhTable += "<tr>" +
                    "<td>6</td>" +
                    "<td hidden=\"hidden\">ttl_tax</td>" +
                    "<td>Total taxable value of records</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXP" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "EXPA" select x).SingleOrDefault()?.ttl_tax) + "</td>" +
                    "</tr>";

                // These are per-counterparty rows for the first B2B section, one row per ctin,
                // numbered from 1.
                string EleventhTable1 = String.Empty;

                // No B2B section, or one whose cpty_sum is null or empty, simply yields no rows.
                if (FirstTable_ttl_B2B.Count > 0 && FirstTable_ttl_B2B[0] != null && FirstTable_ttl_B2B[0].Count > 0)
                {
                    // The cell order here is ctin, chksum, value, IGST, CGST, SGST, cess, record
                    // count, taxable value. This order differs from the section tables, where
                    // record count comes third. The page headers must follow this order.
                    for (int i = 0; i < FirstTable_ttl_B2B[0].Count(); i++)
                    {
                        // Serial numbers start at 1 for display. For example, the third
                        // counterparty gets 3.
                        var CountValues = i + 1;
                        // By the time this loop runs, the first table has already called
                        // SingleOrDefault on B2B, so a summary with two B2B entries never reaches
                        // it, and element [0] is the only B2B list. The row opens here with the
                        // serial and ctin and is closed only by the "</tr>" on the ninth append
                        // below, so these appends must stay together and in order. A list of three
                        // counterparties gives three rows of ten cells each.
                        EleventhTable1 +=  "<tr><td>" + CountValues + "</td><td>" + FirstTable_ttl_B2B[0][i].ctin + "</td>";
                        // chksum is the counterparty's own checksum, not the section's checksum
                        // from the first table.
                        EleventhTable1 +=  "<td>" + FirstTable_ttl_B2B[0][i].chksum + "</td>";
                        // ttl_val comes right after chksum in this loop, before the tax amounts.
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_val + "</td>";
                        // IGST, CGST and SGST follow in the same relative order as in the section
                        // tables.
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_igst + "</td>";
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_cgst + "</td>";
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_sgst + "</td>";
                        // Cess is the last tax amount in the row.
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_cess + "</td>";
                        // The record count sits eighth here, after all the amounts.
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_rec + "</td>";
                        // Taxable value is the tenth and last cell, and this append also closes
                        // the row.
                        EleventhTable1 += "<td>" + FirstTable_ttl_B2B[0][i].ttl_tax + "</td></tr>";
                    }
                }

                // These are per-state rows for the first B2CL section, keyed by state_cd. Despite
                // its name, the table is built from FirstTable_ttl_CDNR, which holds B2CL data.
                string CdnTable = string.Empty;

                // The same rule applies as for the B2B rows. No B2CL section, or a null or empty
                // cpty_sum, means no rows.
                if (FirstTable_ttl_CDNR.Count > 0 && FirstTable_ttl_CDNR[0] != null && FirstTable_ttl_CDNR[0].Count > 0)
                {
                    // As with B2B, the second table has already called SingleOrDefault on B2CL, so
                    // duplicate B2CL entries throw before this point and element [0] is the only
                    // list. i runs from 0 to Count - 1.
                    for (int i = 0; i < FirstTable_ttl_CDNR[0].Count(); i++)
                    {
                        // A list of four states gives serials 1 to 4.
                        var CountValues = i + 1;
                        // The cell order here is state code, chksum, record count, value, IGST,
                        // CGST, SGST, cess, taxable value. Record count sits third here, unlike in
                        // the B2B counterparty rows.
                        CdnTable += "<tr><td>" + CountValues + "</td><td>" + FirstTable_ttl_CDNR[0][i].state_cd + "</td>";
                        // chksum is the per-state checksum taken from the list entry.
                        CdnTable +=  "<td>" + FirstTable_ttl_CDNR[0][i].chksum + "</td>";
                        // The record count is the third cell in this loop.
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_rec + "</td>";
                        // ttl_val follows the record count.
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_val + "</td>";
                        // IGST opens the tax-amount cells for each state.
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_igst + "</td>";
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_cgst + "</td>";
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_sgst + "</td>";
                        // A cess field that is null gives an empty cell, as with every other
                        // field.
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_cess + "</td>";
                        // The taxable value is the tenth cell, and this append closes the state's
                        // row.
                        CdnTable += "<td>" + FirstTable_ttl_CDNR[0][i].ttl_tax + "</td></tr>";
                    }
                }



                // The DOC_ISSUE section reports document counts instead of tax amounts, so its
                // rows read ttl_doc_issued, ttl_doc_cancelled and net_doc_issued.
                string EighthTable = String.Empty;

                // This table has a single value column, for the one DOC_ISSUE section.
                EighthTable += "<tr>" +
                "<td>1</td>" +
                "<td hidden=\"hidden\">sec_nm</td>" +
                "<td>Return Section</td>" +
                "<td>" + ((from x in Records.sec_sum where x.sec_nm == "DOC_ISSUE" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                "</tr>";

                // The DOC_ISSUE checksum comes from the same sec_sum entry as the counts below.
                EighthTable += "<tr>" +
                "<td>2</td>" +
                "<td hidden=\"hidden\">chksum</td>" +
                "<td>Invoice Check sum value</td>" +
                "<td>" + ((from x in Records.sec_sum where x.sec_nm == "DOC_ISSUE" select x).SingleOrDefault()?.chksum) + "</td>" +
                "</tr>";

                // ttl_doc_issued is the count of documents issued, shown as received.
                EighthTable += "<tr>" +
                 "<td>3</td>" +
                 "<td hidden=\"hidden\">ttl_doc_issued</td>" +
                 "<td>Total document Issued</td>" +
                 "<td>" + ((from x in Records.sec_sum where x.sec_nm == "DOC_ISSUE" select x).SingleOrDefault()?.ttl_doc_issued) + "</td>" +
                 "</tr>";

                // ttl_doc_cancelled is the count of cancelled documents.
                EighthTable += "<tr>" +
                "<td>4</td>" +
                "<td hidden=\"hidden\">ttl_doc_cancelled</td>" +
                "<td>Total Document Cancelled</td>" +
                "<td>" + ((from x in Records.sec_sum where x.sec_nm == "DOC_ISSUE" select x).SingleOrDefault()?.ttl_doc_cancelled) + "</td>=" +
                "</tr>";

                // The net count is taken from the summary as is. Nothing here checks that it
                // equals issued minus cancelled.
                EighthTable += "<tr>" +
                "<td>5</td>" +
                "<td hidden=\"hidden\">net_doc_issued</td>" +
                "<td>Net Document Issued</td>" +
                "<td>" + ((from x in Records.sec_sum where x.sec_nm == "DOC_ISSUE" select x).SingleOrDefault()?.net_doc_issued) + "</td>=" +
                "</tr>";

                // The NIL section reports nil-rated, exempted and non-GST supply amounts in a
                // single column.
                string NineTable = String.Empty;

                // The NIL table has one value column, filled only when sec_sum has a NIL entry.
                NineTable += "<tr>" +
                       "<td>1</td>" +
                       "<td hidden=\"hidden\">sec_nm</td>" +
                       "<td>Return Section</td>" +
                         "<td>" + ((from x in Records.sec_sum where x.sec_nm == "NIL" select x).SingleOrDefault()?.sec_nm) + "</td>" +
                         "</tr>";

                // The NIL checksum is read like the others, as received.
                NineTable += "<tr>" +
                    "<td>2</td>" +
                    "<td hidden=\"hidden\">chksum</td>" +
                    "<td>Invoice Check sum value</td>" +
                    "<td>" + ((from x in Records.sec_sum where x.sec_nm == "NIL" select x).SingleOrDefault()?.chksum) + "</td>" +
                    "</tr>";

                // ttl_nilsup_amt holds the nil-rated supply amount.
                NineTable += "<tr>" +
                     "<td>3</td>" +
                     "<td hidden=\"hidden\">ttl_nilsup_amt</td>" +
                     "<td>Total Nil rated outward supplies</td>" +
                     "<td>" + ((from x in Records.sec_sum where x.sec_nm == "NIL" select x).SingleOrDefault()?.ttl_nilsup_amt) + "</td>" +
                     "</tr>";

                // ttl_expt_amt holds the exempted supply amount.
                NineTable += "<tr>" +
                   "<td>4</td>" +
                   "<td hidden=\"hidden\">ttl_expt_amt</td>" +
                   "<td>Total Exempted outward supplies</td>" +
                   "<td>" + ((from x in Records.sec_sum where x.sec_nm == "NIL" select x).SingleOrDefault()?.ttl_expt_amt) + "</td>=" +
                   "</tr>";

                // ttl_ngsup_amt holds the non-GST supply amount and is the last row of this table.
                NineTable += "<tr>" +
                   "<td>5</td>" +
                   "<td hidden=\"hidden\">ttl_ngsup_amt</td>" +
                   "<td>Total Non GST outward supplies</td>" +
                   "<td>" + ((from x in Records.sec_sum where x.sec_nm == "NIL" select x).SingleOrDefault()?.ttl_ngsup_amt) + "</td>=" +
                   "</tr>";

                // The response keys do not follow the local variable names. For example, CdnTable
                // carries FourthTable (B2CS/B2CSA), CdnurTable carries the B2CL per-state rows,
                // and ExpTA carries the NIL table. The page reads these keys, so renaming one
                // means changing the page as well. data also returns the raw summary alongside the
                // rendered rows.
                return Json(new
                {
                    result = true,
                    GstinNumber = gstin,
                    RetPeriod = retPeriod,
                    B2bRecords = FirstTable,
                    B2cTable = SecondTable,
                    AtSec = ThirdTable,
                    CdnTable = FourthTable,
                    SevenTable = SeventhTable,
                    B2bTable = EleventhTable1,
                    CdnurTable = CdnTable,
                    ExpTA = NineTable,
                    ExpTable = EighthTable,
                    data = displayGSTR.Data,
                    message = "File GSTR1 Successfull."
                });

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under a fixed tag and the method name. The
                // stack trace is not kept.
                TelsaRix.Schema.SetLog.Log("TalroFen", "[GSTR1] FileGSTR1 : " + ex.Message.ToString());
                // The exception message goes straight back to the caller as the user-facing
                // message, with an empty data field.
                return Json(new { result = false, message = ex.Message.ToString(), data = "" });
            }
        }
    }
}
