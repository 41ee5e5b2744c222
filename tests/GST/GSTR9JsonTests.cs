using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using TelsaRix.Schema.Models.GSTR9;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR9JsonTests
    {
        // The annual return's table 4 is read from its grid by row position (A: B2C, B: B2B);
        // amounts that are not numbers go out as 0.00, negative ones too except on B2C and advances.
        [Fact]
        public void Table4RowsGoToTheirFieldsByPositionAndOnlyB2CAndAdvancesKeepNegatives()
        {
            GSTR9W objGSTR9 = new GSTR9W();
            LstGSTR9 lst = objGSTR9.DataLoadintoGridsBeforeButtonclick();
            lst.gvPTII4[0].TaxableValue = "1234.5";
            lst.gvPTII4[0].IGST = "-250";
            lst.gvPTII4[1].TaxableValue = "1000";
            lst.gvPTII4[1].CGST = "abc";
            lst.gvPTII4[1].IGST = "-250";
            lst.gvPTII4[1].SGST = "90.005";

            Save_GSTR9 json = objGSTR9.PrepareJSONData(lst);

            Assert.Equal(1234.50m, json.table4.b2c.txval);
            Assert.Equal(-250m, json.table4.b2c.iamt);
            Assert.Equal(0m, json.table4.b2b.iamt);
            Assert.Equal(1000m, json.table4.b2b.txval);
            Assert.Equal(0m, json.table4.b2b.camt);
            Assert.Equal(90.01m, json.table4.b2b.samt);
        }

        // A year without a dash fails before any upload: the JSON text handed on for saving is
        // empty, and GSTR-9's error text comes back through its message parameter.
        [Fact]
        public void CreateJSONWithAYearWithoutADashGivesNoJsonAndReportsTheError()
        {
            string sMessage = string.Empty;

            string sJson = new GSTR9W().CreateJSON("2023", "27AAAAA0000A1Z5", "Company", new LstGSTR9(), ref sMessage);

            Assert.Equal(string.Empty, sJson);
            Assert.NotEqual(string.Empty, sMessage);
            Assert.Equal(string.Empty, new GSTR9AW().CreateJSON("2023", "27AAAAA0000A1Z5", "Company", 0m, new LstGSTR9A()));
        }
    }
}
