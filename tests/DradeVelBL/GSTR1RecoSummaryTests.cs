using System.Collections.Generic;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class GSTR1RecoSummaryTests
    {
        // The GSTR-1 reconciliation summary: the B2B invoices of the return's JSON are counted and
        // totalled per row (regular, reverse charge, deemed export); only the first row of an id is
        // written and a bucket without invoices shows an empty count.
        [Fact]
        public void B2BTotalsGoToTheirRows()
        {
            var rows = new List<GSTR1RecoSummary>
            {
                new GSTR1RecoSummary { iId = 1 }, new GSTR1RecoSummary { iId = 1 },
                new GSTR1RecoSummary { iId = 2 }, new GSTR1RecoSummary { iId = 6 }
            };
            List<GSTR1RecoSummary> result = new BLGSTR1().GetGSTR1RecoDataValues(rows);

            Assert.Same(rows, result);
            Assert.Equal("2", rows[0].JSONTotalCount);
            Assert.Equal(new[] { 2000m, 120m, 140m, 140m, 0m },
                new[] { rows[0].JSONTaxableValue, rows[0].JSONIGST, rows[0].JSONCGST, rows[0].JSONSGST, rows[0].JSONCess });
            Assert.Null(rows[1].JSONTotalCount);
            Assert.Equal("", rows[2].JSONTotalCount);
            Assert.Equal("1", rows[3].JSONTotalCount);
            Assert.Equal(new[] { 1000m, 0m, 60m, 60m },
                new[] { rows[3].JSONTaxableValue, rows[3].JSONIGST, rows[3].JSONCGST, rows[3].JSONSGST });
        }
    }
}
