/*
 * Builds a GSTR-2B reconciliation model from the company's purchase books and, for reco types 2
 * and 3, from a JSON or Excel statement. A loop over the mapped voucher sections assembles SQL
 * column and filter fragments, runs the inward, reverse-charge and note queries, and merges their
 * rows into DataTables. Those tables become row objects that are checked voucher by voucher. The
 * failure messages are gathered into lists and written as one log, whose path goes back through
 * sLogFile. The lines are then grouped into report rows, which feed the matching passes, a wider
 * financial-year search for unmatched statement rows, and the ITC summary calls.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR2B;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {
        /// <summary>
        /// Builds the GSTR-2B reconciliation model for one company and year. It reads the mapped
        /// purchase, credit/debit note and reverse-charge vouchers and validates them, writing the
        /// errors to a log file returned through sLogFile. For reco types 1 to 3 it also groups the
        /// vouchers and, for types 2 and 3, compares them with the statement. Every exit path
        /// returns mdlReco, so callers always get non-null lists even when the method stops early
        /// or throws.
        /// </summary>
        public G2BITC GetGSTR2BData(int iCompanyId, int iYearId, int iRecoType, int iRecoFileType, GSTPreferences objPref, string sDateOption, string sDate, List<string> lstReturnPeriod, string sSEDates, string sTagQry, GSTR1Filter _Filter, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, GSTR2ForPeriod _GSTR2ForPeriod, bool bDetailedView, GSTR2B_Data _G2BJsonData, GSTR2BExcelData _G2BExcelData, ref string sLogFile)
        {
            // The model is created before the try block so that the catch at the end can still
            // return it. In this method each later update to its row lists assigns a new list
            // rather than changing the old one, so a reference taken to one of these lists early
            // on goes stale once a later step replaces it.
            G2BITC mdlReco = new G2BITC();
            // MatchedData, PartialMatchedData, ProbableMatchedData and MismatchedData are first
            // replaced by the combined buckets of the matching passes. Afterwards they are
            // extended with whatever the wider financial-year search finds for statement rows that
            // had no book counterpart.
            mdlReco.MatchedData = new List<GSTR2Report>();
            mdlReco.PartialMatchedData = new List<GSTR2Report>();
            mdlReco.ProbableMatchedData = new List<GSTR2Report>();
            mdlReco.MismatchedData = new List<GSTR2Report>();
            // NotAvailableAcctsData holds statement rows with no book counterpart. It can be
            // replaced in three places: by the buckets of the matching passes, by the whole
            // rolled-up statement when there are no book rows to compare, and by the list the
            // financial-year search returns.
            mdlReco.NotAvailableAcctsData = new List<GSTR2Report>();
            // AvailableAcctsData receives the book rows left over after every voucher that appears
            // in a matched, partly matched, probably matched or mismatched result has been
            // removed, compared by invoice number and vendor name.
            mdlReco.AvailableAcctsData = new List<GSTR2Report>();
            // OthersData gets the non-GST, exempted and nil-rated book rows and the reverse-charge
            // rows, and it is only filled for reco types 1 to 3. Any other reco type leaves it as
            // this empty list.
            mdlReco.OthersData = new List<GSTR2Report>();
            // The default summary rows come from GetITCSummaryDefaultValues. The eight lists below
            // choose among these same items by ReportType, and they reach the summary calls at the
            // end through mdlReco.
            List<G2BITCData> lstDNameDataItems = GetITCSummaryDefaultValues();
            // The summary lists hold different subsets of the same default items. Each list is a
            // separate List, but the items in them are shared objects.
            mdlReco.G2BITCAvailable = lstDNameDataItems.Where(x => x.ReportType == "B2B" || x.ReportType == "Amendments" || x.ReportType == "ECO" || x.ReportType == "ISD").ToList();
            // The not-available G2B list takes the same four report types as the available one:
            // B2B, Amendments, ECO and ISD.
            mdlReco.G2BITCNotAvailable = lstDNameDataItems.Where(x => x.ReportType == "B2B" || x.ReportType == "Amendments" || x.ReportType == "ECO" || x.ReportType == "ISD").ToList();
            // The M1 pair takes every default item except ECO. ISD is therefore included here, but
            // it is left out of the M2 pair below.
            mdlReco.G2BM1ITCAvailable = lstDNameDataItems.Where(x => x.ReportType != "ECO").ToList();
            mdlReco.G2BM1ITCNotAvailable = lstDNameDataItems.Where(x => x.ReportType != "ECO").ToList();
            // The M2 pair mirrors M1: every default item except ISD, so the ECO items that M1
            // excludes appear here.
            mdlReco.G2BM2ITCAvailable = lstDNameDataItems.Where(x => x.ReportType != "ISD").ToList();
            mdlReco.G2BM2ITCNotAvailable = lstDNameDataItems.Where(x => x.ReportType != "ISD").ToList();
            // The M3 pair is an explicit list of five report types. It is the only pair that names
            // CDNR(A) and IMPG directly rather than taking them in by excluding something else.
            mdlReco.G2BM3ITCAvailable = lstDNameDataItems.Where(x => (x.ReportType == "B2B" || x.ReportType == "Amendments" || x.ReportType == "CDNR(A)" || x.ReportType == "ECO" || x.ReportType == "IMPG")).ToList();
            mdlReco.G2BM3ITCNotAvailable = lstDNameDataItems.Where(x => (x.ReportType == "B2B" || x.ReportType == "Amendments" || x.ReportType == "CDNR(A)" || x.ReportType == "ECO" || x.ReportType == "IMPG")).ToList();

            // Every step from here runs inside one try block. An empty period list, a product
            // category name that Enum.Parse rejects, or a period string that will not parse all
            // end in the catch. The catch logs the message and returns the model in whatever state
            // it had reached.
            try
            {
                // iVoucherType is reused. It first holds the current mapping's voucher type inside
                // the section loop, and later the current distinct voucher type in the
                // business-type loop after it.
                int iVoucherType;

                // sUpdateReturnPeriod is stamped as ReturnPeriod on every book-side report row
                // built from the grouped vouchers. It is also stamped on the rate-wise rows of
                // reco type 1 and on the OthersData rows.
                string sUpdateReturnPeriod = string.Empty;
                // With more than two periods the third entry is stamped on every report row;
                // otherwise the first.
                if (lstReturnPeriod.Count > 2)
                {
                    // For example, with entries {A, B, C} the third entry, C, is used. With {A} or
                    // {A, B} the first entry, A, is used. An empty list throws at the index, and
                    // the catch then returns the default model.
                    sUpdateReturnPeriod = lstReturnPeriod[2];
                }
                else
                {
                    sUpdateReturnPeriod = lstReturnPeriod[0];
                }

                // bNewGST changes several things below. The vendor filter matches on
                // subledgertag.iTag50, voucher types without master 50 are skipped, and the flag
                // is handed to each voucher query and to the invalid business type lookup.
                bool bNewGST = false;
                if (_BLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    bNewGST = true;
                }

                // hhmmss uses a 12-hour clock, so runs twelve hours apart can produce the same log
                // file name.
                string myLogFile = "GSTR2BReport_" + DateTime.Now.ToString("hhmmss") + ".log";

                // These tables start without columns. The first non-empty query result is cloned
                // into each one, which is why the merge blocks test Columns.Count and not
                // Rows.Count before cloning.
                DataTable dtITCSummaryData = new DataTable(); // B2B and IMP purchases
                DataTable dtITCSummaryB2B = new DataTable();
                DataTable dtITCSummaryCDNR = new DataTable(); // CRNote-Purchase + DNote-Purchase
                DataTable dtITCSummaryISD = new DataTable();
                DataTable dtITCSummaryIMPGSEZ = new DataTable();
                DataTable dtITCSummaryECO = new DataTable();
                DataTable dtITCSummaryRCM = new DataTable(); // Reverse Charge (UR Dealer)
                // sFltOption is the message slot each helper fills through ref. It is cleared
                // before the lookups whose failure is logged, so a logged text comes from the call
                // just made and not from an earlier one.
                string sFltOption = string.Empty;
                // sWhereqry holds the vendor and GSTIN filter, sWhereqry1 the business-type
                // filter, sFldsQry extra select columns and sOrderqry extra ORDER BY columns. All
                // are rebuilt for each section and passed as raw SQL text into the voucher
                // queries.
                string sWhereqry = string.Empty;
                string sWhereqry1 = string.Empty;
                string sExemptedProds = string.Empty;
                string sFldsQry = string.Empty;
                string sOrderqry = string.Empty;
                // iecrdbodyqry is not changed anywhere in this method, so every voucher query
                // receives -1 for it.
                int iecrdbodyqry = -1;

                // Set from each mapping entry inside the section loop, and again from each
                // distinct voucher type in the later loop.
                iVoucherType = 0;
                // lstPurchaseAmounts is reloaded for each section from the voucher mapping. It
                // first supplies the bill and bill-of-entry column names, and after filtering it
                // supplies the amount fields handed to the queries.
                List<GSTFieldsMapping> lstPurchaseAmounts = new List<GSTFieldsMapping>();
                // lstGRBTotal accumulates, across all sections, the field mappings whose section
                // is Reverse Charge (UR Dealer).
                List<GSTFieldsMapping> lstGRBTotal = new List<GSTFieldsMapping>();

                // Collects, across voucher types, the rows returned by the invalid business type
                // lookup. Its column set comes from the first non-empty result.
                DataTable dtInvBusinessTypeList = new DataTable(); // invalid business types

                // GetSectionsDataforGSTR2B returns the voucher-to-section mappings. A null result
                // signals a failed lookup, and the reason is left in sFltOption for the branch
                // below to log.
                List<VoucherMapping> lstMapping = _BLPref.GetSectionsDataforGSTR2B(iCompanyId, ref sFltOption);
                // A null mapping means the lookup failed and sFltOption holds the reason. An empty
                // mapping means nothing is configured. Both return the empty model.
                if (lstMapping == null)
                {
                    // The lookup's failure text is logged with a timestamp, and the method ends
                    // before any voucher query runs.
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData : " + sFltOption);
                    return mdlReco;
                }
                else if (lstMapping.Count <= 0)
                {
                    // An empty mapping is logged with a fixed message. The model goes back holding
                    // only its empty row lists and default summary lists.
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData : No purchase vouchers are mapped in Voucher Mapping screen under preferences level.");
                    return mdlReco;
                }

                // sFltOption is cleared again because the previous lookup may have left text in
                // it, and any failure message logged next must come from the next call.
                sFltOption = string.Empty;
                // The first list of base voucher types yields the voucher types treated as
                // sales-side. A mapping on any of them is removed further down, even when the same
                // type also appears on the purchase side.
                List<IdNamePair> lstSalesSectionData = _BLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424", ref sFltOption, 0);
                if (lstSalesSectionData == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData  : " + sFltOption);
                    // Without the sales-side list the exclusion filter cannot be applied, so the
                    // method stops with the default model.
                    return mdlReco;
                }

                sFltOption = string.Empty;
                // The second list of base types yields the purchase-side voucher types. A mapping
                // survives only if its voucher type appears here and not in the sales-side list.
                List<IdNamePair> lstPurchaseSectionData = _BLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sFltOption, 0);
                if (lstPurchaseSectionData == null)
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData : " + sFltOption);
                    // A failed purchase-side lookup ends the method in the same way as the
                    // sales-side one.
                    return mdlReco;
                }

                sFltOption = string.Empty;
                // These three lookups share sFltOption without clearing it between calls, so it
                // keeps whatever text the last of them left. lstgdnVoucherTypes decides the vendor
                // column inside the loop.
                List<IdNamePair> lstgdnVoucherTypes = _BLGen.GetVTypesByBaseVType("4608,4864", ref sFltOption, 0);
                List<IdNamePair> lstCDNVoucherTypes = _BLGen.GetVTypesByBaseVType("3840,4096", ref sFltOption, 0);
                List<IdNamePair> lstEcoVoucherTypes = _BLGen.GetVTypesByBaseVType("4864", ref sFltOption, 0);

                // Only voucher types that are purchase-based and not also sales-based are kept.
                lstMapping = lstMapping.Where(x => (lstSalesSectionData.Where(y => y.ID == x.iVoucherType).Count() <= 0)).Where(x => (lstPurchaseSectionData.Where(y => y.ID == x.iVoucherType).Count() > 0)).ToList();

                // Section names are normalised to the unspaced form that the section filters and
                // switch below compare against.
                lstMapping.ForEach(x =>
                {
                    // For example, "CN - Purchase" becomes "CN-Purchase" and "DN - Purchase"
                    // becomes "DN-Purchase", and every other name stays as it is. The objects are
                    // changed in place, so lstSD, which is taken from the same objects below, sees
                    // the new names too.
                    if (x.sSectionName == "CN - Purchase")
                    {
                        x.sSectionName = "CN-Purchase";
                    }
                    else if (x.sSectionName == "DN - Purchase")
                    {
                        x.sSectionName = "DN-Purchase";
                    }
                });

                // Eleven section names survive. B2C and EXP stay in lstMapping even though the
                // section loop skips them. They therefore still count when the code asks how many
                // sections a voucher type has, and for multi-section types they add business types
                // 1 and 2 to the invalid business type lookup.
                lstMapping = lstMapping.Where(x => (x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP" || x.sSectionName == "CN-Purchase" || x.sSectionName == "DN-Purchase" || x.sSectionName == "ISD" || x.sSectionName == "ISD Purchase" || x.sSectionName == "ISD Credit Note" || x.sSectionName == "Reverse Charge (UR Dealer)" || x.sSectionName == "ECO Referred")).ToList();

                // lstSD is a new list over the same mapping objects. The voucher-type filter and
                // the sort below narrow and reorder lstSD only, and lstMapping keeps every section
                // until after the loop.
                var lstSD = lstMapping.ToList();

                string scdn = string.Empty;
                string scfs = string.Empty;

                // A null filter means no vendor, GSTIN or voucher-type restriction. scdn and scfs
                // then stay empty, and every mapped section is read.
                if (_Filter != null)
                {
                    // Only a positive customer id becomes a filter. Zero or a negative value
                    // leaves scdn empty, so vouchers of all vendors are read.
                    if (_Filter.Customer > 0)
                    {
                        // The id is turned into text because it is concatenated straight into the
                        // where fragment built inside the loop.
                        scdn = _Filter.Customer.ToString();
                    }
                    // A GSTIN that is empty or only whitespace is ignored. Any other value is used
                    // exactly as given, without trimming.
                    if (!string.IsNullOrWhiteSpace(_Filter.GSTIN))
                    {
                        scfs = _Filter.GSTIN;
                    }

                    // With a voucher-type filter, lstSD keeps only that type's sections. If none
                    // match, the loop below does not run, no vouchers are read, and the no-data
                    // check further down decides what is returned.
                    if (_Filter.VoucherType > 0)
                    {
                        lstSD = lstSD.Where(x => x.iVoucherType == _Filter.VoucherType).ToList();
                    }
                }

                // Set from each mapping entry. It chooses the place-of-supply column for B2B and
                // reverse-charge sections and is passed to every voucher query.
                bool bValidateGSTIN = false;

                // Sorting by section name makes the order of the loop and of merged rows stable.
                lstSD = lstSD.OrderBy(x => x.sSectionName).ToList();

                // One iteration runs per mapping entry. A voucher type mapped to both B2B and IMP
                // is therefore queried twice, once per section with its own business-type filter,
                // and both sets of rows land in the same table.
                for (int i = 0; i < lstSD.Count; i++)
                {
                    /*Purchases Invoices Data*/
                    sWhereqry = string.Empty;
                    iVoucherType = lstSD[i].iVoucherType;
                    string sBillType = lstSD[i].sSectionName;
                    // The return name decides whether the Inward column block below runs. Note
                    // sections still build their own bill columns in the note block whatever the
                    // return name is.
                    string sReturnName = lstSD[i].sRetrunName;

                    bValidateGSTIN = lstSD[i].bValidateGSTIN;

                    // Under the sub-ledger setup, a voucher type without master 50 on it cannot be
                    // filtered by vendor and is skipped.
                    if (bNewGST && !_BLGen.IsMasterEnabledOnVoucher(iCompanyId, iVoucherType, 50))
                    {
                        // A skipped voucher type contributes no rows to any table. It still stays
                        // in lstSD, though, so it still takes part in the business-type check
                        // after the loop.
                        continue;
                    }

                    // iBizType stays -1 for CN/DN, ISD, reverse-charge and ECO sections. This
                    // keeps the business-type filter and the BusinessType column out of their
                    // queries.
                    int iBizType = -1;
                    // These fragments carry nothing over from the previous section. sWhereqry was
                    // already cleared at the top of the iteration.
                    sExemptedProds = string.Empty;
                    sWhereqry1 = string.Empty;
                    sFldsQry = string.Empty;
                    sOrderqry = string.Empty;

                    // The switch maps B2B to 0, B2C to 1, EXP to 2 and IMP to 3. These are the
                    // same codes the header or account BusinessTypes column is compared with in
                    // the filter below.
                    switch (sBillType)
                    {
                        case "B2B":
                            iBizType = 0;
                            break;
                        case "B2C":
                            iBizType = 1;
                            break;
                        case "EXP":
                            iBizType = 2;
                            break;
                        case "IMP":
                            iBizType = 3;
                            break;
                    }

                    // B2C and EXP sections are not part of the inward-credit statement, so they
                    // are skipped.
                    if (iBizType == 1 || iBizType == 2)
                    {
                        // A skipped section still sits in lstSD, so its voucher type still reaches
                        // the business-type check after the loop.
                        continue;
                    }

                    sFltOption = string.Empty;
                    // Loads the field mappings for this voucher type and section. They name the
                    // header columns that hold bill details and the amount fields the voucher
                    // queries use.
                    lstPurchaseAmounts = _BLPref.GetVoucherMappingDatabyRnVtBt(iCompanyId, iVoucherType, sBillType, ref sFltOption);
                    if (lstPurchaseAmounts == null)
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData : " + sFltOption);
                        // A failed field lookup for any one section ends the whole report, even
                        // when earlier sections have already produced rows.
                        return mdlReco;
                    }

                    // The mapping may repeat a field per return, voucher type and section. Only
                    // the first entry of each is kept.
                    lstPurchaseAmounts = lstPurchaseAmounts.GroupBy(x => new { x.sRetrunName, x.iVoucherType, x.sSectionName })
                         .Select(g => g.First()).ToList();

                    // Concat builds a new list each time, so lstGRBTotal grows on each pass by the
                    // reverse-charge mappings of the current section only.
                    lstGRBTotal = lstGRBTotal.Concat(lstPurchaseAmounts.Where(x => x.sSectionName == "Reverse Charge (UR Dealer)")).ToList();

                    // For these voucher types the vendor filter uses iCode. All other types use
                    // iBookNo.
                    if (lstgdnVoucherTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        // An empty scdn adds no vendor condition, whichever group of voucher types
                        // this is.
                        if (!string.IsNullOrEmpty(scdn))
                        {
                            if (bNewGST)
                            {
                                // With sub-ledgers on, both branches produce the same text. For
                                // vendor 12 it is " and subledgertag.iTag50=12".
                                sWhereqry = sWhereqry + " and subledgertag.iTag" + 50 + "=" + scdn;
                            }
                            else
                            {
                                // For year 5 and vendor 12 this yields " and tCore_Data_5.iCode
                                // =12". The year id selects the year-specific table name.
                                sWhereqry = sWhereqry + " and tCore_Data_" + iYearId + ".iCode =" + scdn;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(scdn))
                        {
                            if (bNewGST)
                            {
                                sWhereqry = sWhereqry + " and subledgertag.iTag" + 50 + "=" + scdn;
                            }
                            else
                            {
                                // For year 5 and vendor 12 this yields " and
                                // tCore_Data_5.iBookNo=12".
                                sWhereqry = sWhereqry + " and tCore_Data_" + iYearId + ".iBookNo=" + scdn;
                            }
                        }
                    }

                    // The GSTIN condition is added after any vendor condition, so both can
                    // restrict the same query together.
                    if (!string.IsNullOrEmpty(scfs))
                    {
                        // The GSTIN filter is embedded in SQL text, so single quotes are doubled.
                        sWhereqry = sWhereqry + " and bookac.GSTIN='" + scfs.Replace("'", "''") + "'";
                    }

                    // Only B2B and IMP sections reach this block with a type above -1, because B2C
                    // and EXP were skipped earlier.
                    if (iBizType > -1)
                    {
                        sFltOption = string.Empty;
                        // GetBusinessTypeFrom returns the business-type source. With 0 the filter
                        // compares theader.BusinessTypes, and with 1 it compares
                        // bookac.BusinessTypes. A negative result is logged and ends the method.
                        int iDocSave = _BLPref.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref sFltOption);
                        if (iDocSave <= -1)
                        {
                            FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData : " + sFltOption);
                            return mdlReco;
                        }

                        if (iDocSave == 0)
                        {
                            // The header business type is filtered only when this voucher type is
                            // mapped to several sections. With a single section every voucher
                            // belongs to it.
                            if (lstMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 1)
                            {
                                // For an IMP section this adds " and ISNULL(theader.BusinessTypes,
                                // 0) = 3 ". A voucher with no business type counts as 0 and so
                                // falls under the B2B section.
                                sWhereqry1 = " and ISNULL(theader.BusinessTypes, 0) = " + iBizType + " ";
                            }
                        }
                        else if (iDocSave == 1)
                        {
                            // Unlike the header case, the account filter is added even when the
                            // voucher type has only one section. For B2B it reads " and
                            // ISNULL(bookac.BusinessTypes, 0) = 0".
                            sWhereqry1 = " and ISNULL(bookac.BusinessTypes, 0) = " + iBizType;
                        }

                        // For a B2B section this adds ",'B2B' as BusinessType". The validation
                        // loops read this value to decide which GSTIN rules apply and whether a
                        // message names the voucher or the account.
                        sFldsQry = sFldsQry + ",'" + sBillType + "' as BusinessType";
                    }
                    // For Inward returns the column list must carry every validation column the
                    // later checks read. Fixed '' and 1 values stand in where the voucher type has
                    // no such field, so those checks pass.
                    if (sReturnName == "Inward")
                    {
                        // B2B and reverse-charge sections share the place-of-supply column and the
                        // fixed bill-of-entry columns. IMP builds its own versions of these
                        // further down.
                        if (sBillType == "B2B" || sBillType == "Reverse Charge (UR Dealer)")
                        {
                            if (bValidateGSTIN)
                            {
                                // With GSTIN validation on, validity depends on
                                // theader.GSTINState; otherwise it depends on
                                // theader.PlaceofSupply. Both forms also need a positive
                                // vState.TIN, so a state without a TIN gives 0.
                                sFldsQry += " ,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            }
                            else
                            {
                                sFldsQry += " ,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            }

                            sFldsQry += " ,'' BillofEntryNo,1 ValidBillofEntryNo";
                            sFldsQry += " ,'' BillofEntryDate";
                            // CAST(ISNULL(0, 0) as decimal(20,2)) is just a decimal zero. It gives
                            // BillofEntryVal the same decimal type as in the IMP branch, where the
                            // value is read from a header field.
                            sFldsQry += " ,CAST(ISNULL(0, 0) as decimal(20,2)) BillofEntryVal,1 ValidBillofEntryVal";
                            // IsIGST 0 together with ValidIsIGST 1 lets rows built with these
                            // columns pass the "Is IGST must be Yes" check in the validation loop.
                            sFldsQry += " ,0 IsIGST,1 ValidIsIGST";
                        }

                        // Notes are left out here because the note block further down adds their
                        // BillNo and BillDate columns when the text does not already contain
                        // "BillNo,".
                        if (sBillType != "CN-Purchase" && sBillType != "DN-Purchase")
                        {
                            // A copy of the field mappings is enough, since only Bill_No and
                            // Bill_Dt are looked up in it.
                            List<GSTFieldsMapping> lstBillData = lstPurchaseAmounts.ToList();

                            // With no field mappings at all, the bill number is an empty value
                            // marked valid. A mapping list that lacks Bill_No, or whose Bill_No
                            // column is blank, marks it invalid instead.
                            if (lstBillData != null && lstBillData.Count > 0)
                            {
                                if (lstBillData.Where(x => x.sName == "Bill_No").Count() > 0)
                                {
                                    // Only the first Bill_No mapping is used. Its sColumn names
                                    // the header column that holds the bill number.
                                    string sBillnofld = lstBillData.Where(x => x.sName == "Bill_No").ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sBillnofld))
                                    {
                                        // The mapped column is read twice: once as BillNo, and
                                        // once inside a CASE that gives ValidBillNo 1 only for a
                                        // non-empty value. The column is also appended to the
                                        // ORDER BY list.
                                        sFldsQry = sFldsQry + " ,ISNULL(theader." + sBillnofld + ", '') BillNo,CASE WHEN(ISNULL(theader." + sBillnofld + ", '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                                        sOrderqry = sOrderqry + " ,theader." + sBillnofld;
                                    }
                                    else
                                    {
                                        // A Bill_No mapping without a column gives ValidBillNo 0.
                                        // This later fails B2B and IMP vouchers with "Bill No can
                                        // not be empty".
                                        sFldsQry += " ,'' BillNo,0 ValidBillNo";
                                    }
                                }
                                else
                                {
                                    // Having no Bill_No mapping at all has the same effect as
                                    // having a blank column.
                                    sFldsQry += " ,'' BillNo,0 ValidBillNo";
                                }

                                if (lstBillData.Where(x => x.sName == "Bill_Dt").Count() > 0)
                                {
                                    string sBillDtfld = lstBillData.Where(x => x.sName == "Bill_Dt").ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sBillDtfld))
                                    {
                                        // Only the first Bill_Dt mapping is used. The header value
                                        // passes through dbo.fGST_IntToDate and then CONVERT style
                                        // 105, which formats as dd-mm-yyyy, so BillDate arrives as
                                        // text.
                                        sFldsQry = sFldsQry + " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sBillDtfld + "), 105)) BillDate";
                                        sOrderqry = sOrderqry + " ,theader." + sBillDtfld;
                                    }
                                    else
                                    {
                                        // Without a Bill_Dt column, BillDate is empty text. No
                                        // validity column is produced for it, so no check in this
                                        // method fails on a missing bill date.
                                        sFldsQry += " ,'' BillDate";
                                    }
                                }
                                else
                                {
                                    sFldsQry += " ,'' BillDate";
                                }
                            }
                            else
                            {
                                // An empty mapping list gives an empty BillNo with ValidBillNo 1,
                                // which is the opposite of the missing-mapping case above.
                                sFldsQry += " ,'' BillNo,1 ValidBillNo";
                                sFldsQry += " ,'' BillDate";
                            }
                        }

                        if (sBillType == "IMP")
                        {
                            // IMP sections get ValidPlaceofSupply fixed at 1, IsIGST read from the
                            // header, and ValidIsIGST set to 1 only when IsIGST is 1. An IMP
                            // voucher without IGST set therefore fails "Is IGST must be Yes".
                            sFldsQry += " ,1 ValidPlaceofSupply,ISNULL(theader.IsIGST, 0) IsIGST,CASE WHEN(ISNULL(theader.IsIGST, 0) = 1) THEN 1 ELSE 0 END as ValidIsIGST ";
                            // IsIGST is added to the ORDER BY after any bill columns already
                            // there, so the sort order follows the order in which the columns were
                            // added.
                            sOrderqry = sOrderqry + " ,theader.IsIGST";

                            if (lstPurchaseAmounts.Where(x => x.sName == "BillofEntryNo").Count() > 0)
                            {
                                // Only the first BillofEntryNo mapping is used, in the same
                                // pattern as Bill_No: it is read as text, given a non-empty
                                // validity flag, and added to the ORDER BY.
                                string sBillnofld = lstPurchaseAmounts.Where(x => x.sName == "BillofEntryNo").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBillnofld))
                                {
                                    sFldsQry = sFldsQry + " ,ISNULL(theader." + sBillnofld + ", '') BillofEntryNo, CASE WHEN(ISNULL(theader." + sBillnofld + ", '') <> '') THEN 1 ELSE 0 END as ValidBillofEntryNo ";
                                    sOrderqry = sOrderqry + " ,theader." + sBillnofld;
                                }
                                else
                                {
                                    // A blank bill-of-entry column gives ValidBillofEntryNo 0,
                                    // just as a missing mapping does in the branch below.
                                    sFldsQry += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                                }
                            }
                            else
                            {
                                sFldsQry += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                            }

                            if (lstPurchaseAmounts.Where(x => x.sName == "BillofEntryDate").Count() > 0)
                            {
                                string sBillDtfld = lstPurchaseAmounts.Where(x => x.sName == "BillofEntryDate").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBillDtfld))
                                {
                                    // The bill-of-entry date uses the same conversion and style
                                    // 105 as the bill date, so both come back in the same
                                    // dd-mm-yyyy text form.
                                    sFldsQry = sFldsQry + " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sBillDtfld + "), 105)) BillofEntryDate";
                                    sOrderqry = sOrderqry + " ,theader." + sBillDtfld;
                                }
                                else
                                {
                                    sFldsQry += " ,'' BillofEntryDate";
                                }
                            }
                            else
                            {
                                sFldsQry += " ,'' BillofEntryDate";
                            }

                            if (lstPurchaseAmounts.Where(x => x.sName == "Amt").Count() > 0)
                            {
                                // The amount column is looked up under the mapping name "Amt", and
                                // only the first such entry counts.
                                string sAmtfld = lstPurchaseAmounts.Where(x => x.sName == "Amt").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sAmtfld))
                                {
                                    // BillofEntryVal is the mapped column as decimal(20,2).
                                    // ValidBillofEntryVal is 1 only when that value is above zero,
                                    // so zero or a negative amount gives 0.
                                    sFldsQry = sFldsQry + " ,CAST(ISNULL(theader." + sAmtfld + ", 0) as decimal(20,2)) BillofEntryVal,CASE WHEN(ISNULL(theader." + sAmtfld + ", 0) > 0) THEN 1 ELSE 0 END as ValidBillofEntryVal ";
                                    sOrderqry = sOrderqry + " ,theader." + sAmtfld;
                                }
                                else
                                {
                                    // Without an Amt column, the value is a decimal zero and is
                                    // marked invalid.
                                    sFldsQry += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                                }
                            }
                            else
                            {
                                sFldsQry += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                            }
                        }
                    }
                    else if (sBillType == "Reverse Charge (UR Dealer)")
                    {
                        // When the reverse-charge section's return is not Inward, the bill columns
                        // come from the fixed header fields BillNo and BillDate instead of from
                        // the mapping.
                        sFldsQry = sFldsQry + " ,ISNULL(theader.BillNo, '') BillNo,CASE WHEN(ISNULL(theader.BillNo, '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                        sOrderqry = sOrderqry + " ,theader.BillNo";

                        // Style 103 formats as dd/mm/yyyy. These dates therefore use slashes,
                        // while the mapped bill dates above use hyphens.
                        sFldsQry = sFldsQry + " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 103)) BillDate";
                        sOrderqry = sOrderqry + " ,theader.BillDate";
                    }

                    // After this de-duplication one mapping remains per field name, so each amount
                    // column is selected once.
                    lstPurchaseAmounts = lstPurchaseAmounts.GroupBy(x => x.sName)
                                      .Select(g => g.First()).ToList();

                    // Only these fifteen amount field names go to the queries. The bill and
                    // bill-of-entry mappings have already been used above and are dropped here.
                    lstPurchaseAmounts = lstPurchaseAmounts.Where(x => new string[] { "crt", "camt", "srt", "samt", "irt", "iamt", "csrt", "csamt", "txval", "roundoff", "OtherCharges", "Discount", "CesNonAdVal", "StateCes", "StateCesNonAdvlAmt" }.Contains(x.sName)).ToList();
                    // A voucher type with no tax amount fields mapped stops the whole report, not
                    // just this voucher type.
                    if (!(lstPurchaseAmounts.Count > 0))
                    {
                        // The message is fixed text, so the log does not say which voucher type or
                        // section lacked the fields.
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2BW : GetGSTR2BData :  GST rate fields are not mapped in Voucher Mapping level.");
                        return mdlReco;
                    }

                    // Sections whose return is not Inward skip both inward queries. For them, only
                    // the note block below can read data.
                    if (sReturnName == "Inward")
                    {
                        // B2B and IMP sections both feed dtITCSummaryData. A voucher type mapped
                        // to both therefore contributes two sets of rows with different
                        // BusinessType values.
                        if (sBillType == "B2B" || sBillType == "IMP")
                        {
                            // The vendor/GSTIN filter and the caller's tag query are joined into
                            // one where fragment. Whatever this call writes to sFltOption is not
                            // logged, and a null table adds no rows.
                            DataTable dtITCSummaryPurchases = _BLGSTR2.GetG2InvoicesforInwardSupplies(iCompanyId, true, true, bNewGST, objPref, iVoucherType, sBillType, lstPurchaseAmounts, sSEDates, sWhereqry + sTagQry, sWhereqry1, iBizType, sExemptedProds, sFldsQry, sOrderqry, ref sFltOption, iecrdbodyqry, bValidateGSTIN, false);

                            if (dtITCSummaryPurchases != null)
                            {
                                if (dtITCSummaryPurchases.Rows.Count > 0)
                                {
                                    // The first non-empty result sets the schema. Later merges
                                    // ignore columns that schema lacks.
                                    if (!(dtITCSummaryData.Columns.Count > 0))
                                    {
                                        // Clone copies the column structure without rows, so the
                                        // Merge that follows fills the table with this result's
                                        // rows.
                                        dtITCSummaryData = dtITCSummaryPurchases.Clone();
                                    }
                                    dtITCSummaryData.Merge(dtITCSummaryPurchases, true, MissingSchemaAction.Ignore);
                                    // AcceptChanges commits the merged rows, so the table holds
                                    // them as unchanged rows before the next section merges in.
                                    dtITCSummaryData.AcceptChanges();
                                }
                            }
                        }
                        else if (sBillType == "Reverse Charge (UR Dealer)")
                        {
                            // Reverse-charge rows go to a table of their own because a separate
                            // loop with different rules validates them.
                            DataTable dtITCSummaryPurchases = _BLGSTR2.GetG2InvoicesforInwardSupplies(iCompanyId, true, true, bNewGST, objPref, iVoucherType, sBillType, lstPurchaseAmounts, sSEDates, sWhereqry + sTagQry, sWhereqry1, iBizType, sExemptedProds, sFldsQry, sOrderqry, ref sFltOption, iecrdbodyqry, bValidateGSTIN, false);

                            if (dtITCSummaryPurchases != null)
                            {
                                if (dtITCSummaryPurchases.Rows.Count > 0)
                                {
                                    if (!(dtITCSummaryRCM.Columns.Count > 0))
                                    {
                                        dtITCSummaryRCM = dtITCSummaryPurchases.Clone();
                                    }
                                    dtITCSummaryRCM.Merge(dtITCSummaryPurchases, true, MissingSchemaAction.Ignore);
                                    dtITCSummaryRCM.AcceptChanges();
                                }
                            }
                        }
                    }

                    /*CN/DN Purchases Data*/
                    if (sBillType == "CN-Purchase" || sBillType == "DN-Purchase")
                    {
                        // Notes get bill number and date columns only when the Inward block did
                        // not already add them, to avoid duplicate column names.
                        if (string.IsNullOrWhiteSpace(sFldsQry) || (!sFldsQry.Contains("BillNo,")))
                        {
                            // When the voucher type has a BillNo field, it is read from the header
                            // and added to the ORDER BY. ValidBillNo is fixed at 1 in both
                            // branches, and the note checks do not test it.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BillNo", 1, ref sFltOption))
                            {
                                sFldsQry = sFldsQry + " ,ISNULL(theader.BillNo, '') BillNo,1 ValidBillNo";
                                sOrderqry = sOrderqry + " ,theader.BillNo";
                            }
                            else
                            {
                                sFldsQry = sFldsQry + " ,'' BillNo,1 ValidBillNo";
                            }

                            // BillDate is read in the same way, converted with style 105 and added
                            // to the ORDER BY list. Without the field it is empty text.
                            if (_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BillDate", 1, ref sFltOption))
                            {
                                sFldsQry = sFldsQry + " ,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 105)) BillDate";
                                sOrderqry = sOrderqry + " ,theader.BillDate";
                            }
                            else
                            {
                                sFldsQry = sFldsQry + " ,'' BillDate";
                            }
                        }

                        // Notes use their own query, which is the only one here that receives
                        // iEnableCrDrBodyFldsQuery. Both CN-Purchase and DN-Purchase sections
                        // merge into dtITCSummaryCDNR.
                        DataTable dtITCSummaryPurchases = _BLGSTR2.GetG2CDNRInvoicesforInwardSupplies(iCompanyId, true, bNewGST, objPref, iVoucherType, sBillType, lstPurchaseAmounts, sSEDates, sWhereqry + sTagQry, sWhereqry1, iBizType, sExemptedProds, sFldsQry, sOrderqry, iEnableCrDrBodyFldsQuery, ref sFltOption, iecrdbodyqry, bValidateGSTIN, false);
                        if (dtITCSummaryPurchases != null)
                        {
                            if (dtITCSummaryPurchases.Rows.Count > 0)
                            {
                                if (!(dtITCSummaryCDNR.Columns.Count > 0))
                                {
                                    dtITCSummaryCDNR = dtITCSummaryPurchases.Clone();
                                }
                                dtITCSummaryCDNR.Merge(dtITCSummaryPurchases, true, MissingSchemaAction.Ignore);
                                dtITCSummaryCDNR.AcceptChanges();
                            }
                        }
                    }
                }

                // lstMappedVchTypes lists each voucher type once, so the invalid business type
                // lookup runs at most once per type.
                List<int> lstMappedVchTypes;
                if (lstSD.Count > 0)
                {
                    // From here lstMapping is the sorted lstSD. The voucher-type filter removes
                    // only whole voucher types, so the per-type section counts below equal those
                    // used inside the loop.
                    lstMapping = lstSD;

                    // Every entry already passed the same eleven-name filter, so this step in
                    // effect only collects the distinct voucher types.
                    lstMappedVchTypes = lstMapping.Where(x => (x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP" || x.sSectionName == "CN-Purchase" || x.sSectionName == "DN-Purchase" || x.sSectionName == "ISD" || x.sSectionName == "ISD Purchase" || x.sSectionName == "ISD Credit Note" || x.sSectionName == "Reverse Charge (UR Dealer)" || x.sSectionName == "ECO Referred")).Select(x => x.iVoucherType).Distinct().ToList();

                    // One pass runs per distinct voucher type, including types the section loop
                    // skipped for lacking master 50.
                    for (int i = 0; i < lstMappedVchTypes.Count; i++)
                    {
                        sExemptedProds = string.Empty;
                        sWhereqry1 = string.Empty;
                        sFldsQry = string.Empty;
                        sOrderqry = string.Empty;
                        sWhereqry = string.Empty;

                        iVoucherType = lstMappedVchTypes[i];
                        // The business-type check applies only to voucher types mapped to more
                        // than one section. A type mapped to a single section cannot be in the
                        // wrong section.
                        if (lstMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 1)
                        {
                            // sMappedBusTypes becomes a comma-separated list of the business-type
                            // codes of this voucher type's sections.
                            string sMappedBusTypes = string.Empty;
                            // Gathers all of this voucher type's entries, including B2C and EXP
                            // ones that the section loop skipped.
                            var lstWithBusinessTypes = lstMapping.Where(x => x.iVoucherType == iVoucherType).ToList();
                            if (lstWithBusinessTypes.Count > 0)
                            {
                                // For a voucher type mapped to B2B, IMP and CN-Purchase, the list
                                // becomes "0,3". CN-Purchase has no code and adds nothing.
                                foreach (var item in lstWithBusinessTypes)
                                {
                                    int iBusType = -1;
                                    if (item.sSectionName == "B2B")
                                    {
                                        iBusType = 0;
                                    }
                                    else if (item.sSectionName == "B2C")
                                    {
                                        iBusType = 1;
                                    }
                                    else if (item.sSectionName == "EXP")
                                    {
                                        iBusType = 2;
                                    }
                                    else if (item.sSectionName == "IMP")
                                    {
                                        iBusType = 3;
                                    }

                                    if (iBusType > -1)
                                    {
                                        if (string.IsNullOrEmpty(sMappedBusTypes))
                                        {
                                            sMappedBusTypes = iBusType.ToString();
                                        }
                                        else
                                        {
                                            sMappedBusTypes = sMappedBusTypes + "," + iBusType.ToString();
                                        }
                                    }
                                }
                            }

                            // If none of the sections has a business-type code, for example
                            // CN-Purchase with DN-Purchase, no lookup runs for this voucher type.
                            if (!string.IsNullOrEmpty(sMappedBusTypes))
                            {
                                // The source preference is read again here, and its return value
                                // goes straight into the lookup without a separate failure test.
                                int iDocSave = _BLPref.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref sFltOption);

                                if (iDocSave == 0)
                                {
                                    // With the preference set to voucher header but no
                                    // BusinessTypes field on the voucher, the check falls back to
                                    // the account's business type (value 1).
                                    if (!_BLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref sFltOption))
                                    {
                                        iDocSave = 1;
                                    }
                                }

                                // The lookup receives the caller's date range, the chosen source,
                                // the allowed codes and bNewGST. A new BLGSTR1 instance is made
                                // for each voucher type that reaches this call.
                                DataTable dtInvalidBusinessTypeInvoices = new BLGSTR1().GetInvalidBusinessTypeInvoices(iCompanyId, iVoucherType, sSEDates, iDocSave, 0, sMappedBusTypes, 0, ref sFltOption, bNewGST);

                                if (dtInvalidBusinessTypeInvoices != null)
                                {
                                    if (dtInvalidBusinessTypeInvoices.Rows.Count > 0)
                                    {
                                        if (!(dtInvBusinessTypeList.Columns.Count > 0))
                                        {
                                            dtInvBusinessTypeList = dtInvalidBusinessTypeInvoices.Clone();
                                        }
                                        dtInvBusinessTypeList.Merge(dtInvalidBusinessTypeInvoices, true, MissingSchemaAction.Ignore);
                                        dtInvBusinessTypeList.AcceptChanges();
                                    }
                                }
                            }
                        }
                    }
                }

                // The method stops only when there are no vouchers, no statement data and no
                // business-type errors. A statement with no matching vouchers still goes on to
                // reconciliation.
                if (dtITCSummaryData.Rows.Count <= 0 && dtITCSummaryB2B.Rows.Count <= 0 && dtITCSummaryECO.Rows.Count <= 0 && dtITCSummaryIMPGSEZ.Rows.Count <= 0 && dtITCSummaryCDNR.Rows.Count <= 0 && dtITCSummaryISD.Rows.Count <= 0 && dtITCSummaryRCM.Rows.Count <= 0 && (_G2BJsonData == null || _G2BJsonData.data == null) && _G2BExcelData == null && !(dtInvBusinessTypeList.Rows.Count > 0))
                {
                    // In this method Message is set only on this path. The other early returns
                    // leave it as the new model had it.
                    mdlReco.Message = "No data found";
                    return mdlReco;
                }

                // lstData holds every B2B/IMP line converted from the table, lstDataFiltered the
                // lines the validation loop walks, and lstDataFiltered2 the lines the report
                // grouping reads later.
                List<B2BIMPRCMInvoices> lstData = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstDataFiltered = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstDataFiltered2 = new List<B2BIMPRCMInvoices>();

                // lstData1 holds registered and OIDAR notes, lstData1Filtered their report input,
                // and lstData1Filtered1 and 3 their ITC-available and not-available parts.
                // lstData1Filtered2 holds the UAD-receiver notes, which are split the same way
                // into 4 and 5.
                List<CDNRCDNURInvoices> lstData1 = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered1 = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered2 = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered3 = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered4 = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstData1Filtered5 = new List<CDNRCDNURInvoices>();

                // lstRcmData holds the reverse-charge lines. It is validated, and the same list is
                // then grouped for the report rows.
                List<B2BIMPRCMInvoices> lstRcmData = new List<B2BIMPRCMInvoices>();
                // lstMainErrs collects voucher-level text, one string per failing voucher, plus
                // the single block of business-type messages.
                List<string> lstMainErrs = new List<string>();
                // lstAllMainErrs is the final ordered list that is joined into the log text.
                List<string> lstAllMainErrs = new List<string>();
                // lstNonExemptedProducts gathers one ValidateProduct for each line sent to it from
                // the invoice, reverse-charge and note groups, for the product validator that runs
                // after all the loops.
                List<ValidateProduct> lstNonExemptedProducts = new List<ValidateProduct>();
                // lstMainErrs4 gathers account-level GSTIN messages. These repeat for each voucher
                // of the same account until they are made distinct.
                List<string> lstMainErrs4 = new List<string>();
                List<InvalidBusinessTypeInvoices> lstInvalidBizInvs = new List<InvalidBusinessTypeInvoices>();

                if (dtInvBusinessTypeList.Rows.Count > 0)
                {
                    // ConvertToList maps each table row to an InvalidBusinessTypeInvoices object,
                    // and these objects drive the messages below.
                    lstInvalidBizInvs = _BLGen.ConvertToList<InvalidBusinessTypeInvoices>(dtInvBusinessTypeList);

                    if (lstInvalidBizInvs.Count > 0)
                    {
                        List<string> lstVendorOrCust = new List<string>();
                        // Distinct uses the type's equality. Repeated account-level messages are
                        // suppressed separately through lstVendorOrCust.
                        lstInvalidBizInvs = lstInvalidBizInvs.Distinct().ToList();
                        // If making the rows distinct leaves none, no business-type message is
                        // built.
                        if (lstInvalidBizInvs.Count > 0)
                        {
                            string sInvBizInv = string.Empty;
                            foreach (var itmInvBiz in lstInvalidBizInvs)
                            {
                                // LogType 0 reports the voucher. Any other value reports the
                                // account, and each account only once.
                                if (itmInvBiz.LogType == 0)
                                {
                                    // For voucher type PI and number 15 this appends "[VoucherType
                                    // : PI and VoucherNo : 15] Business Type is not valid as per
                                    // GST preferences mapping." followed by a line break.
                                    sInvBizInv = sInvBizInv + "[VoucherType : " + itmInvBiz.VName + " and VoucherNo : " + itmInvBiz.InvNo + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                }
                                else
                                {
                                    // Account-level rows without an account name produce no
                                    // message at all.
                                    if (!string.IsNullOrEmpty(itmInvBiz.CustomerVendor))
                                    {
                                        // lstVendorOrCust records each account name once, so a
                                        // second row for the same account is skipped even if its
                                        // code differs.
                                        if (!lstVendorOrCust.Any(x => x == itmInvBiz.CustomerVendor))
                                        {
                                            lstVendorOrCust.Add(itmInvBiz.CustomerVendor);
                                            string myvoucher = string.Empty;
                                            if (!string.IsNullOrEmpty(itmInvBiz.CustomerVendorCode))
                                            {
                                                // A code of V01 turns the prefix into "[Account Name
                                                // : Vendor A (V01)]". Without a code the parentheses
                                                // are left out.
                                                myvoucher = " (" + itmInvBiz.CustomerVendorCode + ")";
                                            }
                                            sInvBizInv = sInvBizInv + "[Account Name : " + itmInvBiz.CustomerVendor + myvoucher + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(sInvBizInv))
                            {
                                // All business-type messages enter lstMainErrs as one string,
                                // ahead of any voucher message added later.
                                lstMainErrs.Add(sInvBizInv);
                            }
                        }
                    }
                }

                // The same flag is later handed to the product validator, so the HSN checks in
                // these loops and in the validator run under the same setting.
                bool bIgnoreSpecialChar = true;

                if (dtITCSummaryData != null)
                {
                    if (dtITCSummaryData.Rows.Count > 0)
                    {
                        // The table rows become B2BIMPRCMInvoices objects. Later changes such as
                        // iStatus and InvValue are made on these objects, which the derived lists
                        // share.
                        lstData = _BLGen.ConvertToList<B2BIMPRCMInvoices>(dtITCSummaryData);

                        // ProdCategory is the query's name ("Capital Goods", "Non-GST", ...),
                        // parsed without its spaces and hyphens. Enum.Parse throws for an empty
                        // name (a category the queries do not name); the catch below would then
                        // end the whole method with only the defaults filled in.
                        lstNonExemptedProducts = lstNonExemptedProducts.Concat(lstData.Select(x => new ValidateProduct { iType = x.ProdType.ToD(), iCategory = (int)Enum.Parse(typeof(ProductCategory), x.ProdCategory.Replace(" ", "").Replace("-", "")), sHSN = x.HSN, sInvNo = x.InvNo, sUnit = x.Units, sFUnit = x.FUnits, sProduct = x.Product }).ToList()).ToList();

                        lstDataFiltered = lstData.Where(x => x.InvNo != "999999999999" || x.InvNo != "Totals").ToList();

                        if (lstDataFiltered.Count > 0)
                        {
                            // smycmpterr and s101mycmpterr hold the number and name of the last
                            // voucher checked. They start empty, so the first row normally starts
                            // a new voucher.
                            string smycmpterr = string.Empty;
                            string s101mycmpterr = string.Empty;
                            // my walks every line, but only a line that starts a new number/name
                            // pair triggers validation.
                            for (int my = 0; my < lstDataFiltered.Count; my++)
                            {
                                string sVoucherNo = lstDataFiltered[my].InvNo;
                                string sVName = lstDataFiltered[my].VName;

                                // Rows come ordered by voucher, so one voucher's lines are
                                // adjacent. Validation runs once per voucher name and number
                                // change. Every line of that voucher is checked together, and the
                                // loop skips the rest of the run.
                                if (smycmpterr != sVoucherNo || s101mycmpterr != sVName)
                                {
                                    // myerr collects all messages for this voucher. It is added to
                                    // lstMainErrs only when the voucher fails.
                                    string myerr = string.Empty;
                                    bool bValidInvoice = true;
                                    // The number check runs before any line is examined. If it
                                    // fails, bValidInvoice is already false, so the line loop ends
                                    // after the first line's checks.
                                    if (!_BusEntities.IsValidVoucherNo(sVoucherNo))
                                    {
                                        bValidInvoice = false;
                                        myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    // The voucher's lines are found by number and name across the
                                    // whole list, so lines that are not adjacent are still checked
                                    // together.
                                    List<B2BIMPRCMInvoices> lstDataFiltered1 = lstDataFiltered.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();

                                    // z walks the voucher's lines in list order. The first line
                                    // also carries the voucher-level checks.
                                    for (int z = 0; z < lstDataFiltered1.Count; z++)
                                    {
                                        // Voucher-level checks run only for the first line because
                                        // they read fields that the lines of one voucher share.
                                        // The line-level checks after this block run for every
                                        // line.
                                        if (z == 0)
                                        {
                                            // A voucher mixing IGST with CGST/SGST is rejected at
                                            // once. The break skips every other check, so only
                                            // this message is logged for it.
                                            if (lstDataFiltered1.Sum(x => x.IGST) > 0 && lstDataFiltered1.Sum(x => x.CGST + x.SGST) > 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }

                                            // Non-GST lines skip the vendor type, GSTIN and
                                            // taxpayer-type checks. The state, place-of-supply,
                                            // bill number, IGST and bank checks below still run
                                            // for them.
                                            if (lstDataFiltered1[z].ProdCategory != "Non-GST")
                                            {
                                                // ValidCustomerType comes from the query. A value of
                                                // 0 fails the voucher with a vendor type message.
                                                if (lstDataFiltered1[z].ValidCustomerType == 0)
                                                {
                                                    bValidInvoice = false;
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Vendor Type is not valid." + Environment.NewLine;
                                                }

                                                // UAD receivers skip the GSTIN checks. Every other
                                                // taxpayer type is checked unless the product
                                                // category is Reverse Charge.
                                                if (lstDataFiltered1[z].TypeofTaxpayers != (int)TypeofTaxpayer.UADReceiver)
                                                {
                                                    if (lstDataFiltered1[z].ProdCategory != "Reverse Charge")
                                                    {
                                                        if (lstDataFiltered1[z].ValidGSTIN == 0 && lstDataFiltered1[z].ProdCategory != "Non-GST")
                                                        {
                                                            bValidInvoice = false;
                                                            // myvoucher adds the account code in parentheses to
                                                            // account-level messages, as in "[Account Name :
                                                            // Vendor A (V01)]".
                                                            string myvoucher = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstDataFiltered1[z].CustomerVendorCode))
                                                            {
                                                                myvoucher = " (" + lstDataFiltered1[z].CustomerVendorCode + ")";
                                                            }

                                                            // For B2B rows a missing GSTIN is reported as "can
                                                            // not be empty". For other business types, such as
                                                            // IMP, the wording depends on the taxpayer type.
                                                            if (lstDataFiltered1[z].BusinessType == "B2B")
                                                            {
                                                                // With GSTIN validation on the voucher, the error is
                                                                // reported per voucher. Otherwise it is reported
                                                                // once per account through lstMainErrs4, which is
                                                                // de-duplicated later.
                                                                if (lstDataFiltered1[z].ValidateGSTIN == 1)
                                                                {
                                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                                }
                                                                else
                                                                {
                                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[z].CustomerVendor + myvoucher + "] GSTIN can not be empty." + Environment.NewLine);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // SEZ and URP vendors get "can not be empty". Any
                                                                // other taxpayer type on a non-B2B row gets "must be
                                                                // empty".
                                                                if (lstDataFiltered1[z].TypeofTaxpayers == (int)TypeofTaxpayer.SEZ || lstDataFiltered1[z].TypeofTaxpayers == (int)TypeofTaxpayer.URP)
                                                                {
                                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[z].CustomerVendor + myvoucher + "] GSTIN can not be empty." + Environment.NewLine);
                                                                }
                                                                else
                                                                {
                                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[z].CustomerVendor + myvoucher + "] GSTIN must be empty." + Environment.NewLine);
                                                                }
                                                            }
                                                        }

                                                        // A GSTIN that the query already marked valid is
                                                        // checked again for format by IsValidGSTIN. Only B2B
                                                        // rows outside Non-GST get this second check.
                                                        if (lstDataFiltered1[z].ValidGSTIN == 1 && lstDataFiltered1[z].BusinessType == "B2B" && lstDataFiltered1[z].ProdCategory != "Non-GST")
                                                        {
                                                            if (!_BusEntities.IsValidGSTIN(lstDataFiltered1[z].GSTIN))
                                                            {
                                                                bValidInvoice = false;
                                                                string myvoucher = string.Empty;
                                                                if (!string.IsNullOrEmpty(lstDataFiltered1[z].CustomerVendorCode))
                                                                {
                                                                    myvoucher = " (" + lstDataFiltered1[z].CustomerVendorCode + ")";
                                                                }

                                                                if (lstDataFiltered1[z].ValidateGSTIN == 1)
                                                                {
                                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                                }
                                                                else
                                                                {
                                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[z].CustomerVendor + myvoucher + "] GSTIN is not valid." + Environment.NewLine);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // The taxpayer-type check sits outside the
                                                // UAD-receiver branch, so it applies to every line
                                                // that is not Non-GST.
                                                if (lstDataFiltered1[z].ValidTypeofTaxpayers == 0)
                                                {
                                                    bValidInvoice = false;
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                                }
                                            }

                                            // The account-state check applies only when the
                                            // voucher does not validate GSTIN, and never to IMP
                                            // rows or OIDAR vendors. An iState of 0 or less fails
                                            // it.
                                            if (lstDataFiltered1[z].ValidateGSTIN == 0 && lstDataFiltered1[z].iState <= 0 && lstDataFiltered1[z].BusinessType != "IMP" && lstDataFiltered1[z].TypeofTaxpayers != (int)TypeofTaxpayer.OIDAR)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] State/StateName is not selected in Accounts master." + Environment.NewLine;
                                            }

                                            // The message wording follows ValidateGSTIN: 1 names
                                            // GSTIN State, and any other value names Place of
                                            // Supply.
                                            if (lstDataFiltered1[z].ValidPlaceofSupply == 0)
                                            {
                                                bValidInvoice = false;
                                                if (lstDataFiltered1[z].ValidateGSTIN == 1)
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN State is not selected." + Environment.NewLine;
                                                }
                                                else
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Place of Supply is not selected." + Environment.NewLine;
                                                }
                                            }

                                            // A bill number is required only for B2B and IMP rows.
                                            // ValidBillNo 0 comes from a missing or blank Bill_No
                                            // mapping or from an empty header value.
                                            if ((lstDataFiltered1[z].BusinessType == "B2B" || lstDataFiltered1[z].BusinessType == "IMP") && lstDataFiltered1[z].ValidBillNo == 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Bill No can not be empty." + Environment.NewLine;
                                            }

                                            // ValidIsIGST is 0 only where the query computed it
                                            // that way, as for IMP rows without IGST set, and it
                                            // fails the voucher.
                                            if (lstDataFiltered1[z].ValidIsIGST == 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Is IGST must be Yes." + Environment.NewLine;
                                            }

                                            // Lines posted to a bank account must be a Service
                                            // product in category Normal with TypeofPurchase
                                            // "Taxable Supply(T4)". A Goods line, or any other
                                            // purchase type, fails.
                                            if (lstDataFiltered1[z].AccountType == (int)AccountTypes.Bank)
                                            {
                                                if (!(lstDataFiltered1[z].ProdType == "Service" && lstDataFiltered1[z].ProdCategory == "Normal") || lstDataFiltered1[z].TypeofPurchase != "Taxable Supply(T4)")
                                                {
                                                    bValidInvoice = false;
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] ProductType or ProductCategory or TypeofPurchase value is not valid for Bank Account Type." + Environment.NewLine;
                                                }
                                            }
                                        }

                                        // From here on the checks run for every line of the
                                        // voucher, not only the first.
                                        if (lstDataFiltered1[z].ValidRate == 0)
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }

                                        // This per-line test catches a single line that carries
                                        // both CGST/SGST and IGST.
                                        if (lstDataFiltered1[z].CGST + lstDataFiltered1[z].SGST > 0 && lstDataFiltered1[z].IGST > 0)
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }

                                        // Exempted, Non-GST and Nil lines skip the product check.
                                        // Lines in any other category fail when ValidProduct is 0.
                                        if (lstDataFiltered1[z].ProdCategory != "Exempted" && lstDataFiltered1[z].ProdCategory != "Non-GST" && lstDataFiltered1[z].ProdCategory != "Nil")
                                        {
                                            if (lstDataFiltered1[z].ValidProduct == 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[z].VName + " and VoucherNo : " + sVoucherNo + " (b2b)] Product Category is not valid." + Environment.NewLine;
                                            }
                                        }

                                        // bIgnoreSpecialChar is always true here, so the HSN check
                                        // always runs. HSN must be 2 to 8 digits. Services
                                        // (ProdType "Y" or "Service") must start with 99 and goods
                                        // must not. These failures reject the voucher without
                                        // adding a message.
                                        if (bIgnoreSpecialChar || !string.IsNullOrWhiteSpace(lstDataFiltered1[z].HSN.Trim()))
                                        {
                                            // For example, "9983" passes for a service and "8471"
                                            // passes for goods. "8471" fails for a service and
                                            // "99" fails for goods. "84.71", or a code longer than
                                            // eight digits, fails the format test.
                                            if ((!string.IsNullOrEmpty(lstDataFiltered1[z].HSN)) && (!string.IsNullOrWhiteSpace(lstDataFiltered1[z].HSN)) && _BLGen.GetSpecialCharIndexforHSNSAC(lstDataFiltered1[z].HSN) <= -1 && (lstDataFiltered1[z].HSN.All(Char.IsDigit)) && lstDataFiltered1[z].HSN.Length <= 8 && lstDataFiltered1[z].HSN.Length >= 2)
                                            {
                                                if (lstDataFiltered1[z].ProdType == "Y" || lstDataFiltered1[z].ProdType == "Service")
                                                {
                                                    if (!lstDataFiltered1[z].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstDataFiltered1[z].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bValidInvoice = false;
                                            }
                                        }

                                        // Goods lines, meaning any ProdType other than "Y" or
                                        // "Service", need a non-empty FUnits.
                                        if ((lstDataFiltered1[z].ProdType != "Y" && lstDataFiltered1[z].ProdType != "Service"))
                                        {
                                            if (string.IsNullOrEmpty(lstDataFiltered1[z].FUnits.Trim()))
                                            {
                                                bValidInvoice = false;
                                            }
                                        }

                                        // A line with FUnits but empty Units also fails. A line
                                        // with neither passes this test.
                                        if (string.IsNullOrEmpty(lstDataFiltered1[z].Units.Trim()) && !string.IsNullOrEmpty(lstDataFiltered1[z].FUnits.Trim()))
                                        {
                                            bValidInvoice = false;
                                        }

                                        // Checks stop at the first failing line, so a voucher
                                        // reports only the messages gathered up to that line.
                                        if (!bValidInvoice)
                                        {
                                            break;
                                        }
                                    }

                                    // When only the silent HSN or unit checks failed, myerr is
                                    // empty and an empty string is still added, so that voucher
                                    // adds nothing to the log text.
                                    if (!bValidInvoice)
                                    {
                                        lstMainErrs.Add(myerr);
                                        // Every line with this number and name is marked, so the
                                        // voucher is flagged as one unit.
                                        List<B2BIMPRCMInvoices> lstSelectedInvs = lstDataFiltered.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();
                                        // Every line of a failing voucher gets iStatus 0, not only
                                        // the line that failed.
                                        foreach (var item in lstSelectedInvs)
                                        {
                                            item.iStatus = 0;
                                        }
                                    }
                                    // Recording the last voucher makes the lines that follow it
                                    // skip validation. A later line of the same voucher that is
                                    // not adjacent would start validation again.
                                    smycmpterr = sVoucherNo;
                                    s101mycmpterr = sVName;
                                }
                            }

                            if (lstDataFiltered.Count > 0)
                            {
                                // lstDataFiltered2 holds the same objects, so the iStatus marks
                                // made above travel with them into the grouping further down.
                                lstDataFiltered2 = lstDataFiltered.Where(x => x.InvNo != "999999999999" || x.InvNo != "Totals").ToList();
                            }
                        }
                    }
                }

                if (dtITCSummaryRCM != null)
                {
                    if (dtITCSummaryRCM.Rows.Count > 0)
                    {
                        // Reverse-charge lines are converted in the same way. These objects are
                        // what the reverse-charge report grouping reads later.
                        lstRcmData = _BLGen.ConvertToList<B2BIMPRCMInvoices>(dtITCSummaryRCM);

                        // Reverse-charge lines go to the product list too, so the product
                        // validator checks their HSN and unit data as well.
                        lstNonExemptedProducts = lstNonExemptedProducts.Concat(lstRcmData.Select(x => new ValidateProduct { iType = x.ProdType.ToD(), iCategory = (int)Enum.Parse(typeof(ProductCategory), x.ProdCategory.Replace(" ", "").Replace("-", "")), sHSN = x.HSN, sInvNo = x.InvNo, sUnit = x.Units, sFUnit = x.FUnits, sProduct = x.Product }).ToList()).ToList();

                        if (lstRcmData.Count > 0)
                        {
                            string smycmpterr = string.Empty;
                            string s101mycmpterr = string.Empty;
                            for (int my = 0; my < lstRcmData.Count; my++)
                            {
                                string sVoucherNo = lstRcmData[my].InvNo;
                                string sVName = lstRcmData[my].VName;

                                // This uses the same voucher-change test as the B2B loop:
                                // validation runs once for each run of lines that share a number
                                // and name.
                                if (smycmpterr != sVoucherNo || s101mycmpterr != sVName)
                                {
                                    string myerr = string.Empty;
                                    bool bValidInvoice = true;

                                    if (!_BusEntities.IsValidVoucherNo(sVoucherNo))
                                    {
                                        bValidInvoice = false;
                                        myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    // The voucher's lines are collected across the whole
                                    // reverse-charge list.
                                    List<B2BIMPRCMInvoices> lstDataFiltered1 = lstRcmData.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();

                                    for (int my1 = 0; my1 < lstDataFiltered1.Count; my1++)
                                    {
                                        if (my1 == 0)
                                        {
                                            // A voucher that mixes IGST with CGST/SGST is rejected
                                            // with only this message, as in the B2B loop.
                                            if (lstDataFiltered1.Sum(x => x.IGST) > 0 && lstDataFiltered1.Sum(x => x.CGST + x.SGST) > 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }

                                            // Here a ValidGSTIN of 0 produces "GSTIN must be
                                            // empty", the reverse of the B2B wording. The
                                            // account-level message adds "(Reverse Charge (UR
                                            // Dealer))".
                                            if (lstDataFiltered1[my1].ValidGSTIN == 0)
                                            {
                                                bValidInvoice = false;
                                                string myvoucher = string.Empty;
                                                if (!string.IsNullOrEmpty(lstDataFiltered1[my1].CustomerVendorCode))
                                                {
                                                    myvoucher = " (" + lstDataFiltered1[my1].CustomerVendorCode + ")";
                                                }
                                                if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN must be empty." + Environment.NewLine;
                                                }
                                                else
                                                {
                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[my1].CustomerVendor + myvoucher + "] GSTIN must be empty (Reverse Charge (UR Dealer))." + Environment.NewLine);
                                                }
                                            }

                                            // Place of supply is checked with the same two
                                            // wordings as in the B2B loop. This loop has no
                                            // vendor-type, state, bill number, IGST, bank or
                                            // product-category check.
                                            if (lstDataFiltered1[my1].ValidPlaceofSupply == 0)
                                            {
                                                bValidInvoice = false;
                                                if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN State is not selected." + Environment.NewLine;
                                                }
                                                else
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Place of Supply is not selected." + Environment.NewLine;
                                                }
                                            }
                                        }

                                        // The rate, mixed-tax, HSN and unit checks run per line
                                        // exactly as in the B2B loop.
                                        if (lstDataFiltered1[my1].ValidRate == 0)
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }

                                        if (lstDataFiltered1[my1].CGST + lstDataFiltered1[my1].SGST > 0 && lstDataFiltered1[my1].IGST > 0)
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }

                                        if (bIgnoreSpecialChar || !string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN.Trim()))
                                        {
                                            if ((!string.IsNullOrEmpty(lstDataFiltered1[my1].HSN)) && (!string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN)) && _BLGen.GetSpecialCharIndexforHSNSAC(lstDataFiltered1[my1].HSN) <= -1 && (lstDataFiltered1[my1].HSN.All(Char.IsDigit)) && lstDataFiltered1[my1].HSN.Length <= 8 && lstDataFiltered1[my1].HSN.Length >= 2)
                                            {
                                                if (lstDataFiltered1[my1].ProdType == "Y" || lstDataFiltered1[my1].ProdType == "Service")
                                                {
                                                    if (!lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bValidInvoice = false;
                                            }
                                        }

                                        if ((lstDataFiltered1[my1].ProdType != "Y" && lstDataFiltered1[my1].ProdType != "Service"))
                                        {
                                            if (string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                            {
                                                bValidInvoice = false;
                                            }
                                        }

                                        if (string.IsNullOrEmpty(lstDataFiltered1[my1].Units.Trim()) && !string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                        {
                                            bValidInvoice = false;
                                        }

                                        if (!bValidInvoice)
                                        {
                                            break;
                                        }
                                    }

                                    // A failing reverse-charge voucher adds its text and marks all
                                    // its lines with iStatus 0, as the B2B loop does.
                                    if (!bValidInvoice)
                                    {
                                        lstMainErrs.Add(myerr);
                                        List<B2BIMPRCMInvoices> lstSelectedInvs = lstRcmData.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();
                                        foreach (var item in lstSelectedInvs)
                                        {
                                            item.iStatus = 0;
                                        }
                                    }

                                    smycmpterr = sVoucherNo;
                                    s101mycmpterr = sVName;
                                }
                            }

                            if (lstRcmData.Count > 0)
                            {
                                lstRcmData = lstRcmData.Where(x => x.InvNo != "999999999999" || x.InvNo != "Totals").ToList();
                            }
                        }
                    }
                }

                if (dtITCSummaryCDNR != null)
                {
                    if (dtITCSummaryCDNR.Rows.Count > 0)
                    {
                        // lstData2 holds every note line from the merged table. It is split by
                        // taxpayer type right after this.
                        List<CDNRCDNURInvoices> lstData2 = _BLGen.ConvertToList<CDNRCDNURInvoices>(dtITCSummaryCDNR);

                        // Only registered and OIDAR notes go through the full GSTIN and
                        // place-of-supply checks. UAD-receiver notes take the shorter path below,
                        // where a GSTIN must be absent and the invoice value must be positive.
                        // Notes of any other taxpayer type are dropped here.
                        lstData1 = lstData2.Where(x => x.TypeofTaxpayers == (int)TypeofTaxpayer.Registered || x.TypeofTaxpayers == (int)TypeofTaxpayer.OIDAR).ToList();
                        // lstData22 takes the UAD-receiver notes for the shorter checks further
                        // down.
                        List<CDNRCDNURInvoices> lstData22 = lstData2.Where(x => x.TypeofTaxpayers == (int)TypeofTaxpayer.UADReceiver).ToList();

                        if (lstData1.Count > 0)
                        {
                            // Only note lines that have a Product are sent to the product
                            // validator. In the B2B and reverse-charge lists every line is sent.
                            lstNonExemptedProducts = lstNonExemptedProducts.Concat(lstData1.Where(x => x.Product != null).Select(x => new ValidateProduct { iType = x.ProdType.ToD(), iCategory = (int)Enum.Parse(typeof(ProductCategory), x.ProdCategory.Replace(" ", "").Replace("-", "")), sHSN = x.HSN, sInvNo = x.InvNo, sUnit = x.Units, sFUnit = x.FUnits, sProduct = x.Product }).ToList()).ToList();

                            if (lstData1.Count > 0)
                            {
                                string smycmpterr = string.Empty;
                                string s101mycmpterr = string.Empty;
                                for (int my = 0; my < lstData1.Count; my++)
                                {
                                    string sVoucherNo = lstData1[my].InvNo;
                                    string sVName = lstData1[my].VName;

                                    if (smycmpterr != sVoucherNo || s101mycmpterr != sVName)
                                    {
                                        string myerr = string.Empty;
                                        bool bValidInvoice = true;

                                        if (!_BusEntities.IsValidVoucherNo(sVoucherNo))
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }

                                        // The lines of one note are gathered by number and name
                                        // across the registered/OIDAR list.
                                        List<CDNRCDNURInvoices> lstDataFiltered1 = lstData1.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();

                                        for (int my1 = 0; my1 < lstDataFiltered1.Count; my1++)
                                        {
                                            if (my1 == 0)
                                            {
                                                if (lstDataFiltered1.Sum(x => x.IGST) > 0 && lstDataFiltered1.Sum(x => x.CGST + x.SGST) > 0)
                                                {
                                                    bValidInvoice = false;
                                                    myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                    break;
                                                }

                                                // Non-GST notes skip the GSTIN checks. The
                                                // place-of-supply check below still runs for them.
                                                if (lstDataFiltered1[my1].ProdCategory != "Non-GST")
                                                {
                                                    if (lstDataFiltered1[my1].TypeofTaxpayers != (int)TypeofTaxpayer.UADReceiver)
                                                    {
                                                        if (lstDataFiltered1[my1].ProdCategory != "Reverse Charge")
                                                        {
                                                            if (lstDataFiltered1[my1].ValidGSTIN == 0 && lstDataFiltered1[my1].ProdCategory != "Non-GST")
                                                            {
                                                                bValidInvoice = false;
                                                                string myvoucher = string.Empty;
                                                                if (!string.IsNullOrEmpty(lstDataFiltered1[my1].CustomerVendorCode))
                                                                {
                                                                    myvoucher = " (" + lstDataFiltered1[my1].CustomerVendorCode + ")";
                                                                }

                                                                if (lstDataFiltered1[my1].BusinessType == "B2B")
                                                                {
                                                                    if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                                    {
                                                                        myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                                    }
                                                                    else
                                                                    {
                                                                        lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[my1].CustomerVendor + myvoucher + "] GSTIN can not be empty." + Environment.NewLine);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (lstDataFiltered1[my1].TypeofTaxpayers == (int)TypeofTaxpayer.SEZ || lstDataFiltered1[my1].TypeofTaxpayers == (int)TypeofTaxpayer.URP)
                                                                    {
                                                                        lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[my1].CustomerVendor + myvoucher + "] GSTIN can not be empty." + Environment.NewLine);
                                                                    }
                                                                    else
                                                                    {
                                                                        lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[my1].CustomerVendor + myvoucher + "] GSTIN must be empty." + Environment.NewLine);
                                                                    }
                                                                }
                                                            }
                                                            // For notes, a GSTIN with a bad format always adds a
                                                            // voucher-level message, whatever ValidateGSTIN
                                                            // holds.
                                                            if (lstDataFiltered1[my1].ValidGSTIN == 1 && lstDataFiltered1[my1].BusinessType == "B2B" && lstDataFiltered1[my1].ProdCategory != "Non-GST")
                                                            {
                                                                if (!_BusEntities.IsValidGSTIN(lstDataFiltered1[my1].GSTIN))
                                                                {
                                                                    bValidInvoice = false;

                                                                    if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                                    {
                                                                        myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN is not valid." + Environment.NewLine;
                                                                    }
                                                                    else
                                                                    {
                                                                        myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN is not valid." + Environment.NewLine;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // Place of supply is not checked for IMP notes. Any
                                                // other note fails when ValidPlaceofSupply is 0.
                                                if (lstDataFiltered1[my1].ValidPlaceofSupply == 0 && lstDataFiltered1[my1].BusinessType != "IMP")
                                                {
                                                    bValidInvoice = false;
                                                    if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                    {
                                                        myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN State is not selected." + Environment.NewLine;
                                                    }
                                                    else
                                                    {
                                                        myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Place of Supply is not selected." + Environment.NewLine;
                                                    }
                                                }
                                            }

                                            if (lstDataFiltered1[my1].ValidRate == 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Tax Rate is not valid." + Environment.NewLine;
                                            }

                                            if (lstDataFiltered1[my1].CGST + lstDataFiltered1[my1].SGST > 0 && lstDataFiltered1[my1].IGST > 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            }

                                            // Note lines without a product skip the HSN and unit
                                            // checks entirely.
                                            if (!string.IsNullOrEmpty(lstDataFiltered1[my1].Product))
                                            {
                                                if (bIgnoreSpecialChar || !string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN.Trim()))
                                                {
                                                    if ((!string.IsNullOrEmpty(lstDataFiltered1[my1].HSN)) && (!string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN)) && _BLGen.GetSpecialCharIndexforHSNSAC(lstDataFiltered1[my1].HSN) <= -1 && (lstDataFiltered1[my1].HSN.All(Char.IsDigit)) && lstDataFiltered1[my1].HSN.Length <= 8 && lstDataFiltered1[my1].HSN.Length >= 2)
                                                    {
                                                        if (lstDataFiltered1[my1].ProdType == "Y" || lstDataFiltered1[my1].ProdType == "Service")
                                                        {
                                                            if (!lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                            {
                                                                bValidInvoice = false;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                            {
                                                                bValidInvoice = false;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }

                                                if ((lstDataFiltered1[my1].ProdType != "Y" && lstDataFiltered1[my1].ProdType != "Service"))
                                                {
                                                    if (string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                                    {
                                                        bValidInvoice = false;
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(lstDataFiltered1[my1].Units.Trim()) && !string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                                {
                                                    bValidInvoice = false;
                                                }
                                            }

                                            if (!bValidInvoice)
                                            {
                                                break;
                                            }
                                        }

                                        if (!bValidInvoice)
                                        {
                                            // Failing notes add their text and mark their lines
                                            // with iStatus 0 by the same rules as invoices.
                                            lstMainErrs.Add(myerr);
                                            List<CDNRCDNURInvoices> lstSelectedInvs = lstData1.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();
                                            foreach (var item in lstSelectedInvs)
                                            {
                                                item.iStatus = 0;
                                            }
                                        }
                                        smycmpterr = sVoucherNo;
                                        s101mycmpterr = sVName;
                                    }
                                }
                            }

                            if (lstData1.Count > 0)
                            {
                                lstData1Filtered = lstData1.Where(x => x.InvNo != "999999999999" || x.InvNo != "Totals").ToList();
                            }
                        }

                        // UAD-receiver notes get shorter checks: no GSTIN allowed, a positive
                        // total value, and the rate, tax and product checks.
                        if (lstData22.Count > 0)
                        {
                            // As for the other notes, only lines with a product reach the product
                            // validator.
                            lstNonExemptedProducts = lstNonExemptedProducts.Concat(lstData22.Where(x => x.Product != null).Select(x => new ValidateProduct { iType = x.ProdType.ToD(), iCategory = (int)Enum.Parse(typeof(ProductCategory), x.ProdCategory.Replace(" ", "").Replace("-", "")), sHSN = x.HSN, sInvNo = x.InvNo, sUnit = x.Units, sFUnit = x.FUnits, sProduct = x.Product }).ToList()).ToList();

                            string smycmpterr = string.Empty;
                            string s101mycmpterr = string.Empty;
                            for (int my = 0; my < lstData22.Count; my++)
                            {
                                string sVoucherNo = lstData22[my].InvNo;
                                string sVName = lstData22[my].VName;

                                if (smycmpterr != sVoucherNo || s101mycmpterr != sVName)
                                {
                                    string myerr = string.Empty;
                                    bool bValidInvoice = true;

                                    if (!_BusEntities.IsValidVoucherNo(sVoucherNo))
                                    {
                                        bValidInvoice = false;
                                        myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    // Collects the lines of one UAD note across the whole UAD
                                    // list.
                                    List<CDNRCDNURInvoices> lstDataFiltered1 = lstData22.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();
                                    // The invoice value is summed over all lines of the note
                                    // before any line is checked, so the dInvVal <= 0 test applies
                                    // to the whole document.
                                    double dInvVal = lstData22.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).Sum(y => y.InvValue);

                                    for (int my1 = 0; my1 < lstDataFiltered1.Count; my1++)
                                    {
                                        if (my1 == 0)
                                        {
                                            if (lstDataFiltered1.Sum(x => x.IGST) > 0 && lstDataFiltered1.Sum(x => x.CGST + x.SGST) > 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + sVName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }

                                            // Any GSTIN other than an empty string fails,
                                            // including a null value, because null does not equal
                                            // "".
                                            if (lstDataFiltered1[my1].GSTIN != "")
                                            {
                                                bValidInvoice = false;

                                                string myvoucher = string.Empty;
                                                if (!string.IsNullOrEmpty(lstDataFiltered1[my1].CustomerVendorCode))
                                                {
                                                    myvoucher = " (" + lstDataFiltered1[my1].CustomerVendorCode + ")";
                                                }

                                                // With ValidateGSTIN set to 1 the voucher is
                                                // reported. Otherwise the account gets one message
                                                // through lstMainErrs4.
                                                if (lstDataFiltered1[my1].ValidateGSTIN == 1)
                                                {
                                                    myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GSTIN must be empty." + Environment.NewLine;
                                                }
                                                else
                                                {
                                                    lstMainErrs4.Add("[Account Name : " + lstDataFiltered1[my1].CustomerVendor + myvoucher + "] GSTIN must be empty." + Environment.NewLine);
                                                }
                                            }

                                            // For UAD notes, the rate and mixed-tax checks sit
                                            // inside the first-line block, so they run only on the
                                            // first line. In the other loops these checks run on
                                            // every line.
                                            if (lstDataFiltered1[my1].ValidRate == 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Tax Rate is not valid." + Environment.NewLine;
                                            }

                                            if (lstDataFiltered1[my1].CGST + lstDataFiltered1[my1].SGST > 0 && lstDataFiltered1[my1].IGST > 0)
                                            {
                                                bValidInvoice = false;
                                                myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            }
                                        }

                                        // The total is tested on each line, but the loop breaks
                                        // after the first failure, so the message appears once.
                                        // For example, lines of 300 and -300 sum to 0 and the note
                                        // fails.
                                        if (dInvVal <= 0)
                                        {
                                            bValidInvoice = false;
                                            myerr = myerr + "[VoucherType : " + lstDataFiltered1[my1].VName + " and VoucherNo : " + sVoucherNo + "] Invoice Value is not valid." + Environment.NewLine;
                                        }

                                        if (!string.IsNullOrEmpty(lstDataFiltered1[my1].Product))
                                        {
                                            if (bIgnoreSpecialChar || !string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN.Trim()))
                                            {
                                                if ((!string.IsNullOrEmpty(lstDataFiltered1[my1].HSN)) && (!string.IsNullOrWhiteSpace(lstDataFiltered1[my1].HSN)) && _BLGen.GetSpecialCharIndexforHSNSAC(lstDataFiltered1[my1].HSN) <= -1 && (lstDataFiltered1[my1].HSN.All(Char.IsDigit)) && lstDataFiltered1[my1].HSN.Length <= 8 && lstDataFiltered1[my1].HSN.Length >= 2)
                                                {
                                                    if (lstDataFiltered1[my1].ProdType == "Y" || lstDataFiltered1[my1].ProdType == "Service")
                                                    {
                                                        if (!lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                        {
                                                            bValidInvoice = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (lstDataFiltered1[my1].HSN.Trim().StartsWith("99"))
                                                        {
                                                            bValidInvoice = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    bValidInvoice = false;
                                                }
                                            }

                                            if ((lstDataFiltered1[my1].ProdType != "Y" && lstDataFiltered1[my1].ProdType != "Service"))
                                            {
                                                if (string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                                {
                                                    bValidInvoice = false;
                                                }
                                            }

                                            if (string.IsNullOrEmpty(lstDataFiltered1[my1].Units.Trim()) && !string.IsNullOrEmpty(lstDataFiltered1[my1].FUnits.Trim()))
                                            {
                                                bValidInvoice = false;
                                            }
                                        }

                                        if (!bValidInvoice)
                                        {
                                            break;
                                        }
                                    }

                                    if (!bValidInvoice)
                                    {
                                        lstMainErrs.Add(myerr);
                                        List<CDNRCDNURInvoices> lstSelectedInvs = lstData22.Where(x => x.InvNo == sVoucherNo && x.VName == sVName).ToList();
                                        foreach (var item in lstSelectedInvs)
                                        {
                                            item.iStatus = 0;
                                        }
                                    }

                                    smycmpterr = sVoucherNo;
                                    s101mycmpterr = sVName;
                                }
                            }

                            // lstData1Filtered2 shares these objects, so the iStatus marks reach
                            // the UAD note grouping.
                            lstData1Filtered2 = lstData22.Where(x => x.InvNo != "999999999999" || x.InvNo != "Totals").ToList();
                        }
                    }
                }

                // Receives every message joined in order. When no check failed it stays empty, and
                // then no log is written.
                string myconcatedmainerrs = string.Empty;
                if (lstMainErrs4.Count > 0)
                {
                    // Account-level GSTIN errors repeat for every voucher of the same account, so
                    // they are de-duplicated before being logged.
                    lstMainErrs4 = lstMainErrs4.Distinct().ToList();
                    if (lstMainErrs4 != null)
                    {
                        if (lstMainErrs4.Count > 0)
                        {
                            foreach (var item in lstMainErrs4)
                            {
                                lstAllMainErrs.Add(item);
                            }
                        }
                    }
                }

                if (lstNonExemptedProducts.Count > 0)
                {
                    // A validator instance is created only when there are product lines to check.
                    GSTRValidate GSValidate = new GSTRValidate();

                    // One product can appear on many invoice lines. Only distinct combinations are
                    // sent to the product validator.
                    lstNonExemptedProducts = lstNonExemptedProducts.GroupBy(x => new { x.iCategory, x.iType, x.sHSN, x.sInvNo, x.sUnit, x.sFUnit, x.sProduct }).Select(x => x.First()).ToList();

                    // The validator receives the distinct combinations, the aggregate turnover,
                    // the special-character flag and objPref.fAggregateTurnOverLFY. Its messages
                    // join the log after the account messages.
                    List<string> lstErrorstrNPresults = GSValidate.GSTRValidateProduct(lstNonExemptedProducts, ref sFltOption, iAggregateTurnover, bIgnoreSpecialChar, objPref.fAggregateTurnOverLFY, false, false, iCompanyId);

                    if (lstErrorstrNPresults != null)
                    {
                        if (lstErrorstrNPresults.Count > 0)
                        {
                            // Repeated product messages are dropped before they are added.
                            lstErrorstrNPresults = lstErrorstrNPresults.Distinct().ToList();
                            foreach (var item in lstErrorstrNPresults)
                            {
                                lstAllMainErrs.Add(item);
                            }
                        }
                    }
                }

                if (lstMainErrs.Count > 0)
                {
                    // The final log order is account errors, then product errors, then voucher
                    // errors.
                    lstAllMainErrs = lstAllMainErrs.Concat(lstMainErrs).ToList();
                }

                if (lstAllMainErrs.Count > 0)
                {
                    // Each message already ends with a line break, so plain concatenation gives
                    // one message per line. Empty strings from silent failures add nothing.
                    for (int myx = 0; myx < lstAllMainErrs.Count; myx++)
                    {
                        myconcatedmainerrs = myconcatedmainerrs + lstAllMainErrs[myx];
                    }
                }

                if (!string.IsNullOrEmpty(myconcatedmainerrs))
                {
                    // ShowErrorLog receives the time-stamped file name and the text, and its
                    // return value is what the caller gets in sLogFile. With no messages, sLogFile
                    // keeps the value passed in.
                    sLogFile = ShowErrorLog(myLogFile, myconcatedmainerrs);
                }

                // newGSTR2ReportFocus takes the B2B/IMP rows and newGSTR2ReportFocus2 the
                // reverse-charge rows. newGSTR2ReportFocus3 takes the registered/OIDAR notes built
                // in 4 and 5, and 6 and 7 hold the UAD notes.
                List<GSTR2Report> newGSTR2ReportFocus = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus2 = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus3 = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus4 = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus5 = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus6 = new List<GSTR2Report>();
                List<GSTR2Report> newGSTR2ReportFocus7 = new List<GSTR2Report>();

                // Invoice rows are reshaped only when the list has lines. Otherwise
                // newGSTR2ReportFocus stays empty.
                if (lstDataFiltered2.Count > 0)
                {
                    foreach (B2BIMPRCMInvoices item in lstDataFiltered2)
                    {
                        // Zero-rated lines have no tax, so invoice value and taxable value are
                        // made equal. Whichever of the two is non-zero is copied to the other.
                        if (item.TaxableValue > 0 && item.Rate == 0)
                        {
                            item.InvValue = item.TaxableValue;
                        }
                        else if (item.TaxableValue == 0 && item.Rate == 0)
                        {
                            item.TaxableValue = item.InvValue;
                        }
                    }

                    // Lines of one voucher can carry different rates. The groups pick one
                    // representative per invoice, voucher tag, value, taxable value and rate
                    // combination, so the per-invoice flags below are applied once for each such
                    // combination.
                    List<B2BIMPRCMInvoices> lstDataFiltered11 = lstDataFiltered2.GroupBy(l => new { l.InvNo, l.VDocTag, l.InvValue, l.TaxableValue, l.Rate }).Select(x => x.First()).ToList();

                    // Each representative stands for one combination of invoice number, voucher
                    // tag, value, taxable value and rate.
                    foreach (var item in lstDataFiltered11)
                    {
                        // Lines are found by invoice number and VDocTag, not by voucher name as in
                        // validation.
                        List<B2BIMPRCMInvoices> b2brows = lstDataFiltered2.Where(x => x.InvNo == item.InvNo && x.VDocTag == item.VDocTag).ToList();
                        int iRevCharge = -1;
                        // If some lines of an invoice are reverse charge (2) and others are not,
                        // every line is marked 2 so the invoice is grouped as a single document
                        // later.
                        if (b2brows.Where(x => x.iRevChrg == 2).Count() > 0 && b2brows.Where(x => x.iRevChrg != 2).Count() > 0)
                        {
                            // An invoice whose lines all agree keeps each line's own iRevChrg.
                            iRevCharge = 2;
                        }
                        int iIsItcAvbl = -1;
                        // The same rule applies to ITC availability. A mix of value 2 and other
                        // values marks every line 2, which the existing comment calls partially
                        // available.
                        if (b2brows.Where(x => x.iITCAvbl == 2).Count() > 0 && b2brows.Where(x => x.iITCAvbl != 2).Count() > 0)
                        {
                            iIsItcAvbl = 2; // partially available
                        }
                        foreach (var invRow in b2brows)
                        {
                            // Every line takes the representative's InvValue. When an invoice has
                            // several combinations, each one rewrites all of its lines, so the
                            // combination handled last sets the value the lines keep.
                            invRow.InvValue = item.InvValue;
                            invRow.iRevChrg = iRevCharge == 2 ? 2 : invRow.iRevChrg;
                            // The voucher's own ITC value is saved before the invoice-level value
                            // may overwrite it.
                            invRow.iVoucherITCAvbl = invRow.iITCAvbl;
                            // Mixed ITC availability sets every line to 2. Otherwise each line
                            // keeps its own value.
                            invRow.iITCAvbl = iIsItcAvbl == 2 ? 2 : invRow.iITCAvbl;
                        }
                    }

                    if (lstDataFiltered2.Count > 0)
                    {
                        // Lines that agree on all 21 key fields collapse into one row.
                        // TaxableValue is part of the key rather than summed. Tax amounts,
                        // iITCAvbl and iStatus are not carried over.
                        List<B2BIMPRCMInvoices> lstAvailableAccts = lstDataFiltered2.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvDate, l.InvNo, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.BillNo, l.BillDate, l.BillofEntryNo, l.BillofEntryDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new B2BIMPRCMInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        BillNo = z.Key.BillNo,
                                                                                        BillDate = z.Key.BillDate,
                                                                                        BillofEntryNo = z.Key.BillofEntryNo,
                                                                                        BillofEntryDate = z.Key.BillofEntryDate,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        // IMP vouchers are stamped ReportType "B2B" and DocType "Invoice" here as
                        // well. VDocTag, kept as iVoucherType above, is not copied to the report
                        // row.
                        newGSTR2ReportFocus = lstAvailableAccts.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "B2B",
                            DocType = "Invoice",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            BillNo = x.BillNo,
                            BillDate = x.BillDate,
                            BillofEntryNo = x.BillofEntryNo,
                            BillofEntryDate = x.BillofEntryDate,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();
                    }
                }

                if (lstRcmData.Count > 0)
                {
                    foreach (B2BIMPRCMInvoices item in lstRcmData)
                    {
                        if (item.TaxableValue > 0 && item.Rate == 0)
                        {
                            item.InvValue = item.TaxableValue;
                        }
                        else if (item.TaxableValue == 0 && item.Rate == 0)
                        {
                            item.TaxableValue = item.InvValue;
                        }
                    }

                    List<B2BIMPRCMInvoices> lstDataFiltered11 = lstRcmData.GroupBy(l => new { l.InvNo, l.VDocTag, l.InvValue, l.TaxableValue, l.Rate }).Select(x => x.First()).ToList();

                    foreach (var item in lstDataFiltered11)
                    {
                        // Reverse-charge lines are gathered per invoice number and VDocTag, like
                        // the B2B lines.
                        List<B2BIMPRCMInvoices> rcmrows = lstRcmData.Where(x => x.InvNo == item.InvNo && x.VDocTag == item.VDocTag).ToList();
                        int iRevCharge = -1;
                        if (rcmrows.Where(x => x.iRevChrg == 2).Count() > 0 && rcmrows.Where(x => x.iRevChrg != 2).Count() > 0)
                        {
                            iRevCharge = 2;
                        }
                        int iIsItcAvbl = -1;
                        if (rcmrows.Where(x => x.iITCAvbl == 2).Count() > 0 && rcmrows.Where(x => x.iITCAvbl != 2).Count() > 0)
                        {
                            iIsItcAvbl = 2; // partially available
                        }
                        // Reverse-charge lines get the same invoice-level InvValue, reverse-charge
                        // and ITC rules as the B2B lines.
                        foreach (var invRow in rcmrows)
                        {
                            invRow.InvValue = item.InvValue;
                            invRow.iRevChrg = iRevCharge == 2 ? 2 : invRow.iRevChrg;
                            invRow.iVoucherITCAvbl = invRow.iITCAvbl;
                            invRow.iITCAvbl = iIsItcAvbl == 2 ? 2 : invRow.iITCAvbl;
                        }
                    }

                    if (lstRcmData.Count > 0)
                    {
                        // The key has 17 fields: the B2B set without the four bill and
                        // bill-of-entry fields.
                        List<B2BIMPRCMInvoices> lstRcmInvs = lstRcmData.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvNo, l.InvDate, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new B2BIMPRCMInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        // DocType "Euro Scrip" marks these rows. The third matching pass
                        // recognises them by DocType, and they are added to OthersData.
                        newGSTR2ReportFocus2 = lstRcmInvs.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "B2B",
                            DocType = "Euro Scrip",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();
                    }
                }

                if (lstData1Filtered.Count > 0)
                {
                    foreach (CDNRCDNURInvoices item in lstData1Filtered)
                    {
                        // Notes get the same zero-rate adjustment as invoices.
                        if (item.TaxableValue > 0 && item.Rate == 0)
                        {
                            item.InvValue = item.TaxableValue;
                        }
                        else if (item.TaxableValue == 0 && item.Rate == 0)
                        {
                            item.TaxableValue = item.InvValue;
                        }
                    }

                    List<CDNRCDNURInvoices> lstDataFiltered11 = lstData1Filtered.GroupBy(l => new { l.InvNo, l.VDocTag, l.InvValue, l.TaxableValue, l.Rate }).Select(x => x.First()).ToList();

                    foreach (var item in lstDataFiltered11)
                    {
                        List<CDNRCDNURInvoices> b2brows = lstData1Filtered.Where(x => x.InvNo == item.InvNo && x.VDocTag == item.VDocTag).ToList();
                        int iRevCharge = -1;
                        if (b2brows.Where(x => x.iRevChrg == 2).Count() > 0 && b2brows.Where(x => x.iRevChrg != 2).Count() > 0)
                        {
                            iRevCharge = 2;
                        }
                        int iIsItcAvbl = -1;
                        if (b2brows.Where(x => x.iITCAvbl == 2).Count() > 0 && b2brows.Where(x => x.iITCAvbl != 2).Count() > 0)
                        {
                            iIsItcAvbl = 2; // partially available
                        }
                        // Note lines follow the invoice rules for InvValue, reverse charge and ITC
                        // availability.
                        foreach (var invRow in b2brows)
                        {
                            invRow.InvValue = item.InvValue;
                            invRow.iRevChrg = iRevCharge == 2 ? 2 : invRow.iRevChrg;
                            invRow.iVoucherITCAvbl = invRow.iITCAvbl;
                            invRow.iITCAvbl = iIsItcAvbl == 2 ? 2 : invRow.iITCAvbl;
                        }
                    }

                    // Value 0 means ITC not available. The notes are split so that available and
                    // unavailable ones build separate report rows. Both parts are then
                    // concatenated into newGSTR2ReportFocus3 regardless.
                    lstData1Filtered1 = lstData1Filtered.Where(x => x.iITCAvbl != 0).ToList();
                    lstData1Filtered3 = lstData1Filtered.Where(x => x.iITCAvbl == 0).ToList();

                    // DocumentType is overwritten with "Invoice" for every note line, whatever the
                    // query returned. It becomes DocType2 on the report row.
                    lstData1Filtered1.ForEach(x => x.DocumentType = "Invoice");
                    lstData1Filtered3.ForEach(x => x.DocumentType = "Invoice");

                    if (lstData1Filtered1.Count > 0)
                    {
                        // Notes are grouped on 20 fields: the B2B key without the bill and
                        // bill-of-entry fields, plus DocumentType and the original invoice number
                        // and date.
                        List<CDNRCDNURInvoices> lstAvailableAcctsB2BRegular = lstData1Filtered1.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvDate, l.InvNo, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.DocumentType, l.OriginalInvNo, l.OriginalInvDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new CDNRCDNURInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        DocumentType = z.Key.DocumentType,
                                                                                        OriginalInvNo = z.Key.OriginalInvNo,
                                                                                        OriginalInvDate = z.Key.OriginalInvDate,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        // CN-Purchase and DN-Purchase notes alike come out as ReportType "CDNR"
                        // with DocType "Credit Note".
                        newGSTR2ReportFocus4 = lstAvailableAcctsB2BRegular.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "CDNR",
                            DocType = "Credit Note",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            DocType2 = x.DocumentType,
                            OriginalInvNo = x.OriginalInvNo,
                            OriginalInvDate = x.OriginalInvDate,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();

                        // The available part goes in first and the not-available part second, so
                        // newGSTR2ReportFocus3 lists notes in that order.
                        newGSTR2ReportFocus3 = newGSTR2ReportFocus3.Concat(newGSTR2ReportFocus4).ToList();
                    }

                    if (lstData1Filtered3.Count > 0)
                    {
                        List<CDNRCDNURInvoices> lstNotAvailableAccts = lstData1Filtered3.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvNo, l.InvDate, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.DocumentType, l.OriginalInvNo, l.OriginalInvDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new CDNRCDNURInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        DocumentType = z.Key.DocumentType,
                                                                                        OriginalInvNo = z.Key.OriginalInvNo,
                                                                                        OriginalInvDate = z.Key.OriginalInvDate,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        newGSTR2ReportFocus5 = lstNotAvailableAccts.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "CDNR",
                            DocType = "Credit Note",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            DocType2 = x.DocumentType,
                            OriginalInvNo = x.OriginalInvNo,
                            OriginalInvDate = x.OriginalInvDate,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();

                        newGSTR2ReportFocus3 = newGSTR2ReportFocus3.Concat(newGSTR2ReportFocus5).ToList();
                    }
                }

                if (lstData1Filtered2.Count > 0)
                {
                    foreach (CDNRCDNURInvoices item in lstData1Filtered2)
                    {
                        // For unregistered-receiver notes the invoice value is rebuilt from
                        // taxable value plus all tax heads. For example, 1000 + 90 + 90 + 0 + 0
                        // gives 1090. A note with zero taxable value keeps its stored value.
                        if (item.TaxableValue == 0)
                        {
                            item.InvValue = item.InvValue;
                        }
                        else
                        {
                            item.InvValue = item.TaxableValue + item.CGST + item.SGST + item.IGST + item.Cess;
                        }
                    }

                    List<CDNRCDNURInvoices> lstDataFiltered11 = lstData1Filtered2.GroupBy(l => new { l.InvNo, l.VDocTag, l.InvValue, l.TaxableValue, l.Rate }).Select(x => x.First()).ToList();

                    foreach (var item in lstDataFiltered11)
                    {
                        // UAD notes are gathered per invoice number and VDocTag as well.
                        List<CDNRCDNURInvoices> rcmrows = lstData1Filtered2.Where(x => x.InvNo == item.InvNo && x.VDocTag == item.VDocTag).ToList();
                        int iRevCharge = -1;
                        if (rcmrows.Where(x => x.iRevChrg == 2).Count() > 0 && rcmrows.Where(x => x.iRevChrg != 2).Count() > 0)
                        {
                            iRevCharge = 2;
                        }
                        int iIsItcAvbl = -1;
                        if (rcmrows.Where(x => x.iITCAvbl == 2).Count() > 0 && rcmrows.Where(x => x.iITCAvbl != 2).Count() > 0)
                        {
                            iIsItcAvbl = 2; // partially available
                        }
                        foreach (var invRow in rcmrows)
                        {
                            invRow.InvValue = item.InvValue;
                            invRow.iRevChrg = iRevCharge == 2 ? 2 : invRow.iRevChrg;
                            invRow.iVoucherITCAvbl = invRow.iITCAvbl;
                            invRow.iITCAvbl = iIsItcAvbl == 2 ? 2 : invRow.iITCAvbl;
                        }
                    }

                    // The ITC split uses the values after the mixed-availability rule, so a note
                    // set to 2 lands in the available part.
                    lstData1Filtered4 = lstData1Filtered2.Where(x => x.iITCAvbl != 0).ToList();
                    lstData1Filtered5 = lstData1Filtered2.Where(x => x.iITCAvbl == 0).ToList();

                    lstData1Filtered4.ForEach(x => x.DocumentType = "Invoice");
                    lstData1Filtered5.ForEach(x => x.DocumentType = "Invoice");

                    if (lstData1Filtered4.Count > 0)
                    {
                        List<CDNRCDNURInvoices> lstAvailableAcctsB2BRegular = lstData1Filtered4.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvDate, l.InvNo, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.DocumentType, l.OriginalInvNo, l.OriginalInvDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new CDNRCDNURInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        DocumentType = z.Key.DocumentType,
                                                                                        OriginalInvNo = z.Key.OriginalInvNo,
                                                                                        OriginalInvDate = z.Key.OriginalInvDate,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        // The UAD notes are built into the same CDNR/Credit Note row shape as the
                        // registered notes, in newGSTR2ReportFocus6 and 7.
                        newGSTR2ReportFocus6 = lstAvailableAcctsB2BRegular.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "CDNR",
                            DocType = "Credit Note",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            DocType2 = x.DocumentType,
                            OriginalInvNo = x.OriginalInvNo,
                            OriginalInvDate = x.OriginalInvDate,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();
                    }

                    if (lstData1Filtered5.Count > 0)
                    {
                        List<CDNRCDNURInvoices> lstNotAvailableAccts = lstData1Filtered5.GroupBy(l => new { l.InvValue, l.VDocTag, l.InvNo, l.InvDate, l.GSTIN, l.PlcSpl, l.CustomerVendor, l.DocumentType, l.OriginalInvNo, l.OriginalInvDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                                    .Select(z => new CDNRCDNURInvoices
                                                                                    {
                                                                                        iVoucherType = z.Key.VDocTag,
                                                                                        InvNo = z.Key.InvNo,
                                                                                        InvValue = z.Key.InvValue,
                                                                                        InvDate = z.Key.InvDate,
                                                                                        GSTIN = z.Key.GSTIN,
                                                                                        PlcSpl = z.Key.PlcSpl,
                                                                                        CustomerVendor = z.Key.CustomerVendor,
                                                                                        DocumentType = z.Key.DocumentType,
                                                                                        OriginalInvNo = z.Key.OriginalInvNo,
                                                                                        OriginalInvDate = z.Key.OriginalInvDate,
                                                                                        TaxableValue = z.Key.TaxableValue,
                                                                                        Rate = z.Key.Rate,
                                                                                        HSN = z.Key.HSN,
                                                                                        iRevChrg = z.Key.iRevChrg,
                                                                                        iState = z.Key.iState,
                                                                                        StateCode = z.Key.StateCode,
                                                                                        IsIGST = z.Key.IsIGST,
                                                                                        Product = z.Key.Product,
                                                                                        ProdType = z.Key.ProdType,
                                                                                        ProdCategory = z.Key.ProdCategory
                                                                                    }).ToList();

                        newGSTR2ReportFocus7 = lstNotAvailableAccts.Select(x => new GSTR2Report
                        {
                            ReturnPeriod = sUpdateReturnPeriod,
                            ReportType = "CDNR",
                            DocType = "Credit Note",
                            InvNo = x.InvNo,
                            InvValue = Convert.ToDecimal(x.InvValue),
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            StateCode = x.StateCode,
                            GSTState = x.PlcSpl,
                            CustomerVendor = x.CustomerVendor,
                            DocType2 = x.DocumentType,
                            OriginalInvNo = x.OriginalInvNo,
                            OriginalInvDate = x.OriginalInvDate,
                            TaxableValue = Convert.ToDecimal(x.TaxableValue),
                            Rate = Convert.ToDecimal(x.Rate),
                            HSN = x.HSN,
                            iRevChrg = x.iRevChrg,
                            iState = x.iState,
                            IsIGST = x.IsIGST,
                            Product = x.Product,
                            ProdType = x.ProdType,
                            ProdCategory = x.ProdCategory
                        }).ToList();
                    }
                }

                // mydataFocus holds the book rows and mydataFocusReco the book rows shaped for
                // comparison. mydataJsonRaw holds the statement item lines, mydataJson one
                // statement row per document, and mydataAvailable the book rows that may still be
                // listed as not on the statement.
                List<GSTR2Report> mydataFocus = new List<GSTR2Report>();
                List<GSTR2Report> mydataFocusReco = new List<GSTR2Report>();
                List<GSTR2Report> mydataJsonRaw = new List<GSTR2Report>();
                List<GSTR2Report> mydataJson = new List<GSTR2Report>();
                List<GSTR2Report> mydataAvailable = new List<GSTR2Report>();

                // Only reco types 1 to 3 build report data. Any other value returns just the
                // defaults.
                switch (iRecoType)
                {
                    case 1:
                    case 2:
                    case 3:
                        // RecoType is stored only for these three values. Other values leave the
                        // model at its defaults.
                        mdlReco.RecoType = iRecoType;
                        // mydata takes the B2B/IMP rows first and then the registered/OIDAR note
                        // rows. Reverse-charge rows reach OthersData separately.
                        List<GSTR2Report> mydata = new List<GSTR2Report>();
                        mydata = mydata.Concat(newGSTR2ReportFocus).ToList();
                        mydata = mydata.Concat(newGSTR2ReportFocus3).ToList();

                        // mydataFocus starts as a copy of mydata and is regrouped below.
                        mydataFocus = mydata.ToList();

                        // Both flags stay false when no settings are stored. Only the
                        // special-character flag is read further on.
                        bool bIgnoreSpecialChar2 = false;
                        bool bReconcilePAN = false;
                        int iReconcilePANValid = 0;

                        // The settings carry the tolerances and flags, and iReconcilePANValid is
                        // filled through ref.
                        RecoSettings objRecoPref = new BLReconciliationSettings().GetReconciliationSettings2B(iCompanyId, "GSTR2B", ref iReconcilePANValid, ref sFltOption);

                        if (objRecoPref == null)
                        {
                            // When the lookup returns null, a settings object with zero tolerances
                            // is built instead.
                            objRecoPref = new RecoSettings();
                            objRecoPref.TaxableValue = 0;
                            objRecoPref.CGST = 0;
                            objRecoPref.SGST = 0;
                            objRecoPref.IGST = 0;
                            objRecoPref.Cess = 0;
                        }
                        else
                        {
                            // A setting of -1 means no tolerance configured and is treated as zero
                            // tolerance. A null settings object gets the same zero tolerances.
                            objRecoPref.CGST = Convert.ToInt32(objRecoPref.CGST) == -1 ? 0 : objRecoPref.CGST;
                            objRecoPref.SGST = Convert.ToInt32(objRecoPref.SGST) == -1 ? 0 : objRecoPref.SGST;
                            objRecoPref.IGST = Convert.ToInt32(objRecoPref.IGST) == -1 ? 0 : objRecoPref.IGST;
                            objRecoPref.Cess = Convert.ToInt32(objRecoPref.Cess) == -1 ? 0 : objRecoPref.Cess;

                            // Only a stored value of 1 turns the flag on. Any other value leaves
                            // it off.
                            bIgnoreSpecialChar2 = Convert.ToInt32(objRecoPref.IgnoreSpecialChar) == 1 ? true : false;
                            bReconcilePAN = Convert.ToInt32(objRecoPref.ReconcilePAN) == 1 ? true : false;
                        }

                        // Without book rows, the grouping and splitting are skipped, and only the
                        // reverse-charge rows may still reach OthersData.
                        if (mydataFocus.Count > 0)
                        {
                            List<GSTR2Report> mydata11 = mydataFocus.GroupBy(l => new { l.ReturnPeriod, l.ReportType, l.InvValue, l.DocType2, l.InvNo, l.InvDate, l.GSTIN, l.GSTState, l.CustomerVendor, l.DocType, l.OriginalInvNo, l.OriginalInvDate, l.TaxableValue, l.Rate, l.HSN, l.iRevChrg, l.iState, l.StateCode, l.IsIGST, l.Product, l.ProdType, l.ProdCategory })
                                                                .Select(l => new GSTR2Report
                                                                {
                                                                    ReturnPeriod = l.Key.ReturnPeriod,
                                                                    ReportType = l.Key.ReportType,
                                                                    InvValue = l.Key.InvValue,
                                                                    DocType2 = l.Key.DocType2,
                                                                    InvNo = l.Key.InvNo,
                                                                    InvDate = l.Key.InvDate,
                                                                    GSTIN = l.Key.GSTIN,
                                                                    GSTState = l.Key.GSTState,
                                                                    CustomerVendor = l.Key.CustomerVendor,
                                                                    DocType = l.Key.DocType,
                                                                    OriginalInvNo = l.Key.OriginalInvNo,
                                                                    OriginalInvDate = l.Key.OriginalInvDate,
                                                                    TaxableValue = l.Key.TaxableValue,
                                                                    Rate = l.Key.Rate,
                                                                    HSN = l.Key.HSN,
                                                                    iRevChrg = l.Key.iRevChrg,
                                                                    iState = l.Key.iState,
                                                                    StateCode = l.Key.StateCode,
                                                                    IsIGST = l.Key.IsIGST,
                                                                    Product = l.Key.Product,
                                                                    ProdType = l.Key.ProdType,
                                                                    ProdCategory = l.Key.ProdCategory
                                                                }).ToList();

                            // mydataFocus is replaced by rows grouped on 22 fields, so rows equal
                            // on all of them merge into one.
                            mydataFocus = mydata11.ToList();
                            // Non-GST, exempted and nil-rated lines are kept out of the matching
                            // and shown under OthersData.
                            mydataAvailable = mydataFocus.Where(x => x.ProdCategory != "Non-GST" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil").ToList();
                            // mydataOthers takes exactly the categories that mydataAvailable
                            // leaves out, so each row lands in one of the two lists.
                            List<GSTR2Report> mydataOthers = mydataFocus.Where(x => x.ProdCategory == "Non-GST" || x.ProdCategory == "Exempted" || x.ProdCategory == "Nil").ToList();

                            if (iRecoType == 2 || iRecoType == 3)
                            {
                                // Reco types 2 and 3 compare at invoice level, summing the taxable
                                // value across rates. Type 1 (the else branch) keeps one row per
                                // rate, and only that branch stamps ReturnPeriod. The invoice-wise
                                // rows keep the period each voucher already carried.
                                List<GSTR2Report> mydataInvWise = mydataAvailable.GroupBy(l => new { l.ReturnPeriod, l.ReportType, l.DocType, l.DocType2, l.InvNo, l.InvDate, l.GSTIN, l.GSTState, l.CustomerVendor, l.InvValue, l.OriginalInvNo, l.OriginalInvDate, l.StateCode, l.iRevChrg, l.iState })
                                                                .Select(l => new GSTR2Report
                                                                {
                                                                    ReturnPeriod = l.Key.ReturnPeriod,
                                                                    ReportType = l.Key.ReportType,
                                                                    DocType = l.Key.DocType,
                                                                    DocType2 = l.Key.DocType2,
                                                                    InvNo = l.Key.InvNo,
                                                                    InvDate = l.Key.InvDate,
                                                                    GSTIN = l.Key.GSTIN,
                                                                    GSTState = l.Key.GSTState,
                                                                    CustomerVendor = l.Key.CustomerVendor,
                                                                    InvValue = l.Key.InvValue,
                                                                    OriginalInvNo = l.Key.OriginalInvNo,
                                                                    OriginalInvDate = l.Key.OriginalInvDate,
                                                                    StateCode = l.Key.StateCode,
                                                                    iRevChrg = l.Key.iRevChrg,
                                                                    iState = l.Key.iState,
                                                                    TaxableValue = l.Sum(y => y.TaxableValue)
                                                                }).ToList();

                                // For example, with the setting on, "PO-7/B" becomes "PO7B". With
                                // it off the number is kept as stored.
                                mydataAvailable = mydataInvWise.Select(x =>
                                {
                                    // The same stripping as on the statement side; both sides must
                                    // be normalised alike or no invoice would match.
                                    if (bIgnoreSpecialChar2 && !string.IsNullOrEmpty(x.InvNo))
                                    {
                                        x.InvNo = new string(x.InvNo.Where(char.IsLetterOrDigit).ToArray());
                                    }
                                    return x;
                                }).ToList();
                                // mydataFocusReco starts empty, so after this it holds exactly the
                                // invoice-wise rows.
                                mydataFocusReco = mydataFocusReco.Concat(mydataAvailable).ToList();
                            }
                            else
                            {
                                // For an invoice with 18% lines of 100 for two different products
                                // and a 5% line of 50, this gives two rows: 200 at 18 and 50 at 5.
                                List<GSTR2Report> mydataRateWise = mydataAvailable.GroupBy(l => new { l.ReportType, l.DocType, l.DocType2, l.InvNo, l.InvDate, l.GSTIN, l.GSTState, l.CustomerVendor, l.InvValue, l.OriginalInvNo, l.OriginalInvDate, l.StateCode, l.Rate, l.iRevChrg, l.iState })
                                                                .Select(l => new GSTR2Report
                                                                {
                                                                    ReportType = l.Key.ReportType,
                                                                    DocType = l.Key.DocType,
                                                                    DocType2 = l.Key.DocType2,
                                                                    InvNo = l.Key.InvNo,
                                                                    InvDate = l.Key.InvDate,
                                                                    GSTIN = l.Key.GSTIN,
                                                                    GSTState = l.Key.GSTState,
                                                                    CustomerVendor = l.Key.CustomerVendor,
                                                                    InvValue = l.Key.InvValue,
                                                                    OriginalInvNo = l.Key.OriginalInvNo,
                                                                    OriginalInvDate = l.Key.OriginalInvDate,
                                                                    StateCode = l.Key.StateCode,
                                                                    Rate = l.Key.Rate,
                                                                    iRevChrg = l.Key.iRevChrg,
                                                                    iState = l.Key.iState,
                                                                    TaxableValue = l.Sum(y => y.TaxableValue)
                                                                }).ToList();

                                mydataAvailable = mydataRateWise.Select(x =>
                                {
                                    // Every rate-wise row gets the same period, since ReturnPeriod
                                    // was left out of the grouping key.
                                    x.ReturnPeriod = sUpdateReturnPeriod;
                                    return x;
                                }).ToList();
                                mydataFocusReco = mydataFocusReco.Concat(mydataAvailable).ToList();
                            }

                            // Others rows are grouped on 14 fields with TaxableValue summed, and
                            // Rate and StateCode are dropped. ReportType and DocType are parked in
                            // DocumentType and DocType2, and the step below moves them back.
                            List<B2BIMPRCMInvoices> lstOthersInvs = mydataOthers.GroupBy(l => new { l.ReportType, l.DocType, l.InvNo, l.InvDate, l.GSTIN, l.GSTState, l.CustomerVendor, l.InvValue, l.HSN, l.iRevChrg, l.iState, l.Product, l.ProdType, l.ProdCategory })
                                                                .Select(z => new B2BIMPRCMInvoices
                                                                {
                                                                    DocumentType = z.Key.ReportType,
                                                                    DocType2 = z.Key.DocType,
                                                                    InvNo = z.Key.InvNo,
                                                                    InvDate = z.Key.InvDate,
                                                                    GSTIN = z.Key.GSTIN,
                                                                    PlcSpl = z.Key.GSTState,
                                                                    CustomerVendor = z.Key.CustomerVendor,
                                                                    InvValue = Convert.ToDouble(z.Key.InvValue),
                                                                    TaxableValue = Convert.ToDouble(z.Sum(y => y.TaxableValue)),
                                                                    HSN = z.Key.HSN,
                                                                    iRevChrg = z.Key.iRevChrg,
                                                                    iState = z.Key.iState,
                                                                    Product = z.Key.Product,
                                                                    ProdType = z.Key.ProdType,
                                                                    ProdCategory = z.Key.ProdCategory
                                                                }).ToList();

                            // The period stamp replaces whatever period the rows had.
                            mydataOthers = lstOthersInvs.Select(x => new GSTR2Report
                            {
                                ReturnPeriod = sUpdateReturnPeriod,
                                ReportType = x.DocumentType,
                                DocType = x.DocType2,
                                InvNo = x.InvNo,
                                InvDate = x.InvDate,
                                GSTIN = x.GSTIN,
                                GSTState = x.PlcSpl,
                                CustomerVendor = x.CustomerVendor,
                                InvValue = Convert.ToDecimal(x.InvValue),
                                TaxableValue = Convert.ToDecimal(x.TaxableValue),
                                HSN = x.HSN,
                                iRevChrg = x.iRevChrg,
                                iState = x.iState,
                                Product = x.Product,
                                ProdType = x.ProdType,
                                ProdCategory = x.ProdCategory
                            }).ToList();

                            // OthersData is replaced, not appended to, so it holds only the rows
                            // of this run.
                            mdlReco.OthersData = mydataOthers;
                            if (newGSTR2ReportFocus2.Count > 0)
                            {
                                // Reverse-charge (unregistered dealer) rows are never matched
                                // against the statement. They are only listed under OthersData.
                                mdlReco.OthersData = mdlReco.OthersData.Concat(newGSTR2ReportFocus2).ToList();
                            }
                        }
                        else
                        {
                            if (newGSTR2ReportFocus2.Count > 0)
                            {
                                // Without book rows, OthersData holds only the reverse-charge
                                // rows.
                                mdlReco.OthersData = mdlReco.OthersData.Concat(newGSTR2ReportFocus2).ToList();
                            }
                        }

                        // Statement rows are read only for types 2 and 3. Type 1 leaves mydataJson
                        // empty, so no matching pass runs.
                        if (iRecoType == 2 || iRecoType == 3)
                        {
                            // File type 1 is the JSON statement and 2 the Excel one. Other values
                            // leave the statement side empty.
                            if (iRecoFileType == 1)
                            {
                                // The JSON path needs data and docdata. If either is missing, the
                                // statement side stays empty.
                                if (_G2BJsonData != null && _G2BJsonData.data != null && _G2BJsonData.data.docdata != null)
                                {
                                    var objDocData = _G2BJsonData.data.docdata;

                                    // Each supplier entry holds invoices and each invoice holds
                                    // items. One raw row is added per item.
                                    if (objDocData.b2b != null && objDocData.b2b.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.b2b.Count; b++)
                                        {
                                            // lstInvs is one supplier's invoices. The supplier's
                                            // ctin and trdnm are copied to every item row.
                                            var lstInvs = objDocData.b2b[b].inv;
                                            for (int v = 0; v < lstInvs.Count; v++)
                                            {
                                                var lstItems = lstInvs[v].items;
                                                for (int t = 0; t < lstItems.Count; t++)
                                                {
                                                    // rsn "P" and "C" map to fixed reason texts. Any
                                                    // other code gives an empty reason.
                                                    string sITCReason = "";
                                                    // The reason text is kept only when ITC is marked
                                                    // unavailable ("N").
                                                    if (lstInvs[v].rsn == "P")
                                                    {
                                                        sITCReason = "POS and supplier state are same but recipient state is different";
                                                    }
                                                    else if (lstInvs[v].rsn == "C")
                                                    {
                                                        sITCReason = "Return filed post annual cut-off";
                                                    }

                                                    // ReturnPeriod comes from the statement's rtnprd.
                                                    // rev "Y" gives iRevChrg 1 and itcavl "Y" gives
                                                    // iITCAvbl 1. Any other value, including a missing
                                                    // one, gives 0.
                                                    mydataJsonRaw.Add(new GSTR2Report
                                                    {
                                                        ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                        InvNo = lstInvs[v].inum,
                                                        DocType = lstInvs[v].typ,
                                                        InvDate = lstInvs[v].dt,
                                                        GSTIN = objDocData.b2b[b].ctin,
                                                        CustomerVendor = objDocData.b2b[b].trdnm,
                                                        InvValue = Convert.ToDecimal(lstInvs[v].val),
                                                        TaxableValue = Convert.ToDecimal(lstItems[t].txval),
                                                        CGST = Convert.ToDecimal(lstItems[t].cgst),
                                                        SGST = Convert.ToDecimal(lstItems[t].sgst),
                                                        IGST = Convert.ToDecimal(lstItems[t].igst),
                                                        Cess = Convert.ToDecimal(lstItems[t].cess),
                                                        Rate = Convert.ToDecimal(lstItems[t].rt),
                                                        iRevChrg = lstInvs[v].rev == "Y" ? 1 : 0,
                                                        iITCAvbl = lstInvs[v].itcavl == "Y" ? 1 : 0,
                                                        BusinessType = "B2B",
                                                        ITCReason = lstInvs[v].itcavl == "N" ? sITCReason : ""
                                                    });
                                                }
                                            }
                                        }
                                    }

                                    // Amended invoices add the original number and date and carry
                                    // BusinessType "B2BA".
                                    if (objDocData.b2ba != null && objDocData.b2ba.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.b2ba.Count; b++)
                                        {
                                            var lstInvs = objDocData.b2ba[b].inv;
                                            for (int v = 0; v < lstInvs.Count; v++)
                                            {
                                                var lstItems = lstInvs[v].items;
                                                for (int t = 0; t < lstItems.Count; t++)
                                                {
                                                    string sITCReason = "";
                                                    if (lstInvs[v].rsn == "P")
                                                    {
                                                        sITCReason = "POS and supplier state are same but recipient state is different";
                                                    }
                                                    else if (lstInvs[v].rsn == "C")
                                                    {
                                                        sITCReason = "Return filed post annual cut-off";
                                                    }

                                                    mydataJsonRaw.Add(new GSTR2Report
                                                    {
                                                        ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                        OriginalInvNo = lstInvs[v].oinum,
                                                        OriginalInvDate = lstInvs[v].oidt,
                                                        InvNo = lstInvs[v].inum,
                                                        DocType = lstInvs[v].typ,
                                                        InvDate = lstInvs[v].dt,
                                                        GSTIN = objDocData.b2ba[b].ctin,
                                                        CustomerVendor = objDocData.b2ba[b].trdnm,
                                                        InvValue = Convert.ToDecimal(lstInvs[v].val),
                                                        TaxableValue = Convert.ToDecimal(lstItems[t].txval),
                                                        CGST = Convert.ToDecimal(lstItems[t].cgst),
                                                        SGST = Convert.ToDecimal(lstItems[t].sgst),
                                                        IGST = Convert.ToDecimal(lstItems[t].igst),
                                                        Cess = Convert.ToDecimal(lstItems[t].cess),
                                                        Rate = Convert.ToDecimal(lstItems[t].rt),
                                                        iRevChrg = lstInvs[v].rev == "Y" ? 1 : 0,
                                                        iITCAvbl = lstInvs[v].itcavl == "Y" ? 1 : 0,
                                                        BusinessType = "B2BA",
                                                        ITCReason = lstInvs[v].itcavl == "N" ? sITCReason : ""
                                                    });
                                                }
                                            }
                                        }
                                    }

                                    // Credit and debit notes use the note number ntnum as InvNo
                                    // and carry BusinessType "CDNR".
                                    if (objDocData.cdnr != null && objDocData.cdnr.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.cdnr.Count; b++)
                                        {
                                            var lstNotes = objDocData.cdnr[b].nt;
                                            for (int v = 0; v < lstNotes.Count; v++)
                                            {
                                                var lstItems = lstNotes[v].items;
                                                for (int t = 0; t < lstItems.Count; t++)
                                                {
                                                    string sITCReason = "";
                                                    if (lstNotes[v].rsn == "P")
                                                    {
                                                        sITCReason = "POS and supplier state are same but recipient state is different";
                                                    }
                                                    else if (lstNotes[v].rsn == "C")
                                                    {
                                                        sITCReason = "Return filed post annual cut-off";
                                                    }

                                                    mydataJsonRaw.Add(new GSTR2Report
                                                    {
                                                        ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                        InvNo = lstNotes[v].ntnum,
                                                        DocType = lstNotes[v].typ,
                                                        InvDate = lstNotes[v].dt,
                                                        GSTIN = objDocData.cdnr[b].ctin,
                                                        CustomerVendor = objDocData.cdnr[b].trdnm,
                                                        InvValue = Convert.ToDecimal(lstNotes[v].val),
                                                        TaxableValue = Convert.ToDecimal(lstItems[t].txval),
                                                        CGST = Convert.ToDecimal(lstItems[t].cgst),
                                                        SGST = Convert.ToDecimal(lstItems[t].sgst),
                                                        IGST = Convert.ToDecimal(lstItems[t].igst),
                                                        Cess = Convert.ToDecimal(lstItems[t].cess),
                                                        Rate = Convert.ToDecimal(lstItems[t].rt),
                                                        iRevChrg = lstNotes[v].rev == "Y" ? 1 : 0,
                                                        iITCAvbl = lstNotes[v].itcavl == "Y" ? 1 : 0,
                                                        BusinessType = "CDNR",
                                                        ITCReason = lstNotes[v].itcavl == "N" ? sITCReason : ""
                                                    });
                                                }
                                            }
                                        }
                                    }

                                    // Amended notes also keep the original note type, number and
                                    // date, under BusinessType "CDNRA".
                                    if (objDocData.cdnra != null && objDocData.cdnra.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.cdnra.Count; b++)
                                        {
                                            var lstNotes = objDocData.cdnra[b].nt;
                                            for (int v = 0; v < lstNotes.Count; v++)
                                            {
                                                var lstItems = lstNotes[v].items;
                                                for (int t = 0; t < lstItems.Count; t++)
                                                {
                                                    string sITCReason = "";
                                                    if (lstNotes[v].rsn == "P")
                                                    {
                                                        sITCReason = "POS and supplier state are same but recipient state is different";
                                                    }
                                                    else if (lstNotes[v].rsn == "C")
                                                    {
                                                        sITCReason = "Return filed post annual cut-off";
                                                    }

                                                    mydataJsonRaw.Add(new GSTR2Report
                                                    {
                                                        ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                        OriginalDocType = lstNotes[v].onttyp,
                                                        OriginalInvNo = lstNotes[v].ontnum,
                                                        OriginalInvDate = lstNotes[v].ontdt,
                                                        InvNo = lstNotes[v].ntnum,
                                                        DocType = lstNotes[v].typ,
                                                        InvDate = lstNotes[v].dt,
                                                        GSTIN = objDocData.cdnra[b].ctin,
                                                        CustomerVendor = objDocData.cdnra[b].trdnm,
                                                        InvValue = Convert.ToDecimal(lstNotes[v].val),
                                                        TaxableValue = Convert.ToDecimal(lstItems[t].txval),
                                                        CGST = Convert.ToDecimal(lstItems[t].cgst),
                                                        SGST = Convert.ToDecimal(lstItems[t].sgst),
                                                        IGST = Convert.ToDecimal(lstItems[t].igst),
                                                        Cess = Convert.ToDecimal(lstItems[t].cess),
                                                        Rate = Convert.ToDecimal(lstItems[t].rt),
                                                        iRevChrg = lstNotes[v].rev == "Y" ? 1 : 0,
                                                        iITCAvbl = lstNotes[v].itcavl == "Y" ? 1 : 0,
                                                        BusinessType = "CDNRA",
                                                        ITCReason = lstNotes[v].itcavl == "N" ? sITCReason : ""
                                                    });
                                                }
                                            }
                                        }
                                    }

                                    // ISD documents have no item list, so one row is added per
                                    // document. The rows carry tax amounts but no invoice value,
                                    // taxable value or rate, and ITC availability comes from
                                    // itcelg.
                                    if (objDocData.isd != null && objDocData.isd.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.isd.Count; b++)
                                        {
                                            // doclist holds one supplier's ISD documents.
                                            var lstDocs = objDocData.isd[b].doclist;
                                            for (int v = 0; v < lstDocs.Count; v++)
                                            {
                                                mydataJsonRaw.Add(new GSTR2Report
                                                {
                                                    ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                    OriginalInvNo = lstDocs[v].oinvnum,
                                                    OriginalInvDate = lstDocs[v].oinvdt,
                                                    InvNo = lstDocs[v].docnum,
                                                    DocType = lstDocs[v].doctyp,
                                                    InvDate = lstDocs[v].docdt,
                                                    GSTIN = objDocData.isd[b].ctin,
                                                    CustomerVendor = objDocData.isd[b].trdnm,
                                                    CGST = Convert.ToDecimal(lstDocs[v].cgst),
                                                    SGST = Convert.ToDecimal(lstDocs[v].sgst),
                                                    IGST = Convert.ToDecimal(lstDocs[v].igst),
                                                    Cess = Convert.ToDecimal(lstDocs[v].cess),
                                                    iITCAvbl = lstDocs[v].itcelg == "Y" ? 1 : 0,
                                                    BusinessType = "ISD"
                                                });
                                            }
                                        }
                                    }

                                    // Amended ISD documents keep both the original ISD document
                                    // fields and the original invoice fields.
                                    if (objDocData.isda != null && objDocData.isda.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.isda.Count; b++)
                                        {
                                            var lstDocs = objDocData.isda[b].doclist;
                                            for (int v = 0; v < lstDocs.Count; v++)
                                            {
                                                mydataJsonRaw.Add(new GSTR2Report
                                                {
                                                    ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                    ISDOriginalDocType = lstDocs[v].odoctyp,
                                                    ISDOriginalInvNo = lstDocs[v].odocnum,
                                                    ISDOriginalInvDate = lstDocs[v].odocdt,
                                                    OriginalInvNo = lstDocs[v].oinvnum,
                                                    OriginalInvDate = lstDocs[v].oinvdt,
                                                    InvNo = lstDocs[v].docnum,
                                                    DocType = lstDocs[v].doctyp,
                                                    InvDate = lstDocs[v].docdt,
                                                    GSTIN = objDocData.isda[b].ctin,
                                                    CustomerVendor = objDocData.isda[b].trdnm,
                                                    CGST = Convert.ToDecimal(lstDocs[v].cgst),
                                                    SGST = Convert.ToDecimal(lstDocs[v].sgst),
                                                    IGST = Convert.ToDecimal(lstDocs[v].igst),
                                                    Cess = Convert.ToDecimal(lstDocs[v].cess),
                                                    iITCAvbl = lstDocs[v].itcelg == "Y" ? 1 : 0,
                                                    BusinessType = "ISDA"
                                                });
                                            }
                                        }
                                    }

                                    // Import rows carry no supplier GSTIN and are always treated
                                    // as ITC available.
                                    if (objDocData.impg != null && objDocData.impg.Count > 0)
                                    {
                                        // One row is added per import entry. The bill-of-entry
                                        // number and date serve as InvNo and InvDate, and the only
                                        // taxes set are IGST and cess.
                                        for (int b = 0; b < objDocData.impg.Count; b++)
                                        {
                                            var objImpg = objDocData.impg[b];
                                            mydataJsonRaw.Add(new GSTR2Report
                                            {
                                                ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                IMPRefDt = objImpg.refdt,
                                                IMPRecDt = objImpg.recdt,
                                                PortCode = objImpg.portcode,
                                                InvNo = objImpg.boenum,
                                                InvDate = objImpg.boedt,
                                                TaxableValue = Convert.ToDecimal(objImpg.txval),
                                                IGST = Convert.ToDecimal(objImpg.igst),
                                                Cess = Convert.ToDecimal(objImpg.cess),
                                                IMPIsamd = objImpg.isamd == "Y" ? 1 : 0,
                                                BusinessType = "IMP",
                                                iITCAvbl = 1
                                            });
                                        }
                                    }

                                    // SEZ imports are listed per supplier, so these rows carry the
                                    // supplier's GSTIN and trade name.
                                    if (objDocData.impgsez != null && objDocData.impgsez.Count > 0)
                                    {
                                        for (int b = 0; b < objDocData.impgsez.Count; b++)
                                        {
                                            // boe lists the entries of one SEZ supplier.
                                            var lstBoes = objDocData.impgsez[b].boe;
                                            for (int v = 0; v < lstBoes.Count; v++)
                                            {
                                                mydataJsonRaw.Add(new GSTR2Report
                                                {
                                                    ReturnPeriod = _G2BJsonData.data.rtnprd,
                                                    IMPRefDt = lstBoes[v].refdt,
                                                    IMPRecDt = lstBoes[v].recdt,
                                                    PortCode = lstBoes[v].portcode,
                                                    InvNo = lstBoes[v].boenum,
                                                    InvDate = lstBoes[v].boedt,
                                                    GSTIN = objDocData.impgsez[b].ctin,
                                                    CustomerVendor = objDocData.impgsez[b].trdnm,
                                                    TaxableValue = Convert.ToDecimal(lstBoes[v].txval),
                                                    IGST = Convert.ToDecimal(lstBoes[v].igst),
                                                    Cess = Convert.ToDecimal(lstBoes[v].cess),
                                                    IMPIsamd = lstBoes[v].isamd == "Y" ? 1 : 0,
                                                    BusinessType = "SEZ",
                                                    iITCAvbl = 1
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                            else if (iRecoFileType == 2)
                            {
                                // The Excel loader already produces report rows, so no flattening
                                // is needed.
                                mydataJsonRaw = _G2BExcelData.Data;
                            }

                            // An empty or null statement leaves mydataJson empty, which skips all
                            // matching below.
                            if (mydataJsonRaw != null && mydataJsonRaw.Count > 0)
                            {
                                // Statement item lines are rolled up to one row per document. The
                                // tax columns are summed, and every descriptive field is part of
                                // the key. Two lines of the same invoice that differ in ITCReason
                                // or ITC availability therefore stay as separate rows.
                                List<GSTR2Report> mydataJsonInvWise = mydataJsonRaw.GroupBy(l => new { l.ReturnPeriod, l.InvNo, l.DocType, l.InvDate, l.GSTIN, l.CustomerVendor, l.InvValue, l.iRevChrg, l.iITCAvbl, l.BusinessType, l.ITCReason, l.OriginalInvNo, l.OriginalInvDate, l.OriginalDocType, l.ISDOriginalDocType, l.ISDOriginalInvNo, l.ISDOriginalInvDate, l.IMPRefDt, l.IMPRecDt, l.IMPIsamd, l.PortCode })
                                                                .Select(l => new GSTR2Report
                                                                {
                                                                    ReturnPeriod = l.Key.ReturnPeriod,
                                                                    InvNo = l.Key.InvNo,
                                                                    DocType = l.Key.DocType,
                                                                    InvDate = l.Key.InvDate,
                                                                    GSTIN = l.Key.GSTIN,
                                                                    CustomerVendor = l.Key.CustomerVendor,
                                                                    InvValue = l.Key.InvValue,
                                                                    iRevChrg = l.Key.iRevChrg,
                                                                    iITCAvbl = l.Key.iITCAvbl,
                                                                    BusinessType = l.Key.BusinessType,
                                                                    ITCReason = l.Key.ITCReason,
                                                                    OriginalInvNo = l.Key.OriginalInvNo,
                                                                    OriginalInvDate = l.Key.OriginalInvDate,
                                                                    OriginalDocType = l.Key.OriginalDocType,
                                                                    ISDOriginalDocType = l.Key.ISDOriginalDocType,
                                                                    ISDOriginalInvNo = l.Key.ISDOriginalInvNo,
                                                                    ISDOriginalInvDate = l.Key.ISDOriginalInvDate,
                                                                    IMPRefDt = l.Key.IMPRefDt,
                                                                    IMPRecDt = l.Key.IMPRecDt,
                                                                    IMPIsamd = l.Key.IMPIsamd,
                                                                    PortCode = l.Key.PortCode,
                                                                    TaxableValue = l.Sum(y => y.TaxableValue),
                                                                    CGST = l.Sum(y => y.CGST),
                                                                    SGST = l.Sum(y => y.SGST),
                                                                    IGST = l.Sum(y => y.IGST),
                                                                    Cess = l.Sum(y => y.Cess)
                                                                }).ToList();

                                mydataJson = mydataJsonInvWise.Select(x =>
                                {
                                    // When the special-character setting is on, invoice numbers on
                                    // both sides are reduced to letters and digits only, so
                                    // "INV/01-A" and "INV01A" compare equal.
                                    if (bIgnoreSpecialChar2 && !string.IsNullOrEmpty(x.InvNo))
                                    {
                                        x.InvNo = new string(x.InvNo.Where(char.IsLetterOrDigit).ToArray());
                                    }
                                    return x;
                                }).ToList();
                            }
                        }

                        // Collects every result from the matched, partly matched, probably matched
                        // and mismatched buckets. It drives the removal of book rows further down.
                        List<GSTR2Report> lstRecoMatchedMisMatchedData = new List<GSTR2Report>();
                        if (mydataJson != null && mydataJson.Count > 0)
                        {
                            // Matching runs only when both sides have rows.
                            if (mydataFocusReco != null && mydataFocusReco.Count > 0)
                            {
                                // Five buckets collect the results of every pass.
                                List<GSTR2Report> lstMatchedData = new List<GSTR2Report>();
                                List<GSTR2Report> lstPartialMatchedData = new List<GSTR2Report>();
                                List<GSTR2Report> lstProbableMatchedData = new List<GSTR2Report>();
                                List<GSTR2Report> lstMismatchedData = new List<GSTR2Report>();
                                List<GSTR2Report> lstNotAvailableAcctsData = new List<GSTR2Report>();

                                // These are the same lists under new names, not copies.
                                List<GSTR2Report> mydataFocus1 = mydataFocusReco;
                                List<GSTR2Report> mydataJson1 = mydataJson;
                                // ECO rows are kept out of the first pass. On the book side the
                                // test reads ReportType, which the grouping set to "B2B" or
                                // "CDNR".
                                List<GSTR2Report> mydataFocusFiltered = mydataFocus1.Where(x => x.ReportType != "ECO").ToList();
                                List<GSTR2Report> mydataJsonFiltered = mydataJson1.Where(x => x.ReportType != "ECO").ToList();
                                if (mydataJsonFiltered != null && mydataJsonFiltered.Count > 0)
                                {
                                    // The first pass compares everything except ECO rows. The next
                                    // four passes each call GetReconcilationData with different
                                    // flags and filters. All passes append to the same five
                                    // buckets, so one statement row can appear in more than one
                                    // bucket when the filters overlap.
                                    G2BITC objMatchedNotMatched4 = GetReconcilationData(false, false, objRecoPref, mydataFocusFiltered, mydataJsonFiltered, false);

                                    if (objMatchedNotMatched4.MatchedData != null && objMatchedNotMatched4.MatchedData.Count > 0)
                                    {
                                        // Each bucket grows through Concat. A pass that returns
                                        // null or empty lists adds nothing.
                                        lstMatchedData = lstMatchedData.Concat(objMatchedNotMatched4.MatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.PartialMatchedData != null && objMatchedNotMatched4.PartialMatchedData.Count > 0)
                                    {
                                        lstPartialMatchedData = lstPartialMatchedData.Concat(objMatchedNotMatched4.PartialMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.ProbableMatchedData != null && objMatchedNotMatched4.ProbableMatchedData.Count > 0)
                                    {
                                        lstProbableMatchedData = lstProbableMatchedData.Concat(objMatchedNotMatched4.ProbableMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.MismatchedData != null && objMatchedNotMatched4.MismatchedData.Count > 0)
                                    {
                                        lstMismatchedData = lstMismatchedData.Concat(objMatchedNotMatched4.MismatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.NotAvailableAcctsData != null && objMatchedNotMatched4.NotAvailableAcctsData.Count > 0)
                                    {
                                        lstNotAvailableAcctsData = lstNotAvailableAcctsData.Concat(objMatchedNotMatched4.NotAvailableAcctsData).ToList();
                                    }
                                }

                                // The ECO pass compares only ECO rows on each side.
                                mydataFocusFiltered = mydataFocus1.Where(x => x.ReportType == "ECO").ToList();
                                mydataJsonFiltered = mydataJson1.Where(x => x.ReportType == "ECO").ToList();
                                if (mydataJsonFiltered != null && mydataJsonFiltered.Count > 0)
                                {
                                    // The ECO pass is the only one with both the first and the
                                    // last flag set.
                                    G2BITC objMatchedNotMatched4 = GetReconcilationData(true, false, objRecoPref, mydataFocusFiltered, mydataJsonFiltered, true);

                                    if (objMatchedNotMatched4.MatchedData != null && objMatchedNotMatched4.MatchedData.Count > 0)
                                    {
                                        lstMatchedData = lstMatchedData.Concat(objMatchedNotMatched4.MatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.PartialMatchedData != null && objMatchedNotMatched4.PartialMatchedData.Count > 0)
                                    {
                                        lstPartialMatchedData = lstPartialMatchedData.Concat(objMatchedNotMatched4.PartialMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.ProbableMatchedData != null && objMatchedNotMatched4.ProbableMatchedData.Count > 0)
                                    {
                                        lstProbableMatchedData = lstProbableMatchedData.Concat(objMatchedNotMatched4.ProbableMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.MismatchedData != null && objMatchedNotMatched4.MismatchedData.Count > 0)
                                    {
                                        lstMismatchedData = lstMismatchedData.Concat(objMatchedNotMatched4.MismatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.NotAvailableAcctsData != null && objMatchedNotMatched4.NotAvailableAcctsData.Count > 0)
                                    {
                                        lstNotAvailableAcctsData = lstNotAvailableAcctsData.Concat(objMatchedNotMatched4.NotAvailableAcctsData).ToList();
                                    }
                                }

                                // This filter tests DocType, while the ISD passes below test
                                // DocType2 for "Euro Scrip". Reverse-charge rows carry that value
                                // in DocType.
                                mydataFocusFiltered = mydataFocus1.Where(x => x.ReportType != "ECO" && x.DocType != "Euro Scrip").ToList();
                                mydataJsonFiltered = mydataJson1.Where(x => x.ReportType != "ECO" && x.DocType != "Euro Scrip").ToList();
                                if (mydataJsonFiltered != null && mydataJsonFiltered.Count > 0)
                                {
                                    // This pass covers the same non-ECO rows as the first, minus
                                    // the "Euro Scrip" rows, with the first flag set.
                                    G2BITC objMatchedNotMatched4 = GetReconcilationData(true, false, objRecoPref, mydataFocusFiltered, mydataJsonFiltered, false);

                                    if (objMatchedNotMatched4.MatchedData != null && objMatchedNotMatched4.MatchedData.Count > 0)
                                    {
                                        lstMatchedData = lstMatchedData.Concat(objMatchedNotMatched4.MatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.PartialMatchedData != null && objMatchedNotMatched4.PartialMatchedData.Count > 0)
                                    {
                                        lstPartialMatchedData = lstPartialMatchedData.Concat(objMatchedNotMatched4.PartialMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.ProbableMatchedData != null && objMatchedNotMatched4.ProbableMatchedData.Count > 0)
                                    {
                                        lstProbableMatchedData = lstProbableMatchedData.Concat(objMatchedNotMatched4.ProbableMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.MismatchedData != null && objMatchedNotMatched4.MismatchedData.Count > 0)
                                    {
                                        lstMismatchedData = lstMismatchedData.Concat(objMatchedNotMatched4.MismatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.NotAvailableAcctsData != null && objMatchedNotMatched4.NotAvailableAcctsData.Count > 0)
                                    {
                                        lstNotAvailableAcctsData = lstNotAvailableAcctsData.Concat(objMatchedNotMatched4.NotAvailableAcctsData).ToList();
                                    }
                                }

                                // On the book side this keeps non-ECO, non-B2B rows whose DocType
                                // is not "ISD/ISD Credit Note".
                                mydataFocusFiltered = mydataFocus1.Where(x => x.ReportType != "ECO" && x.DocType2 != "Euro Scrip" && x.ReportType != "B2B" && x.DocType != "ISD/ISD Credit Note").ToList();
                                // The book side excludes B2B while the statement side requires
                                // ISD, so only ISD documents take part in this pass and the next
                                // one.
                                mydataJsonFiltered = mydataJson1.Where(x => x.ReportType != "ECO" && x.DocType2 != "Euro Scrip" && x.ReportType == "ISD" && x.DocType != "ISD/ISD Credit Note").ToList();
                                if (mydataJsonFiltered != null && mydataJsonFiltered.Count > 0)
                                {
                                    // Both ISD passes set the second flag instead of the first.
                                    G2BITC objMatchedNotMatched4 = GetReconcilationData(false, true, objRecoPref, mydataFocusFiltered, mydataJsonFiltered, false);

                                    if (objMatchedNotMatched4.MatchedData != null && objMatchedNotMatched4.MatchedData.Count > 0)
                                    {
                                        lstMatchedData = lstMatchedData.Concat(objMatchedNotMatched4.MatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.PartialMatchedData != null && objMatchedNotMatched4.PartialMatchedData.Count > 0)
                                    {
                                        lstPartialMatchedData = lstPartialMatchedData.Concat(objMatchedNotMatched4.PartialMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.ProbableMatchedData != null && objMatchedNotMatched4.ProbableMatchedData.Count > 0)
                                    {
                                        lstProbableMatchedData = lstProbableMatchedData.Concat(objMatchedNotMatched4.ProbableMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.MismatchedData != null && objMatchedNotMatched4.MismatchedData.Count > 0)
                                    {
                                        lstMismatchedData = lstMismatchedData.Concat(objMatchedNotMatched4.MismatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.NotAvailableAcctsData != null && objMatchedNotMatched4.NotAvailableAcctsData.Count > 0)
                                    {
                                        lstNotAvailableAcctsData = lstNotAvailableAcctsData.Concat(objMatchedNotMatched4.NotAvailableAcctsData).ToList();
                                    }
                                }

                                // The second ISD pass takes only documents whose DocType is
                                // "ISD/ISD Credit Note", the part the previous pass left out.
                                mydataFocusFiltered = mydataFocus1.Where(x => x.ReportType != "ECO" && x.DocType2 != "Euro Scrip" && x.ReportType != "B2B" && x.DocType == "ISD/ISD Credit Note").ToList();
                                mydataJsonFiltered = mydataJson1.Where(x => x.ReportType != "ECO" && x.DocType2 != "Euro Scrip" && x.ReportType == "ISD" && x.DocType == "ISD/ISD Credit Note").ToList();
                                if (mydataJsonFiltered != null && mydataJsonFiltered.Count > 0)
                                {
                                    G2BITC objMatchedNotMatched4 = GetReconcilationData(false, true, objRecoPref, mydataFocusFiltered, mydataJsonFiltered, false);

                                    if (objMatchedNotMatched4.MatchedData != null && objMatchedNotMatched4.MatchedData.Count > 0)
                                    {
                                        lstMatchedData = lstMatchedData.Concat(objMatchedNotMatched4.MatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.PartialMatchedData != null && objMatchedNotMatched4.PartialMatchedData.Count > 0)
                                    {
                                        lstPartialMatchedData = lstPartialMatchedData.Concat(objMatchedNotMatched4.PartialMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.ProbableMatchedData != null && objMatchedNotMatched4.ProbableMatchedData.Count > 0)
                                    {
                                        lstProbableMatchedData = lstProbableMatchedData.Concat(objMatchedNotMatched4.ProbableMatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.MismatchedData != null && objMatchedNotMatched4.MismatchedData.Count > 0)
                                    {
                                        lstMismatchedData = lstMismatchedData.Concat(objMatchedNotMatched4.MismatchedData).ToList();
                                    }
                                    if (objMatchedNotMatched4.NotAvailableAcctsData != null && objMatchedNotMatched4.NotAvailableAcctsData.Count > 0)
                                    {
                                        lstNotAvailableAcctsData = lstNotAvailableAcctsData.Concat(objMatchedNotMatched4.NotAvailableAcctsData).ToList();
                                    }
                                }

                                // The combined buckets replace the model's empty lists.
                                mdlReco.MatchedData = lstMatchedData;
                                mdlReco.PartialMatchedData = lstPartialMatchedData;
                                mdlReco.ProbableMatchedData = lstProbableMatchedData;
                                mdlReco.MismatchedData = lstMismatchedData;
                                mdlReco.NotAvailableAcctsData = lstNotAvailableAcctsData;

                                // NotAvailableAcctsData is not added, so the removal below drops
                                // only book vouchers that appear in one of the four compared
                                // buckets.
                                lstRecoMatchedMisMatchedData = lstRecoMatchedMisMatchedData.Concat(lstMatchedData).ToList();
                                lstRecoMatchedMisMatchedData = lstRecoMatchedMisMatchedData.Concat(lstPartialMatchedData).ToList();
                                lstRecoMatchedMisMatchedData = lstRecoMatchedMisMatchedData.Concat(lstProbableMatchedData).ToList();
                                lstRecoMatchedMisMatchedData = lstRecoMatchedMisMatchedData.Concat(lstMismatchedData).ToList();
                            }
                            else
                            {
                                // With no book vouchers to compare, every statement row is
                                // reported as not available in the accounts.
                                mdlReco.NotAvailableAcctsData = mydataJson;
                            }
                        }

                        if (lstRecoMatchedMisMatchedData != null && lstRecoMatchedMisMatchedData.Count > 0)
                        {
                            // Statement-matched rows are removed from the book-side lists by
                            // invoice number plus vendor name. Only the book vouchers with no
                            // counterpart in any result bucket remain as AvailableAcctsData.
                            mydataAvailable = mydataAvailable.Where(x => !lstRecoMatchedMisMatchedData.Any(y => y.InvNo == x.InvNo && y.CustomerVendor == x.CustomerVendor)).ToList();
                            // mydataFocus is trimmed the same way. The positive and non-positive
                            // lists for the summaries come from it.
                            mydataFocus = mydataFocus.Where(x => !lstRecoMatchedMisMatchedData.Any(y => y.InvNo == x.InvNo && y.CustomerVendor == x.CustomerVendor)).ToList();
                            mdlReco.AvailableAcctsData = mydataAvailable;
                        }
                        else
                        {
                            // Without any matched result, mydataAvailable goes to
                            // AvailableAcctsData unchanged. For type 1, which reads no statement,
                            // that is every rate-wise book row.
                            mdlReco.AvailableAcctsData = mydataAvailable;
                        }

                        if (mdlReco.NotAvailableAcctsData != null && mdlReco.NotAvailableAcctsData.Count > 0)
                        {
                            // Distinct here uses GSTR2Report equality. Unless that type overrides
                            // it, rows that are separate objects with the same values are not
                            // merged.
                            mdlReco.NotAvailableAcctsData = mdlReco.NotAvailableAcctsData.Distinct().ToList();

                            // myList is the de-duplicated list. Its invoice numbers feed the wider
                            // search, and the list itself is passed to it as well.
                            List<GSTR2Report> myList = mdlReco.NotAvailableAcctsData;

                            if (myList != null && myList.Count > 0)
                            {
                                // mydate is set to the financial-year start, 1 April, in each
                                // branch below.
                                DateTime mydate = new DateTime();
                                if (myList.Count > 0)
                                {
                                    // The BLGSTR1 instance supplies the date-range helpers used
                                    // for the wider search.
                                    BLGSTR1 objBLGstr1 = new BLGSTR1();
                                    // GetSEDatesQry fills these two through ref. They are passed
                                    // to the wider search in place of the caller's values.
                                    int iEnableCrDrBodyFldsQuery3 = 0;
                                    int iAggregateTurnover3 = 0;
                                    // sSEDates is overwritten here and again below. Anything after
                                    // this point that reads it sees the financial-year range, not
                                    // the caller's period range.
                                    sSEDates = objBLGstr1.GetSEDatesQry(sDate.Replace(" ", ""), ref iEnableCrDrBodyFldsQuery3, ref iAggregateTurnover3);

                                    // Invoice numbers are quoted with doubled single quotes
                                    // because the joined text goes into an SQL IN list. "Euro
                                    // Scrip" rows are kept in a separate list from the others, and
                                    // myinvs1 holds both lists combined.
                                    string myinvs = string.Join("','", myList.Where(x => x.DocType2 != "Euro Scrip").Select(x => (x.InvNo ?? string.Empty).Replace("'", "''")));
                                    // Rows whose DocType2 is "Euro Scrip" go to myinvs5. A null
                                    // invoice number becomes an empty string.
                                    string myinvs5 = string.Join("','", myList.Where(x => x.DocType2 == "Euro Scrip").Select(x => (x.InvNo ?? string.Empty).Replace("'", "''")));
                                    string myinvs1 = string.Empty;

                                    // For statement rows "A1" and "B'2", the joined text
                                    // "A1','B''2" becomes "'A1','B''2'" once the outer quotes are
                                    // added.
                                    if (!string.IsNullOrWhiteSpace(myinvs))
                                    {
                                        myinvs1 = myinvs;
                                        myinvs = "'" + myinvs + "'";
                                    }

                                    // For "A1" in the first list and "E5" in the second, myinvs1
                                    // becomes "'A1','E5'" and myinvs5 becomes "'E5'".
                                    if (!string.IsNullOrWhiteSpace(myinvs5))
                                    {
                                        if (string.IsNullOrWhiteSpace(myinvs1))
                                        {
                                            myinvs1 = myinvs5;
                                        }
                                        else
                                        {
                                            myinvs1 = myinvs1 + "','" + myinvs5;
                                        }

                                        myinvs5 = "'" + myinvs5 + "'";
                                    }

                                    if (!string.IsNullOrWhiteSpace(myinvs1))
                                    {
                                        // The combined list gets its outer quotes only after both
                                        // parts are joined, so the inner separators stay "','".
                                        myinvs1 = "'" + myinvs1 + "'";
                                    }

                                    // The wider search runs only when at least one invoice number
                                    // was collected.
                                    if (!string.IsNullOrWhiteSpace(myinvs) || !string.IsNullOrWhiteSpace(myinvs5))
                                    {
                                        // The period object must be set whenever unmatched
                                        // statement rows reach this point. A null one throws here,
                                        // and the catch ends the method.
                                        if (_GSTR2ForPeriod.bForPeriod)
                                        {
                                            // GetSEDatesFYPeriod derives the financial-year range
                                            // from the period's start date.
                                            sSEDates = objBLGstr1.GetSEDatesFYPeriod(_GSTR2ForPeriod.dtFromPeriod);

                                            int iFYear3 = _GSTR2ForPeriod.dtFromPeriod.Year;  // FY starting
                                            // The year and month are taken from the period's start
                                            // date.
                                            int mymonth3 = _GSTR2ForPeriod.dtFromPeriod.Month;  // FY starting
                                            // January to March belong to the financial year that
                                            // started the previous April. For example, a period
                                            // starting in February 2024 gives a start date of 1
                                            // April 2023.
                                            if (mymonth3 <= 3)
                                            {
                                                // For example, a period starting in November keeps
                                                // its year, while one starting in March moves back
                                                // one year.
                                                iFYear3 = iFYear3 - 1;
                                            }

                                            mydate = new DateTime(iFYear3, 4, 1);

                                            // Without the period's own range text, the search
                                            // covers the whole financial year.
                                            if (!string.IsNullOrWhiteSpace(_GSTR2ForPeriod.sForPeriodSEDates))
                                            {
                                                // Rewriting "between" as "not between" turns the
                                                // selected-period range into an exclusion, so the
                                                // wider financial-year search skips vouchers already
                                                // covered by the current period.
                                                string myperq1 = _GSTR2ForPeriod.sForPeriodSEDates.Replace("between", "not between");
                                                // A range "between X and Y" becomes "not between X
                                                // and Y" and is appended inside "and ( )".
                                                sSEDates = sSEDates + "and (" + myperq1 + ")";
                                            }
                                        }
                                        else
                                        {
                                            // Spaces are removed first, so a value like "Mmm -
                                            // yyyy" becomes "Mmm-yyyy" before the year and month
                                            // are read.
                                            sDate = sDate.Replace(" ", "");
                                            // GetSEDatesFY derives the financial-year range from
                                            // the period text without spaces.
                                            sSEDates = objBLGstr1.GetSEDatesFY(sDate);
                                            // The last four characters of sDate are taken as the
                                            // year. For example, "Jan-2024" gives 2024 and month
                                            // 1, so the year becomes 2023 and the financial year
                                            // start is 1 April 2023.
                                            int iFYear3 = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));  // FY starting

                                            // The month is found in one of two ways, depending on
                                            // whether the period text has a hyphen.
                                            int imonth3 = 0;

                                            if (sDate.Contains("-"))
                                            {
                                                string[] sAmtSplit = sDate.Trim().Split('-');
                                                // The second-to-last part is cut to its first three
                                                // letters and lower-cased, so "Sept" and "September"
                                                // both give "sep" for GetMonthNum. A part shorter
                                                // than three letters throws.
                                                imonth3 = Convert.ToInt32(_BLGen.GetMonthNum(sAmtSplit[Math.Max(0, sAmtSplit.Length - 2)].Remove(3).ToLower()));
                                            }
                                            else
                                            {
                                                // Without a hyphen, the last four characters are cut
                                                // off and the rest is parsed as a full month name in
                                                // the current culture. An abbreviated name fails to
                                                // parse and ends in the catch.
                                                imonth3 = (DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture)).Month;
                                            }

                                            if (imonth3 <= 3)
                                            {
                                                iFYear3 = iFYear3 - 1;
                                            }

                                            mydate = new DateTime(iFYear3, 4, 1);
                                        }

                                        string sFltOption6 = string.Empty;
                                        // GetNotAvailableDatafromFYCloseOpenEnded receives the
                                        // quoted number lists, the new date range, the two values
                                        // GetSEDatesQry filled and the unmatched rows. It returns
                                        // buckets in the same G2BITC shape.
                                        G2BITC objG2BITC2 = GetNotAvailableDatafromFYCloseOpenEnded(iCompanyId, iYearId, bNewGST, objRecoPref, objPref, myinvs, myinvs5, myinvs1, sDate, lstReturnPeriod, sSEDates, sTagQry, _Filter, iEnableCrDrBodyFldsQuery3, iAggregateTurnover3, _GSTR2ForPeriod, myList, ref sFltOption6);

                                        if (objG2BITC2.MatchedData != null && objG2BITC2.MatchedData.Count > 0)
                                        {
                                            // Matches found by the wider search are appended to
                                            // the existing buckets.
                                            mdlReco.MatchedData = mdlReco.MatchedData.Concat(objG2BITC2.MatchedData).ToList();
                                        }
                                        if (objG2BITC2.PartialMatchedData != null && objG2BITC2.PartialMatchedData.Count > 0)
                                        {
                                            mdlReco.PartialMatchedData = mdlReco.PartialMatchedData.Concat(objG2BITC2.PartialMatchedData).ToList();
                                        }
                                        if (objG2BITC2.ProbableMatchedData != null && objG2BITC2.ProbableMatchedData.Count > 0)
                                        {
                                            mdlReco.ProbableMatchedData = mdlReco.ProbableMatchedData.Concat(objG2BITC2.ProbableMatchedData).ToList();
                                        }
                                        if (objG2BITC2.MismatchedData != null && objG2BITC2.MismatchedData.Count > 0)
                                        {
                                            mdlReco.MismatchedData = mdlReco.MismatchedData.Concat(objG2BITC2.MismatchedData).ToList();
                                        }
                                        if (objG2BITC2.FocusData != null && objG2BITC2.FocusData.Count > 0)
                                        {
                                            // Book rows read by the wider search are added to
                                            // mydataFocusReco, so they appear in FocusData.
                                            mydataFocusReco = mydataFocusReco.Concat(objG2BITC2.FocusData).ToList();
                                        }
                                        if (objG2BITC2.NotAvailableAcctsData != null)
                                        {
                                            // NotAvailableAcctsData is replaced by the search's
                                            // list whenever that list is non-null, so an empty
                                            // list there clears it.
                                            mdlReco.NotAvailableAcctsData = objG2BITC2.NotAvailableAcctsData.Distinct().ToList();
                                        }
                                    }
                                }
                            }
                        }

                        // FocusData is the comparison-shaped book side, including rows added by
                        // the wider search. JsonData is the rolled-up statement.
                        mdlReco.FocusData = mydataFocusReco;
                        mdlReco.JsonData = mydataJson;

                        // The summaries are built when there are book vouchers left unmatched, or
                        // when a statement was passed in at all.
                        if (mydataFocus.Count > 0 || _G2BJsonData != null || _G2BExcelData != null)
                        {
                            // Both lists stay empty when no book rows remain. The summary still
                            // runs when a statement object was supplied.
                            List<GSTR2Report> lstPositiveValueData = new List<GSTR2Report>();
                            List<GSTR2Report> lstZeroOrNegativeValueData = new List<GSTR2Report>();
                            if (mydataFocus.Count > 0)
                            {
                                // Positive-value rows are passed to the summary separately from
                                // zero or negative ones.
                                lstPositiveValueData = mydataFocus.Where(x => x.InvValue > 0).ToList();
                                // For example, InvValue 1000 goes to the positive list, while 0 or
                                // -250 goes to this one.
                                lstZeroOrNegativeValueData = mydataFocus.Where(x => x.InvValue <= 0).ToList();
                            }

                            // File type 0, which reads no statement rows above, also takes the
                            // JSON summary path. File type 2 uses the Excel path, and any other
                            // value builds no summary.
                            if (iRecoFileType == 0 || iRecoFileType == 1)
                            {
                                // GetITCSummary receives the statement object, the reverse-charge
                                // rows and the two value lists, and it works on the model through
                                // ref.
                                GetITCSummary(sDateOption, lstReturnPeriod, _G2BJsonData, newGSTR2ReportFocus2, lstPositiveValueData, lstZeroOrNegativeValueData, ref mdlReco);
                            }
                            if (iRecoFileType == 2)
                            {
                                // GetExcelITCSummary takes the Excel data in place of the JSON
                                // object, and its other arguments are the same.
                                GetExcelITCSummary(sDateOption, lstReturnPeriod, _G2BExcelData, newGSTR2ReportFocus2, lstPositiveValueData, lstZeroOrNegativeValueData, ref mdlReco);
                            }
                        }

                        // Types 1 to 3 end here and fall through to the final return.
                        break;
                    default:
                        // Any other reco type returns the model with only its default lists.
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the partly filled model is returned, so the caller
                // cannot tell a failure from a short result.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2B : GetGSTR2BData : " + e.Message);
                return mdlReco;
            }
            // The normal exit hands back the same model that was built up through the run.
            return mdlReco;
        }
    }
}
