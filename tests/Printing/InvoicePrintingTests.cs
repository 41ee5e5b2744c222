using System.Collections.Generic;
using System.IO;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.Printing;
using Focus.Printing.VoucherPrint;
using Focus.RD.DataStructs;
using Xunit;

namespace Focus.Tests.Printing
{
    public class InvoicePrintingTests
    {
        private static InvoicePrinting Print(int iRows, bool bSameBody)
        {
            List<HeaderGroup> lstGroups = new List<HeaderGroup> { new HeaderGroup("Users", new[] {
                new TemplateFields { Name = "User", Values = Enumerable.Range(1, iRows).Select(i => (object)("u" + i)).ToArray() } }) };
            InvoicePrinting objPrint = new InvoicePrinting
            {
                LayoutInfo = new LayoutInformation { Layout = new _Reports { Name = "Alert" } },
                FileName = Path.Combine(Path.GetTempPath(), "prt" + System.Guid.NewGuid().ToString("N")),
                InvoicePreferences = new PrintPreferences { FileFormat = "png" },
                HeaderData = lstGroups,
                BodyData = bSameBody ? lstGroups : null
            };
            objPrint.PrintVoucher();
            return objPrint;
        }

        // The mailers (customer portal, budget alerts) attach "<file before its first '.'>_<n>.png"
        // for n up to CurrentImagePage: a print that runs over one page writes each page so.
        [Fact]
        public void PagesAreWrittenUnderTheNamesTheMailersReadBack()
        {
            InvoicePrinting objPrint = Print(InvoicePrinting.LINES_PER_PAGE, false);
            Assert.Equal(2, objPrint.CurrentImagePage);
            Assert.True(File.Exists(objPrint.FileName + "_1.png") && File.Exists(objPrint.FileName + "_2.png"));
            Assert.False(File.Exists(objPrint.FileName + "_3.png"));
        }

        // The budget mail hands one group list as header and body: it prints once.
        [Fact]
        public void OneListGivenAsHeaderAndBodyPrintsOnce()
        {
            Assert.Equal(1, Print(InvoicePrinting.LINES_PER_PAGE - 4, true).CurrentImagePage);
        }
    }
}
