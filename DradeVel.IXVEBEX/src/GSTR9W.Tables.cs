/*
 * Fills the annual-return grids laid out by DataLoadintoGridsBeforeButtonclick with amounts summed
 * from the period's source lists. Each amount travels as a five-element decimal array in the order
 * taxable value, CGST, SGST, IGST, cess, built by SP, RT, RP, SI or IT and combined with Add and
 * Neg. Set writes an array as two-decimal text into every row with a given letter, and Total reads
 * those rows back through D. Because sub-totals read whatever the grid already holds, saved
 * figures must be applied before any total that depends on them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The annual return's tables computed from the period's vouchers (GSTR9Sources), on the rows
    /// DataLoadintoGridsBeforeButtonclick lays out: what the web page (032's GSTController.GSTR9)
    /// and 015's GSTR-9 screen show after a refresh. The rows the screen lets the user enter
    /// (the ones its SaveEditFields saves) take the saved figures; the sub-totals follow the
    /// screen's own cell-edit rules (4M = J + K - (I + L), 5L = I + J - (H + K), 6J = I - A,
    /// 7J = 6O - 7I, 8K = E + F + J, …). Amounts are two-decimal invariant text, as the grids
    /// keep them. Inward notes count as the screen's HSN summary counts them: a purchase credit
    /// note adds, a purchase debit note takes away.
    /// </summary>
    public partial class GSTR9W
    {
        /// <summary>
        /// Rows that no step touches keep whatever the layout gave them. The tables are filled in
        /// order because later tables read earlier grids, for example 5N from 4N and 4G, 7J from 6O
        /// and 9A to 9D from 4N. A null fnHSNList falls back to NetHSNList.
        /// </summary>
        public LstGSTR9 GSTR9Tables(GSTR9Sources objSrc, Func<List<GSTR9HSN>, List<GSTR9HSN>> fnHSNList)
        {
            LstGSTR9 objG9 = DataLoadintoGridsBeforeButtonclick();
            // Document values are matched exactly, so a source row with any other document name is
            // left out of every table.
            List<GSTR9SalesPurchase> lstSales = objSrc.lstSalesPurchase.Where(x => x.Document == "Sales").ToList();
            List<GSTR9SalesPurchase> lstPur = objSrc.lstSalesPurchase.Where(x => x.Document == "Purchases").ToList();
            List<GSTR9Returns> lstCNS = objSrc.lstReturns.Where(x => x.Document == "CN-Sales").ToList();
            List<GSTR9Returns> lstDNS = objSrc.lstReturns.Where(x => x.Document == "DN-Sales").ToList();
            Func<string, bool> IsTaxable = c => c == "Normal" || c == "Capital Goods";

            // Table 4: outward supplies on which tax is payable
            Func<string, string, string, bool> Is4 = (b, e, c) => IsTaxable(c) && e != "SEZ supplies without payment" && (b == "B2B" || e == "WPAY" || e == "SEZ supplies with payment" || e == "Deemed Exp" || b == "DE");
            // Both purchase note kinds are kept together here; Inward splits them by Document, so
            // credit notes add and debit notes subtract.
            List<GSTR9Returns> lstInward = objSrc.lstReturns.Where(x => x.Document == "CN-Purchase" || x.Document == "DN-Purchase").ToList();
            Set(objG9.gvPTII4, "A", SP(lstSales.Where(x => x.BusinessType == "B2C" && IsTaxable(x.ProdCategory))));
            Set(objG9.gvPTII4, "B", SP(lstSales.Where(x => x.BusinessType == "B2B" && x.ExportType != "SEZ supplies with payment" && x.ExportType != "SEZ supplies without payment" && x.ExportType != "Deemed Exp" && IsTaxable(x.ProdCategory))));
            Set(objG9.gvPTII4, "C", SP(lstSales.Where(x => x.BusinessType == "EXP" && x.ExportType == "WPAY" && IsTaxable(x.ProdCategory))));
            Set(objG9.gvPTII4, "D", SP(lstSales.Where(x => x.ExportType == "SEZ supplies with payment" && IsTaxable(x.ProdCategory))));
            Set(objG9.gvPTII4, "E", SP(lstSales.Where(x => (x.ExportType == "Deemed Exp" || x.BusinessType == "DE") && IsTaxable(x.ProdCategory))));
            // Advances received minus their adjustments: a taxable value of 1000 in "Advance Tax"
            // and 400 in "Advance Tax ADJ" gives 600.
            Set(objG9.gvPTII4, "F", Add(RP(objSrc.lstRctPmts.Where(x => x.Document == "Advance Tax")), Neg(RP(objSrc.lstRctPmts.Where(x => x.Document == "Advance Tax ADJ")))));
            // Inward supplies count here when their category is reverse charge or they are
            // imported services, whatever their purchase type.
            Func<string, string, string, bool> IsRCMInward = (b, t, c) => c == "Reverse Charge" || (b == "IMP" && t == "Service");
            Set(objG9.gvPTII4, "G", Add(Inward(lstPur, lstInward, (b, t, c, p) => IsRCMInward(b, t, c)),
                SI(objSrc.lstSelfInvoices.Where(x => x.ProdCategory == "Reverse Charge")),
                RP(objSrc.lstRctPmts.Where(x => x.Document == "Advance (Reverse Charge Supplies)")),
                Neg(RP(objSrc.lstRctPmts.Where(x => x.Document == "Advance (Reverse Charge Supplies) ADJ")))));
            // H is read back from the grid text just written, so it adds up A to G exactly as they
            // are displayed.
            Set(objG9.gvPTII4, "H", Total(objG9.gvPTII4, "A", "B", "C", "D", "E", "F", "G"));
            Set(objG9.gvPTII4, "I", RT(lstCNS.Where(x => Is4(x.BusinessType, x.ExportType, x.ProdCategory))));
            Set(objG9.gvPTII4, "J", RT(lstDNS.Where(x => Is4(x.BusinessType, x.ExportType, x.ProdCategory))));
            // K and L take saved figures only where a "4.K" or "4.L" record exists; otherwise they
            // keep the layout's values, which M then reads.
            SetSaved(objG9.gvPTII4, objSrc.lstSaved, "4.", "K", "L");
            // For example, I=100, J=50, K=20 and L=10 give M = 70 - 110 = -40.
            Set(objG9.gvPTII4, "M", Add(Total(objG9.gvPTII4, "J", "K"), Neg(Total(objG9.gvPTII4, "I", "L"))));
            Set(objG9.gvPTII4, "N", Total(objG9.gvPTII4, "H", "M"));

            // Table 5: outward supplies on which tax is not payable
            Func<string, string, bool> Is5 = (e, c) => e == "WOPAY" || e == "SEZ supplies without payment" || c == "Reverse Charge" || c == "Exempted" || c == "Nil" || c == "Non-GST";
            Set(objG9.gvPTII5, "A", SP(lstSales.Where(x => x.BusinessType == "EXP" && x.ExportType == "WOPAY")));
            Set(objG9.gvPTII5, "B", SP(lstSales.Where(x => x.ExportType == "SEZ supplies without payment")));
            Set(objG9.gvPTII5, "C", SP(lstSales.Where(x => x.ProdCategory == "Reverse Charge")));
            Set(objG9.gvPTII5, "D", SP(lstSales.Where(x => x.ProdCategory == "Exempted")));
            Set(objG9.gvPTII5, "E", SP(lstSales.Where(x => x.ProdCategory == "Nil")));
            Set(objG9.gvPTII5, "F", SP(lstSales.Where(x => x.ProdCategory == "Non-GST")));
            Set(objG9.gvPTII5, "G", Total(objG9.gvPTII5, "A", "B", "C", "D", "E", "F"));
            Set(objG9.gvPTII5, "H", RT(lstCNS.Where(x => Is5(x.ExportType, x.ProdCategory))));
            Set(objG9.gvPTII5, "I", RT(lstDNS.Where(x => Is5(x.ExportType, x.ProdCategory))));
            SetSaved(objG9.gvPTII5, objSrc.lstSaved, "5.", "J", "K");
            Set(objG9.gvPTII5, "L", Add(Total(objG9.gvPTII5, "I", "J"), Neg(Total(objG9.gvPTII5, "H", "K"))));
            Set(objG9.gvPTII5, "M", Total(objG9.gvPTII5, "G", "L"));
            // 5N = 4N + 5M - 4G. For example, 4N=1000, 5M=200 and 4G=150 give 1050.
            Set(objG9.gvPTII5, "N", Add(Total(objG9.gvPTII4, "N"), Total(objG9.gvPTII5, "M"), Neg(Total(objG9.gvPTII4, "G"))));

            // Table 6: ITC availed, by type (Inputs, Capital Goods, Input Services)
            Func<string, string, string> TypeOf = (t, c) => c == "Capital Goods" ? "Capital Goods" : t == "Service" ? "Input Services" : "Inputs";
            // Credit is withheld from purchases marked ineligible under section 17(5) and from
            // exempted, nil and non-GST categories.
            Func<string, string, bool> IsCredit = (p, c) => p != "Ineligible Credit Section 17(5)" && c != "Exempted" && c != "Nil" && c != "Non-GST";
            // Each pass writes only the B to E rows whose Type equals sType, so every type row
            // gets its own sums.
            foreach (string sType in new[] { "Inputs", "Capital Goods", "Input Services" })
            {
                Set(objG9.gvPTIII6, "B", Inward(lstPur, lstInward, (b, t, c, p) => b == "B2B" && c != "Reverse Charge" && IsCredit(p, c) && TypeOf(t, c) == sType), sType);
                Set(objG9.gvPTIII6, "C", SI(objSrc.lstSelfInvoices.Where(x => TypeOf(x.ProdType, x.ProdCategory) == sType)), sType);
                Set(objG9.gvPTIII6, "D", Inward(lstPur, lstInward, (b, t, c, p) => b == "B2B" && c == "Reverse Charge" && TypeOf(t, c) == sType), sType);
                Set(objG9.gvPTIII6, "E", Inward(lstPur, lstInward, (b, t, c, p) => b == "IMP" && t != "Service" && IsCredit(p, c) && TypeOf(t, c) == sType), sType);
            }
            // F has no type filter, so every row lettered F gets the same total of imported
            // services.
            Set(objG9.gvPTIII6, "F", Inward(lstPur, lstInward, (b, t, c, p) => b == "IMP" && t == "Service" && IsCredit(p, c)));
            // Total sums every row with the given letters across all types, so A receives the
            // grand total of B to F.
            Set(objG9.gvPTIII6, "A", Total(objG9.gvPTIII6, "B", "C", "D", "E", "F"));
            SetSaved(objG9.gvPTIII6, objSrc.lstSaved, "6.", "A", "G", "H", "K", "L", "M");
            Set(objG9.gvPTIII6, "I", Total(objG9.gvPTIII6, "B", "C", "D", "E", "F", "G", "H"));
            Set(objG9.gvPTIII6, "J", Add(Total(objG9.gvPTIII6, "I"), Neg(Total(objG9.gvPTIII6, "A"))));
            Set(objG9.gvPTIII6, "N", Total(objG9.gvPTIII6, "K", "L", "M"));
            Set(objG9.gvPTIII6, "O", Total(objG9.gvPTIII6, "I", "N"));

            // Table 7: ITC reversed (Rule 37 and the capital goods' Rule 43 share from the GSTR-3B lines)
            Set(objG9.gvPTIII7, "A", IT(objSrc.lstITC.Where(x => x.Particulars == "Rule37")));
            // The reference text is matched exactly as written.
            Set(objG9.gvPTIII7, "D", IT(objSrc.lstITC.Where(x => x.Reference == "Te=E/F*Tr")));
            Set(objG9.gvPTIII7, "E", Inward(lstPur, lstInward, (b, t, c, p) => p == "Ineligible Credit Section 17(5)"));
            SetSaved(objG9.gvPTIII7, objSrc.lstSaved, "7.", "B", "C", "F", "G", "H");
            Set(objG9.gvPTIII7, "I", Total(objG9.gvPTIII7, "A", "B", "C", "D", "E", "F", "G", "H"));
            Set(objG9.gvPTIII7, "J", Add(Total(objG9.gvPTIII6, "O"), Neg(Total(objG9.gvPTIII7, "I"))));

            // Table 8: other ITC information
            Set(objG9.gvPTIII8, "B", Total(objG9.gvPTIII6, "B", "H"));
            Set(objG9.gvPTIII8, "G", SP(lstPur.Where(x => x.BusinessType == "IMP" && x.ProdType != "Service")));
            Set(objG9.gvPTIII8, "H", Total(objG9.gvPTIII6, "E"));
            SetSaved(objG9.gvPTIII8, objSrc.lstSaved, "8.", "A", "B", "C", "E", "F", "H");
            Set(objG9.gvPTIII8, "D", Add(Total(objG9.gvPTIII8, "A"), Neg(Total(objG9.gvPTIII8, "B", "C"))));
            Set(objG9.gvPTIII8, "I", Add(Total(objG9.gvPTIII8, "G"), Neg(Total(objG9.gvPTIII8, "H"))));
            Set(objG9.gvPTIII8, "J", Total(objG9.gvPTIII8, "I"));
            SetSaved(objG9.gvPTIII8, objSrc.lstSaved, "8.", "D", "I", "J");
            Set(objG9.gvPTIII8, "K", Total(objG9.gvPTIII8, "E", "F", "J"));

            // Table 9: tax paid; the tax payable of A to D is 4N's
            decimal[] arr4N = Total(objG9.gvPTII4, "N");
            string[] arrHeads = { "A", "B", "C", "D" };
            // Paired with arrHeads by position, 9A takes 4N's IGST, 9B its CGST, 9C its SGST and
            // 9D its cess.
            int[] arrIndex = { 3, 1, 2, 4 };
            foreach (DGVGSTR9 objRow in objG9.gvPTIV9)
            {
                GSTR9Data objSaved = objSrc.lstSaved.FirstOrDefault(x => x.SNO == "9." + objRow.SNO);
                // Rows other than A to D get -1 here and take the saved tax payable, or 0 when
                // nothing was saved.
                int iHead = Array.IndexOf(arrHeads, objRow.SNO);
                objRow.TaxPayable = F(iHead >= 0 ? arr4N[arrIndex[iHead]] : objSaved != null ? objSaved.TaxPayable : 0);
                objRow.Paidthroughcash = F(objSaved != null ? objSaved.Paidthroughcash : 0);
                objRow.CGST = F(objSaved != null ? objSaved.CGST : 0);
                objRow.SGST = F(objSaved != null ? objSaved.SGST : 0);
                objRow.IGST = F(objSaved != null ? objSaved.IGST : 0);
                objRow.Cess = F(objSaved != null ? objSaved.Cess : 0);
            }

            // Tables 10 to 13 and 14 (saved by position), 15, 16 and 19 (by row): entered only
            for (int i = 0; i < objG9.gvPTV10.Count; i++)
            {
                // Table 10 rows are keyed by position: row i looks up "10." followed by the
                // letters IntToLetters gives for i + 1, not by the row's own SNO.
                GSTR9Data objSaved = objSrc.lstSaved.FirstOrDefault(x => x.SNO == "10." + BussinessEntities.IntToLetters(i + 1));
                // A row with no saved record is written as five zeros.
                decimal[] arr = objSaved == null ? new decimal[5] : new[] { objSaved.TaxableValue, objSaved.CGST, objSaved.SGST, objSaved.IGST, objSaved.Cess };
                SetRow(objG9.gvPTV10[i], arr);
            }
            for (int i = 0; i < objG9.gvPTV14.Count; i++)
            {
                // Table 14 is keyed by position the same way as table 10, and only its Payable and
                // Paid columns are written.
                GSTR9Data objSaved = objSrc.lstSaved.FirstOrDefault(x => x.SNO == "14." + BussinessEntities.IntToLetters(i + 1));
                objG9.gvPTV14[i].Payable = F(objSaved != null ? objSaved.Payable : 0);
                objG9.gvPTV14[i].Paid = F(objSaved != null ? objSaved.Paid : 0);
            }
            foreach (DGVGSTR9 objRow in objG9.gvPTVI15)
            {
                // When no record is saved, a newly constructed GSTR9Data is used, and its amounts
                // are written as they are.
                GSTR9Data objSaved = objSrc.lstSaved.FirstOrDefault(x => x.SNO == "15." + objRow.SNO) ?? new GSTR9Data();
                SetRow(objRow, new[] { objSaved.TaxableValue, objSaved.CGST, objSaved.SGST, objSaved.IGST, objSaved.Cess });
                objRow.Interest = F(objSaved.Interest);
                objRow.Penalty = F(objSaved.Penalty);
                objRow.latefeeOthers = F(objSaved.latefeeOthers);
            }
            // Every table 16 row letter is looked up; rows with a saved record take its five
            // amounts.
            SetSaved(objG9.gvPTVI16, objSrc.lstSaved, "16.", objG9.gvPTVI16.Select(x => x.SNO).ToArray());
            // Rows without a saved record are zeroed, so table 16 never keeps the layout's values.
            foreach (DGVGSTR9 objRow in objG9.gvPTVI16.Where(x => !objSrc.lstSaved.Any(y => y.SNO == "16." + x.SNO)))
            {
                SetRow(objRow, new decimal[5]);
            }
            foreach (DGVGSTR9 objRow in objG9.gvPTVI19)
            {
                GSTR9Data objSaved = objSrc.lstSaved.FirstOrDefault(x => x.SNO == "19." + objRow.SNO);
                objRow.Payable = F(objSaved != null ? objSaved.Payable : 0);
                objRow.Paid = F(objSaved != null ? objSaved.Paid : 0);
            }

            // Tables 17 and 18: HSN summaries of outward and inward supplies
            List<GSTR9HSN> lstHSN = (fnHSNList ?? NetHSNList)(objSrc.lstHSN) ?? new List<GSTR9HSN>();
            List<DGVGSTR9> lst17 = HSNRows(lstHSN.Where(x => x.Document == "Outward Supply" || x.Document == "DN-Sales" || x.Document == "CN-Sales"));
            List<DGVGSTR9> lst18 = HSNRows(lstHSN.Where(x => x.Document == "Inward Supply" || x.Document == "CN-Purchase" || x.Document == "DN-Purchase"));
            // An empty summary keeps the layout's default rows instead of replacing them with an
            // empty list.
            if (lst17.Count > 0)
            {
                objG9.gvPTVI17 = lst17;
            }
            if (lst18.Count > 0)
            {
                objG9.gvPTVI18 = lst18;
            }
            return objG9;
        }

        /// <summary>
        /// The HSN rows netted as the GSTR-9 screen's GetHSNList nets them, for callers without
        /// it: per side, code, unit and rate, supplies and debit notes on sales add, credit notes
        /// on sales take away; on the inward side purchase credit notes add, debit notes take away.
        /// </summary>
        public static List<GSTR9HSN> NetHSNList(List<GSTR9HSN> lstHSN)
        {
            // Sales credit notes and purchase debit notes subtract; every other kept document
            // adds.
            Func<string, int> Sign = d => d == "CN-Sales" || d == "DN-Purchase" ? -1 : 1;
            return lstHSN.Where(x => x.Document == "Outward Supply" || x.Document == "DN-Sales" || x.Document == "CN-Sales" || x.Document == "Inward Supply" || x.Document == "CN-Purchase" || x.Document == "DN-Purchase")
                .GroupBy(x => new { bOut = x.Document.EndsWith("Sales") || x.Document == "Outward Supply", x.HSN, x.Units, x.Rate })
                .Select(y => new GSTR9HSN
                {
                    Document = y.Key.bOut ? "Outward Supply" : "Inward Supply",
                    HSN = y.Key.HSN,
                    Units = y.Key.Units,
                    Rate = y.Key.Rate,
                    Quantity = y.Sum(z => Sign(z.Document) * z.Quantity),
                    TaxableValue = y.Sum(z => Sign(z.Document) * z.TaxableValue),
                    CGSTAmount = y.Sum(z => Sign(z.Document) * z.CGSTAmount),
                    SGSTAmount = y.Sum(z => Sign(z.Document) * z.SGSTAmount),
                    IGSTAmount = y.Sum(z => Sign(z.Document) * z.IGSTAmount),
                    Cess = y.Sum(z => Sign(z.Document) * z.Cess)
                }).ToList();
        }

        private static List<DGVGSTR9> HSNRows(IEnumerable<GSTR9HSN> lstHSN)
        {
            // Each input entry becomes one row in input order; no netting or grouping happens
            // here, so duplicates stay separate rows.
            return lstHSN.Select(x => new DGVGSTR9
            {
                HSNCode = x.HSN,
                UQC = x.Units,
                TotalQuantity = F(x.Quantity),
                TaxableValue = F(x.TaxableValue),
                RateofTax = F(x.Rate),
                CGST = F(x.CGSTAmount),
                SGST = F(x.SGSTAmount),
                IGST = F(x.IGSTAmount),
                Cess = F(x.Cess)
            }).ToList();
        }

        /// <summary>
        /// The purchases and purchase notes of fn (business type, product type, product category,
        /// type of purchase): purchases and credit notes add, debit notes take away.
        /// </summary>
        private static decimal[] Inward(List<GSTR9SalesPurchase> lstPur, List<GSTR9Returns> lstNotes, Func<string, string, string, string, bool> fn)
        {
            // fn is checked on purchases and on notes alike, and each note list is further split
            // by its Document value.
            return Add(SP(lstPur.Where(x => fn(x.BusinessType, x.ProdType, x.ProdCategory, x.TypeofPurchase))),
                RT(lstNotes.Where(x => x.Document == "CN-Purchase" && fn(x.BusinessType, x.ProdType, x.ProdCategory, x.TypeofPurchase))),
                Neg(RT(lstNotes.Where(x => x.Document == "DN-Purchase" && fn(x.BusinessType, x.ProdType, x.ProdCategory, x.TypeofPurchase)))));
        }

        private static decimal[] SP(IEnumerable<GSTR9SalesPurchase> lst)
        {
            // An empty sequence gives five zeros.
            return new[] { lst.Sum(x => x.TaxableValue), lst.Sum(x => x.CGSTAmount), lst.Sum(x => x.SGSTAmount), lst.Sum(x => x.IGSTAmount), lst.Sum(x => x.Cess) };
        }

        private static decimal[] RT(IEnumerable<GSTR9Returns> lst)
        {
            return new[] { lst.Sum(x => x.TaxableValue), lst.Sum(x => x.CGSTAmount), lst.Sum(x => x.SGSTAmount), lst.Sum(x => x.IGSTAmount), lst.Sum(x => x.Cess) };
        }

        private static decimal[] RP(IEnumerable<GSTR9RctPmts> lst)
        {
            return new[] { lst.Sum(x => x.TaxableValue), lst.Sum(x => x.CGSTAmount), lst.Sum(x => x.SGSTAmount), lst.Sum(x => x.IGSTAmount), lst.Sum(x => x.Cess) };
        }

        private static decimal[] SI(IEnumerable<SelfInvoices> lst)
        {
            // A self invoice without a taxable value or rate counts at its gross, as GSTR-9A's 7B counts it.
            return new[] { lst.Sum(x => (decimal)(x.TaxableValue == 0 || x.Rate == 0 ? x.Gross : x.TaxableValue)), lst.Sum(x => (decimal)x.CGSTAmount), lst.Sum(x => (decimal)x.SGSTAmount), lst.Sum(x => (decimal)x.IGSTAmount), lst.Sum(x => (decimal)x.Cess) };
        }

        private static decimal[] IT(IEnumerable<GST3BITC> lst)
        {
            return new[] { lst.Sum(x => (decimal)x.TaxableValue), lst.Sum(x => (decimal)x.CGST), lst.Sum(x => (decimal)x.SGST), lst.Sum(x => (decimal)x.IGST), lst.Sum(x => (decimal)x.Cess) };
        }

        private static decimal[] Add(params decimal[][] arrAmounts)
        {
            // The result always has five elements; with no arguments it is five zeros, and every
            // argument must have at least five elements or the loop throws.
            decimal[] arr = new decimal[5];
            foreach (decimal[] arrAmount in arrAmounts)
            {
                for (int i = 0; i < 5; i++)
                {
                    arr[i] += arrAmount[i];
                }
            }
            return arr;
        }

        private static decimal[] Neg(decimal[] arr)
        {
            // A new array is returned, so the input array stays unchanged.
            return arr.Select(x => -x).ToArray();
        }

        /// <summary>
        /// The sum of the table's rows with these letters (every row of a letter, all types).
        /// </summary>
        private static decimal[] Total(List<DGVGSTR9> lstRows, params string[] arrSNO)
        {
            // Each matching row's text is parsed with D, so blank or unreadable cells count as 0;
            // when no row matches, the result is five zeros.
            return Add(lstRows.Where(x => arrSNO.Contains(x.SNO)).Select(x => new[] { D(x.TaxableValue), D(x.CGST), D(x.SGST), D(x.IGST), D(x.Cess) }).ToArray());
        }

        private static void Set(List<DGVGSTR9> lstRows, string sSNO, decimal[] arr, string sType = null)
        {
            // Every row matching the letter, and the type when one is given, is overwritten; if no
            // row matches, nothing changes.
            foreach (DGVGSTR9 objRow in lstRows.Where(x => x.SNO == sSNO && (sType == null || x.Type == sType)))
            {
                SetRow(objRow, arr);
            }
        }

        private static void SetSaved(List<DGVGSTR9> lstRows, List<GSTR9Data> lstSaved, string sTable, params string[] arrSNO)
        {
            foreach (string sSNO in arrSNO)
            {
                // The key is the table prefix plus the letter, for example "4." and "K" give
                // "4.K". Only the first match is used, and a missing record leaves the rows
                // untouched.
                GSTR9Data objSaved = lstSaved.FirstOrDefault(x => x.SNO == sTable + sSNO);
                if (objSaved != null)
                {
                    Set(lstRows, sSNO, new[] { objSaved.TaxableValue, objSaved.CGST, objSaved.SGST, objSaved.IGST, objSaved.Cess });
                }
            }
        }

        private static void SetRow(DGVGSTR9 objRow, decimal[] arr)
        {
            objRow.TaxableValue = F(arr[0]);
            objRow.CGST = F(arr[1]);
            objRow.SGST = F(arr[2]);
            objRow.IGST = F(arr[3]);
            objRow.Cess = F(arr[4]);
        }

        private static string F(decimal d)
        {
            // "F02" writes two decimals with a dot separator regardless of the machine's culture,
            // for example 1234.5 becomes "1234.50".
            return d.ToString("F02", CultureInfo.InvariantCulture);
        }

        private static decimal D(string s)
        {
            decimal d;
            // NumberStyles.Any also accepts signs, thousands separators and surrounding spaces;
            // null or unparsable text gives 0.
            return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
    }
}
