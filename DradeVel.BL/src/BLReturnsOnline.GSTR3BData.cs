/*
 * Builds a period's GSTR-3B return in two stages. GetDradeVelR3BData walks the company's 3B
 * section mappings and gives each section its own copy of the caller's filter. It sends each
 * section to one of five queries by its name (notes, advances received, advance adjustments,
 * purchases or sales) and gathers the rows in five lists. GetR3BSections turns those lists into
 * display tables 3.1, 3.1.1, 3.2, 4, 5 and 6.1 and into the return's schema model, reading the
 * tables back by fixed position. OutwardRow, AddTaxes, ITCRow and SumRow do the summing, and
 * GetR3BPaymentofTax sets the net ITC off against the outward tax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using G3B = TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-3B return of a period (032's GSTController.ReturnsGSTR3BData, 016's GSTR3BW.FillGSTR3BData):
    /// the 3B voucher sections' rows read as BLReturnsOnlineDB's R3B queries give them, then the
    /// return's tables computed from the rows (GetR3BSections).
    /// </summary>
    public partial class BLReturnsOnline
    {
        /// <summary>
        /// Returns null with sError set when a lookup query gives null or an exception is thrown.
        /// Otherwise it returns the built return, and sError carries whatever text the queries left
        /// in sDBError.
        /// </summary>
        public G3BData GetDradeVelR3BData(int iCompId, GSTPreferences objPref, GSTInvoiceReturns Filter, out string sError)
        {
            sError = string.Empty;
            string sDBError = string.Empty;
            List<TelbeDex.B2BB2CEXPInvoices> lstSales = new List<TelbeDex.B2BB2CEXPInvoices>();
            List<B2BIMPRCMInvoices> lstPurchases = new List<B2BIMPRCMInvoices>();
            List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>();
            List<ATADJAT3BInvoices> lstAT = new List<ATADJAT3BInvoices>();
            List<ATADJAT3BInvoices> lstATADJ = new List<ATADJAT3BInvoices>();
            try
            {
                // The two id lists are the voucher types counted as sales and as purchases. Each
                // section's voucher type is matched against them in the default branch below.
                List<VoucherMapping> lstSD = _BLReturnsDB.GetR3BSectionsData(iCompId, ref sDBError);
                List<IdNamePair> lstSalV = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "3328,6144,6912,5632,7424", ref sDBError);
                List<IdNamePair> lstPurV = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "2560,1280,768,6400,2304,7936,8192", ref sDBError);
                // Any null lookup stops the whole read before a single section is queried, so a
                // partial return is never built from these.
                if (lstSD == null || lstSalV == null || lstPurV == null)
                {
                    sError = sDBError;
                    return null;
                }
                foreach (VoucherMapping oSD in lstSD)
                {
                    // A section with no field mapping for its voucher type is skipped, so it adds
                    // no rows to any list.
                    List<GSTFieldsMapping> lstGSTFM = _BLPref.GetVoucherMappingDatabyRnVtBt(iCompId, oSD.iVoucherType, oSD.sSectionName, ref sDBError);
                    if (lstGSTFM == null || lstGSTFM.Count <= 0)
                        continue;
                    // Each section gets a new filter object, so the columns and where-condition
                    // set for one section cannot carry over into the next. The four SQL fragments
                    // start empty and only the default branch fills them.
                    GSTInvoiceReturns oInvReturns = new GSTInvoiceReturns();
                    oInvReturns.GSTReturnType = Filter.GSTReturnType;
                    oInvReturns.bFocusOnlineReport = Filter.bFocusOnlineReport;
                    oInvReturns.iMultiEntityMasterId = Filter.iMultiEntityMasterId;
                    oInvReturns.sMultiEntityGroupMasterIds = Filter.sMultiEntityGroupMasterIds;
                    oInvReturns.sDateMonth = Filter.sDateMonth;
                    oInvReturns.sStartEndDate = Filter.sStartEndDate;
                    oInvReturns.iPrefPlaceofSupply = Filter.iPrefPlaceofSupply;
                    oInvReturns.Filter = Filter.Filter;
                    oInvReturns.iEnableCrDrBodyFldsQuery = Filter.iEnableCrDrBodyFldsQuery;
                    oInvReturns.iAggregateTurnover = Filter.iAggregateTurnover;
                    oInvReturns.bLyteVersion = Filter.bLyteVersion;
                    oInvReturns.bFiledDateChecked = Filter.bFiledDateChecked;
                    oInvReturns.iVoucherType = oSD.iVoucherType;
                    oInvReturns.sBusinessType = oSD.sSectionName;
                    oInvReturns.bValidateGSTIN = oSD.bValidateGSTIN;
                    oInvReturns.VoucherMapping = lstGSTFM;
                    oInvReturns.sDataColumns = string.Empty;
                    oInvReturns.sDataColumnsGroupBy = string.Empty;
                    oInvReturns.sWhereCondition = string.Empty;
                    oInvReturns.sTableJoin = string.Empty;
                    switch (oSD.sSectionName)
                    {
                        case "CN-Sales":
                        case "DN-Sales":
                        case "CN-Purchase":
                        case "DN-Purchase":
                            // All four note sections share one list; GetR3BSections later splits
                            // it again by each row's Document. A null result adds nothing, and the
                            // loop goes on.
                            lstNotes.AddRange(_BLReturnsDB.GetR3BCDNRInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<CDNRCDNURInvoices>());
                            break;
                        case "Advance Tax":
                        case "Advance (Reverse Charge Supplies)":
                            // Both advance sections go to lstAT, which 3.1 (a) adds. Refund
                            // vouchers go to lstATADJ, which it takes off.
                            lstAT.AddRange(_BLReturnsDB.GetR3BATInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<ATADJAT3BInvoices>());
                            break;
                        case "Refund Voucher":
                            lstATADJ.AddRange(_BLReturnsDB.GetR3BATADJInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<ATADJAT3BInvoices>());
                            break;
                        default:
                            // The query gets an extra column that carries the section's name under
                            // the alias BusinessType.
                            oInvReturns.sDataColumns = ",'" + oSD.sSectionName + "' as BusinessType";
                            // A voucher type in more than one section is split by its business
                            // type, as the GSTR-2 read splits it (header's or account's).
                            int iBusinessType = Array.IndexOf(new[] { "B2B", "B2C", "EXP", "IMP" }, oSD.sSectionName);
                            if (iBusinessType > -1)
                            {
                                int iBusinessTypeFrom = _BLPref.GetBusinessTypeFrom(iCompId, oSD.iVoucherType, ref sDBError);
                                // A source of 0 means the voucher header. When the header field
                                // check for BusinessTypes is false, the account's field is used
                                // instead (source 1).
                                if (iBusinessTypeFrom == 0 && !_BLGen.CheckVoucherHdrBodyFlds(iCompId, oSD.iVoucherType, "BusinessTypes", 1, ref sDBError))
                                    iBusinessTypeFrom = 1;
                                // The header split applies only when the same voucher type appears
                                // in more than one section. For example, a type mapped to both B2B
                                // and B2C reads rows with header BusinessTypes 0 for B2B and 1 for
                                // B2C. A type in a single section gets no header condition. The
                                // account split applies whenever the source is 1.
                                if (iBusinessTypeFrom == 0 && lstSD.Count(a => a.iVoucherType == oSD.iVoucherType) > 1)
                                    oInvReturns.sWhereCondition = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType + " ";
                                else if (iBusinessTypeFrom == 1)
                                    oInvReturns.sWhereCondition = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType;
                            }
                            // Purchases are tested first, so a voucher type in both id lists is
                            // read as a purchase. A type in neither list adds no rows.
                            if (lstPurV.Any(x => x.ID == oSD.iVoucherType))
                                lstPurchases.AddRange(_BLReturnsDB.GetR3BPurchaseInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<B2BIMPRCMInvoices>());
                            else if (lstSalV.Any(x => x.ID == oSD.iVoucherType))
                                lstSales.AddRange(_BLReturnsDB.GetR3BSalesInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.B2BB2CEXPInvoices>());
                            break;
                    }
                }
                // sDBError is shared by every query through ref, so this reports the text the
                // queries left in it.
                sError = sDBError;
                return GetR3BSections(lstSales, lstPurchases, lstNotes, lstAT, lstATADJ, Filter.iPrefPlaceofSupply);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message only, and the caller gets null.
                FConvert.LogFile("DradeVelReturns.log", DateTime.Now.ToString() + " [BLReturnsOnline] GetDradeVelR3BData : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The GSTR-3B tables from the period's rows. Outward: sales, credit notes (CN-Sales) taken
        /// off, debit notes (DN-Sales) added, advances received added and advances adjusted taken
        /// off. Inward: purchases, the purchase notes as the ITC reversal counts them (CN-Purchase
        /// added, DN-Purchase taken off). A row is inter-state when its place of supply (inward:
        /// the supplier's state) is another state than the company's.
        /// </summary>
        public static G3BData GetR3BSections(List<TelbeDex.B2BB2CEXPInvoices> lstSales, List<B2BIMPRCMInvoices> lstPurchases, List<CDNRCDNURInvoices> lstNotes, List<ATADJAT3BInvoices> lstAT, List<ATADJAT3BInvoices> lstATADJ, int iPrefPlaceofSupply)
        {
            // These three categories leave 3.1 (a) and ITC. They are counted instead in 3.1
            // (c)/(e) and table 5.
            string[] sNotGST = { "Nil", "Exempted", "Non-GST" };
            // Notes whose Document is none of these four values are not counted anywhere.
            List<CDNRCDNURInvoices> lstCNSales = lstNotes.Where(x => x.Document == "CN-Sales").ToList();
            List<CDNRCDNURInvoices> lstDNSales = lstNotes.Where(x => x.Document == "DN-Sales").ToList();
            List<CDNRCDNURInvoices> lstCNPur = lstNotes.Where(x => x.Document == "CN-Purchase").ToList();
            List<CDNRCDNURInvoices> lstDNPur = lstNotes.Where(x => x.Document == "DN-Purchase").ToList();
            // A purchase is reverse charge if any one of the four tests holds. A note is reverse
            // charge by its category or by iReverseCharge 1.
            bool bRCM(B2BIMPRCMInvoices x) => x.BusinessType == "Reverse Charge (UR Dealer)" || x.ProdCategory == "Reverse Charge" || x.ReverseCharge == "Y" || x.ReverseCharge == "Yes";
            bool bNoteRCM(CDNRCDNURInvoices x) => x.ProdCategory == "Reverse Charge" || x.iReverseCharge == 1;

            G3BData objG3B = new G3BData();
            // Amounts with two decimals (0.00, not 0), as the return's schema asks them
            Func<double, decimal> fDec = d => Math.Round(Convert.ToDecimal(d), 2) + 0.00m;

            // 3.1 (zero rated: exports and supplies to SEZ units, taxpayer type 8)
            Func<TelbeDex.B2BB2CEXPInvoices, bool> fTaxable = x => x.BusinessType != "EXP" && x.TypeofTaxpayers != 8 && !sNotGST.Contains(x.ProdCategory) && x.EComProduct != "Sec 9(5) notified";
            // Notes pass the same tests as sales except the section 9(5) one, so only sales rows
            // move from (a) to 3.1.1 (ii).
            Func<CDNRCDNURInvoices, bool> fNoteTaxable = x => x.BusinessType != "EXP" && x.TypeofTaxpayers != 8 && !sNotGST.Contains(x.ProdCategory);
            // Debit notes go in as additions and credit notes as deductions. For example, sales
            // 10000, a DN of 500 and a CN of 1500 give a taxable value of 9000.
            TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oTaxable = OutwardRow("(a) Outward taxable supplies (other than zero rated, nil rated and exempted)",
                lstSales.Where(fTaxable), lstDNSales.Where(fNoteTaxable), lstCNSales.Where(fNoteTaxable));
            // Advances enter only row (a), as received less adjusted. For example, 5000 received
            // and 2000 adjusted add 3000 to the taxable value, and each tax head is treated the
            // same way.
            oTaxable.TotalTaxablevalue += lstAT.Sum(x => x.TaxableValue) - lstATADJ.Sum(x => x.TaxableValue);
            oTaxable.IGST += lstAT.Sum(x => x.IGSTAmount) - lstATADJ.Sum(x => x.IGSTAmount);
            oTaxable.CGST += lstAT.Sum(x => x.CGSTAmount) - lstATADJ.Sum(x => x.CGSTAmount);
            oTaxable.SGST += lstAT.Sum(x => x.SGSTAmount) - lstATADJ.Sum(x => x.SGSTAmount);
            oTaxable.Cess += lstAT.Sum(x => x.Cess) - lstATADJ.Sum(x => x.Cess);
            TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oRCM = new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge { NatureofSupplies = "(d) Inward supplies (liable to reverse charge)" };
            // Row (d) takes reverse charge purchases plus imports of services. Imports of goods
            // stay out of (d).
            foreach (B2BIMPRCMInvoices x in lstPurchases.Where(y => bRCM(y) || (y.BusinessType == "IMP" && y.ProdType == "Service")))
                AddTaxes(oRCM, 1, x.TaxableValue, x.IGSTAmount, x.CGSTAmount, x.SGSTAmount, x.Cess);
            // The same purchase notes also feed ITC row (3) below, with the same signs.
            foreach (CDNRCDNURInvoices x in lstCNPur.Where(bNoteRCM))
                AddTaxes(oRCM, 1, x.TaxableValue, x.IGST, x.CGST, x.SGST, x.Cess);
            foreach (CDNRCDNURInvoices x in lstDNPur.Where(bNoteRCM))
                AddTaxes(oRCM, -1, x.TaxableValue, x.IGST, x.CGST, x.SGST, x.Cess);
            // Positions are fixed: 6.1 reads [0] and [1], and the schema model reads [0] to [4],
            // so the order of these rows must not change.
            objG3B.lst3BOutwardSuppliesInwardReverseCharge = new List<TelbeDex.GST3BOutwardSuppliesInwardReverseCharge>
            {
                oTaxable,
                OutwardRow("(b) Outward taxable supplies (zero rated)", lstSales.Where(x => x.BusinessType == "EXP" || x.TypeofTaxpayers == 8), lstDNSales.Where(x => x.BusinessType == "EXP" || x.TypeofTaxpayers == 8), lstCNSales.Where(x => x.BusinessType == "EXP" || x.TypeofTaxpayers == 8)),
                OutwardRow("(c) Other outward supplies (Nil rated, exempted)", lstSales.Where(x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted"), lstDNSales.Where(x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted"), lstCNSales.Where(x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted")),
                oRCM,
                OutwardRow("(e) Non-GST outward supplies", lstSales.Where(x => x.ProdCategory == "Non-GST"), lstDNSales.Where(x => x.ProdCategory == "Non-GST"), lstCNSales.Where(x => x.ProdCategory == "Non-GST"))
            };

            // 3.1.1: the company is no operator; its supplies of notified products through one
            List<CDNRCDNURInvoices> lstNoNotes = new List<CDNRCDNURInvoices>();
            objG3B.lstEcomSupplies = new List<TelbeDex.GST3BOutwardSuppliesInwardReverseCharge>
            {
                new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge { NatureofSupplies = "(i) Taxable supplies on which electronic commerce operator pays tax u/s 9(5)" },
                OutwardRow("(ii) Taxable supplies made by the registered person through electronic commerce operator, on which electronic commerce operator is required to pay tax u/s 9(5)", lstSales.Where(x => x.EComProduct == "Sec 9(5) notified"), lstNoNotes, lstNoNotes)
            };

            // 3.2: inter-state taxable supplies to unregistered persons (B2C) and UIN holders (9)
            List<DradeVel.DataStructs.GST3BInterURCompositionUINSupplies> lstInter = new List<DradeVel.DataStructs.GST3BInterURCompositionUINSupplies>();
            // comp_details stays an empty list; only the UIN and unregistered lists are filled.
            G3B.inter_sup oInterSup = new G3B.inter_sup { comp_details = new List<G3B.comp_details>(), uin_details = new List<G3B.uin_details>(), unreg_details = new List<G3B.unreg_details>() };
            // Only rows that pass the (a) test with a known place of supply (above 0) in another
            // state count. UIN is set only when the business type is not B2C, so a B2C row of
            // taxpayer type 9 still goes to unregistered. Groups are ordered by state code, with
            // unregistered before UIN for the same state.
            foreach (var g in lstSales.Where(x => fTaxable(x) && x.iPlaceofSupply > 0 && x.iPlaceofSupply != iPrefPlaceofSupply && (x.BusinessType == "B2C" || x.TypeofTaxpayers == 9))
                .GroupBy(x => new { x.PlaceofSupply, x.iPlaceofSupply, UIN = x.BusinessType != "B2C" }).OrderBy(g => g.Key.iPlaceofSupply).ThenBy(g => g.Key.UIN))
            {
                lstInter.Add(new DradeVel.DataStructs.GST3BInterURCompositionUINSupplies
                {
                    NatureofSupplies = g.Key.UIN ? "Supplies made to UIN holders" : "Supplies made to Unregistered Persons",
                    PlaceofSupply = g.Key.PlaceofSupply,
                    TaxableValue = g.Sum(x => x.TaxableValue),
                    IGSTAmount = g.Sum(x => x.IGSTAmount)
                });
                // lstInter.Last() is the row just added, so the model and the table share one sum.
                // pos is the state code in two digits (7 gives "07"). fDec rounds to two places,
                // with midpoints to even (2.345 gives 2.34), and always keeps the scale (1234.5
                // gives 1234.50).
                if (g.Key.UIN)
                    oInterSup.uin_details.Add(new G3B.uin_details { pos = g.Key.iPlaceofSupply.ToString("00"), txval = fDec(lstInter.Last().TaxableValue), iamt = fDec(lstInter.Last().IGSTAmount) });
                else
                    oInterSup.unreg_details.Add(new G3B.unreg_details { pos = g.Key.iPlaceofSupply.ToString("00"), txval = fDec(lstInter.Last().TaxableValue), iamt = fDec(lstInter.Last().IGSTAmount) });
            }
            objG3B.lst3BInterURCompositionUINSupplies = lstInter;

            // 4: ITC
            List<B2BIMPRCMInvoices> lstITC = lstPurchases.Where(x => !sNotGST.Contains(x.ProdCategory)).ToList();
            // Imports are split by ProdType alone: "Service" goes to row (2) and every other value
            // goes to row (1).
            TelbeDex.GST3BEligibleITC oImpGoods = ITCRow("(1) Import of goods", lstITC.Where(x => x.BusinessType == "IMP" && x.ProdType != "Service"), lstCNPur.Where(x => x.BusinessType == "IMP" && x.ProdType != "Service"), lstDNPur.Where(x => x.BusinessType == "IMP" && x.ProdType != "Service"));
            TelbeDex.GST3BEligibleITC oImpServ = ITCRow("(2) Import of services", lstITC.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service"), lstCNPur.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service"), lstDNPur.Where(x => x.BusinessType == "IMP" && x.ProdType == "Service"));
            TelbeDex.GST3BEligibleITC oRCMITC = ITCRow("(3) Inward supplies liable to reverse charge (other than 1 & 2 above)", lstITC.Where(x => x.BusinessType != "IMP" && bRCM(x)), lstCNPur.Where(x => x.BusinessType != "IMP" && bNoteRCM(x)), lstDNPur.Where(x => x.BusinessType != "IMP" && bNoteRCM(x)));
            // Row (4) and row (2) of the reversals only set Details, so their amounts stay at zero
            // but still enter the totals.
            TelbeDex.GST3BEligibleITC oISD = new TelbeDex.GST3BEligibleITC { Details = "(4) Inward supplies from ISD" };
            TelbeDex.GST3BEligibleITC oOther = ITCRow("(5) All other ITC", lstITC.Where(x => x.BusinessType != "IMP" && !bRCM(x)), lstCNPur.Where(x => x.BusinessType != "IMP" && !bNoteRCM(x)), lstDNPur.Where(x => x.BusinessType != "IMP" && !bNoteRCM(x)));
            string[] sReversed = { "Ineligible Credit Section 17(5)", "Non Business(T1)", "Exempt Supply(T2)", "CR not available(T3)" };
            // Reversed ITC is chosen by TypeofPurchase. These rows are also counted in (A) by
            // business type, so they are taken off only through (B).
            TelbeDex.GST3BEligibleITC oRule = ITCRow("(1) As per rules 38,42 & 43 of CGST Rules and section 17(5)", lstITC.Where(x => sReversed.Contains(x.TypeofPurchase)), lstCNPur.Where(x => sReversed.Contains(x.TypeofPurchase)), lstDNPur.Where(x => sReversed.Contains(x.TypeofPurchase)));
            TelbeDex.GST3BEligibleITC oRevOther = new TelbeDex.GST3BEligibleITC { Details = "(2) Others" };
            // For example, (A) 1800 IGST with 300 reversed in (B) gives (C) 1500. (C) is formed by
            // adding (B) negated through SumRow with sign -1.
            TelbeDex.GST3BEligibleITC oA = SumRow("(A) ITC Available (whether in full or part)", 1, oImpGoods, oImpServ, oRCMITC, oISD, oOther);
            TelbeDex.GST3BEligibleITC oB = SumRow("(B) ITC Reversed", 1, oRule, oRevOther);
            TelbeDex.GST3BEligibleITC oC = SumRow("(C) Net ITC Available (A) - (B)", 1, oA, SumRow(string.Empty, -1, oB));
            // The list positions are what iITCRow points at: 1 to 5 are the (A) parts, 7 and 8 are
            // the (B) parts, and 11 and 12 are the (D) rows. Reordering this list changes the
            // model.
            objG3B.lstGST3BEligibleITC = new List<TelbeDex.GST3BEligibleITC>
            {
                oA, oImpGoods, oImpServ, oRCMITC, oISD, oOther, oB, oRule, oRevOther, oC,
                new TelbeDex.GST3BEligibleITC { Details = "(D) Other Details" },
                new TelbeDex.GST3BEligibleITC { Details = "(1) ITC reclaimed which was reversed under Table 4(B)(2) in earlier tax period" },
                new TelbeDex.GST3BEligibleITC { Details = "(2) Ineligible ITC under section 16(4) & ITC restricted due to PoS rules" }
            };

            // 5: exempt, nil rated and non-GST inward supplies, by the supplier's state
            Func<IEnumerable<B2BIMPRCMInvoices>, bool, double> fInward = (rows, bInter) => rows.Where(x => (x.iState > 0 && x.iState != iPrefPlaceofSupply) == bInter).Sum(x => x.TaxableValue);
            List<B2BIMPRCMInvoices> lstExempt = lstPurchases.Where(x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted").ToList();
            List<B2BIMPRCMInvoices> lstNonGST = lstPurchases.Where(x => x.ProdCategory == "Non-GST").ToList();
            objG3B.lstGST3BExemptNilNonGSTInward = new List<DradeVel.DataStructs.GST3BExemptNilNonGSTInward>
            {
                new DradeVel.DataStructs.GST3BExemptNilNonGSTInward { NatureofSupplies = "From a supplier under composition scheme, Exempt and Nil rated supply", InterStateSupplies = fInward(lstExempt, true), IntraStateSupplies = fInward(lstExempt, false) },
                new DradeVel.DataStructs.GST3BExemptNilNonGSTInward { NatureofSupplies = "Non GST supply", InterStateSupplies = fInward(lstNonGST, true), IntraStateSupplies = fInward(lstNonGST, false) }
            };

            // 6.1: the tax of 3.1 (a), (b) paid through the net ITC, the reverse charge (d) in cash
            objG3B.lst3BGST3BPaymentofTax = GetR3BPaymentofTax(objG3B.lst3BOutwardSuppliesInwardReverseCharge[0], objG3B.lst3BOutwardSuppliesInwardReverseCharge[1], oRCM, oC);

            // The return's model (the screen's export, 032's JSON) from the same figures; 4 (D)(1),
            // the ITC reclaimed, is its ineligible RUL entry and 4 (D)(2) its OTH entry.
            List<TelbeDex.GST3BOutwardSuppliesInwardReverseCharge> s31 = objG3B.lst3BOutwardSuppliesInwardReverseCharge;
            List<TelbeDex.GST3BEligibleITC> s4 = objG3B.lstGST3BEligibleITC;
            // Entries are matched by index: 0 to 4 feed itc_avl, 5 and 6 feed itc_rev, and 7 and 8
            // feed itc_inelg. The two arrays must stay the same length and in step.
            string[] sITCTy = { "IMPG", "IMPS", "ISRC", "ISD", "OTH", "RUL", "OTH", "RUL", "OTH" };
            int[] iITCRow = { 1, 2, 3, 4, 5, 7, 8, 11, 12 };
            // Each schema amount goes through fDec, so the model keeps two-decimal values while
            // the tables keep doubles.
            objG3B.GSTR3BTotal = new G3B.GSTR3B_Total
            {
                sup_details = new G3B.sup_details
                {
                    osup_det = new G3B.osup_det { txval = fDec(s31[0].TotalTaxablevalue), iamt = fDec(s31[0].IGST), camt = fDec(s31[0].CGST), samt = fDec(s31[0].SGST), csamt = fDec(s31[0].Cess) },
                    osup_zero = new G3B.osup_zero { txval = fDec(s31[1].TotalTaxablevalue), iamt = fDec(s31[1].IGST), csamt = fDec(s31[1].Cess) },
                    osup_nil_exmp = new G3B.osup_nil_exmp { txval = fDec(s31[2].TotalTaxablevalue) },
                    isup_rev = new G3B.isup_rev { txval = fDec(s31[3].TotalTaxablevalue), iamt = fDec(s31[3].IGST), camt = fDec(s31[3].CGST), samt = fDec(s31[3].SGST), csamt = fDec(s31[3].Cess) },
                    osup_nongst = new G3B.osup_nongst { txval = fDec(s31[4].TotalTaxablevalue) }
                },
                inter_sup = oInterSup,
                eco_dtls = new G3B.eco_dtls
                {
                    eco_sup = new G3B.eco_sup { txval = fDec(objG3B.lstEcomSupplies[0].TotalTaxablevalue), iamt = fDec(objG3B.lstEcomSupplies[0].IGST), camt = fDec(objG3B.lstEcomSupplies[0].CGST), samt = fDec(objG3B.lstEcomSupplies[0].SGST), csamt = fDec(objG3B.lstEcomSupplies[0].Cess) },
                    eco_reg_sup = new G3B.eco_reg_sup { txval = fDec(objG3B.lstEcomSupplies[1].TotalTaxablevalue) }
                },
                itc_elg = new G3B.itc_elg
                {
                    itc_avl = Enumerable.Range(0, 5).Select(i => new G3B.itc_avl { ty = sITCTy[i], iamt = fDec(s4[iITCRow[i]].IGST), camt = fDec(s4[iITCRow[i]].CGST), samt = fDec(s4[iITCRow[i]].SGST), csamt = fDec(s4[iITCRow[i]].Cess) }).ToList(),
                    itc_rev = Enumerable.Range(5, 2).Select(i => new G3B.itc_rev { ty = sITCTy[i], iamt = fDec(s4[iITCRow[i]].IGST), camt = fDec(s4[iITCRow[i]].CGST), samt = fDec(s4[iITCRow[i]].SGST), csamt = fDec(s4[iITCRow[i]].Cess) }).ToList(),
                    itc_net = new G3B.itc_net { iamt = fDec(oC.IGST), camt = fDec(oC.CGST), samt = fDec(oC.SGST), csamt = fDec(oC.Cess) },
                    itc_inelg = Enumerable.Range(7, 2).Select(i => new G3B.itc_inelg { ty = sITCTy[i], iamt = fDec(s4[iITCRow[i]].IGST), camt = fDec(s4[iITCRow[i]].CGST), samt = fDec(s4[iITCRow[i]].SGST), csamt = fDec(s4[iITCRow[i]].Cess) }).ToList()
                },
                inward_sup = new G3B.inward_sup
                {
                    isup_details = new List<G3B.isup_details>
                    {
                        new G3B.isup_details { ty = "GST", inter = fDec(objG3B.lstGST3BExemptNilNonGSTInward[0].InterStateSupplies), intra = fDec(objG3B.lstGST3BExemptNilNonGSTInward[0].IntraStateSupplies) },
                        new G3B.isup_details { ty = "NONGST", inter = fDec(objG3B.lstGST3BExemptNilNonGSTInward[1].InterStateSupplies), intra = fDec(objG3B.lstGST3BExemptNilNonGSTInward[1].IntraStateSupplies) }
                    }
                }
            };

            // No ITC on inputs or capital goods is listed, and no voucher is shown as excluded.
            objG3B.lstGST3BITConInputsData = new List<TelbeDex.GST3BITC>();
            objG3B.lstGST3BITConCapitalGoodsData = new List<TelbeDex.GST3BITC>();
            // Gives one line per sales or purchase invoice, summed over its rows by voucher type,
            // name, number, date, place of supply and business type. Notes and advances have no
            // lines here.
            objG3B.lstVoucherDetails = lstSales.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.BusinessType })
                .Select(y => new DradeVel.DataStructs.GSTR1Report { VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, PlaceofSupply = y.Key.PlaceofSupply, BusinessType = y.Key.BusinessType, TaxableValue = y.Sum(z => z.TaxableValue), IGST = y.Sum(z => z.IGSTAmount), CGST = y.Sum(z => z.CGSTAmount), SGST = y.Sum(z => z.SGSTAmount), Cess = y.Sum(z => z.Cess) })
                .Concat(lstPurchases.GroupBy(x => new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.BusinessType })
                .Select(y => new DradeVel.DataStructs.GSTR1Report { VType = y.Key.VType, VName = y.Key.VName, InvNo = y.Key.InvNo, InvDate = y.Key.InvDate, PlaceofSupply = y.Key.PlaceofSupply, BusinessType = y.Key.BusinessType, TaxableValue = y.Sum(z => z.TaxableValue), IGST = y.Sum(z => z.IGSTAmount), CGST = y.Sum(z => z.CGSTAmount), SGST = y.Sum(z => z.SGSTAmount), Cess = y.Sum(z => z.Cess) }))
                .ToList();
            objG3B.lstExcludedErrorVoucherDetails = new List<DradeVel.DataStructs.GSTR1Report>();
            return objG3B;
        }

        /// <summary>
        /// Table 6.1 (Integrated, Central, State/UT tax, Cess): the liability of 3.1 (a) and (b) set
        /// off from the net ITC in the law's order (integrated credit first against integrated, then
        /// central, then state tax; central credit against central, then integrated; state credit
        /// against state, then integrated; cess against cess); what is left, with the reverse charge
        /// tax of 3.1 (d), is paid in cash.
        /// </summary>
        public static List<TelbeDex.GST3BPaymentofTax> GetR3BPaymentofTax(TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oTaxable, TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oZero, TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oRCM, TelbeDex.GST3BEligibleITC oNetITC)
        {
            // The due tax is the outward tax of (a) plus (b). A negative net credit head is
            // treated as zero.
            double[] dDue = { oTaxable.IGST + oZero.IGST, oTaxable.CGST + oZero.CGST, oTaxable.SGST + oZero.SGST, oTaxable.Cess + oZero.Cess };
            double[] dCredit = { Math.Max(oNetITC.IGST, 0), Math.Max(oNetITC.CGST, 0), Math.Max(oNetITC.SGST, 0), Math.Max(oNetITC.Cess, 0) };
            double[] dRCM = { oRCM.IGST, oRCM.CGST, oRCM.SGST, oRCM.Cess };
            // Rows are the tax head being paid and columns are the credit used. Both use the order
            // IGST, CGST, SGST, Cess.
            double[,] dPaid = new double[4, 4];   // [tax head paid, credit used]
            double[] dLeft = (double[])dDue.Clone();
            // The pairs are {due head, credit head}, applied in set-off order. For example, with
            // due IGST 100, CGST 50, SGST 50 and credit IGST 120, CGST 20, SGST 60: IGST credit
            // pays IGST 100 and then CGST 20. CGST credit pays 20 more of CGST. SGST credit pays
            // SGST 50. That leaves 10 of CGST for cash.
            int[][] iOrder = { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 2, 0 }, new[] { 1, 1 }, new[] { 0, 1 }, new[] { 2, 2 }, new[] { 0, 2 }, new[] { 3, 3 } };
            foreach (int[] o in iOrder)
            {
                // The amount used is the smaller of what is still due (taken as at least zero) and
                // what is left of that credit. Both figures drop by it, so a credit is never used
                // twice.
                double dUse = Math.Min(Math.Max(dLeft[o[0]], 0), dCredit[o[1]]);
                dPaid[o[0], o[1]] += dUse;
                dLeft[o[0]] -= dUse;
                dCredit[o[1]] -= dUse;
            }
            string[] sHeads = { "Integrated Tax", "Central Tax", "State/UT Tax", "Cess" };
            List<TelbeDex.GST3BPaymentofTax> lstPay = new List<TelbeDex.GST3BPaymentofTax>();
            for (int i = 0; i < 4; i++)
            {
                // Reverse charge tax is in the payable amount and goes straight to cash; it never
                // takes credit. Cash is the unpaid part (at least zero) plus that reverse charge
                // tax.
                lstPay.Add(new TelbeDex.GST3BPaymentofTax
                {
                    Description = sHeads[i],
                    TaxPayable = dDue[i] + dRCM[i],
                    IGST = dPaid[i, 0],
                    CGST = dPaid[i, 1],
                    SGST = dPaid[i, 2],
                    Cess = dPaid[i, 3],
                    TaxCessPaidinCash = Math.Max(dLeft[i], 0) + dRCM[i]
                });
            }
            return lstPay;
        }

        /// <summary>
        /// Adds the invoice rows and lstAdd and takes off lstLess. The callers above pass debit
        /// notes as lstAdd and credit notes as lstLess.
        /// </summary>
        private static TelbeDex.GST3BOutwardSuppliesInwardReverseCharge OutwardRow(string sNature, IEnumerable<TelbeDex.B2BB2CEXPInvoices> lstInv, IEnumerable<CDNRCDNURInvoices> lstAdd, IEnumerable<CDNRCDNURInvoices> lstLess)
        {
            TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oRow = new TelbeDex.GST3BOutwardSuppliesInwardReverseCharge { NatureofSupplies = sNature };
            foreach (TelbeDex.B2BB2CEXPInvoices x in lstInv)
                AddTaxes(oRow, 1, x.TaxableValue, x.IGSTAmount, x.CGSTAmount, x.SGSTAmount, x.Cess);
            foreach (CDNRCDNURInvoices x in lstAdd)
                AddTaxes(oRow, 1, x.TaxableValue, x.IGST, x.CGST, x.SGST, x.Cess);
            foreach (CDNRCDNURInvoices x in lstLess)
                AddTaxes(oRow, -1, x.TaxableValue, x.IGST, x.CGST, x.SGST, x.Cess);
            return oRow;
        }

        /// <summary>
        /// The sign is +1 to add and -1 to take off. The same helper builds both the outward rows
        /// and the reverse charge row.
        /// </summary>
        private static void AddTaxes(TelbeDex.GST3BOutwardSuppliesInwardReverseCharge oRow, int iSign, double dTaxable, double dIGST, double dCGST, double dSGST, double dCess)
        {
            oRow.TotalTaxablevalue += iSign * dTaxable;
            oRow.IGST += iSign * dIGST;
            oRow.CGST += iSign * dCGST;
            oRow.SGST += iSign * dSGST;
            oRow.Cess += iSign * dCess;
        }

        /// <summary>
        /// Sums only the tax heads and leaves out any taxable value. The invoices' tax fields carry
        /// an Amount suffix while the notes' fields do not.
        /// </summary>
        private static TelbeDex.GST3BEligibleITC ITCRow(string sDetails, IEnumerable<B2BIMPRCMInvoices> lstInv, IEnumerable<CDNRCDNURInvoices> lstAdd, IEnumerable<CDNRCDNURInvoices> lstLess)
        {
            return new TelbeDex.GST3BEligibleITC
            {
                Details = sDetails,
                IGST = lstInv.Sum(x => x.IGSTAmount) + lstAdd.Sum(x => x.IGST) - lstLess.Sum(x => x.IGST),
                CGST = lstInv.Sum(x => x.CGSTAmount) + lstAdd.Sum(x => x.CGST) - lstLess.Sum(x => x.CGST),
                SGST = lstInv.Sum(x => x.SGSTAmount) + lstAdd.Sum(x => x.SGST) - lstLess.Sum(x => x.SGST),
                Cess = lstInv.Sum(x => x.Cess) + lstAdd.Sum(x => x.Cess) - lstLess.Sum(x => x.Cess)
            };
        }

        /// <summary>
        /// Adds the rows head by head and applies the sign to the total. With -1 and one row, it
        /// gives that row negated, which is how (C) subtracts (B).
        /// </summary>
        private static TelbeDex.GST3BEligibleITC SumRow(string sDetails, int iSign, params TelbeDex.GST3BEligibleITC[] oRows)
        {
            return new TelbeDex.GST3BEligibleITC
            {
                Details = sDetails,
                IGST = iSign * oRows.Sum(x => x.IGST),
                CGST = iSign * oRows.Sum(x => x.CGST),
                SGST = iSign * oRows.Sum(x => x.SGST),
                Cess = iSign * oRows.Sum(x => x.Cess)
            };
        }
    }
}
