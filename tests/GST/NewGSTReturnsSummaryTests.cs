using System.Collections.Generic;
using System.Web;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Xunit;

namespace Focus.Tests.GST
{
    public class NewGSTReturnsSummaryTests
    {
        // The ANX-1 supplier-wise grid (NewGSTReturnsBLW.GetTableSummaryData): the rows of the chosen
        // supply type kept in the session, one row per party with its amounts summed (blank as 0),
        // e-commerce rows left out, numbered from 1.
        [Fact]
        public void SupplierWiseRowsOfOnePartyAreSummedAndNumbered()
        {
            HttpContext ctx = Focus.Tests.Web.WebSession.Start();
            ctx.Session["SupplierWiseDate"] = new List<Annexure1TableSummary>
            {
                new Annexure1TableSummary { NRBusinessType = "SalB2B", GSTIN = "29AAAAA0000A1Z5", NoofInvoices = "2", TotalInvoicevalue = "100.50", Totaltaxablevalue = "90" },
                new Annexure1TableSummary { NRBusinessType = "SalB2B", GSTIN = "29AAAAA0000A1Z5", NoofInvoices = "", TotalInvoicevalue = "20", Totaltaxablevalue = "" },
                new Annexure1TableSummary { NRBusinessType = "SalB2B", GSTIN = "27BBBBB0000B1Z5", NoofInvoices = "1", TotalInvoicevalue = "5" },
                new Annexure1TableSummary { NRBusinessType = "SalB2B", GSTIN = "27BBBBB0000B1Z5", EcommerceGSTIN = "07CCCCC0000C1Z5", NoofInvoices = "9" },
                new Annexure1TableSummary { NRBusinessType = "B2C", NoofInvoices = "4" }
            };

            List<Annexure1TableSummary> lst = new NewGSTReturnsBLW().GetTableSummaryData(0, 2, 1);
            Focus.Tests.Web.WebSession.End();

            Assert.Equal(2, lst.Count);
            Assert.Equal(new[] { "1", "29AAAAA0000A1Z5", "2", "120.50", "90" }, new[] { lst[0].SNO, lst[0].GSTIN, lst[0].NoofInvoices, lst[0].TotalInvoicevalue, lst[0].Totaltaxablevalue });
            Assert.Equal(new[] { "2", "27BBBBB0000B1Z5", "1" }, new[] { lst[1].SNO, lst[1].GSTIN, lst[1].NoofInvoices });
        }

        // A party with an amended name keeps that name in the merged row, not its code.
        [Fact]
        public void SupplierWiseRowKeepsRevisedPartyName()
        {
            HttpContext ctx = Focus.Tests.Web.WebSession.Start();
            ctx.Session["SupplierWiseDate"] = new List<Annexure1TableSummary>
            {
                new Annexure1TableSummary { NRBusinessType = "SalB2B", GSTIN = "29AAAAA0000A1Z5", RevisedCustomervendor = "C01", RevisedCustomervendorname = "New Traders", NoofInvoices = "1" }
            };

            List<Annexure1TableSummary> lst = new NewGSTReturnsBLW().GetTableSummaryData(0, 2, 1);
            Focus.Tests.Web.WebSession.End();

            Assert.Equal("New Traders", lst[0].RevisedCustomervendorname);
        }

        // ANX-1 export: a B2C credit note with an empty cess counts it as 0 and goes on to the
        // template step (no template folder here) instead of failing on the empty amount.
        [Fact]
        public void ExportTakesEmptyCreditNoteAmountAsZero()
        {
            var lst = new List<Annexure1TableSummary> { new Annexure1TableSummary { NRBusinessType = "B2C", DocumentType = "Credit Note", TaxableValue = "500", Integratedtax = "90", Cess = "" } };
            string err = "";

            new NewGSTReturnsBLW().ExportExcel(lst, "Co", 29, "29AAAAA0000A1Z5", new StatuatoryReturns(), "Anx1", ref err);

            Assert.Equal("GST Template folder does not exists in focus folder.", err);
            Assert.Equal("-500", lst[0].TaxableValue);
        }
    }
}
