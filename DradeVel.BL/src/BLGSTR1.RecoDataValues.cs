/*
 * Fills a caller-supplied list of summary rows with per-section totals computed from JSON return
 * data. Each section's JSON text is deserialized into a fresh GSTR1RecoData. Only that section's
 * collection is read: its invoices or rows are filtered, summed into local counters, and written
 * into the row whose iId matches the section. After the individual sections, a net outward-total
 * row is derived from the JSON* values already written, so that step depends on the earlier blocks
 * running first. The list is changed in place and returned; rows that no block touches keep
 * whatever the caller put in them.
 */
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Returns the same list it receives, with JSON* fields overwritten on the rows matched by
        /// iId. The ids used below are: 1 b2b regular, 2 b2b RCM, 5 b2b SEZ, 6 b2b DE, 3 b2cl, 4
        /// exp, 7 b2cs, 8 nil, 15 cdnr, 16 cdnur, 20 at, 21 txpd, 25 hsn and 24 outward total. A
        /// missing id is skipped silently. A null list makes the LINQ calls throw
        /// ArgumentNullException at the latest when the outward total is computed.
        /// </summary>
        public List<GSTR1RecoSummary> GetGSTR1RecoDataValues(List<GSTR1RecoSummary> lstGSTR1RecoDefaultSummary)
        {
            GSTR1RecoData gstr1SummaryData = new GSTR1RecoData();
            string _b2bData = "{\"b2b\":[{\"inv\":[{\"itms\":[{\"num\":1,\"itm_det\":{\"samt\":0,\"csamt\":0,\"rt\":12,\"txval\":1000,\"camt\":0,\"iamt\":120}}],\"val\":1120,\"inv_typ\":\"R\",\"flag\":\"U\",\"pos\":\"27\",\"updby\":\"S\",\"idt\":\"01-05-2019\",\"rchrg\":\"N\",\"inum\":\"FB2B-19050002\",\"cflag\":\"N\",\"chksum\":\"25a68501b11f34eb52969a844e92253e77c6957efff57282c93d1bc8e92d827b\"}],\"cfs\":\"N\",\"ctin\":\"27GSPMH0141G1ZY\"},{\"inv\":[{\"itms\":[{\"num\":1,\"itm_det\":{\"samt\":140,\"csamt\":0,\"rt\":28,\"txval\":1000,\"camt\":140,\"iamt\":0}}],\"val\":1280,\"inv_typ\":\"R\",\"flag\":\"U\",\"pos\":\"33\",\"updby\":\"S\",\"idt\":\"01-05-2019\",\"rchrg\":\"N\",\"inum\":\"FB2B-19050001\",\"cflag\":\"N\",\"chksum\":\"a7e8372a88f49b118b5f364a186ab84b12179058a59918c20ed7c0a6564927c9\"},{\"itms\":[{\"num\":1,\"itm_det\":{\"samt\":60,\"csamt\":0,\"rt\":12,\"txval\":1000,\"camt\":60,\"iamt\":0}}],\"val\":1120,\"inv_typ\":\"DE\",\"flag\":\"U\",\"pos\":\"33\",\"updby\":\"S\",\"idt\":\"01-05-2019\",\"rchrg\":\"Y\",\"inum\":\"FDE-19050001\",\"cflag\":\"N\",\"chksum\":\"2bf23aeaf67813819b9fbbcc6310736d2e7ac79d3e23707c00e9e87d9f4de410\"}],\"cfs\":\"N\",\"ctin\":\"33GSPTN0141G1ZL\"}]}";
            // The serializer maps JSON property names onto GSTR1RecoData by name. Only the b2b
            // collection of this result is read below, and the variable is reassigned by each
            // later section.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_b2bData);
            if (gstr1SummaryData != null)
            {
                // When b2b is absent or empty, rows 1, 2, 5 and 6 are left exactly as passed in,
                // including their counts. When it is present, all four rows are written even if a
                // bucket ends up at zero.
                if (gstr1SummaryData.b2b != null && gstr1SummaryData.b2b.Count > 0)
                {
                    #region
                    int b2b_RegularCount = 0;
                    int b2b_RcmCount = 0;
                    int b2b_SEZCount = 0;
                    int b2b_DECount = 0;

                    decimal b2b_Regular_TaxableValue = 0;
                    decimal b2b_Regular_IGST = 0;
                    decimal b2b_Regular_CGST = 0;
                    decimal b2b_Regular_SGST = 0;
                    decimal b2b_Regular_Cess = 0;

                    decimal b2b_RCM_TaxableValue = 0;
                    decimal b2b_RCM_IGST = 0;
                    decimal b2b_RCM_CGST = 0;
                    decimal b2b_RCM_SGST = 0;
                    decimal b2b_RCM_Cess = 0;

                    decimal b2b_SEZ_TaxableValue = 0;
                    decimal b2b_SEZ_IGST = 0;
                    decimal b2b_SEZ_CGST = 0;
                    decimal b2b_SEZ_SGST = 0;
                    decimal b2b_SEZ_Cess = 0;

                    decimal b2b_DE_TaxableValue = 0;
                    decimal b2b_DE_IGST = 0;
                    decimal b2b_DE_CGST = 0;
                    decimal b2b_DE_SGST = 0;
                    decimal b2b_DE_Cess = 0;

                    // Each b2b entry holds its own list of invoices, so this yields one list per
                    // entry. The outer loop walks the entries, and the filters split each entry's
                    // invoices.
                    List<List<B2BInv>> b2bSalesInvoices = gstr1SummaryData.b2b.Select(x => x.inv).ToList();
                    foreach (List<B2BInv> invoice in b2bSalesInvoices)
                    {
                        // With the JSON above, the first entry has one "R"/"N" invoice and the
                        // second has one "R"/"N" invoice plus one "DE" invoice, so the regular
                        // bucket receives two invoices.
                        List<B2BInv> b2bRegularInvoices = invoice.Where(x => x.inv_typ == "R" && x.rchrg == "N").ToList();
                        List<B2BInv> b2bRcmInvoices = invoice.Where(x => x.inv_typ == "R" && x.rchrg == "Y").ToList();
                        // Both SEZ invoice types are pooled into one bucket and one summary row.
                        List<B2BInv> b2bSEZInvoices = invoice.Where(x => x.inv_typ == "SEZWP" || x.inv_typ == "SEZWOP").ToList();
                        List<B2BInv> b2bDEInvoices = invoice.Where(x => x.inv_typ == "DE").ToList();

                        if (b2bRegularInvoices != null && b2bRegularInvoices.Count > 0)
                        {
                            // The count adds invoices, not line items, so an invoice with several
                            // items still counts once.
                            b2b_RegularCount = b2b_RegularCount + b2bRegularInvoices.Count;
                            foreach (B2BInv _invoice in b2bRegularInvoices)
                            {
                                // Each amount is the sum of itm_det over every item of the
                                // invoice, and a null itms or itm_det throws. Traced on the data:
                                // the taxable total is 1000 + 1000 = 2000, IGST is 120, CGST 140,
                                // SGST 140 and cess 0.
                                b2b_Regular_TaxableValue = b2b_Regular_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                                b2b_Regular_IGST = b2b_Regular_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                                b2b_Regular_CGST = b2b_Regular_CGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.camt);
                                b2b_Regular_SGST = b2b_Regular_SGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.samt);
                                b2b_Regular_Cess = b2b_Regular_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                            }
                        }
                        if (b2bRcmInvoices != null && b2bRcmInvoices.Count > 0)
                        {
                            // No invoice in the data matches the RCM filter, so these totals stay
                            // 0. Row 2 is still written with zeros and an empty count, because the
                            // b2b collection as a whole was non-empty.
                            b2b_RcmCount = b2b_RcmCount + b2bRcmInvoices.Count;
                            foreach (B2BInv _invoice in b2bRcmInvoices)
                            {
                                b2b_RCM_TaxableValue = b2b_RCM_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                                b2b_RCM_IGST = b2b_RCM_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                                b2b_RCM_CGST = b2b_RCM_CGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.camt);
                                b2b_RCM_SGST = b2b_RCM_SGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.samt);
                                b2b_RCM_Cess = b2b_RCM_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                            }
                        }
                        if (b2bSEZInvoices != null && b2bSEZInvoices.Count > 0)
                        {
                            b2b_SEZCount = b2b_SEZCount + b2bSEZInvoices.Count;
                            foreach (B2BInv _invoice in b2bSEZInvoices)
                            {
                                b2b_SEZ_TaxableValue = b2b_SEZ_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                                b2b_SEZ_IGST = b2b_SEZ_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                                b2b_SEZ_CGST = b2b_SEZ_CGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.camt);
                                b2b_SEZ_SGST = b2b_SEZ_SGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.samt);
                                b2b_SEZ_Cess = b2b_SEZ_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                            }
                        }
                        if (b2bDEInvoices != null && b2bDEInvoices.Count > 0)
                        {
                            // Traced on the data: one DE invoice, with taxable value 1000, CGST 60
                            // and SGST 60.
                            b2b_DECount = b2b_DECount + b2bDEInvoices.Count;
                            foreach (B2BInv _invoice in b2bDEInvoices)
                            {
                                b2b_DE_TaxableValue = b2b_DE_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                                b2b_DE_IGST = b2b_DE_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                                b2b_DE_CGST = b2b_DE_CGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.camt);
                                b2b_DE_SGST = b2b_DE_SGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.samt);
                                b2b_DE_Cess = b2b_DE_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                            }
                        }
                    }

                    // Only the first row with iId 1 is updated; any duplicates keep their incoming
                    // values. Amounts are written even when zero.
                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1).Count() > 0)
                    {
                        GSTR1RecoSummary b2bRegular = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1).ToList()[0];
                        // A zero count is shown as an empty string rather than "0". Row 1 receives
                        // "2" here, while row 2 below receives "".
                        b2bRegular.JSONTotalCount = b2b_RegularCount == 0 ? "" : b2b_RegularCount.ToString();
                        b2bRegular.JSONTaxableValue = b2b_Regular_TaxableValue;
                        b2bRegular.JSONIGST = b2b_Regular_IGST;
                        b2bRegular.JSONCGST = b2b_Regular_CGST;
                        b2bRegular.JSONSGST = b2b_Regular_SGST;
                        b2bRegular.JSONCess = b2b_Regular_Cess;
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 2).Count() > 0)
                    {
                        // The RCM totals go to row 2. That row is not part of the outward total
                        // computed further down.
                        GSTR1RecoSummary b2bRcm = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 2).ToList()[0];
                        b2bRcm.JSONTotalCount = b2b_RcmCount == 0 ? "" : b2b_RcmCount.ToString();
                        b2bRcm.JSONTaxableValue = b2b_RCM_TaxableValue;
                        b2bRcm.JSONIGST = b2b_RCM_IGST;
                        b2bRcm.JSONCGST = b2b_RCM_CGST;
                        b2bRcm.JSONSGST = b2b_RCM_SGST;
                        b2bRcm.JSONCess = b2b_RCM_Cess;
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 5).Count() > 0)
                    {
                        // The SEZ totals go to row 5, which the outward total adds in.
                        GSTR1RecoSummary b2bSEZ = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 5).ToList()[0];
                        b2bSEZ.JSONTotalCount = b2b_SEZCount == 0 ? "" : b2b_SEZCount.ToString();
                        b2bSEZ.JSONTaxableValue = b2b_SEZ_TaxableValue;
                        b2bSEZ.JSONIGST = b2b_SEZ_IGST;
                        b2bSEZ.JSONCGST = b2b_SEZ_CGST;
                        b2bSEZ.JSONSGST = b2b_SEZ_SGST;
                        b2bSEZ.JSONCess = b2b_SEZ_Cess;
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 6).Count() > 0)
                    {
                        // The DE totals go to row 6, which the outward total also adds in.
                        GSTR1RecoSummary b2bDE = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 6).ToList()[0];
                        b2bDE.JSONTotalCount = b2b_DECount == 0 ? "" : b2b_DECount.ToString();
                        b2bDE.JSONTaxableValue = b2b_DE_TaxableValue;
                        b2bDE.JSONIGST = b2b_DE_IGST;
                        b2bDE.JSONCGST = b2b_DE_CGST;
                        b2bDE.JSONSGST = b2b_DE_SGST;
                        b2bDE.JSONCess = b2b_DE_Cess;
                    }
                    #endregion
                }
            }

            string _b2clData = "{\"b2cl\":[{\"inv\":[{\"itms\":[{\"num\":1,\"itm_det\":{\"csamt\":0,\"rt\":18,\"txval\":260000,\"iamt\":46800}}],\"val\":306800,\"flag\":\"N\",\"idt\":\"01-05-2019\",\"inum\":\"FB2CL-19050001\",\"chksum\":\"dd83a8c29daa898f5b4d16831df50753795f6963dd8d98de3b25c31786f5ebce\"}],\"pos\":\"29\"}]}";
            // b2cl invoices are grouped one level deep like b2b but are not filtered, so every
            // invoice counts toward row 3.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_b2clData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.b2cl != null && gstr1SummaryData.b2cl.Count > 0)
                {
                    #region 
                    int b2cl_totalCount = 0;
                    decimal b2cl_Regular_TaxableValue = 0;
                    decimal b2cl_Regular_IGST = 0;
                    decimal b2cl_Regular_Cess = 0;
                    // Only taxable value, IGST and cess are summed, so row 3's CGST and SGST keep
                    // their incoming values. The data gives one invoice with taxable 260000 and
                    // IGST 46800.
                    List<List<B2CLInv>> b2clSalesInvoices = gstr1SummaryData.b2cl.Select(x => x.inv).ToList();
                    foreach (List<B2CLInv> invoice in b2clSalesInvoices)
                    {
                        // The count grows by the number of invoices in each group.
                        b2cl_totalCount = b2cl_totalCount + invoice.Count;
                        foreach (B2CLInv _invoice in invoice)
                        {
                            b2cl_Regular_TaxableValue = b2cl_Regular_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                            b2cl_Regular_IGST = b2cl_Regular_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                            b2cl_Regular_Cess = b2cl_Regular_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                        }
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 3).Count() > 0)
                    {
                        // A zero count again becomes an empty string.
                        GSTR1RecoSummary b2cl = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 3).ToList()[0];
                        b2cl.JSONTotalCount = b2cl_totalCount == 0 ? "" : b2cl_totalCount.ToString();
                        b2cl.JSONTaxableValue = b2cl_Regular_TaxableValue;
                        b2cl.JSONIGST = b2cl_Regular_IGST;
                        b2cl.JSONCess = b2cl_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _expData = "{\"exp\":[{\"inv\":[{\"itms\":[{\"csamt\":0,\"rt\":18,\"txval\":1000,\"iamt\":180},{\"csamt\":0,\"rt\":12,\"txval\":1000,\"iamt\":120}],\"val\":2300,\"flag\":\"N\",\"sbnum\":\"123\",\"idt\":\"01-05-2019\",\"sbdt\":\"16-04-2020\",\"inum\":\"FEXP-19050001\",\"chksum\":\"9e5bc343c811d73a022af922202e025ca5dbe96f8c89fe58ff13fd68b09b6204\",\"sbpcode\":\"INMAA6\"}],\"exp_typ\":\"WPAY\"},{\"inv\":[{\"itms\":[{\"csamt\":0,\"rt\":0,\"txval\":1000,\"iamt\":0}],\"val\":1000,\"flag\":\"N\",\"sbnum\":\"123\",\"idt\":\"01-05-2019\",\"sbdt\":\"16-04-2020\",\"inum\":\"FEXP-19050002\",\"chksum\":\"b4115c4010e21764b8326b96182946e7131f3241b180bf128d72661af34879a5\",\"sbpcode\":\"INMAA6\"}],\"exp_typ\":\"WOPAY\"}]}";
            // Both export groups are summed together regardless of exp_typ.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_expData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.exp != null && gstr1SummaryData.exp.Count > 0)
                {
                    #region 
                    int exp_totalCount = 0;
                    decimal exp_Regular_TaxableValue = 0;
                    decimal exp_Regular_IGST = 0;
                    decimal exp_Regular_Cess = 0;
                    // Export items carry their amounts directly, with no itm_det wrapper, so Sum
                    // reads the item fields.
                    List<List<ExpInv>> expSalesInvoices = gstr1SummaryData.exp.Select(x => x.inv).ToList();
                    foreach (List<ExpInv> invoice in expSalesInvoices)
                    {
                        // Traced on the data: the first group has one invoice with two items,
                        // taxable 1000 + 1000 and IGST 180 + 120. The second group has one invoice
                        // with taxable 1000 and IGST 0. This gives count 2, taxable 3000 and IGST
                        // 300.
                        exp_totalCount = exp_totalCount + invoice.Count;
                        foreach (ExpInv _invoice in invoice)
                        {
                            exp_Regular_TaxableValue = exp_Regular_TaxableValue + _invoice.itms.Sum(x => x.txval);
                            exp_Regular_IGST = exp_Regular_IGST + _invoice.itms.Sum(x => x.iamt);
                            exp_Regular_Cess = exp_Regular_Cess + _invoice.itms.Sum(x => x.csamt);
                        }
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 4).Count() > 0)
                    {
                        // Row 4 receives only count, taxable, IGST and cess; its CGST and SGST are
                        // left unchanged.
                        GSTR1RecoSummary exp = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 4).ToList()[0];
                        exp.JSONTotalCount = exp_totalCount == 0 ? "" : exp_totalCount.ToString();
                        exp.JSONTaxableValue = exp_Regular_TaxableValue;
                        exp.JSONIGST = exp_Regular_IGST;
                        exp.JSONCess = exp_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _b2csData = "{\"b2cs\":[{\"samt\":72,\"csamt\":0,\"rt\":18,\"flag\":\"N\",\"pos\":\"33\",\"txval\":800,\"typ\":\"OE\",\"camt\":72,\"chksum\":\"385ed237e1dcdaeb8a3161b3e826ec0288ae3ae237f13a5ed5875f6dfa75bbfb\",\"iamt\":0,\"sply_ty\":\"INTRA\"},{\"samt\":0,\"csamt\":0,\"rt\":18,\"flag\":\"N\",\"pos\":\"33\",\"txval\":1000,\"typ\":\"OE\",\"camt\":0,\"chksum\":\"385ed237e1dcdaeb8a3161b3e826ec0288ae3ae237f13a5ed5875f6dfa75bbfb\",\"iamt\":180,\"sply_ty\":\"INTRA\"}]}";
            // b2cs elements are already summary rows with amounts on the element itself, so there
            // is no invoice or item nesting.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_b2csData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.b2cs != null && gstr1SummaryData.b2cs.Count > 0)
                {
                    #region
                    int b2cs_totalCount = 0;
                    decimal b2cs_Regular_TaxableValue = 0;
                    decimal b2cs_Regular_IGST = 0;
                    decimal b2cs_Regular_CGST = 0;
                    decimal b2cs_Regular_SGST = 0;
                    decimal b2cs_Regular_Cess = 0;
                    List<B2CS_Outward> b2csData = gstr1SummaryData.b2cs.ToList();
                    if (b2csData != null && b2csData.Count > 0)
                    {
                        // The count is the number of rows. Traced on the data: two rows, taxable
                        // 800 + 1000 = 1800, IGST 180, CGST 72 and SGST 72.
                        b2cs_totalCount = b2cs_totalCount + b2csData.Count;
                        b2cs_Regular_TaxableValue = b2cs_Regular_TaxableValue + b2csData.Sum(x => x.txval);
                        b2cs_Regular_IGST = b2cs_Regular_IGST + b2csData.Sum(x => x.iamt);
                        b2cs_Regular_CGST = b2cs_Regular_CGST + b2csData.Sum(x => x.camt);
                        b2cs_Regular_SGST = b2cs_Regular_SGST + b2csData.Sum(x => x.samt);
                        b2cs_Regular_Cess = b2cs_Regular_Cess + b2csData.Sum(x => x.csamt);
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 7).Count() > 0)
                    {
                        // All five amounts and the count go to row 7.
                        GSTR1RecoSummary b2cs = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 7).ToList()[0];
                        b2cs.JSONTotalCount = b2cs_totalCount == 0 ? "" : b2cs_totalCount.ToString();
                        b2cs.JSONTaxableValue = b2cs_Regular_TaxableValue;
                        b2cs.JSONIGST = b2cs_Regular_IGST;
                        b2cs.JSONCGST = b2cs_Regular_CGST;
                        b2cs.JSONSGST = b2cs_Regular_SGST;
                        b2cs.JSONCess = b2cs_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _nilnilNonGstData = "{\"nil\":{\"inv\":[{\"expt_amt\":500,\"nil_amt\":500,\"ngsup_amt\":500,\"sply_ty\":\"INTRAB2B\"},{\"expt_amt\":500,\"nil_amt\":500,\"ngsup_amt\":500,\"sply_ty\":\"INTRAB2C\"},{\"expt_amt\":500,\"nil_amt\":500,\"ngsup_amt\":500,\"sply_ty\":\"INTRB2B\"},{\"expt_amt\":500,\"nil_amt\":500,\"ngsup_amt\":500,\"sply_ty\":\"INTRB2C\"}],\"flag\":\"N\",\"chksum\":\"d361289912035b66592ad5d40e1b86e937ce252263614a056aa08e305ae59bf7\"}}";
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_nilnilNonGstData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.nil != null)
                {
                    #region
                    decimal nilResult = 0;
                    // If inv is null or empty, nilResult stays 0 and row 8 still gets a zero
                    // taxable value.
                    List<NilSupply> nilnilNonGstData = gstr1SummaryData.nil.inv;
                    if (nilnilNonGstData != null && nilnilNonGstData.Count > 0)
                    {
                        // The nil, exempt and non-GST amounts are folded into one figure. Traced
                        // on the data: four rows of 500 each for all three kinds gives 4 × 1500 =
                        // 6000.
                        nilResult = nilResult + nilnilNonGstData.Sum(x => x.nil_amt);
                        nilResult = nilResult + nilnilNonGstData.Sum(x => x.expt_amt);
                        nilResult = nilResult + nilnilNonGstData.Sum(x => x.ngsup_amt);
                    }

                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 8).Count() > 0)
                    {
                        GSTR1RecoSummary nil = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 8).ToList()[0];
                        // The count is always blank for this row, and only the taxable column is
                        // written, so row 8's tax columns keep the caller's values.
                        nil.JSONTotalCount = "";
                        nil.JSONTaxableValue = nilResult;
                    }
                    #endregion
                }
            }


            string _cdnrData = "{\"cdnr\":[{\"cfs\":\"N\",\"nt\":[{\"itms\":[{\"num\":1,\"itm_det\":{\"samt\":28,\"csamt\":0,\"rt\":28,\"txval\":200,\"camt\":28,\"iamt\":0}}],\"val\":256,\"flag\":\"U\",\"updby\":\"S\",\"d_flag\":\"Y\",\"nt_num\":\"FCN-19050001\",\"cflag\":\"N\",\"nt_dt\":\"01-05-2019\",\"inv_typ\":\"R\",\"pos\":\"33\",\"ntty\":\"C\",\"rchrg\":\"N\",\"chksum\":\"b43543d5e218f27b2716a6018f892776b419aec0bd88993e252740e1d13a08f4\"},{\"itms\":[{\"num\":1,\"itm_det\":{\"samt\":12,\"csamt\":0,\"rt\":12,\"txval\":200,\"camt\":12,\"iamt\":0}}],\"val\":224,\"flag\":\"U\",\"updby\":\"S\",\"d_flag\":\"Y\",\"nt_num\":\"FCNUR-19050003\",\"cflag\":\"N\",\"nt_dt\":\"01-05-2019\",\"inv_typ\":\"R\",\"pos\":\"33\",\"ntty\":\"C\",\"rchrg\":\"N\",\"chksum\":\"f44466077e53fc7dfc025b821510705ff60b1509192525bc82d1dbf26257124a\"}],\"ctin\":\"33GSPTN0141G1ZL\"}]}";
            // cdnr nests its notes under nt instead of inv.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_cdnrData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.cdnr != null && gstr1SummaryData.cdnr.Count > 0)
                {
                    #region
                    int cdnr_totalCount = 0;
                    decimal cdnr_Regular_TaxableValue = 0;
                    decimal cdnr_Regular_IGST = 0;
                    decimal cdnr_Regular_CGST = 0;
                    decimal cdnr_Regular_SGST = 0;
                    decimal cdnr_Regular_Cess = 0;
                    List<List<CdnInv>> cdnrSalesInvoices = gstr1SummaryData.cdnr.Select(x => x.nt).ToList();
                    foreach (List<CdnInv> invoice in cdnrSalesInvoices)
                    {
                        // Every note is added with a positive sign whatever its ntty is; the
                        // subtraction happens later in the outward total. Traced on the data: two
                        // notes, taxable 200 + 200 = 400, CGST 28 + 12 = 40 and SGST 40.
                        cdnr_totalCount = cdnr_totalCount + invoice.Count;
                        foreach (CdnInv _invoice in invoice)
                        {
                            cdnr_Regular_TaxableValue = cdnr_Regular_TaxableValue + _invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                            cdnr_Regular_IGST = cdnr_Regular_IGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                            cdnr_Regular_CGST = cdnr_Regular_CGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.camt);
                            cdnr_Regular_SGST = cdnr_Regular_SGST + _invoice.itms.Select(x => x.itm_det).Sum(x => x.samt);
                            cdnr_Regular_Cess = cdnr_Regular_Cess + _invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                        }
                    }
                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15).Count() > 0)
                    {
                        // Row 15 gets all five amounts, and the outward total deducts it.
                        GSTR1RecoSummary cdnr = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15).ToList()[0];
                        cdnr.JSONTotalCount = cdnr_totalCount == 0 ? "" : cdnr_totalCount.ToString();
                        cdnr.JSONTaxableValue = cdnr_Regular_TaxableValue;
                        cdnr.JSONIGST = cdnr_Regular_IGST;
                        cdnr.JSONCGST = cdnr_Regular_CGST;
                        cdnr.JSONSGST = cdnr_Regular_SGST;
                        cdnr.JSONCess = cdnr_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _cdnurData = "{\"cdnur\":[{\"itms\":[{\"num\":1,\"itm_det\":{\"csamt\":0,\"rt\":18,\"txval\":200,\"iamt\":36}}],\"val\":236,\"flag\":\"N\",\"pos\":\"29\",\"d_flag\":\"Y\",\"ntty\":\"C\",\"nt_num\":\"FCNUR-19050001\",\"typ\":\"B2CL\",\"nt_dt\":\"01-05-2019\",\"chksum\":\"ceb748c5620683298a8970b480aec40be7c1ef3bb20f6e793d52926840b85bca\"}]}";
            // cdnur is a flat list of notes, each with items. Like b2cl, only taxable, IGST and
            // cess are summed.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_cdnurData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.cdnur != null && gstr1SummaryData.cdnur.Count > 0)
                {
                    #region
                    int cdnur_totalCount = 0;
                    decimal cdnur_Regular_TaxableValue = 0;
                    decimal cdnur_Regular_IGST = 0;
                    decimal cdnur_Regular_Cess = 0;
                    List<CDNUR_Outward> CDNURData = gstr1SummaryData.cdnur.ToList();
                    if (CDNURData != null && CDNURData.Count > 0)
                    {
                        // The count is the number of notes. The data gives one note with taxable
                        // 200 and IGST 36.
                        cdnur_totalCount = cdnur_totalCount + CDNURData.Count;
                        foreach (CDNUR_Outward invoice in CDNURData)
                        {
                            cdnur_Regular_TaxableValue = cdnur_Regular_TaxableValue + invoice.itms.Select(x => x.itm_det).Sum(x => x.txval);
                            cdnur_Regular_IGST = cdnur_Regular_IGST + invoice.itms.Select(x => x.itm_det).Sum(x => x.iamt);
                            cdnur_Regular_Cess = cdnur_Regular_Cess + invoice.itms.Select(x => x.itm_det).Sum(x => x.csamt);
                        }
                    }
                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 16).Count() > 0)
                    {
                        // Row 16's CGST and SGST are not written here; the outward total deducts
                        // whatever values they hold.
                        GSTR1RecoSummary cdnur = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 16).ToList()[0];
                        cdnur.JSONTotalCount = cdnur_totalCount == 0 ? "" : cdnur_totalCount.ToString();
                        cdnur.JSONTaxableValue = cdnur_Regular_TaxableValue;
                        cdnur.JSONIGST = cdnur_Regular_IGST;
                        cdnur.JSONCess = cdnur_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _advanceData = "{\"at\":[{\"itms\":[{\"samt\":0,\"csamt\":0,\"rt\":18,\"camt\":0,\"iamt\":180,\"ad_amt\":1000},{\"samt\":0,\"csamt\":0,\"rt\":5,\"camt\":0,\"iamt\":50,\"ad_amt\":1000}],\"flag\":\"N\",\"pos\":\"27\",\"chksum\":\"b73a43b34b7f4ebbc5796151e92123e3b178687c7b788d072274285d21927caa\",\"sply_ty\":\"INTER\"},{\"itms\":[{\"samt\":60,\"csamt\":0,\"rt\":12,\"camt\":60,\"iamt\":0,\"ad_amt\":1000}],\"flag\":\"N\",\"pos\":\"33\",\"chksum\":\"fe0f74c116f79d352f133d5e6a72d48249a1509e776a09a25074f1ad34afcb18\",\"sply_ty\":\"INTRA\"}]}";
            // Advance rows carry no txval, so ad_amt is summed as the taxable value.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_advanceData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.at != null && gstr1SummaryData.at.Count > 0)
                {
                    #region
                    int at_totalCount = 0;
                    decimal at_Regular_TaxableValue = 0;
                    decimal at_Regular_IGST = 0;
                    decimal at_Regular_CGST = 0;
                    decimal at_Regular_SGST = 0;
                    decimal at_Regular_Cess = 0;
                    List<AT_Outward> atData = gstr1SummaryData.at.ToList();
                    if (atData != null && atData.Count > 0)
                    {
                        // The count is rows, not items. Traced on the data: the first row's items
                        // give ad_amt 1000 + 1000 and IGST 180 + 50. The second row gives ad_amt
                        // 1000, CGST 60 and SGST 60. The result is count 2, taxable 3000, IGST
                        // 230, CGST 60 and SGST 60.
                        at_totalCount = at_totalCount + atData.Count;
                        foreach (AT_Outward invoice in atData)
                        {
                            at_Regular_TaxableValue = at_Regular_TaxableValue + invoice.itms.Sum(x => x.ad_amt);
                            at_Regular_IGST = at_Regular_IGST + invoice.itms.Sum(x => x.iamt);
                            at_Regular_CGST = at_Regular_CGST + invoice.itms.Sum(x => x.camt);
                            at_Regular_SGST = at_Regular_SGST + invoice.itms.Sum(x => x.samt);
                            at_Regular_Cess = at_Regular_Cess + invoice.itms.Sum(x => x.csamt);
                        }
                    }
                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 20).Count() > 0)
                    {
                        // Row 20 is added into the outward total.
                        GSTR1RecoSummary at = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 20).ToList()[0];
                        at.JSONTotalCount = at_totalCount == 0 ? "" : at_totalCount.ToString();
                        at.JSONTaxableValue = at_Regular_TaxableValue;
                        at.JSONIGST = at_Regular_IGST;
                        at.JSONCGST = at_Regular_CGST;
                        at.JSONSGST = at_Regular_SGST;
                        at.JSONCess = at_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _txpdData = "";
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_txpdData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.txpd != null && gstr1SummaryData.txpd.Count > 0)
                {
                    #region
                    int txpd_totalCount = 0;
                    decimal txpd_Regular_TaxableValue = 0;
                    decimal txpd_Regular_IGST = 0;
                    decimal txpd_Regular_CGST = 0;
                    decimal txpd_Regular_SGST = 0;
                    decimal txpd_Regular_Cess = 0;
                    // txpd rows are summed the same way as advances, with ad_amt as the taxable
                    // value, and go to row 21, which the outward total deducts.
                    List<TaxPaidData_Outward> txpdData = gstr1SummaryData.txpd.ToList();
                    if (txpdData != null && txpdData.Count > 0)
                    {
                        txpd_totalCount = txpd_totalCount + txpdData.Count;
                        foreach (TaxPaidData_Outward invoice in txpdData)
                        {
                            txpd_Regular_TaxableValue = txpd_Regular_TaxableValue + invoice.itms.Sum(x => x.ad_amt);
                            txpd_Regular_IGST = txpd_Regular_IGST + invoice.itms.Sum(x => x.iamt);
                            txpd_Regular_CGST = txpd_Regular_CGST + invoice.itms.Sum(x => x.camt);
                            txpd_Regular_SGST = txpd_Regular_SGST + invoice.itms.Sum(x => x.samt);
                            txpd_Regular_Cess = txpd_Regular_Cess + invoice.itms.Sum(x => x.csamt);
                        }
                    }
                    if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 21).Count() > 0)
                    {
                        GSTR1RecoSummary txpd = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 21).ToList()[0];
                        txpd.JSONTotalCount = txpd_totalCount == 0 ? "" : txpd_totalCount.ToString();
                        txpd.JSONTaxableValue = txpd_Regular_TaxableValue;
                        txpd.JSONIGST = txpd_Regular_IGST;
                        txpd.JSONCGST = txpd_Regular_CGST;
                        txpd.JSONSGST = txpd_Regular_SGST;
                        txpd.JSONCess = txpd_Regular_Cess;
                    }
                    #endregion
                }
            }

            string _hsnData = "{\"hsn\":{\"flag\":\"N\",\"chksum\":\"330dffc9799aaa9672f3fb8f8e6b4ec5087099508261bf460588ec005dcda2e1\",\"data\":[{\"num\":1,\"hsn_sc\":\"851812\",\"uqc\":\"PCS\",\"qty\":417.0,\"val\":313188.0,\"txval\":265600.0,\"iamt\":47100.0,\"camt\":244.0,\"samt\":244.0,\"csamt\":0.0},{\"num\":2,\"hsn_sc\":\"010178\",\"uqc\":\"PCS\",\"qty\":400.0,\"val\":2000.0,\"txval\":2000.0,\"iamt\":0.0,\"camt\":0.0,\"samt\":0.0,\"csamt\":0.0},{\"num\":3,\"hsn_sc\":\"010389\",\"uqc\":\"PCS\",\"qty\":400.0,\"val\":2000.0,\"txval\":2000.0,\"iamt\":0.0,\"camt\":0.0,\"samt\":0.0,\"csamt\":0.0},{\"num\":4,\"hsn_sc\":\"010256\",\"uqc\":\"PCS\",\"qty\":400.0,\"val\":2000.0,\"txval\":2000.0,\"iamt\":0.0,\"camt\":0.0,\"samt\":0.0,\"csamt\":0.0}]}}";
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_hsnData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.hsn != null)
                {
                    // hsn is an object wrapping a data list, so both levels are null-checked
                    // before any sum runs.
                    if (gstr1SummaryData.hsn.data != null && gstr1SummaryData.hsn.data.Count > 0)
                    {
                        #region
                        int hsn_totalCount = 0;
                        decimal hsn_Regular_TaxableValue = 0;
                        decimal hsn_Regular_IGST = 0;
                        decimal hsn_Regular_CGST = 0;
                        decimal hsn_Regular_SGST = 0;
                        decimal hsn_Regular_Cess = 0;
                        List<HSNdetails> hsndData = gstr1SummaryData.hsn.data.ToList();
                        if (hsndData != null && hsndData.Count > 0)
                        {
                            // Each data entry counts once; qty and val are not summed. Traced on
                            // the data: taxable 265600 + 3 × 2000 = 271600, IGST 47100, CGST 244
                            // and SGST 244.
                            hsn_totalCount = hsn_totalCount + hsndData.Count;
                            hsn_Regular_TaxableValue = hsn_Regular_TaxableValue + hsndData.Sum(x => x.txval);
                            hsn_Regular_IGST = hsn_Regular_IGST + hsndData.Sum(x => x.iamt);
                            hsn_Regular_CGST = hsn_Regular_CGST + hsndData.Sum(x => x.camt);
                            hsn_Regular_SGST = hsn_Regular_SGST + hsndData.Sum(x => x.samt);
                            hsn_Regular_Cess = hsn_Regular_Cess + hsndData.Sum(x => x.csamt);
                        }
                        if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 25).Count() > 0)
                        {
                            // Row 25 is written but is not part of the outward total below.
                            GSTR1RecoSummary hsn = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 25).ToList()[0];
                            hsn.JSONTotalCount = hsn_totalCount == 0 ? "" : hsn_totalCount.ToString();
                            hsn.JSONTaxableValue = hsn_Regular_TaxableValue;
                            hsn.JSONIGST = hsn_Regular_IGST;
                            hsn.JSONCGST = hsn_Regular_CGST;
                            hsn.JSONSGST = hsn_Regular_SGST;
                            hsn.JSONCess = hsn_Regular_Cess;
                        }
                        #endregion
                    }
                }
            }

            // Each outward column is the sum over rows 1, 3, 4, 5, 6, 7, 8 and 20, minus the sum
            // over rows 15, 16 and 21. The values are read back from the list, so rows skipped
            // above contribute the caller's values, and absent ids contribute 0.
            decimal outwardtotal_TaxableValue = 0;
            decimal outwardtotal_IGST = 0;
            decimal outwardtotal_CGST = 0;
            decimal outwardtotal_SGST = 0;
            decimal outwardtotal_Cess = 0;

            // Traced taxable: 2000 + 260000 + 3000 + 0 + 1000 + 1800 + 6000 + 3000 = 276800.
            // Subtracting 400 for row 15 and 200 for row 16 gives 276200, before row 21's value is
            // taken off.
            outwardtotal_TaxableValue = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1 || x.iId == 3 || x.iId == 4 || x.iId == 5 || x.iId == 6
                                      || x.iId == 7 || x.iId == 8 || x.iId == 20).Sum(x => x.JSONTaxableValue) - lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15 || x.iId == 16 || x.iId == 21).Sum(x => x.JSONTaxableValue);

            // Traced IGST: 120 + 46800 + 300 + 0 + 0 + 180 + 230 = 47630, less 36 for row 16 =
            // 47594. Row 8's existing IGST is then added and rows 15 and 21 are subtracted.
            outwardtotal_IGST = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1 || x.iId == 3 || x.iId == 4 || x.iId == 5 || x.iId == 6
                                      || x.iId == 7 || x.iId == 8 || x.iId == 20).Sum(x => x.JSONIGST) - lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15 || x.iId == 16 || x.iId == 21).Sum(x => x.JSONIGST);

            // Rows 3, 4 and 16 were never given CGST or SGST above, so their incoming values flow
            // into these two columns.
            outwardtotal_CGST = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1 || x.iId == 3 || x.iId == 4 || x.iId == 5 || x.iId == 6
                                   || x.iId == 7 || x.iId == 8 || x.iId == 20).Sum(x => x.JSONCGST) - lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15 || x.iId == 16 || x.iId == 21).Sum(x => x.JSONCGST);

            outwardtotal_SGST = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1 || x.iId == 3 || x.iId == 4 || x.iId == 5 || x.iId == 6
                                 || x.iId == 7 || x.iId == 8 || x.iId == 20).Sum(x => x.JSONSGST) - lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15 || x.iId == 16 || x.iId == 21).Sum(x => x.JSONSGST);

            outwardtotal_Cess = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 1 || x.iId == 3 || x.iId == 4 || x.iId == 5 || x.iId == 6
                               || x.iId == 7 || x.iId == 8 || x.iId == 20).Sum(x => x.JSONCess) - lstGSTR1RecoDefaultSummary.Where(x => x.iId == 15 || x.iId == 16 || x.iId == 21).Sum(x => x.JSONCess);

            if (lstGSTR1RecoDefaultSummary.Where(x => x.iId == 24).Count() > 0)
            {
                // Only the first row with iId 24 is updated, and its count is always left blank.
                GSTR1RecoSummary outwardtotal = lstGSTR1RecoDefaultSummary.Where(x => x.iId == 24).ToList()[0];
                outwardtotal.JSONTotalCount = "";
                outwardtotal.JSONTaxableValue = outwardtotal_TaxableValue;
                outwardtotal.JSONIGST = outwardtotal_IGST;
                outwardtotal.JSONCGST = outwardtotal_CGST;
                outwardtotal.JSONSGST = outwardtotal_SGST;
                outwardtotal.JSONCess = outwardtotal_Cess;
            }

            string _doc_issueData = "{\"doc_issue\":{\"flag\":\"N\",\"doc_det\":[{\"docs\":[{\"cancel\":0,\"num\":1,\"totnum\":4,\"from\":\"FB2B-19050001\",\"to\":\"FB2B-19050004\",\"net_issue\":4},{\"cancel\":0,\"num\":2,\"totnum\":1,\"from\":\"FDE-19050001\",\"to\":\"FDE-19050001\",\"net_issue\":1},{\"cancel\":0,\"num\":3,\"totnum\":2,\"from\":\"FEXP-19050001\",\"to\":\"FEXP-19050002\",\"net_issue\":2},{\"cancel\":0,\"num\":4,\"totnum\":2,\"from\":\"FSEZ-19050001\",\"to\":\"FSEZ-19050002\",\"net_issue\":2},{\"cancel\":0,\"num\":5,\"totnum\":2,\"from\":\"FB2C-19050001\",\"to\":\"FB2C-19050002\",\"net_issue\":2},{\"cancel\":0,\"num\":6,\"totnum\":2,\"from\":\"FB2CL-19050001\",\"to\":\"FB2CL-19050002\",\"net_issue\":2}],\"doc_num\":1},{\"docs\":[{\"cancel\":0,\"num\":1,\"totnum\":2,\"from\":\"FCN-19050001\",\"to\":\"FCN-19050002\",\"net_issue\":2},{\"cancel\":0,\"num\":2,\"totnum\":3,\"from\":\"FCNUR-19050001\",\"to\":\"FCNUR-19050003\",\"net_issue\":3}],\"doc_num\":5},{\"docs\":[{\"cancel\":0,\"num\":1,\"totnum\":2,\"from\":\"FADV-19050001\",\"to\":\"FADV-19050002\",\"net_issue\":2}],\"doc_num\":6}],\"chksum\":\"1678d83f921434b604f6b39bf010ce19c7f820992452dd2b83d38fd8a6c6a1a9\"}}";
            // Document-issue data is read after the outward total, so it has no effect on row 24.
            gstr1SummaryData = new JavaScriptSerializer().Deserialize<GSTR1RecoData>(_doc_issueData);
            if (gstr1SummaryData != null)
            {
                if (gstr1SummaryData.doc_issue != null)
                {
                    if (gstr1SummaryData.doc_issue.doc_det != null && gstr1SummaryData.doc_issue.doc_det.Count > 0)
                    {
                        #region
                        int doc_issue_totalCount = 0;
                        List<Doc_Details> doc_issue_Data = gstr1SummaryData.doc_issue.doc_det.ToList();
                        foreach (Doc_Details invoice in doc_issue_Data)
                        {
                            // net_issue is summed over every docs entry in every doc_det group.
                            // Traced on the data: 4 + 1 + 2 + 2 + 2 + 2 = 13, then 2 + 3 = 5, then
                            // 2, for a total of 20.
                            doc_issue_totalCount = doc_issue_totalCount + invoice.docs.Sum(x => x.net_issue);
                        }
                        #endregion
                    }
                }
            }

            // This is the caller's own list, so the caller already sees every change even without
            // using the return value.
            return lstGSTR1RecoDefaultSummary;
        }

    }
}
