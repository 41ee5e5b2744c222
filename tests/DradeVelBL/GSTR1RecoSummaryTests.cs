using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using TelsaRix.Schema.Models.GSTR1;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTR1RecoSummaryTests
    {
        // The GSTR-1 reconciliation summary: the B2B invoices of the return's JSON are counted and
        // totalled per row (regular, reverse charge, deemed export); only the first row of an id is
        // written and a bucket without invoices shows an empty count.
        [Fact]
        public void B2BTotalsGoToTheirRows()
        {
            var rows = new List<GSTR1RecoSummary>
            {
                new GSTR1RecoSummary { iId = 1 }, new GSTR1RecoSummary { iId = 1 },
                new GSTR1RecoSummary { iId = 2 }, new GSTR1RecoSummary { iId = 6 }
            };
            List<GSTR1RecoSummary> result = new BLGSTR1().GetGSTR1RecoDataValues(rows);

            Assert.Same(rows, result);
            Assert.Equal("2", rows[0].JSONTotalCount);
            Assert.Equal(new[] { 2000m, 120m, 140m, 140m, 0m },
                new[] { rows[0].JSONTaxableValue, rows[0].JSONIGST, rows[0].JSONCGST, rows[0].JSONSGST, rows[0].JSONCess });
            Assert.Null(rows[1].JSONTotalCount);
            Assert.Equal("", rows[2].JSONTotalCount);
            Assert.Equal("1", rows[3].JSONTotalCount);
            Assert.Equal(new[] { 1000m, 0m, 60m, 60m },
                new[] { rows[3].JSONTaxableValue, rows[3].JSONIGST, rows[3].JSONCGST, rows[3].JSONSGST });
        }

        // The web GSTR-1 reconciliation (GSTR1W.GSTR1RecoData) with both sides holding B2CL
        // invoices and unregistered notes: a books-only B2CL invoice is Available in the books, a
        // portal-only unregistered note is Not Available in the books.
        [Fact]
        public void OneSidedB2CLAndCDNURRowsAreReported()
        {
            var books = new GSTR1Reco
            {
                b2cl = new List<GSTR1Report>
                {
                    new GSTR1Report { InvNo = "I1", InvDate = "01-04-2024", Rate = 18, InvValue = 1180, TaxableValue = 1000, IGST = 180, BusinessType = "B2CL" },
                    new GSTR1Report { InvNo = "I2", InvDate = "02-04-2024", Rate = 18, InvValue = 590, TaxableValue = 500, IGST = 90, BusinessType = "B2CL" }
                },
                cdnur = new List<GSTR1Report>
                {
                    new GSTR1Report { InvNo = "N1", InvDate = "03-04-2024", Document = "C", Rate = 18, InvValue = 118, TaxableValue = 100, IGST = 18, BusinessType = "CDNUR" }
                }
            };
            var portal = new GSTR1_Total();
            portal.b2cl.Add(new B2CL_Outward { pos = "29", inv = new List<B2CLInv> { new B2CLInv { inum = "I1", idt = "01-04-2024", val = 1180,
                itms = new List<B2CLitem> { new B2CLitem { num = 1, itm_det = new B2CLItmDet { rt = 18, txval = 1000, iamt = 180 } } } } } });
            foreach (string no in new[] { "N1", "N2" })
                portal.cdnur.Add(new CDNUR_Outward { typ = "B2CL", ntty = "C", nt_num = no, nt_dt = "03-04-2024", val = 118,
                    itms = new List<CDNUR_ItmDet> { new CDNUR_ItmDet { num = 1, itm_det = new CDNURItmDet { rt = 18, txval = 100, iamt = 18 } } } });
            string sError = string.Empty;

            GSTR1FocusSyncRecoData r = new GSTR1W().GSTR1RecoData(books, portal, new List<TelbeDex.GSTR1Filter>(), ref sError);

            Assert.Equal(new[] { "I2" }, r.AvailableAcctsData.Select(x => x.InvNo));
            Assert.Equal(new[] { "N2" }, r.NotAvailableAcctsData.Select(x => x.InvNo));
        }

        // The GSTR-1A report's tag filter, added to its books query, is on the voucher line's tag
        // (the line table d that query joins), as the GSTR-1 filters are.
        [Fact]
        public void GSTR1ATagFilterIsOnTheVoucherLine()
        {
            Assert.Equal("d.iFaTag  = 5", new BLGSTR1A().GetTagQry(3, 5).Trim());
        }
    }
}
