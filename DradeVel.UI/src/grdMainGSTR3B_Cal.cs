/*
 * Builds the GSTR-3B ITC reversal statement as one list of GST3BITC rows. The rows come from
 * inward invoices, inward credit and debit notes and outward turnover, with an inputs block (iType
 * 0) followed by a capital goods block (iType 1). Each block filters invoices and notes by exact
 * category and purchase-type strings and sums IGST, CGST and SGST into one row per purchase type.
 * It then derives total, ratio and reversal rows by reading earlier rows of the same block back
 * through their Reference text. All working state is local to the single method, apart from the
 * month label read from cmbMonths.Text into the heading rows.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DradeVel.UI
{
    public partial class grdMainGSTR3B
    {
        /// <summary>
        /// Builds the ITC reversal statement as one flat list of display rows: first the inputs
        /// block (iType 0), then the capital goods block (iType 1). Later rows are computed by
        /// looking up earlier rows by their Reference text, so the order rows are added in and
        /// their Reference strings are part of the calculation. On any exception it shows a message
        /// box, writes to the log and returns null rather than a partial list, so callers must
        /// handle null.
        /// </summary>
        public List<GST3BITC> GetITCReversedData(List<B2BIMPRCMInvoices> lstB2BIMPInvoices, List<B2BIMPRCMInvoices> lstBankTypeB2BValid, List<B2BB2CEXPInvoices> lstOutwardInvoices, List<B2BB2CEXPInvoices> lstOutwardExemptedInvoices, List<CDNRCDNURInvoices> lstTotalDNInward, List<CDNRCDNURInvoices> lstTotalCNInward, List<B2BIMPRCMInvoices> lstSelfInvoices, List<CDNRCDNURInvoices> lstSelfInvoicesDNInward, List<CDNRCDNURInvoices> lstSelfInvoicesCNInward, ref string sErrorMsg)
        {
            // Everything runs inside this try. A null for lstB2BIMPInvoices, lstBankTypeB2BValid,
            // lstOutwardInvoices, lstOutwardExemptedInvoices, lstTotalDNInward or lstTotalCNInward
            // throws when its Count or Where is first used, and that lands in the catch below.
            // Only the three self-invoice lists are null-checked before use.
            try
            {
                // Both lists start empty, not null, so every later Count check and Sum works when
                // no inward invoices are passed. Sum over an empty sequence yields 0.
                List<B2BIMPRCMInvoices> lstNormal = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstCapGoods = new List<B2BIMPRCMInvoices>();
                // When lstB2BIMPInvoices is empty, lstNormal and lstCapGoods stay as the empty
                // lists created above. ToList builds new lists that hold the same invoice objects.
                if (lstB2BIMPInvoices.Count > 0)
                {
                    // ProdCategory, ProdType and TypeofPurchase are matched as exact,
                    // case-sensitive strings. Any other spelling or casing drops an invoice from
                    // every total below.
                    lstNormal = lstB2BIMPInvoices.Where(x => x.ProdCategory == "Normal").ToList(); //Normal
                    // Capital goods exclude Section 17(5) purchases here, so the capital block has
                    // no T3 row. The capital credit and debit notes are filtered the same way
                    // further down, so both sides stay consistent.
                    lstCapGoods = lstB2BIMPInvoices.Where(x => x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList(); //Cap
                }
                // Self invoices are appended only to the inputs list, never to capital goods. A
                // null or empty list leaves lstNormal unchanged.
                if (lstSelfInvoices != null)
                {
                    // Both conditions must hold before concatenating, so a non-null but empty list
                    // is treated the same as null.
                    if (lstSelfInvoices.Count > 0)
                    {
                        // Concat keeps every element and does not remove duplicates. An invoice
                        // present in both lstB2BIMPInvoices (as Normal) and lstSelfInvoices is
                        // summed twice in every inputs row.
                        lstNormal = lstNormal.Concat(lstSelfInvoices).ToList();
                    }
                }

                // Collects the inputs block in display order. Rows are looked up later by exact
                // Reference equality, so two rows with the same Reference would both be summed.
                List<GST3BITC> lstGSTR3BTableITCReversed = new List<GST3BITC>();
                // Starts empty and receives the finished inputs block and then the capital block
                // just before returning.
                List<GST3BITC> lstATA = new List<GST3BITC>();
                // Only B2B and IMP notes in the Normal category feed the inputs block.
                // Self-invoice notes are appended below without this filter.
                List<CDNRCDNURInvoices> lstCN = lstTotalCNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdCategory == "Normal").ToList();
                // Uses the same filter as the credit notes above, so both note lists are
                // restricted alike before self-invoice notes are appended.
                List<CDNRCDNURInvoices> lstDN = lstTotalDNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdCategory == "Normal").ToList();

                if (lstSelfInvoicesCNInward != null)
                {
                    if (lstSelfInvoicesCNInward.Count > 0)
                    {
                        // From here on, lstCN feeds every inputs row from T through Cn, each of
                        // which adds its matching credit-note amounts.
                        lstCN = lstCN.Concat(lstSelfInvoicesCNInward).ToList();
                    }
                }

                if (lstSelfInvoicesDNInward != null)
                {
                    if (lstSelfInvoicesDNInward.Count > 0)
                    {
                        lstDN = lstDN.Concat(lstSelfInvoicesDNInward).ToList();
                    }
                }

                // These three running totals are reused for every row of both blocks. They are
                // reset to 0 before each row, and a missed reset would carry the previous row's
                // amounts into the next one.
                double T_igst = 0;
                double T_cgst = 0;
                double T_sgst = 0;
                // Bank-type B2B invoices count toward T and T4 only. They never reach the T1, T2,
                // T3 or common-credit rows.
                if (lstNormal.Count > 0 || lstBankTypeB2BValid.Count > 0)
                {
                    // Example: Normal invoices with IGST 8,000 and bank-type invoices with IGST
                    // 2,000 give T_igst = 10,000 before notes are applied.
                    T_igst = lstNormal.Sum(x => x.IGSTAmount) + lstBankTypeB2BValid.Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Sum(x => x.CGSTAmount) + lstBankTypeB2BValid.Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Sum(x => x.SGSTAmount) + lstBankTypeB2BValid.Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit-note amounts are added to the total. Note amounts come from the IGST,
                    // CGST and SGST properties, not the ...Amount properties used for invoices.
                    T_igst = T_igst + lstCN.Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Sum(x => x.SGST);
                }

                if (lstDN.Count > 0)
                {
                    // Debit-note amounts are subtracted. Continuing the example, 10,000 plus
                    // credit notes of 500 minus debit notes of 300 gives T IGST 10,200. Nothing
                    // stops a total from going negative when debit notes exceed the rest.
                    T_igst = T_igst - lstDN.Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Sum(x => x.SGST);
                }

                // The "T" row must be added before the T1 to T3 rows. C1 later reads it back by
                // Reference to compute T minus (T1+T2+T3).
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total input tax on inputs and input services for the tax period", Reference = "T", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });
                // Heading rows carry an empty Reference and zero amounts. They only label sections
                // and never match a Reference lookup.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Ineligible credit - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });

                // Reset before computing T1, so the T row's totals are not carried over.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstNormal.Count > 0)
                {
                    // Each tax head filters lstNormal again on the same exact TypeofPurchase
                    // string, so the list is scanned three times for this row.
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes tagged with the same purchase type are added, following the
                    // pattern used for the T row.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Matching debit notes are subtracted. A note whose TypeofPurchase matches
                    // none of the strings used in this method affects only the T row.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                // The T1 row must be in the list before the T1+T2+T3 total is computed, because
                // that total reads it back by Reference.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Input Tax used exclusively for non-business purposes", Reference = "T1", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                // Reset before T2.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstNormal.Count > 0)
                {
                    // Only invoices whose TypeofPurchase is exactly "Exempt Supply(T2)" are summed
                    // for this row.
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes for T2 are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Debit notes for T2 are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }

                // T2 is the second of the three rows summed into the T1+T2+T3 total.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Input tax used exclusively for effecting exempt supplies", Reference = "T2", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                // Reset before T3.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstNormal.Count > 0)
                {
                    // T3 combines two purchase types into a single row: credit not available, and
                    // Section 17(5) ineligible credit.
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes are matched on the same two purchase types as the invoices, so
                    // both sides of T3 use one rule.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Debit notes are matched on the same pair of purchase types and subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGST);
                }

                // T3 is the last row read by the total below. Any row added later with Reference
                // "T1", "T2" or "T3" would also be summed if it came before the total.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Input Tax ineligible - cr not available including Inelg Cr Sec 17(5)", Reference = "T3", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                if (lstGSTR3BTableITCReversed.Count > 0)
                {
                    // T_T1, T_T2 and T_T3 hold the IGST, CGST and SGST totals of T1+T2+T3
                    // respectively. The names do not refer to the individual T rows.
                    double T_T1 = lstGSTR3BTableITCReversed.Where(x => (x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3")).Sum(x => x.IGST);
                    double T_T2 = lstGSTR3BTableITCReversed.Where(x => (x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3")).Sum(x => x.CGST);
                    double T_T3 = lstGSTR3BTableITCReversed.Where(x => (x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3")).Sum(x => x.SGST);

                    // The Total row's Reference is the literal text "T1+T2+T3", which none of the
                    // exact lookups for "T1", "T2" or "T3" match, so it is not counted in its own
                    // sum.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total", Reference = "T1+T2+T3", TaxableValue = 0, IGST = T_T1, CGST = T_T2, SGST = T_T3, iType = 0 });
                    // C1 is what remains after the ineligible credit. For example, T IGST 10,000
                    // with T1+T2+T3 of 2,500 gives C1 IGST 7,500.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC credited to electronic credit ledger", Reference = "C1=T-(T1+T2+T3)", TaxableValue = 0, IGST = lstGSTR3BTableITCReversed.Where(x => x.Reference == "T").Sum(x => x.IGST) - T_T1, CGST = lstGSTR3BTableITCReversed.Where(x => x.Reference == "T").Sum(x => x.CGST) - T_T2, SGST = lstGSTR3BTableITCReversed.Where(x => x.Reference == "T").Sum(x => x.SGST) - T_T3, iType = 0 });
                }
                else
                {
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total", Reference = "T1+T2+T3", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                    // The Reference text here contains a space after "C1=", unlike the row above.
                    // No lookup in this method reads either form.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC credited to electronic credit ledger", Reference = "C1= T-(T1+T2+T3)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                }

                // Second heading row, placed between the ineligible and eligible sections. Its
                // text includes the current cmbMonths.Text.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Eligible credit - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });

                // Reset before T4.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                // Bank-type invoices are included here as well as in T, so T4 counts from two
                // invoice lists.
                if (lstNormal.Count > 0 || lstBankTypeB2BValid.Count > 0)
                {
                    // The T4 row sums bank-type invoices as well, but only those whose
                    // TypeofPurchase is "Taxable Supply(T4)".
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount) + lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount) + lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount) + lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes tagged "Taxable Supply(T4)" are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Matching debit notes are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }

                // No later lookup in this method reads the T4 row. It is shown as a figure and
                // plays no part in D1, D2 or the reversal total.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC used exclusively for taxable supplies", Reference = "T4", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                // Reset before the exempt-supply common credit.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstNormal.Count > 0)
                {
                    // Only invoices whose TypeofPurchase is exactly "CC Exempt Supply" feed Ce.
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes for Ce are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Debit notes for Ce are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }

                // Ce and Cn are summed into C2 by Reference. Both rows must be added before the C2
                // row is built.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Common credit - Exempt Supplies", Reference = "Ce", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                // Reset before the non-business common credit.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstNormal.Count > 0)
                {
                    // Only invoices whose TypeofPurchase is exactly "CC Non Business" feed Cn.
                    T_igst = lstNormal.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGSTAmount);
                    T_cgst = lstNormal.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGSTAmount);
                    T_sgst = lstNormal.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Credit notes for Cn are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Debit notes for Cn are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGST);
                }

                // Cn is the second row read back into C2.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Common credit - Non Business", Reference = "Cn", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 0 });

                if (lstGSTR3BTableITCReversed.Count > 0)
                {
                    // T_Ce, T_Cf and T_Cg hold the IGST, CGST and SGST of C2 respectively.
                    // Example: Ce IGST 3,000 plus Cn IGST 2,000 gives C2 IGST 5,000.
                    double T_Ce = lstGSTR3BTableITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.IGST);
                    double T_Cf = lstGSTR3BTableITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.CGST);
                    double T_Cg = lstGSTR3BTableITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.SGST);

                    // D1 and D2 read this row by the exact Reference "C2=Ce+Cn", so that text must
                    // stay in step with their lookups.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total Common credit", Reference = "C2=Ce+Cn", TaxableValue = 0, IGST = T_Ce, CGST = T_Cf, SGST = T_Cg, iType = 0 });
                }
                else
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total Common credit", Reference = "C2=Ce+Cn", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });

                // Third heading row, opening the reversal section.
                lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC Reversal  - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });

                // E is the taxable value of exempt outward supplies only. Its tax columns stay
                // zero.
                if (lstOutwardExemptedInvoices.Count > 0)
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue), IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                else
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });


                // F is built differently depending on whether there are outward invoices, but E is
                // always added into it.
                if (lstOutwardInvoices.Count > 0)
                {
                    // T_Total holds the exempt turnover again. It is the same sum already stored
                    // in the E row.
                    double T_Total = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                        T_Total = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);

                    // F is total turnover: outward taxable value plus IGST, CGST, SGST and cess,
                    // plus exempt turnover. For example, 80,000 taxable, 14,400 tax, 0 cess and
                    // 20,000 exempt give F = 114,400.
                    double T_F = lstOutwardInvoices.Sum(x => x.TaxableValue) + lstOutwardInvoices.Sum(x => x.IGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.CGSTAmount) + lstOutwardInvoices.Sum(x => x.SGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.Cess);
                    // F is stored in TaxableValue with zero tax columns, so the lookup further
                    // down reads TaxableValue.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = T_F + T_Total, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                }
                else
                {
                    // With no outward invoices, F falls back to the exempt turnover alone. When
                    // that is also zero, F is zero and D1 takes the zero branch below.
                    double T_Total = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                        T_Total = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    // Example: no outward invoices and exempt turnover of 20,000 give F = 20,000
                    // and E/F = 1, so D1 then equals C2.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = T_Total, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                }

                // The sums from here use doubles with no rounding. Results such as E/F * C2 can
                // carry long fractions.
                if (lstGSTR3BTableITCReversed.Count > 0)
                {
                    // E and F are read back from the rows just added rather than recomputed.
                    // Renaming their Reference strings would silently turn them into zero.
                    double T_E = lstGSTR3BTableITCReversed.Where(x => x.Reference == "E").Sum(x => x.TaxableValue);
                    // Only the F row has Reference "F", so this Sum returns that single row's
                    // TaxableValue.
                    double T_F = lstGSTR3BTableITCReversed.Where(x => x.Reference == "F").Sum(x => x.TaxableValue);
                    // The C2 IGST, CGST and SGST are read from the C2 row. If that row were
                    // missing, the sums would be 0, and so would D1 and D2.
                    double T_Ce_f_g = lstGSTR3BTableITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.IGST);
                    double D_Ce_f_g = lstGSTR3BTableITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.CGST);
                    double E_Ce_f_g = lstGSTR3BTableITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.SGST);

                    // The T_F > 0 guard avoids dividing by zero. When F is zero or negative, D1 is
                    // zero. Example: E 20,000, F 100,000 and C2 IGST 5,000 give D1 = 0.2 × 5,000 =
                    // 1,000.
                    if (T_F > 0)
                        lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "D1=(E/F)*C2", TaxableValue = 0, IGST = (T_E / T_F * T_Ce_f_g), CGST = (T_E / T_F * D_Ce_f_g), SGST = (T_E / T_F * E_Ce_f_g), iType = 0 });
                    else
                        lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "D1=(E/F)*C2", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });

                    // D2 is a flat 5% of C2 for each tax head and does not depend on turnover. For
                    // example, C2 IGST 5,000 gives D2 = 250.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Credit attributable to non-business purpose", Reference = "D2=C2*5%", TaxableValue = 0, IGST = T_Ce_f_g * 5 / 100, CGST = D_Ce_f_g * 5 / 100, SGST = E_Ce_f_g * 5 / 100, iType = 0 });
                }
                else
                {
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "D1=(E/F)*C2", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "Credit attributable to non-business purpose", Reference = "D2=C2*5%", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });
                }

                if (lstGSTR3BTableITCReversed.Count > 0)
                {
                    // i_I, i_C and i_S add the D1 and D2 rows per tax head by exact Reference, so
                    // both rows must already be in the list.
                    double i_I = lstGSTR3BTableITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.IGST) +
                        lstGSTR3BTableITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.IGST);

                    // D1 and D2 CGST are added the same way.
                    double i_C = lstGSTR3BTableITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.CGST) +
                        lstGSTR3BTableITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.CGST);

                    // D1 and D2 SGST are added the same way.
                    double i_S = lstGSTR3BTableITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.SGST) +
                        lstGSTR3BTableITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.SGST);

                    // "ITC to be reversed" for inputs is D1 + D2. With the figures above, IGST
                    // comes to 1,000 + 250 = 1,250.
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC to be reversed", Reference = "D1+D2", TaxableValue = 0, IGST = i_I, CGST = i_C, SGST = i_S, iType = 0 });
                }
                else
                    lstGSTR3BTableITCReversed.Add(new GST3BITC { Particulars = "ITC to be reversed", Reference = "D1+D2", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 0 });


                // From here the capital goods block is built. It reuses lstCN, lstDN and the
                // running totals, so the inputs block must be fully finished before this point.
                List<GST3BITC> lstGSTR3BTableITCReversed_Capital = new List<GST3BITC>();

                // Self-invoice credit and debit notes are not added to the capital goods notes.
                lstCN = lstTotalCNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && (x.ProdType == "Goods" && x.ProdCategory == "Capital Goods") && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();

                // Debit notes for capital goods use the same filter as the credit notes above,
                // both for consistency and to exclude Section 17(5).
                lstDN = lstTotalDNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && (x.ProdType == "Goods" && x.ProdCategory == "Capital Goods") && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();

                // Reset before the capital T row. At this point T_igst still holds the Cn amounts
                // from the inputs block.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                // lstCapGoods never contains self invoices or bank-type invoices, so the capital T
                // is built only from capital-goods B2B/IMP rows and capital-goods notes.
                if (lstCapGoods.Count > 0)
                {
                    T_igst = lstCapGoods.Sum(x => x.IGSTAmount);
                    T_cgst = lstCapGoods.Sum(x => x.CGSTAmount);
                    T_sgst = lstCapGoods.Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Capital credit notes are added.
                    T_igst = T_igst + lstCN.Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Sum(x => x.SGST);
                }

                if (lstDN.Count > 0)
                {
                    // Capital debit notes are subtracted.
                    T_igst = T_igst - lstDN.Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Sum(x => x.SGST);
                }

                // Unlike the inputs "T" row, the capital "T" total has no bank-type invoices added
                // to it.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC
                {
                    Particulars = "Total input tax on capital goods for the tax period",
                    Reference = "T",
                    TaxableValue = 0,
                    IGST = T_igst,
                    CGST = T_cgst,
                    SGST = T_sgst,
                    iType = 1
                });
                // The heading rows of the capital block carry iType 1, so a caller filtering by
                // iType gets its own headings for each block.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Ineligible credit - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });

                // Reset before capital T1.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstCapGoods.Count > 0)
                {
                    // Capital T1 uses the same "Non Business(T1)" string as the inputs block.
                    T_igst = lstCapGoods.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGSTAmount);
                    T_cgst = lstCapGoods.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGSTAmount);
                    T_sgst = lstCapGoods.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Capital credit notes for T1 are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Capital debit notes for T1 are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                // Capital T1 is one of the two rows subtracted in capital C1.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Input tax used exclusively for effecting Non-Business supplies", Reference = "T1", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 1 });

                // Reset before capital T2.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstCapGoods.Count > 0)
                {
                    // Capital T2 uses the "Exempt Supply(T2)" string.
                    T_igst = lstCapGoods.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGSTAmount);
                    T_cgst = lstCapGoods.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGSTAmount);
                    T_sgst = lstCapGoods.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Capital credit notes for T2 are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Capital debit notes for T2 are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                // Capital T2 is the last row read by capital C1.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Input tax used exclusively for effecting exempt supplies", Reference = "T2", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 1 });

                // C1 for capital goods subtracts only T1 and T2, because Section 17(5) items were
                // filtered out above.
                if (lstGSTR3BTableITCReversed_Capital.Count > 0)
                {
                    // As in the inputs block, T_T1, T_T2 and T_T3 are the IGST, CGST and SGST of
                    // T1+T2, not separate rows. Example: capital T IGST 12,000, T1 1,000 and T2
                    // 500 give C1 IGST 10,500.
                    double T_T1 = lstGSTR3BTableITCReversed_Capital.Where(x => (x.Reference == "T1" || x.Reference == "T2")).Sum(x => x.IGST);
                    double T_T2 = lstGSTR3BTableITCReversed_Capital.Where(x => (x.Reference == "T1" || x.Reference == "T2")).Sum(x => x.CGST);
                    double T_T3 = lstGSTR3BTableITCReversed_Capital.Where(x => (x.Reference == "T1" || x.Reference == "T2")).Sum(x => x.SGST);

                    // The capital block has no separate Total row. The T1+T2 sums feed C1
                    // directly, and C1 reads the capital T row by Reference from this block's own
                    // list.
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC
                    {
                        Particulars = "ITC credited to electronic credit ledger",
                        Reference = "C1=T-(T1+T2)",
                        TaxableValue = 0,
                        IGST = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "T").Sum(x => x.IGST) - T_T1,
                        CGST = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "T").Sum(x => x.CGST) - T_T2,
                        SGST = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "T").Sum(x => x.SGST) - T_T3,
                        iType = 1
                    });
                }
                else
                {
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC
                    {
                        Particulars = "ITC credited to electronic credit ledger",
                        Reference = "C1=T-(T1+T2)",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }

                // Eligible-credit heading for the capital block.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Eligible credit - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });

                // Reset before capital T4.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstCapGoods.Count > 0)
                {
                    // Capital T4 has no bank-type invoices added, unlike the inputs T4 row.
                    T_igst = lstCapGoods.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount);
                    T_cgst = lstCapGoods.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount);
                    T_sgst = lstCapGoods.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Capital credit notes for T4 are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Capital debit notes for T4 are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }

                // Nothing later in the method reads capital T4. It is shown only.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "ITC used exclusively for taxable supplies", Reference = "T4", TaxableValue = 0, IGST = T_igst, CGST = T_cgst, SGST = T_sgst, iType = 1 });

                // Reset before the capital common credit. Its result flows into the Ce, Tc, Tm and
                // Tr rows.
                T_igst = 0;
                T_cgst = 0;
                T_sgst = 0;
                if (lstCapGoods.Count > 0)
                {
                    // Only capital invoices tagged "CC Exempt Supply" feed capital Ce.
                    T_igst = lstCapGoods.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGSTAmount);
                    T_cgst = lstCapGoods.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGSTAmount);
                    T_sgst = lstCapGoods.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGSTAmount);
                }
                if (lstCN.Count > 0)
                {
                    // Capital credit notes for Ce are added.
                    T_igst = T_igst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    T_cgst = T_cgst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    T_sgst = T_sgst + lstCN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                if (lstDN.Count > 0)
                {
                    // Capital debit notes for Ce are subtracted.
                    T_igst = T_igst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    T_cgst = T_cgst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    T_sgst = T_sgst - lstDN.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }

                // Capital goods have only an exempt-supply common credit and no non-business
                // share. That is why Tc equals Ce and there is no Cn row.
                double Ce = T_igst;
                double Cf = T_cgst;
                double Cg = T_sgst;

                // Ce, Cf and Cg are the IGST, CGST and SGST of the capital common credit and are
                // reused directly by the Tc, Tm and Tr rows that follow.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Common credit - Exempt Supplies", Reference = "Ce", TaxableValue = 0, IGST = Ce, CGST = Cf, SGST = Cg, iType = 1 });

                // The Tc row repeats the Ce amounts under its own Reference.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Total Common credit", Reference = "Tc=Ce", TaxableValue = 0, IGST = Ce, CGST = Cf, SGST = Cg, iType = 1 });

                //Tm
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "ITC Reversal  - " + cmbMonths.Text, Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                // Tm spreads the common credit over 60 months. For example, Ce IGST 6,000 gives Tm
                // = 100 for each month.
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Amount of ITC attributable to a particular tax period per asset is Tm", Reference = "Tm=Tc/60", TaxableValue = 0, IGST = Ce / 60, CGST = Cf / 60, SGST = Cg / 60, iType = 1 });
                //Tr
                lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Aggregate of Tm of all Capital goods", Reference = "Tr", TaxableValue = 0, IGST = Ce / 60, CGST = Cf / 60, SGST = Cg / 60, iType = 1 });


                // E and F are recomputed for the capital block the same way as for inputs. That
                // way this block's lookups only read rows from its own list.
                if (lstOutwardExemptedInvoices.Count > 0)
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue), IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                else
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });

                // F for capital goods uses the same formula as the inputs F. Both blocks therefore
                // get the same E/F ratio from the same arguments.
                if (lstOutwardInvoices.Count > 0)
                {
                    // T_Total is again the exempt turnover, added into F as in the inputs block.
                    double T_Total = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                        T_Total = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);

                    // Outward taxable value, IGST, CGST, SGST and cess are each summed over
                    // lstOutwardInvoices and added together.
                    double T_F = lstOutwardInvoices.Sum(x => x.TaxableValue) +
                        lstOutwardInvoices.Sum(x => x.IGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.CGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.SGSTAmount) +
                        lstOutwardInvoices.Sum(x => x.Cess);
                    // The capital F row carries iType 1 so that the lookups below, which read only
                    // the capital list, find it.
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = T_F + T_Total, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                else
                {
                    // With no outward invoices, capital F is the exempt turnover alone, as in the
                    // inputs block.
                    double T_Total = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                        T_Total = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    // When exempt turnover is also zero, F is 0 and Te and G take the zero branch.
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = T_Total, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }

                // E, F and Tr are all read from the capital list, never from the inputs list, even
                // though E and F hold equal values in both.
                if (lstGSTR3BTableITCReversed_Capital.Count > 0)
                {
                    // T_E and T_F come from the capital E and F rows by exact Reference.
                    double T_E = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "E").Sum(x => x.TaxableValue);
                    double T_F = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "F").Sum(x => x.TaxableValue);
                    // Te is computed from the Tr row's tax columns, looked up by the exact
                    // Reference "Tr".
                    double T_Tr = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Tr").Sum(x => x.IGST);
                    // T_Cf_G and T_Cg_G are the CGST and SGST of the Tr row, which equal Cf/60 and
                    // Cg/60.
                    double T_Cf_G = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Tr").Sum(x => x.CGST);
                    double T_Cg_G = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Tr").Sum(x => x.SGST);

                    // The same F > 0 guard applies here. When F is zero, both Te and the 24% row
                    // are zero. Example: E/F of 0.2 and Tr IGST 100 give Te = 20 and the G row =
                    // 4.8.
                    if (T_F > 0)
                    {
                        // Te is computed left to right as (E/F) times Tr for each tax head.
                        lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = T_E / T_F * T_Tr, CGST = T_E / T_F * T_Cf_G, SGST = T_E / T_F * T_Cg_G, iType = 1 });

                        // G takes 24 percent of the same E/F times Tr product, computed afresh
                        // rather than read back from the Te row.
                        lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = T_E / T_F * T_Tr * 24 / 100, CGST = T_E / T_F * T_Cf_G * 24 / 100, SGST = T_E / T_F * T_Cg_G * 24 / 100, iType = 1 });
                    }
                    else
                    {
                        lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });

                        lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                    }
                }
                else
                {
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }

                if (lstGSTR3BTableITCReversed_Capital.Count > 0)
                {
                    // Because division binds tighter than addition, only the G term is divided by
                    // 12 before Te is added. With Te 20 and G 4.8 from the example above, H IGST =
                    // 20 + 0.4 = 20.4.
                    double i_I = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.IGST)
                        + lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "G(24%)").Sum(x => x.IGST) / 12;
                    // The CGST of H is worked out the same way, Te plus G/12.
                    double i_C = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.CGST)
                        + lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "G(24%)").Sum(x => x.CGST) / 12;
                    // The SGST of H is worked out the same way, Te plus G/12.
                    double i_S = lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.SGST)
                        + lstGSTR3BTableITCReversed_Capital.Where(x => x.Reference == "G(24%)").Sum(x => x.SGST) / 12;

                    // H is the last row of the capital block and of the returned list.
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Total credit which has to be reversed", Reference = "H=Te*G/12", TaxableValue = 0, IGST = i_I, CGST = i_C, SGST = i_S, iType = 1 });
                }
                else
                    lstGSTR3BTableITCReversed_Capital.Add(new GST3BITC { Particulars = "Total credit which has to be reversed", Reference = "H=Te*G/12", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });


                // The inputs rows always come first in the returned list, followed by the capital
                // rows. iType distinguishes the two blocks for the caller.
                if (lstGSTR3BTableITCReversed.Count > 0)
                    lstATA = lstATA.Concat(lstGSTR3BTableITCReversed).ToList();
                // The capital rows are appended after the inputs rows. Since both blocks use
                // Reference values "T", "E" and "F", a caller that looks rows up by Reference must
                // also filter by iType.
                if (lstGSTR3BTableITCReversed_Capital.Count > 0)
                    lstATA = lstATA.Concat(lstGSTR3BTableITCReversed_Capital).ToList();

                // The returned list is a new list made of the row objects built in this call. No
                // row amounts are rounded.
                return lstATA;
            }
            catch (Exception exp)
            {
                // Only the exception's Message is shown, under a fixed caption. This happens
                // before the log write, so the user sees the error first.
                FControls.FMessageBox.Show(exp.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // FConvert.LogFile receives a line made of the current local time, the form and
                // method names, and the exception message.
                global::Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR3B] GetITCReversedData : " + exp.Message.ToString());
                // A null return marks failure. The error text has already been shown and logged by
                // this point, and sErrorMsg is left as it was.
                return null;
            }
        }
    }
}
