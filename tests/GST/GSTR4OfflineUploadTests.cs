using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;
using B2BB2CEXPInvoices = TelbeDex.B2BB2CEXPInvoices;

namespace Focus.Tests.GST
{
    public class GSTR4OfflineUploadTests
    {
        // A purchase line as BLGSTR4's purchase query gives it, its section set from the mapping
        // (company in state 29).
        private static B2BIMPRCMInvoices Purchase(string sSection, string sInvNo, string sGSTIN, int iPos, double dTaxable, double dRate, string sProdType = "Goods")
        {
            return new B2BIMPRCMInvoices { BusinessType = sSection, VType = 1280, InvNo = sInvNo, InvDate = "05-04-2024", GSTIN = sGSTIN, iPlaceofSupply = iPos, PlaceofSupply = iPos + "-State", ReverseCharge = "No", InvType = "Regular", Rate = dRate, TaxableValue = dTaxable, IGSTAmount = iPos == 29 ? 0 : dTaxable * dRate / 100, CGSTAmount = iPos == 29 ? dTaxable * dRate / 200 : 0, SGSTAmount = iPos == 29 ? dTaxable * dRate / 200 : 0, InvValue = dTaxable * (1 + dRate / 100), ProdCategory = "Normal", ProdType = sProdType, iStatus = 1 };
        }

        // The GSTR-4 offline upload's JSON (what wndGSTR4ExcelCSVJSON writes when JSON is chosen):
        // a quarter's purchases split into B2B, B2BUR and imports of services, and the outward
        // turnover on the composition rate's line, through BLGSTR4's JSON.
        [Fact]
        public void QuarterLinesBecomeTheOfflineUtilityTablesAndJson()
        {
            List<B2BIMPRCMInvoices> purchases = new List<B2BIMPRCMInvoices>
            {
                Purchase("B2B", "P1", "29AAACA1234A1Z5", 29, 1000, 5),
                Purchase("B2B", "P2", "", 27, 400, 12),
                Purchase("IMP", "I1", "", 29, 700, 18, "Service"),
                Purchase("IMP", "I2", "", 29, 900, 18)
            };
            List<B2BB2CEXPInvoices> sales = new List<B2BB2CEXPInvoices>
            {
                new B2BB2CEXPInvoices { TaxableValue = 5000, ProdCategory = "Normal", iStatus = 1 },
                new B2BB2CEXPInvoices { TaxableValue = 300, ProdCategory = "Exempted", iStatus = 1 }
            };
            GSTR4OfflineSections sec = GSTR4OfflineSections.Build(purchases, sales, 29, 12);
            BL_General gen = new BL_General();
            string fp = string.Empty, sError = string.Empty, sSchemaLog = string.Empty;
            System.Data.DataTable e = new System.Data.DataTable();
            string sJson = new BLGSTR4().UploadGSTR4JsonData(new GSTPreferences(), "Apr-Jun", 2024, 29, "29AAACB1234B1Z5", gen.ToDataTable(sec.B2BJson), gen.ToDataTable(sec.B2BURJson), gen.ToDataTable(sec.IMPSJson), e, e, e, e, sec.TXOS, ref fp, ref sError, ref sSchemaLog);

            Assert.True(string.IsNullOrEmpty(sError), sError);
            JObject json = JObject.Parse(sJson);
            Assert.Equal("062024", fp);
            Assert.Equal("INTRA", (string)json["b2b"].Single()["inv"].Single()["sply_ty"]);
            Assert.Equal("INTER", (string)json["b2bur"].Single()["sply_ty"]);
            Assert.Equal("I1", (string)json["imp_s"].Single()["inum"]);
            JToken rateLine = json["txos"]["itms"].Single(x => (decimal)x["rt"] == 5m);
            Assert.Equal(5000m, (decimal)rateLine["trnovr"]);
            Assert.Equal(125m, (decimal)rateLine["camt"]);
            Assert.Equal(300, sec.TXOS[0].Turnover);
        }

