using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR2A;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR2AReconciliationTests
    {
        // The GSTR-2A screen's reconciliation (BLGSTR2.ReconcileGSTR2A, behind FillGSTR2Data):
        // both sides invoice-wise, a document with its voucher Matched, one whose amounts differ
        // beyond the tolerance Mismatched with the cell flagged, a document without a voucher Not
        // Available in the accounts, a voucher without a document Available in the accounts only,
        // a voucher with a bill of entry an import.
        [Fact]
        public void DocumentsPairWithVouchersByNumberAndSupplier()
        {
            const string A = "29AAACA1234A1Z5", B = "27AAACB1234B1Z5";
            List<GSTR2Report> books = new List<GSTR2Report>
            {
                new GSTR2Report { ReportType = "B2B", InvNo = "P1", InvDate = "01-04-2024", GSTIN = A, InvValue = 1180, TaxableValue = 400 },
                new GSTR2Report { ReportType = "B2B", InvNo = "P1", InvDate = "01-04-2024", GSTIN = A, InvValue = 1180, TaxableValue = 600 },
                new GSTR2Report { ReportType = "B2B", InvNo = "P2", InvDate = "02-04-2024", GSTIN = A, InvValue = 500, TaxableValue = 450 },
                new GSTR2Report { ReportType = "B2B", InvNo = "P9", InvDate = "05-04-2024", GSTIN = B, InvValue = 100, TaxableValue = 100 },
                new GSTR2Report { ReportType = "B2B", InvNo = "IM1", InvDate = "06-04-2024", BillofEntryNo = "BE1", InvValue = 200, TaxableValue = 200 }
            };
            List<GSTR2Report> b2b = new List<GSTR2Report>
            {
                new GSTR2Report { InvNo = "P1", InvDate = "01-04-2024", GSTIN = A, InvValue = 1180, Rate = 5, TaxableValue = 400, CGST = 10, SGST = 10 },
                new GSTR2Report { InvNo = "P1", InvDate = "01-04-2024", GSTIN = A, InvValue = 1180, Rate = 18, TaxableValue = 600, CGST = 54, SGST = 54 },
                new GSTR2Report { InvNo = "P2", InvDate = "02-04-2024", GSTIN = A, InvValue = 500, TaxableValue = 400 },
                new GSTR2Report { InvNo = "P3", InvDate = "03-04-2024", GSTIN = A, InvValue = 50, TaxableValue = 50 }
            };

            G2OnlineData data = new BLGSTR2().ReconcileGSTR2A(books, new List<GSTR2Report>(), b2b, new List<GSTR2Report>(), new TelbeDex.RecoSettings { TaxableValue = 1 });

            GSTR2Report matched = data.lstMatchedData.Single();
            Assert.Equal("P1", matched.InvNo);
            Assert.Equal(1000, matched.TaxableValue);
            GSTR2Report mismatched = data.lstMismatchedData.Single();
            Assert.Equal("P2", mismatched.InvNo);
            Assert.True(mismatched.bTaxableColor);
            Assert.Equal("P3", data.lstDNAData.Single().InvNo);
            Assert.Equal("P9", data.lstDAAData.Single().InvNo);
            Assert.Equal("IM1", data.lstFIMPCDData.Single().InvNo);
            Assert.Equal(3, data.InvoicesGSTR2A);
            Assert.Equal(new[] { 1750d, 1450d }, data.lstMetric.Select(x => x.TaxableValue));
        }

        // Notes are matched with note vouchers only: a downloaded credit note numbered as an
        // invoice voucher is not paired with it.
        [Fact]
        public void NotesAreNotPairedWithInvoices()
        {
            List<GSTR2Report> books = new List<GSTR2Report> { new GSTR2Report { ReportType = "B2B", InvNo = "X1", InvDate = "01-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 10, TaxableValue = 10 } };
            List<GSTR2Report> cdn = new List<GSTR2Report> { new GSTR2Report { InvNo = "X1", InvDate = "01-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 10, TaxableValue = 10, Document = "C" } };

            G2OnlineData data = new BLGSTR2().ReconcileGSTR2A(books, null, null, cdn, null);

            Assert.Empty(data.lstMatchedData);
            Assert.Equal("CDN", data.lstDNAData.Single().BusinessType);
            Assert.Equal("X1", data.lstDAAData.Single().InvNo);
        }

        // The portal's download, as the screen reads it: one GSTR-2 row per invoice line, each with
        // its supplier's GSTIN, filing status and the period it was downloaded for.
        [Fact]
        public void DownloadedInvoicesFlattenPerLine()
        {
            List<B2B_Inward> download = new List<B2B_Inward>
            {
                new B2B_Inward { ctin = "29AAACA1234A1Z5", cfs = "Y", cfs3b = "N", retperiod = "042024", inv = new List<B2bInv>
                {
                    new B2bInv { inum = "P1", idt = "01-04-2024", val = 1180, itms = new List<Itm>
                    {
                        new Itm { num = 1, itm_det = new ItmDet { rt = 5, txval = 400 } },
                        new Itm { num = 2, itm_det = new ItmDet { rt = 18, txval = 600 } }
                    } }
                } }
            };
            string sError = string.Empty;

            var rows = new BLGSTR2().GetGSTR2AB2Binvoices(download, ref sError);

            Assert.Equal(new[] { 400m, 600m }, rows.Select(x => x.txval));
            Assert.All(rows, x => Assert.Equal("042024", x.retperiod));
            Assert.Null(new BLGSTR2().GetGSTR2AB2Binvoices(null, ref sError));
            Assert.False(string.IsNullOrEmpty(sError));
        }
    }
}
