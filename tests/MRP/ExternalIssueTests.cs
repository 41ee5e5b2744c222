/*
 * Checks that IssueToProductionPartilal.GetIssuesManual turns a Transaction into one
 * SaveIssuesManual per body line, in body order. Each issue gets the header's production order and
 * process, plus the product, quantity, rate and batch from its line's Sales part.
 */
using DravaTra.BL;
using DravaTra.DataStructs;
using Focus.Transactions.DataStructs;
using Xunit;

namespace Focus.Tests.MRP
{
    // An issue voucher sent from outside (020's IssueToProductionPartilal.GetIssuesManual, which
    // SaveIssuesManual1 writes to tMRP_Issues): one issue per body line, the order and process
    // from the header.
    public class ExternalIssueTests
    {
        static TransBody Line(int product, decimal qty, decimal rate, string batch)
        {
            // The batch sits under BatchNo.BatchNo, which is where the issue's sBatch comes from.
            return new TransBody { Sales = new TransSales { Product = product, Quantity = qty, Rate = rate, BatchNo = new BatchData { BatchNo = batch } } };
        }

        [Fact]
        public void EachVoucherLineBecomesAnIssueOfTheHeadersOrderAndProcess()
        {
            Transaction trans = new Transaction();
            // 4294967301 is above the 32-bit unsigned range, so the check on each issue passes
            // only if the id is carried at full width.
            trans.Header.ProdOrderId = 4294967301;
            trans.Header.ProcessId = 6;
            trans.BodyData = new[] { Line(11, 2.5m, 40m, "B1"), Line(12, 1m, 7.25m, "B2") };

            SaveIssuesManual[] issues = new IssueToProductionPartilal().GetIssuesManual(trans);

            Assert.Equal(2, issues.Length);
            Assert.All(issues, i => { Assert.Equal(4294967301, i.iProductionOrderId); Assert.Equal(6, i.iProcessId); });
            // Boxed values compare by type as well as by value, so the int and decimal literals
            // here fix the types the fields must have.
            Assert.Equal(new object[] { 12, 1m, 7.25m, "B2" }, new object[] { issues[1].iProductId, issues[1].dIssuingNow, issues[1].dRate, issues[1].sBatch });
        }
    }
}
