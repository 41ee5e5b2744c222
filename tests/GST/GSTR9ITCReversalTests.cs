/*
 * Runs BLGSTR9.GetITCReversedData on small lists of purchases, outward supplies and credit notes,
 * then reads the result rows by their Reference label. The checks cover the common credit of
 * capital goods and its reversal. The helpers build capital-goods purchases and fetch the IGST of
 * one row, so the tests depend on the Reference strings staying exactly as the method writes them.
 */
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;
using B2BB2CEXPInvoices = TelbeDex.B2BB2CEXPInvoices;
using GST3BITC = TelbeDex.GST3BITC;

namespace Focus.Tests.GST
{
    public class GSTR9ITCReversalTests
    {
        /// <summary>
        /// Every purchase built here is goods in the capital-goods category, so rows differ only in
        /// purchase type and IGST.
        /// </summary>
        static B2BIMPRCMInvoices CapitalGoods(string sTypeofPurchase, double dIGST)
        {
            return new B2BIMPRCMInvoices { ProdType = "Goods", ProdCategory = "Capital Goods", TypeofPurchase = sTypeofPurchase, IGSTAmount = dIGST };
        }

        static double IGSTOf(List<GST3BITC> lst, string sReference)
        {
            // Single throws when no row, or more than one row, carries the label, and that also
            // fails the test.
            return lst.Single(x => x.Reference == sReference).IGST;
        }

        // The capital goods' common credit is spread over 60 months and reversed in the share of
        // exempt turnover (Rule 43): only capital goods count, a purchase credit note adds to the
        // total, an ineligible 17(5) purchase and a service do not.
        [Fact]
        public void CommonCreditOfCapitalGoodsIsReversedInTheExemptShareOfTurnover()
        {
            // Only the 600 and the 6000 count toward T. The 17(5) purchase of 999 and the service
            // row of 50 are left out.
            List<B2BIMPRCMInvoices> lstPurchases = new List<B2BIMPRCMInvoices>
            {
                CapitalGoods("Taxable Supply(T4)", 600),
                CapitalGoods("CC Exempt Supply", 6000),
                CapitalGoods("Ineligible Credit Section 17(5)", 999),
                new B2BIMPRCMInvoices { ProdType = "Services", ProdCategory = "Capital Goods", TypeofPurchase = "Taxable Supply(T4)", IGSTAmount = 50 }
            };
            List<CDNRCDNURInvoices> lstCN = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { BusinessType = "B2B", ProdType = "Goods", ProdCategory = "Capital Goods", TypeofPurchase = "Exempt Supply(T2)", IGST = 100 }
            };
            List<B2BB2CEXPInvoices> lstOutward = new List<B2BB2CEXPInvoices> { new B2BB2CEXPInvoices { TaxableValue = 80000 } };
            List<B2BB2CEXPInvoices> lstExempt = new List<B2BB2CEXPInvoices> { new B2BB2CEXPInvoices { TaxableValue = 20000 } };
            string sError = string.Empty;

            // The second purchase list and the first credit-note list are empty; lstCN is passed
            // last.
            List<GST3BITC> lst = new BLGSTR9().GetITCReversedData(lstPurchases, new List<B2BIMPRCMInvoices>(), lstOutward, lstExempt,
                new List<CDNRCDNURInvoices>(), lstCN, ref sError);

            // T = 600 + 6000 + 100 from the credit note = 6700.
            Assert.Equal(6700, IGSTOf(lst, "T"));
            // T2 is the credit note typed "Exempt Supply(T2)", which is 100.
            Assert.Equal(100, IGSTOf(lst, "T2"));
            // 6700 − (0 + 100) = 6600, so T1 is 0, because the 17(5) row never entered T.
            Assert.Equal(6600, IGSTOf(lst, "C1=T-(T1+T2)"));
            // Tc is the 6000 of the "CC Exempt Supply" purchase, and 6000 / 60 = 100.
            Assert.Equal(100, IGSTOf(lst, "Tm=Tc/60"));
            // F = 80000 outward + 20000 exempt turnover.
            Assert.Equal(100000, lst.Single(x => x.Reference == "F").TaxableValue);
            // 20000 / 100000 × 100 = 20, where Tr is the 100 from Tm.
            Assert.Equal(20, IGSTOf(lst, "Te=E/F*Tr"), 6);
        }

        // The credit to reverse (H) is Te with a month of its 24% interest: Te 20, G 4.8, H 20.4.
        [Fact]
        public void CreditToReverseIsTeWithAMonthsInterest()
        {
            string sError = string.Empty;
            List<GST3BITC> lst = new BLGSTR9().GetITCReversedData(new List<B2BIMPRCMInvoices> { CapitalGoods("CC Exempt Supply", 6000) }, new List<B2BIMPRCMInvoices>(),
                new List<B2BB2CEXPInvoices> { new B2BB2CEXPInvoices { TaxableValue = 80000 } }, new List<B2BB2CEXPInvoices> { new B2BB2CEXPInvoices { TaxableValue = 20000 } },
                new List<CDNRCDNURInvoices>(), new List<CDNRCDNURInvoices>(), ref sError);

            // Te is again 20000 / 100000 × 100 = 20, and 20 + 4.8 / 12 = 20.4.
            Assert.Equal(20.4, IGSTOf(lst, "H=Te*G/12"), 6);
        }
    }
}
