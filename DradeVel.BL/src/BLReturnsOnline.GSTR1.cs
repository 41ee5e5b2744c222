using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-1 return's rows of a period (015's GSTR-1 screen, FocusDataToGSTR1ReportGrid): the
    /// GST voucher sections read as the GSTR-3B loader reads them (GetDradeVelR3BData), each
    /// section's vouchers through BLReturnsOnlineDB's GSTR-1 queries, then sorted into the return's
    /// sections (GetR1Sections).
    /// </summary>
    public partial class BLReturnsOnline
    {
        /// <summary>
        /// The B2CL limit of an unregistered inter-state invoice or note, as BLReturnsOnlineDB's
        /// and BLGSTR1's queries (BLSBusinessType) and the GSTR-1 screen's note rules compare it.
        /// </summary>
        public const double B2CLLimit = 250000d;

        /// <summary>
        /// lstFilter (the screens' filter window, its first row) keeps only the sections of its
        /// business type (the sales notes always) and of its voucher type, as the GSTR-1 screen's
        /// section predicates take them; its customer, product and HSN go to the queries' filter.
        /// </summary>
        public GSTR1Sections GetDradeVelR1Data(int iCompId, GSTPreferences objPref, GSTInvoiceReturns Filter, List<TelbeDex.GSTR1Filter> lstFilter, out string sError)
        {
            sError = string.Empty;
            string sDBError = string.Empty;
            List<TelbeDex.B2BB2CEXPInvoices> lstSales = new List<TelbeDex.B2BB2CEXPInvoices>();
            List<CDNRCDNURInvoices> lstNotes = new List<CDNRCDNURInvoices>();
            List<TelbeDex.ATInvoices> lstAT = new List<TelbeDex.ATInvoices>();
            List<TelbeDex.ATADJInvoices> lstATADJ = new List<TelbeDex.ATADJInvoices>();
            List<VoucherMapping> lstDeliveryNotes = new List<VoucherMapping>();
            List<VoucherMapping> lstURDealer = new List<VoucherMapping>();
            try
            {
                List<VoucherMapping> lstSD = _BLReturnsDB.GetR3BSectionsData(iCompId, ref sDBError);
                List<IdNamePair> lstSalV = _BLReturnsDB.GetVTypesByBaseVType(iCompId, "3328,6144,6912,5632,7424", ref sDBError);
                if (lstSD == null || lstSalV == null)
                {
                    sError = sDBError;
                    return null;
                }
                TelbeDex.GSTR1Filter oFilter = lstFilter != null && lstFilter.Count > 0 ? lstFilter[0] : null;
                if (oFilter != null)
                {
                    lstSD = FilterR1Sections(lstSD, oFilter);
                    Filter.Filter = new InvoiceFilter { iVoucherType = oFilter.VoucherType, sBusinessType = oFilter.BusinessType, iCustomerVendorMasterId = oFilter.Customer, iProductMasterId = oFilter.Product, sGSTIN = oFilter.GSTIN, sHSNSACCode = oFilter.HSNSACCode };
                }
                // The delivery notes are the sections of nature of document 3 ("Delivery Notes",
                // BLPreferences.GetNatureOfDocumentListByType's outward list).
                lstDeliveryNotes = _BLPref.GetVoucherMappingData(iCompId, 0, false, ref sDBError).Where(x => x.iNatureOfDocument == 3).ToList();
                foreach (VoucherMapping oSD in lstSD)
                {
                    if (oSD.sSectionName == "Reverse Charge (UR Dealer)")
                    {
                        lstURDealer.Add(oSD);
                        continue;
                    }
                    List<GSTFieldsMapping> lstGSTFM = _BLPref.GetVoucherMappingDatabyRnVtBt(iCompId, oSD.iVoucherType, oSD.sSectionName, ref sDBError);
                    if (lstGSTFM == null || lstGSTFM.Count <= 0)
                        continue;
                    GSTInvoiceReturns oInvReturns = new GSTInvoiceReturns();
                    oInvReturns.GSTReturnType = Filter.GSTReturnType;
                    oInvReturns.bFocusOnlineReport = Filter.bFocusOnlineReport;
                    oInvReturns.iMultiEntityMasterId = Filter.iMultiEntityMasterId;
                    oInvReturns.sMultiEntityGroupMasterIds = Filter.sMultiEntityGroupMasterIds;
                    oInvReturns.sDateMonth = Filter.sDateMonth;
                    oInvReturns.sStartEndDate = Filter.sStartEndDate;
                    oInvReturns.iPrefPlaceofSupply = Filter.iPrefPlaceofSupply;
                    oInvReturns.Filter = Filter.Filter;
                    oInvReturns.iFilingStatus = Filter.iFilingStatus;
                    oInvReturns.iEnableCrDrBodyFldsQuery = Filter.iEnableCrDrBodyFldsQuery;
                    oInvReturns.iAggregateTurnover = Filter.iAggregateTurnover;
                    oInvReturns.bExcludeInvData = Filter.bExcludeInvData;
                    oInvReturns.bReconciliation = Filter.bReconciliation;
                    oInvReturns.bLyteVersion = Filter.bLyteVersion;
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
                            // The query's outer select names the e-commerce columns; its caller gives them.
                            oInvReturns.sDataColumns = " ,'OE' as EcomType , '' as EcomTIN";
                            lstNotes.AddRange(_BLReturnsDB.GetR1CDNRInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<CDNRCDNURInvoices>());
                            break;
                        case "Advance Tax":
                            lstAT.AddRange(_BLReturnsDB.GetR1ATInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.ATInvoices>());
                            // The advances adjusted: GetR1ATADJInvoices' own branch for this section.
                            lstATADJ.AddRange(_BLReturnsDB.GetR1ATADJInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.ATADJInvoices>());
                            break;
                        case "Refund Voucher":
                            lstATADJ.AddRange(_BLReturnsDB.GetR1ATADJInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.ATADJInvoices>());
                            break;
                        case "B2B":
                        case "B2C":
                        case "EXP":
                            if (!lstSalV.Any(x => x.ID == oSD.iVoucherType))
                                break;
                            oInvReturns.sDataColumns = ",'" + oSD.sSectionName + "' as BusinessType";
                            // The e-commerce, export and place-of-supply columns the query's outer select
                            // names, given as the sales reads of DataImportExportW and BLGSTR9 give them.
                            if (oSD.sSectionName == "EXP")
                            {
                                oInvReturns.sDataColumns += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 1 ELSE (CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END) END as ValidPlaceofSupply"
                                    + " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0)) THEN 'WPAY' WHEN (theader.ex_tp = 1) THEN 'WOPAY' WHEN (theader.ex_tp = 2) THEN 'SEZ supplies with payment' WHEN(theader.ex_tp = 3) THEN 'SEZ supplies without payment' WHEN(theader.ex_tp = 4) THEN 'Deemed Exp' ELSE '' END as InvType "
                                    + " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 'EXP' ELSE 'B2B' END as ExportType "
                                    + " ,ISNULL(theader.sbpcode,'') PortCode,CASE WHEN (ISNULL(theader.sbpcode,'') <> '' OR ISNULL(theader.ex_tp,0) NOT IN (0,1)) then 1 else 0 END ValidPortCode "
                                    + " ,ISNULL(theader.sbnum,'') ShippingBillNo,CASE WHEN (ISNULL(theader.sbnum,'') <> '') then 1 else 0 END ValidShippingBillNo "
                                    + " ,dbo.fGST_GetDate(theader.sbdt) ShippingBillDate ";
                                oInvReturns.sDataColumnsGroupBy = " ,theader.ex_tp,theader.sbpcode,theader.sbnum,theader.sbdt ";
                            }
                            else
                                oInvReturns.sDataColumns += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply"
                                    + " ,'Regular' as InvType ,'' ExportType ,'' PortCode,1 ValidPortCode ,'' ShippingBillNo,1 ValidShippingBillNo ,'' ShippingBillDate";
                            // A voucher type in more than one section is split by its business
                            // type, as the GSTR-3B read splits it (header's or account's).
                            int iBusinessType = Array.IndexOf(new[] { "B2B", "B2C", "EXP", "IMP" }, oSD.sSectionName);
                            int iBusinessTypeFrom = _BLPref.GetBusinessTypeFrom(iCompId, oSD.iVoucherType, ref sDBError);
                            if (iBusinessTypeFrom == 0 && !_BLGen.CheckVoucherHdrBodyFlds(iCompId, oSD.iVoucherType, "BusinessTypes", 1, ref sDBError))
                                iBusinessTypeFrom = 1;
                            if (iBusinessTypeFrom == 0 && lstSD.Count(a => a.iVoucherType == oSD.iVoucherType) > 1)
                                oInvReturns.sWhereCondition = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType + " ";
                            else if (iBusinessTypeFrom == 1)
                                oInvReturns.sWhereCondition = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType;
                            lstSales.AddRange(_BLReturnsDB.GetR1B2CPOSInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.B2BB2CEXPInvoices>());
                            break;
                    }
                }
                sError = sDBError;
                GSTR1Sections oSections = GetR1Sections(lstSales, lstNotes, Filter.iPrefPlaceofSupply);
                oSections.AT = lstAT;
                oSections.VoucherDocs = GetR1VoucherDocs(lstSales, lstNotes, lstAT);
                oSections.ATADJ = lstATADJ;
                oSections.DeliveryNotes = lstDeliveryNotes;
                oSections.PurReverseChargeURDealer = lstURDealer;
                return oSections;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("DradeVelReturns.log", DateTime.Now.ToString() + " [BLReturnsOnline] GetDradeVelR1Data : " + ex.Message);
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// The voucher sections a GSTR-1 filter row keeps: those of its business type (the sales
        /// notes always) and of its voucher type (each when it is given).
        /// </summary>
        internal static List<VoucherMapping> FilterR1Sections(List<VoucherMapping> lstSections, TelbeDex.GSTR1Filter oFilter)
        {
            return lstSections.Where(x => (string.IsNullOrEmpty(oFilter.BusinessType) || x.sSectionName == oFilter.BusinessType || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales")
                && (oFilter.VoucherType <= 0 || x.iVoucherType == oFilter.VoucherType)).ToList();
        }

        /// <summary>
        /// The GSTR-1 sections of a period's sales rows and sales notes (a row is a voucher's line).
        /// Invoices: nil-rated, exempted and non-GST lines go apart with their value in the column
        /// of their category (exports keep them, as the screen's export rows do); each line marked
        /// uploaded when filed (filing status above 0) and cancelled when suspended, as the
        /// screen's upload reads them; exports (business type EXP) are EXP, but for the SEZ and deemed exports the query
        /// gives export type B2B, which go with B2B as GSTR1W and GSTR1OfflineW take them; a customer with a GSTIN is
        /// B2B; an unregistered customer in another state whose invoice is above the B2CL limit is
        /// B2CL, as the queries' BLSBusinessType puts it (each line's InvValue is its invoice's total); the rest is B2CS. Notes: the
        /// nil-rated, exempted and non-GST lines go apart too; a registered customer's note is CDNR;
        /// an unregistered one is CDNUR when it is an export or in another state above the limit
        /// (its adjusted invoice's value), else it is reported with the B2CS rows, as the screen's
        /// note rules split them.
        /// </summary>
        public static GSTR1Sections GetR1Sections(List<TelbeDex.B2BB2CEXPInvoices> lstSales, List<CDNRCDNURInvoices> lstNotes, int iPrefPlaceofSupply)
        {
            GSTR1Sections oSections = new GSTR1Sections();
            foreach (TelbeDex.B2BB2CEXPInvoices oInv in lstSales)
            {
                oInv.IsUploaded = oInv.iFilingStatus > 0;
                oInv.IsCancelled = oInv.SuspendedDoc == 1;
                if (oInv.BusinessType != "EXP" && IsNilExemptNonGST(oInv.ProdCategory))
                {
                    SetNilExemptNonGST(oInv, oInv.ProdCategory, oInv.TaxableValue);
                    oSections.Exempt.Add(oInv);
                }
                else if (oInv.BusinessType == "EXP" && oInv.ExportType != "B2B")
                    oSections.EXP.Add(oInv);
                else if (!string.IsNullOrWhiteSpace(oInv.GSTIN))
                    oSections.B2B.Add(oInv);
                else if (oInv.iPlaceofSupply != iPrefPlaceofSupply && Math.Abs(oInv.InvValue) > B2CLLimit)
                    oSections.B2CL.Add(oInv);
                else
                    oSections.B2CS.Add(oInv);
            }
            foreach (CDNRCDNURInvoices oNote in lstNotes)
            {
                bool bExport = oNote.BusinessType == "EXP" || oNote.CustBType == "EXP";
                if (!bExport && IsNilExemptNonGST(oNote.ProdCategory))
                {
                    TelbeDex.B2BB2CEXPInvoices oExempt = new TelbeDex.B2BB2CEXPInvoices
                    {
                        VType = oNote.VType,
                        InvNo = oNote.InvNo,
                        Document = oNote.Document,
                        iPlaceofSupply = oNote.iPlaceofSupply,
                        CViState = oNote.CViState,
                        GSTIN = oNote.GSTIN,
                        TaxableValue = oNote.TaxableValue,
                        ProdCategory = oNote.ProdCategory
                    };
                    SetNilExemptNonGST(oExempt, oNote.ProdCategory, oNote.TaxableValue);
                    oSections.Exempt.Add(oExempt);
                }
                else if (!string.IsNullOrWhiteSpace(oNote.GSTIN))
                    oSections.CDNR.Add(oNote);
                else if (bExport || (oNote.iPlaceofSupply != iPrefPlaceofSupply && oNote.AdjInvValue > B2CLLimit))
                    oSections.CDNUR.Add(oNote);
                else
                    oSections.CDNB2CS.Add(oNote);
            }
            return oSections;
        }

        /// <summary>
        /// The documents issued in the period for the documents-issued section: each invoice, note
        /// and advance receipt once (its voucher type and number, nature of document, whether the
        /// number is all digits, and the number's digits after its prefix as the reference the
        /// screen orders the series by); a suspended voucher is
        /// a cancelled document with status 0, as the GSTR-1 screen's suspended notes are taken.
        /// </summary>
        public static List<VoucherDocs> GetR1VoucherDocs(List<TelbeDex.B2BB2CEXPInvoices> lstSales, List<CDNRCDNURInvoices> lstNotes, List<TelbeDex.ATInvoices> lstAT)
        {
            IEnumerable<VoucherDocs> lstDocs = lstSales.Select(x => Doc(x.VType, x.InvNo, x.NatureofDocument, x.NumericPrefix, x.iStatus, x.SuspendedDoc))
                .Concat(lstNotes.Select(x => Doc(x.VType, x.InvNo, x.NatureofDocument, x.NumericPrefix, x.iStatus, x.SuspendedDoc)))
                .Concat(lstAT.Select(x => Doc(x.VType, x.VoucherNo, x.NatureofDocument, x.NumericPrefix, x.iStatus, 0)));
            return lstDocs.GroupBy(x => new { x.VoucherType, x.VoucherNo }).Select(g => g.First()).ToList();
        }

        private static VoucherDocs Doc(int iVoucherType, string sVoucherNo, string sNatureofDocument, int iNumericPrefix, int iStatus, int iSuspendedDoc)
        {
            bool bSuspended = iSuspendedDoc == 1;
            return new VoucherDocs
            {
                VoucherType = iVoucherType,
                VoucherNo = sVoucherNo,
                NatureofDocument = sNatureofDocument,
                NumericPrefix = iNumericPrefix,
                ReferenceId = sVoucherNo.Substring(sVoucherNo.TrimEnd("0123456789".ToCharArray()).Length),
                iStatus = bSuspended ? 0 : iStatus,
                SuspendedDoc = bSuspended ? 1 : 0,
                IsCancelled = bSuspended
            };
        }

        /// <summary>
        /// One report row an invoice of a section (the screens' grid rows): its lines' taxable values
        /// and taxes summed, its value the invoice's total each line carries, the section as its
        /// business type.
        /// </summary>
        public static List<GSTR1Report> GetR1InvoiceRows(List<TelbeDex.B2BB2CEXPInvoices> lstLines, string sSection)
        {
            return lstLines.GroupBy(x => new { x.VType, x.InvNo }).Select(g =>
            {
                TelbeDex.B2BB2CEXPInvoices f = g.First();
                return new GSTR1Report
                {
                    VType = f.VType,
                    VName = f.VName,
                    InvNo = f.InvNo,
                    InvDate = f.InvDate,
                    GSTIN = f.GSTIN,
                    CustomerVendor = f.CustomerVendor,
                    SalesPurAccount = f.SalesPurAccount,
                    InvValue = f.InvValue,
                    TaxableValue = g.Sum(x => x.TaxableValue),
                    CGST = g.Sum(x => x.CGSTAmount),
                    SGST = g.Sum(x => x.SGSTAmount),
                    IGST = g.Sum(x => x.IGSTAmount),
                    Cess = g.Sum(x => x.Cess),
                    PlaceofSupply = f.PlaceofSupply,
                    BusinessType = sSection,
                    ReverseCharge = f.ReverseCharge,
                    EcomTIN = f.EcomTIN,
                    Document = f.Document,
                    iFilingStatus = f.iFilingStatus
                };
            }).ToList();
        }

        /// <summary>
        /// One report row a note of a section: its lines' values and taxes summed, its value the
        /// taxable value with the taxes, as the GSTR-1 screen's note rows take it.
        /// </summary>
        public static List<GSTR1Report> GetR1NoteRows(List<CDNRCDNURInvoices> lstLines, string sSection)
        {
            return lstLines.GroupBy(x => new { x.VType, x.InvNo }).Select(g =>
            {
                CDNRCDNURInvoices f = g.First();
                GSTR1Report oRow = new GSTR1Report
                {
                    VType = f.VType,
                    VName = f.VName,
                    InvNo = f.InvNo,
                    InvDate = f.InvDate,
                    GSTIN = f.GSTIN,
                    CustomerVendor = f.CustomerVendor,
                    SalesPurAccount = f.SalesPurAccount,
                    TaxableValue = g.Sum(x => x.TaxableValue),
                    CGST = g.Sum(x => x.CGST),
                    SGST = g.Sum(x => x.SGST),
                    IGST = g.Sum(x => x.IGST),
                    Cess = g.Sum(x => x.Cess),
                    PlaceofSupply = f.PlaceofSupply,
                    BusinessType = sSection,
                    ReverseCharge = f.ReverseCharge,
                    EcomTIN = f.EcomTIN,
                    Document = f.Document,
                    iFilingStatus = f.iFilingStatus
                };
                oRow.InvValue = oRow.TaxableValue + oRow.CGST + oRow.SGST + oRow.IGST + oRow.Cess;
                return oRow;
            }).ToList();
        }

        /// <summary>
        /// One report row an advance receipt (AT) or an adjustment of advances (ATADJ): its lines'
        /// taxable value and taxes summed, its value the taxable value with the taxes, as the note
        /// rows; each with its filing status.
        /// </summary>
        public static List<GSTR1Report> GetR1AdvanceRows(List<TelbeDex.ATInvoices> lstAT, List<TelbeDex.ATADJInvoices> lstATADJ)
        {
            IEnumerable<GSTR1Report> lstRows = lstAT.GroupBy(x => new { x.VType, x.VoucherNo }).Select(g => AdvanceRow(g.First().VType, g.First().VName, g.Key.VoucherNo, g.First().InvDate, g.First().GSTIN, g.First().CustomerVendor,
                g.First().SalesPurAccount, g.First().PlaceofSupply, g.First().Document, "AT", g.First().iFilingStatus, g.Sum(x => x.TaxableValue), g.Sum(x => x.CGSTAmount), g.Sum(x => x.SGSTAmount), g.Sum(x => x.IGSTAmount), g.Sum(x => x.Cess)));
            return lstRows.Concat(lstATADJ.GroupBy(x => new { x.VType, x.InvNo }).Select(g => AdvanceRow(g.First().VType, g.First().VName, g.Key.InvNo, g.First().InvDate, g.First().GSTIN, g.First().CustomerVendor,
                g.First().SalesPurAccount, g.First().PlaceofSupply, g.First().Document, "ATADJ", g.First().iFilingStatus, g.Sum(x => x.TaxableValue), g.Sum(x => x.CGSTAmount), g.Sum(x => x.SGSTAmount), g.Sum(x => x.IGSTAmount), g.Sum(x => x.Cess)))).ToList();
        }

        private static GSTR1Report AdvanceRow(int iVType, string sVName, string sInvNo, string sInvDate, string sGSTIN, string sCustomerVendor, string sSalesPurAccount, string sPlaceofSupply, string sDocument, string sSection,
            int iFilingStatus, double dTaxable, double dCGST, double dSGST, double dIGST, double dCess)
        {
            return new GSTR1Report
            {
                VType = iVType,
                VName = sVName,
                InvNo = sInvNo,
                InvDate = sInvDate,
                GSTIN = sGSTIN,
                CustomerVendor = sCustomerVendor,
                SalesPurAccount = sSalesPurAccount,
                InvValue = dTaxable + dCGST + dSGST + dIGST + dCess,
                TaxableValue = dTaxable,
                CGST = dCGST,
                SGST = dSGST,
                IGST = dIGST,
                Cess = dCess,
                PlaceofSupply = sPlaceofSupply,
                BusinessType = sSection,
                Document = sDocument,
                iFilingStatus = iFilingStatus
            };
        }

        /// <summary>
        /// The B2CS section's rows: one a place of supply, rate and e-commerce operator (e-commerce
        /// "E" when an operator's GSTIN is given, else "OE"), intra-state when the place of supply is
        /// the company's.
        /// </summary>
        public static List<TelsaRix.Schema.Models.GSTR1.B2CSJs> GetR1B2CSRows(List<TelbeDex.B2BB2CEXPInvoices> lstLines, int iPrefPlaceofSupply)
        {
            return lstLines.GroupBy(x => new { x.iPlaceofSupply, x.Rate, x.EcomTIN }).Select(g => new TelsaRix.Schema.Models.GSTR1.B2CSJs
            {
                pos = g.Key.iPlaceofSupply.ToString("00"),
                sply_ty = g.Key.iPlaceofSupply == iPrefPlaceofSupply ? "INTRA" : "INTER",
                typ = string.IsNullOrEmpty(g.Key.EcomTIN) ? "OE" : "E",
                etin = g.Key.EcomTIN,
                rt = Convert.ToDecimal(g.Key.Rate),
                txval = Convert.ToDecimal(g.Sum(x => x.TaxableValue)),
                iamt = Convert.ToDecimal(g.Sum(x => x.IGSTAmount)),
                camt = Convert.ToDecimal(g.Sum(x => x.CGSTAmount)),
                samt = Convert.ToDecimal(g.Sum(x => x.SGSTAmount)),
                csamt = Convert.ToDecimal(g.Sum(x => x.Cess))
            }).ToList();
        }

        /// <summary>
        /// A nil-rated, exempted or non-GST line's value in the NIL section's column of its
        /// category (the upload's NIL totals read them).
        /// </summary>
        private static void SetNilExemptNonGST(TelbeDex.B2BB2CEXPInvoices oRow, string sProdCategory, double dValue)
        {
            oRow.Nilrated = sProdCategory == "Nil" ? dValue : 0;
            oRow.Exempted = sProdCategory == "Exempted" ? dValue : 0;
            oRow.NonGST = sProdCategory == "Non-GST" ? dValue : 0;
        }

        private static bool IsNilExemptNonGST(string sProdCategory)
        {
            return sProdCategory == "Exempted" || sProdCategory == "Non-GST" || sProdCategory == "Nil";
        }
    }
}
