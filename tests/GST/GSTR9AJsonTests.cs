/*
 * Checks that GSTR9AW.PrepareJSONData maps the GSTR-9A grids' string cells to the JSON model by
 * row position. Amounts are parsed and rounded to two decimals, and the turnover comes from its
 * own argument rather than from a grid.
 */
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
        /// <summary>
        /// Eight blank rows per grid so that every position the builder reads exists; a grid cut
        /// shorter shows how few rows it needs.
        /// </summary>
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
            // 25.555 is expected back as 25.56.
            lst.gvPTII7[0].CGST = "25.555";
            lst.gvPTII7[1].TaxableValue = "400";
            lst.gvPTII7[2].TaxableValue = "300";
            lst.gvPTII7[2].CGST = "9";
            lst.gvPTII7[2].IGST = "54";

            // The 1500000 passed here is expected in table5.gt and is not read from any grid cell.
            Save_GSTR9A json = new GSTR9AW().PrepareJSONData(lst, 1500000m);

            Assert.Equal(1500000.00m, json.table5.gt);
            Assert.Equal(1000m, json.table7.b2b.txval);
            Assert.Equal(25.56m, json.table7.b2b.camt);
            Assert.Equal(400m, json.table7.b2bur.txval);
            Assert.Equal(300m, json.table7.imps.txval);
            Assert.Equal(54m, json.table7.imps.iamt);
        }

        // Table 16's debit and credit are read from the table 16 grid (rows A and B), not from
        // table 15's rows.
        [Fact]
        public void Table16DebitAndCreditComeFromTheTable16Grid()
        {
            // Table 16's grid is given only rows A and B.
            LstGSTR9A lst = new LstGSTR9A { gvPTII6 = Rows(), gvPTII7 = Rows(), gvPTII8 = Rows(), gvPTIII9 = Rows(), gvPTIV = Rows(), gvPT14 = Rows(), gvPT15 = Rows(), gvPT16 = Rows().Take(2).ToList(), gvPT17 = Rows() };
            // Table 15 gets distinct amounts, so reading table 16 from it would give 500 or 700
            // instead of the expected figures.
            lst.gvPT15[0].IGST = "500";
            lst.gvPT15[1].CGST = "700";
            lst.gvPT16[0].IGST = "120.50";
            lst.gvPT16[1].CGST = "40";
            lst.gvPT16[1].SGST = "40";

            Save_GSTR9A json = new GSTR9AW().PrepareJSONData(lst, 0m);

            Assert.Equal(120.50m, json.table16.debit.iamt);
            Assert.Equal(0m, json.table16.debit.camt);
            Assert.Equal(40m, json.table16.credit.camt);
            Assert.Equal(40m, json.table16.credit.samt);
            Assert.Equal(0m, json.table16.credit.iamt);
        }
    }
}