        // The web export's notes: purchase notes only, a registered supplier's in CDNR (value
        // rebuilt from its parts, supply type from the place of supply), an unregistered
        // purchase's (PurType 1) in CDNUR; their JSON texts put in form by GSTR4OfflineW.JsonExcelRowUpdates's rules,
        // through the export's own step (GSTR4OfflineW.BuildNotes).
        [Fact]
        public void PurchaseNotesSplitIntoRegisteredAndUnregistered()
        {
            List<CDNRCDNURInvoices> notes = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { Document = "CN-Purchase", BusinessType = "B2B", GSTIN = "29AAACA1234A1Z5", InvNo = "N1", iPlaceofSupply = 29, TaxableValue = 100, CGST = 9, SGST = 9, Rate = 18, DocType = "Credit", PreGST = "No", iStatus = 1 },
                new CDNRCDNURInvoices { Document = "DN-Purchase", BusinessType = "B2B", PurType = 1, InvNo = "N2", iPlaceofSupply = 27, TaxableValue = 50, IGST = 6, Rate = 12, DocType = "Debit", PreGST = "No", iStatus = 1 },
                new CDNRCDNURInvoices { Document = "CN-Sales", BusinessType = "B2B", GSTIN = "29AAACA1234A1Z5", InvNo = "S1", TaxableValue = 10, iStatus = 1 }
            };
            GSTR4OfflineNotes n = DradeVel.IXVEBEX.GSTR4OfflineW.BuildNotes(notes, new List<TelbeDex.ATADJInvoices>(), new List<TelbeDex.ATADJInvoices>(), 29);
            Assert.Equal(118, n.CDNRJson.Single().val, 6);
            Assert.Equal("INTRA", n.CDNRJson.Single().sply_ty);
            Assert.Equal("C", n.CDNRJson.Single().ntty);
            Assert.Equal("INTER", n.CDNURJson.Single().sply_ty);
            Assert.Equal("N2", n.CDNUR.Single().InvNo);
        }

        // GSTR4OfflineW.JsonExcelRowUpdates's rules: a composition taxpayer's voucher is counted with the B2B
        // invoices, and a bill of supply stored as "Bill of supply" is written as EXPWT.
        [Fact]
        public void CompositionVoucherIsB2BAndBillOfSupplyIsExpwt()
        {
            B2BB2CEXPInvoices inv = new B2BB2CEXPInvoices { TypeofTaxpayers = DradeVel.IXVEBEX.GSTR4OfflineW.VoucherTypeTaxPayers.Composition, InvNo = "S1", VType = 3330, GSTIN = "29AAACA1234A1Z5", InvValue = 1000, TaxableValue = 1000 };
            DradeVel.IXVEBEX.GSTR4OfflineW.UpdateB2BB2CEXPInvoices(inv);
            Assert.Equal(1, DradeVel.IXVEBEX.GSTR4OfflineW.GenerateStaticsForResultB2B(new List<B2BB2CEXPInvoices> { inv }).TotB2BInvoices);

            DradeVel.IXVEBEX.B2B_Invoices b2b = new DradeVel.IXVEBEX.B2B_Invoices { inv_typ = "Bill of supply", flag = "N" };
            DradeVel.IXVEBEX.GSTR4OfflineW.UpdateB2B_B2BCInvoicesForExcel(b2b);
            Assert.Equal("EXPWT", b2b.inv_typ);
        }

        // GSTR4OfflineW.JsonExcelRowUpdates's CDNR sheet rows of sales notes: the GSTIN cache is asked with the
        // note's GSTIN, and without a cache the rows are only cached, with no lookup.
        [Fact]
        public void SalesNoteGstinReachesTheCacheAndNoCacheNeedsNoLookup()
        {
            List<CDNRCDNURInvoices> notes = new List<CDNRCDNURInvoices>
            {
                new CDNRCDNURInvoices { Document = "CN-Sales", GSTIN = "29AAACA1234A1Z5", InvNo = "C1", VType = 1793, InvDate = "05-04-2024", AdjInvNo = "S1", AdjInvDate = "01-04-2024", ReasonIssueNote = "Return", Rate = 18, InvValue = 118, TaxableValue = 100, iStatus = 1 }
            };
            GstinRecorder cache = new GstinRecorder();
            DradeVel.IXVEBEX.GSTR4OfflineW.GenerateExcelCDNR(notes, cache);
            Assert.Contains("29AAACA1234A1Z5", cache.Gstins);
            Assert.DoesNotContain(null, cache.Gstins);

            DradeVel.IXVEBEX.GSTR4OfflineW.GenerateExcelCDNR(notes, null);
        }

        private class GstinRecorder : DradeVel.IXVEBEX.IGSTGSTINCache
        {
            public List<string> Gstins = new List<string>();

            public System.Threading.Tasks.Task<int> InwardGSTINTypeImport(string sGSTIN)
            {
                Gstins.Add(sGSTIN);
                return System.Threading.Tasks.Task.FromResult(0);
            }
        }

        // The quarter's dates (BLGSTR4.GetSEQuarterDatesQry): aggregate turnover applies to every
        // quarter from April 2021, a January to March quarter of a later year too.
        [Fact]
        public void QuarterAfterApril2021SetsAggregateTurnover()
        {
            int iBodyFlds = 0, iAggregateTurnover = 0;
            new BLGSTR4().GetSEQuarterDatesQry("2022", "Jan-Mar", ref iBodyFlds, ref iAggregateTurnover);
            Assert.Equal(1, iAggregateTurnover);
        }
    }
}
