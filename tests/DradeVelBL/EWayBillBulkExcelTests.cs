using System.Collections.Generic;
using DradeVel.BL;
using DradeVel.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillBulkExcelTests
    {
        static EWayBillExcelJSON Line(string sProduct, string sHSN)
        {
            return new EWayBillExcelJSON
            {
                InvNo = "S1", VName = "Sales", VType = 3328, InvDate = "01-04-2024", TransDate = "", TransactionTypeCode = 1, SupplyTypeAbbr = "O", DocTypeAbbr = "INV", SubTypeCode = 1,
                PrefGSTIN = "29AAACA1234A1Z5", PrefAddress1 = "Main Rd", PrefAddress2 = "", PrefPIN = "560001", PrefStateCode = 29, PrefCompName = "A Ltd", PrefCity = "Bengaluru",
                CustGSTIN = "33AAACB1234B1Z5", CustAddress1 = "Cust St", CustAddress2 = "", CustPIN = "600001", CustStateCode = 33, CustVenStateCode = 33, VouPlaceofSupplyCode = "33", CustName = "B Ltd", CustCity = "Chennai",
                TransName = "", TransId = "", TransDocNo = "", VehicleNo = "", SubSupplyDescription = "",
                Product = sProduct, HSN = sHSN, Units = "KGS", Quantity = 1, IGST = 5.00m, TaxableValue = 100.00m, IGSTAmount = 5.00m
            };
        }

        // The e-way bill screen's bulk JSON/Excel step (its report check): a product without an
        // HSN fails the whole batch, and the log names that product only.
        [Fact]
        public void ProductWithoutHSNFailsTheBatch()
        {
            var lines = new List<EWayBillExcelJSON> { Line("Wheat", "1001"), Line("Rice", "") };
            string sError = "", sLog = "";
            bool bPurchase = false;

            List<EWayBillExcelJSON> rows = new BLEWaybill().GenerateJSONandExcelData(lines, false, true, ref sError, ref sLog, ref bPurchase);

            Assert.Null(rows);
            Assert.Contains("[Product : Rice] HSN is mandatory.", sLog);
            Assert.DoesNotContain("[Product : Wheat]", sLog);
        }
    }
}
