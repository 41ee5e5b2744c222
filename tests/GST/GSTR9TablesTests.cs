/*
 * Checks GSTR9W's table builders against in-memory sources. GSTR9Tables turns sales, purchases,
 * notes, HSN lines and saved figures into the annual return's grids of two-decimal strings, and
 * GSTR9MonthlyTables does the same for each month. Rows are found by their SNO. A second call on
 * the same sources, after a figure is saved, shows the saved figure taking over from the computed
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR9TablesTests
    {
        /// <summary>
        /// First throws if no row has that SNO, so a missing row fails the test instead of reading
        /// a default value.
        /// </summary>
        private static string Row(List<DGVGSTR9> lst, string sSNO, System.Func<DGVGSTR9, string> fn)
        {
            return fn(lst.First(x => x.SNO == sSNO));
        }

        // The refresh (web page and screen): sales by business type into 4A/4B (a B2B supply to
        // an SEZ without payment in 5B only), a B2B credit note into 4I, the saved amendment 4K,
        // 4M = J + K - (I + L), 4N = H + M, and table 9's tax payable taken from 4N (A
        // integrated, B central tax).
        [Fact]
        public void OutwardSuppliesNotesAndSavedAmendmentsGiveTable4AndTaxPayable()
        {
            GSTR9Sources objSrc = new GSTR9Sources();
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Sales", BusinessType = "B2C", ProdCategory = "Normal", TaxableValue = 1000, CGSTAmount = 90, SGSTAmount = 90 });
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Sales", BusinessType = "B2B", ProdCategory = "Normal", TaxableValue = 2000, IGSTAmount = 360 });
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Sales", BusinessType = "B2B", ProdCategory = "Exempted", TaxableValue = 500 });
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Sales", BusinessType = "B2B", ExportType = "SEZ supplies without payment", ProdCategory = "Normal", TaxableValue = 400 });
            objSrc.lstReturns.Add(new GSTR9Returns { Document = "CN-Sales", BusinessType = "B2B", ProdCategory = "Normal", TaxableValue = 200, IGSTAmount = 36 });
            objSrc.lstSaved.Add(new GSTR9Data { SNO = "4.K", TaxableValue = 50, IGST = 9 });

            LstGSTR9 lst = new GSTR9W().GSTR9Tables(objSrc, null);

            Assert.Equal("1000.00", Row(lst.gvPTII4, "A", x => x.TaxableValue));
            Assert.Equal("2000.00", Row(lst.gvPTII4, "B", x => x.TaxableValue));
            // H = A + B = 1000 + 2000; the exempt and SEZ sales stay out of table 4.
            Assert.Equal("3000.00", Row(lst.gvPTII4, "H", x => x.TaxableValue));
            Assert.Equal("200.00", Row(lst.gvPTII4, "I", x => x.TaxableValue));
            // M = J + K - (I + L) = 0 + 50 - (200 + 0) = -150.
            Assert.Equal("-150.00", Row(lst.gvPTII4, "M", x => x.TaxableValue));
            // N = 3000 - 150 = 2850, and its integrated tax is 360 - 36 + 9 = 333.
            Assert.Equal("2850.00", Row(lst.gvPTII4, "N", x => x.TaxableValue));
            Assert.Equal("333.00", Row(lst.gvPTII4, "N", x => x.IGST));
            Assert.Equal("500.00", Row(lst.gvPTII5, "D", x => x.TaxableValue));
            Assert.Equal("400.00", Row(lst.gvPTII5, "B", x => x.TaxableValue));
            // 3750 equals 4N plus the SEZ and exempt rows: 2850 + 400 + 500.
            Assert.Equal("3750.00", Row(lst.gvPTII5, "N", x => x.TaxableValue));
            Assert.Equal("333.00", Row(lst.gvPTIV9, "A", x => x.TaxPayable));
            // Central tax payable is the B2C sale's 90.
            Assert.Equal("90.00", Row(lst.gvPTIV9, "B", x => x.TaxPayable));
        }

        // ITC: purchases by type into 6B, 6A defaults to the computed credit unless a 3B figure
        // was saved, 6J = I - A; and the web page's HSN summary nets a sales credit note
        // against its supply.
        [Fact]
        public void PurchasesGiveTable6AndTheSavedGSTR3BFigureShowsTheDifference()
        {
            GSTR9Sources objSrc = new GSTR9Sources();
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Purchases", BusinessType = "B2B", ProdType = "Goods", ProdCategory = "Capital Goods", TaxableValue = 1000, CGSTAmount = 90, SGSTAmount = 90 });
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Purchases", BusinessType = "B2B", ProdType = "Service", ProdCategory = "Normal", TaxableValue = 100, IGSTAmount = 18 });
            objSrc.lstReturns.Add(new GSTR9Returns { Document = "DN-Purchase", BusinessType = "B2B", ProdType = "Service", ProdCategory = "Normal", TaxableValue = 10, IGSTAmount = 1.8m });
            objSrc.lstHSN.Add(new GSTR9HSN { Document = "Outward Supply", HSN = "8471", Units = "NOS", Rate = 18, Quantity = 5, TaxableValue = 1000 });
            objSrc.lstHSN.Add(new GSTR9HSN { Document = "CN-Sales", HSN = "8471", Units = "NOS", Rate = 18, Quantity = 1, TaxableValue = 200 });

            LstGSTR9 lst = new GSTR9W().GSTR9Tables(objSrc, null);
            Assert.Equal("90.00", lst.gvPTIII6.First(x => x.SNO == "B" && x.Type == "Capital Goods").CGST);
            // The input services' integrated tax is 18 less the debit note's 1.8.
            Assert.Equal("16.20", lst.gvPTIII6.First(x => x.SNO == "B" && x.Type == "Input Services").IGST);
            Assert.Equal("16.20", Row(lst.gvPTIII6, "A", x => x.IGST));
            // With nothing saved, 6A equals the computed 16.20, so J = 16.20 - 16.20 = 0.
            Assert.Equal("0.00", Row(lst.gvPTIII6, "J", x => x.IGST));
            // HSN 8471 nets the taxable value 1000 - 200 and the quantity 5 - 1 into one line.
            Assert.Equal("800.00", lst.gvPTVI17.Single().TaxableValue);
            Assert.Equal("4.00", lst.gvPTVI17.Single().TotalQuantity);

            // Saving a 3B figure of 20 for 6.A replaces the default, and the tables are rebuilt by
            // a fresh call.
            objSrc.lstSaved.Add(new GSTR9Data { SNO = "6.A", IGST = 20 });
            lst = new GSTR9W().GSTR9Tables(objSrc, null);
            // J = 16.20 - 20 = -3.80.
            Assert.Equal("-3.80", Row(lst.gvPTIII6, "J", x => x.IGST));
        }

        // The monthly comparison: each month's tables come from that month's vouchers only.
        [Fact]
        public void MonthlyTablesTakeEachMonthsVouchers()
        {
            GSTR9Sources objSrc = new GSTR9Sources();
            objSrc.lstSalesPurchase.Add(new GSTR9SalesPurchase { Document = "Sales", BusinessType = "B2B", ProdCategory = "Normal", TaxableValue = 700, RMonth = "05" });

            GSTR9DataListM lstData = new GSTR9W().GSTR9MonthlyTables(objSrc, null);

            // One entry for each month of the year.
            Assert.Equal(12, lstData.lst4.Count);
            // The voucher with RMonth 05 is expected in the May entry.
            Assert.Equal("700.00", Row(lstData.lst4.Single(x => x.sMonth == "May").lstG9, "B", x => x.TaxableValue));
            // April has no vouchers, so its B row stays at 0.00.
            Assert.Equal("0.00", Row(lstData.lst4.Single(x => x.sMonth == "April").lstG9, "B", x => x.TaxableValue));
        }
    }
}
