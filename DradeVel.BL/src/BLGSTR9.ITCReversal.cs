/*
 * Builds the capital-goods input-tax-credit reversal table as a list of GST3BITC rows, one row per
 * line of a fixed worksheet. Capital-goods purchase invoices are filtered and totalled per tax
 * head (IGST, CGST, SGST). Each total is then adjusted by adding the filtered lstTotalCNInward
 * notes and subtracting the filtered lstTotalDNInward notes, and this add-then-subtract pattern
 * repeats for each purchase type. Later rows are derived from earlier ones by looking them up
 * through their Reference string, so the order rows are added in matters: T before C1, Tr before
 * Te, E and F before Te, and Te and G before H. Outward invoices supply the turnover figures that
 * scale the common credit.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLGSTR9
    {
        /// <summary>
        /// Returns 17 rows in fixed order: T, an Ineligible heading, T1, T2, C1, an Eligible
        /// heading, T4, Ce, Tc, an ITC Reversal heading, Tm, Tr, E, F, Te, G and H. A null in any
        /// list the method reads raises an exception, which the catch turns into a logged message
        /// and a null return. Callers therefore need to check for null rather than only for an
        /// empty list.
        /// </summary>
        public List<GST3BITC> GetITCReversedData(List<B2BIMPRCMInvoices> lstB2BIMPInvoices, List<B2BIMPRCMInvoices> lstBankTypeB2BValid, List<B2BB2CEXPInvoices> lstOutwardInvoices, List<B2BB2CEXPInvoices> lstOutwardExemptedInvoices, List<CDNRCDNURInvoices> lstTotalDNInward, List<CDNRCDNURInvoices> lstTotalCNInward, ref string sErrorMsg)
        {
            try
            {
                List<B2BIMPRCMInvoices> lstRevITCB2B = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstB2BIMPRCMCapgoodsValid = new List<B2BIMPRCMInvoices>();
                if (lstB2BIMPInvoices.Count > 0)
                {
                    // Keeps goods purchases classed as capital goods, excluding those marked
                    // "Ineligible Credit Section 17(5)". Every bucket total below comes from this
                    // subset, so a row whose TypeofPurchase matches none of the bucket strings
                    // counts toward T but toward no bucket, and ends up inside C1.
                    lstB2BIMPRCMCapgoodsValid = lstB2BIMPInvoices.Where(x => x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                }
                List<GST3BITC> ITCReversed = new List<GST3BITC>();
                List<GST3BITC> lstITCReversedTotal = new List<GST3BITC>();

                // Applies the same capital-goods filter to note entries and also restricts
                // BusinessType to B2B or IMP; entries from lstTotalCNInward are added to each
                // total below.
                List<CDNRCDNURInvoices> dnInward = lstTotalCNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP")
                        && x.ProdType == "Goods" && x.ProdCategory == "Capital Goods"  && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                // Entries from lstTotalDNInward pass the same filter and are subtracted from each
                // total, so a note with IGST 500 here lowers every matching bucket's IGST by 500.
                List<CDNRCDNURInvoices> cnForward = lstTotalDNInward.Where(x => (x.BusinessType == "B2B" || x.BusinessType == "IMP")
                         && x.ProdType == "Goods" && x.ProdCategory == "Capital Goods" && x.TypeofPurchase != "Ineligible Credit Section 17(5)").ToList();
                // Running per-head totals, reset to zero before each bucket so one bucket's
                // figures never carry into the next.
                double IGSTAmount = 0;
                double CGSTAmount = 0;
                double SGSTAmount = 0;
                // Row T starts from the full capital-goods invoice tax, before any split by
                // purchase type.
                if (lstB2BIMPRCMCapgoodsValid.Count > 0)
                {
                    IGSTAmount = lstB2BIMPRCMCapgoodsValid.Sum(x => x.IGSTAmount);
                    CGSTAmount = lstB2BIMPRCMCapgoodsValid.Sum(x => x.CGSTAmount);
                    SGSTAmount = lstB2BIMPRCMCapgoodsValid.Sum(x => x.SGSTAmount);
                }
                if (dnInward.Count > 0)
                {
                    IGSTAmount = IGSTAmount + dnInward.Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount + dnInward.Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount + dnInward.Sum(x => x.SGST);
                }
                if (cnForward.Count > 0)
                {
                    IGSTAmount = IGSTAmount - cnForward.Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount - cnForward.Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount - cnForward.Sum(x => x.SGST);
                }
                // Example: invoices IGST 10000, added notes 1000 and subtracted notes 500 give T
                // IGST 10500. These IGST, CGST and SGST values are read back at the C1 step
                // through Reference "T".
                ITCReversed.Add(new GST3BITC() { Particulars = "Total input tax on capital goods for the tax period", Reference = "T", TaxableValue = 0, IGST = IGSTAmount, CGST = CGSTAmount, SGST = SGSTAmount, iType = 1 });
                

                #region Condition 1a
                // Heading row with all amounts zero; its empty Reference keeps it out of every
                // later Reference lookup.
                ITCReversed.Add(new GST3BITC() { Particulars = "Ineligible credit", Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                IGSTAmount = 0; CGSTAmount = 0; SGSTAmount = 0;
                if (lstB2BIMPRCMCapgoodsValid.Count > 0)
                {
                    // T1 bucket: only a TypeofPurchase exactly equal to "Non Business(T1)" counts,
                    // and the string comparison is case- and space-sensitive.
                    IGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGSTAmount);
                    CGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGSTAmount);
                    SGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGSTAmount);
                }
                if (dnInward.Count > 0)
                {
                    IGSTAmount = IGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                if (cnForward.Count > 0)
                {
                    IGSTAmount = IGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Non Business(T1)").Sum(x => x.SGST);
                }
                ITCReversed.Add(new GST3BITC() { Particulars = "Input tax used exclusively for effecting Non-Business supplies", Reference = "T1", TaxableValue = 0, IGST = IGSTAmount, CGST = CGSTAmount, SGST = SGSTAmount, iType = 1 });

                // T2 bucket repeats the T1 steps for "Exempt Supply(T2)".
                IGSTAmount = 0; CGSTAmount = 0; SGSTAmount = 0;
                if (lstB2BIMPRCMCapgoodsValid.Count > 0)
                {
                    IGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGSTAmount);
                    CGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGSTAmount);
                    SGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGSTAmount);
                }
                if (dnInward.Count > 0)
                {
                    IGSTAmount = IGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                if (cnForward.Count > 0)
                {
                    IGSTAmount = IGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Exempt Supply(T2)").Sum(x => x.SGST);
                }
                ITCReversed.Add(new GST3BITC() { Particulars = "Input tax used exclusively for effecting exempt supplies", Reference = "T2", TaxableValue = 0, IGST = IGSTAmount, CGST = CGSTAmount, SGST = SGSTAmount, iType = 1 });

                if (ITCReversed.Count > 0)
                {
                    // C1 is derived from rows already in the list rather than from the local
                    // variables, because those have been overwritten by each bucket. Example: T
                    // IGST 10500, T1 1500 and T2 2000 give C1 IGST 9000.
                    double ftIGST = ITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.IGST);
                    double gtCGST = ITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.CGST);
                    double ifrSGST = ITCReversed.Where(x => x.Reference == "T1" || x.Reference == "T2").Sum(x => x.SGST);
                    ITCReversed.Add(new GST3BITC() { Particulars = "ITC credited to electronic credit ledger", Reference = "C1=T-(T1+T2)", TaxableValue = 0, IGST = ITCReversed.Where(x => x.Reference == "T").Sum(x => x.IGST) - ftIGST, CGST = ITCReversed.Where(x => x.Reference == "T").Sum(x => x.CGST) - gtCGST, SGST = ITCReversed.Where(x => x.Reference == "T").Sum(x => x.SGST) - ifrSGST, iType = 1 });
                }
                else
                {
                    ITCReversed.Add(new GST3BITC() { Particulars = "ITC credited to electronic credit ledger", Reference = "C1=T-(T1+T2)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                // Second heading row, also zero-valued with an empty Reference.
                ITCReversed.Add(new GST3BITC() { Particulars = "Eligible credit", Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });

                // T4 bucket for "Taxable Supply(T4)"; it is reported but feeds no later formula in
                // this method.
                IGSTAmount = 0; CGSTAmount = 0; SGSTAmount = 0;
                if (lstB2BIMPRCMCapgoodsValid.Count > 0)
                {
                    IGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGSTAmount);
                    CGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGSTAmount);
                    SGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGSTAmount);
                }
                if (dnInward.Count > 0)
                {
                    IGSTAmount = IGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount + dnInward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                if (cnForward.Count > 0)
                {
                    IGSTAmount = IGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount - cnForward.Where(x => x.TypeofPurchase == "Taxable Supply(T4)").Sum(x => x.SGST);
                }
                ITCReversed.Add(new GST3BITC() { Particulars = "ITC used exclusively for taxable supplies", Reference = "T4", TaxableValue = 0, IGST = IGSTAmount, CGST = CGSTAmount, SGST = SGSTAmount, iType = 1 });

                // The Ce bucket for "CC Exempt Supply" is the only common credit gathered, so Tc
                // is written with the same values as Ce.
                IGSTAmount = 0; CGSTAmount = 0; SGSTAmount = 0;
                if (lstB2BIMPRCMCapgoodsValid.Count > 0)
                {
                    IGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGSTAmount);
                    CGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGSTAmount);
                    SGSTAmount = lstB2BIMPRCMCapgoodsValid.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGSTAmount);
                }
                if (dnInward.Count > 0)
                {
                    IGSTAmount = IGSTAmount + dnInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount + dnInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount + dnInward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                if (cnForward.Count > 0)
                {
                    IGSTAmount = IGSTAmount - cnForward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.IGST);
                    CGSTAmount = CGSTAmount - cnForward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.CGST);
                    SGSTAmount = SGSTAmount - cnForward.Where(x => x.TypeofPurchase == "CC Exempt Supply").Sum(x => x.SGST);
                }
                // Ce values are kept so that the Tc, Tm and Tr rows below reuse them.
                double ECGSTAmount = IGSTAmount;
                double ECAmount = CGSTAmount;
                double ESGSTAmount = SGSTAmount;
                ITCReversed.Add(new GST3BITC() { Particulars = "Common credit - Exempt Supplies", Reference = "Ce", TaxableValue = 0, IGST = ECGSTAmount, CGST = ECAmount, SGST = ESGSTAmount, iType = 1 });
                ITCReversed.Add(new GST3BITC() { Particulars = "Total Common credit", Reference = "Tc=Ce", TaxableValue = 0, IGST = ECGSTAmount, CGST = ECAmount, SGST = ESGSTAmount, iType = 1 });
                ITCReversed.Add(new GST3BITC() { Particulars = "ITC Reversal", Reference = "", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                // Tm spreads the common credit over 60 parts; example: Tc IGST 6000 gives Tm IGST
                // 100. Tr is written with the same figures, since its aggregate is taken over this
                // single total.
                ITCReversed.Add(new GST3BITC() { Particulars = "Amount of ITC attributable to a particular tax period per asset is Tm", Reference = "Tm=Tc/60", TaxableValue = 0, IGST = ECGSTAmount / 60, CGST = ECAmount / 60, SGST = ESGSTAmount / 60, iType = 1 });
                ITCReversed.Add(new GST3BITC() { Particulars = "Aggregate of Tm of all Capital goods", Reference = "Tr", TaxableValue = 0, IGST = ECGSTAmount / 60, CGST = ECAmount / 60, SGST = ESGSTAmount / 60, iType = 1 });

                // E holds exempt outward turnover in TaxableValue, and is 0 when there are no
                // exempt invoices.
                if (lstOutwardExemptedInvoices.Count > 0)
                {
                    ITCReversed.Add(new GST3BITC() { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue), IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                else
                {
                    ITCReversed.Add(new GST3BITC() { Particulars = "Turnover of exempt supplies for the  month", Reference = "E", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                if (lstOutwardInvoices.Count > 0)
                {
                    double localTotalExp = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        localTotalExp = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    // F adds the taxable value, the three tax heads and the cess of every outward
                    // invoice. Example: taxable 100000, IGST 18000, no other tax and exempt 20000
                    // give F 138000.
                    double totalOF= lstOutwardInvoices.Sum(x => x.TaxableValue) + lstOutwardInvoices.Sum(x => x.IGSTAmount) + lstOutwardInvoices.Sum(x => x.CGSTAmount) + lstOutwardInvoices.Sum(x => x.SGSTAmount) + lstOutwardInvoices.Sum(x => x.Cess);
                    // Exempt turnover is added on top, so F is never less than E when all values
                    // are non-negative.
                    ITCReversed.Add(new GST3BITC() { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = totalOF + localTotalExp, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                else
                {
                    // Without outward invoices, F falls back to the exempt turnover alone, which
                    // makes E/F equal 1 whenever that turnover is positive.
                    double exemptedInvoices = 0;
                    if (lstOutwardExemptedInvoices.Count > 0)
                    {
                        exemptedInvoices = lstOutwardExemptedInvoices.Sum(x => x.TaxableValue);
                    }
                    ITCReversed.Add(new GST3BITC() { Particulars = "Total turnover of the respective GSTIN  for the month", Reference = "F", TaxableValue = exemptedInvoices, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                if(ITCReversed.Count>0)
                {
                    // E, F and the three Tr heads are read back by Reference; each of these
                    // references occurs once, so Sum returns that single row's value.
                    double localIFRTe = ITCReversed.Where(x => x.Reference == "E").Sum(x => x.TaxableValue);
                    double localIFRTa = ITCReversed.Where(x => x.Reference == "F").Sum(x => x.TaxableValue);
                    double localIFRTab = ITCReversed.Where(x => x.Reference == "Tr").Sum(x => x.IGST);
                    double localIFRTac = ITCReversed.Where(x => x.Reference == "Tr").Sum(x => x.CGST);
                    double localIFRTad = ITCReversed.Where(x => x.Reference == "Tr").Sum(x => x.SGST);
                    // Guards the E/F division: when F is 0 or negative, Te and G are written as
                    // zero instead of producing infinity or NaN.
                    if (localIFRTa > 0)
                    {
                        // Te scales Tr by the exempt share of turnover; example: E 20000, F 100000
                        // and Tr IGST 100 give Te IGST 20.
                        ITCReversed.Add(new GST3BITC() { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = (localIFRTe / localIFRTa) * localIFRTab, CGST = (localIFRTe / localIFRTa) * localIFRTac, SGST = (localIFRTe / localIFRTa) * localIFRTad, iType = 1 });
                        // G is 24 percent of Te, so Te IGST 20 gives G IGST 4.8.
                        ITCReversed.Add(new GST3BITC() { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = ((localIFRTe / localIFRTa) * localIFRTab) * 24 / 100, CGST = ((localIFRTe / localIFRTa) * localIFRTac) * 24 / 100, SGST = ((localIFRTe / localIFRTa) * localIFRTad) * 24 / 100, iType = 1 });
                    }
                    else
                    {
                        ITCReversed.Add(new GST3BITC() { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                        ITCReversed.Add(new GST3BITC() { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                    }
                }
                else
                {
                    ITCReversed.Add(new GST3BITC() { Particulars = "Credit attributable to exempt supplies", Reference = "Te=E/F*Tr", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                    ITCReversed.Add(new GST3BITC() { Particulars = "Intrest Calculated on Te", Reference = "G(24%)", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }
                if (ITCReversed.Count > 0)
                {
                    // For each head, H adds Te to one twelfth of G; with Te 20 and G 4.8 the IGST
                    // is 20 + 0.4 = 20.4. Division binds before addition, so only G is divided.
                    double localTetota = ITCReversed.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.IGST) + ITCReversed.Where(x => x.Reference == "G(24%)").Sum(x => x.IGST) / 12;
                    double localTotalSGST2 = ITCReversed.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.CGST) + ITCReversed.Where(x => x.Reference == "G(24%)").Sum(x => x.CGST) / 12;
                    double localTotalSGST3 = ITCReversed.Where(x => x.Reference == "Te=E/F*Tr").Sum(x => x.SGST) + ITCReversed.Where(x => x.Reference == "G(24%)").Sum(x => x.SGST) / 12;
                    ITCReversed.Add(new GST3BITC() { Particulars = "Total credit which has to be reversed", Reference = "H=Te*G/12", TaxableValue = 0, IGST = localTetota, CGST = localTotalSGST2, SGST = localTotalSGST3, iType = 1 });
                }
                else
                {
                    ITCReversed.Add(new GST3BITC() { Particulars = "Total credit which has to be reversed", Reference = "H=Te*G/12", TaxableValue = 0, IGST = 0, CGST = 0, SGST = 0, iType = 1 });
                }


                if (ITCReversed.Count > 0)
                {
                    // Rows are copied into the result list in the order they were added, and that
                    // order is the worksheet order callers receive.
                    lstITCReversedTotal.AddRange(ITCReversed);
                }
                return lstITCReversedTotal;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is reduced to its message, prefixed with the current time and the
                // method name, and passed to FConvert.LogFile. The method then returns null rather
                // than a partial table.
                FConvert.LogFile("VelvoVan.log", DateTime.Now.ToString() + " BLGSTR9 GetITCReversedData : " + ex.Message.ToString());
                return null;
            }
        }
    }
}
