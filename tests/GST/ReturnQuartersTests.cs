using IxlaBex.GST.BL;
using Focus.Tests.Web;
using Xunit;

namespace Focus.Tests.GST
{
    public class ReturnQuartersTests
    {
        // The web screens' return quarters of a year (016's BLGeneralW.BindQuarterChange): a past
        // year has all four, 2017 (GST began in July) only the two from July, a non-year none.
        [Fact]
        public void PastYearHasFourQuartersAndTheFirstGSTYearTwo()
        {
            BLGeneralW objBLGen = WebSession.Make(() => new BLGeneralW());

            Assert.Equal(new[] { "Jan-Mar", "Apr-Jun", "Jul-Sep", "Oct-Dec" }, objBLGen.BindQuarterChange("2019"));
            Assert.Equal(new[] { "Jul-Sep", "Oct-Dec" }, objBLGen.BindQuarterChange("2017"));
            Assert.Empty(objBLGen.BindQuarterChange("x"));
        }
    }
}
