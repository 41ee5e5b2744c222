using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTR2BRecoTests
    {
        static object Call(string name, params object[] args)
        {
            var m = typeof(BLGSTR2B).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
            object[] a = args;
            object r = m.Invoke(new BLGSTR2B(), a);
            return name == "GetITCSummary" ? a[a.Length - 1] : r;
        }

        static GSTR2Report Row(string no, string gstin, string date, decimal taxable) =>
            new GSTR2Report { InvNo = no, GSTIN = gstin, InvDate = date, TaxableValue = taxable, InvValue = taxable };

        // The ITC summary of a month: invoices and credit notes of registered vendors add up under
        // "All other ITC", each also under its own row; Part A holds 20 rows, Part B (Others) 7.
        [Fact]
        public void ITCSummaryTotalsTheBooksPerRow()
        {
            var avbl = new List<GSTR2Report>
            {
                new GSTR2Report { BusinessType = "B2B", IGST = 100m },
                new GSTR2Report { BusinessType = "CN-Purchase", IGST = -20m },
                new GSTR2Report { BusinessType = "B2B", IGST = 50m, iRevChrg = 1 }
            };
            var reco = (G2BITC)Call("GetITCSummary", "Monthly", new List<string> { "042024" }, null,
                new List<GSTR2Report>(), avbl, new List<GSTR2Report>(), new G2BITC());

            Assert.Equal(27, reco.G2BITCAvailable.Count);
            Assert.Equal(27, reco.G2BITCNotAvailable.Count);
            Assert.Equal(80m, reco.G2BITCAvailable.First(x => x.iId == 1).AcctsIGST);
            Assert.Equal(100m, reco.G2BITCAvailable.First(x => x.iParentId == 1 && x.Heading == "B2B - Invoices").AcctsIGST);
            Assert.Equal(50m, reco.G2BITCAvailable.First(x => x.iId == 3).AcctsIGST);
            Assert.Equal("Others", reco.G2BITCAvailable[20].Heading);
        }

        // A statement document pairs with the voucher of its number and supplier (matched within
        // the tolerance, partial when the date differs); without one it is mismatched (same number,
        // another GSTIN) or probable (same supplier, date and value) in the pass that reports those,
        // and not available in the accounts only when nothing pairs with it.
        [Fact]
        public void ReconciliationSortsDocumentsIntoTheirBuckets()
        {
            var pref = new TelbeDex.RecoSettings { TaxableValue = 1m };
            var books = new List<GSTR2Report>
            {
                Row("INV1", "27AAAAA0000A1Z5", "01-04-2024", 1000m), Row("INV2", "27AAAAA0000A1Z5", "02-04-2024", 500m),
                Row("INV3", "29BBBBB0000B1Z5", "02-04-2024", 200m), Row("X9", "27AAAAA0000A1Z5", "05-04-2024", 300m)
            };
            var json = new List<GSTR2Report>
            {
                Row("INV1", "27AAAAA0000A1Z5", "01-04-2024", 1000.5m), Row("INV2", "27AAAAA0000A1Z5", "03-04-2024", 500m),
                Row("INV3", "29CCCCC0000C1Z5", "02-04-2024", 200m), Row("INV9", "27AAAAA0000A1Z5", "05-04-2024", 300m),
                Row("INV7", "07DDDDD0000D1Z5", "06-04-2024", 10m)
            };

            var first = (G2BITC)Call("GetReconcilationData", false, false, pref, books, json, false);
            Assert.Equal(new[] { "INV1" }, first.MatchedData.Select(x => x.InvNo));
            Assert.Equal("changed Date", first.PartialMatchedData.Single().MismatchReason);
            Assert.Equal(new[] { "INV7" }, first.NotAvailableAcctsData.Select(x => x.InvNo));
            Assert.Empty(first.MismatchedData.Concat(first.ProbableMatchedData));

            var other = (G2BITC)Call("GetReconcilationData", true, false, pref, books, json, false);
            Assert.Empty(other.MatchedData.Concat(other.PartialMatchedData).Concat(other.NotAvailableAcctsData));
            Assert.True(other.MismatchedData.Single().bGSTNColor);
            Assert.Equal("INV9", other.ProbableMatchedData.Single().JsonBillNo);
        }
    }
}
