using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Xunit;

namespace Focus.Tests.TranSettings
{
    /// <summary>
    /// A report's buffered balance values after the report's buffer was cleared (_report.remove).
    /// </summary>
    public class ReportBufferTests
    {
        [Fact]
        public void BalanceValueIsReadAndWrittenAfterRemove()
        {
            var objReport = new _report("R1");
            objReport.remove();
            Assert.Null(objReport.balanceValue);
            objReport.balanceValue = new[] { new IdValuePair { ID = 4 } };
            Assert.Equal(4, objReport.balanceValue[0].ID);
        }
    }
}
