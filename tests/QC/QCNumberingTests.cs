using Focus.QC.BL;
using Xunit;

namespace Focus.Tests.QC
{
    // The next QC document number: 023's QualityControlBL.GetNextOrderNo builds the T-SQL batch
    // that finds the largest number of the series in the document table and counts on by one.
    public class QCNumberingTests
    {
        [Fact]
        public void NumberIsBuiltForTheTableSeriesAndFields()
        {
            string sql = new QualityControlBL().GetNextOrderNo("tQC_RequisitionHeader_0", "REQ/'7", "iReqHeaderId, sRequisitionNo");
            Assert.Contains("Declare @OrderNo as nvarchar(100) = 'REQ/''7'", sql);
            Assert.Contains("insert @MainTable Select iReqHeaderId, sRequisitionNo From tQC_RequisitionHeader_0", sql);
        }

        [Fact]
        public void AnEmptyNumberStartsTheSeriesAtOne()
        {
            Assert.Contains("Declare @OrderNo as nvarchar(100) = '1'", new QualityControlBL().GetNextOrderNo("mQC_TestDefinitionHeader", "", "iTestDefHeaderId, sDocNo"));
        }
    }
}
