using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;
using B2BB2CEXPInvoices = TelbeDex.B2BB2CEXPInvoices;
using GST3BPaymentofTax = TelbeDex.GST3BPaymentofTax;

namespace Focus.Tests.GST
{
    public class GSTR3BSectionsTests
    {
        // The period's rows into the GSTR-3B tables (own state 27): taxable sales less a sales
        // credit note plus an advance in 3.1 (a), exports in (b), exempt in (c), a reverse-charge
        // purchase in (d) and 4 (A)(3), an inter-state B2C sale in 3.2, a 17(5) purchase reversed
        // in 4 (B)(1), an exempt purchase from another state in 5.
        [Fact]
        public void SectionTotalsFromThePeriodsRows()
        {
            List<B2BB2CEXPInvoices> lstSales = new List<B2BB2CEXPInvoices>
            {
                new B2BB2CEXPInvoices { BusinessType = "B2B", ProdCategory = "Normal", iPlaceofSupply = 27, TaxableValue = 1000, CGSTAmount = 90, SGSTAmount = 90 },
                new B2BB2CEXPInvoices { BusinessType = "B2C", ProdCategory = "Normal", PlaceofSupply = "29-Karnataka", iPlaceofSupply = 29, TaxableValue = 500, IGSTAmount = 90 },
                new B2BB2CEXPInvoices { BusinessType = "EXP", ProdCategory = "Normal", iPlaceofSupply = 96, TaxableValue = 2000 },
                new B2BB2CEXPInvoices { BusinessType = "B2B", ProdCategory = "Exempted", iPlaceofSupply = 27, TaxableValue = 300 }
            };
            List<B2BIMPRCMInvoices> lstPurchases = new List<B2BIMPRCMInvoices>
            {
                new B2BIMPRCMInvoices { BusinessType = "B2B", ProdCategory = "Normal", TypeofPurchase = "Taxable Supply(T4)", iState = 27, TaxableValue = 800, CGSTAmount = 40, SGSTAmount = 40 },
                new B2BIMPRCMInvoices { BusinessType = "B2B", ProdCategory = "Normal", TypeofPurchase = "Ineligible Credit Section 17(5)", iState = 27, TaxableValue = 100, CGSTAmount = 9, SGSTAmount = 9 },
                new B2BIMPRCMInvoices { BusinessType = "Reverse Charge (UR Dealer)", ProdCategory = "Normal", iState = 27, TaxableValue = 200, CGSTAmount = 18, SGSTAmount = 18 },
                new B2BIMPRCMInvoices { BusinessType = "B2B", ProdCategory = "Exempted", iState = 24, TaxableValue = 70 }
            };
            List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { Document = "CN-Sales", BusinessType = "B2B", ProdCategory = "Normal", TaxableValue = 100, CGST = 9, SGST = 9 }
            };
            List<ATADJAT3BInvoices> lstAT = new List<ATADJAT3BInvoices> { new ATADJAT3BInvoices { TaxableValue = 50, IGSTAmount = 9 } };

            G3BData o = BLReturnsOnline.GetR3BSections(lstSales, lstPurchases, lstNotes, lstAT, new List<ATADJAT3BInvoices>(), 27);

            var s31 = o.lst3BOutwardSuppliesInwardReverseCharge;
            Assert.Equal(1450, s31[0].TotalTaxablevalue);
            Assert.Equal(81, s31[0].CGST);
            Assert.Equal(99, s31[0].IGST);
            Assert.Equal(2000, s31[1].TotalTaxablevalue);
            Assert.Equal(300, s31[2].TotalTaxablevalue);
            Assert.Equal(200, s31[3].TotalTaxablevalue);
            Assert.Equal("29-Karnataka", o.lst3BInterURCompositionUINSupplies.Single().PlaceofSupply);
            Assert.Equal(90, o.lst3BInterURCompositionUINSupplies.Single().IGSTAmount);
            var itc = o.lstGST3BEligibleITC.ToDictionary(x => x.Details, x => x.CGST);
            Assert.Equal(18, itc["(3) Inward supplies liable to reverse charge (other than 1 & 2 above)"]);
            Assert.Equal(49, itc["(5) All other ITC"]);
            Assert.Equal(9, itc["(1) As per rules 38,42 & 43 of CGST Rules and section 17(5)"]);
            Assert.Equal(58, itc["(C) Net ITC Available (A) - (B)"]);
            Assert.Equal(70, o.lstGST3BExemptNilNonGSTInward[0].InterStateSupplies);
            // The return's model carries the same totals (the screen's export reads its RUL entry).
            var m = o.GSTR3BTotal;
            Assert.Equal(1450m, m.sup_details.osup_det.txval);
            Assert.Equal(58m, m.itc_elg.itc_net.camt);
            Assert.Equal(9m, m.itc_elg.itc_rev.Single(x => x.ty == "RUL").camt);
            Assert.Equal("29", m.inter_sup.unreg_details.Single().pos);
            Assert.Single(m.itc_elg.itc_inelg, x => x.ty == "RUL");
        }

