/*
 * Exercises the e-way bill business layer's two bulk paths on lines built by one helper. The first
 * path validates lines before JSON and Excel are made. The second writes the upload workbook,
 * which is reopened with ClosedXML so its table cells can be read. The second test swaps the
 * thread culture around the call, so any formatting that follows the current culture shows up in
 * the written cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class EWayBillBulkExcelTests
    {
        /// <summary>
        /// Fills every field with fixed values, so a test varies only the product and HSN or the
        /// tax fields it overrides afterwards; empty strings, not nulls, stand for the absent
        /// transport details.
        /// </summary>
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

            // The test expects a null return for a failed batch and looks for the reason in sLog,
            // not sError.
            List<EWayBillExcelJSON> rows = new BLEWaybill().GenerateJSONandExcelData(lines, false, true, ref sError, ref sLog, ref bPurchase);

            Assert.Null(rows);
            Assert.Contains("[Product : Rice] HSN is mandatory.", sLog);
            // Checking that the valid product is absent stops a log that lists every line,
            // whatever its HSN, from passing.
            Assert.DoesNotContain("[Product : Wheat]", sLog);
        }

        // The web part's Excel upload sheet: a 5% goods line keeps its 2.5 rates, and the
        // transport date keeps its slashes on a machine whose date separator is not one.
        [Fact]
        public void ExcelSheetKeepsFractionalRatesAndSlashedTransportDate()
        {
            EWayBillExcelJSON line = Line("Wheat", "1001");
            // IGST is zeroed and the 5% is split into 2.5 SGST and 2.5 CGST. The expected TaxRate
            // cell, 2.5+2.5+0+0, passes only if the half-rates keep their decimals.
            line.SupplyType = "Outward"; line.TransModeCode = 1; line.ApproxKM = 300; line.IGST = 0; line.IGSTAmount = 0; line.SGST = 2.5m; line.CGST = 2.5m; line.SGSTAmount = 2.5m; line.CGSTAmount = 2.5m;
            // The grid row carries the transport details and a date in the integer form
            // Date.DateToInt produces; 5 March 2024 must come out day first as 05/03/2024.
            var grid = new EWayBillExcelJSON { VType = 3328, InvNo = "S1", EWayBillNo = "", TransDocNo = "T1", VehicleNo = "KA01AB1234", iTransDate = Date.DateToInt(new DateTime(2024, 3, 5)) };
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // German culture uses a dot as the date separator and a comma for decimals, so
            // culture-bound formatting would write 05.03.2024 or 2,5; the finally restores the
            // culture for later tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            string sError = "", sPath;
            try { sPath = new EwayBillW().GenerateEWBExcel(new List<EWayBillExcelJSON> { grid }, new List<EWayBillExcelJSON> { line }, false, ref sError); }
            finally { Thread.CurrentThread.CurrentCulture = old; }

            // Passing sError as the message shows the writer's reason when it fails or returns an
            // empty path.
            Assert.True(sError == "" && sPath != "", sError);
            using (var wb = new XLWorkbook(sPath))
            {
                // Cells are read by column heading through Field, so the test does not depend on
                // column order.
                IXLTable table = wb.Worksheet(1).Tables.First();
                Assert.Equal("2.5+2.5+0+0", table.DataRange.FirstRow().Field("TaxRate").GetString());
                Assert.Equal("05/03/2024", table.DataRange.FirstRow().Field("TransDate").GetString());
            }
        }
    }
}
