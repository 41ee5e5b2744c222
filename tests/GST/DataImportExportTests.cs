using DradeVel.IXVEBEX;
using Focus.Tests.Web;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Focus.Tests.GST
{
    public class DataImportExportTests
    {
        // The web import turns a master field's text into its stored code: case and outer spaces
        // do not count; an unknown text gives -1 and the allowed names.
        [Fact]
        public void MasterFieldTextGivesItsCodeAndUnknownListsTheAllowed()
        {
            var objImpExp = WebSession.Make(() => new DataImportExportW());
            string sAll = "";

            Assert.Equal(6, objImpExp.GetMasterDefaultFieldValue("iAccountType", " VENDOR ", ref sAll));
            Assert.Equal("", sAll);
            Assert.Equal(-1, objImpExp.GetMasterDefaultFieldValue("ClaimRefund", "Maybe", ref sAll));
            Assert.Equal("NA,No,Yes", sAll);
        }

        // The opening stock import stops at a row whose product the masters do not hold and
        // returns that row's line, also through the error, instead of an empty success.
        [Fact]
        public void StockImportReportsTheLineOfAnUnknownProduct()
        {
            var objImpExp = WebSession.Make(() => new DataImportExportW());
            DataTable dt = new DataTable();
            dt.Columns.Add("Item");
            dt.Columns.Add("Quantity");
            dt.Columns.Add("Rate");
            dt.Rows.Add("No such item", "2", "10");
            string sErr = "";

            WebSession.Start();
            string sResult = objImpExp.ImportStockDataFromTemplate(1, dt, new List<VoucherFields>(), 5376, false, ref sErr);
            WebSession.End();

            Assert.Equal("Product not found for Stock Voucher Creation in Line no :1", sResult);
            Assert.Equal(sResult, sErr);
        }
    }
}
