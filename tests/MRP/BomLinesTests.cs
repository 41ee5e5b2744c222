using Focus.CoreMasters.DataStructs;
using Focus.Transactions.DataStructs;
using Xunit;
using TransBL = Focus.Transactions.BL.Transactions;

namespace Focus.Tests.MRP
{
    // The voucher lines a BOM's first level is laid out as (GetBOMInput, which 020's release of a
    // production order and the service's BOM requests call): a line's BOM rate goes under
    // OrigRate/OrigGross, the names 028's voucher entry reads.
    public class BomLinesTests
    {
        [Fact]
        public void LineCarriesItsRateWhereTheVoucherEntryReadsIt()
        {
            decimal dCost = 0;
            TransBody[] arrLines = new TransBL().GetBOMInput(new[] { new BOMExplodedDataFirstLevel { ProductId = 5, Unit = 1, Quantity = 4m, Rate = 2.5m } }, null, 0, 4m, 1, ref dCost);
            Assert.Equal(2.5m, arrLines[0].Sales.OrigRate);
            Assert.Equal(10m, arrLines[0].Sales.OrigGross);
        }
    }
}
