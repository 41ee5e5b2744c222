/*
 * Tests the static GetR1Sections and GetR1VoucherDocs of BLReturnsOnline. They split a period's
 * sales rows and credit and debit notes into GSTR-1 sections or a documents-issued list.
 * GetR1VoucherDocs also takes advance rows. Each test builds its rows inline and checks which
 * invoice numbers land in which list of the result. The alias names the sales row type from
 * TelbeDex.
 */
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;
using B2BB2CEXPInvoices = TelbeDex.B2BB2CEXPInvoices;

namespace Focus.Tests.GST
{
    public class GSTR1SectionsTests
    {
        // A period's sales rows and notes into the GSTR-1 sections (own state 27); an SEZ export
        // (export type B2B) is B2B.
        [Fact]
        public void VoucherRowsIntoSections()
        {
            // Traces with own state 27. S1, registered, goes to B2B. S2 is interstate,
            // unregistered and 300000, so it goes to B2CL; S3 has the same value but is
            // intrastate, so it goes to B2CS. S4 is an exempted export but is expected in EXP, not
            // Exempt. S5 is nil-rated and goes to Exempt with Nilrated 100. S6 joins B2B after S1.
            List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>
            {
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S1", BusinessType = "B2B", GSTIN = "27AAAAA0000A1Z5", ProdCategory = "Normal", iPlaceofSupply = 27, InvValue = 1180 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S2", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, InvValue = 300000 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S3", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 27, InvValue = 300000 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S4", BusinessType = "EXP", ProdCategory = "Exempted", iPlaceofSupply = 96, InvValue = 5000 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S5", BusinessType = "B2B", GSTIN = "27AAAAA0000A1Z5", ProdCategory = "Nil", iPlaceofSupply = 27, InvValue = 100, TaxableValue = 100 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S6", BusinessType = "EXP", ExportType = "B2B", GSTIN = "27AAAAA0000A1Z5", ProdCategory = "Normal", iPlaceofSupply = 27, InvValue = 500 }
            };
            // C1 is registered and goes to CDNR. C2 is unregistered, interstate and 300000, so it
            // goes to CDNUR. C3, a 1000 debit note, goes to CDNB2CS.
            List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { InvNo = "C1", Document = "CN-Sales", BusinessType = "B2B", GSTIN = "27AAAAA0000A1Z5", ProdCategory = "Normal", iPlaceofSupply = 27 },
                new CDNRCDNURInvoices { InvNo = "C2", Document = "CN-Sales", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, AdjInvValue = 300000 },
                new CDNRCDNURInvoices { InvNo = "C3", Document = "DN-Sales", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, AdjInvValue = 1000 }
            };

            // 27 is the company's own state, against which each row's place of supply is compared.
            GSTR1Sections o = BLReturnsOnline.GetR1Sections(lstSales, lstNotes, 27);

            Assert.Equal(new[] { "S1", "S6" }, o.B2B.Select(x => x.InvNo));
            Assert.Equal("S2", o.B2CL.Single().InvNo);
            Assert.Equal("S3", o.B2CS.Single().InvNo);
            Assert.Equal("S4", o.EXP.Single().InvNo);
            Assert.Equal("S5", o.Exempt.Single().InvNo);
            Assert.Equal(100, o.Exempt.Single().Nilrated);
            Assert.Equal("C1", o.CDNR.Single().InvNo);
            Assert.Equal("C2", o.CDNUR.Single().InvNo);
            Assert.Equal("C3", o.CDNB2CS.Single().InvNo);
        }

        // The B2CL limit is the invoice's value, which each of its lines carries (the query's
        // InvValue is summed over the invoice): a two-line invoice of 200000 is not B2CL; exactly
        // the limit stays B2CS.
        [Fact]
        public void B2CLLimitTakesTheWholeInvoice()
        {
            // If the lines' values were added, S1 would reach 400000 and move to B2CL; S2 sits
            // exactly at 250000.
            List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>
            {
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S1", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, InvValue = 200000 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S1", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, InvValue = 200000 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "S2", BusinessType = "B2C", ProdCategory = "Normal", iPlaceofSupply = 29, InvValue = 250000 }
            };

            GSTR1Sections o = BLReturnsOnline.GetR1Sections(lstSales, new List<CDNRCDNURInvoices>(), 27);

            Assert.Empty(o.B2CL);
            // B2CS keeps one entry per line: S1's two lines plus S2 give 3.
            Assert.Equal(3, o.B2CS.Count);
        }

        // An unregistered export note is CDNUR whatever its value; its exempt lines stay in it.
        [Fact]
        public void UnregisteredExportNoteIsCDNUR()
        {
            // An exempted sales row would go to Exempt, but this exempted note must leave Exempt
            // empty.
            List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { InvNo = "C1", Document = "CN-Sales", BusinessType = "EXP", ProdCategory = "Exempted", iPlaceofSupply = 96, AdjInvValue = 10 }
            };

            GSTR1Sections o = BLReturnsOnline.GetR1Sections(new List<B2BB2CEXPInvoices>(), lstNotes, 27);

            Assert.Equal("C1", o.CDNUR.Single().InvNo);
            Assert.Empty(o.Exempt);
        }

        // The documents issued: a voucher of several lines once; a suspended one cancelled with
        // status 0; its number's digits after the prefix are the reference the series are ordered by.
        [Fact]
        public void DocumentsIssuedOnceASuspendedOneCancelled()
        {
            // SR-7 spans two lines but must be listed once; SR-8 is marked suspended.
            List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>
            {
                new B2BB2CEXPInvoices { VType = 1, InvNo = "SR-7", NatureofDocument = "Outward Supply", NumericPrefix = 0, iStatus = 1 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "SR-7", NatureofDocument = "Outward Supply", NumericPrefix = 0, iStatus = 1 },
                new B2BB2CEXPInvoices { VType = 1, InvNo = "SR-8", NatureofDocument = "Outward Supply", NumericPrefix = 0, iStatus = 1, SuspendedDoc = 1 }
            };

            // The third list takes advance rows; it is empty here.
            List<VoucherDocs> lstDocs = BLReturnsOnline.GetR1VoucherDocs(lstSales, new List<CDNRCDNURInvoices>(), new List<TelbeDex.ATInvoices>());

            Assert.Equal(2, lstDocs.Count);
            Assert.False(lstDocs[0].IsCancelled);
            // With NumericPrefix 0, SR-7's digits after the prefix give the reference 7.
            Assert.Equal("7", lstDocs[0].ReferenceId);
            Assert.True(lstDocs[1].IsCancelled);
            // The cancelled document's status is expected as 0, although its row carried iStatus
            // 1.
            Assert.Equal(0, lstDocs[1].iStatus);
        }
    }
}