        // 032's 3B JSON export: the period's return passes the GSTR-3B schema (amounts with two
        // decimals) and is written with the GSTIN and return period stamped on it.
        [Fact]
        public void ReturnJsonPassesTheSchemaWithGstinAndPeriod()
        {
            var lstSales = new List<B2BB2CEXPInvoices> { new B2BB2CEXPInvoices { BusinessType = "B2B", ProdCategory = "Normal", iPlaceofSupply = 27, TaxableValue = 1000, CGSTAmount = 90, SGSTAmount = 90 } };
            G3BData o = BLReturnsOnline.GetR3BSections(lstSales, new List<B2BIMPRCMInvoices>(), new List<CDNRCDNURInvoices>(), new List<ATADJAT3BInvoices>(), new List<ATADJAT3BInvoices>(), 27);
            string sFileName = string.Empty;

            string sPath = new DradeVel.IXVEBEX.GSTR3BW().GenerateJSON(o.GSTR3BTotal, "April 2024", "27AAAAA0000A1Z5", ref sFileName);

            Assert.EndsWith(".json", sPath);
            string sJson = System.IO.File.ReadAllText(sPath);
            System.IO.File.Delete(sPath);
            Assert.Contains("\"ret_period\":\"042024\"", sJson);
            Assert.Contains("\"osup_det\":{\"txval\":1000.00,", sJson);
        }

        // A single month written with its year ("February 2024") gives that month's first and
        // last day, the leap day included.
        [Fact]
        public void MonthEndOfASingleMonthWithItsYear()
        {
            long iMonthStartDate = 0;

            long iMonthEndDate = new BLGSTR3B().GetMonthEndIntDate("February 2024", ref iMonthStartDate);

            Assert.Equal(Focus.Common.DataStructs.Date.DateToInt(new System.DateTime(2024, 2, 29)), iMonthEndDate);
            Assert.Equal(Focus.Common.DataStructs.Date.DateToInt(new System.DateTime(2024, 2, 1)), iMonthStartDate);
        }

        // 6.1: integrated credit pays integrated tax first, then central, then state tax; central
        // credit never pays state tax; the reverse charge tax is paid in cash.
        [Fact]
        public void IntegratedCreditIsSetOffFirstAndReverseChargeIsPaidInCash()
        {
            var oTaxable = new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge { IGST = 100, CGST = 50, SGST = 50 };
            var oZero = new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge();
            var oRCM = new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge { CGST = 5, SGST = 5 };
            var oNet = new TelbeDex.GST3BEligibleITC { IGST = 130, CGST = 40 };

            List<GST3BPaymentofTax> lst = BLReturnsOnline.GetR3BPaymentofTax(oTaxable, oZero, oRCM, oNet);

            Assert.Equal(100, lst[0].IGST);
            Assert.Equal(30, lst[1].IGST);
            Assert.Equal(20, lst[1].CGST);
            Assert.Equal(5, lst[1].TaxCessPaidinCash);
            Assert.Equal(0, lst[2].CGST);
            Assert.Equal(55, lst[2].TaxCessPaidinCash);
            Assert.Equal(55, lst[2].TaxPayable);
        }

        // The Lyte GSTR-3B upload (032's GSTController.ReturnsOTPAndJsonSave) files the last computed return with its
        // amounts as absolute values, nested lists too; the GSTIN and the place of supply stay.
        [Fact]
        public void LyteUploadTakesReturnsAmountsAsAbsoluteValues()
        {
            TelsaRix.Schema.Models.GSTR3B.GSTR3B_Total objTotal = new TelsaRix.Schema.Models.GSTR3B.GSTR3B_Total
            {
                gstin = "27AAACB1234B1Z5",
                sup_details = new TelsaRix.Schema.Models.GSTR3B.sup_details { osup_det = new TelsaRix.Schema.Models.GSTR3B.osup_det { txval = -100.5m, iamt = -18m, camt = 4m } },
                inter_sup = new TelsaRix.Schema.Models.GSTR3B.inter_sup { comp_details = new List<TelsaRix.Schema.Models.GSTR3B.comp_details> { new TelsaRix.Schema.Models.GSTR3B.comp_details { pos = "29", txval = -50m, iamt = -9m } } }
            };
            TelsaRix.Schema.Models.GSTR3B.GSTR3B_Total objAbs = new DradeVel.IXVEBEX.GSTR3BW().GetAbsoluteObjectValues(objTotal);
            Assert.Equal(new[] { 100.5m, 18m, 4m }, new[] { objAbs.sup_details.osup_det.txval, objAbs.sup_details.osup_det.iamt, objAbs.sup_details.osup_det.camt });
            Assert.Equal(9m, objAbs.inter_sup.comp_details[0].iamt);
            Assert.Equal("29", objAbs.inter_sup.comp_details[0].pos);
            Assert.Equal("27AAACB1234B1Z5", objAbs.gstin);
        }
    }
}
