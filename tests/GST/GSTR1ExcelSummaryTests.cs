using System.Collections.Generic;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR1ExcelSummaryTests
    {
        // The GSTR-1 summary sheet: only the asked business types, a row without taxable value
        // shows its invoice value, an exempt row drops the credit-note marker, all are un-synced.
        [Fact]
        public void SummaryRowsForTheSheet()
        {
            var b2b = new GSTR1Report { BusinessType = "B2B", InvValue = 118, TaxableValue = 0, ReverseCharge = "N" };
            var exempt = new GSTR1Report { BusinessType = "EXEMPT", InvValue = 50, TaxableValue = 40, ReverseCharge = "EXEMPTCDN" };
            var b2c = new GSTR1Report { BusinessType = "B2CS", InvValue = 10, TaxableValue = 9 };

            List<GSTR1Report> rows = new BLReturnsOnline().ExportToExcelSummary(new List<string> { "B2B", "EXEMPT" }, new List<GSTR1Report> { b2b, exempt, b2c });

            Assert.Equal(new[] { b2b, exempt }, rows);
            Assert.Equal(118, b2b.TaxableValue);
            Assert.Equal(new[] { "N", "" }, new[] { b2b.ReverseCharge, exempt.ReverseCharge });
            Assert.All(rows, r => Assert.Equal("Un-synced", r.Status));
            Assert.Null(b2c.Status);
        }
    }
}
