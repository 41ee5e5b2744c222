/*
 * Collects GSTR-2 inward purchase lines and purchase credit and debit note lines, checks each
 * voucher against GST rules and turns every failure into message text. GetNotAvailableDatafromFY
 * first narrows the configured GSTR-2 sections by the caller's filter. For each remaining section
 * it builds SQL fragments (WHERE filters and extra SELECT columns) from that section's GST field
 * mappings, asks the business layer for rows and merges them into per-kind DataTables. A second
 * pass looks for invoices whose business type disagrees with the preferences. The merged rows are
 * then turned into typed lists, validated voucher by voucher, and all messages are joined in a
 * fixed order: account messages, HSN messages, then voucher messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using BusinessType = DradeVel.DataStructs.SelectBusinessTypes;
namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// Gets GSTR2 Not Availabel Details
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="sDNAVoucherNos"></param>
        /// <param name="sSEDates"></param>
        /// <param name="objPref"></param>
        /// <param name="sTagMasterIds"></param>
        /// <param name="date"></param>
        /// <param name="lstGST1AFilter">GST1A Filter</param>
        /// <param name="sCustFilterQry"></param>
        /// <param name="sLgoFile"></param>
        /// <param name="iEnableCrDrBodyFldsQuery"></param>
        /// <param name="iAggregateTurnover"></param>
        /// <param name="bRecoClosedCompany"></param>
        /// <returns>GSTR2 Not Availabel Details</returns>
        public FocusDNADetails GetNotAvailableDatafromFY(int iCompanyId, string sDNAVoucherNos, string sSEDates, GSTPreferences objPref, string sTagMasterIds, string date, List<GSTR1Filter> lstGST1AFilter, string sCustFilterQry, ref string sLgoFile, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, bool bRecoClosedCompany = false)
        {
            // Created before the try block, so the catch at the end falls through to the final
            // return with this instance. The early exits inside the try return null instead of
            // this object.
            FocusDNADetails objAlmenoDNADetails = new FocusDNADetails();
            try
            {
                #region Declarations
                // Holds the voucher type id being processed. The first loop sets it once per
                // section and the second loop once per distinct voucher type.
                int iVoucherType = 0;
                bool bIsSLEnabled = false;
                List<VoucherMapping> lstSectionsData = new List<VoucherMapping>();
                List<VoucherMapping> lstSectionsMergedData = new List<VoucherMapping>();
                List<GSTFieldsMapping> lstGSTRB2BTotal = new List<GSTFieldsMapping>();
                #endregion
                #region GetSelectesSectionsinSequence
                // When sub-ledgers are enabled for GST, the customer filters below use the
                // sub-ledger GST identity tag column instead of the account columns. Also, a
                // section whose voucher type fails the IsMasterEnabledOnVoucher check is skipped
                // completely.
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                {
                    bIsSLEnabled = true;
                }

                // These are result accumulators. Each starts with no columns, takes its schema
                // from the first non-empty result cloned into it, and has later results merged in.
                // Inward B2B rows go to dtB2BRDataBKDt, credit and debit note rows to
                // dtCDNRInwardSlupplies, and the second pass's rows to
                // dtInvalidBusinessTypeInvoices.
                DataTable dtB2BRDataBKDt = new DataTable();
                DataTable dtB2BRNAData = new DataTable();
                DataTable dtCDNRInwardSlupplies = new DataTable();
                DataTable dtCDNRInwardReSlupliesBKDt = new DataTable();
                DataTable dtImportinWardRData = new DataTable();
                DataTable dtImportinWardRABKDt = new DataTable();
                DataTable dtImportinWardNA = new DataTable();
                DataTable dtNillRnil = new DataTable();
                DataTable dtInvalidBusinessTypeInvoices = new DataTable();
                // Reset to empty for every section and handed unchanged to the fetch calls.
                string sVoucherNoForBKData = string.Empty;
                // sBodyColumns is an extra SELECT-list fragment made of pieces that each start
                // with a comma, for example " ,'' BillDate". sBodyColumns1 collects the bare
                // header columns those pieces read, for example " ,theader.BillNo". Both fragments
                // are rebuilt per section and passed together to the fetch calls.
                string sBodyColumns = string.Empty;
                string sBodyColumns1 = string.Empty;
                List<GSTFieldsMapping> lstGSTFieldsMapping = new List<GSTFieldsMapping>();
                int iYearID;
                // Holds the caller's own filter, so it survives the per-section rebuilding of
                // sCustFilterQry.
                string sFinFilterQry = string.Empty;
                // Extra WHERE fragment for the current section: the business type condition, plus
                // the voucher-number IN list when an invoice-number field is mapped.
                string sBusinessTypesForQry = string.Empty;
                iVoucherType = 0;
                List<IdNamePair> lstSalV = new List<IdNamePair>();
                List<IdNamePair> lstPurV = new List<IdNamePair>();

                // Reads the sections configured for GSTR-2. A null list or an empty list ends the
                // method with null, because no section could be processed.
                lstSectionsData = objBLPreferences.GetSectionsDataforGSTR2(iCompanyId, ref strError);

                if (lstSectionsData == null)
                {
                    return null;
                }
                if (lstSectionsData.Count <= 0)
                {
                    return null;
                }
                // The base voucher-type ids are passed as comma-separated strings. If either the
                // sales list or the purchase list comes back null, the method ends with null
                // before any query runs.
                lstSalV = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424", ref strError);
                if (lstSalV == null)
                {
                    return null;
                }
                lstPurV = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError);
                if (lstPurV == null)
                {
                    return null;
                }
                // These are the return voucher types. Membership in lstSalVReturns makes the
                // customer filter use the account code column. Membership in lstPurVReturns
                // changes how product and HSN filters apply to a section.
                List<IdNamePair> lstSalVReturns = objBLGen.GetVTypesByBaseVType("4608,4864", ref strError);
                List<IdNamePair> lstPurVReturns = objBLGen.GetVTypesByBaseVType("3840,4096", ref strError);

                // Keeps sections whose upper-cased name contains one of the B2B, CDN, IMP or Nil
                // section names with spaces removed. The match is by substring, so any longer name
                // containing one of them, such as an amendment name, also passes.
                lstSectionsData = lstSectionsData.Where(p => (p.sSectionName.ToUpper().Contains(GSTR2.B2BSec.Replace(" ", "")) == true)
                || (p.sSectionName.ToUpper().Contains(GSTR2.CDNSec.Replace(" ", "")) == true)
                || (p.sSectionName.ToUpper().Contains(GSTR2.IMPSec.Replace(" ", "")) == true)
                || (p.sSectionName.ToUpper().Contains(GSTR2.NillSec.Replace(" ", "")) == true)).ToList();

                // Gives the amendment sections short codes so that later exact string comparisons
                // can target them. Registered debit note amendments and registered credit note
                // amendments both become AMBTCDNR. Every other name is kept unchanged.
                lstSectionsData.ForEach(x => x.sSectionName = x.sSectionName == "Amendment(B2B)" ? "AMBTB2B" :
                   x.sSectionName == "Amendment(ImportsSEZ)" ? "AMBTIMP" :
                   x.sSectionName == "Amendment(DebitNoteOtherthanRegistered)" ? "AMBTDN" :
                   x.sSectionName == "Amendment(CreditNoteOtherthanRegistered)" ? "AMBTCN" :
                   x.sSectionName == "Amendment(DebitNoteRegistered)" ? "AMBTCDNR" :
                   x.sSectionName == "Amendment(CreditNoteRegistered)" ? "AMBTCDNR" : x.sSectionName
                   );
                // Drops sections with an empty name before the snapshot below is taken, so the
                // snapshot never counts them.
                lstSectionsData = lstSectionsData.Where(x => x.sSectionName != "").ToList();
                // The copy is taken before the caller's filters and the voucher-type restriction
                // narrow lstSectionsData. The business type logic counts in this full list how
                // many sections share one voucher type.
                List<VoucherMapping> lstSectionsDataBK = lstSectionsData.ToList(); // for specific qry based on section, don't remove

                string sCustAliasName = string.Empty, sProdAliasName = string.Empty, strGSTIN = string.Empty;
                string sHSNSACCode = string.Empty;
                // Only the first filter entry is read; any further entries are ignored. The
                // business type filter compares against the renamed section names after trimming
                // and upper-casing both sides. So " b2b " keeps the B2B section, while an
                // amendment section can only be chosen by its short code, such as AMBTB2B.
                if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                {
                    if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].BusinessType))
                    {
                        lstSectionsData = lstSectionsData.Where(p => p.sSectionName.ToUpper().Trim() == lstGST1AFilter[0].BusinessType.ToUpper().Trim()).ToList();
                    }
                    // Customer and product ids above zero become text that is spliced into the
                    // per-section SQL filters. Zero or a negative id means no filter on that
                    // field.
                    if (lstGST1AFilter[0].Customer > 0)
                    {
                        sCustAliasName = lstGST1AFilter[0].Customer.ToString();
                    }
                    if (lstGST1AFilter[0].Product > 0)
                    {
                        sProdAliasName = lstGST1AFilter[0].Product.ToString();
                    }
                    // A non-blank GSTIN becomes an account GSTIN condition in every section's
                    // filter, whatever the section kind.
                    if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].GSTIN))
                    {
                        strGSTIN = lstGST1AFilter[0].GSTIN;
                    }
                    if (!string.IsNullOrWhiteSpace(lstGST1AFilter[0].HSNSACCode))
                    {
                        sHSNSACCode = lstGST1AFilter[0].HSNSACCode;
                    }
                    // A positive voucher type keeps only the sections mapped to that voucher type.
                    // This can leave the list empty, and then both loops do nothing.
                    if (lstGST1AFilter[0].VoucherType > 0)
                    {
                        lstSectionsData = lstSectionsData.Where(p => p.iVoucherType == lstGST1AFilter[0].VoucherType).ToList();
                    }
                }

                // A purchase-type value of -1 means no filter. Any value of 0 or more from the
                // filter entry is passed as-is to both fetch calls.
                int iTypeofPurchase = -1;
                if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                {
                    if (lstGST1AFilter[0].iTypeofPurchase > -1)
                    {
                        iTypeofPurchase = lstGST1AFilter[0].iTypeofPurchase;
                    }
                }
                // The caller's filter is copied here because sCustFilterQry is cleared at the
                // start of every section and rebuilt. The fetch calls receive the rebuilt
                // per-section filter followed by this copy.
                if (!string.IsNullOrEmpty(sCustFilterQry))
                {
                    sFinFilterQry = sCustFilterQry;
                }

                // The year id is read from a static value and goes into the data table name in the
                // filters. For example, year 5 gives tCore_Data_5.iCode.
                iYearID = DradeVel.BL.GetiYearID.iYearID;

                // Set per section from the mapping. It decides which header state field decides a
                // valid place of supply, and whether missing-GSTIN problems are reported per
                // voucher or per account.
                bool bValidateGSTIN = false;
                #endregion

                // Sorting by sValue sets the order in which sections are processed. That order
                // also decides the order of rows merged into each accumulator.
                lstSectionsData = lstSectionsData.OrderBy(x => x.sValue).ToList();
                // Only sections whose voucher type id is one of 1537 through 1542 go on. Together
                // with the name filter above, this decides every section the first loop sees.
                lstSectionsData = lstSectionsData.Where(x => x.iVoucherType == 1537 || x.iVoucherType == 1538 || x.iVoucherType == 1539 || x.iVoucherType == 1540 || x.iVoucherType == 1541 || x.iVoucherType == 1542).ToList();

                #region Process Invoices

                // First pass, one iteration per section. Each iteration rebuilds its own filters
                // and columns from empty strings and merges any rows it gets into the matching
                // accumulator.
                for (int i = 0; i < lstSectionsData.Count; i++)
                {
                    #region process DN CN Sales

                    // Cleared so that filters from the previous section never leak into this one.
                    // The caller's filter is still held in sFinFilterQry.
                    sCustFilterQry = string.Empty;
                    iVoucherType = lstSectionsData[i].iVoucherType;
                    string sVoucherType = lstSectionsData[i].sSectionName;
                    string sReturnName = lstSectionsData[i].sRetrunName;
                    bValidateGSTIN = lstSectionsData[i].bValidateGSTIN;
                    // With sub-ledgers enabled, a voucher type that fails IsMasterEnabledOnVoucher
                    // for the value 50 is skipped. Such a section adds no rows and no column
                    // setup.
                    if (bIsSLEnabled && !objBLGen.IsMasterEnabledOnVoucher(iCompanyId, iVoucherType, 50))
                    {
                        continue;
                    }
                    #region processAll

                    // -1 means the section name is none of the four business types. Such sections,
                    // for example CN-Purchase, get no business type filter and no BusinessType
                    // column.
                    int iBusinessType = -1;
                    sVoucherNoForBKData = string.Empty; sBusinessTypesForQry = string.Empty; sBodyColumns = string.Empty; sBodyColumns1 = string.Empty;
                    if (sVoucherType == "B2B")
                    {
                        iBusinessType = (int)BusinessType.B2B;
                    }
                    else if (sVoucherType == "B2C")
                    {
                        iBusinessType = (int)BusinessType.B2C;
                    }
                    else if (sVoucherType == "EXP")
                    {
                        iBusinessType = (int)BusinessType.EXP;
                    }
                    else if (sVoucherType == "IMP")
                    {
                        iBusinessType = (int)BusinessType.IMP;
                    }
                    // B2C and EXP sections are skipped. Only B2B, IMP and sections that are not
                    // business types go on to the fetch logic.
                    if (iBusinessType == (int)BusinessType.B2C || iBusinessType == (int)BusinessType.EXP)
                    {
                        continue;
                    }

                    // Loads the mappings from GST parameters to voucher columns for this voucher
                    // type and section. A null result ends the whole method with null and discards
                    // any rows already merged.
                    lstGSTFieldsMapping = objBLPreferences.GetVoucherMappingDatabyRnVtBt(iCompanyId, iVoucherType, sVoucherType, ref strError);
                    if (lstGSTFieldsMapping == null)
                    {
                        return null;
                    }
                    // Merges duplicate mappings. Rows that share a parameter, return and section
                    // become one row with their columns joined by commas, a null column counting
                    // as an empty string. For example, two camt rows with columns A and null give
                    // sColumn "A,".
                    lstGSTFieldsMapping = lstGSTFieldsMapping.GroupBy(x => new { x.sParameterName, x.sRetrunName, x.sSectionName }).Select(x => new GSTFieldsMapping { sRetrunName = x.Key.sRetrunName, sSectionName = x.Key.sSectionName, sParameterName = x.Key.sParameterName, sColumn = x.Select(x1 => x1.sColumn != null ? x1.sColumn : "").Aggregate((i1, j1) => i1 + "," + j1.ToString()) }).ToList();
                    // Appends the tax, taxable value, rounding, charge, discount and cess mappings
                    // of each section. The list is never reset between sections, so it grows
                    // across the whole loop.
                    lstGSTRB2BTotal = lstGSTRB2BTotal.Concat(lstGSTFieldsMapping.Where(p => p.sParameterName == "crt" || p.sParameterName == "camt" || p.sParameterName == "samt" || p.sParameterName == "srt" || p.sParameterName == "csamt" || p.sParameterName == "csrt" || p.sParameterName == "iamt" || p.sParameterName == "irt" || p.sParameterName == "txval" || p.sParameterName == "roundoff" || p.sParameterName == "AdditionalCharges" || p.sParameterName == "Discount" || p.sParameterName == "CESValue" || p.sParameterName == "CESRateUnits" || p.sParameterName == "CESValueSpecificForm26A")).ToList();
                    // For sales return voucher types, the customer filter uses the iCode column;
                    // every other type uses iBookNo. With sub-ledgers enabled, both use the GST
                    // identity tag column instead; an enum value N gives subledgertag.iTagN.
                    // Product and HSN filters always apply to these sales types.
                    if (lstSalVReturns.Where(x => x.ID == iVoucherType).Count() > 0)
                    {
                        if (!string.IsNullOrEmpty(sCustAliasName))
                        {
                            if (bIsSLEnabled)
                            {
                                sCustFilterQry += " and subledgertag.iTag" + "" + (int)TagGroups.GSTIdentity + "=" + sCustAliasName;
                            }
                            else
                            {
                                sCustFilterQry += " and tCore_Data_" + iYearID.ToString() + ".iCode =" + sCustAliasName;
                            }

                        }
                        if (!string.IsNullOrEmpty(sProdAliasName))
                        {
                            sCustFilterQry += " and vmCore_Product.iMasterId = " + sProdAliasName;
                        }
                        if (!string.IsNullOrEmpty(sHSNSACCode))
                        {
                            // Single quotes are doubled so the HSN/SAC text stays inside its SQL
                            // string literal. For example, 84'71 becomes '84''71'.
                            sCustFilterQry += " and vmCore_Product.HSNSAC = '" + sHSNSACCode.Replace("'", "''") + "'";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(sCustAliasName))
                        {
                            if (bIsSLEnabled)
                            {
                                sCustFilterQry += " and subledgertag.iTag" + "" + (int)TagGroups.GSTIdentity + "=" + sCustAliasName;
                            }
                            else
                            {
                                sCustFilterQry += " and tCore_Data_" + iYearID.ToString() + ".iBookNo =" + sCustAliasName;
                            }
                        }
                        // Purchase types that are not returns take product and HSN filters in the
                        // same way as sales. Purchase return types get no product filter. So when
                        // a product or HSN filter is given, the whole section is skipped instead
                        // of returning rows that ignore it.
                        if (lstPurVReturns.Where(x => x.ID == iVoucherType).Count() == 0)
                        {
                            if (!string.IsNullOrEmpty(sProdAliasName))
                            {
                                sCustFilterQry += " and vmCore_Product.iMasterId = " + sProdAliasName;
                            }
                            if (!string.IsNullOrEmpty(sHSNSACCode))
                            {
                                sCustFilterQry += " and vmCore_Product.HSNSAC = '" + sHSNSACCode.Replace("'", "''") + "'";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(sProdAliasName) || !string.IsNullOrEmpty(sHSNSACCode.Trim()))
                            {
                                continue;
                            }
                        }
                    }
                    // The GSTIN filter compares the account's GSTIN column and is added for every
                    // section kind.
                    if (!string.IsNullOrEmpty(strGSTIN))
                    {
                        sCustFilterQry += " and bookac.GSTIN='" + strGSTIN.Replace("'", "''") + "'";
                    }

                    // Only sections mapped to a business type get a business type condition and
                    // the BusinessType literal column.
                    if (iBusinessType > -1)
                    {
                        // GetBusinessTypeFrom tells where the business type is stored. A negative
                        // result ends the method with null, 0 means the voucher header and 1 means
                        // the account.
                        int iBTFrom = objBLGen.GetBusinessTypeFrom(iVoucherType, sVoucherType, ref strError);
                        if (!(iBTFrom > -1))
                        {
                            return null;
                        }
                        if (iBTFrom == 0)
                        {
                            // The header condition is only needed when the voucher type serves
                            // more than one section in the full snapshot. With a single section,
                            // every voucher of that type belongs to it. For example, if one
                            // voucher type backs both B2B and IMP, the B2B pass keeps only headers
                            // whose BusinessTypes equals the B2B id.
                            if (lstSectionsDataBK.Where(x => x.iVoucherType == lstSectionsData[i].iVoucherType).Count() > 1)
                            {
                                sBusinessTypesForQry = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " ";
                            }
                        }
                        else if (iBTFrom == 1)
                        {
                            sBusinessTypesForQry = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString();
                        }
                        // Adds the section name as a literal column, so each returned row carries
                        // a value such as 'B2B'. The validation below compares against this value.
                        sBodyColumns = sBodyColumns + ",'" + sVoucherType + "' as BusinessType";
                    }

                    // Only Inward sections and the unregistered-dealer reverse charge section get
                    // these invoice columns. Other return names rely on the note logic further
                    // down or get no extra columns.
                    if (sReturnName == "Inward")
                    {
                        if (sVoucherType == "B2B")
                        {
                            // A place of supply counts as valid only when the chosen header state
                            // field and the joined state's TIN are both above zero. GSTINState is
                            // used when the section validates GSTIN; PlaceofSupply is used
                            // otherwise.
                            if (bValidateGSTIN)
                            {
                                sBodyColumns += " ,CASE WHEN ((ISNULL(theader.GSTINState, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            }
                            else
                            {
                                sBodyColumns += " ,CASE WHEN ((ISNULL(theader.PlaceofSupply, 0) > 0) AND (ISNULL(vState.TIN, 0) > 0)) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            }
                            // B2B vouchers have no bill of entry or IGST flag. Constant
                            // placeholders with their Valid flags set to 1 keep the shared row
                            // shape, and they also keep the later Is IGST check from failing.
                            sBodyColumns += " ,'' BillofEntryNo,1 ValidBillofEntryNo";
                            sBodyColumns += " ,'' BillofEntryDate";
                            sBodyColumns += " ,CAST(ISNULL(0, 0) as decimal(20,2)) BillofEntryVal,1 ValidBillofEntryVal";
                            sBodyColumns += " ,0 IsIGST,1 ValidIsIGST";
                        }
                        // Credit and debit note sections skip this block. Their BillNo and
                        // BillDate columns are added just before the note fetch instead.
                        if (sVoucherType != "CN-Purchase" && sVoucherType != "DN-Purchase")
                        {
                            List<GSTFieldsMapping> lstGSTFieldsMappingBKInvoice = new List<GSTFieldsMapping>();
                            lstGSTFieldsMappingBKInvoice = lstGSTFieldsMapping.ToList();
                            if (lstGSTFieldsMappingBKInvoice != null && lstGSTFieldsMappingBKInvoice.Count() > 0)
                            {
                                // Takes the first InvoiceNumber mapping with a non-blank column.
                                // That column supplies BillNo, with ValidBillNo set to 1 only when
                                // the value is non-empty. It also limits the rows to
                                // sDNAVoucherNos, which is pasted in as it is, so it must already
                                // be a SQL IN list such as 'INV1','INV2'. Without this mapping, no
                                // voucher-number limit is applied.
                                if (lstGSTFieldsMappingBKInvoice.Where(x => x.sParameterName == "InvoiceNumber" && (x.sColumn != null && x.sColumn.Trim() != "")).Count() > 0)
                                {
                                    var sInvoiceNumberMappingFld = lstGSTFieldsMappingBKInvoice.Where(x => x.sParameterName == "InvoiceNumber" && (x.sColumn != null && x.sColumn.Trim() != "")).ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sInvoiceNumberMappingFld))
                                    {
                                        sBodyColumns += " ,ISNULL(theader." + sInvoiceNumberMappingFld + ", '') BillNo,CASE WHEN(ISNULL(theader." + sInvoiceNumberMappingFld + ", '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                                        sBodyColumns1 += " ,theader." + sInvoiceNumberMappingFld;
                                        sBusinessTypesForQry += " and (theader." + sInvoiceNumberMappingFld + " in (" + sDNAVoucherNos + "))";
                                    }
                                    else
                                    {
                                        sBodyColumns += " ,'' BillNo,0 ValidBillNo";
                                    }
                                }
                                else
                                {
                                    // Here mappings exist but none of them names the invoice
                                    // number. BillNo is empty and ValidBillNo is 0, so B2B and IMP
                                    // vouchers later fail the Bill No check.
                                    sBodyColumns += " ,'' BillNo,0 ValidBillNo";
                                }

                                // The invoice date uses the first InvoiceDate mapping with a
                                // non-blank column, found the same way as the invoice number.
                                if (lstGSTFieldsMappingBKInvoice.Where(x => x.sParameterName == "InvoiceDate" && (x.sColumn != null && x.sColumn.Trim() != "")).Count() > 0)
                                {
                                    var sInvoiceDateMappingFld = lstGSTFieldsMappingBKInvoice.Where(x => x.sParameterName == "InvoiceDate" && (x.sColumn != null && x.sColumn.Trim() != "")).ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sInvoiceDateMappingFld))
                                    {
                                        // The header value goes through dbo.fGST_IntToDate and is
                                        // then formatted by SQL Server CONVERT style 105, which is
                                        // dd-mm-yyyy.
                                        sBodyColumns += " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sInvoiceDateMappingFld + "), 105)) BillDate";
                                        sBodyColumns1 += " ,theader." + sInvoiceDateMappingFld;
                                    }
                                    else
                                    {
                                        sBodyColumns += " ,'' BillDate";
                                    }
                                }
                                else
                                {
                                    sBodyColumns += " ,'' BillDate";
                                }
                            }
                            else
                            {
                                // No mappings exist at all. BillNo is empty but ValidBillNo is 1,
                                // so the Bill No check passes for these vouchers.
                                sBodyColumns += " ,'' BillNo,1 ValidBillNo";
                                sBodyColumns += " ,'' BillDate";
                            }
                        }

                        // For imports, place of supply is always treated as valid, and ValidIsIGST
                        // is 1 only when the header IsIGST flag is 1. An import voucher without
                        // that flag therefore fails the "Is IGST must be Yes" check.
                        if (sVoucherType == "IMP")
                        {
                            sBodyColumns += " ,1 ValidPlaceofSupply,ISNULL(theader.IsIGST, 0) IsIGST,CASE WHEN(ISNULL(theader.IsIGST, 0) = 1) THEN 1 ELSE 0 END as ValidIsIGST ";
                            sBodyColumns1 += " ,theader.IsIGST";
                            // The bill of entry number follows the same pattern as the invoice
                            // number. It is valid only when non-empty, and it is empty and invalid
                            // when no column is mapped.
                            if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryNo" && (x.sColumn != null && x.sColumn.Trim() != "")).Count() > 0)
                            {
                                var sBillofEntryNoMappingFld = lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryNo" && (x.sColumn != null && x.sColumn.Trim() != "")).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBillofEntryNoMappingFld))
                                {
                                    sBodyColumns += " ,ISNULL(theader." + sBillofEntryNoMappingFld + ", '') BillofEntryNo, CASE WHEN(ISNULL(theader." + sBillofEntryNoMappingFld + ", '') <> '') THEN 1 ELSE 0 END as ValidBillofEntryNo ";
                                    sBodyColumns1 += " ,theader." + sBillofEntryNoMappingFld;
                                }
                                else
                                {
                                    sBodyColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                                }
                            }
                            else
                            {
                                sBodyColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                            }

                            if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryDate" && (x.sColumn != null && x.sColumn.Trim() != "")).Count() > 0)
                            {
                                var sBillofEntryDateMappingFld = lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryDate" && (x.sColumn != null && x.sColumn.Trim() != "")).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBillofEntryDateMappingFld))
                                {
                                    // Uses the same integer-to-date conversion and style 105
                                    // (dd-mm-yyyy) as the invoice date.
                                    sBodyColumns += " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader." + sBillofEntryDateMappingFld + "), 105)) BillofEntryDate";
                                    sBodyColumns1 += " ,theader." + sBillofEntryDateMappingFld;
                                }
                                else
                                {
                                    sBodyColumns += " ,'' BillofEntryDate";
                                }
                            }
                            else
                            {
                                sBodyColumns += " ,'' BillofEntryDate";
                            }

                            // The bill of entry value is valid only when it is above zero. With no
                            // mapped column, it becomes 0.00 with ValidBillofEntryVal set to 0.
                            if (lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryValue" && (x.sColumn != null && x.sColumn.Trim() != "")).Count() > 0)
                            {
                                var sBillofEntryValueMappingFld = lstGSTFieldsMapping.Where(x => x.sParameterName == "BillofEntryValue" && (x.sColumn != null && x.sColumn.Trim() != "")).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sBillofEntryValueMappingFld))
                                {
                                    sBodyColumns += " ,CAST(ISNULL(theader." + sBillofEntryValueMappingFld + ", 0) as decimal(20,2)) BillofEntryVal,CASE WHEN(ISNULL(theader." + sBillofEntryValueMappingFld + ", 0) > 0) THEN 1 ELSE 0 END as ValidBillofEntryVal ";
                                    sBodyColumns1 += " ,theader." + sBillofEntryValueMappingFld;
                                }
                                else
                                {
                                    sBodyColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                                }
                            }
                            else
                            {
                                sBodyColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                            }
                        }
                    }
                    else if (sVoucherType == "Reverse Charge (UR Dealer)")
                    {
                        sBodyColumns += " ,ISNULL(theader.BillNo, '') BillNo,CASE WHEN(ISNULL(theader.BillNo, '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                        sBodyColumns1 += " ,theader.BillNo";
                        sBodyColumns += " , (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 103)) BillDate";
                        sBodyColumns1 += " ,theader.BillDate";
                    }

                    // Regroups the mappings by parameter name alone, keeping the first return and
                    // section names and joining every column with commas.
                    lstGSTFieldsMapping = lstGSTFieldsMapping.GroupBy(x => x.sParameterName).Select(x => new GSTFieldsMapping { sRetrunName = x.Select(y => y.sRetrunName).FirstOrDefault(), sSectionName = x.Select(y => y.sSectionName).FirstOrDefault(), sParameterName = x.Key, sColumn = x.Select(x1 => x1.sColumn != null ? x1.sColumn : "").Aggregate((i1, j1) => i1 + "," + j1.ToString()) }).ToList();
                    List<string> lstNillCheckCols = new List<string> { "crt", "camt", "srt", "samt", "irt", "iamt", "csrt", "csamt", "txval", "roundoff", "OtherCharges", "Discount", "CesNonAdVal", "StateCes", "StateCesNonAdvlAmt" };
                    // Keeps only amount parameters such as rates, tax amounts, taxable value,
                    // charges, discount and cess. If none of these is mapped, the whole method
                    // returns null below, even when earlier sections already produced rows.
                    lstGSTFieldsMapping = lstGSTFieldsMapping.Where(x => lstNillCheckCols.Contains(x.sParameterName)).ToList();
                    if (!(lstGSTFieldsMapping.Count > 0))
                    {
                        return null;
                    }
                    // Only Inward B2B sections are fetched in this switch. Every other return name
                    // and section name passes through without a query.
                    switch (sReturnName)
                    {
                        case "Inward":
                            {

                                switch (sVoucherType)
                                {
                                    case "B2B":
                                        {
                                            DataTable dt = new DataTable();
                                            // The filter argument is the per-section filter
                                            // followed by the caller's filter.
                                            // sBusinessTypesForQry carries the business type and
                                            // voucher-number limits built above.
                                            dt = objBLG2.GetG2InvoicesforInwardSupplies(iCompanyId, false, true, bIsSLEnabled, objPref, iVoucherType, sVoucherType, lstGSTFieldsMapping,
                                               sSEDates, sCustFilterQry + sFinFilterQry, sBusinessTypesForQry, iBusinessType, sVoucherNoForBKData, sBodyColumns, sBodyColumns1,
                                               ref strError, iTypeofPurchase, bValidateGSTIN, bRecoClosedCompany);
                                            if (dt != null)
                                            {
                                                if (dt.Rows.Count > 0)
                                                {
                                                    // The first non-empty result's schema is cloned into
                                                    // the accumulator. Merge with preserveChanges true
                                                    // and MissingSchemaAction.Ignore then drops any
                                                    // column the first result did not have, so every B2B
                                                    // fetch needs compatible columns. AcceptChanges
                                                    // marks the merged rows as unchanged.
                                                    if (!(dtB2BRDataBKDt.Columns.Count > 0))
                                                    {
                                                        dtB2BRDataBKDt = dt.Clone();
                                                    }
                                                    dtB2BRDataBKDt.Merge(dt, true, MissingSchemaAction.Ignore);
                                                    dtB2BRDataBKDt.AcceptChanges();
                                                }
                                            }
                                        }
                                        break;

                                }
                            }
                            break;

                    }

                    // Credit and debit note sections are fetched here for any return name,
                    // separately from the Inward switch.
                    if (sVoucherType == "CN-Purchase" || sVoucherType == "DN-Purchase")
                    {
                        // This block is skipped when a BillNo piece was already added. The check
                        // looks for "BillNo,", which every BillNo fragment contains
                        // ("BillNo,CASE", "BillNo,0" or "BillNo,1"). The header BillNo and
                        // BillDate fields are used only when the voucher has them, and ValidBillNo
                        // is 1 in both cases, so notes never fail for an empty bill number.
                        if (string.IsNullOrWhiteSpace(sBodyColumns) || !sBodyColumns.Contains("BillNo,"))
                        {
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BillNo", 1, ref strError))
                            {
                                sBodyColumns += " ,ISNULL(theader.BillNo, '') BillNo,1 ValidBillNo";
                                sBodyColumns1 += " ,theader.BillNo";
                            }
                            else
                            {
                                sBodyColumns += " ,'' BillNo,1 ValidBillNo";
                            }
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BillDate", 1, ref strError))
                            {
                                // Note bill dates use CONVERT style 105 (dd-mm-yyyy), the same as
                                // Inward invoice dates.
                                sBodyColumns += " ,(CONVERT(VARCHAR(10), dbo.fGST_IntToDate(theader.BillDate), 105)) BillDate";
                                sBodyColumns1 += " ,theader.BillDate";
                            }
                            else
                            {
                                sBodyColumns += " ,'' BillDate";
                            }
                        }
                        // The note fetch also receives iEnableCrDrBodyFldsQuery, which the B2B
                        // fetch does not get. No sDNAVoucherNos limit was added for these
                        // sections.
                        var dtVoucherCDNR = objBLG2.GetG2CDNRInvoicesforInwardSupplies(iCompanyId, true, bIsSLEnabled, objPref, iVoucherType, sVoucherType, lstGSTFieldsMapping,
                           sSEDates, sCustFilterQry + sFinFilterQry, sBusinessTypesForQry, iBusinessType, sVoucherNoForBKData, sBodyColumns, sBodyColumns1, iEnableCrDrBodyFldsQuery,
                            ref strError, iTypeofPurchase, bValidateGSTIN, bRecoClosedCompany);
                        if (dtVoucherCDNR != null)
                        {
                            if (dtVoucherCDNR.Rows.Count > 0)
                            {
                                // Rows are accumulated in the same way as the B2B rows: the first
                                // schema is cloned, later rows are merged and columns that are not
                                // in that schema are dropped.
                                if (!(dtCDNRInwardSlupplies.Columns.Count > 0))
                                {
                                    dtCDNRInwardSlupplies = dtVoucherCDNR.Clone();
                                }
                                dtCDNRInwardSlupplies.Merge(dtVoucherCDNR, true, MissingSchemaAction.Ignore);
                                dtCDNRInwardSlupplies.AcceptChanges();
                            }
                        }
                    }
                    #endregion
                    #endregion
                }
                #endregion

                // Second pass, over the voucher types left after the first pass's filters. It
                // looks for invoices whose business type disagrees with the GST preferences.
                if (lstSectionsData.Count > 0)
                {
                    lstSectionsMergedData = lstSectionsData;
                    // The Where condition holds for every section, so the result is simply the
                    // distinct voucher type ids in the order they first appear.
                    List<int> lstMergedivchs = lstSectionsMergedData.Where(p => lstSectionsMergedData.Select(x => x.iVoucherType).Distinct().ToList().Contains(p.iVoucherType)).Select(x => x.iVoucherType).Distinct().ToList();
                    for (int i = 0; i < lstMergedivchs.Count(); i++)
                    {
                        #region process

                        sVoucherNoForBKData = string.Empty; sBusinessTypesForQry = string.Empty; sBodyColumns = string.Empty; sBodyColumns1 = string.Empty;
                        sCustFilterQry = string.Empty;
                        iVoucherType = lstMergedivchs[i];
                        // Only voucher types shared by two or more sections are checked. A voucher
                        // type with a single section has no business types to choose between.
                        if (lstSectionsMergedData.Where(p => p.iVoucherType == iVoucherType).Count() > 1)
                        {
                            string sBusinessType = string.Empty;
                            List<VoucherMapping> lstVoucherSections = lstSectionsMergedData.Where(p => p.iVoucherType == iVoucherType).ToList();
                            if (lstVoucherSections.Count > 0)
                            {
                                foreach (VoucherMapping item in lstVoucherSections)
                                {
                                    // Builds a comma-separated list of business type ids, one for
                                    // each section of this voucher type. For example, B2B and IMP
                                    // sections give "b2bId,impId". Section names outside the four
                                    // business types add nothing.
                                    int iBType = -1;
                                    if (item.sSectionName == "B2B")
                                    {
                                        iBType = (int)BusinessType.B2B;
                                    }
                                    else if (item.sSectionName == "B2C")
                                    {
                                        iBType = (int)BusinessType.B2C;
                                    }
                                    else if (item.sSectionName == "EXP")
                                    {
                                        iBType = (int)BusinessType.EXP;
                                    }
                                    else if (item.sSectionName == "IMP")
                                    {
                                        iBType = (int)BusinessType.IMP;
                                    }

                                    if (iBType > -1)
                                    {
                                        if (string.IsNullOrEmpty(sBusinessType))
                                        {
                                            sBusinessType = Convert.ToString(iBType) ?? "";
                                        }
                                        else
                                        {
                                            sBusinessType = sBusinessType + "," + Convert.ToString(iBType);
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(sBusinessType))
                            {
                                // This overload reads the source of the business type from the
                                // preferences. A header source (0) falls back to the account (1)
                                // when the voucher has no BusinessTypes header field.
                                int iBTFrom = objBLPreferences.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref strError);
                                if (iBTFrom == 0)
                                {
                                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref strError))
                                    {
                                        iBTFrom = 1;
                                    }
                                }
                                // The invalid-invoice query gets the voucher type, the date range,
                                // the source of the business type and the list of allowed ids, and
                                // its rows are merged into dtInvalidBusinessTypeInvoices.
                                DataTable dt = objBLG1.GetInvalidBusinessTypeInvoices(iCompanyId, iVoucherType,
                                  sSEDates, iBTFrom, 0, sBusinessType, 0, ref strError, bIsSLEnabled);

                                if (dt != null)
                                {
                                    if (dt.Rows.Count > 0)
                                    {
                                        if (!(dtInvalidBusinessTypeInvoices.Columns.Count > 0))
                                        {
                                            dtInvalidBusinessTypeInvoices = dt.Clone();
                                        }
                                        dtInvalidBusinessTypeInvoices.Merge(dt, true, MissingSchemaAction.Ignore);
                                        dtInvalidBusinessTypeInvoices.AcceptChanges();
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                }

                // Ends with null when none of the row tables received data. Rows in
                // dtInvalidBusinessTypeInvoices do not count here, so invalid business type
                // findings alone still end with null.
                if (dtB2BRDataBKDt.Rows.Count <= 0 && dtB2BRNAData.Rows.Count <= 0 && dtImportinWardRData.Rows.Count <= 0 && dtImportinWardRABKDt.Rows.Count <= 0 && dtCDNRInwardSlupplies.Rows.Count <= 0 && dtCDNRInwardReSlupliesBKDt.Rows.Count <= 0 && dtImportinWardNA.Rows.Count <= 0 && !(dtNillRnil.Rows.Count > 0))
                {
                    return null;
                }

                #region Processall
                // The typed lists for each section kind, filled from the DataTables by
                // ConvertToList.
                List<VoucherDocs> lstVouchs = new List<VoucherDocs>();
                List<B2BIMPRCMInvoices> lstB2BJsLine = new List<B2BIMPRCMInvoices>();
                List<ATADJAT3BInvoices> lstAPJsLine = new List<ATADJAT3BInvoices>();
                List<ATADJAT3BInvoices> lstAPADJJsLine = new List<ATADJAT3BInvoices>();
                List<CDNRCDNURInvoices> lstCNJsLine = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCNURJsLine = new List<CDNRCDNURInvoices>();
                List<B2BIMPRCMInvoices> lstB2BRJs = new List<B2BIMPRCMInvoices>();
                List<SelfInvoices> lstSelfInvoices = new List<SelfInvoices>();
                List<B2BIMPRCMInvoices> lstISDJs = new List<B2BIMPRCMInvoices>();
                List<ATADJAT3BInvoices> lstNillRnilJs = new List<ATADJAT3BInvoices>();
                // lstErrors holds per-voucher or combined messages, lstErrorsVendor holds
                // per-account messages that are de-duplicated later,
                // lstValidateProdsForCheckingHSNNo feeds the bulk HSN check, and lstErrorsFinal
                // receives everything in its final order.
                List<string> lstErrors = new List<string>();
                List<string> lstErrorsFinal = new List<string>();
                List<ValidateProduct> lstValidateProdsForCheckingHSNNo = new List<ValidateProduct>();
                List<string> lstErrorsVendor = new List<string>();
                List<InvalidBusinessTypeInvoices> lstInvalidBusinessTypeInvoices = new List<InvalidBusinessTypeInvoices>();

                if (dtInvalidBusinessTypeInvoices.Rows.Count > 0)
                {
                    // Turns each invalid business type row into an object. Distinct then removes
                    // repeated objects by the type's own equality.
                    lstInvalidBusinessTypeInvoices = ConvertToList<InvalidBusinessTypeInvoices>(dtInvalidBusinessTypeInvoices);
                    if (lstInvalidBusinessTypeInvoices.Count > 0)
                    {
                        List<string> lstAccs = new List<string>();
                        lstInvalidBusinessTypeInvoices = lstInvalidBusinessTypeInvoices.Distinct().ToList();
                        if (lstInvalidBusinessTypeInvoices.Count > 0)
                        {
                            string strBTvalidations = string.Empty;

                            foreach (InvalidBusinessTypeInvoices item in lstInvalidBusinessTypeInvoices)
                            {
                                // Voucher log entries give one message per voucher. Other log
                                // types are account-level, and lstAccs makes each account name
                                // appear only once however many invoices it has. A ledger code,
                                // when present, is added in brackets after the name.
                                if (item.LogType == (int)PreferencesLogTypes.Voucher)
                                {
                                    strBTvalidations += "[VoucherType : " + item.VName + " and VoucherNo : " + item.InvNo + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(item.CustomerVendor))
                                    {
                                        if (!lstAccs.Any(x => x == item.CustomerVendor))
                                        {
                                            lstAccs.Add(item.CustomerVendor);
                                            var sLedgerCode = string.Empty;
                                            if (!string.IsNullOrEmpty(item.CustomerVendorCode))
                                            {
                                                sLedgerCode = " (" + item.CustomerVendorCode + ")";
                                            }
                                            strBTvalidations += "[Account Name : " + item.CustomerVendor + sLedgerCode + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                        }
                                    }

                                }
                            }

                            if (!string.IsNullOrEmpty(strBTvalidations))
                            {
                                // All business type messages are added as one combined entry, so
                                // they stay together in the final text.
                                lstErrors.Add(strBTvalidations);
                            }
                        }
                    }
                }

                // This flag is true and never changes, so the HSN checks below run for every line
                // whether or not an HSN is filled in. GSTRValidateProduct also receives true.
                bool bTDSvalidations = true;
                #region B2BRJs
                if (dtB2BRDataBKDt != null)
                {
                    if (dtB2BRDataBKDt.Rows.Count > 0)
                    {
                        // Every B2B row goes into the HSN check list, including rows that the TDS
                        // and TCS filter below leaves out of validation.
                        lstB2BRJs = ConvertToList<B2BIMPRCMInvoices>(dtB2BRDataBKDt);
                        List<B2BIMPRCMInvoices> lstDataB2b = new List<B2BIMPRCMInvoices>();
                        lstValidateProdsForCheckingHSNNo = lstValidateProdsForCheckingHSNNo.Concat(lstB2BRJs.Select(x => new ValidateProduct { HSNSAC = x.HSN, TypeofTaxpayers = x.TypeofTaxpayers, BusinessType = x.BusinessType, iVoucherType = x.iVoucherType, sInvoiceNo = x.InvNo, sCustomerVendor = x.CustomerVendor, TransDate = x.InvDate.ToString(), sCustomerVendorCode = x.CustomerVendorCode, ProdCategory = x.ProdCategory, ProdType = x.ProdType, iIndex = 0 }).ToList()).ToList();
                        // Only rows with TDSApplicable equal to 1 and TCSApplicable not equal to 1
                        // are validated and published. The other B2B rows only feed the HSN check.
                        lstDataB2b = lstB2BRJs.Where(x => x.TDSApplicable == 1 && x.TCSApplicable != 1).ToList();

                        if (lstDataB2b.Count > 0)
                        {
                            string scheckVouchNo = string.Empty; string scheckVouchType = string.Empty;
                            // Rows are walked in order, and a voucher (keyed by InvNo and VName)
                            // is checked when the key differs from the previous row's. The rows of
                            // one voucher are meant to be next to each other; if the same
                            // voucher's rows show up again later, it is checked again and its
                            // messages are added again.
                            for (int i = 0; i < lstDataB2b.Count; i++)
                            {
                                string sVouchNo = lstDataB2b[i].InvNo;
                                string sVouchType = lstDataB2b[i].VName;
                                if (scheckVouchNo != sVouchNo || scheckVouchType != sVouchType)
                                {
                                    string serrorFinal = string.Empty;
                                    bool bCanAddGST2 = true;
                                    // A failed voucher-number check still lets the line checks
                                    // run, so every problem with the voucher ends up in one text.
                                    if (!objBE.IsValidVoucherNo(sVouchNo))
                                    {
                                        bCanAddGST2 = false;
                                        serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    var lstOneinvvalues = lstDataB2b.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                    // This is the invoice value summed over every line of the
                                    // voucher. For example, lines of 100 and -100 sum to 0, which
                                    // later fails the invoice value check for taxable categories.
                                    double dcheckFinalInvoices = lstDataB2b.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).Sum(x => x.InvValue);
                                    for (int j = 0; j < lstOneinvvalues.Count; j++)
                                    {
                                        // Voucher-level check: any CGST total together with any
                                        // IGST total fails at once and stops the line loop,
                                        // because the totals cannot change from line to line.
                                        if (lstOneinvvalues.Sum(x => x.CGST) > 0 && lstOneinvvalues.Sum(x => x.IGST) > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            break;
                                        }

                                        // Non-GST lines skip the vendor type, GSTIN and taxpayer
                                        // type checks.
                                        if (lstOneinvvalues[j].ProdCategory != "Non-GST")
                                        {
                                            if (lstOneinvvalues[j].ValidCustomerType == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Vendor Type is not valid." + Environment.NewLine;
                                            }

                                            // UIN taxpayers and Reverse Charge lines skip every
                                            // GSTIN check.
                                            if (lstOneinvvalues[j].TypeofTaxpayers != (int)TaxPayers.UINTypeId)
                                            {
                                                if (lstOneinvvalues[j].ProdCategory != "Reverse Charge")
                                                {
                                                    // A missing GSTIN goes into the voucher's text only
                                                    // for B2B sections that validate GSTIN on the
                                                    // voucher; otherwise it becomes an account message.
                                                    // For other business types, the account message says
                                                    // "can not be empty" for Individual and Other
                                                    // taxpayers and "must be empty" for all the rest.
                                                    if (lstOneinvvalues[j].ValidGSTIN == 0 && (lstOneinvvalues[j].ProdCategory != "Non-GST"))
                                                    {
                                                        bCanAddGST2 = false;
                                                        var sLedgerCode = string.Empty;
                                                        if (!string.IsNullOrEmpty(lstOneinvvalues[j].CustomerVendorCode))
                                                        {
                                                            sLedgerCode = " (" + lstOneinvvalues[j].CustomerVendorCode + ")";
                                                        }
                                                        if (lstOneinvvalues[j].BusinessType == "B2B")
                                                        {
                                                            if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                                            {
                                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                            }
                                                            else
                                                            {
                                                                lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if ((lstOneinvvalues[j].TypeofTaxpayers == (int)TaxPayers.Individual) || (lstOneinvvalues[j].TypeofTaxpayers == (int)TaxPayers.OtherTaxPayer))
                                                            {
                                                                lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                            }
                                                            else
                                                            {
                                                                lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN must be empty." + Environment.NewLine);
                                                            }
                                                        }
                                                    }
                                                    // A GSTIN that the query marked as valid is checked
                                                    // again with IsValidGSTIN, for B2B only. On failure,
                                                    // the voucher text says "can not be empty" when
                                                    // ValidateGSTIN is 1; otherwise an account message
                                                    // says "is not valid".
                                                    if ((lstOneinvvalues[j].ValidGSTIN == 1) && (lstOneinvvalues[j].BusinessType == "B2B"))
                                                    {
                                                        if ((lstOneinvvalues[j].ProdCategory != "Non-GST"))
                                                        {
                                                            if (!objBE.IsValidGSTIN(lstOneinvvalues[j].GSTIN))
                                                            {
                                                                bCanAddGST2 = false;
                                                                var sLedgerCode = string.Empty;
                                                                if (!string.IsNullOrEmpty(lstOneinvvalues[j].CustomerVendorCode))
                                                                {
                                                                    sLedgerCode = " (" + lstOneinvvalues[j].CustomerVendorCode + ")";
                                                                }
                                                                if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                                                {
                                                                    serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                                }
                                                                else
                                                                {
                                                                    lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN is not valid." + Environment.NewLine);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (lstOneinvvalues[j].ValidTypeofTaxpayers == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                            }
                                        }

                                        // The invoice value must be positive, except for Exempted,
                                        // Non-GST and Nil lines.
                                        if ((lstOneinvvalues[j].ProdCategory != "Exempted") && (lstOneinvvalues[j].ProdCategory != "Non-GST") && (lstOneinvvalues[j].ProdCategory != "Nil"))
                                        {
                                            if (dcheckFinalInvoices <= 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                        }

                                        // The account's state is required unless the section
                                        // validates GSTIN, the business type is IMP or the
                                        // taxpayer is a TDS deductor.
                                        if ((lstOneinvvalues[j].ValidateGSTIN == 0) && (lstOneinvvalues[j].iState <= 0) && (lstOneinvvalues[j].BusinessType != "IMP") && (lstOneinvvalues[j].TypeofTaxpayers != (int)TaxPayers.TDSDeductor))
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] State/StateName is not selected in Accounts master." + Environment.NewLine;
                                        }
                                        // The wording depends on which field was checked: the
                                        // GSTIN state when ValidateGSTIN is 1, the place of supply
                                        // otherwise.
                                        if (lstOneinvvalues[j].ValidPlaceofSupply == 0)
                                        {
                                            bCanAddGST2 = false;
                                            if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                            {
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN State is not selected." + Environment.NewLine;
                                            }
                                            else
                                            {
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Place of Supply is not selected." + Environment.NewLine;
                                            }
                                        }
                                        if (lstOneinvvalues[j].ValidRate == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }
                                        // Per-line version of the voucher-level CGST/IGST check.
                                        // SGST also counts here, so a line with SGST and IGST
                                        // fails even when its CGST is zero.
                                        if (lstOneinvvalues[j].CGST + lstOneinvvalues[j].SGST > 0 && lstOneinvvalues[j].IGST > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }

                                        // Product category validity only matters for taxable
                                        // categories. Exempted, Non-GST and Nil lines skip it.
                                        if ((lstOneinvvalues[j].ProdCategory != "Exempted") && (lstOneinvvalues[j].ProdCategory != "Non-GST") && (lstOneinvvalues[j].ProdCategory != "Nil"))
                                        {
                                            if (lstOneinvvalues[j].ValidProduct == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + " (b2b)] Product Category is not valid." + Environment.NewLine;
                                            }
                                        }

                                        // Only B2B and IMP lines need a bill number. Because of
                                        // how ValidBillNo is built above, this fails only when an
                                        // invoice-number mapping exists and its value is empty, or
                                        // when mappings exist without one.
                                        if ((lstOneinvvalues[j].BusinessType == "B2B" || lstOneinvvalues[j].BusinessType == "IMP") && lstOneinvvalues[j].ValidBillNo == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Bill No can not be empty." + Environment.NewLine;
                                        }

                                        // Non-IMP sections set ValidIsIGST to 1, so in practice
                                        // only import vouchers without the IsIGST flag fail here.
                                        if (lstOneinvvalues[j].ValidIsIGST == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Is IGST must be Yes." + Environment.NewLine;
                                        }

                                        //checkings for hsnno
                                        if ((bTDSvalidations) || (!string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN.Trim())))
                                        {

                                            // The HSN passes only if it is non-blank, has no
                                            // special character according to
                                            // GetSpecialCharIndexforHSNSAC, is all digits and is 2
                                            // to 8 characters long. After that, services (ProdType
                                            // Y or Service) need a 99 prefix and goods must not
                                            // have one. For example, 998314 as a service passes,
                                            // 9983 as goods fails and 84.71 fails. No message is
                                            // added, so a voucher failing only this adds an empty
                                            // entry to lstErrors.
                                            if ((!string.IsNullOrEmpty(lstOneinvvalues[j].HSN) && !string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN) && objBLGen.GetSpecialCharIndexforHSNSAC(lstOneinvvalues[j].HSN) <= -1 && lstOneinvvalues[j].HSN.All(char.IsDigit) && lstOneinvvalues[j].HSN.Length <= 8) == false || lstOneinvvalues[j].HSN.Length < 2)
                                            {
                                                bCanAddGST2 = false;

                                            }
                                            else
                                            {
                                                if (lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service")
                                                {
                                                    if (!lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bCanAddGST2 = false;
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                    {
                                                        bCanAddGST2 = false;
                                                    }
                                                }
                                            }
                                        }

                                        // Goods lines must have FUnits filled in. Service lines
                                        // may leave it blank.
                                        if (!(lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service"))
                                        {
                                            if (string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                            {
                                                bCanAddGST2 = false;
                                            }
                                        }

                                        // Whenever FUnits is filled in, Units must be filled in as
                                        // well, for goods and services alike.
                                        if (string.IsNullOrEmpty(lstOneinvvalues[j].Units.Trim()) && !string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                        {
                                            bCanAddGST2 = false;
                                        }


                                        //check if acc is bank
                                        if (lstOneinvvalues[j].AccountType == 2)
                                        {
                                            // Lines with account type 2 pass only as Service
                                            // products of category Normal with purchase type
                                            // Taxable Supply(T4). Any other combination fails with
                                            // the bank account message.
                                            if (!((lstOneinvvalues[j].ProdType == "Service") && (lstOneinvvalues[j].ProdCategory == "Normal")) || lstOneinvvalues[j].TypeofPurchase != "Taxable Supply(T4)")
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] ProductType or ProductCategory or TypeofPurchase value is not valid for Bank Account Type." + Environment.NewLine;
                                            }

                                        }

                                        // The first failing line ends the line loop, so later
                                        // lines of the voucher add no further messages.
                                        if (!bCanAddGST2)
                                        {
                                            break;
                                        }
                                    }

                                    // Every line of the voucher, not just the failing one, gets
                                    // iStatus 0, and the combined text goes to lstErrors as one
                                    // entry.
                                    if (!bCanAddGST2)
                                    {
                                        lstErrors.Add(serrorFinal);
                                        List<B2BIMPRCMInvoices> lstinvoices = lstDataB2b.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                        foreach (B2BIMPRCMInvoices invs in lstinvoices)
                                        {
                                            invs.iStatus = 0;
                                        }
                                    }

                                    // Remembers the key so the following rows of the same voucher
                                    // are not checked again.
                                    scheckVouchNo = sVouchNo;
                                    scheckVouchType = sVouchType;
                                }
                            }

                            if (lstDataB2b.Count > 0)
                            {
                                // Published lines are B2B rows not of the old version, plus every
                                // B2C and reverse charge inward row. iStatus is not used as a
                                // filter, so failed vouchers stay in the list with status 0.
                                lstB2BJsLine = lstDataB2b.Where(x => (x.sVersion !=
                                GSTR1Constants.OldVersion && x.BusinessType == GSTR2.B2BSec) || (x.BusinessType == GSTR2.B2CSec) || (x.BusinessType == GSTR2.RCMInWardSec)).ToList();
                                // Adds one VoucherDocs entry per published line, so a voucher with
                                // several lines appears several times.
                                lstVouchs = lstVouchs.Concat(lstB2BJsLine.Select(x => new VoucherDocs()
                                {
                                    iVoucherType = x.iVoucherType,
                                    iVoucherNo = x.iVch_No,
                                    iVoucherDate = x.VoucherDate,
                                    VName = x.VName,
                                    VoucherNumber = x.InvNo
                                }).ToList()).ToList();
                            }
                        }
                    }
                }
                #endregion

                #region lstSelfInvoices
                // Self invoice rows are converted without any validation.
                if (dtB2BRNAData != null)
                {
                    if (dtB2BRNAData.Rows.Count > 0)
                    {
                        lstSelfInvoices = ConvertToList<SelfInvoices>(dtB2BRNAData);
                    }
                }
                #endregion

                #region lstISDs
                // Rows from dtImportinWardNA become B2B-shaped objects without any validation.
                if (dtImportinWardNA != null)
                {
                    if (dtImportinWardNA.Rows.Count > 0)
                    {
                        lstISDJs = ConvertToList<B2BIMPRCMInvoices>(dtImportinWardNA);
                    }
                }
                #endregion

                #region lstNillRnil
                if (dtNillRnil != null)
                {
                    if (dtNillRnil.Rows.Count > 0)
                    {
                        lstNillRnilJs = ConvertToList<ATADJAT3BInvoices>(dtNillRnil);
                    }
                }
                #endregion

                #region lstApTransactions
                // Transaction rows are keyed by VoucherNo and VName instead of InvNo, and are
                // validated voucher by voucher in the same order-based way as B2B.
                if (dtImportinWardRData != null)
                {
                    if (dtImportinWardRData.Rows.Count > 0)
                    {
                        List<ATADJAT3BInvoices> lstAPRJs = ConvertToList<ATADJAT3BInvoices>(dtImportinWardRData);
                        if (lstAPRJs.Count > 0)
                        {
                            string scheckVouchNo = string.Empty; string scheckVouchType = string.Empty;
                            for (int i = 0; i < lstAPRJs.Count; i++)
                            {
                                string sVouchNo = lstAPRJs[i].VoucherNo;
                                string sVouchType = lstAPRJs[i].VName;
                                if (scheckVouchNo != sVouchNo || scheckVouchType != sVouchType)
                                {
                                    string serrorFinal = string.Empty;
                                    bool bCanAddGST2 = true;
                                    if (!objBE.IsValidVoucherNo(sVouchNo))
                                    {
                                        bCanAddGST2 = false;
                                        serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    var lstOneinvvalues = lstAPRJs.Where(x => x.VoucherNo == sVouchNo && x.VName == sVouchType).ToList();
                                    for (int j = 0; j < lstOneinvvalues.Count; j++)
                                    {
                                        // The same voucher-level check as for B2B, but summed over
                                        // CGSTAmount and IGSTAmount.
                                        if (lstOneinvvalues.Sum(x => x.CGSTAmount) > 0 && lstOneinvvalues.Sum(x => x.IGSTAmount) > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            break;
                                        }
                                        if (lstOneinvvalues[j].ProdCategory != "Non-GST")
                                        {
                                            if (lstOneinvvalues[j].ValidCustomerType == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Customer Type is not valid." + Environment.NewLine;
                                            }
                                        }
                                        if (lstOneinvvalues[j].ValidPlaceofSupply == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Place of Supply is not selected." + Environment.NewLine;
                                        }
                                        if (lstOneinvvalues[j].ValidRate == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }
                                        // Here the rates are compared, not the amounts. For
                                        // example, CGST 9, SGST 9 and IGST 18 on one line fails.
                                        if (lstOneinvvalues[j].CGSTRate + lstOneinvvalues[j].SGSTRate > 0 && lstOneinvvalues[j].IGSTRate > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }
                                        // Every line must name a product; a blank or
                                        // whitespace-only name fails.
                                        if (string.IsNullOrWhiteSpace(lstOneinvvalues[j].Product))
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Product('Item' in body) is not selected." + Environment.NewLine;
                                        }
                                        // Every line here must have the Reverse Charge category.
                                        // Any other category, Non-GST included, fails the voucher.
                                        if (lstOneinvvalues[j].ProdCategory != "Reverse Charge")
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Product Category is not valid." + Environment.NewLine;
                                        }

                                        if (!bCanAddGST2)
                                        {
                                            break;
                                        }
                                    }
                                    if (!bCanAddGST2)
                                    {
                                        lstErrors.Add(serrorFinal);
                                        List<ATADJAT3BInvoices> lstinvoices = lstAPRJs.Where(x => x.VoucherNo == sVouchNo && x.VName == sVouchType).ToList();
                                        foreach (ATADJAT3BInvoices invs in lstinvoices)
                                        {
                                            invs.iStatus = 0;
                                        }
                                    }

                                    scheckVouchNo = sVouchNo;
                                    scheckVouchType = sVouchType;
                                }
                            }
                            if (lstAPRJs.Count > 0)
                            {
                                // Only rows not of the old version are published. Failed vouchers
                                // stay in the list with iStatus 0.
                                lstAPJsLine = lstAPRJs.Where(x => (x.sVersion != GSTR1Constants.OldVersion)).ToList();
                            }
                        }
                    }
                }
                #endregion

                #region lstApAdjustments
                // Adjustment rows follow the transaction rules above, with one stricter rule on
                // the product.
                if (dtImportinWardRABKDt != null)
                {
                    if (dtImportinWardRABKDt.Rows.Count > 0)
                    {
                        List<ATADJAT3BInvoices> lstAPADJRJs = ConvertToList<ATADJAT3BInvoices>(dtImportinWardRABKDt);

                        if (lstAPADJRJs.Count > 0)
                        {
                            string scheckVouchNo = string.Empty; string scheckVouchType = string.Empty;
                            for (int i = 0; i < lstAPADJRJs.Count; i++)
                            {
                                string sVouchNo = lstAPADJRJs[i].VoucherNo;
                                string sVouchType = lstAPADJRJs[i].VName;
                                if (scheckVouchNo != sVouchNo || scheckVouchType != sVouchType)
                                {
                                    string serrorFinal = string.Empty;
                                    bool bCanAddGST2 = true;
                                    if (!objBE.IsValidVoucherNo(sVouchNo))
                                    {
                                        bCanAddGST2 = false;
                                        serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    var lstOneinvvalues = lstAPADJRJs.Where(x => x.VoucherNo == sVouchNo && x.VName == sVouchType).ToList();
                                    for (int j = 0; j < lstOneinvvalues.Count; j++)
                                    {
                                        if (lstOneinvvalues.Sum(x => x.CGSTAmount) > 0 && lstOneinvvalues.Sum(x => x.IGSTAmount) > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            break;
                                        }
                                        if (lstOneinvvalues[j].ProdCategory != "Non-GST")
                                        {
                                            if (lstOneinvvalues[j].ValidCustomerType == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Customer Type is not valid." + Environment.NewLine;
                                            }
                                        }
                                        if (lstOneinvvalues[j].ValidPlaceofSupply == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Place of Supply is not selected." + Environment.NewLine;
                                        }
                                        if (lstOneinvvalues[j].ValidRate == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }
                                        if (lstOneinvvalues[j].CGSTRate + lstOneinvvalues[j].SGSTRate > 0 && lstOneinvvalues[j].IGSTRate > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }
                                        if (string.IsNullOrWhiteSpace(lstOneinvvalues[j].Product))
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Product('Item' in body) is not selected." + Environment.NewLine;
                                        }
                                        // The product must be both a Service and in the Reverse
                                        // Charge category. Failing either one is reported as an
                                        // invalid product category.
                                        if ((lstOneinvvalues[j].ProdType != "Service" || lstOneinvvalues[j].ProdCategory != "Reverse Charge"))
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Product Category is not valid." + Environment.NewLine;
                                        }

                                        if (!bCanAddGST2)
                                        {
                                            break;
                                        }
                                    }
                                    if (!bCanAddGST2)
                                    {
                                        lstErrors.Add(serrorFinal);
                                        List<ATADJAT3BInvoices> lstinvoices = lstAPADJRJs.Where(x => x.VoucherNo == sVouchNo && x.VName == sVouchType).ToList();
                                        foreach (ATADJAT3BInvoices invs in lstinvoices)
                                        {
                                            invs.iStatus = 0;
                                        }
                                    }

                                    scheckVouchNo = sVouchNo;
                                    scheckVouchType = sVouchType;
                                }
                            }

                            if (lstAPADJRJs.Count > 0)
                            {
                                // Publishes the adjustment rows not of the old version, whatever
                                // their status.
                                lstAPADJJsLine = lstAPADJRJs.Where(x => x.sVersion != GSTR1Constants.OldVersion).ToList();
                            }
                        }
                    }
                }
                #endregion

                #region lstCNs
                if (dtCDNRInwardSlupplies != null)
                {
                    if (dtCDNRInwardSlupplies.Rows.Count > 0)
                    {
                        // Note rows are split by their TDS and TCS flags: TDS without TCS goes to
                        // lstDataCN, TDS with TCS goes to lstCNReForerrors. Rows whose
                        // TDSApplicable is not 1 go to neither list, so they are neither validated
                        // nor published.
                        List<CDNRCDNURInvoices> lstCDNRJs = ConvertToList<CDNRCDNURInvoices>(dtCDNRInwardSlupplies);
                        List<CDNRCDNURInvoices> lstDataCN = lstCDNRJs.Where(x => x.TDSApplicable == 1 && x.TCSApplicable != 1).ToList();
                        List<CDNRCDNURInvoices> lstCNReForerrors = lstCDNRJs.Where(x => x.TDSApplicable == 1 && x.TCSApplicable == 1).ToList();

                        if (lstDataCN.Count > 0)
                        {
                            // Unlike B2B, only note rows not of the old version are sent to the
                            // HSN check.
                            lstValidateProdsForCheckingHSNNo = lstValidateProdsForCheckingHSNNo.Concat(lstDataCN.Where(x => (x.sVersion != GSTR1Constants.OldVersion)).Select(x => new ValidateProduct
                            {
                                HSNSAC = x.HSN,
                                TypeofTaxpayers = x.TypeofTaxpayers,
                                BusinessType = x.BusinessType,
                                iVoucherType = x.iVoucherType,
                                sInvoiceNo = x.InvNo,
                                sCustomerVendor = x.CustomerVendor,
                                TransDate = x.InvDate.ToString(),
                                sCustomerVendorCode = x.CustomerVendorCode,
                                ProdCategory = x.ProdCategory,
                                ProdType = x.ProdType,
                                iIndex = 0
                            }).ToList()).ToList();

                            if (lstDataCN.Count > 0)
                            {
                                string scheckVouchNo = string.Empty; string scheckVouchType = string.Empty;
                                for (int i = 0; i < lstDataCN.Count; i++)
                                {
                                    string sVouchNo = lstDataCN[i].InvNo;
                                    string sVouchType = lstDataCN[i].VName;
                                    if (scheckVouchNo != sVouchNo || scheckVouchType != sVouchType)
                                    {
                                        string serrorFinal = string.Empty;
                                        bool bCanAddGST2 = true;
                                        if (!objBE.IsValidVoucherNo(sVouchNo))
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }
                                        var lstOneinvvalues = lstDataCN.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                        // This is the note value summed over all lines of the
                                        // note, used for the positive-value check below.
                                        double dcheckFinalInvoices = lstDataCN.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).Sum(x => x.InvValue);
                                        for (int j = 0; j < lstOneinvvalues.Count; j++)
                                        {
                                            if (lstOneinvvalues.Sum(x => x.CGST) > 0 && lstOneinvvalues.Sum(x => x.IGST) > 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }
                                            // The GSTIN rules are the same as for B2B invoices,
                                            // but without the vendor type, taxpayer type or state
                                            // checks. For an invalid GSTIN, both values of
                                            // ValidateGSTIN give the same "GSTIN is not valid"
                                            // text in the voucher's message.
                                            if (lstOneinvvalues[j].ProdCategory != "Non-GST")
                                            {
                                                if (lstOneinvvalues[j].TypeofTaxpayers != (int)TaxPayers.UINTypeId)
                                                {
                                                    if (lstOneinvvalues[j].ProdCategory != "Reverse Charge")
                                                    {
                                                        if ((lstOneinvvalues[j].ValidGSTIN == 0) && (lstOneinvvalues[j].ProdCategory != "Non-GST"))
                                                        {
                                                            bCanAddGST2 = false;
                                                            var sLedgerCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstOneinvvalues[j].CustomerVendorCode))
                                                            {
                                                                sLedgerCode = " (" + lstOneinvvalues[j].CustomerVendorCode + ")";
                                                            }
                                                            if (lstOneinvvalues[j].BusinessType == "B2B")
                                                            {
                                                                if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                                                {
                                                                    serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN can not be empty." + Environment.NewLine;
                                                                }
                                                                else
                                                                {
                                                                    lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if ((lstOneinvvalues[j].TypeofTaxpayers == (int)TaxPayers.Individual) || (lstOneinvvalues[j].TypeofTaxpayers == (int)TaxPayers.OtherTaxPayer))
                                                                {
                                                                    lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                                }
                                                                else
                                                                {
                                                                    lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN must be empty." + Environment.NewLine);
                                                                }
                                                            }
                                                        }
                                                        if ((lstOneinvvalues[j].ValidGSTIN == 1) && (lstOneinvvalues[j].BusinessType == "B2B"))
                                                        {
                                                            if ((lstOneinvvalues[j].ProdCategory != "Non-GST"))
                                                            {
                                                                if (!objBE.IsValidGSTIN(lstOneinvvalues[j].GSTIN))
                                                                {
                                                                    bCanAddGST2 = false;
                                                                    if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                                                    {
                                                                        serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN is not valid." + Environment.NewLine;
                                                                    }
                                                                    else
                                                                    {
                                                                        serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN is not valid." + Environment.NewLine;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // Place of supply is checked for every note except IMP
                                            // ones.
                                            if (lstOneinvvalues[j].ValidPlaceofSupply == 0 && lstOneinvvalues[j].BusinessType != "IMP")
                                            {
                                                bCanAddGST2 = false;
                                                if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                                {
                                                    serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN State is not selected." + Environment.NewLine;
                                                }
                                                else
                                                {
                                                    serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Place of Supply is not selected." + Environment.NewLine;
                                                }
                                            }
                                            if (lstOneinvvalues[j].ValidRate == 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Tax Rate is not valid." + Environment.NewLine;
                                            }
                                            if (lstOneinvvalues[j].CGST + lstOneinvvalues[j].SGST > 0 && lstOneinvvalues[j].IGST > 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            }
                                            // Unlike B2B, the positive-value rule applies to every
                                            // product category, Exempted and Nil included.
                                            if (dcheckFinalInvoices <= 0)
                                            {
                                                bCanAddGST2 = false;
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                            // The HSN and unit checks run only when the line has a
                                            // product name.
                                            if (!string.IsNullOrEmpty(lstOneinvvalues[j].Product))
                                            {
                                                //checkings for hsnno
                                                if ((bTDSvalidations) || (!string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN.Trim())))
                                                {

                                                    if ((!string.IsNullOrEmpty(lstOneinvvalues[j].HSN) && !string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN) && objBLGen.GetSpecialCharIndexforHSNSAC(lstOneinvvalues[j].HSN) <= -1 && lstOneinvvalues[j].HSN.All(char.IsDigit) && lstOneinvvalues[j].HSN.Length <= 8) == false || lstOneinvvalues[j].HSN.Length < 2)
                                                    {
                                                        bCanAddGST2 = false;

                                                    }
                                                    else
                                                    {
                                                        if (lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service")
                                                        {
                                                            if (!lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                            {
                                                                bCanAddGST2 = false;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                            {
                                                                bCanAddGST2 = false;
                                                            }
                                                        }
                                                    }
                                                }

                                                if (!(lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service"))
                                                {
                                                    if (string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                                    {
                                                        bCanAddGST2 = false;
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(lstOneinvvalues[j].Units.Trim()) && !string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                                {
                                                    bCanAddGST2 = false;
                                                }
                                            }

                                            // The first failing line ends the checks for this
                                            // note.
                                            if (!bCanAddGST2)
                                            {
                                                break;
                                            }
                                        }
                                        if (!bCanAddGST2)
                                        {
                                            lstErrors.Add(serrorFinal);
                                            List<CDNRCDNURInvoices> lstinvoices = lstDataCN.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                            foreach (CDNRCDNURInvoices invs in lstinvoices)
                                            {
                                                invs.iStatus = 0;
                                            }
                                        }

                                        scheckVouchNo = sVouchNo;
                                        scheckVouchType = sVouchType;
                                    }
                                }
                            }
                            if (lstDataCN.Count > 0)
                            {
                                // Publishes notes not of the old version, keeping failed ones with
                                // status 0.
                                lstCNJsLine = lstDataCN.Where(x => (x.sVersion != GSTR1Constants.OldVersion)).ToList();
                            }
                        }

                        // Notes with both TDS and TCS are validated separately. The GSTIN must be
                        // empty here, and place of supply is not checked.
                        if (lstCNReForerrors.Count > 0)
                        {
                            lstValidateProdsForCheckingHSNNo = lstValidateProdsForCheckingHSNNo.Concat(lstCNReForerrors.Where(x => (x.sVersion != GSTR1Constants.OldVersion)
                                ).Select(x => new ValidateProduct {
                                    HSNSAC = x.HSN, TypeofTaxpayers = x.TypeofTaxpayers, BusinessType = x.BusinessType,
                                    iVoucherType = x.iVoucherType, sInvoiceNo = x.InvNo, sCustomerVendor = x.CustomerVendor, TransDate = x.InvDate.ToString(),
                                    sCustomerVendorCode = x.CustomerVendorCode, ProdCategory = x.ProdCategory,ProdType =x.ProdType, iIndex = 0 }).ToList()).ToList();

                            string scheckVouchNo = string.Empty; string scheckVouchType = string.Empty;
                            for (int i = 0; i < lstCNReForerrors.Count; i++)
                            {
                                string sVouchNo = lstCNReForerrors[i].InvNo;
                                string sVouchType = lstCNReForerrors[i].VName;
                                if (scheckVouchNo != sVouchNo || scheckVouchType != sVouchType)
                                {
                                    string serrorFinal = string.Empty;
                                    bool bCanAddGST2 = true;
                                    if (!objBE.IsValidVoucherNo(sVouchNo))
                                    {
                                        bCanAddGST2 = false;
                                        serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }

                                    var lstOneinvvalues = lstCNReForerrors.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                    double dcheckFinalInvoices = lstCNReForerrors.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).Sum(x => x.InvValue);
                                    for (int j = 0; j < lstOneinvvalues.Count; j++)
                                    {
                                        if (lstOneinvvalues.Sum(x => x.CGST) > 0 && lstOneinvvalues.Sum(x => x.IGST) > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + sVouchType + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            break;
                                        }
                                        // Any non-empty GSTIN fails. The message goes into the
                                        // voucher text when ValidateGSTIN is 1, and into an
                                        // account message otherwise.
                                        if (lstOneinvvalues[j].GSTIN != "")
                                        {
                                            bCanAddGST2 = false;
                                            var sLedgerCode = string.Empty;
                                            if (!string.IsNullOrEmpty(lstOneinvvalues[j].CustomerVendorCode))
                                            {
                                                sLedgerCode = " (" + lstOneinvvalues[j].CustomerVendorCode + ")";
                                            }
                                            if (lstOneinvvalues[j].ValidateGSTIN == 1)
                                            {
                                                serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GSTIN must be empty." + Environment.NewLine;
                                            }
                                            else
                                            {
                                                lstErrorsVendor.Add("[Account Name : " + lstOneinvvalues[j].CustomerVendor + sLedgerCode + "] GSTIN must be empty." + Environment.NewLine);
                                            }
                                        }
                                        if (lstOneinvvalues[j].ValidRate == 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Tax Rate is not valid." + Environment.NewLine;
                                        }
                                        if (lstOneinvvalues[j].CGST + lstOneinvvalues[j].SGST > 0 && lstOneinvvalues[j].IGST > 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }
                                        if (dcheckFinalInvoices <= 0)
                                        {
                                            bCanAddGST2 = false;
                                            serrorFinal += "[VoucherType : " + lstOneinvvalues[j].VName + " and VoucherNo : " + sVouchNo + "] Invoice Value is not valid." + Environment.NewLine;
                                        }
                                        // As for the other notes, the HSN and unit checks need a
                                        // product name on the line.
                                        if (!string.IsNullOrEmpty(lstOneinvvalues[j].Product))
                                        {
                                            //checkings for hsnno
                                            if ((bTDSvalidations) || (!string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN.Trim())))
                                            {

                                                if ((!string.IsNullOrEmpty(lstOneinvvalues[j].HSN) && !string.IsNullOrWhiteSpace(lstOneinvvalues[j].HSN) && objBLGen.GetSpecialCharIndexforHSNSAC(lstOneinvvalues[j].HSN) <= -1 && lstOneinvvalues[j].HSN.All(char.IsDigit) && lstOneinvvalues[j].HSN.Length <= 8) == false || lstOneinvvalues[j].HSN.Length < 2)
                                                {
                                                    bCanAddGST2 = false;

                                                }
                                                else
                                                {
                                                    if (lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service")
                                                    {
                                                        if (!lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                        {
                                                            bCanAddGST2 = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (lstOneinvvalues[j].HSN.Trim().StartsWith("99"))
                                                        {
                                                            bCanAddGST2 = false;
                                                        }
                                                    }
                                                }
                                            }

                                            if (!(lstOneinvvalues[j].ProdType == "Y" || lstOneinvvalues[j].ProdType == "Service"))
                                            {
                                                if (string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                                {
                                                    bCanAddGST2 = false;
                                                }
                                            }

                                            if (string.IsNullOrEmpty(lstOneinvvalues[j].Units.Trim()) && !string.IsNullOrEmpty(lstOneinvvalues[j].FUnits.Trim()))
                                            {
                                                bCanAddGST2 = false;
                                            }
                                        }

                                        if (!bCanAddGST2)
                                        {
                                            break;
                                        }
                                    }
                                    if (!bCanAddGST2)
                                    {
                                        lstErrors.Add(serrorFinal);
                                        List<CDNRCDNURInvoices> lstinvoices = lstCNReForerrors.Where(x => x.InvNo == sVouchNo && x.VName == sVouchType).ToList();
                                        foreach (CDNRCDNURInvoices invs in lstinvoices)
                                        {
                                            invs.iStatus = 0;
                                        }
                                    }

                                    scheckVouchNo = sVouchNo;
                                    scheckVouchType = sVouchType;
                                }
                            }
                            // Every row of this group that is not of the old version is published
                            // as an unregistered note line, whatever its status.
                            lstCNURJsLine = lstCNReForerrors.Where(x => (x.sVersion != GSTR1Constants.OldVersion)).ToList();
                        }
                    }
                }
                #endregion

                #endregion

                string sLogError = string.Empty;
                // Account messages are de-duplicated, so an account reported by many vouchers
                // appears only once, and they come first in the final text.
                if (lstErrorsVendor.Count > 0)
                {
                    lstErrorsVendor = lstErrorsVendor.Distinct().ToList();
                    if (lstErrorsVendor != null)
                    {
                        if (lstErrorsVendor.Count > 0)
                        {
                            foreach (string item in lstErrorsVendor)
                            {
                                lstErrorsFinal.Add(item);
                            }
                        }
                    }
                }

                if (lstValidateProdsForCheckingHSNNo.Count > 0)
                {
                    // Lines with the same invoice, voucher type, party, date, code, HSN and
                    // rate-unit tax text are merged into one. So an HSN repeated on one invoice is
                    // checked only once.
                    lstValidateProdsForCheckingHSNNo = lstValidateProdsForCheckingHSNNo.GroupBy(x => new { x.sInvoiceNo, x.iVoucherType, x.sCustomerVendor, x.TransDate, x.sCustomerVendorCode, x.HSNSAC, x.sRateUnitWiseTaxPer }).Select(x => new ValidateProduct { iVoucherType = x.Key.iVoucherType, sInvoiceNo = x.Key.sInvoiceNo, sCustomerVendor = x.Key.sCustomerVendor, TransDate = x.Key.TransDate, sCustomerVendorCode = x.Key.sCustomerVendorCode, HSNSAC = x.Key.HSNSAC, sRateUnitWiseTaxPer = x.Key.sRateUnitWiseTaxPer }).ToList();
                    // GSTRValidateProduct receives the aggregate turnover and the preferences'
                    // last-year turnover. Its distinct messages follow the account messages.
                    List<string> lstErrorHsnCheckings = objGSTRValidate.GSTRValidateProduct(lstValidateProdsForCheckingHSNNo, ref strError, iAggregateTurnover, bTDSvalidations, objPref.fAggregateTurnOverLFY);
                    if (lstErrorHsnCheckings != null)
                    {
                        if (lstErrorHsnCheckings.Count > 0)
                        {
                            lstErrorHsnCheckings = lstErrorHsnCheckings.Distinct().ToList();
                            foreach (string item in lstErrorHsnCheckings)
                            {
                                lstErrorsFinal.Add(item);
                            }
                        }
                    }
                }
                // The per-voucher and business type messages come last.
                if (lstErrors.Count > 0)
                {
                    lstErrorsFinal = lstErrorsFinal.Concat(lstErrors).ToList();
                }
                if (lstErrorsFinal.Count > 0)
                {
                    // The final text is built by plain concatenation. The account and voucher
                    // messages each end with Environment.NewLine, so each of them stays on its own
                    // line.
                    for (int i = 0; i < lstErrorsFinal.Count; i++)
                    {
                        sLogError += lstErrorsFinal[i];
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message and the current time are written to NorvaRaBL.log.
                // The method then returns the instance created at the start instead of null.
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR2AW GetNotAvailableDatafromFY : " + ex.Message);
            }

            return objAlmenoDNADetails;
        }
    }
}
