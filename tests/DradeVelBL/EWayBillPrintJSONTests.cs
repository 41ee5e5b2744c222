using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillPrintJSONTests
    {
        // The e-way bill print JSON: lines of one HSN and unit take the first line's product name
        // and merge, summing quantity and values; a line at another tax rate stays apart.
        [Fact]
        public void LinesMergePerHSNUnitAndRate()
        {
            var lines = new List<EWayBillExcelJSON>
            {
                new EWayBillExcelJSON { InvNo = "S1", HSN = "1001", Units = "KGS", Product = "Wheat A", IGST = 5, Quantity = 2, TaxableValue = 100, IGSTAmount = 5 },
                new EWayBillExcelJSON { InvNo = "S1", HSN = "1001", Units = "KGS", Product = "Wheat B", IGST = 5, Quantity = 3, TaxableValue = 150, IGSTAmount = 7.5m },
                new EWayBillExcelJSON { InvNo = "S1", HSN = "1001", Units = "KGS", Product = "Wheat C", IGST = 12, Quantity = 1, TaxableValue = 40, IGSTAmount = 4.8m }
            };
            // Addresses come from the voucher query as text (never null); line breaks are dropped.
            lines.ForEach(l => { l.PrefAddress1 = "Main Rd\r\n"; l.PrefAddress2 = l.CustAddress1 = l.CustAddress2 = ""; });
            string sError = "", sLog = "";
            bool bPurchase = false;

            List<EWayBillExcelJSON> rows = new BLEWaybill().GenerateEINVEWBPrintJSON(lines, true, false, ref sError, ref sLog, ref bPurchase);

            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.Equal("Wheat A", r.Product));
            Assert.All(rows, r => Assert.Equal("Main Rd", r.PrefAddress1));
            EWayBillExcelJSON five = rows.Single(r => r.IGST == 5);
            Assert.Equal(new[] { 5m, 250m, 12.5m }, new[] { five.Quantity, five.TaxableValue, five.IGSTAmount });
            Assert.Equal(40m, rows.Single(r => r.IGST == 12).TaxableValue);
        }
    }
}
