/*
 * Writes a workbook laid out like the portal's GSTR-2B download to a temp file and reads it back
 * through GetExcelData. One test checks the GSTIN, the return period, the single B2B invoice and
 * the ITC summary lines that come out. The other changes one B2B sub-heading and expects the
 * reader to raise its ref mismatch flag. Each test deletes its file at the end.
 */
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DradeVel.BL;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTR2BExcelReadTests
    {
        // The portal's GSTR-2B workbook: read-me, the two ITC summary sheets and a B2B sheet whose
        // headings stand over two rows (parents merged over their sub-headings).
        private static string WriteWorkbook(string sInvoiceNumberHeading)
        {
            // A GUID in the name gives each call its own file, so the two tests never overwrite
            // each other's workbook.
            string sFile = Path.Combine(Path.GetTempPath(), "G2BRead" + System.Guid.NewGuid().ToString("N") + ".xlsx");
            using (var wb = new XLWorkbook())
            {
                var readMe = wb.Worksheets.Add("Read me");
                readMe.Cell(2, 2).Value = "Financial Year";
                readMe.Cell(2, 3).Value = "2023-24";
                readMe.Cell(3, 2).Value = "Tax Period";
                readMe.Cell(3, 3).Value = "January";
                readMe.Cell(4, 2).Value = "GSTIN";
                readMe.Cell(4, 3).Value = "27AAAAA0000A1Z5";
                // Both ITC sheets get the same layout and amounts: headings in row 4, a part title
                // without amounts in row 5, and one amount line in row 6.
                foreach (string sName in new[] { "ITC Available", "ITC not available" })
                {
                    var itc = wb.Worksheets.Add(sName);
                    string[] arrHead = { "S.no.", "Heading", "GSTR-3B table", "Integrated Tax (₹)", "Central Tax (₹)", "State/UT tax (₹)", "Cess (₹)" };
                    for (int c = 0; c < arrHead.Length; c++)
                    {
                        itc.Cell(4, c + 1).Value = arrHead[c];
                    }
                    itc.Cell(5, 1).Value = "Part A";
                    itc.Cell(5, 2).Value = "ITC Available - Credit may be claimed in relevant headings in GSTR-3B";
                    itc.Cell(6, 1).Value = "I";
                    itc.Cell(6, 2).Value = "All other ITC - Supplies from registered persons other than reverse charge";
                    itc.Cell(6, 4).Value = 180;
                    // The 45.5 values check that the reader keeps fractions of the central and
                    // state amounts.
                    itc.Cell(6, 5).Value = 45.5;
                    itc.Cell(6, 6).Value = 45.5;
                    itc.Cell(6, 7).Value = 0;
                }
                var b2b = wb.Worksheets.Add("B2B");
                b2b.Cell(1, 1).Value = "Taxable inward supplies received from registered persons";
                // Parent headings in row 5 stand over sub-headings in row 6. Empty strings mark
                // the columns a merged parent covers, or columns without a sub-heading.
                string[] arrTop = { "GSTIN of supplier", "Trade/Legal name", "Invoice details", "", "", "", "Place of supply", "Supply Attract Reverse Charge", "Taxable Value (₹)", "Tax Amount", "", "", "", "ITC Availability", "Reason" };
                string[] arrSub = { "", "", sInvoiceNumberHeading, "Invoice type", "Invoice Date", "Invoice Value (₹)", "", "", "", "Integrated Tax(₹)", "Central Tax (₹)", "State/UT Tax (₹)", "Cess(₹)", "", "" };
                for (int c = 0; c < arrTop.Length; c++)
                {
                    b2b.Cell(5, c + 1).Value = arrTop[c];
                    b2b.Cell(6, c + 1).Value = arrSub[c];
                }
                // Invoice details spans columns 3 to 6 and Tax Amount spans 10 to 13, matching
                // where arrSub puts their sub-headings.
                b2b.Range(5, 3, 5, 6).Merge();
                b2b.Range(5, 10, 5, 13).Merge();
                // One invoice in row 7: the date is text, day first with slashes, reverse charge
                // is No, and ITC availability is Yes.
                object[] arrRow = { "29BBBBB0000B1Z5", "Supplier Ltd", "INV/001", "Regular", "15/01/2024", 1180, "Karnataka", "No", 1000, 180, 0, 0, 0, "Yes", "" };
                for (int c = 0; c < arrRow.Length; c++)
                {
                    b2b.Cell(7, c + 1).Value = arrRow[c];
                }
                wb.SaveAs(sFile);
            }
            return sFile;
        }

        [Fact]
        public void ReadsGSTINPeriodInvoicesAndITCSummary()
        {
            string sFile = WriteWorkbook("Invoice number");
            bool bNotMatch = false;

            // Month is the period kind. bNotMatch comes back set only when the layout differs from
            // what the reader expects.
            var data = new BLGSTR2B().GetExcelData("Month", sFile, ref bNotMatch);

            Assert.False(bNotMatch);
            Assert.Null(data.ErrMsg);
            Assert.Equal("27AAAAA0000A1Z5", data.GSTIN);
            // January of 2023-24 is in 2024, as the screen's GetRetPeriod writes it
            Assert.Equal("012024", data.ReturnPeriod);
            var inv = Assert.Single(data.Data);
            Assert.Equal("INV/001", inv.InvNo);
            // The slashed date from the sheet is expected back with dashes.
            Assert.Equal("15-01-2024", inv.InvDate);
            Assert.Equal("29BBBBB0000B1Z5", inv.GSTIN);
            Assert.Equal("B2B", inv.BusinessType);
            Assert.Equal(1180m, inv.InvValue);
            Assert.Equal(1000m, inv.TaxableValue);
            Assert.Equal(180m, inv.IGST);
            // The Yes and No texts are expected as 1 and 0.
            Assert.Equal(1, inv.iITCAvbl);
            Assert.Equal(0, inv.iRevChrg);
            // the part title carries no amounts: one line per sheet, in sheet order
            Assert.Equal(2, data.ITCData.Count);
            // Both sheets carry the same amounts, so bITCAvbl is what tells the ITC Available line
            // apart from the other.
            var itc = data.ITCData.First(x => x.bITCAvbl);
            Assert.Equal("All other ITC - Supplies from registered persons other than reverse charge", itc.Heading);
            Assert.Equal(180m, itc.JSONIGST);
            Assert.Equal(45.5m, itc.JSONCGST);
            File.Delete(sFile);
        }

        [Fact]
        public void SheetWithoutItsHeadingsIsATemplateMismatch()
        {
            string sFile = WriteWorkbook("Document number");
            bool bNotMatch = false;

            // Only the flag is checked; the returned data is ignored.
            new BLGSTR2B().GetExcelData("Month", sFile, ref bNotMatch);

            Assert.True(bNotMatch);
            File.Delete(sFile);
        }
    }
}
