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

        public GSTR1Sections GetDradeVelR1Data(int iCompId, GSTPreferences objPref, GSTInvoiceReturns Filter, out string sError)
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
                            lstNotes.AddRange(_BLReturnsDB.GetR1CDNRInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<CDNRCDNURInvoices>());
                            break;
                        case "Advance Tax":
                            lstAT.AddRange(_BLReturnsDB.GetR1ATInvoices(iCompId, objPref, oInvReturns, ref sDBError) ?? new List<TelbeDex.ATInvoices>());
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
        /// The GSTR-1 sections of a period's sales rows and sales notes (a row is a voucher's line).
        /// Invoices: nil-rated, exempted and non-GST lines go apart (exports keep them, as the
        /// screen's export rows do); exports (business type EXP) are EXP; a customer with a GSTIN is
        /// B2B; an unregistered customer in another state whose invoice (all its lines) is above the
        /// B2CL limit is B2CL, as the queries' BLSBusinessType puts it; the rest is B2CS. Notes: the
        /// nil-rated, exempted and non-GST lines go apart too; a registered customer's note is CDNR;
        /// an unregistered one is CDNUR when it is an export or in another state above the limit
        /// (its adjusted invoice's value), else it is reported with the B2CS rows, as the screen's
        /// note rules split them.
        /// </summary>
        public static GSTR1Sections GetR1Sections(List<TelbeDex.B2BB2CEXPInvoices> lstSales, List<CDNRCDNURInvoices> lstNotes, int iPrefPlaceofSupply)
        {
            GSTR1Sections oSections = new GSTR1Sections();
            Dictionary<string, double> dicInvValue = lstSales.GroupBy(x => x.VType + "|" + x.InvNo).ToDictionary(g => g.Key, g => g.Sum(x => x.InvValue));
            foreach (TelbeDex.B2BB2CEXPInvoices oInv in lstSales)
            {
                double dInvValue = dicInvValue[oInv.VType + "|" + oInv.InvNo];
                if (oInv.BusinessType != "EXP" && IsNilExemptNonGST(oInv.ProdCategory))
                    oSections.Exempt.Add(oInv);
                else if (oInv.BusinessType == "EXP")
                    oSections.EXP.Add(oInv);
                else if (!string.IsNullOrWhiteSpace(oInv.GSTIN))
                    oSections.B2B.Add(oInv);
                else if (oInv.iPlaceofSupply != iPrefPlaceofSupply && Math.Abs(dInvValue) > B2CLLimit)
                    oSections.B2CL.Add(oInv);
                else
                    oSections.B2CS.Add(oInv);
            }
            foreach (CDNRCDNURInvoices oNote in lstNotes)
            {
                bool bExport = oNote.BusinessType == "EXP" || oNote.CustBType == "EXP";
                if (!bExport && IsNilExemptNonGST(oNote.ProdCategory))
                    oSections.Exempt.Add(new TelbeDex.B2BB2CEXPInvoices
                    {
                        VType = oNote.VType,
                        InvNo = oNote.InvNo,
                        Document = oNote.Document,
                        iPlaceofSupply = oNote.iPlaceofSupply,
                        CViState = oNote.CViState,
                        GSTIN = oNote.GSTIN,
                        TaxableValue = oNote.TaxableValue,
                        ProdCategory = oNote.ProdCategory
                    });
                else if (!string.IsNullOrWhiteSpace(oNote.GSTIN))
                    oSections.CDNR.Add(oNote);
                else if (bExport || (oNote.iPlaceofSupply != iPrefPlaceofSupply && oNote.AdjInvValue > B2CLLimit))
                    oSections.CDNUR.Add(oNote);
                else
                    oSections.CDNB2CS.Add(oNote);
            }
            return oSections;
        }

        private static bool IsNilExemptNonGST(string sProdCategory)
        {
            return sProdCategory == "Exempted" || sProdCategory == "Non-GST" || sProdCategory == "Nil";
        }
    }
}
