using System.Collections.Generic;
using System.IO;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.GST
{
    public class ReconciliationPdfTests
    {
        // A party's reconciliation (the program's vouchers beside the return's invoices) printed
        // as the PDF the detailed view mails: one A4 document at the given folder and name.
        [Fact]
        public void VouchersBesideReturnInvoicesMakeAPdf()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gst_pdf_test");
            Directory.CreateDirectory(dir);
            var mine = new List<GSTRFields> { new GSTRFields { Vtype = "Purchase", VNo = "P1", VDate = "01/04/2022", GSTIN = "27ABCDE1234F1Z5", InvValue = 118, TaxableValue = 100, IGST = 18, Rate = 18 } };
            var theirs = new List<GSTRFields> { new GSTRFields { VNo = "P1", VDate = "01/04/2022", GSTIN = "27ABCDE1234F1Z5", InvValue = 118, TaxableValue = 100, IGST = 18, Rate = 18 } };
            string sErr = "";

            Assert.True(new PDFCreation().GeneratePDF(dir, "reco.pdf", mine, theirs, "GSTR-2A", "Vendor", "Company", true, ref sErr), sErr);
            byte[] pdf = File.ReadAllBytes(Path.Combine(dir, "reco.pdf"));
            Directory.Delete(dir, true);

            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
            Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(pdf).NumberOfPages);
        }
    }
}
