/*
 * Builds a two-sheet template in a fresh temp folder and fills one G2BITC result with an ITC
 * summary line and two result lists. UploadDataToExcelTemplate then writes a copy of the template,
 * which is reopened to check cell positions. The checks cover the company name and ITC block on
 * the summary sheet, headings and a row under the template's title on Mismatched, and an Others
 * sheet the template never had.
 */
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTR2BExcelExportTests
    {
        // The GSTR-2B screen's Excel output: the ITC summary heads the template's first sheet and
        // each result list goes under its headings on the sheet of its tab, after the rows the
        // template already holds there.
        [Fact]
        public void ResultListsGoToTheirTabsSheetsAfterTheTemplatesRows()
        {
            // A GUID-named folder keeps repeated or parallel runs from sharing files; the folder
            // and its contents are deleted at the end.
            string sDir = Path.Combine(Path.GetTempPath(), "G2BExport" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            string sTemplate = Path.Combine(sDir, "template.xlsx"), sFile = Path.Combine(sDir, "report.xlsx");
            using (var wb = new XLWorkbook())
            {
                wb.Worksheets.Add("Summary").Cell(1, 1).Value = "GSTR-2B Reconciliation";
                wb.Worksheets.Add("Mismatched").Cell(1, 1).Value = "Mismatched documents";
                wb.SaveAs(sTemplate);
            }
            // Accounts IGST is 80 and JSON IGST is 100, and the cell expected at row 9, column 4
            // holds the JSON figure. An iRevChrg of 1 must appear as Y in column 14.
            var g2b = new G2BITC
            {
                G2BITCAvailable = new List<G2BITCData> { new G2BITCData { SlNo = "1", Heading = "All other ITC", AcctsIGST = 80m, JSONIGST = 100m } },
                MismatchedData = new List<GSTR2Report> { new GSTR2Report { GSTIN = "29CCCCC0000C1Z5", InvNo = "INV3", MismatchReason = "changed GSTIN", iRevChrg = 1 } },
                OthersData = new List<GSTR2Report> { new GSTR2Report { GSTIN = "07DDDDD0000D1Z5", InvNo = "INV7" } }
            };
            string sMessage = string.Empty;

            // The message goes to the assertion, so a false return shows its reason.
            Assert.True(new BLGSTR2B().UploadDataToExcelTemplate("Monthly", sTemplate, sFile, g2b, "Acme", "27AAAAA0000A1Z5", "2024", "April", ref sMessage), sMessage);
            using (var wb = new XLWorkbook(sFile))
            {
                var summary = wb.Worksheet("Summary");
                Assert.Equal("Acme", summary.Cell(3, 1).GetString());
                Assert.Equal("ITC Available", summary.Cell(7, 1).GetString());
                Assert.Equal(100m, summary.Cell(9, 4).GetValue<decimal>());
                var mismatched = wb.Worksheet("Mismatched");
                // The Mismatched sheet holds its title in row 1, so the headings are expected at
                // row 3 and the first data row at row 4.
                Assert.Equal("GSTIN", mismatched.Cell(3, 1).GetString());
                Assert.Equal("INV3", mismatched.Cell(4, 3).GetString());
                Assert.Equal("Y", mismatched.Cell(4, 14).GetString());
                Assert.Equal("changed GSTIN", mismatched.Cell(4, 16).GetString());
                // The writer must add the Others sheet, because the template lacks it; its first
                // data row is expected at row 2.
                Assert.Equal("INV7", wb.Worksheet("Others").Cell(2, 3).GetString());
            }
            Directory.Delete(sDir, true);
        }
    }
}
