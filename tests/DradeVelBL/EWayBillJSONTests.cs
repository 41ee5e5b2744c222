/*
 * Feeds three invoice lines to GenerateEWayBillJSON and parses the returned text with Newtonsoft's
 * JObject to inspect the billLists array. Two sales lines share one invoice number, and a purchase
 * line has another number and voucher type. The expected output is therefore two bills in input
 * order.
 */
using System.Collections.Generic;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillJSONTests
    {
        /// <summary>
        /// Tax is always 5% IGST, so a taxable value of 100 carries 5 of tax. The company address
        /// holds a comma, a semicolon and an asterisk so the test can see which marks survive.
        /// </summary>
        static EWayBillExcelJSON Line(string sInvNo, int iVType, decimal dTaxable)
        {
            return new EWayBillExcelJSON
            {
                InvNo = sInvNo, VType = iVType, InvDate = "01-04-2024", TransDate = "", TransactionTypeCode = 1, SupplyTypeAbbr = "O", DocTypeAbbr = "INV", SubTypeCode = 1,
                PrefGSTIN = "29AAACA1234A1Z5", PrefAddress1 = "No. 5, Main Rd; Block*A", PrefAddress2 = "", PrefPIN = "560001", PrefStateCode = 29,
                CustGSTIN = "33AAACB1234B1Z5", CustAddress1 = "Cust St", CustAddress2 = "", CustPIN = "600001", CustStateCode = 33, CustVenStateCode = 33, VouPlaceofSupplyCode = "33",
                Product = "Wheat", HSN = "1001", Units = "KGS", Quantity = 1, IGST = 5.00m, CGST = 0.00m, SGST = 0.00m, Cess = 0.00m, TaxableValue = dTaxable, IGSTAmount = dTaxable * 0.05m
            };
        }

        // Lines of one invoice make one bill (totals summed, equal lines merged into one item); a
        // sales voucher ships from the company, a purchase to it; address marks the portal refuses go.
        [Fact]
        public void BillsPerInvoiceWithTotalsAndDirection()
        {
            var lines = new List<EWayBillExcelJSON> { Line("S1", 3328, 100.00m), Line("S1", 3328, 50.00m), Line("P1", 768, 40.00m) };
            string sError = "", sLog = "";

            string json = new BLEWaybill().GenerateEWayBillJSON(1, false, lines, false, false, false, ref sError, ref sLog);

            Assert.Equal("", sError);
            JArray bills = (JArray)JObject.Parse(json)["billLists"];
            Assert.Equal(2, bills.Count);
            JToken s1 = bills[0], p1 = bills[1];
            // Traced totals: 100 + 50 gives 150 taxable, and the IGST of 5 + 2.5 brings it to
            // 157.5. The date's dashes become slashes, and the address keeps its comma but loses
            // the semicolon and asterisk.
            Assert.Equal(new object[] { "S1", "01/04/2024", 150.0, 157.5, "29AAACA1234A1Z5", "No. 5, Main Rd BlockA" },
                new object[] { (string)s1["docNo"], (string)s1["docDate"], (double)s1["totalValue"], (double)s1["totInvValue"], (string)s1["fromGstin"], (string)s1["fromAddr1"] });
            Assert.Single(s1["itemList"]);
            // Each merged line has quantity 1, so the single item holds 2.
            Assert.Equal(2.0, (double)s1["itemList"][0]["quantity"]);
            // For the purchase voucher type, the company's GSTIN is expected on the receiving
            // side.
            Assert.Equal("29AAACA1234A1Z5", (string)p1["toGstin"]);
        }
    }
}
