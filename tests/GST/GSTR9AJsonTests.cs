using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using TelsaRix.Schema.Models.GSTR9A;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR9AJsonTests
    {
        private static List<DGVGSTR9> Rows()
        {
            return Enumerable.Range(0, 8).Select(i => new DGVGSTR9()).ToList();
        }

        // The GSTR-9A's table 7 is read from its grid by row position: registered suppliers,
        // unregistered suppliers, then imports of services, which carry no central or state tax.
        [Fact]
        public void Table7RowsGoToTheirSectionsByPositionAndImportsTakeNoCentralOrStateTax()
        {
            LstGSTR9A lst = new LstGSTR9A { gvPTII6 = Rows(), gvPTII7 = Rows(), gvPTII8 = Rows(), gvPTIII9 = Rows(), gvPTIV = Rows(), gvPT14 = Rows(), gvPT15 = Rows(), gvPT16 = Rows(), gvPT17 = Rows() };
            lst.gvPTII7[0].TaxableValue = "1000";
            lst.gvPTII7[0].CGST = "25.555";
            lst.gvPTII7[1].TaxableValue = "400";
            lst.gvPTII7[2].TaxableValue = "300";
            lst.gvPTII7[2].CGST = "9";
            lst.gvPTII7[2].IGST = "54";

            Save_GSTR9A json = new GSTR9AW().PrepareJSONData(lst, 1500000m);

            Assert.Equal(1500000.00m, json.table5.gt);
            Assert.Equal(1000m, json.table7.b2b.txval);
            Assert.Equal(25.56m, json.table7.b2b.camt);
            Assert.Equal(400m, json.table7.b2bur.txval);
            Assert.Equal(300m, json.table7.imps.txval);
            Assert.Equal(54m, json.table7.imps.iamt);
        }
    }
}
