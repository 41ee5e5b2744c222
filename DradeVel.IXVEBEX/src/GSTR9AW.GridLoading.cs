/*
 * Builds the grids of an annual GST return from four DataTables of transactions plus a list of
 * saved entries, and returns them together in one LstGSTR9A. The method first converts each table
 * to a typed list. It then builds each grid in turn. The early sections sum filtered transaction
 * rows, netting returns and advance adjustments by sign. The later sections copy figures from
 * saved entries keyed by SNO strings such as "9.A" or "15.G", falling back to "0.00" or blank
 * cells. Table 9 reads the first grid's total row by index, and table 14 reads amendment nets
 * computed just before it, so the sections must run in the order shown. Any exception is logged
 * and the partly filled result is still returned.
 */
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
namespace DradeVel.IXVEBEX
{
    public partial class GSTR9AW
    {
        /// <summary>
        /// prefPOS is compared with PlaceofSupply when picking taxable sales rows. iRateofTax is a
        /// whole-number percentage applied to the net taxable turnover. lstG9Saved holds previously
        /// stored figures that are looked up by SNO. The result gains one grid property at the end
        /// of each section, so after a logged failure the returned object carries only the grids
        /// assigned before the throw.
        /// </summary>
        public LstGSTR9A DataLoadintoGrids(DataTable dtSalesPurchase, DataTable dtReturns, DataTable dtRctPmts, string fcboYear, List<GSTR9Data> lstG9Saved, int iRateofTax,int prefPOS,DataTable dtSelfInvoices)
        {
            // Declared outside the try so the catch path can still return it. Any grid property
            // not reached keeps whatever value a new LstGSTR9A starts with.
            LstGSTR9A e = new LstGSTR9A();
            try
            {
                // All later filtering and summing works on these typed lists rather than on the
                // DataTables, reading Document, BusinessType, ProdType, ProdCategory,
                // TypeofTaxpayers, PlaceofSupply and the amount properties.
                var lstSalesPurchase = objBLGen.ConvertToList<GSTR9SalesPurchase>(dtSalesPurchase);
                var lstReturns = objBLGen.ConvertToList<GSTR9Returns>(dtReturns);
                var lstRctPmnts = objBLGen.ConvertToList<GSTR9RctPmts>(dtRctPmts);
                // Self invoices feed only row 7B below, so the adjustment that follows affects
                // nothing else in the return.
                var lstSelfInvoices = objBLGen.ConvertToList<SelfInvoices>(dtSelfInvoices);
                // The Count test only skips an empty loop. The entries are changed in place,
                // before anything below sums them.
                if (lstSelfInvoices.Count > 0)
                {
                    foreach (var _SI in lstSelfInvoices)
                    {
                        // A self invoice with either a zero taxable value or a zero rate is
                        // counted at its Gross amount. For example, Gross 5000 with TaxableValue 0
                        // and Rate 18 counts as 5000, and Gross 5000 with TaxableValue 4200 and
                        // Rate 0 also counts as 5000 rather than 4200.
                        if (_SI.TaxableValue == 0 || _SI.Rate == 0)
                        {
                            _SI.TaxableValue = _SI.Gross;
                        }
                    }
                }
                // lstsaved refers to the same list object as lstG9Saved. The code below only
                // queries it with Where and never adds or removes entries.
                var lstsaved = lstG9Saved;
                // Each list becomes one output grid: gvtable1 → gvPTII6, gvtable2 → gvPTII7,
                // gvtable4 → gvPTII8, gvtable5 → gvPTIII9, gvtable6 → gvPTIV, gvtable7 → gvPT14,
                // gvtable8 → gvPT15, gvtable9 → gvPT16 and gvtable3 → gvPT17.
                List<DGVGSTR9> gvtable1 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable2 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable3 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable4 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable5 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable6 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable7 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable8 = new List<DGVGSTR9>();
                List<DGVGSTR9> gvtable9 = new List<DGVGSTR9>();
                // For the section being built, lstTaxes holds one signed total per source and
                // lstTaxes1 holds their folded sum. Both are given fresh lists at the start of
                // each section, so no entries carry over between sections.
                List<Taxes> lstTaxes = new List<Taxes>();
                List<Taxes> lstTaxes1 = new List<Taxes>();
                List<Taxes> lstTaxes2 = new List<Taxes>();
                List<Taxes> lstTaxes3 = new List<Taxes>();
                // First source of row A: credit notes on sales at the preferred place of supply,
                // for B2C or B2B parties, covering goods in the Normal or Capital Goods category
                // or services in the Normal category. Each amount is negated so that credit notes
                // reduce turnover. The predicate is repeated once per column, so any change to it
                // must be made in all five copies to keep the columns consistent.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales" && x.PlaceofSupply==prefPOS && (x.BusinessType== "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.Cess)),
                });
                // Debit notes on sales under the same predicate, added with a positive sign.
                // Example: sales of 100000, debit notes of 5000 and credit notes of 8000 produce
                // entries of -8000, 5000 and 100000, which net to 97000.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales" && x.PlaceofSupply == prefPOS && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.Cess)),
                });
                // Sales invoices under the same business type, place of supply and product
                // conditions. This is the main positive contribution to the taxable turnover of
                // row A.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales" && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales" && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales" && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales" && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales" && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && ((x.ProdType == "Goods" && (x.ProdCategory == "Normal" || x.ProdCategory == "Capital Goods")) || (x.ProdType == "Service" && x.ProdCategory == "Normal"))).Sum(x => x.Cess)),
                });
                // None of the three entries assigns Description, so they share one key and GroupBy
                // folds them into one Taxes whose fields are the column sums. The next line adds
                // TaxableValue across all groups in any case, so the net taxable total comes out
                // the same.
                lstTaxes1 = lstTaxes.GroupBy(x => x.Description).Select(y => new Taxes
                {
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                }).ToList();
                // Only the net taxable value feeds row A. CGST and SGST are recomputed from
                // iRateofTax and split in half, instead of using the tax amounts summed from the
                // documents. Example: a net of 97000 at iRateofTax 18 gives 17460, shown as
                // 8730.00 in both CGST and SGST.
                decimal taxablevalue = lstTaxes1.Sum(x => Convert.ToDecimal(x.TaxableValue));
                decimal tax = (taxablevalue * iRateofTax) / 100;
                tax = tax / 2;
                // Row A of gvPTII6. Amounts are formatted with "F02" under the invariant culture,
                // which gives two decimals with a dot. IGST and Cess are empty strings, and the
                // total row reads those as 0.00.
                gvtable1.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Taxable",
                    Rate = System.Convert.ToString(iRateofTax.ToString("F02", CultureInfo.InvariantCulture)),
                    Turnover = System.Convert.ToString(taxablevalue.ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = System.Convert.ToString(tax.ToString("F02", CultureInfo.InvariantCulture)),
                    SGST = System.Convert.ToString(tax.ToString("F02", CultureInfo.InvariantCulture)),
                    IGST = System.Convert.ToString(""),
                    Cess = System.Convert.ToString("")
                });

                // Row B nets the same three sources for the Exempted, Non-GST and Nil categories
                // of B2C or B2B documents, with no product type test. In this section only the
                // Sales source also checks PlaceofSupply against prefPOS.
                lstTaxes = new List<Taxes>();
                lstTaxes1 = new List<Taxes>();
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.Cess)),
                });
                // Debit notes on sales in these categories, added with a positive sign.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.Cess)),
                });
                // Sales invoices in these categories at the preferred place of supply, added.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Sales"  && (x.BusinessType == "B2C" || x.BusinessType == "B2B") && x.PlaceofSupply == prefPOS && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")).Sum(x => x.Cess)),
                });
                // Same fold as for row A: the three entries collapse into one group holding the
                // signed sums.
                lstTaxes1 = lstTaxes.GroupBy(x => x.Description).Select(y => new Taxes
                {
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                }).ToList();
                taxablevalue = lstTaxes1.Sum(x => Convert.ToDecimal(x.TaxableValue));
                tax = (taxablevalue * iRateofTax) / 100;
                tax = tax / 2;
                // Row B shows the net exempted, nil-rated and non-GST turnover. Rate, CGST and
                // SGST are fixed at "0.00", and IGST and Cess are left empty.
                gvtable1.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Exempted,Nil-rated",
                    Rate = "0.00",
                    Turnover = System.Convert.ToString(taxablevalue.ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = "0.00",
                    SGST = "0.00",
                    IGST = "",
                    Cess = ""
                });
                // Row C is built while gvtable1 still holds only rows A and B, so each Sum covers
                // exactly those two. An empty cell counts as "0.00". With row A at 97000.00
                // turnover and 8730.00 per tax, and row B at 12000.00, the totals are 109000.00
                // turnover, 8730.00 CGST and SGST, and 0.00 IGST and Cess. These totals go through
                // Convert.ToString rather than "F02", so their text follows the scale of the
                // summed values.
                gvtable1.Add(new DGVGSTR9
                {
                    SNO = "C",
                    Description = "Total",
                    Rate = "",
                    Turnover = Convert.ToString(gvtable1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Turnover) ? "0.00" : x.Turnover))),
                    CGST = Convert.ToString(gvtable1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.CGST) ? "0.00" : x.CGST))),
                    SGST = Convert.ToString(gvtable1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.SGST) ? "0.00" : x.SGST))),
                    IGST = Convert.ToString(gvtable1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.IGST) ? "0.00" : x.IGST))),
                    Cess = Convert.ToString(gvtable1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0.00" : x.Cess)))
                });
                // gvtable1[2], the total row, is read again by gvPTIII9 below, so rows A, B and C
                // must stay in this order.
                e.gvPTII6 = gvtable1;


                // Row 7A nets five sources of reverse-charge inward supplies. Each comes from IMP
                // or B2B parties with taxpayer type code 0, 8 or 14 and ProdCategory "Reverse
                // Charge". Unlike the sales sections, here purchase credit notes are added with a
                // positive sign.
                lstTaxes = new List<Taxes>();
                lstTaxes1 = new List<Taxes>();
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.Cess)),
                });
                // Purchase debit notes under the same filter are negated, which is the opposite
                // sign to the one sales debit notes get above.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.Cess)),
                });
                // Reverse-charge advances are added here, and their "ADJ" entries are subtracted
                // on the next source. An advance of 10000 later adjusted by 10000 therefore nets
                // to zero in this row.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.Cess)),
                });
                // Advance adjustments are negated and match the Document text exactly, including
                // the trailing " ADJ".
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.Cess)),
                });
                // Reverse-charge purchase invoices from the same party types and taxpayer type
                // codes, added. Example: purchases of 40000, credit notes of 2000 and debit notes
                // of 1000 net to 40000 + 2000 - 1000 = 41000, before advances.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && (x.BusinessType == "IMP" || x.BusinessType == "B2B") && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14) && x.ProdCategory == "Reverse Charge").Sum(x => x.Cess)),
                });
                // lstTaxes holds five entries, so the fold yields at least one group and
                // lstTaxes1[0] exists for the row below.
                lstTaxes1 = lstTaxes.GroupBy(x => x.Description).Select(y => new Taxes
                {
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                }).ToList();
                // Row A of gvPTII7 shows the folded sums of every tax column, formatted with "F02"
                // under the invariant culture.
                gvtable2.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Inward supplies liable to reverse charge received from registered persons",
                    TaxableValue = Convert.ToString((lstTaxes1[0].TaxableValue).ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = Convert.ToString((lstTaxes1[0].CGST).ToString("F02", CultureInfo.InvariantCulture)),
                    SGST = Convert.ToString((lstTaxes1[0].SGST).ToString("F02", CultureInfo.InvariantCulture)),
                    IGST = Convert.ToString((lstTaxes1[0].IGST).ToString("F02", CultureInfo.InvariantCulture)),
                    Cess = Convert.ToString((lstTaxes1[0].Cess).ToString("F02", CultureInfo.InvariantCulture))
                });


                // Row 7B comes only from self invoices whose ProdCategory is "Reverse Charge",
                // with no document, party or taxpayer filter. Their taxable values already include
                // the Gross substitution made at the top, and Cess is fixed at 0.
                lstTaxes1 = new List<Taxes>();
                List<Taxes> lstTaxes4 = new List<Taxes>();
                lstTaxes4.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSelfInvoices.Where(x => x.ProdCategory == "Reverse Charge").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSelfInvoices.Where(x => x.ProdCategory == "Reverse Charge").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSelfInvoices.Where(x => x.ProdCategory == "Reverse Charge").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSelfInvoices.Where(x => x.ProdCategory == "Reverse Charge").Sum(x => x.IGSTAmount)),
                    Cess = 0,

                });
                // lstTaxes4 always holds exactly the one entry added just above, so index 0 is
                // that entry. Every column is formatted with "F02" under the invariant culture.
                gvtable2.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Inward supplies liable to reverse charge received from unregistered persons",
                    TaxableValue = lstTaxes4[0].TaxableValue.ToString("F02", CultureInfo.InvariantCulture),
                    CGST = lstTaxes4[0].CGST.ToString("F02", CultureInfo.InvariantCulture),
                    SGST = lstTaxes4[0].SGST.ToString("F02", CultureInfo.InvariantCulture),
                    IGST = lstTaxes4[0].IGST.ToString("F02", CultureInfo.InvariantCulture),
                    Cess = lstTaxes4[0].Cess.ToString("F02", CultureInfo.InvariantCulture),
                });


                // Row 7C: imports (BusinessType "IMP") of Normal-category services from taxpayer
                // type code 10. Here purchase credit notes are negated, the reverse of their sign
                // in row 7A.
                lstTaxes = new List<Taxes>();
                lstTaxes1 = new List<Taxes>();
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstReturns.Where(x => x.Document == "CN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.Cess)),
                });
                // Purchase debit notes for imported services, added with a positive sign.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstReturns.Where(x => x.Document == "DN-Purchase" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.Cess)),
                });
                // Advances on these imported services are added, and their "ADJ" entries are
                // subtracted on the next source.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies)" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.Cess)),
                });
                // The adjustment entries are negated so that an adjusted advance cancels the
                // advance it settles.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.TaxableValue)),
                    CGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.CGSTAmount)),
                    SGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.SGSTAmount)),
                    IGST = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.IGSTAmount)),
                    Cess = -Convert.ToDecimal(lstRctPmnts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.Cess)),
                });
                // Purchase invoices for imported Normal-category services from taxpayer type code
                // 10, added.
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && x.ProdType == "Service" && x.ProdCategory == "Normal").Sum(x => x.Cess)),
                });
                // The fold yields one group from these five entries, read as lstTaxes1[0] below.
                lstTaxes1 = lstTaxes.GroupBy(x => x.Description).Select(y => new Taxes
                {
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess),
                }).ToList();
                // Row C of gvPTII7, formatted with "F02" under the invariant culture like rows A
                // and B.
                gvtable2.Add(new DGVGSTR9
                {
                    SNO = "C",
                    Description = "Import of services",
                    TaxableValue = Convert.ToString((lstTaxes1[0].TaxableValue).ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = Convert.ToString((lstTaxes1[0].CGST).ToString("F02", CultureInfo.InvariantCulture)),
                    SGST = Convert.ToString((lstTaxes1[0].SGST).ToString("F02", CultureInfo.InvariantCulture)),
                    IGST = Convert.ToString((lstTaxes1[0].IGST).ToString("F02", CultureInfo.InvariantCulture)),
                    Cess = Convert.ToString((lstTaxes1[0].Cess).ToString("F02", CultureInfo.InvariantCulture))
                });

                // Row D sums rows A, B and C, the only rows in gvtable2 at this point. Their cells
                // are "F02" strings, which Convert.ToDecimal reads back. Example: taxable values
                // of 50000.00, 5000.00 and 20000.00 give 75000.00.
                gvtable2.Add(new DGVGSTR9
                {
                    SNO = "D",
                    Description = "Net Tax Payable on (A), (B) and (C) above",
                    TaxableValue = Convert.ToString(gvtable2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0.00" : x.TaxableValue))),
                    CGST = Convert.ToString(gvtable2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.CGST) ? "0.00" : x.CGST))),
                    SGST = Convert.ToString(gvtable2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.SGST) ? "0.00" : x.SGST))),
                    IGST = Convert.ToString(gvtable2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.IGST) ? "0.00" : x.IGST))),
                    Cess = Convert.ToString(gvtable2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0.00" : x.Cess)))
                });
                // gvPTII7 therefore holds four rows, with the net in the last one.
                e.gvPTII7 = gvtable2;


                // The gvPTII8 rows are summed straight from purchase invoices, with no returns or
                // advances netted and no GroupBy. lstTaxes holds the single entry added next, read
                // as lstTaxes[0].
                lstTaxes1 = new List<Taxes>();
                lstTaxes = new List<Taxes>();
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.ProdCategory != "Reverse Charge" && x.BusinessType == "B2B" && x.TypeofTaxpayers == 0 || (x.BusinessType == "IMP" && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.ProdCategory != "Reverse Charge" && x.BusinessType == "B2B" && x.TypeofTaxpayers == 0 || (x.BusinessType == "IMP" && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.ProdCategory != "Reverse Charge" && x.BusinessType == "B2B" && x.TypeofTaxpayers == 0 || (x.BusinessType == "IMP" && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.ProdCategory != "Reverse Charge" && x.BusinessType == "B2B" && x.TypeofTaxpayers == 0 || (x.BusinessType == "IMP" && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.ProdCategory != "Reverse Charge" && x.BusinessType == "B2B" && x.TypeofTaxpayers == 0 || (x.BusinessType == "IMP" && (x.TypeofTaxpayers == 0 || x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))).Sum(x => x.Cess)),
                });
                // Row 8A, formatted with "F02" under the invariant culture.
                gvtable4.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Inward supplies from registered persons (other than 7A above)",
                    TaxableValue = Convert.ToString((lstTaxes[0].TaxableValue).ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = Convert.ToString((lstTaxes[0].CGST).ToString("F02", CultureInfo.InvariantCulture)),
                    SGST = Convert.ToString((lstTaxes[0].SGST).ToString("F02", CultureInfo.InvariantCulture)),
                    IGST = Convert.ToString((lstTaxes[0].IGST).ToString("F02", CultureInfo.InvariantCulture)),
                    Cess = Convert.ToString((lstTaxes[0].Cess).ToString("F02", CultureInfo.InvariantCulture))
                });


                // Row 8B: purchase invoices for Goods imported (BusinessType "IMP") from taxpayer
                // type code 10, excluding the "Reverse Charge" category.
                lstTaxes = new List<Taxes>();
                lstTaxes.Add(new Taxes
                {
                    TaxableValue = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && (x.ProdType == "Goods" && x.ProdCategory != "Reverse Charge")).Sum(x => x.TaxableValue)),
                    CGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && (x.ProdType == "Goods" && x.ProdCategory != "Reverse Charge")).Sum(x => x.CGSTAmount)),
                    SGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && (x.ProdType == "Goods" && x.ProdCategory != "Reverse Charge")).Sum(x => x.SGSTAmount)),
                    IGST = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && (x.ProdType == "Goods" && x.ProdCategory != "Reverse Charge")).Sum(x => x.IGSTAmount)),
                    Cess = Convert.ToDecimal(lstSalesPurchase.Where(x => x.Document == "Purchases" && x.BusinessType == "IMP" && x.TypeofTaxpayers == 10 && (x.ProdType == "Goods" && x.ProdCategory != "Reverse Charge")).Sum(x => x.Cess)),
                });
                gvtable4.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Import of Goods",
                    TaxableValue = Convert.ToString((lstTaxes[0].TaxableValue).ToString("F02", CultureInfo.InvariantCulture)),
                    CGST = Convert.ToString((lstTaxes[0].CGST).ToString("F02", CultureInfo.InvariantCulture)),
                    SGST = Convert.ToString((lstTaxes[0].SGST).ToString("F02", CultureInfo.InvariantCulture)),
                    IGST = Convert.ToString((lstTaxes[0].IGST).ToString("F02", CultureInfo.InvariantCulture)),
                    Cess = Convert.ToString((lstTaxes[0].Cess).ToString("F02", CultureInfo.InvariantCulture))
                });


                // gvPTII8 holds only rows A and B and has no total row.
                e.gvPTII8 = gvtable4;


                // For IGST, CGST, SGST and Cess, gvPTIII9 copies the payable figure from the total
                // row gvtable1[2]. The paid figure comes from the first saved entry with the
                // matching SNO ("9.A" to "9.D"). Without a saved entry, paid repeats the payable
                // figure, so a return with nothing saved shows the tax as fully paid. When several
                // saved entries share an SNO, only the first is used.
                List<GSTR9Data> lstTable9 = new List<GSTR9Data>();
                gvtable5 = new List<DGVGSTR9>();
                lstTable9 = lstsaved.Where(x => x.SNO == "9.A").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "A",
                        Description = "Integrated Tax",
                        TaxPayable = gvtable1[2].IGST,
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    // With no saved "9.A" entry, both cells show the total row's IGST, which is
                    // 0.00 because rows A and B leave IGST empty.
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "A",
                        Description = "Integrated Tax",
                        TaxPayable = gvtable1[2].IGST,
                        Paid = gvtable1[2].IGST
                    });
                }

                // Central tax row. Example: with row A at 8730.00 CGST and no saved "9.B" entry,
                // TaxPayable and Paid both read 8730.00.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.B").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "B",
                        Description = "Central Tax",
                        TaxPayable = gvtable1[2].CGST,
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "B",
                        Description = "Central Tax",
                        TaxPayable = gvtable1[2].CGST,
                        Paid = gvtable1[2].CGST
                    });
                }

                // State/UT tax row. It mirrors the central tax row and reads the SGST cell of the
                // total row.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.C").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "C",
                        Description = "State/UT Tax",
                        TaxPayable = gvtable1[2].SGST,
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "C",
                        Description = "State/UT Tax",
                        TaxPayable = gvtable1[2].SGST,
                        Paid = gvtable1[2].SGST
                    });
                }

                // The Cess row reads the total row's Cess cell, which comes to 0.00 because rows A
                // and B leave Cess empty. The ToString call on that string returns it unchanged.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.D").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "D",
                        Description = "Cess",
                        TaxPayable = gvtable1[2].Cess.ToString(),
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "D",
                        Description = "Cess",
                        TaxPayable = gvtable1[2].Cess,
                        Paid = gvtable1[2].Cess
                    });
                }

                // From row E on, payable is no longer derived from gvPTII6. Interest, late fee and
                // penalty take both figures from saved "9.E", "9.F" and "9.G" entries, or "0.00"
                // when none exists.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.E").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "E",
                        Description = "Interest",
                        TaxPayable = lstTable9[0].TaxPayable.ToString(),
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "E",
                        Description = "Interest",
                        TaxPayable = "0.00",
                        Paid = "0.00"
                    });
                }
                // Late fee row. It follows the same saved-or-zero rule as the interest row.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.F").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "F",
                        Description = "Late fee",
                        TaxPayable = lstTable9[0].TaxPayable.ToString(),
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "F",
                        Description = "Late fee",
                        TaxPayable = "0.00",
                        Paid = "0.00"
                    });
                }


                // Penalty row. It follows the same saved-or-zero rule, and it is the last row of
                // gvPTIII9.
                lstTable9 = lstsaved.Where(x => x.SNO == "9.G").ToList();
                if (lstTable9.Count > 0)
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "G",
                        Description = "Penalty",
                        TaxPayable = lstTable9[0].TaxPayable.ToString(),
                        Paid = lstTable9[0].Paid.ToString()
                    });
                }
                else
                {
                    gvtable5.Add(new DGVGSTR9
                    {
                        SNO = "G",
                        Description = "Penalty",
                        TaxPayable = "0.00",
                        Paid = "0.00"
                    });
                }
                // gvPTIII9 holds seven rows, A to G, in this fixed order.
                e.gvPTIII9 = gvtable5;

                //PART IV
                List<GSTR9Data> lstTable10A = lstsaved.Where(x => x.SNO == "10.A").ToList();
                // gvPTIV rows "10" to "13" copy every column from the first saved entry for "10.A"
                // to "10.D" respectively. A missing entry gives "0.00" in every cell of that row.
                List<GSTR9Data> lstTable10B = lstsaved.Where(x => x.SNO == "10.B").ToList();
                List<GSTR9Data> lstTable10C = lstsaved.Where(x => x.SNO == "10.C").ToList();
                List<GSTR9Data> lstTable10D = lstsaved.Where(x => x.SNO == "10.D").ToList();
                // Row "10" comes from saved "10.A". The Count test guards each index, so an empty
                // match never reaches lstTable10A[0].
                gvtable6.Add(new DGVGSTR9()
                {
                    SNO = "10",
                    Description = "Supplies / tax (outward) declared through Amendments (+) (net of debit notes)",
                    TaxableValue = lstTable10A.Count > 0 ? lstTable10A[0].TaxableValue.ToString() : "0.00",
                    CGST = lstTable10A.Count > 0 ? lstTable10A[0].CGST.ToString() : "0.00",
                    SGST = lstTable10A.Count > 0 ? lstTable10A[0].SGST.ToString() : "0.00",
                    IGST = lstTable10A.Count > 0 ? lstTable10A[0].IGST.ToString() : "0.00",
                    Cess = lstTable10A.Count > 0 ? lstTable10A[0].Cess.ToString() : "0.00"
                });
                // Row "11" comes from saved "10.B", under the same guard.
                gvtable6.Add(new DGVGSTR9()
                {
                    SNO = "11",
                    Description = "Inward supplies liable to reverse charge declared through Amendments (+) (net of debit notes)",
                    TaxableValue = lstTable10B.Count > 0 ? lstTable10B[0].TaxableValue.ToString() : "0.00",
                    CGST = lstTable10B.Count > 0 ? lstTable10B[0].CGST.ToString() : "0.00",
                    SGST = lstTable10B.Count > 0 ? lstTable10B[0].SGST.ToString() : "0.00",
                    IGST = lstTable10B.Count > 0 ? lstTable10B[0].IGST.ToString() : "0.00",
                    Cess = lstTable10B.Count > 0 ? lstTable10B[0].Cess.ToString() : "0.00"
                });
                // Row "12" comes from saved "10.C". Its amounts are shown as stored, with no sign
                // change, although they count as reductions in the net below.
                gvtable6.Add(new DGVGSTR9()
                {
                    SNO = "12",
                    Description = "Supplies / tax (outward) reduced through Amendments (-) (net of credit notes)",
                    TaxableValue = lstTable10C.Count > 0 ? lstTable10C[0].TaxableValue.ToString() : "0.00",
                    CGST = lstTable10C.Count > 0 ? lstTable10C[0].CGST.ToString() : "0.00",
                    SGST = lstTable10C.Count > 0 ? lstTable10C[0].SGST.ToString() : "0.00",
                    IGST = lstTable10C.Count > 0 ? lstTable10C[0].IGST.ToString() : "0.00",
                    Cess = lstTable10C.Count > 0 ? lstTable10C[0].Cess.ToString() : "0.00"
                });
                // Row "13" comes from saved "10.D" and is shown as stored.
                gvtable6.Add(new DGVGSTR9()
                {
                    SNO = "13",
                    Description = "Inward supplies liable to reverse charge reduced through Amendments (-) (net of credit notes)",
                    TaxableValue = lstTable10D.Count > 0 ? lstTable10D[0].TaxableValue.ToString() : "0.00",
                    CGST = lstTable10D.Count > 0 ? lstTable10D[0].CGST.ToString() : "0.00",
                    SGST = lstTable10D.Count > 0 ? lstTable10D[0].SGST.ToString() : "0.00",
                    IGST = lstTable10D.Count > 0 ? lstTable10D[0].IGST.ToString() : "0.00",
                    Cess = lstTable10D.Count > 0 ? lstTable10D[0].Cess.ToString() : "0.00"
                });
                // The same saved entries are read again below to build the amendment net.
                e.gvPTIV = gvtable6;


                // Amendment net per column: 10.A + 10.B − 10.C − 10.D. Each term sums every saved
                // entry with that SNO, not just the first one as in gvPTIV. Example: IGST of 500,
                // 100, 200 and 50 gives a net of 350. These nets feed the payable figures of
                // gvPT14.
                decimal taxablevalue1 = lstsaved.Where(x => x.SNO == "10.A").Sum(x => x.TaxableValue);
                decimal cgst1 = lstsaved.Where(x => x.SNO == "10.A").Sum(x => x.CGST);
                decimal sgst1 = lstsaved.Where(x => x.SNO == "10.A").Sum(x => x.SGST);
                decimal igst1 = lstsaved.Where(x => x.SNO == "10.A").Sum(x => x.IGST);
                decimal cess1 = lstsaved.Where(x => x.SNO == "10.A").Sum(x => x.Cess);

                // Increases from 10.B are added to the running 10.A totals.
                taxablevalue1 = taxablevalue1 + lstsaved.Where(x => x.SNO == "10.B").Sum(x => x.TaxableValue);
                cgst1 = cgst1 + lstsaved.Where(x => x.SNO == "10.B").Sum(x => x.CGST);
                sgst1 = sgst1 + lstsaved.Where(x => x.SNO == "10.B").Sum(x => x.SGST);
                igst1 = igst1 + lstsaved.Where(x => x.SNO == "10.B").Sum(x => x.IGST);
                cess1 = cess1 + lstsaved.Where(x => x.SNO == "10.B").Sum(x => x.Cess);

                // Reductions from 10.C are subtracted. A negative net is possible when reductions
                // exceed increases.
                taxablevalue1 = taxablevalue1 - lstsaved.Where(x => x.SNO == "10.C").Sum(x => x.TaxableValue);
                cgst1 = cgst1 - lstsaved.Where(x => x.SNO == "10.C").Sum(x => x.CGST);
                sgst1 = sgst1 - lstsaved.Where(x => x.SNO == "10.C").Sum(x => x.SGST);
                igst1 = igst1 - lstsaved.Where(x => x.SNO == "10.C").Sum(x => x.IGST);
                cess1 = cess1 - lstsaved.Where(x => x.SNO == "10.C").Sum(x => x.Cess);

                // Reductions from 10.D are subtracted last. The nets are complete only after this
                // step.
                taxablevalue1 = taxablevalue1 - lstsaved.Where(x => x.SNO == "10.D").Sum(x => x.TaxableValue);
                cgst1 = cgst1 - lstsaved.Where(x => x.SNO == "10.D").Sum(x => x.CGST);
                sgst1 = sgst1 - lstsaved.Where(x => x.SNO == "10.D").Sum(x => x.SGST);
                igst1 = igst1 - lstsaved.Where(x => x.SNO == "10.D").Sum(x => x.IGST);
                cess1 = cess1 - lstsaved.Where(x => x.SNO == "10.D").Sum(x => x.Cess);
                
                List<GSTR9Data> lstpartV9 = new List<GSTR9Data>();
                // One list per gvPT14 row, each filtered by its own SNO from "14.A" to "14.E".
                lstpartV9 = lstsaved.Where(x => x.SNO == "14.A").ToList();
                List<GSTR9Data> lstpartV91 = lstsaved.Where(x => x.SNO == "14.B").ToList();
                List<GSTR9Data> lstpartV92 = lstsaved.Where(x => x.SNO == "14.C").ToList();
                List<GSTR9Data> lstpartV93 = lstsaved.Where(x => x.SNO == "14.D").ToList();
                List<GSTR9Data> lstpartV94 = lstsaved.Where(x => x.SNO == "14.E").ToList();
                // A gvPT14 row shows the amendment net as Payable only when a saved entry for that
                // row exists. Otherwise both Payable and Paid are "0.00", even if the net is
                // non-zero. So with igst1 at 350 and no saved "14.A", row A shows 0.00.
                gvtable7.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Integrated Tax",
                    Payable = lstpartV9.Count <= 0 ? "0.00" : igst1.ToString(),
                    Paid = lstpartV9.Count <= 0 ? "0.00" : lstpartV9[0].Paid.ToString()
                });
                // Central tax row: Payable is cgst1 when a saved "14.B" entry exists.
                gvtable7.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Central Tax",
                    Payable = lstpartV91.Count <= 0 ? "0.00" : cgst1.ToString(),
                    Paid = lstpartV91.Count <= 0 ? "0.00" : lstpartV91[0].Paid.ToString()
                });
                // State/UT tax row: Payable is sgst1 when a saved "14.C" entry exists.
                gvtable7.Add(new DGVGSTR9
                {
                    SNO = "C",
                    Description = "State/UT Tax",
                    Payable = lstpartV92.Count <= 0 ? "0.00" : sgst1.ToString(),
                    Paid = lstpartV92.Count <= 0 ? "0.00" : lstpartV92[0].Paid.ToString()
                });
                // Cess row: Payable is cess1 when a saved "14.D" entry exists.
                gvtable7.Add(new DGVGSTR9
                {
                    SNO = "D",
                    Description = "Cess",
                    Payable = lstpartV93.Count <= 0 ? "0.00" : cess1.ToString(),
                    Paid = lstpartV93.Count <= 0 ? "0.00" : lstpartV93[0].Paid.ToString()
                });
                // The interest row E takes Payable and Paid from saved "14.E" alone, with no
                // computed part.
                gvtable7.Add(new DGVGSTR9
                {
                    SNO = "E",
                    Description = "Interest",
                    Payable = lstpartV94.Count <= 0 ? "0.00" : lstpartV94[0].Payable.ToString(),
                    Paid = lstpartV94.Count <= 0 ? "0.00" : lstpartV94[0].Paid.ToString()
                });
                // gvPT14 holds five rows, A to E.
                e.gvPT14 = gvtable7;
                List<GSTR9Data> lstpartVI9 = new List<GSTR9Data>();
                // gvPT15 rows A to G come from saved "15.A" to "15.G". When no saved entry exists,
                // the row carries only SNO and Description and its amount cells keep their
                // defaults. The other saved-data tables write "0.00" in that case instead.
                lstpartVI9 = lstsaved.Where(x => x.SNO == "15.A").ToList();
                List<GSTR9Data> lstpartVI91 = lstsaved.Where(x => x.SNO == "15.B").ToList();
                List<GSTR9Data> lstpartVI92 = lstsaved.Where(x => x.SNO == "15.C").ToList();
                List<GSTR9Data> lstpartVI93 = lstsaved.Where(x => x.SNO == "15.D").ToList();
                List<GSTR9Data> lstpartVI94 = lstsaved.Where(x => x.SNO == "15.E").ToList();
                List<GSTR9Data> lstpartVI95 = lstsaved.Where(x => x.SNO == "15.F").ToList();
                List<GSTR9Data> lstpartVI96 = lstsaved.Where(x => x.SNO == "15.G").ToList();
                // Refund claimed: the tax columns come from the first saved "15.A" entry.
                gvtable8.Add(lstpartVI9.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Total Refund claimed"
                } : new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Total Refund claimed",
                    CGST = lstpartVI9[0].CGST.ToString(),
                    SGST = lstpartVI9[0].SGST.ToString(),
                    IGST = lstpartVI9[0].IGST.ToString(),
                    Cess = lstpartVI9[0].Cess.ToString()
                });
                // Refund sanctioned, from the first saved "15.B" entry.
                gvtable8.Add(lstpartVI91.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Total Refund sanctioned"
                } : new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Total Refund sanctioned",
                    CGST = lstpartVI91[0].CGST.ToString(),
                    SGST = lstpartVI91[0].SGST.ToString(),
                    IGST = lstpartVI91[0].IGST.ToString(),
                    Cess = lstpartVI91[0].Cess.ToString()
                });
                // Refund rejected, from the first saved "15.C" entry.
                gvtable8.Add(lstpartVI92.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "C",
                    Description = "Total Refund Rejected"
                } : new DGVGSTR9
                {
                    SNO = "C",
                    Description = "Total Refund Rejected",
                    CGST = lstpartVI92[0].CGST.ToString(),
                    SGST = lstpartVI92[0].SGST.ToString(),
                    IGST = lstpartVI92[0].IGST.ToString(),
                    Cess = lstpartVI92[0].Cess.ToString()
                });
                // Refund pending, from the first saved "15.D" entry.
                gvtable8.Add(lstpartVI93.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "D",
                    Description = "Total Refund Pending"
                } : new DGVGSTR9
                {
                    SNO = "D",
                    Description = "Total Refund Pending",
                    CGST = lstpartVI93[0].CGST.ToString(),
                    SGST = lstpartVI93[0].SGST.ToString(),
                    IGST = lstpartVI93[0].IGST.ToString(),
                    Cess = lstpartVI93[0].Cess.ToString()
                });
                // Rows E, F and G also copy Interest, Penalty and latefeeOthers from their saved
                // entries, on top of the four tax columns.
                gvtable8.Add(lstpartVI94.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "E",
                    Description = "Total demand of taxes"
                } : new DGVGSTR9
                {
                    SNO = "E",
                    Description = "Total demand of taxes",
                    CGST = lstpartVI94[0].CGST.ToString(),
                    SGST = lstpartVI94[0].SGST.ToString(),
                    IGST = lstpartVI94[0].IGST.ToString(),
                    Cess = lstpartVI94[0].Cess.ToString(),
                    Interest = lstpartVI94[0].Interest.ToString(),
                    Penalty = lstpartVI94[0].Penalty.ToString(),
                    latefeeOthers = lstpartVI94[0].latefeeOthers.ToString(),
                });
                // Taxes paid against row E, from the first saved "15.F" entry.
                gvtable8.Add(lstpartVI95.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "F",
                    Description = "Total taxes paid in respect of E above"
                } : new DGVGSTR9
                {
                    SNO = "F",
                    Description = "Total taxes paid in respect of E above",
                    CGST = lstpartVI95[0].CGST.ToString(),
                    SGST = lstpartVI95[0].SGST.ToString(),
                    IGST = lstpartVI95[0].IGST.ToString(),
                    Cess = lstpartVI95[0].Cess.ToString(),
                    Interest = lstpartVI95[0].Interest.ToString(),
                    Penalty = lstpartVI95[0].Penalty.ToString(),
                    latefeeOthers = lstpartVI95[0].latefeeOthers.ToString(),

                });
                // Demands pending out of row E, from the first saved "15.G" entry.
                gvtable8.Add(lstpartVI96.Count <= 0 ? new DGVGSTR9
                {
                    SNO = "G",
                    Description = "Total demands pending out of E above"
                } : new DGVGSTR9
                {
                    SNO = "G",
                    Description = "Total demands pending out of E above",
                    CGST = lstpartVI96[0].CGST.ToString(),
                    SGST = lstpartVI96[0].SGST.ToString(),
                    IGST = lstpartVI96[0].IGST.ToString(),
                    Cess = lstpartVI96[0].Cess.ToString(),
                    Interest = lstpartVI96[0].Interest.ToString(),
                    Penalty = lstpartVI96[0].Penalty.ToString(),
                    latefeeOthers = lstpartVI96[0].latefeeOthers.ToString(),
                });
                // gvPT15 holds seven rows, A to G, whether or not any were saved.
                e.gvPT15 = gvtable8;



                // gvPT16 rows A and B come from saved "16.A" and "16.B". They fill only the four
                // tax columns, with "0.00" when no entry exists.
                List<GSTR9Data> lstpartVII9 = new List<GSTR9Data>();
                lstpartVII9 = lstsaved.Where(x => x.SNO == "16.A").ToList();
                List<GSTR9Data> lstpartVII91 = lstsaved.Where(x => x.SNO == "16.B").ToList();
                gvtable9.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Credit reversed on opting in the composition scheme (-)",
                    CGST = lstpartVII9.Count <= 0 ? "0.00" : lstpartVII9[0].CGST.ToString(),
                    SGST = lstpartVII9.Count <= 0 ? "0.00" : lstpartVII9[0].SGST.ToString(),
                    IGST = lstpartVII9.Count <= 0 ? "0.00" : lstpartVII9[0].IGST.ToString(),
                    Cess = lstpartVII9.Count <= 0 ? "0.00" : lstpartVII9[0].Cess.ToString()
                });
                // Row B mirrors row A for credit availed on opting out of the composition scheme.
                gvtable9.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "Credit availed on opting out of the composition scheme (+)",
                    CGST = lstpartVII91.Count <= 0 ? "0.00" : lstpartVII91[0].CGST.ToString(),
                    SGST = lstpartVII91.Count <= 0 ? "0.00" : lstpartVII91[0].SGST.ToString(),
                    IGST = lstpartVII91.Count <= 0 ? "0.00" : lstpartVII91[0].IGST.ToString(),
                    Cess = lstpartVII91.Count <= 0 ? "0.00" : lstpartVII91[0].Cess.ToString()
                });
                // gvPT16 holds two rows.
                e.gvPT16 = gvtable9;


                // gvPT17 is built in gvtable3. Rows A (central tax) and B (state tax) take Payable
                // and Paid from saved "17.A" and "17.B", or "0.00" when missing.
                List<GSTR9Data> lstpartVIII9 = new List<GSTR9Data>();
                lstpartVIII9 = lstsaved.Where(x => x.SNO == "17.A").ToList();
                List<GSTR9Data> lstpartVIII91 = lstsaved.Where(x => x.SNO == "17.B").ToList();
                gvtable3.Add(new DGVGSTR9
                {
                    SNO = "A",
                    Description = "Central Tax",
                    Payable = lstpartVIII9.Count <= 0 ? "0.00" : lstpartVIII9[0].Payable.ToString(),
                    Paid = lstpartVIII9.Count <= 0 ? "0.00" : lstpartVIII9[0].Paid.ToString(),
                });
                // The state tax row reads saved "17.B" in the same way.
                gvtable3.Add(new DGVGSTR9
                {
                    SNO = "B",
                    Description = "State Tax",
                    Payable = lstpartVIII91.Count <= 0 ? "0.00" : lstpartVIII91[0].Payable.ToString(),
                    Paid = lstpartVIII91.Count <= 0 ? "0.00" : lstpartVIII91[0].Paid.ToString(),
                });
                // This is the last grid assigned. Reaching this line means every grid property of
                // the result has been set.
                e.gvPT17 = gvtable3;

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with a timestamp, to NorvaRaBL.log.
                // Execution then falls through to return e, so a failed build reaches the caller
                // with only the grids assigned before the throw.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9AW] DataLoadingToGrids :" + ex.Message.ToString());
            }
            // On success, e carries all nine grids built above.
            return e;
        }
    }
}
