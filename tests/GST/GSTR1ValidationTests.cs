using System;
using System.Data;
using DradeVel.BL;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR1ValidationTests
    {
        // The columns of the GSTR-1 report's voucher rows.
        private static DataTable ReportTable()
        {
            var dt = new DataTable();
            foreach (string c in "VType,VNo,VDate,GSTIN,CustomerVendor,SalesAccountPurAccount,BusinessTypes,PlaceofSupply,ReverseCharge".Split(','))
                dt.Columns.Add(c);
            foreach (string c in "InvValue,TaxableValue,CGST,SGST,IGST,Cess".Split(','))
                dt.Columns.Add(c, typeof(decimal));
            dt.Columns.Add("iVoucherType", typeof(int));
            dt.Columns.Add("iHeaderId", typeof(int));
            return dt;
        }

        // The GSTR-1 report's voucher rows checked before the return is built: a B2B invoice
        // needs a valid GSTIN, elsewhere the GSTIN is optional but must be valid when given.
        [Fact]
        public void B2BNeedsAValidGstinOthersOnlyWhenGiven()
        {
            var dt = ReportTable();
            object[] Row(string no, string gstin, string bt) => new object[] { "Sales", no, "01-01-2000", gstin, "C", "S", bt, "29", "N", 118, 100, 9, 9, 0, 0, 6144, 1 };
            dt.Rows.Add(Row("1", "", "B2B"));
            dt.Rows.Add(Row("2", "27ABCDE1234F1Z", "B2CS"));
            dt.Rows.Add(Row("3", "", "B2CS"));
            dt.Rows.Add(Row("4", "27ABCDE1234F1Z5", "B2CS"));

            string sErr = "";
            var bl = new BLGSTR1();
            var rows = bl.ValidateGSTR1Data(0, bl.GetGSTR1ReportData(dt, ref sErr), ref sErr);

            Assert.Equal("B2B", rows[0].BusinessType);
            Assert.Equal(new[] { "0", "0", "1", "1" }, rows.ConvertAll(r => r.Status).ToArray());
        }

        // A B2B invoice must be dated before this month and within the last 18 months, by its
        // full date: one of December last year passes whatever month the check runs in.
        [Fact]
        public void B2BInvoiceOfLastDecemberIsWithinTheReturnPeriod()
        {
            var dt = ReportTable();
            string sDate = new DateTime(DateTime.Now.Year - 1, 12, 15).ToString("yyyy-MM-dd");
            dt.Rows.Add("Sales", "1", sDate, "27ABCDE1234F1Z5", "C", "S", "B2B", "29", "N", 118, 100, 9, 9, 0, 0, 6144, 1);

            string sErr = "";
            var bl = new BLGSTR1();
            var rows = bl.ValidateGSTR1Data(0, bl.GetGSTR1ReportData(dt, ref sErr), ref sErr);

            Assert.Equal("1", rows[0].Status);
        }

        // The HSN rule set 6 applies to periods from July 2022 (single months from August 2022),
        // also in the years after: a quarter or a month of 2023 gets it.
        [Fact]
        public void PeriodsAfter2022GetTheSixDigitHsnRule()
        {
            int iBodyFlds = 0, iQuarter = 0, iMonth = 0;
            var bl = new BLGSTR1();

            bl.GetSEDatesQry("Apr-Jun2023", ref iBodyFlds, ref iQuarter);
            bl.GetSEDatesQry("January2023", ref iBodyFlds, ref iMonth);

            Assert.Equal(new[] { 6, 6 }, new[] { iQuarter, iMonth });
        }

        // The voucher's product check reports a product lookup that fails (no server behind
        // it) instead of passing the products as valid.
        [Fact]
        public void ProductCheckReportsAFailedProductLookup()
        {
            string sErr = string.Empty;

            var lst = new InvoiceValidation().ProductValidation("1", ref sErr, 0, 0, false);

            Assert.NotEmpty(lst);
        }
    }
}
