/*
 * Computes a month's input-tax-credit reversal schedule from inward invoices, inward credit and
 * debit notes, outward invoices and exempt outward invoices. Each line is a GST3BITC row tagged by
 * a Reference string. Later lines are derived by searching earlier rows of the same list for that
 * string, so rows must be added in the order shown. The normal-input rows are built first from
 * Normal-category invoices and notes. The note lists are then filtered again for capital goods and
 * a second set of rows is built, and any exception gives null after a log write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using System.Data;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR3BW
    {
        /// <summary>
        /// Builds the monthly ITC reversal schedule as two row lists, normal inputs (iType 0) and
        /// then capital goods (iType 1), and returns them joined in that order.
        /// </summary>
        public List<GST3BITC> GetITCReversedData(List<B2BIMPRCMInvoices> lstB2BIMPInvoices, List<B2BIMPRCMInvoices> lstBankTypeB2BValid,
                                                List<B2BB2CEXPInvoices> lstOutwardInvoices, List<B2BB2CEXPInvoices> lstOutwardExemptedInvoices,
                                                List<CDNRCDNURInvoices> lstTotalDNInward, List<CDNRCDNURInvoices> lstTotalCNInward,
                                                string sDateMonth,
                                                List<B2BIMPRCMInvoices> lstSelfInvoices,
                                                List<CDNRCDNURInvoices> lstSelfInvoicesDNInward, List<CDNRCDNURInvoices> lstSelfInvoicesCNInward,
                                                ref string sErrorMsg)
        {
            // Any exception ends in the catch below, which returns null. sErrorMsg is never
            // assigned in this method.
            try
            {
                // Both lists start empty. When lstB2BIMPInvoices is empty the filters are skipped,
                // and every later Sum over these lists gives zero instead of failing.
                List<B2BIMPRCMInvoices> lstB2BInvoices = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstB2BCapGoodsInvoices = new List<B2BIMPRCMInvoices>();

                // If this list is null the call throws here. The same happens for the other lists
                // that have no null check. The catch block then logs the error and the method
                // returns null.
                if(lstB2BIMPInvoices.Count>0)
                {
                    // Matching is exact, case-sensitive string equality. A category spelled
                    // "normal" or padded with spaces falls out of both sections without any error.
                    lstB2BInvoices = lstB2BIMPInvoices.Where(x => x.ProdCategory == "Normal").ToList();
                    // Capital goods must have ProdType "Goods". Section 17(5) purchases are
                    // excluded here, and the Normal filter above also rejects them, so such items
                    // appear in neither section.
                    lstB2BCapGoodsInvoices = lstB2BIMPInvoices.Where(x => x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                }
                // The self-invoice lists, including the two note lists below, are optional. Null
                // or empty leaves the filtered invoices as they are.
                if (lstSelfInvoices != null && lstSelfInvoices.Count > 0)
                {
                    // Self invoices are appended after the Normal filter. They therefore join the
                    // normal-input section whatever their category and never reach the
                    // capital-goods section.
                    lstB2BInvoices = lstB2BInvoices.Concat(lstSelfInvoices).ToList();
                }

                // lstITCReversed1 is filled only at the end and is the value returned. All row
                // lookups read lstITCReversed or lstITCReversedCapitalGoods, never this list.
                List<GST3BITC> lstITCReversed1 = new List<GST3BITC>();
                List<GST3BITC> lstITCReversed = new List<GST3BITC>();
                List<GST3BITC> lstITCReversedCapitalGoods = new List<GST3BITC>();

                // Only B2B and IMP notes in the Normal category count for normal inputs. Notes of
                // any other business type are ignored throughout.
                List<CDNRCDNURInvoices> lstDNInward = lstTotalDNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdCategory == "Normal").ToList(); ;
                List<CDNRCDNURInvoices> lstCNInward = lstTotalCNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdCategory == "Normal").ToList(); ;

                // Self-invoice notes are also appended unfiltered, and only to the normal-input
                // notes. The capital-goods note lists built later leave them out.
                if (lstSelfInvoicesCNInward != null && lstSelfInvoicesCNInward.Count > 0)
                {
                    lstCNInward = lstCNInward.Concat(lstSelfInvoicesCNInward).ToList();
                }
                if (lstSelfInvoicesDNInward != null && lstSelfInvoicesDNInward.Count > 0)
                {
                    lstDNInward = lstDNInward.Concat(lstSelfInvoicesDNInward).ToList();
                }

                // The three totals are reused as scratch values for every line in both sections.
                // Each block resets them before summing, and the row constructor copies the
                // current values. A block that skipped its reset would carry the previous line's
                // amounts into its row.
                double dIGST = 0;
                double dCGST = 0;
                double dSGST = 0;

                // Bank-type B2B invoices enter only the T total and the T4 line. They are never
                // split into T1, T2, T3, Ce or Cn, and no category filter is applied to them.
                if (lstB2BInvoices.Count > 0 || lstBankTypeB2BValid.Count > 0)
                {
                    // When both lists are empty the block is skipped and T starts at zero.
                    // Otherwise T is the plain sum over both lists. For example, invoices of 600
                    // and 400 plus a bank-type invoice of 100 give an IGST of 1100 before notes.
                    dIGST = lstB2BInvoices.Sum(x => x.IGSTAmount) + lstBankTypeB2BValid.Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Sum(x => x.CGSTAmount) + lstBankTypeB2BValid.Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Sum(x => x.SGSTAmount) + lstBankTypeB2BValid.Sum(x => x.SGSTAmount);
                }
                // Credit-note tax is added to the running totals and debit-note tax is subtracted.
                // Every category block below follows the same sign rule, so any change here has to
                // be repeated in each block.
                if (lstCNInward.Count > 0)
                {
                    // Note amounts come from the IGST, CGST and SGST fields of the note type, not
                    // from the Amount fields of invoices. Continuing the example, credit notes of
                    // 200 raise T from 1100 to 1300.
                    dIGST = dIGST + lstCNInward.Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    // Debit notes of 50 then bring T to 1250. Nothing clamps at zero, so debit
                    // notes larger than invoices plus credit notes leave a negative T, and C1
                    // carries that negative through.
                    dIGST = dIGST - lstDNInward.Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Sum(x => x.SGST);
                }

                // TaxableValue is zero on every tax row, because only the E and F rows use it, to
                // carry turnover. The "T" Reference is the key the C1 line reads later.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Total input tax on inputs and input services for the tax period",
                    Reference = "T",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });
                // Caption row with an empty Reference and zero amounts. It only heads the section
                // in the output and no lookup ever reads it back.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Ineligible credit - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 0
                });


                // From here each line is built from one TypeofPurchase label. A Normal invoice
                // whose label matches none of the labels below still counts in T but in no other
                // line, so T need not equal the sum of its parts.
                dIGST = 0;
                dCGST = 0;
                dSGST = 0;

                // T1 has no bank-type share, unlike T. T1, T2 and T3 therefore split only the
                // Normal invoices and the self invoices.
                if (lstB2BInvoices.Count > 0)
                {
                    // With invoices labelled "Non Business(T1)" worth 300 and no matching notes,
                    // the T1 row gets 300 per tax head.
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }


                // The "T1" Reference is one of the three keys summed into the T1+T2+T3 row.
                // Changing it here without changing that lookup drops this line from the total.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Input Tax used exclusively for non-business purposes",
                    Reference = "T1",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0; ;
                // The T2 block follows the same pattern as T1 with the "Exempt Supply(T2)" label.
                // For example, invoices of 500 with no notes give 500.
                if (lstB2BInvoices.Count > 0)
                {
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }

                // The "T2" Reference is read back by the T1+T2+T3 total in the same way as T1.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Input tax used exclusively for effecting exempt supplies",
                    Reference = "T2",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0; ;
                if (lstB2BInvoices.Count > 0)
                {
                    // T3 combines "credit not available" purchases with Section 17(5) purchases of
                    // the Normal category.
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGSTAmount);
                }
                // Credit notes carrying the Section 17(5) label also count toward T3, in line with
                // the invoice rule above, provided their category is Normal.
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "CR not available(T3)" || x.TypeofPurchase == "Ineligible Credit Section 17(5)").Sum(x => x.SGST);
                }

                // The T3 row is the last input to the ineligible total. All three lines must be in
                // the list before the total block runs, because that block reads them from the
                // list and not from the local totals.
                lstITCReversed.Add(new GST3BITC
                {

                    Particulars = "Input Tax ineligible - cr not available including Inelg Cr Sec 17(5)",
                    Reference = "T3",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });
                // The list already holds the T to T3 rows at this point, so this branch is the one
                // taken.
                if (lstITCReversed.Count > 0)
                {
                    // Rows are read back by their exact Reference text. Sum over the single
                    // matching row returns that row's amount, and a string that matches nothing
                    // yields zero without any error. Keep these strings in step with the rows that
                    // set them.
                    double dTotIGST = lstITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3").Sum(x => x.IGST);
                    double dTotCGST = lstITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3").Sum(x => x.CGST);
                    double dTotSGST = lstITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2" || x.Reference == "T3").Sum(x => x.SGST);

                    // Worked example: T1 of 300, T2 of 500 and T3 of 700 give a T1+T2+T3 row of
                    // 1500 per tax head, and with T at 10000 the C1 row gets 8500.
                    lstITCReversed.Add(new GST3BITC
                    {

                        Particulars = "Total",
                        Reference = "T1+T2+T3",
                        TaxableValue = 0,
                        IGST = dTotIGST,
                        CGST = dTotCGST,
                        SGST = dTotSGST,
                        iType = 0
                    });
                    // C1 is T less the three ineligible lines. For example, T of 10000 and
                    // T1+T2+T3 of 1500 gives 8500 credited.
                    lstITCReversed.Add(new GST3BITC
                    {

                        Particulars = "ITC credited to electronic credit ledger",
                        Reference = "C1=T-(T1+T2+T3)",
                        TaxableValue = 0,
                        IGST = lstITCReversed.Where(x => x.Reference == "T").Sum(x => x.IGST) - dTotIGST,
                        CGST = lstITCReversed.Where(x => x.Reference == "T").Sum(x => x.CGST) - dTotCGST,
                        SGST = lstITCReversed.Where(x => x.Reference == "T").Sum(x => x.SGST) - dTotSGST,
                        iType = 0
                    });
                }
                else
                {
                    // Zero rows with the same Particulars keep the schedule the same shape when no
                    // amounts apply.
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Total",
                        Reference = "T1+T2+T3",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "ITC credited to electronic credit ledger",
                        Reference = "C1= T-(T1+T2+T3)",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }

                // Caption row for the eligible part. Like the other captions, its empty Reference
                // keeps it out of every lookup.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Eligible credit - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 0
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;

                // T4 is the only line besides T that includes bank-type B2B invoices, so T4 can
                // exceed what the B2B invoices alone would give.
                if (lstB2BInvoices.Count > 0 || lstBankTypeB2BValid.Count > 0)
                {
                    // Only bank-type invoices labelled "Taxable Supply(T4)" count here, so
                    // bank-type invoices with other labels reach T but no other line. For example,
                    // Normal T4 invoices of 400 plus bank-type T4 invoices of 100 give 500.
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount) +
                            lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount) +
                            lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount) +
                            lstBankTypeB2BValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount);

                }

                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }

                // No later lookup reads the "T4" Reference, so this row is shown but never feeds a
                // derived line.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "ITC used exclusively for taxable supplies",
                    Reference = "T4",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                if (lstB2BInvoices.Count > 0)
                {
                    // Each invoice carries a single TypeofPurchase, so it lands in at most one of
                    // the lines from T1 to Cn. Common-credit labels never overlap the T labels.
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGSTAmount);
                }

                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                // The "Ce" Reference is one of the two keys summed into C2.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Common credit - Exempt Supplies",
                    Reference = "Ce",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;

                if (lstB2BInvoices.Count > 0)
                {
                    // Cn uses the "CC Non Business" label with the same invoice, credit-note and
                    // debit-note pattern as Ce.
                    dIGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BInvoices.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Non Business").Sum(x => x.SGST);
                }

                // The "Cn" Reference completes the inputs to C2. Both Ce and Cn rows must be added
                // before the C2 block reads them.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "Common credit - Non Business",
                    Reference = "Cn",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 0
                });
                // C2 is the sum of the Ce and Cn rows and is the base for both D1 and D2.
                if (lstITCReversed.Count > 0)
                {
                    // Example: Ce of 700 and Cn of 300 give C2 = 1000. That C2 is the one used in
                    // the D1 and D2 examples below.
                    double dTotIGST = lstITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.IGST);
                    double dTotCGST = lstITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.CGST);
                    double dTotSGST = lstITCReversed.Where(x => x.Reference == "Ce" || x.Reference == "Cn").Sum(x => x.SGST);

                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Total Common credit",
                        Reference = "C2=Ce+Cn",
                        TaxableValue = 0,
                        IGST = dTotIGST,
                        CGST = dTotCGST,
                        SGST = dTotSGST,
                        iType = 0
                    });
                }
                else
                {
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Total Common credit",
                        Reference = "C2=Ce+Cn",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }

                // Caption for the reversal part. The E, F, D1, D2 and D1+D2 rows follow it in that
                // order.
                lstITCReversed.Add(new GST3BITC
                {
                    Particulars = "ITC Reversal  - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 0
                });


                // A zero E row is still added when there are no exempt invoices, so the E lookup
                // below always finds exactly one row.
                if (lstOutwardExemptedInvoices.Count > 0)
                {
                    // E sums TaxableValue over the exempt list only, with no tax added. The D1
                    // block reads this row back rather than using a local value.
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Turnover of exempt supplies for the  month",
                        Reference = "E",
                        TaxableValue = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue),
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }
                else
                {
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Turnover of exempt supplies for the  month",
                        Reference = "E",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }
                // F also gets a row in both branches. With no outward invoices it falls back to
                // exempt turnover alone.
                if (lstOutwardInvoices.Count > 0)
                {
                    // The exempt sum is computed again here instead of being read from the E row.
                    // Both must keep the same rule or E and F would disagree.
                    double dTotExVal = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        dTotExVal = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    // Outward invoices count toward F at taxable value plus IGST, CGST, SGST and
                    // cess, while exempt supplies count at taxable value only. For example, exempt
                    // 20000 plus outward 70000, tax 9000 and cess 1000 gives F = 100000.
                    double TotVal = lstOutwardInvoices.Sum(x => x.TaxableValue) + lstOutwardInvoices.Sum(x => x.IGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.CGSTAmount) + lstOutwardInvoices.Sum(x => x.SGSTAmount) + lstOutwardInvoices.Sum(x => x.Cess);
                    // TaxableValue carries the turnover on this row. For example, exempt 20000
                    // plus outward 70000, tax 9000 and cess 1000 give 100000.
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Total turnover of the respective GSTIN  for the month",
                        Reference = "F",
                        TaxableValue = dTotExVal + TotVal,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }
                else
                {
                    // Example: with no outward invoices and exempt turnover of 20000, F = 20000 =
                    // E. The ratio E/F is then 1, so D1 takes the whole of C2.
                    double dTotExVal = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        dTotExVal = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Total turnover of the respective GSTIN  for the month",
                        Reference = "F",
                        TaxableValue = dTotExVal,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }

                // The list already holds rows at this point, so this branch runs. The else branch
                // only repeats zero rows.
                if (lstITCReversed.Count > 0)
                {
                    // E, F and C2 are all read back from rows by their exact Reference text, so
                    // those rows must be added before this block and their strings kept unchanged.
                    double dTotEValue = lstITCReversed.Where(x => x.Reference == "E").Sum(x => x.TaxableValue);
                    double dTotFValue = lstITCReversed.Where(x => x.Reference == "F").Sum(x => x.TaxableValue);
                    double dTotIGST1 = lstITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.IGST);
                    double dTotCGST1 = lstITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.CGST);
                    double dTotSGST1 = lstITCReversed.Where(x => x.Reference == "C2=Ce+Cn").Sum(x => x.SGST);

                    // Guards the E/F division. When total turnover F is zero or below, D1 is zero
                    // rather than an infinite or NaN amount.
                    if (dTotFValue > 0)
                    {
                        // D1 apportions common credit by the exempt share of turnover. For
                        // example, C2 IGST 1000 with E 20000 and F 100000 gives 1000 * 0.2 = 200.
                        lstITCReversed.Add(new GST3BITC
                        {
                            Particulars = "Credit attributable to exempt supplies",
                            Reference = "D1=(E/F)*C2",
                            TaxableValue = 0,
                            IGST = dTotIGST1 * (dTotEValue / dTotFValue),
                            CGST = dTotCGST1 * (dTotEValue / dTotFValue),
                            SGST = dTotSGST1 * (dTotEValue / dTotFValue),
                            iType = 0
                        });
                    }
                    else
                    {
                        lstITCReversed.Add(new GST3BITC
                        {
                            Particulars = "Credit attributable to exempt supplies",
                            Reference = "D1=(E/F)*C2",
                            TaxableValue = 0,
                            IGST = 0,
                            CGST = 0,
                            SGST = 0,
                            iType = 0
                        });
                    }
                    // D2 is a flat 5 percent of total common credit, whatever the turnover. C2 of
                    // 1000 gives 50, so D1+D2 in the example above is 250.
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Credit attributable to non-business purpose",
                        Reference = "D2=C2*5%",
                        TaxableValue = 0,
                        IGST = dTotIGST1 * 5 / 100,
                        CGST = dTotCGST1 * 5 / 100,
                        SGST = dTotSGST1 * 5 / 100,
                        iType = 0
                    });


                }
                else
                {
                    // Zero D1 and D2 rows keep the schedule shape when nothing is computed.
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Credit attributable to exempt supplies",
                        Reference = "D1=(E/F)*C2",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "Credit attributable to non-business purpose",
                        Reference = "D2=C2*5%",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }

                if (lstITCReversed.Count > 0)
                {
                    // The reversal total reads the D1 and D2 rows back rather than local values.
                    // If either row were moved after this block, its share would be read as zero.
                    double dITCReversedIGST = lstITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.IGST) +
                        lstITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.IGST);
                    double dITCReversedCGST = lstITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.CGST) +
                        lstITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.CGST);
                    double dITCReversedSGST = lstITCReversed.Where(x => x.Reference == "D1=(E/F)*C2").Sum(x => x.SGST) +
                        lstITCReversed.Where(x => x.Reference == "D2=C2*5%").Sum(x => x.SGST);

                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "ITC to be reversed",
                        Reference = "D1+D2",
                        TaxableValue = 0,
                        IGST = dITCReversedIGST,
                        CGST = dITCReversedCGST,
                        SGST = dITCReversedSGST,
                        iType = 0
                    });
                }
                else
                {
                    lstITCReversed.Add(new GST3BITC
                    {
                        Particulars = "ITC to be reversed",
                        Reference = "D1+D2",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 0
                    });
                }

                #region Capital Goods Calculations

                #region Tax paid on Capital goods

                // The note lists are rebuilt for capital goods using the same filter as the
                // capital-goods invoices. The normal-input section must be complete before this
                // point because it reads these same variables.
                lstDNInward = lstTotalDNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                // From here on lstCNInward and lstDNInward hold only capital-goods notes. Normal
                // notes and Section 17(5) notes are out of every capital-goods line.
                lstCNInward = lstTotalCNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP") && x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                // The totals are reset again because they still hold the D1+D2 inputs' last block,
                // the Cn sums.
                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                // Capital-goods T has no bank-type share and sums only the filtered capital-goods
                // invoices. For example, invoices of 6000, credit notes of 500 and debit notes of
                // 100 give T = 6400.
                if (lstB2BCapGoodsInvoices.Count > 0)
                {
                    dIGST = lstB2BCapGoodsInvoices.Sum(x => x.IGSTAmount);
                    dCGST = lstB2BCapGoodsInvoices.Sum(x => x.CGSTAmount);
                    dSGST = lstB2BCapGoodsInvoices.Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Sum(x => x.SGST);
                }

                // The capital-goods list reuses References such as T, T1, T2, Ce, E and F from the
                // normal list. Lookups only work because each list is searched on its own, so the
                // lists must stay separate until every derived row is added.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Total input tax on capital goods for the tax period",
                    Reference = "T",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 1
                });
                // Caption for the capital-goods ineligible part. It has iType 1 like every row in
                // this list.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Ineligible credit - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 1
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                // Capital-goods T1 uses the same "Non Business(T1)" label as the normal section,
                // applied to the capital-goods invoices and notes.
                if (lstB2BCapGoodsInvoices.Count > 0)
                {
                    dIGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }

                // The "T1" Reference is read back only from the capital-goods list, so it never
                // mixes with the normal T1 row.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Input tax used exclusively for effecting Non-Business supplies",
                    Reference = "T1",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 1
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                if (lstB2BCapGoodsInvoices.Count > 0)
                {
                    // T2 follows the same pattern with the "Exempt Supply(T2)" label. There is no
                    // T3 block for capital goods.
                    dIGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }

                // The "T2" row is the last input to capital-goods C1.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {

                    Particulars = "Input tax used exclusively for effecting exempt supplies",
                    Reference = "T2",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 1
                });

                // The list already holds T, T1 and T2 here, so this branch runs.
                if (lstITCReversedCapitalGoods.Count > 0)
                {
                    // Example: T of 6400, T1 of 400 and T2 of 1000 give T1 plus T2 of 1400, so the
                    // C1 row gets 5000.
                    double dTotIGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.IGST);
                    double dTotCGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.CGST);
                    double dTotSGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.SGST);

                    // Capital goods have no T3 line, so C1 here is T less T1 and T2 only.
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "ITC credited to electronic credit ledger",
                        Reference = "C1=T-(T1+T2)",
                        TaxableValue = 0,
                        IGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T").Sum(x => x.IGST) - dTotIGST,
                        CGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T").Sum(x => x.CGST) - dTotCGST,
                        SGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "T").Sum(x => x.SGST) - dTotSGST,
                        iType = 1
                    });
                }
                else
                {
                    lstITCReversedCapitalGoods.Add(new GST3BITC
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

                #endregion

                // Caption for the capital-goods eligible part. The T4, Ce and Tc rows follow it.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Eligible credit - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 1
                });

                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                if (lstB2BCapGoodsInvoices.Count > 0)
                {
                    // Unlike the normal T4, no bank-type invoices are added here.
                    dIGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount);

                }

                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }

                // As in the normal section, no lookup reads this "T4" Reference, so it does not
                // feed a derived line.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "ITC used exclusively for taxable supplies",
                    Reference = "T4",
                    TaxableValue = 0,
                    IGST = dIGST,
                    CGST = dCGST,
                    SGST = dSGST,
                    iType = 1
                });
                dIGST = 0;
                dCGST = 0;
                dSGST = 0;
                if (lstB2BCapGoodsInvoices.Count > 0)
                {
                    // These sums become Ce, and through it Tc, Tm and Tr. They must be computed
                    // after the reset above so that the T4 amounts are not carried into them.
                    dIGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGSTAmount);
                    dCGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGSTAmount);
                    dSGST = lstB2BCapGoodsInvoices.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGSTAmount);
                }
                if (lstCNInward.Count > 0)
                {
                    dIGST = dIGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    dCGST = dCGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    dSGST = dSGST + lstCNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                if (lstDNInward.Count > 0)
                {
                    dIGST = dIGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    dCGST = dCGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    dSGST = dSGST - lstDNInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }

                // These hold the CC Exempt Supply (Ce) sums just computed, not the T4 row. Ce, Tc,
                // Tm and Tr are all built from them.
                double dT4IGST = dIGST;
                double dT4CGST = dCGST;
                double dT4SGST = dSGST;

                // Amounts are doubles and are never rounded in this method. A Ce of 1000 gives Tm
                // and Tr of 16.666..., and every row derived from them carries the fraction.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Common credit - Exempt Supplies",
                    Reference = "Ce",
                    TaxableValue = 0,
                    IGST = dT4IGST,
                    CGST = dT4CGST,
                    SGST = dT4SGST,
                    iType = 1
                });

                // Capital goods carry no non-business common credit line, so total common credit
                // Tc equals Ce.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Total Common credit",
                    Reference = "Tc=Ce",
                    TaxableValue = 0,
                    IGST = dT4IGST,
                    CGST = dT4CGST,
                    SGST = dT4SGST,
                    iType = 1
                });
                // Caption for the capital-goods reversal part. The Tm, Tr, E, F, Te, G and H rows
                // follow it in that order.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "ITC Reversal  - " + sDateMonth,
                    Reference = "",
                    TaxableValue = 0,
                    IGST = 0,
                    CGST = 0,
                    SGST = 0,
                    iType = 1
                });

                // The month's common credit on capital goods is spread over 60 months. For
                // example, Tc of 60000 gives Tm of 1000 per tax head.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Amount of ITC attributable to a particular tax period per asset is Tm",
                    Reference = "Tm=Tc/60",
                    TaxableValue = 0,
                    IGST = dT4IGST / 60,
                    CGST = dT4CGST / 60,
                    SGST = dT4SGST / 60,
                    iType = 1
                });

                // Tr gets the same value as Tm, taken from this month's capital-goods Ce total
                // only. Nothing here adds in Tm amounts from other periods or assets.
                lstITCReversedCapitalGoods.Add(new GST3BITC
                {
                    Particulars = "Aggregate of Tm of all Capital goods",
                    Reference = "Tr",
                    TaxableValue = 0,
                    IGST = dT4IGST / 60,
                    CGST = dT4CGST / 60,
                    SGST = dT4SGST / 60,
                    iType = 1
                });
                // E is computed again for this list so that the capital-goods lookups find their
                // own "E" row, with the same value as in the normal section.
                if (lstOutwardExemptedInvoices.Count > 0)
                {
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Turnover of exempt supplies for the  month",
                        Reference = "E",
                        TaxableValue = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue),
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }
                else
                {
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Turnover of exempt supplies for the  month",
                        Reference = "E",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }
                // Same turnover rule as the normal section. E and F are computed again here rather
                // than copied from the normal list.
                if (lstOutwardInvoices.Count > 0)
                {
                    double dTotExVal = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        dTotExVal = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    double TotVal = lstOutwardInvoices.Sum(x => x.TaxableValue) + lstOutwardInvoices.Sum(x => x.IGSTAmount)
                        + lstOutwardInvoices.Sum(x => x.CGSTAmount) + lstOutwardInvoices.Sum(x => x.SGSTAmount) + lstOutwardInvoices.Sum(x => x.Cess);
                    // F here matches the normal F, for example 100000 for the same inputs.
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Total turnover of the respective GSTIN  for the month",
                        Reference = "F",
                        TaxableValue = dTotExVal + TotVal,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }
                else
                {
                    // As in the normal section, with no outward invoices F equals E. When E is
                    // positive, Te then equals the whole of Tr.
                    double dTotExVal = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        dTotExVal = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Total turnover of the respective GSTIN  for the month",
                        Reference = "F",
                        TaxableValue = dTotExVal,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }
                // The list already holds rows here, so this branch runs.
                if (lstITCReversedCapitalGoods.Count > 0)
                {
                    double dTotEValue = lstITCReversedCapitalGoods.Where(x => x.Reference == "E").Sum(x => x.TaxableValue);
                    double dTotFValue = lstITCReversedCapitalGoods.Where(x => x.Reference == "F").Sum(x => x.TaxableValue);
                    // Te is based on Tr, not Tc. For example, Tc of 60000 gives Tr of 1000, and E
                    // 20000 over F 100000 gives Te = 200.
                    double dTotIGST1 = lstITCReversedCapitalGoods.Where(x => x.Reference == "Tr").Sum(x => x.IGST);
                    double dTotCGST1 = lstITCReversedCapitalGoods.Where(x => x.Reference == "Tr").Sum(x => x.CGST);
                    double dTotSGST1 = lstITCReversedCapitalGoods.Where(x => x.Reference == "Tr").Sum(x => x.SGST);

                    // Guards the E/F division. When F is zero or below, Te and G are written as
                    // zero instead of being divided.
                    if (dTotFValue > 0)
                    {
                        // The "Te=E/F*Tr" Reference is read back by the H block. Its text has to
                        // match that lookup exactly.
                        lstITCReversedCapitalGoods.Add(new GST3BITC
                        {
                            Particulars = "Credit attributable to exempt supplies",
                            Reference = "Te=E/F*Tr",
                            TaxableValue = 0,
                            IGST = dTotIGST1 * (dTotEValue / dTotFValue),
                            CGST = dTotCGST1 * (dTotEValue / dTotFValue),
                            SGST = dTotSGST1 * (dTotEValue / dTotFValue),
                            iType = 1
                        });
                        // G is 24 percent of Te, so Te of 200 gives G of 48. It repeats the E/F
                        // ratio used for the Te row, so the two rows must change together.
                        lstITCReversedCapitalGoods.Add(new GST3BITC
                        {
                            Particulars = "Intrest Calculated on Te",
                            Reference = "G(24%)",
                            TaxableValue = 0,
                            IGST = dTotIGST1 * (dTotEValue / dTotFValue) * 24 / 100,
                            CGST = dTotCGST1 * (dTotEValue / dTotFValue) * 24 / 100,
                            SGST = dTotSGST1 * (dTotEValue / dTotFValue) * 24 / 100,
                            iType = 1
                        });
                    }
                    else
                    {
                        lstITCReversedCapitalGoods.Add(new GST3BITC
                        {
                            Particulars = "Credit attributable to exempt supplies",
                            Reference = "Te=E/F*Tr",
                            TaxableValue = 0,
                            IGST = 0,
                            CGST = 0,
                            SGST = 0,
                            iType = 1
                        });
                        lstITCReversedCapitalGoods.Add(new GST3BITC
                        {
                            Particulars = "Intrest Calculated on Te",
                            Reference = "G(24%)",
                            TaxableValue = 0,
                            IGST = 0,
                            CGST = 0,
                            SGST = 0,
                            iType = 1
                        });
                    }
                }
                else
                {
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Credit attributable to exempt supplies",
                        Reference = "Te=E/F*Tr",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Intrest Calculated on Te",
                        Reference = "G(24%)",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }
                if (lstITCReversedCapitalGoods.Count > 0)
                {
                    // H adds a twelfth of the G row (a month's interest) to the Te row. With
                    // Te = 200 and G = 48 this gives 200 + 48 / 12 = 204.
                    double dITCReversedIGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.IGST) +
                        lstITCReversedCapitalGoods.Where(x => x.Reference == "G(24%)").Sum(x => x.IGST) / 12;
                    double dITCReversedCGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.CGST) +
                        lstITCReversedCapitalGoods.Where(x => x.Reference == "G(24%)").Sum(x => x.CGST) / 12;
                    double dITCReversedSGST = lstITCReversedCapitalGoods.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.SGST) +
                        lstITCReversedCapitalGoods.Where(x => x.Reference == "G(24%)").Sum(x => x.SGST) / 12;

                    // The Reference text is only a label matched as a string. The amount is the
                    // sum worked out above, for example 204.
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Total credit which has to be reversed",
                        Reference = "H=Te*G/12",
                        TaxableValue = 0,
                        IGST = dITCReversedIGST,
                        CGST = dITCReversedCGST,
                        SGST = dITCReversedSGST,
                        iType = 1
                    });
                }
                else
                {
                    lstITCReversedCapitalGoods.Add(new GST3BITC
                    {
                        Particulars = "Total credit which has to be reversed",
                        Reference = "H=Te*G/12",
                        TaxableValue = 0,
                        IGST = 0,
                        CGST = 0,
                        SGST = 0,
                        iType = 1
                    });
                }

                #endregion

                // Normal rows come first, then capital-goods rows. Because References repeat
                // across the two sets, only iType tells them apart.
                if (lstITCReversed.Count > 0)
                {
                    // Both sections are always added in full. Within each, rows keep the order
                    // they were added, which is the order the schedule shows.
                    lstITCReversed1.AddRange(lstITCReversed);
                }
                if (lstITCReversedCapitalGoods.Count > 0)
                {
                    lstITCReversed1.AddRange(lstITCReversedCapitalGoods);
                }

                // The returned list holds every row from both sections, captions included.
                return lstITCReversed1;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR3BW GetITCReversedData : " + e.Message.ToString());
                // Callers must check for null. The log line is the only record of the failure, and
                // no partial list is returned because lstITCReversed1 is filled only after both
                // sections finish.
                return null;
            }
        }
    }
}
