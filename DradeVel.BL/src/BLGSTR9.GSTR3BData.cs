/*
 * Builds the GST3BITC rows for one company and period by querying voucher data through BLGSTR3B
 * and BLGSTR1 helpers and validating the results in memory. It first walks the section mappings
 * marked as inward. For each voucher type it builds SQL column, filter and group-by fragments,
 * then merges the query results into shared DataTables for purchases, unpaid-purchase candidates
 * and debit notes. From those it computes one Rule37 row, validates the inward invoices, and stops
 * early unless some valid inward row is a capital-goods purchase. Only then are outward sales,
 * exports and credit/debit notes queried, validated and sorted into outward, exempt and note
 * lists, which go with the inward lists to GetITCReversedData, whose non-zero rows are appended.
 * Each failure path and the catch return whatever the result list holds at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using System.Data;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.DataStructs;
using System.Xml.Serialization;
using System.Xml.Schema;
using FControls;
using Focus.GSTN.API;
using System.Windows.Documents;
using System.Windows;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;

namespace DradeVel.BL
{
    public partial class BLGSTR9
    {
        /// <summary>
        /// Method is used to Fill Data for GSTR-3B
        /// </summary>
        /// <param name="iCompId">Company Id</param>
        /// <param name="iSubLedger">subledger</param>
        /// <param name="iVSDate">Start Date</param>
        /// <param name="iVEDate">End Date</param>
        /// <param name="objPref">GST Preference Structure</param>
        /// <param name="iTagSelectedvalue">Id of Tag Include</param>
        /// <param name="iAcctYearSDate">iAcctYearSDate</param>
        /// <param name="iAcctYearEDate">iAcctYearEDate</param>
        /// <returns></returns>
        public List<GST3BITC> FillGSTR3BData(int iCompId, int iSubLedger, int iVSDate, int iVEDate, GSTPreferences objPref, int iTagSelectedvalue, int iAcctYearSDate, int iAcctYearEDate)
        {
            // Result list handed back on every path. When a Rule37 row is built it is added first,
            // and the non-zero rows from GetITCReversedData are appended last. Early returns
            // before the Rule37 step hand back a fresh empty list, which at that stage matches
            // this one.
            List<GST3BITC> lstGST3B = new List<GST3BITC>();
            try
            {
                // Company place of supply, compared later with each B2C invoice's place to choose
                // B2CL or B2CS. It is read from the tag entity only when a tag is configured and
                // objPref.iStateName is -1. It stays -1 when a tag is configured but iStateName is
                // set, and otherwise comes from objPref.sStateCode.
                int iPlaceofSupply = -1;
                // Shipping-detail mode passed to the inward purchase and 180-day queries. It is
                // recomputed for each inward section from lstShipAdd and objPref.iShippingDetails;
                // the credit and debit note queries receive a literal 0 instead.
                int iEcom_Compliance = 0;
                // Set from objPref.iShipAddIsASeperateMaster at the start of each inward section
                // and passed unchanged to the purchase queries.
                int iHeader_BodyTransfer = -1;
                string sMsg = string.Empty;
                string sLogFile = "GST3B_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                string StrWhere = string.Empty;
                GSTRValidate objValidate = new GSTRValidate();
                BLGSTR3B objGSTR3B = new BLGSTR3B();
                BLGSTR1 objBLGSTR1 = new BLGSTR1();
                List<SelectedData> lstSelected = new List<SelectedData>();
                List<SelectedData> lstTempSelected = new List<SelectedData>();
                // Accumulator tables filled across voucher types. Each starts with no columns,
                // takes the schema of the first non-empty query result through Clone, and absorbs
                // later results through Merge. dtsSPt gathers outward B2B, B2C and EXP sales rows.
                DataTable dtsSPt = new DataTable();
                // Inward B2B and IMP purchase rows. If this table is still empty after the inward
                // loop, validation never runs and only a Rule37 row can be returned.
                DataTable dtsInwS = new DataTable();
                // Rows from the 180-day purchase query and the 180-day credit-note query. They
                // become the Rule37 candidates.
                DataTable dtUISD = new DataTable();
                // DN-Purchase rows fetched for the period. They become lstDebitNotes and are
                // subtracted from Rule37 candidates that share their KeyID.
                DataTable dt192_333 = new DataTable();
                DataTable dtsRcm = new DataTable();
                DataTable dtsITCAv = new DataTable();
                DataTable dtsITCRv = new DataTable();
                DataTable dtsNonGst = new DataTable();
                // Rows from the credit and debit note queries run in the outward loop. They are
                // later converted to CDNRCDNURInvoices and validated as notes.
                DataTable dtUnReg = new DataTable();
                string sDateWhere = string.Empty;
                string StrExtraWhere = string.Empty;
                string sStateCode = string.Empty;
                string StrExtraColumns = string.Empty;
                string StrExtraGroupBy = string.Empty;
                DataTable dsClub = new DataTable();
                // Field mappings of the current voucher type and section. They are reloaded on
                // each loop pass, deduplicated twice and narrowed to the listed descriptions
                // before being passed to the queries.
                List<GSTFieldsMapping> lstEcom = new List<GSTFieldsMapping>();

                // Collects every mapping whose sDictDesc is GRB.TOTAL from both the inward and the
                // outward passes, appended before the mappings are narrowed to the tax fields.
                List<GSTFieldsMapping> lstGRBTotal = new List<GSTFieldsMapping>();

                List<AggregateTurnover> lstTempTurnForAll = new List<AggregateTurnover>();
                List<VoucherMapping> lstV = new List<VoucherMapping>();
                DataTable dtBusinessType = new DataTable();
                Boolean bIsTransSubLedger = false;

                // Only the value 1 switches the sub-ledger flag on; any other value leaves it
                // false. The period queries receive this flag, while the 180-day purchase and
                // credit-note queries pass false regardless.
                if (iSubLedger == 1)
                {
                    bIsTransSubLedger = true;
                }

                // Year id used as the suffix of the tCore_Header_ table name in the date filters
                // built below.
                int iYearID = FConvert.GetYearId(iCompId);

                // Period filter used by most queries. With a year id of 3, iVSDate 100 and iVEDate
                // 200 it reads " tCore_Header_3.iDate between 100 and 200", including both bounds.
                sDateWhere = " tCore_Header_" + iYearID.ToString() + ".iDate between " + iVSDate.ToString() + " and " + iVEDate.ToString();

                // A tag above -1 means place of supply may come from the selected tag entity; with
                // no tag, the state code stored in the preferences is used.
                if (objPref.iTag > -1)
                {
                    if (objPref.iStateName == -1)
                    {
                        iPlaceofSupply = objBLGen.GetMultiEnityTagPlaceofSupply(iCompId, objPref.iTag, iTagSelectedvalue, ref sMsg);
                    }
                }
                else
                {
                    // An empty or null state code yields 0. A non-numeric one makes
                    // Convert.ToInt32 throw, which the outer catch logs before returning the
                    // still-empty result list.
                    iPlaceofSupply = string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }

                sMsg = string.Empty;
                // Voucher types in this list use shipping mode 0 for their inward section instead
                // of objPref.iShippingDetails.
                List<IdNamePair> lstShipAdd = objBLGen.GetVouchersforAccountShippingDetails(iCompId, ref sMsg);
                string sSectionName = string.Empty;
                string sRetrunName = string.Empty;

                int iVoucherType = 0;

                List<VoucherMapping> lstB2B = new List<VoucherMapping>();

                List<VoucherMapping> lstPurReverseChargeURDealer = new List<VoucherMapping>();

                // Section mappings of the company. Each entry ties a voucher type to a section
                // name and carries the flags used throughout: bValidateGSTIN, bBTypeselection and
                // iTypeofTaxpayers. A null or empty answer ends the run with an empty list.
                List<VoucherMapping> lstSD = objGSTR3B.GetSectionsDatafor3B(iCompId, ref sMsg);
                if (lstSD == null)
                {
                    return new List<GST3BITC>();
                }
                else if (lstSD.Count <= 0)
                {
                    return new List<GST3BITC>();
                }

                // Voucher types derived from the base types listed in the literal. A section whose
                // voucher type is among them is treated as inward below. A null answer ends the
                // run with an empty list.
                List<IdNamePair> lstPurV = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sMsg, 0);
                if (lstPurV == null)
                {
                    return new List<GST3BITC>();
                }

                // Snapshot of all mappings taken before any filtering. It holds the same objects
                // as lstSD, so the Inward marking done below is visible through it. That is what
                // lets the outward loop pick the remaining sections by sRetrunName.
                List<VoucherMapping> lstTempSD = lstSD.ToList();

                // DN-Purchase mappings that validate GSTIN. They are removed from lstSD here, and
                // both loops skip every section whose voucher type matches one of them.
                lstPurReverseChargeURDealer = lstSD.Where(data => data.sSectionName == "DN-Purchase" && data.bValidateGSTIN == true).ToList();

                lstSD = lstSD.Except(lstPurReverseChargeURDealer).ToList();

                // Voucher types derived from the two listed base types. During note handling,
                // notes whose voucher type is not in this list are rewritten as unregistered
                // inward notes.
                List<IdNamePair> lstCombVoucher = objBLGen.GetVTypesByBaseVType("4608,4864", ref sMsg, 0);

                // A null answer leaves StrWhere empty, so no tag filter is added to the queries.
                // An empty string is replaced by the selected tag value, so the filter covers that
                // single value.
                string strTagQryIsGroup = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iTagSelectedvalue, ref sMsg);
                if (strTagQryIsGroup != null)
                {
                    if (string.IsNullOrEmpty(strTagQryIsGroup))
                        strTagQryIsGroup = iTagSelectedvalue.ToString();
                }
                if (!string.IsNullOrEmpty(strTagQryIsGroup))
                {
                    StrWhere = objBLGSTR1.GetTagQryIsGroup(objPref.iTag, strTagQryIsGroup);
                }

                //Inward Supplies
                foreach (VoucherMapping item in lstSD)
                {
                    // A section counts as inward when its voucher type is one of the derived
                    // purchase types or it is a CN-Purchase or DN-Purchase section. The marking
                    // writes into the shared mapping objects and is therefore also seen through
                    // lstTempSD.
                    if ((lstPurV.Where(data1 => data1.ID == item.iVoucherType).Count() > 0) || (item.sSectionName == "CN-Purchase" || item.sSectionName == "DN-Purchase"))
                    {
                        item.sRetrunName = "Inward";
                    }
                }
                // From here lstSD holds inward sections only. Sections not marked keep their
                // original sRetrunName and are handled by the outward loop through lstTempSD.
                lstSD = lstSD.Where(data => data.sRetrunName == "Inward").ToList();

                // Copy of the inward mappings, used to count how many mappings of one voucher type
                // have bBTypeselection set or map to B2C. The outward loop also reads this copy,
                // so its counts there cover inward mappings only.
                List<VoucherMapping> lstGRBTemp = lstSD.ToList();

                Boolean bValidateGSTIN = false;

                List<int> lstTaxpayer = new List<int>();

                // Sections are processed in section-name order, so B2B comes before CN-Purchase,
                // DN-Purchase and IMP.
                lstSD = lstSD.OrderBy(data => data.sSectionName).ToList();

                // The 180-day and debit-note queries receive these period bounds as numbers
                // alongside a text date filter.
                Int64 iEndDate = 0;
                Int64 iStartDate = iVSDate;

                iEndDate = iVEDate;

                // Filter from the start of the accounting year to the period end, used by the
                // unpaid-purchase and credit-note queries so that documents from earlier in the
                // year are still examined. With year id 3, iAcctYearSDate 10 and iVEDate 200 it
                // reads " tCore_Header_3.iDate between 10 and 200".
                string sWhereTmpV = " tCore_Header_" + iYearID.ToString() + ".iDate between " + iAcctYearSDate.ToString() + " and " + iVEDate.ToString();

                List<VoucherMapping> lstSDInward = lstSD.Where(data => data.sRetrunName == "Inward").OrderBy(data => data.sSectionName).ToList();

                // Each pass builds the extra SQL columns, filter and group-by for one inward
                // section. The results are merged into dtsInwS, dtUISD or dt192_333 depending on
                // the section name.
                for (int iSection = 0; iSection < lstSDInward.Count; iSection++)
                {
                    iVoucherType = lstSDInward[iSection].iVoucherType;
                    sSectionName = lstSDInward[iSection].sSectionName;
                    sRetrunName = lstSDInward[iSection].sRetrunName;
                    bValidateGSTIN = lstSDInward[iSection].bValidateGSTIN;

                    // Skips the whole voucher type when it also appears among the DN-Purchase
                    // GSTIN-validating mappings, so no section of that voucher type is queried
                    // here.
                    if (lstSDInward.Where(data1 => data1.iVoucherType == iVoucherType && lstPurReverseChargeURDealer.Exists(data2 => data2.iVoucherType == data1.iVoucherType)).Count() > 0)
                    {
                        continue;
                    }

                    // The SQL fragments are rebuilt from scratch for each section. sStateCode
                    // stays empty for every query in this method.
                    int iBusinessType = -1;
                    sStateCode = string.Empty;
                    StrExtraWhere = string.Empty;
                    StrExtraColumns = string.Empty;
                    StrExtraGroupBy = string.Empty;

                    // Only B2B, B2C, EXP and IMP get a business type code, 0 to 3. Other sections
                    // such as CN-Purchase keep -1 and skip the business-type filtering block.
                    switch (sSectionName)
                    {
                        case "B2B":
                            {
                                iBusinessType = 0;
                                break;
                            }

                        case "B2C":
                            {
                                iBusinessType = 1;
                                break;
                            }

                        case "EXP":
                            {
                                iBusinessType = 2;
                                break;
                            }

                        case "IMP":
                            {
                                iBusinessType = 3;
                                break;
                            }
                    }

                    // Mappings for this voucher type and section. A null answer ends the run with
                    // an empty list, discarding the tables already filled by earlier sections.
                    lstEcom = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVoucherType, sSectionName, ref sMsg);
                    if (lstEcom == null)
                    {
                        return new List<GST3BITC>();
                    }

                    // Removes mappings that repeat the same return, section and column, keeping
                    // the first of each.
                    lstEcom = lstEcom.GroupBy(t => new { t.sRetrunName, t.sSectionName, t.sColumn }).Select(g => g.First()).ToList();

                    lstGRBTotal = lstGRBTotal.Concat(lstEcom.Where(data => data.sDictDesc == "GRB.TOTAL")).ToList();

                    // Business-type columns and filters are built only for the four typed
                    // sections.
                    if (iBusinessType > -1)
                    {
                        // Decides whether the business type is read from the voucher header (0) or
                        // from the account (any other non-negative value). A negative answer ends
                        // the run with an empty list.
                        int iBTypeFrom = objBLPref.GetBusinessTypeFrom(iCompId, iVoucherType, ref sMsg);
                        if (!(iBTypeFrom > -1))
                        {
                            return new List<GST3BITC>();
                        }

                        // The business-type filter is added only when more than one mapping of
                        // this voucher type has bBTypeselection set. With one or none, the query
                        // is not restricted by business type, but the BusinessType literal column
                        // is still added.
                        if (lstGRBTemp.Where(data => data.iVoucherType == iVoucherType && data.bBTypeselection == true).Count() > 1)
                        {
                            if (iBTypeFrom == 0)
                            {
                                // LogType 0 marks header-based classification. CustBType
                                // translates the stored code: 0 to B2B, 1 to B2C, 2 to EXP, and
                                // anything else, including 3, to IMP, with NULL read as 0. The
                                // same column is added to the grouping so the select list stays
                                // consistent with it.
                                StrExtraColumns += ",0 LogType,CASE WHEN (ISNULL(theader.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                                StrExtraGroupBy += " ,theader.BusinessTypes";
                                // Every typed section except inward B2B takes this branch; inward
                                // B2B is handled by the else-if below.
                                if (!(sRetrunName == "Inward") || !(sSectionName == "B2B"))
                                {
                                    if (sSectionName == "EXP")
                                    {
                                        // EXP keeps three kinds of rows: ex_tp 4 with business
                                        // type 0, business type 2, and accounts whose
                                        // TypeofTaxpayers is 8 or 14. The EXP column list further
                                        // down labels ex_tp 4 as Deemed Exp.
                                        StrExtraWhere = " and ((ISNULL(theader.ex_tp,0) = 4 and ISNULL(theader.BusinessTypes,0) = 0) or (ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) ";
                                    }
                                    else
                                    {
                                        // When the voucher type also has a B2C mapping, ex_tp 4
                                        // and TypeofTaxpayers 8 or 14 are excluded here; these are
                                        // the same rows that the EXP filter admits.
                                        if (lstGRBTemp.Where(data1 => data1.iVoucherType == iVoucherType && data1.sSectionName == "B2C").Count() > 0)
                                        {
                                            StrExtraWhere = " and (ISNULL(theader.ex_tp,0) != 4) and (ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " AND ISNULL(bookac.TypeofTaxpayers, 0) != 8 AND ISNULL(bookac.TypeofTaxpayers, 0) != 14) ";
                                        }
                                        else
                                        {
                                            StrExtraWhere = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " ";
                                        }
                                    }
                                }
                                else if (sRetrunName == "Inward" && sSectionName == "B2B")
                                {
                                    // Only inward B2B reaches here, so iBusinessType is 0 and the
                                    // appended text reads " and (theader.BusinessTypes = 0  or
                                    // theader.BusinessTypes IS NULL) and (theader.BusinessTypes !=
                                    // 3)". It is added only when some remaining inward mapping has
                                    // bValidateGSTIN set.
                                    if (lstSD.Where(data1 => data1.bValidateGSTIN == true).ToList().Count() > 0)
                                    {
                                        StrExtraWhere = StrExtraWhere + " and (theader.BusinessTypes = " + iBusinessType.ToString() + " " + (iBusinessType != 0 ? ")" : " or theader.BusinessTypes IS NULL) and (theader.BusinessTypes != 3)");
                                    }
                                }
                            }
                            else
                            {
                                // Same logic as the header branch, but the business type is read
                                // from the account and LogType is 1.
                                StrExtraColumns += ",1 LogType,CASE WHEN (ISNULL(bookac.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                                StrExtraGroupBy += " ,bookac.BusinessTypes";
                                if (!(sRetrunName == "Inward") || !(sSectionName == "B2B"))
                                {
                                    if (sSectionName == "EXP")
                                    {
                                        StrExtraWhere = " and ((ISNULL(theader.ex_tp,0) = 4 and ISNULL(bookac.BusinessTypes,0) = 0) or (ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString() + " OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) ";
                                    }
                                    else
                                    {
                                        if (lstGRBTemp.Where(data1 => data1.iVoucherType == iVoucherType && data1.sSectionName == "B2C").Count() > 0)
                                        {
                                            StrExtraWhere = " and (ISNULL(theader.ex_tp,0) != 4) and (ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString() + " AND ISNULL(bookac.TypeofTaxpayers, 0) != 8 AND ISNULL(bookac.TypeofTaxpayers, 0) != 14) ";
                                        }
                                        else
                                        {
                                            StrExtraWhere = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString();
                                        }
                                    }
                                }
                                else if (sRetrunName == "Inward" && sSectionName == "B2B")
                                {
                                    if (lstSD.Where(data1 => data1.bValidateGSTIN == true).ToList().Count() > 0)
                                    {
                                        StrExtraWhere = StrExtraWhere + " and (bookac.BusinessTypes = " + iBusinessType.ToString() + " " + (iBusinessType != 0 ? ")" : " or bookac.BusinessTypes IS NULL) and (bookac.BusinessTypes != 3)");
                                    }
                                }
                            }
                        }
                        // The section name is also returned as a BusinessType column, so each row
                        // carries the section it was fetched for. The validation loops later read
                        // this value.
                        StrExtraColumns = StrExtraColumns + ",'" + sSectionName + "' as BusinessType";
                    }

                    // Builds the inward column set. Each Valid column is 1 when its value is
                    // present or not needed for the section and 0 otherwise. The validation loop
                    // turns a 0 into a failure.
                    if (sRetrunName == "Inward")
                    {
                        string sColumn = string.Empty;
                        iHeader_BodyTransfer = objPref.iShipAddIsASeperateMaster;
                        // Voucher types in lstShipAdd use shipping mode 0; all others use
                        // objPref.iShippingDetails. A row field named iShippingDetails later
                        // chooses the wording of the missing-state message.
                        if (lstShipAdd.Where(data => data.ID == iVoucherType).Count() > 0)
                        {
                            iEcom_Compliance = 0;
                        }
                        else
                        {
                            iEcom_Compliance = objPref.iShippingDetails;
                        }

                        if (sSectionName == "B2B")
                        {
                            // B2B purchases do not need bill-of-entry data, so those columns are
                            // constants with their Valid flags at 1. Place of supply is valid only
                            // when the header holds a positive value.
                            StrExtraColumns += " ,CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            StrExtraColumns += " ,'' BillofEntryNo,1 ValidBillofEntryNo";
                            StrExtraColumns += " ,'' BillofEntryDate";
                            StrExtraColumns += " ,CAST(ISNULL(0, 0) as decimal(20,2)) BillofEntryVal,1 ValidBillofEntryVal";
                            StrExtraColumns += " ,0 IsIGST,1 ValidIsIGST";

                            // The bill number comes from the header column mapped to BILLNO. When
                            // no column is mapped, ValidBillNo is 0 on every row, so every B2B
                            // purchase of this voucher type fails the "Bill No can not be empty"
                            // check.
                            if (lstEcom.Where(data => data.sDictDesc == "BILLNO").Count() > 0)
                            {
                                sColumn = lstEcom.Where(data => data.sDictDesc == "BILLNO").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColumn))
                                {
                                    StrExtraColumns += " ,ISNULL(theader." + sColumn + ", '') BillNo,CASE WHEN(ISNULL(theader." + sColumn + ", '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                                    // The mapped column is added to the grouping as well, since it
                                    // now appears in the select list.
                                    StrExtraGroupBy += " ,theader." + sColumn;
                                }
                                else
                                {
                                    StrExtraColumns += " ,'' BillNo,0 ValidBillNo";
                                }
                            }
                            else
                            {
                                StrExtraColumns += " ,'' BillNo,0 ValidBillNo";
                            }
                            // The bill date comes from the BILLDT column through dbo.fGST_GetDate.
                            // An unmapped column yields an empty string and, unlike the bill
                            // number, carries no validity flag.
                            if (lstEcom.Where(data => data.sDictDesc == "BILLDT").Count() > 0)
                            {
                                sColumn = lstEcom.Where(data => data.sDictDesc == "BILLDT").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColumn))
                                {
                                    StrExtraColumns += " , dbo.fGST_GetDate(theader." + sColumn + ") BillDate";
                                    StrExtraGroupBy += " ,theader." + sColumn;
                                }
                                else
                                {
                                    StrExtraColumns += " ,'' BillDate";
                                }
                            }
                            else
                            {
                                StrExtraColumns += " ,'' BillDate";
                            }
                        }
                        else if (sSectionName == "IMP")
                        {
                            // Import rows always have a valid place of supply and no bill-number
                            // requirement. ValidIsIGST is 1 only when the header IsIGST is 1, so
                            // an import without it fails the "Is IGST must be Yes" check.
                            StrExtraColumns += " ,1 ValidPlaceofSupply,ISNULL(theader.IsIGST, 0) IsIGST,CASE WHEN(ISNULL(theader.IsIGST, 0) = 1) THEN 1 ELSE 0 END as ValidIsIGST ";
                            StrExtraColumns += " ,'' BillNo,1 ValidBillNo";
                            StrExtraColumns += " ,'' BillDate";

                            // The bill-of-entry number comes from the BILLENTNO column. Without a
                            // mapping the flag is 0, so every import row of the voucher type fails
                            // the bill-of-entry number check.
                            if (lstEcom.Where(data => data.sDictDesc == "BILLENTNO").Count() > 0)
                            {
                                sColumn = lstEcom.Where(data => data.sDictDesc == "BILLENTNO").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColumn))
                                {
                                    StrExtraColumns += " ,ISNULL(theader." + sColumn + ", '') BillofEntryNo, CASE WHEN(ISNULL(theader." + sColumn + ", '') <> '') THEN 1 ELSE 0 END as ValidBillofEntryNo ";
                                    StrExtraGroupBy += " ,theader." + sColumn;
                                }
                                else
                                {
                                    StrExtraColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                                }
                            }
                            else
                            {
                                StrExtraColumns += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                            }
                            // The bill-of-entry date carries no validity flag; an unmapped column
                            // gives an empty string.
                            if (lstEcom.Where(data => data.sDictDesc == "BILLENTDT").Count() > 0)
                            {
                                sColumn = lstEcom.Where(data => data.sDictDesc == "BILLENTDT").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColumn))
                                {
                                    StrExtraColumns += " , dbo.fGST_GetDate(theader." + sColumn + ") BillofEntryDate";
                                    StrExtraGroupBy += " ,theader." + sColumn;
                                }
                                else
                                {
                                    StrExtraColumns += " ,'' BillofEntryDate";
                                }
                            }
                            else
                            {
                                StrExtraColumns += " ,'' BillofEntryDate";
                            }
                            // The bill-of-entry value is valid only when it is positive. A value
                            // of 0 or a missing mapping sets ValidBillofEntryVal to 0, and the row
                            // fails.
                            if (lstEcom.Where(data => data.sDictDesc == "BILLENTVAL").Count() > 0)
                            {
                                sColumn = lstEcom.Where(data => data.sDictDesc == "BILLENTVAL").ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(sColumn))
                                {
                                    StrExtraColumns += " ,CAST(ISNULL(theader." + sColumn + ", 0) as decimal(20,2)) BillofEntryVal,CASE WHEN(ISNULL(theader." + sColumn + ", 0) > 0) THEN 1 ELSE 0 END as ValidBillofEntryVal ";
                                    StrExtraGroupBy += " ,theader." + sColumn;
                                }
                                else
                                {
                                    StrExtraColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                                }
                            }
                            else
                            {
                                StrExtraColumns += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                            }
                            // IsIGST is read in the select list above, so it is added to
                            // StrExtraGroupBy as well.
                            StrExtraGroupBy += " ,theader.IsIGST";
                        }
                        // Every inward row carries an empty FiledDate column.
                        StrExtraColumns += ",'' FiledDate";
                    }

                    // Keeps one mapping per dictionary description. The list below then keeps only
                    // the eleven descriptions it names.
                    lstEcom = lstEcom.GroupBy(t => t.sDictDesc).Select(g => g.First()).ToList();

                    List<string> lstFlds = new List<string>();
                    lstFlds.Add("crt");
                    lstFlds.Add("camt");
                    lstFlds.Add("srt");
                    lstFlds.Add("samt");
                    lstFlds.Add("irt");
                    lstFlds.Add("iamt");
                    lstFlds.Add("csrt");
                    lstFlds.Add("csamt");
                    lstFlds.Add("txval");
                    lstFlds.Add("roundoff");
                    lstFlds.Add("roundoffamt");
                    lstEcom = lstEcom.Where(data => lstFlds.Contains(data.sDictDesc) == true).ToList();

                    // If no usable mapping is left for a single section, the whole run ends with
                    // an empty list, dropping everything gathered for earlier sections.
                    if (lstEcom.Count <= 0)
                    {
                        return new List<GST3BITC>();
                    }

                    // Only B2B and IMP purchase sections feed dtsInwS and the 180-day purchase
                    // query; CN-Purchase and DN-Purchase are handled below.
                    if ((sSectionName == "B2B" || sSectionName == "IMP") && sRetrunName == "Inward")
                    {
                        DataTable dtTemp = objGSTR3B.Get3BPurchaseInvoicesforInwardSupplies(iCompId, bIsTransSubLedger, objPref, iVoucherType, sSectionName, lstEcom, sDateWhere, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, iEcom_Compliance, iHeader_BodyTransfer, objPref.bReportUOM, ref sMsg, false);
                        if (dtTemp != null)
                        {
                            if (dtTemp.Rows.Count > 0)
                            {
                                // The first non-empty result fixes the schema. Merge with
                                // MissingSchemaAction.Ignore drops columns that later results have
                                // and the first one lacked, so every section must return the same
                                // column set to keep its data. AcceptChanges resets the row states
                                // after each merge.
                                if (!(dtsInwS.Columns.Count > 0))
                                {
                                    dtsInwS = dtTemp.Clone();
                                }
                                dtsInwS.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                dtsInwS.AcceptChanges();
                            }
                        }

                        // The 180-day purchase query runs only when CheckVoucherHdrBodyFlds
                        // reports an ITCEligible field for this voucher type.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sMsg) == true)
                        {
                            // Uses the year-to-date filter, the numeric period bounds and the
                            // section's bValidateGSTIN. The sub-ledger flag is passed as false.
                            dtTemp = objGSTR3B.Get3B180DaysNoPaymentPurchases(iCompId, false, objPref, iVoucherType, sSectionName, lstEcom, sWhereTmpV, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, iEcom_Compliance, iHeader_BodyTransfer, objPref.bReportUOM, iEndDate, iStartDate, ref sMsg, bValidateGSTIN);
                            if (dtTemp != null)
                            {
                                if (dtTemp.Rows.Count > 0)
                                {
                                    if (!(dtUISD.Columns.Count > 0))
                                    {
                                        dtUISD = dtTemp.Clone();
                                    }
                                    dtUISD.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                    dtUISD.AcceptChanges();
                                }
                            }
                        }
                    }

                    // Credit notes of purchases also go into dtUISD when the voucher type has the
                    // ITCEligible field, so their rows join the Rule37 candidates.
                    if (sSectionName == "CN-Purchase")
                    {
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "ITCEligible", 1, ref sMsg) == true)
                        {
                            DataTable dtTemp = objGSTR3B.Get3B180DaysNoPaymentCreditNotes(iCompId, false, objPref, iVoucherType, sSectionName, lstEcom, sWhereTmpV, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, 0, iEndDate, iStartDate, ref sMsg, bValidateGSTIN, false);
                            if (dtTemp != null)
                            {
                                if (dtTemp.Rows.Count > 0)
                                {
                                    if (!(dtUISD.Columns.Count > 0))
                                    {
                                        dtUISD = dtTemp.Clone();
                                    }
                                    dtUISD.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                    dtUISD.AcceptChanges();
                                }
                            }
                        }
                    }
                    // DN-Purchase rows are fetched for the period only, through sDateWhere, and
                    // kept apart in dt192_333, where they act as deductions against the Rule37
                    // candidates.
                    if (sSectionName == "DN-Purchase")
                    {
                        DataTable dtTemp = objGSTR3B.Get3B180DaysPurRetDebitNotesPurchases(iCompId, bIsTransSubLedger, objPref, iVoucherType, sSectionName, lstEcom, sDateWhere, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, 0, iEndDate, iStartDate, ref sMsg, bValidateGSTIN, 0, false);
                        if (dtTemp != null)
                        {
                            if (dtTemp.Rows.Count > 0)
                            {
                                if (!(dt192_333.Columns.Count > 0))
                                {
                                    dt192_333 = dtTemp.Clone();
                                }
                                dt192_333.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                dt192_333.AcceptChanges();
                            }
                        }
                    }
                }

                //Rule 37 reversal for purchases not paid within 180 days
                List<B2BIMPRCMInvoices> lstRule37 = new List<B2BIMPRCMInvoices>();
                // Debit notes matched against candidates by KeyID. The flag and totals below are
                // filled only when at least one candidate survives the adjustments.
                List<B2BIMPRCMInvoices> lstDebitNotes = new List<B2BIMPRCMInvoices>();
                bool bRule37 = false;
                double dRule37Taxable = 0;
                double dRule37IGST = 0;
                double dRule37CGST = 0;
                double dRule37SGST = 0;
                double dRule37Cess = 0;

                if (dt192_333 != null && dt192_333.Rows.Count > 0)
                {
                    // Debit notes are converted first so each candidate can be matched against
                    // them in the loop below.
                    lstDebitNotes = ConvertToList<B2BIMPRCMInvoices>(dt192_333);
                }

                if (dtUISD != null && dtUISD.Rows.Count > 0)
                {
                    lstRule37 = ConvertToList<B2BIMPRCMInvoices>(dtUISD);
                    // Candidate rows with an empty invoice number are dropped before any
                    // adjustment.
                    lstRule37 = lstRule37.Where(data => data.InvNo != "").ToList();
                    foreach (B2BIMPRCMInvoices item in lstRule37)
                    {
                        // When PmtAdjRefAmount is negative, the row is first compared with that
                        // amount and then scaled by PurNewRefAmount / PurNetAmount. A PurNetAmount
                        // of 0 makes the double division yield Infinity or NaN rather than throw.
                        if (item.PmtAdjRefAmount < 0)
                        {
                            double dNewRefAmount = item.PurNewRefAmount;
                            double dNetAmount = item.PurNetAmount;
                            double dAdjRefAmount = item.PmtAdjRefAmount;
                            // If the taxable value does not exceed the size of the adjustment, all
                            // five amounts become 0, and the scaling steps below leave them at 0.
                            // Example: TaxableValue 1000 with PmtAdjRefAmount -1200 zeroes the
                            // row.
                            if (item.TaxableValue <= Math.Abs(dAdjRefAmount))
                            {
                                item.TaxableValue = 0;
                                item.CGSTAmount = 0;
                                item.SGSTAmount = 0;
                                item.IGSTAmount = 0;
                                item.Cess = 0;
                            }
                            // Each positive amount is scaled and rounded to 2 places. Example:
                            // PurNewRefAmount 590, PurNetAmount 1180 and CGSTAmount 90 give 45,
                            // and a TaxableValue of 1000 becomes 500.
                            if (item.CGSTAmount > 0)
                            {
                                item.CGSTAmount = Math.Round(dNewRefAmount / dNetAmount * item.CGSTAmount, 2);
                            }
                            if (item.SGSTAmount > 0)
                            {
                                item.SGSTAmount = Math.Round(dNewRefAmount / dNetAmount * item.SGSTAmount, 2);
                            }
                            if (item.IGSTAmount > 0)
                            {
                                item.IGSTAmount = Math.Round(dNewRefAmount / dNetAmount * item.IGSTAmount, 2);
                            }
                            if (item.Cess > 0)
                            {
                                item.Cess = Math.Round(dNewRefAmount / dNetAmount * item.Cess, 2);
                            }
                            if (item.TaxableValue > 0)
                            {
                                item.TaxableValue = Math.Round(dNewRefAmount / dNetAmount * item.TaxableValue, 2);
                            }
                        }

                        // Debit notes with the same KeyID are summed and subtracted from the
                        // candidate, and each amount is floored at 0. Example: CGSTAmount 45 with
                        // notes of 30 and 20 gives -5, stored as 0.
                        if (lstDebitNotes != null && lstDebitNotes.Count > 0)
                        {
                            List<B2BIMPRCMInvoices> lstItemNotes = lstDebitNotes.Where(data => data.KeyID == item.KeyID).ToList();
                            if (lstItemNotes.Count > 0)
                            {
                                double dCGSTBal = item.CGSTAmount;
                                double dSGSTBal = item.SGSTAmount;
                                double dIGSTBal = item.IGSTAmount;
                                double dCessBal = item.Cess;
                                double dTaxableBal = item.TaxableValue;
                                dCGSTBal -= lstItemNotes.Sum(data => data.CGSTAmount);
                                dSGSTBal -= lstItemNotes.Sum(data => data.SGSTAmount);
                                dIGSTBal -= lstItemNotes.Sum(data => data.IGSTAmount);
                                dCessBal -= lstItemNotes.Sum(data => data.Cess);
                                dTaxableBal -= lstItemNotes.Sum(data => data.TaxableValue);

                                item.CGSTAmount = dCGSTBal > 0 ? dCGSTBal : 0;
                                item.SGSTAmount = dSGSTBal > 0 ? dSGSTBal : 0;
                                item.IGSTAmount = dIGSTBal > 0 ? dIGSTBal : 0;
                                item.Cess = dCessBal > 0 ? dCessBal : 0;
                                item.TaxableValue = dTaxableBal > 0 ? dTaxableBal : 0;
                            }
                        }
                    }
                    // Only candidates with a positive taxable value remain, and their amounts are
                    // summed into the Rule37 totals. A candidate whose taxable value fell to 0
                    // contributes nothing, even if some tax remains on it.
                    lstRule37 = lstRule37.Where(data => data.TaxableValue > 0).ToList();
                    if (lstRule37 != null && lstRule37.Count > 0)
                    {
                        bRule37 = true;
                        dRule37Taxable += lstRule37.Sum(data => data.TaxableValue);
                        dRule37IGST += lstRule37.Sum(data => data.IGSTAmount);
                        dRule37CGST += lstRule37.Sum(data => data.CGSTAmount);
                        dRule37SGST += lstRule37.Sum(data => data.SGSTAmount);
                        dRule37Cess += lstRule37.Sum(data => data.Cess);
                    }
                }

                // The Rule37 row is added before anything else, so when present it is the first
                // element of the result.
                if (bRule37)
                {
                    GST3BITC objRule37 = new GST3BITC();
                    objRule37.Particulars = "Rule37";
                    objRule37.Reference = "Rule37";
                    objRule37.TaxableValue = dRule37Taxable;
                    objRule37.IGST = dRule37IGST;
                    objRule37.CGST = dRule37CGST;
                    objRule37.SGST = dRule37SGST;
                    objRule37.Cess = dRule37Cess;
                    objRule37.iType = 1;
                    lstGST3B.Add(objRule37);
                }

                // Without any inward B2B or IMP row the run ends here, returning at most the
                // Rule37 row.
                if (!(dtsInwS.Rows.Count > 0))
                {
                    return lstGST3B;
                }

                //Validation
                List<ValidateProduct> lstValidateProduct = new List<ValidateProduct>();
                // Account-level GSTIN messages are collected here, apart from lstMessage, which
                // holds the voucher-level logs.
                List<string> lstGSTINMessage = new List<string>();
                ExcelEXEMP objexExempted = new ExcelEXEMP();
                // Outward rows and exempt rows gathered across the sales sections; both lists are
                // passed to GetITCReversedData at the end.
                List<B2BB2CEXPInvoices> lstOutwardSupplies = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstExemptSupplies = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstSalesInv = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstTempB2BNormal = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstTempEXPAll = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstTempExempt = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstTempNonGST = new List<B2BB2CEXPInvoices>();
                List<CDNRCDNURInvoices> lstCNSales = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstDNSales = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCNPurchase = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstDNPurchase = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstSelfCN = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstSelfDN = new List<CDNRCDNURInvoices>();
                List<ATADJAT3BInvoices> lstATIGST = new List<ATADJAT3BInvoices>();
                List<ATADJAT3BInvoices> lstATADJIGST = new List<ATADJAT3BInvoices>();
                List<ATADJAT3BInvoices> lstATOther = new List<ATADJAT3BInvoices>();
                List<ATADJAT3BInvoices> lstATADJOther = new List<ATADJAT3BInvoices>();
                List<B2BB2CEXPInvoices> lstB2BInvoices = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstB2CInvoices = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstEXPInvoices = new List<B2BB2CEXPInvoices>();
                List<ATADJAT3BInvoices> lstATInvoices = new List<ATADJAT3BInvoices>();
                List<ATADJAT3BInvoices> lstATADJInvoices = new List<ATADJAT3BInvoices>();
                List<CDNRCDNURInvoices> lstCDNRInv = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCDNRSelf = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstCDNRNonGST = new List<CDNRCDNURInvoices>();
                // Voucher name and number pairs of valid documents, gathered for the validation
                // process across purchases and sales.
                List<VoucherDocs> lstVouchers = new List<VoucherDocs>();
                List<CDNRCDNURInvoices> lstTempN = new List<CDNRCDNURInvoices>();
                List<B2BB2CEXPInvoices> lstTempS = new List<B2BB2CEXPInvoices>();
                List<CDNRCDNURInvoices> lstTempCDNRValidate = new List<CDNRCDNURInvoices>();
                List<CDNRCDNURInvoices> lstDistDebitNotes = new List<CDNRCDNURInvoices>();
                List<string> lstMessage = new List<string>();
                List<string> lstMessageITC = new List<string>();
                List<B2BB2CEXPInvoices> lstTempInvoiceAll = new List<B2BB2CEXPInvoices>();
                List<B2BB2CEXPInvoices> lstTempInvoiceOne = new List<B2BB2CEXPInvoices>();
                List<ExcelB2BInvoices> lstExcelB2B = new List<ExcelB2BInvoices>();
                List<ExcelEXPInvoices> lstExcelEXP = new List<ExcelEXPInvoices>();
                List<ExcelATADJInvoices> lstExcelAT = new List<ExcelATADJInvoices>();
                List<ExcelATADJInvoices> lstExcelATADJ = new List<ExcelATADJInvoices>();
                List<ExcelCDNURInvoices> lstExcelCDNUR = new List<ExcelCDNURInvoices>();
                List<ExcelCDNRInvoices> lstExcelCDNR = new List<ExcelCDNRInvoices>();
                List<ExcelB2CSInvoices> lstExcelB2CS = new List<ExcelB2CSInvoices>();
                List<ExcelB2CLInvoices> lstExcelB2CL = new List<ExcelB2CLInvoices>();
                List<B2BIMPRCMInvoices> lstB2BIMPRCMInv = new List<B2BIMPRCMInvoices>();
                List<SelfInvoices> lstSelfInvoices = new List<SelfInvoices>();
                List<B2BIMPRCMInvoices> lstRevIn = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstRevNI = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempP = new List<B2BIMPRCMInvoices>();
                // Inward rows that pass validation. Capital-goods rows are split off from it
                // before GetITCReversedData is called.
                List<B2BIMPRCMInvoices> lstInwardValid = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstCapitalGoods = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempRCM = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempNormal = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempIMP = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempB2B = new List<B2BIMPRCMInvoices>();
                List<B2BIMPRCMInvoices> lstTempLF = new List<B2BIMPRCMInvoices>();

                //B2B Start
                if (dtsInwS != null)
                {
                    if (dtsInwS.Rows.Count > 0)
                    {
                        // All inward rows are converted. lstInward keeps only those with a
                        // non-empty invoice number and shares its objects with lstB2BIMPRCMInv, so
                        // status changes show in both.
                        lstB2BIMPRCMInv = ConvertToList<B2BIMPRCMInvoices>(dtsInwS);
                        List<B2BIMPRCMInvoices> lstInward = lstB2BIMPRCMInv.Where(data => data.InvNo != "").ToList();
                        lstValidateProduct = lstValidateProduct.Concat(lstInward.Select(data => new ValidateProduct() { HSN = data.HSN, ProdCategory = data.ProdCategory }).ToList()).ToList();

                        // Non-GST lines have their tax amounts cleared before validation. The
                        // invoice-level mix check reads the IGST, CGST and SGST fields, not these
                        // amounts, so clearing them does not affect it.
                        List<B2BIMPRCMInvoices> lstNonGST = lstInward.Where(data => data.ProdCategory == "Non-GST").ToList();
                        foreach (var item in lstNonGST)
                        {
                            item.IGSTAmount = 0;
                            item.CGSTAmount = 0;
                            item.SGSTAmount = 0;
                            item.Cess = 0;
                        }
                        if (lstInward.Count > 0)
                        {
                            // For each distinct TypeofTaxpayers on the inward rows, lstTempSD is
                            // checked for more than one inward B2B mapping with that taxpayer
                            // type. If the first such mapping has bBTypeselection set, every row
                            // of that taxpayer type gets BType B2B.
                            List<int> lstTaxpayerTemp = lstInward.Select(data => data.TypeofTaxpayers).Distinct().ToList();
                            for (int i = 0; i < lstTaxpayerTemp.Count; i++)
                            {
                                if (lstTempSD.Where(data => data.sSectionName == "B2B" && data.sRetrunName == "Inward" && data.iTypeofTaxpayers == lstTaxpayerTemp[i]).Count() > 1)
                                {
                                    bool bTaxpayersSelectAll = lstTempSD.Where(data => data.sSectionName == "B2B" && data.sRetrunName == "Inward" && data.iTypeofTaxpayers == lstTaxpayerTemp[i]).ToList()[0].bBTypeselection;
                                    if (bTaxpayersSelectAll == true)
                                    {
                                        List<B2BIMPRCMInvoices> lstTempU = lstInward.Where(data => data.TypeofTaxpayers == lstTaxpayerTemp[i]).ToList();
                                        lstTempU.ForEach(data => data.BType = "B2B");
                                    }
                                }
                            }
                        }

                        if (lstInward.Count > 0)
                        {
                            // Validation runs once per invoice, keyed by InvNo and VName. A new
                            // invoice is detected when the pair differs from the previous row's,
                            // so rows of one invoice are expected to sit together; if they do not,
                            // the invoice is checked and logged again.
                            string StrInv = string.Empty;
                            string StrV = string.Empty;
                            for (int iRow = 0; iRow < lstInward.Count; iRow++)
                            {
                                string strInv = lstInward[iRow].InvNo;
                                string strV = lstInward[iRow].VName;
                                if (StrInv != strInv || StrV != strV)
                                {
                                    string strLog = string.Empty;
                                    Boolean bIsValid = true;
                                    // An invalid document number fails the invoice, but the line
                                    // checks still run so that all of its problems are logged
                                    // together.
                                    if (objBE.IsValidVoucherNo(strInv) == false)
                                    {
                                        bIsValid = false;
                                        strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                    }
                                    // All lines of the invoice are checked together, wherever they
                                    // sit in the list. The loop stops at the first line that
                                    // leaves the invoice invalid.
                                    List<B2BIMPRCMInvoices> lstTemp = lstInward.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                    double dTransVal = lstInward.Where(data => data.InvNo == strInv && data.VName == strV).Sum(data => data.InvValue);
                                    for (int j = 0; j < lstTemp.Count; j++)
                                    {
                                        // The whole invoice fails when any line has IGST and any
                                        // line has CGST or SGST. Example: one line with IGST 18
                                        // and another with CGST 9 and SGST 9 fails here, and no
                                        // further line is examined.
                                        if (lstTemp.Sum(data => data.IGST) > 0 && lstTemp.Sum(data => data.CGST + data.SGST) > 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            break;
                                        }
                                        // Non-GST lines skip the customer type, GSTIN and taxpayer
                                        // type checks.
                                        if (lstTemp[j].ProdCategory != "Non-GST")
                                        {
                                            if (lstTemp[j].ValidCustomerType == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Customer Type is not valid." + Environment.NewLine;
                                            }
                                            // Rows whose TypeofTaxpayers is 9 are not checked for
                                            // GSTIN; neither are reverse-charge rows.
                                            if (!(lstTemp[j].TypeofTaxpayers == 9))
                                            {
                                                if (lstTemp[j].ProdCategory != "Reverse Charge")
                                                {
                                                    // An unusable GSTIN fails the invoice, but its
                                                    // message goes to lstGSTINMessage keyed by account,
                                                    // not to the voucher log. The wording depends on
                                                    // whether the row's BusinessType is B2B.
                                                    if (lstTemp[j].ValidGSTIN == 0)
                                                    {
                                                        bIsValid = false;
                                                        string sCusVendorCode = string.Empty;
                                                        if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                        {
                                                            sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                        }
                                                        if (lstTemp[j].BusinessType == "B2B")
                                                        {
                                                            lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                        }
                                                        else
                                                        {
                                                            lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN must be empty." + Environment.NewLine);
                                                        }
                                                    }
                                                    // A present GSTIN on a B2B row must also pass
                                                    // objBE.IsValidGSTIN.
                                                    if (lstTemp[j].ValidGSTIN == 1 && lstTemp[j].BusinessType == "B2B")
                                                    {
                                                        string sCusVendorCode = string.Empty;
                                                        if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                        {
                                                            sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                        }
                                                        if (objBE.IsValidGSTIN(lstTemp[j].GSTIN) == false)
                                                        {
                                                            bIsValid = false;
                                                            lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN is not valid." + Environment.NewLine);
                                                        }
                                                    }
                                                }
                                            }
                                            if (lstTemp[j].ValidTypeofTaxpayers == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                            }
                                        }
                                        // Each Valid column comes from the select list built for
                                        // the row's section. For B2B purchases the bill-of-entry
                                        // and IsIGST flags are constant 1; for imports the
                                        // bill-number flag is.
                                        if (lstTemp[j].ValidPlaceofSupply == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Place of Supply is not selected." + Environment.NewLine;
                                        }

                                        // A row needs a positive state unless it is an import or
                                        // its TypeofTaxpayers is 10. An iShippingDetails of 2 or 0
                                        // picks a specific message; any other value gives the
                                        // separate-master message.
                                        if (lstTemp[j].iState <= 0 && lstTemp[j].BusinessType != "IMP" && !(lstTemp[j].TypeofTaxpayers == 10))
                                        {
                                            bIsValid = false;
                                            if (lstTemp[j].iShippingDetails == 2)
                                            {
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] State/StateName is not selected in Voucher level." + Environment.NewLine;
                                            }
                                            else if (lstTemp[j].iShippingDetails == 0)
                                            {
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] State/StateName is not selected in Accounts master." + Environment.NewLine;
                                            }
                                            else
                                            {
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] State/StateName is not selected in Shipping Address in Saperate master." + Environment.NewLine;
                                            }
                                        }

                                        if (lstTemp[j].ValidRate == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Tax Rate is not valid." + Environment.NewLine;
                                        }
                                        if (lstTemp[j].CGST + lstTemp[j].SGST > 0 && lstTemp[j].IGST > 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                        }
                                        if (lstTemp[j].ValidProduct == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Product Category is not valid." + Environment.NewLine;
                                        }
                                        if (lstTemp[j].ValidBillNo == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Bill No can not be empty." + Environment.NewLine;
                                        }

                                        if (lstTemp[j].ValidBillofEntryNo == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Bill of Entry No can not be empty." + Environment.NewLine;
                                        }

                                        if (lstTemp[j].ValidBillofEntryVal == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Bill of Entry Val can not be empty." + Environment.NewLine;
                                        }

                                        if (lstTemp[j].ValidIsIGST == 0)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Is IGST must be Yes." + Environment.NewLine;
                                        }
                                        // The HSN must be non-empty and not whitespace, return -1
                                        // or less from GetSpecialCharIndexforHSNSAC, contain only
                                        // digits, and be 2 to 8 characters long. Example: 1006
                                        // passes, 7 and 123456789 fail on length, and 12A4 fails
                                        // on digits. This failure adds no log text.
                                        if (!(!(string.IsNullOrEmpty(lstTemp[j].HSN)) &&
                                              (!(String.IsNullOrWhiteSpace(lstTemp[j].HSN))) &&
                                              objBLGen.GetSpecialCharIndexforHSNSAC(lstTemp[j].HSN) <= -1 &&
                                              lstTemp[j].HSN.All(Char.IsDigit) && lstTemp[j].HSN.Length <= 8) ||
                                            lstTemp[j].HSN.Length < 2)
                                        {
                                            bIsValid = false;
                                        }
                                        // Lines whose ProdType is neither Y nor Service need a
                                        // non-blank FUnits. Failures here and in the units check
                                        // below add no log text.
                                        if (!(lstTemp[j].ProdType == "Y") && !(lstTemp[j].ProdType == "Service"))
                                        {
                                            if (string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                            {
                                                bIsValid = false;
                                            }
                                        }
                                        // A blank Units with a non-blank FUnits also fails the
                                        // line.
                                        if (string.IsNullOrEmpty((lstTemp[j].Units.Trim())) && !(string.IsNullOrEmpty(lstTemp[j].FUnits.Trim())))
                                        {
                                            bIsValid = false;
                                        }

                                        // For rows with AccountType 2, the line must be a Service
                                        // product in the Normal category with TypeofPurchase
                                        // exactly "Taxable Supply(T4)"; the message ties this rule
                                        // to the bank account type.
                                        if (lstTemp[j].AccountType == 2)
                                        {
                                            if (!(lstTemp[j].ProdType == "Service" && lstTemp[j].ProdCategory == "Normal") || lstTemp[j].TypeofPurchase != "Taxable Supply(T4)")
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] ProductType or ProductCategory or TypeofPurchase value is not valid for Bank Account Type." + Environment.NewLine;
                                            }
                                        }

                                        if (bIsValid == false)
                                        {
                                            break;
                                        }
                                    }
                                    // An invalid invoice logs its collected text, which may be
                                    // empty when only the GSTIN, HSN or unit checks failed. Every
                                    // row with the same number and voucher name then gets iStatus
                                    // 0.
                                    if (bIsValid == false)
                                    {
                                        lstMessage.Add(strLog);
                                        List<B2BIMPRCMInvoices> lstTempInvalid = lstInward.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                        foreach (var item in lstTempInvalid)
                                        {
                                            item.iStatus = 0;
                                        }
                                    }
                                    StrInv = strInv;
                                    StrV = strV;
                                }
                            }
                            if (lstInward.Count > 0)
                            {
                                // Rows at iStatus 0 go to lstTempLF and those at 1 form
                                // lstInwardValid; rows with any other status are in neither list.
                                lstTempLF = lstTempLF.Concat(lstInward.Where(data => data.iStatus == 0).ToList()).ToList();
                                lstInwardValid = lstInward.Where(data => data.iStatus == 1).ToList();

                                // Under GSTDBCreation.bLyte_Version, valid documents are also
                                // recorded in lstSelected.
                                if (GSTDBCreation.bLyte_Version)
                                {
                                    lstTempSelected = lstInwardValid.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                    lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                }
                                // A zero-rated line without a taxable value takes the invoice
                                // value. Example: Rate 0, TaxableValue 0 and InvValue 500 give
                                // TaxableValue 500.
                                foreach (var item in lstInwardValid)
                                {
                                    if (item.TaxableValue == 0 && item.Rate == 0)
                                    {
                                        item.TaxableValue = item.InvValue;
                                    }
                                }
                                lstVouchers = lstVouchers.Concat(lstInwardValid.Select(data => new VoucherDocs() { VName = data.VName, InvNo = data.InvNo }).ToList()).ToList();//For Validation Process
                            }
                        }
                    }
                }

                // The remaining work runs only when some valid inward row has a TypeofPurchase
                // containing "Capital". Otherwise the reason is logged and the run ends with at
                // most the Rule37 row, without querying sales or notes.
                List<B2BIMPRCMInvoices> lstCapitalGoodsCheck = lstInwardValid.Where(data => !string.IsNullOrEmpty(data.TypeofPurchase) && data.TypeofPurchase.Contains("Capital")).ToList();
                if (!(lstCapitalGoodsCheck.Count > 0))
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR9] FillGSTR3BData : No Capital Goods");
                    return lstGST3B;
                }

                //Sales Start
                List<VoucherMapping> lstSDOutward = lstTempSD.Where(data => data.sRetrunName != "Inward").ToList();
                // Outward pass over the mappings that were never marked inward. It mirrors the
                // inward loop, but builds sales and export columns and fills dtsSPt and dtUnReg.
                // Unlike the inward loop, its failure paths return lstGST3B, so an already added
                // Rule37 row survives.
                for (int iOutSection = 0; iOutSection < lstSDOutward.Count; iOutSection++)
                {
                    iVoucherType = lstSDOutward[iOutSection].iVoucherType;
                    sSectionName = lstSDOutward[iOutSection].sSectionName;
                    sRetrunName = lstSDOutward[iOutSection].sRetrunName;

                    // Voucher types also present among the DN-Purchase GSTIN-validating mappings
                    // are skipped, including those mappings themselves, which were never marked
                    // inward and so appear in this list.
                    if (lstSDOutward.Where(data1 => data1.iVoucherType == iVoucherType && lstPurReverseChargeURDealer.Exists(data2 => data2.iVoucherType == data1.iVoucherType)).Count() > 0)
                    {
                        continue;
                    }

                    // The SQL fragments are reset for each section, exactly as in the inward loop.
                    int iBusinessType = -1;
                    sStateCode = string.Empty;
                    StrExtraWhere = string.Empty;
                    StrExtraColumns = string.Empty;
                    StrExtraGroupBy = string.Empty;

                    switch (sSectionName)
                    {
                        case "B2B":
                            {
                                iBusinessType = 0;
                                break;
                            }

                        case "B2C":
                            {
                                iBusinessType = 1;
                                break;
                            }

                        case "EXP":
                            {
                                iBusinessType = 2;
                                break;
                            }

                        case "IMP":
                            {
                                iBusinessType = 3;
                                break;
                            }
                    }

                    // A null mapping list ends the run here, returning the rows gathered so far.
                    lstEcom = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVoucherType, sSectionName, ref sMsg);
                    if (lstEcom == null)
                    {
                        return lstGST3B;
                    }

                    lstEcom = lstEcom.GroupBy(t => new { t.sRetrunName, t.sSectionName, t.sColumn }).Select(g => g.First()).ToList();

                    lstGRBTotal = lstGRBTotal.Concat(lstEcom.Where(data => data.sDictDesc == "GRB.TOTAL")).ToList();

                    // Same business-type filtering as the inward loop, with a negative
                    // GetBusinessTypeFrom answer returning the current list. The counts against
                    // lstGRBTemp see inward mappings only.
                    if (iBusinessType > -1)
                    {
                        int iBTypeFrom = objBLPref.GetBusinessTypeFrom(iCompId, iVoucherType, ref sMsg);
                        if (!(iBTypeFrom > -1))
                        {
                            return lstGST3B;
                        }

                        if (lstGRBTemp.Where(data => data.iVoucherType == iVoucherType && data.bBTypeselection == true).Count() > 1)
                        {
                            if (iBTypeFrom == 0)
                            {
                                StrExtraColumns += ",0 LogType,CASE WHEN (ISNULL(theader.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                                StrExtraGroupBy += " ,theader.BusinessTypes";
                                if (!(sRetrunName == "Inward") || !(sSectionName == "B2B"))
                                {
                                    if (sSectionName == "EXP")
                                    {
                                        StrExtraWhere = " and ((ISNULL(theader.ex_tp,0) = 4 and ISNULL(theader.BusinessTypes,0) = 0) or (ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) ";
                                    }
                                    else
                                    {
                                        if (lstGRBTemp.Where(data1 => data1.iVoucherType == iVoucherType && data1.sSectionName == "B2C").Count() > 0)
                                        {
                                            StrExtraWhere = " and (ISNULL(theader.ex_tp,0) != 4) and (ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " AND ISNULL(bookac.TypeofTaxpayers, 0) != 8 AND ISNULL(bookac.TypeofTaxpayers, 0) != 14) ";
                                        }
                                        else
                                        {
                                            StrExtraWhere = " and ISNULL(theader.BusinessTypes, 0) = " + iBusinessType.ToString() + " ";
                                        }
                                    }
                                }
                                else if (sRetrunName == "Inward" && sSectionName == "B2B")
                                {
                                    if (lstSD.Where(data1 => data1.bValidateGSTIN == true).ToList().Count() > 0)
                                    {
                                        StrExtraWhere = StrExtraWhere + " and (theader.BusinessTypes = " + iBusinessType.ToString() + " " + (iBusinessType != 0 ? ")" : " or theader.BusinessTypes IS NULL) and (theader.BusinessTypes != 3)");
                                    }
                                }
                            }
                            else
                            {
                                StrExtraColumns += ",1 LogType,CASE WHEN (ISNULL(bookac.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(bookac.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(bookac.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                                StrExtraGroupBy += " ,bookac.BusinessTypes";
                                if (!(sRetrunName == "Inward") || !(sSectionName == "B2B"))
                                {
                                    if (sSectionName == "EXP")
                                    {
                                        StrExtraWhere = " and ((ISNULL(theader.ex_tp,0) = 4 and ISNULL(bookac.BusinessTypes,0) = 0) or (ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString() + " OR (ISNULL(bookac.TypeofTaxpayers, 0) = 8 OR ISNULL(bookac.TypeofTaxpayers, 0) = 14))) ";
                                    }
                                    else
                                    {
                                        if (lstGRBTemp.Where(data1 => data1.iVoucherType == iVoucherType && data1.sSectionName == "B2C").Count() > 0)
                                        {
                                            StrExtraWhere = " and (ISNULL(theader.ex_tp,0) != 4) and (ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString() + " AND ISNULL(bookac.TypeofTaxpayers, 0) != 8 AND ISNULL(bookac.TypeofTaxpayers, 0) != 14) ";
                                        }
                                        else
                                        {
                                            StrExtraWhere = " and ISNULL(bookac.BusinessTypes, 0) = " + iBusinessType.ToString();
                                        }
                                    }
                                }
                                else if (sRetrunName == "Inward" && sSectionName == "B2B")
                                {
                                    if (lstSD.Where(data1 => data1.bValidateGSTIN == true).ToList().Count() > 0)
                                    {
                                        StrExtraWhere = StrExtraWhere + " and (bookac.BusinessTypes = " + iBusinessType.ToString() + " " + (iBusinessType != 0 ? ")" : " or bookac.BusinessTypes IS NULL) and (bookac.BusinessTypes != 3)");
                                    }
                                }
                            }
                        }
                        StrExtraColumns = StrExtraColumns + ",'" + sSectionName + "' as BusinessType";
                    }

                    // B2B and B2C sales carry EcomType OE, invoice type Regular and empty export
                    // fields. Their port code and shipping bill flags are set to 1, so those
                    // checks pass.
                    if (sSectionName == "B2B" || sSectionName == "B2C")
                    {
                        StrExtraColumns += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                        StrExtraColumns += " ,'Regular' as InvType";
                        StrExtraColumns += " ,'' ExportType";
                        StrExtraColumns += " ,'' PortCode,1 ValidPortCode";
                        StrExtraColumns += " ,'' ShippingBillNo,1 ValidShippingBillNo";
                        StrExtraColumns += " ,'' ShippingBillDate";
                    }
                    else if (sSectionName == "EXP")
                    {
                        // An export whose ex_tp is NULL, 0 or 1 always has a valid place of
                        // supply; for any other ex_tp it needs a positive PlaceofSupply.
                        StrExtraColumns += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 1 ELSE (CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END) END as ValidPlaceofSupply";
                        // InvType maps ex_tp as follows: NULL or 0 to WPAY, 1 to WOPAY, 2 and 3 to
                        // the two SEZ texts, 4 to Deemed Exp, and anything else to an empty
                        // string. ExportType is EXP for NULL, 0 or 1 and B2B otherwise.
                        StrExtraColumns += " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0)) THEN 'WPAY' WHEN (theader.ex_tp = 1) THEN 'WOPAY' WHEN (theader.ex_tp = 2) THEN 'SEZ supplies with payment' WHEN(theader.ex_tp = 3) THEN 'SEZ supplies without payment' WHEN(theader.ex_tp = 4) THEN 'Deemed Exp' ELSE '' END as InvType ";
                        StrExtraColumns += " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 'EXP' ELSE 'B2B' END as ExportType ";
                        // A port code is required only when ex_tp is 0, 1 or NULL, with NULL read
                        // as 0. A non-empty shipping bill number is flagged valid whatever ex_tp
                        // is.
                        StrExtraColumns += " ,ISNULL(theader.sbpcode,'') PortCode,CASE WHEN (ISNULL(theader.sbpcode,'') <> '' OR ISNULL(theader.ex_tp,0) NOT IN (0,1)) then 1 else 0 END ValidPortCode ";
                        StrExtraColumns += " ,ISNULL(theader.sbnum,'') ShippingBillNo,CASE WHEN (ISNULL(theader.sbnum,'') <> '') then 1 else 0 END ValidShippingBillNo ";
                        StrExtraColumns += " ,dbo.fGST_GetDate(theader.sbdt) ShippingBillDate ";
                        // Every header column that StrExtraColumns reads is also appended to StrExtraGroupBy
                        // here. The two fragments are passed together and must be extended
                        // together.
                        StrExtraGroupBy += " ,theader.ex_tp,theader.sbpcode,theader.sbnum,theader.sbdt ";
                    }

                    // Same narrowing to the eleven listed descriptions as in the inward loop; an
                    // empty result ends the run with the current list.
                    lstEcom = lstEcom.GroupBy(t => t.sDictDesc).Select(g => g.First()).ToList();

                    List<string> lstFlds = new List<string>();
                    lstFlds.Add("crt");
                    lstFlds.Add("camt");
                    lstFlds.Add("srt");
                    lstFlds.Add("samt");
                    lstFlds.Add("irt");
                    lstFlds.Add("iamt");
                    lstFlds.Add("csrt");
                    lstFlds.Add("csamt");
                    lstFlds.Add("txval");
                    lstFlds.Add("roundoff");
                    lstFlds.Add("roundoffamt");
                    lstEcom = lstEcom.Where(data => lstFlds.Contains(data.sDictDesc) == true).ToList();

                    if (lstEcom.Count <= 0)
                    {
                        return lstGST3B;
                    }

                    // Sales sections feed dtsSPt through the same clone-then-merge step used for
                    // purchases.
                    if ((sSectionName == "B2B" || sSectionName == "B2C" || sSectionName == "EXP") && sRetrunName != "Inward")
                    {
                        DataTable dtTemp = objGSTR3B.Get3BSalesInvoicesforOutwardSupplies(iCompId, bIsTransSubLedger, objPref, iVoucherType, sSectionName, lstEcom, sDateWhere, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, objPref.bReportUOM, 0, ref sMsg);
                        if (dtTemp != null)
                        {
                            if (dtTemp.Rows.Count > 0)
                            {
                                if (!(dtsSPt.Columns.Count > 0))
                                {
                                    dtsSPt = dtTemp.Clone();
                                }
                                dtsSPt.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                dtsSPt.AcceptChanges();
                            }
                        }
                    }

                    // Note sections get an empty FiledDate column only when the fragments do not
                    // already contain one. Their results go to dtUnReg.
                    if (sSectionName == "CN-Sales" || sSectionName == "DN-Sales" || sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                    {
                        if (!(StrExtraColumns.Contains("FiledDate")))
                        {
                            StrExtraColumns += ",'' FiledDate";
                        }
                        DataTable dtTemp = objGSTR3B.Get3BCDNRInvoicesforOutwardSupplies(iCompId, bIsTransSubLedger, objPref, iVoucherType, sSectionName, lstEcom, sDateWhere, objPref.iTag, iTagSelectedvalue, StrWhere, StrExtraWhere, iBusinessType, sStateCode, StrExtraColumns, StrExtraGroupBy, 0, ref sMsg, false, 0, false);
                        if (dtTemp != null)
                        {
                            if (dtTemp.Rows.Count > 0)
                            {
                                if (!(dtUnReg.Columns.Count > 0))
                                {
                                    dtUnReg = dtTemp.Clone();
                                }
                                dtUnReg.Merge(dtTemp, true, MissingSchemaAction.Ignore);
                                dtUnReg.AcceptChanges();
                            }
                        }
                    }
                }

                // Business-type checks for voucher types mapped to several sections. At this point
                // lstSD holds the inward sections; mappings that validate GSTIN move to lstS3 and
                // are left out of the loop.
                if (lstSD.Count > 0)
                {
                    List<VoucherMapping> lstS3 = lstSD.Where(data => data.bValidateGSTIN == true).ToList();
                    lstSD = lstSD.Except(lstSD.Where(data => data.bValidateGSTIN == true).ToList()).ToList();

                    lstV = lstSD;
                    // Distinct positive voucher types among the remaining mappings.
                    List<int> lstiVouchers = lstV.Where(data => data.iVoucherType > 0).Select(data => data.iVoucherType).Distinct().ToList();
                    for (int iVType = 0; iVType < lstiVouchers.Count; iVType++)
                    {
                        sStateCode = string.Empty;
                        StrExtraWhere = string.Empty;
                        StrExtraColumns = string.Empty;
                        StrExtraGroupBy = string.Empty;
                        StrWhere = string.Empty;
                        iVoucherType = lstiVouchers[iVType];
                        // Only voucher types mapped to more than one section are checked.
                        if (lstV.Where(data => data.iVoucherType == iVoucherType).Count() > 1)
                        {
                            string sSectionsAll = string.Empty;
                            int iCheckIsExport = 0;
                            // The allowed business-type codes come from mappings without
                            // bBTypeselection. Example: B2C and EXP mappings give "1,2" and set
                            // iCheckIsExport to 1. An IMP mapping gives "0,3" when lstS3 has a B2B
                            // mapping for the same voucher type, otherwise "3". Other section
                            // names add nothing.
                            List<VoucherMapping> lstTempBTypes = lstV.Where(data => data.iVoucherType == iVoucherType && data.bBTypeselection == false).ToList();
                            if (lstTempBTypes.Count > 0)
                            {
                                foreach (var item in lstTempBTypes)
                                {
                                    string sSections = "-1";
                                    if (item.sSectionName == "B2B")
                                    {
                                        sSections = "0";
                                    }
                                    else if (item.sSectionName == "B2C")
                                    {
                                        sSections = "1";
                                    }
                                    else if (item.sSectionName == "EXP")
                                    {
                                        sSections = "2";
                                        iCheckIsExport = 1;
                                    }
                                    else if (item.sSectionName == "IMP")
                                    {
                                        if (lstS3.Where(data => data.iVoucherType == iVoucherType && data.sSectionName == "B2B").ToList().Count() > 0)
                                        {
                                            sSections = "0,3";
                                        }
                                        else
                                        {
                                            sSections = "3";
                                        }
                                    }
                                    if (!sSections.Equals("-1"))
                                    {
                                        if (string.IsNullOrEmpty(sSectionsAll))
                                        {
                                            sSectionsAll = sSections ?? "";
                                        }
                                        else
                                        {
                                            sSectionsAll = sSectionsAll + "," + sSections;
                                        }
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(sSectionsAll))
                            {
                                sMsg = string.Empty;
                                // A header source (0) falls back to the account source (1) when
                                // the voucher type has no BusinessTypes field.
                                int iCheckBTypes = objBLPref.GetBusinessTypeFrom(iCompId, iVoucherType, ref sMsg);

                                if (iCheckBTypes == 0)
                                {
                                    bool bCheckVouchFld = objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVoucherType, "BusinessTypes", 1, ref sMsg);
                                    if (!(bCheckVouchFld))
                                    {
                                        iCheckBTypes = 1;
                                    }
                                }

                                // Rows returned for the voucher type, period and allowed codes are
                                // merged into dtBusinessType with the usual clone-then-merge step.
                                DataTable dt = objBLGSTR1.GetInvalidBusinessTypeInvoices(iCompId, iVoucherType, sDateWhere, iCheckBTypes, iCheckIsExport, sSectionsAll, 0, ref sMsg, false);
                                if (dt != null)
                                {
                                    if (dt.Rows.Count > 0)
                                    {
                                        if (!(dtBusinessType.Columns.Count > 0))
                                        {
                                            dtBusinessType = dt.Clone();
                                        }
                                        dtBusinessType.Merge(dt, true, MissingSchemaAction.Ignore);
                                        dtBusinessType.AcceptChanges();
                                    }
                                }
                            }
                        }
                    }
                }

                List<InvalidBusinessTypeInvoices> lstInvalidBusinessType = new List<InvalidBusinessTypeInvoices>();
                if (dtBusinessType.Rows.Count > 0)
                {
                    List<DataRow> lstBusinessDataRow = dtBusinessType.AsEnumerable().ToList();
                    lstInvalidBusinessType = ConvertToList<InvalidBusinessTypeInvoices>(dtBusinessType);
                    if (lstInvalidBusinessType.Count > 0)
                    {
                        // Messages from GSTRBusinessTypeLog are appended to lstMessage first; the
                        // loop below then adds its own combined text.
                        List<string> lstCusVenLog = objValidate.GSTRBusinessTypeLog(lstInvalidBusinessType, ref sMsg);

                        if (lstCusVenLog != null)
                        {
                            if (lstCusVenLog.Count > 0)
                            {
                                foreach (string slog in lstCusVenLog)
                                {
                                    lstMessage.Add(slog);
                                }
                            }
                        }

                        List<string> lstTempCus = new List<string>();
                        lstInvalidBusinessType = lstInvalidBusinessType.Distinct().ToList();
                        if (lstInvalidBusinessType.Count > 0)
                        {
                            string strTempCus = string.Empty;
                            for (int i = 0; i < lstInvalidBusinessType.Count; i++)
                            {
                                InvalidBusinessTypeInvoices item = lstInvalidBusinessType[i];
                                // LogType 0 rows give one message per voucher. Other rows give one
                                // message per distinct CustomerVendor, and rows without a name are
                                // skipped. TaxPayersLogType 1 adds Type of Taxpayers to the
                                // wording.
                                if (item.LogType == 0)
                                {
                                    if (item.TaxPayersLogType == 1)
                                    {
                                        strTempCus += "[VoucherType : " + item.VName + " and VoucherNo : " + item.InvNo + "] Business Type/Type of Taxpayers is not valid as per GST preferences mapping." + Environment.NewLine;
                                    }
                                    else
                                    {
                                        strTempCus += "[VoucherType : " + item.VName + " and VoucherNo : " + item.InvNo + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(item.CustomerVendor))
                                    {
                                        if (!lstTempCus.Any(data => data == item.CustomerVendor))
                                        {
                                            lstTempCus.Add(item.CustomerVendor);
                                            string strCusVendorCode = string.Empty;
                                            if (!string.IsNullOrEmpty(item.CustomerVendorCode))
                                            {
                                                strCusVendorCode = " (" + item.CustomerVendorCode + ")";
                                            }
                                            if (item.TaxPayersLogType == 1)
                                            {
                                                strTempCus += "[Account Name : " + item.CustomerVendor + strCusVendorCode + "] Business Type/Type of Taxpayers is not valid as per GST preferences mapping." + Environment.NewLine;
                                            }
                                            else
                                            {
                                                strTempCus += "[Account Name : " + item.CustomerVendor + strCusVendorCode + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                            }
                                        }
                                    }
                                }
                            }
                            // All of these messages are joined into a single lstMessage entry.
                            if (!string.IsNullOrEmpty(strTempCus))
                            {
                                lstMessage.Add(strTempCus);
                            }
                        }
                    }
                }

                if (dtsSPt != null)
                {
                    if (dtsSPt.Rows.Count > 0)
                    {
                        // Sales rows with an empty invoice number are dropped before validation.
                        lstSalesInv = ConvertToList<B2BB2CEXPInvoices>(dtsSPt);
                        lstSalesInv = lstSalesInv.Where(data => data.InvNo != "").ToList();
                        if (lstSalesInv.Count > 0)
                        {
                            lstValidateProduct = lstValidateProduct.Concat(lstSalesInv.Select(data => new ValidateProduct() { HSN = data.HSN, ProdCategory = data.ProdCategory }).ToList()).ToList();
                            if (lstSalesInv.Count > 0)
                            {
                                // Same taxpayer-type override as for purchases, but over outward
                                // B2B mappings. It sets BusinessType to B2B, which moves those
                                // rows into the B2B split below.
                                List<int> lstTaxpayerTemp = lstSalesInv.Select(data => data.TypeofTaxpayers).Distinct().ToList();
                                for (int i = 0; i < lstTaxpayerTemp.Count; i++)
                                {
                                    if (lstTempSD.Where(data => data.sSectionName == "B2B" && data.sRetrunName != "Inward" && data.iTypeofTaxpayers == lstTaxpayerTemp[i]).Count() > 1)
                                    {
                                        bool bTaxpayersSelectAll = lstTempSD.Where(data => data.sSectionName == "B2B" && data.sRetrunName != "Inward" && data.iTypeofTaxpayers == lstTaxpayerTemp[i]).ToList()[0].bBTypeselection;
                                        if (bTaxpayersSelectAll == true)
                                        {
                                            List<B2BB2CEXPInvoices> lstTempU = lstSalesInv.Where(data => data.TypeofTaxpayers == lstTaxpayerTemp[i]).ToList();
                                            lstTempU.ForEach(data => data.BusinessType = "B2B");
                                        }
                                    }
                                }
                            }
                            // Non-GST sales have their tax amounts cleared.
                            List<B2BB2CEXPInvoices> lstNonGSTSales = lstSalesInv.Where(data => data.ProdCategory == "Non-GST").ToList();
                            foreach (var item in lstNonGSTSales)
                            {
                                item.IGSTAmount = 0;
                                item.CGSTAmount = 0;
                                item.SGSTAmount = 0;
                                item.Cess = 0;
                            }
                            lstTempInvoiceAll = lstSalesInv;
                            // Rows are split by BusinessType; rows with any other value are
                            // neither validated nor reported in this method.
                            List<B2BB2CEXPInvoices> lstB2BSales = lstTempInvoiceAll.Where(data => data.BusinessType == "B2B").ToList();
                            List<B2BB2CEXPInvoices> lstB2CSales = lstTempInvoiceAll.Where(data => data.BusinessType == "B2C").ToList();
                            List<B2BB2CEXPInvoices> lstEXPSales = lstTempInvoiceAll.Where(data => data.BusinessType == "EXP").ToList();

                            //B2B Sales
                            if (lstB2BSales.Count > 0)
                            {
                                string StrInv = string.Empty;
                                string StrV = string.Empty;
                                for (int iRow = 0; iRow < lstB2BSales.Count; iRow++)
                                {
                                    // Rows after index 5000 are not validated and keep the iStatus
                                    // they came with.
                                    if (iRow > 5000)
                                    {
                                        break;
                                    }
                                    string strInv = lstB2BSales[iRow].InvNo;
                                    string strV = lstB2BSales[iRow].VName;
                                    // B2B sales get the purchase checks plus a non-positive
                                    // invoice total check, and a product category check that
                                    // Exempted, Non-GST and Nil lines skip. There are no bill or
                                    // bill-of-entry checks.
                                    if (StrInv != strInv || StrV != strV)
                                    {
                                        string strLog = string.Empty;
                                        Boolean bIsValid = true;
                                        if (objBE.IsValidVoucherNo(strInv) == false)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }
                                        List<B2BB2CEXPInvoices> lstTemp = lstB2BSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                        double dTransVal = lstB2BSales.Where(data => data.InvNo == strInv && data.VName == strV).Sum(data => data.InvValue);
                                        for (int j = 0; j < lstTemp.Count; j++)
                                        {
                                            if (lstTemp.Sum(data => data.IGST) > 0 && lstTemp.Sum(data => data.CGST + data.SGST) > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }
                                            if (lstTemp[j].ProdCategory != "Non-GST")
                                            {
                                                if (lstTemp[j].ValidCustomerType == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Customer Type is not valid." + Environment.NewLine;
                                                }
                                                if (!(lstTemp[j].TypeofTaxpayers == 9))
                                                {
                                                    if (lstTemp[j].ProdCategory != "Reverse Charge")
                                                    {
                                                        if (lstTemp[j].ValidGSTIN == 0)
                                                        {
                                                            bIsValid = false;
                                                            string sCusVendorCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                            {
                                                                sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                            }
                                                            // On the sales side, a B2B account without a usable
                                                            // GSTIN always gets the "can not be empty" message.
                                                            lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                        }
                                                        if (lstTemp[j].ValidGSTIN == 1)
                                                        {
                                                            if (objBE.IsValidGSTIN(lstTemp[j].GSTIN) == false)
                                                            {
                                                                bIsValid = false;
                                                                string sCusVendorCode = string.Empty;
                                                                if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                                {
                                                                    sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                                }
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN is not valid." + Environment.NewLine);
                                                            }
                                                        }
                                                    }
                                                }
                                                if (lstTemp[j].ValidTypeofTaxpayers == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                                }
                                            }
                                            // dTransVal is the sum of InvValue across the
                                            // invoice's lines. Example: lines of 500 and -600
                                            // total -100, which fails the check.
                                            if (dTransVal <= 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].ValidPlaceofSupply == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Place of Supply is not selected." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].ValidRate == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Tax Rate is not valid." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].CGST + lstTemp[j].SGST > 0 && lstTemp[j].IGST > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            }
                                            // Exempted, Non-GST and Nil lines are not checked for
                                            // product category.
                                            if (lstTemp[j].ProdCategory != "Exempted" && lstTemp[j].ProdCategory != "Non-GST" && lstTemp[j].ProdCategory != "Nil")
                                            {
                                                if (lstTemp[j].ValidProduct == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Product Category is not valid." + Environment.NewLine;
                                                }
                                            }
                                            if (!(!(string.IsNullOrEmpty(lstTemp[j].HSN)) &&
                                                  (!(String.IsNullOrWhiteSpace(lstTemp[j].HSN))) &&
                                                  objBLGen.GetSpecialCharIndexforHSNSAC(lstTemp[j].HSN) <= -1 &&
                                                  lstTemp[j].HSN.All(Char.IsDigit) && lstTemp[j].HSN.Length <= 8) ||
                                                lstTemp[j].HSN.Length < 2)
                                            {
                                                bIsValid = false;
                                            }
                                            if (!(lstTemp[j].ProdType == "Y") && !(lstTemp[j].ProdType == "Service"))
                                            {
                                                if (string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                                {
                                                    bIsValid = false;
                                                }
                                            }
                                            if (string.IsNullOrEmpty(lstTemp[j].Units.Trim()) && !string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                            {
                                                bIsValid = false;
                                            }
                                            if (bIsValid == false)
                                            {
                                                break;
                                            }
                                        }
                                        if (bIsValid == false)
                                        {
                                            lstMessage.Add(strLog);
                                            List<B2BB2CEXPInvoices> lstTempInvalid = lstB2BSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                            foreach (var item in lstTempInvalid)
                                            {
                                                item.iStatus = 0;
                                            }
                                        }
                                        StrInv = strInv;
                                        StrV = strV;
                                    }
                                }
                                if (lstB2BSales.Count > 0)
                                {
                                    // Valid B2B sales are split. Exempted rows also go to
                                    // lstExemptSupplies. Exempted and Nil rows replace
                                    // lstTempExempt, with only Nil rows added to
                                    // lstOutwardSupplies. Non-GST rows with a non-zero value join
                                    // lstOutwardSupplies. The taxable rows left over are added
                                    // there at the end.
                                    lstB2BInvoices = lstB2BSales.Where(data => data.iStatus == 1).ToList();
                                    if (GSTDBCreation.bLyte_Version)
                                    {
                                        lstTempSelected = lstB2BInvoices.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                        lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                    }
                                    List<B2BB2CEXPInvoices> lstB2BExempt = lstB2BInvoices.Where(data => data.ProdCategory == "Exempted" || data.ProdCategory == "Nil").ToList();
                                    if (lstB2BExempt.Where(data => data.ProdCategory == "Exempted").Count() > 0)
                                    {
                                        lstExemptSupplies = lstExemptSupplies.Concat(lstB2BExempt.Where(data => data.ProdCategory == "Exempted").ToList()).ToList();
                                    }
                                    if (lstB2BExempt.Count > 0)
                                    {
                                        lstTempExempt = lstB2BExempt;
                                        lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2BExempt.Where(data => data.ProdCategory == "Nil")).ToList();
                                    }
                                    List<B2BB2CEXPInvoices> lstB2BNonGST = lstB2BInvoices.Where(data => data.ProdCategory == "Non-GST").ToList();
                                    if (lstB2BNonGST.Count > 0)
                                    {
                                        lstTempNonGST = lstB2BNonGST;
                                        lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2BNonGST.Where(data => data.InvValue != 0)).ToList();
                                    }
                                    // Except removes the same row objects taken from this list,
                                    // leaving only the taxable rows.
                                    lstB2BInvoices = lstB2BInvoices.Except(lstB2BExempt).ToList();
                                    lstB2BInvoices = lstB2BInvoices.Except(lstB2BNonGST).ToList();
                                    if (lstB2BInvoices.Count > 0)
                                    {
                                        lstVouchers = lstVouchers.Concat(lstB2BInvoices.Select(data => new VoucherDocs() { VName = data.VName, InvNo = data.InvNo }).ToList()).ToList();//For Validation Process
                                    }
                                }
                            }

                            //B2C Sales
                            if (lstB2CSales.Count > 0)
                            {
                                // A zero-rated B2C line uses its taxable value as the invoice
                                // value. Example: Rate 0, TaxableValue 800 and InvValue 944 become
                                // InvValue 800.
                                foreach (var item in lstB2CSales)
                                {
                                    if (item.Rate == 0)
                                    {
                                        item.InvValue = item.TaxableValue;
                                    }
                                    else if (item.TaxableValue == 0 && item.Rate == 0)
                                    {
                                        item.TaxableValue = item.InvValue;
                                    }
                                }
                                // A Non-GST B2C line with no positive value falls back to
                                // IndtaGross and then to Gross, setting both the invoice and
                                // taxable value. If neither is positive, the values stay as they
                                // are.
                                List<B2BB2CEXPInvoices> lstB2CNonGST = lstB2CSales.Where(data => data.ProdCategory == "Non-GST").ToList();
                                foreach (var item in lstB2CNonGST)
                                {
                                    item.IGSTAmount = 0;
                                    item.CGSTAmount = 0;
                                    item.SGSTAmount = 0;
                                    item.Cess = 0;
                                    if (item.InvValue <= 0)
                                    {
                                        if (item.IndtaGross > 0)
                                        {
                                            item.InvValue = item.IndtaGross;
                                            item.TaxableValue = item.InvValue;
                                        }
                                        else if (item.Gross > 0)
                                        {
                                            item.InvValue = item.Gross;
                                            item.TaxableValue = item.InvValue;
                                        }
                                    }
                                }
                                // Lines are grouped by InvNo, VType and iPlaceofSupply. The first
                                // line of each group decides between B2CL and B2CS, and its
                                // InvValue is copied to every line of the group.
                                List<B2BB2CEXPInvoices> lstB2CGroup = lstB2CSales.GroupBy(data => new { data.InvNo, data.VType, data.iPlaceofSupply }).Select(g => g.First()).ToList();
                                foreach (var itemGroup in lstB2CGroup)
                                {
                                    bool bB2CL = false;
                                    // B2CL needs a place of supply different from the company's
                                    // and a value beyond 250000 in either direction. Example: with
                                    // company place 5, an invoice to place 7 worth 300000 or
                                    // -260000 is B2CL, one worth exactly 250000 is B2CS, and any
                                    // value to place 5 is B2CS.
                                    if (itemGroup.iPlaceofSupply != iPlaceofSupply && (itemGroup.InvValue > 250000 || itemGroup.InvValue < -250000))
                                    {
                                        bB2CL = true;
                                    }
                                    List<B2BB2CEXPInvoices> lstSameInvoice = lstB2CSales.Where(data => data.InvNo == itemGroup.InvNo && data.VType == itemGroup.VType && data.iPlaceofSupply == itemGroup.iPlaceofSupply).ToList();
                                    foreach (var item in lstSameInvoice)
                                    {
                                        if (bB2CL)
                                        {
                                            item.B2CBType = "B2CL";
                                        }
                                        else
                                        {
                                            item.B2CBType = "B2CS";
                                        }
                                        item.InvValue = itemGroup.InvValue;
                                    }
                                }
                                string StrInv = string.Empty;
                                string StrV = string.Empty;
                                for (int iRow = 0; iRow < lstB2CSales.Count; iRow++)
                                {
                                    // Rows after index 10000 are not validated.
                                    if (iRow > 10000)
                                    {
                                        break;
                                    }
                                    string strInv = lstB2CSales[iRow].InvNo;
                                    string strV = lstB2CSales[iRow].VName;
                                    if (StrInv != strInv || StrV != strV)
                                    {
                                        string strLog = string.Empty;
                                        Boolean bIsValid = true;
                                        if (objBE.IsValidVoucherNo(strInv) == false)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }
                                        List<B2BB2CEXPInvoices> lstTemp = lstB2CSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                        double dTransVal = lstB2CSales.Where(data => data.InvNo == strInv && data.VName == strV).Sum(data => data.InvValue);
                                        for (int j = 0; j < lstTemp.Count; j++)
                                        {
                                            if (lstTemp.Sum(data => data.IGST) > 0 && lstTemp.Sum(data => data.CGST + data.SGST) > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }
                                            if (lstTemp[j].ProdCategory != "Non-GST")
                                            {
                                                // Customer type is checked only on lines going to
                                                // another place of supply with a value above 250000,
                                                // so a negative B2CL value skips this check.
                                                if (lstTemp[j].iPlaceofSupply != iPlaceofSupply && lstTemp[j].InvValue > 250000)
                                                {
                                                    if (lstTemp[j].ValidCustomerType == 0)
                                                    {
                                                        bIsValid = false;
                                                        strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Customer Type is not valid." + Environment.NewLine;
                                                    }
                                                }
                                                if (!(lstTemp[j].TypeofTaxpayers == 9))
                                                {
                                                    if (lstTemp[j].ProdCategory != "Reverse Charge")
                                                    {
                                                        // A B2C row with ValidGSTIN 0 fails with a "GSTIN
                                                        // must be empty" account message.
                                                        if (lstTemp[j].ValidGSTIN == 0)
                                                        {
                                                            bIsValid = false;
                                                            string sCusVendorCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                            {
                                                                sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                            }
                                                            lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN must be empty." + Environment.NewLine);
                                                        }
                                                    }
                                                }
                                                if (lstTemp[j].ValidTypeofTaxpayers == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                                }
                                            }
                                            // Only B2CL invoices must have a positive total; B2CS
                                            // totals may be zero or negative.
                                            if (lstTemp[j].B2CBType == "B2CL" && dTransVal <= 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].ValidPlaceofSupply == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Place of Supply is not selected." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].ValidRate == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Tax Rate is not valid." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].CGST + lstTemp[j].SGST > 0 && lstTemp[j].IGST > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                            }
                                            if (lstTemp[j].ProdCategory != "Exempted" && lstTemp[j].ProdCategory != "Non-GST" && lstTemp[j].ProdCategory != "Nil")
                                            {
                                                if (lstTemp[j].ValidProduct == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Product Category is not valid." + Environment.NewLine;
                                                }
                                            }
                                            if (!(!(string.IsNullOrEmpty(lstTemp[j].HSN)) &&
                                                  (!(String.IsNullOrWhiteSpace(lstTemp[j].HSN))) &&
                                                  objBLGen.GetSpecialCharIndexforHSNSAC(lstTemp[j].HSN) <= -1 &&
                                                  lstTemp[j].HSN.All(Char.IsDigit) && lstTemp[j].HSN.Length <= 8) ||
                                                lstTemp[j].HSN.Length < 2)
                                            {
                                                bIsValid = false;
                                            }
                                            if (!(lstTemp[j].ProdType == "Y") && !(lstTemp[j].ProdType == "Service"))
                                            {
                                                if (string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                                {
                                                    bIsValid = false;
                                                }
                                            }
                                            if (string.IsNullOrEmpty(lstTemp[j].Units.Trim()) && !string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                            {
                                                bIsValid = false;
                                            }
                                            if (bIsValid == false)
                                            {
                                                break;
                                            }
                                        }
                                        if (bIsValid == false)
                                        {
                                            lstMessage.Add(strLog);
                                            List<B2BB2CEXPInvoices> lstTempInvalid = lstB2CSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                            foreach (var item in lstTempInvalid)
                                            {
                                                item.iStatus = 0;
                                            }
                                        }
                                        StrInv = strInv;
                                        StrV = strV;
                                    }
                                }
                            }
                            if (lstB2CSales.Count > 0)
                            {
                                lstB2CInvoices = lstB2CSales.Where(data => data.iStatus == 1).ToList();
                                if (GSTDBCreation.bLyte_Version)
                                {
                                    lstTempSelected = lstB2CInvoices.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                    lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                }
                                // Lines with a negative quantity get negative amounts. Example:
                                // Quantity -2, TaxableValue 1000 and InvValue 1180 become -1000
                                // and -1180. Amounts that are already negative or zero stay as
                                // they are.
                                foreach (var item in lstB2CInvoices)
                                {
                                    if (item.Quantity < 0)
                                    {
                                        if (item.TaxableValue > 0)
                                        {
                                            item.TaxableValue = item.TaxableValue * -1;
                                        }
                                        if (item.InvValue > 0)
                                        {
                                            item.InvValue = item.InvValue * -1;
                                        }
                                    }
                                }
                                // Same split as for B2B, except that lstTempExempt and
                                // lstTempNonGST are extended here rather than replaced.
                                List<B2BB2CEXPInvoices> lstB2CExempt = lstB2CInvoices.Where(data => data.ProdCategory == "Exempted" || data.ProdCategory == "Nil").ToList();
                                if (lstB2CExempt.Where(data => data.ProdCategory == "Exempted").Count() > 0)
                                {
                                    lstExemptSupplies = lstExemptSupplies.Concat(lstB2CExempt.Where(data => data.ProdCategory == "Exempted").ToList()).ToList();
                                }
                                if (lstB2CExempt.Count > 0)
                                {
                                    lstTempExempt = lstTempExempt.Concat(lstB2CExempt).ToList();
                                    lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2CExempt.Where(data => data.ProdCategory == "Nil")).ToList();
                                }
                                List<B2BB2CEXPInvoices> lstB2CNonGSTInv = lstB2CInvoices.Where(data => data.ProdCategory == "Non-GST").ToList();
                                if (lstB2CNonGSTInv.Count > 0)
                                {
                                    lstTempNonGST = lstTempNonGST.Concat(lstB2CNonGSTInv).ToList();
                                    lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2CNonGSTInv.Where(data => data.InvValue != 0)).ToList();
                                }
                                lstB2CInvoices = lstB2CInvoices.Except(lstB2CExempt).ToList();
                                lstB2CInvoices = lstB2CInvoices.Except(lstB2CNonGSTInv).ToList();
                                if (lstB2CInvoices.Count > 0)
                                {
                                    lstVouchers = lstVouchers.Concat(lstB2CInvoices.Select(data => new VoucherDocs() { VName = data.VName, InvNo = data.InvNo }).ToList()).ToList();//For Validation Process
                                }
                            }

                            //Export Sales
                            if (lstEXPSales.Count > 0)
                            {
                                string StrInv = string.Empty;
                                string StrV = string.Empty;
                                // Export rows have no row cap.
                                for (int iRow = 0; iRow < lstEXPSales.Count; iRow++)
                                {
                                    string strInv = lstEXPSales[iRow].InvNo;
                                    string strV = lstEXPSales[iRow].VName;
                                    if (StrInv != strInv || StrV != strV)
                                    {
                                        string strLog = string.Empty;
                                        Boolean bIsValid = true;
                                        if (objBE.IsValidVoucherNo(strInv) == false)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }
                                        List<B2BB2CEXPInvoices> lstTemp = lstEXPSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                        double dTransVal = lstEXPSales.Where(data => data.InvNo == strInv && data.VName == strV).Sum(data => data.InvValue);
                                        for (int j = 0; j < lstTemp.Count; j++)
                                        {
                                            if (lstTemp.Sum(data => data.IGST) > 0 && lstTemp.Sum(data => data.CGST + data.SGST) > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }
                                            if (lstTemp[j].ProdCategory != "Non-GST")
                                            {
                                                if (lstTemp[j].ValidCustomerType == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Customer Type is not valid." + Environment.NewLine;
                                                }
                                                if (!(lstTemp[j].TypeofTaxpayers == 9))
                                                {
                                                    if (lstTemp[j].ProdCategory != "Reverse Charge")
                                                    {
                                                        if (lstTemp[j].ValidGSTIN == 0)
                                                        {
                                                            bIsValid = false;
                                                            string sCusVendorCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                            {
                                                                sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                            }
                                                            // For export rows, TypeofTaxpayers 8 or 14 requires
                                                            // a GSTIN and checks its format; other taxpayer
                                                            // types must have none.
                                                            if (lstTemp[j].TypeofTaxpayers == 8 || lstTemp[j].TypeofTaxpayers == 14)
                                                            {
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                            }
                                                            else
                                                            {
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN must be empty." + Environment.NewLine);
                                                            }
                                                        }
                                                        else if (lstTemp[j].ValidGSTIN == 1 && (lstTemp[j].TypeofTaxpayers == 8 || lstTemp[j].TypeofTaxpayers == 14))
                                                        {
                                                            string sCusVendorCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                            {
                                                                sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                            }
                                                            if (objBE.IsValidGSTIN(lstTemp[j].GSTIN) == false)
                                                            {
                                                                bIsValid = false;
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN is not valid." + Environment.NewLine);
                                                            }
                                                        }
                                                    }
                                                }
                                                if (lstTemp[j].ValidTypeofTaxpayers == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Type of Taxpayers is not valid." + Environment.NewLine;
                                                }
                                            }
                                            // Same non-positive total check as for B2B sales.
                                            if (dTransVal <= 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                            // A non-blank port code longer than 6 characters
                                            // fails, and one of 6 characters or fewer must pass
                                            // objBE.IsValidPortCode. A blank port code is not
                                            // checked here.
                                            if (!string.IsNullOrWhiteSpace(lstTemp[j].PortCode))
                                            {
                                                if (lstTemp[j].PortCode.Length > 6)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Port code length must be below 6 characters." + Environment.NewLine;
                                                }
                                                else if (!objBE.IsValidPortCode(lstTemp[j].PortCode))
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Port Code is not valid." + Environment.NewLine;
                                                }
                                            }
                                            // A non-blank shipping bill number must be 3 to 7
                                            // characters long and pass
                                            // objBE.IsValidShippingBillNo. Example: 12 fails on
                                            // length, while 1234567 goes on to the pattern check.
                                            if (!string.IsNullOrWhiteSpace(lstTemp[j].ShippingBillNo))
                                            {
                                                if (lstTemp[j].ShippingBillNo.Length < 3 || lstTemp[j].ShippingBillNo.Length > 7)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Shipping BillNo. length min 3 and max 7 characters." + Environment.NewLine;
                                                }
                                                else if (!objBE.IsValidShippingBillNo(lstTemp[j].ShippingBillNo))
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Shipping BillNo is not valid." + Environment.NewLine;
                                                }
                                            }
                                            // The rate and tax-mix checks are skipped only for
                                            // zero-rated WPAY rows. Example: Rate 0 with InvType
                                            // WOPAY is still checked.
                                            if (lstTemp[j].Rate != 0 || !(lstTemp[j].InvType == "WPAY"))
                                            {
                                                if (lstTemp[j].ValidRate == 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + " (exp)] Tax Rate is not valid." + Environment.NewLine;
                                                }
                                                if (lstTemp[j].CGST + lstTemp[j].SGST > 0 && lstTemp[j].IGST > 0)
                                                {
                                                    bIsValid = false;
                                                    strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                }
                                            }
                                            if (!(!(string.IsNullOrEmpty(lstTemp[j].HSN)) &&
                                                  (!(String.IsNullOrWhiteSpace(lstTemp[j].HSN))) &&
                                                  objBLGen.GetSpecialCharIndexforHSNSAC(lstTemp[j].HSN) <= -1 &&
                                                  lstTemp[j].HSN.All(Char.IsDigit) && lstTemp[j].HSN.Length <= 8) ||
                                                lstTemp[j].HSN.Length < 2)
                                            {
                                                bIsValid = false;
                                            }
                                            if (!(lstTemp[j].ProdType == "Y") && !(lstTemp[j].ProdType == "Service"))
                                            {
                                                if (string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                                {
                                                    bIsValid = false;
                                                }
                                            }
                                            if (string.IsNullOrEmpty(lstTemp[j].Units.Trim()) && !string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                            {
                                                bIsValid = false;
                                            }
                                            if (bIsValid == false)
                                            {
                                                break;
                                            }
                                        }
                                        if (bIsValid == false)
                                        {
                                            lstMessage.Add(strLog);
                                            List<B2BB2CEXPInvoices> lstTempInvalid = lstEXPSales.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                            foreach (var item in lstTempInvalid)
                                            {
                                                item.iStatus = 0;
                                            }
                                        }
                                        StrInv = strInv;
                                        StrV = strV;
                                    }
                                }
                                if (lstEXPSales.Count > 0)
                                {
                                    // For valid export rows, zero-rated rows without a taxable
                                    // value take the invoice value. Exempted rows go to
                                    // lstExemptSupplies and Nil rows to lstOutwardSupplies; Normal
                                    // rows are added there at the end.
                                    lstEXPInvoices = lstEXPSales.Where(data => data.iStatus == 1).ToList();
                                    if (GSTDBCreation.bLyte_Version)
                                    {
                                        lstTempSelected = lstEXPInvoices.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                        lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                    }
                                    foreach (var item in lstEXPInvoices)
                                    {
                                        if (item.TaxableValue == 0 && item.Rate == 0)
                                        {
                                            item.TaxableValue = item.InvValue;
                                        }
                                    }
                                    List<B2BB2CEXPInvoices> lstEXPExempt = lstEXPInvoices.Where(data => data.ProdCategory == "Exempted").ToList();
                                    if (lstEXPExempt.Count > 0)
                                    {
                                        lstExemptSupplies = lstExemptSupplies.Concat(lstEXPExempt).ToList();
                                    }
                                    List<B2BB2CEXPInvoices> lstEXPNil = lstEXPInvoices.Where(data => data.ProdCategory == "Nil").ToList();
                                    if (lstEXPNil.Count > 0)
                                    {
                                        lstOutwardSupplies = lstOutwardSupplies.Concat(lstEXPNil).ToList();
                                    }
                                    if (lstEXPInvoices.Count > 0)
                                    {
                                        lstVouchers = lstVouchers.Concat(lstEXPInvoices.Select(data => new VoucherDocs() { VName = data.VName, InvNo = data.InvNo }).ToList()).ToList();//For Validation Process
                                    }
                                }
                            }
                        }
                    }
                }

                //Credit Note/ Debit Note
                if (dtUnReg != null)
                {
                    if (dtUnReg.Rows.Count > 0)
                    {
                        // Notes are split by voucher type. Those outside lstCombVoucher are
                        // rewritten with a lower-case AdjInvNo, ValidGSTIN 1, PurType 1 and
                        // InwardSupplyType B2BUR, then appended after the others.
                        List<CDNRCDNURInvoices> lstTempCDNRInv = ConvertToList<CDNRCDNURInvoices>(dtUnReg);
                        List<CDNRCDNURInvoices> lstCDNRInvo = new List<CDNRCDNURInvoices>();

                        lstCDNRInvo = lstTempCDNRInv.Where(data => lstCombVoucher.Exists(data1 => data1.ID == data.iVoucherType) == false).ToList();
                        lstTempCDNRInv = lstTempCDNRInv.Except(lstCDNRInvo).ToList();
                        if (lstCDNRInvo.Count > 0)
                        {
                            foreach (var item in lstCDNRInvo)
                            {
                                item.AdjInvNo = item.AdjInvNo.ToLower();
                                // Forcing ValidGSTIN to 1 means these notes never get the "GSTIN
                                // can not be empty" message; a B2B one still has its GSTIN format
                                // checked.
                                item.ValidGSTIN = 1;
                                item.PurType = 1;
                                item.InwardSupplyType = "B2BUR";
                            }
                        }
                        lstTempCDNRInv = lstTempCDNRInv.Concat(lstCDNRInvo).ToList();
                        if (lstTempCDNRInv.Count > 0)
                        {
                            lstValidateProduct = lstValidateProduct.Concat(lstTempCDNRValidate.Where(data => data.iStatus == 1).Select(data => new ValidateProduct() { HSN = data.HSN, ProdCategory = data.ProdCategory }).ToList()).ToList();
                            List<CDNRCDNURInvoices> lstNotesWithoutRef = new List<CDNRCDNURInvoices>();
                            List<CDNRCDNURInvoices> lstNotesWithRef = new List<CDNRCDNURInvoices>();
                            // Notes are split by whether they reference an original document.
                            // Those without a reference must also have a non-empty invoice number;
                            // referenced ones are not filtered that way.
                            lstNotesWithoutRef = lstTempCDNRInv.Where(data => string.IsNullOrEmpty(data.RefAdjNo)).ToList();
                            lstNotesWithoutRef = lstNotesWithoutRef.Where(data => data.InvNo != "").ToList();
                            lstNotesWithRef = lstTempCDNRInv.Where(data => !string.IsNullOrEmpty(data.RefAdjNo)).ToList();
                            List<CDNRCDNURInvoices> lstRefundNotes;
                            if (lstNotesWithRef.Count > 0)
                            {
                                // For each voucher type of referenced notes, BusinessType is set
                                // from the mappings. With no mapping, the query value stays. With
                                // one mapping, its section is used directly, or for EXP and IMP
                                // the referenced invoice's type. With several, the referenced
                                // invoice decides unless the first mapping has bBTypeselection.
                                List<int> lstTempBType = lstNotesWithRef.Select(data => data.iVoucherType).Distinct().ToList();
                                for (int i = 0; i < lstTempBType.Count; i++)
                                {
                                    if (lstTempSD.Where(data => data.iVoucherType == lstTempBType[i]).Count() == 0)
                                    {
                                    }
                                    else if (lstTempSD.Where(data => data.iVoucherType == lstTempBType[i]).Count() == 1)
                                    {
                                        string sBType = lstTempSD.Where(data => data.iVoucherType == lstTempBType[i]).ToList()[0].sSectionName;
                                        if (!string.IsNullOrEmpty(sBType))
                                        {
                                            if (sBType == "B2B" || sBType == "B2C")
                                            {
                                                List<CDNRCDNURInvoices> lstTempNotes = lstNotesWithRef.Where(data => data.iVoucherType == lstTempBType[i]).ToList();
                                                lstTempNotes.ForEach(data => data.BusinessType = sBType);
                                            }
                                            else if (sBType == "EXP" || sBType == "IMP")
                                            {
                                                // One lookup is made per distinct referenced
                                                // document, and the result is applied to every note
                                                // with the same voucher type and reference.
                                                List<CDNRCDNURInvoices> lstRefNotes = lstNotesWithRef.Where(data => data.iVoucherType == lstTempBType[i]).GroupBy(data => new { data.iVoucherType, data.RefAdjNo }).Select(g => g.First()).ToList();
                                                foreach (var note in lstRefNotes)
                                                {
                                                    sMsg = string.Empty;
                                                    List<AdjustedInvoiceData> lstEIData = new List<AdjustedInvoiceData>();
                                                    // Single quotes in the reference are doubled so the
                                                    // number stays a single SQL string literal. Example:
                                                    // A'1 becomes 'A''1'. The year id here comes from
                                                    // GetiYearID.iYearID rather than from iYearID.
                                                    StrExtraWhere = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + lstTempBType[i].ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + (note.RefAdjNo ?? string.Empty).Replace("'", "''") + "'";
                                                    if (sBType == "IMP")
                                                    {
                                                        // IMP and EXP pass different flags to
                                                        // GetAdjustedInvoiceData. When no data comes back,
                                                        // the notes fall back to the mapping's section name.
                                                        lstEIData = objBLGSTR1.GetAdjustedInvoiceData(iCompId, 1, false, lstTempBType[i], StrExtraWhere, ref sMsg, bIsTransSubLedger);
                                                    }
                                                    else
                                                    {
                                                        lstEIData = objBLGSTR1.GetAdjustedInvoiceData(iCompId, 1, true, lstTempBType[i], StrExtraWhere, ref sMsg, bIsTransSubLedger);
                                                    }
                                                    List<CDNRCDNURInvoices> lstSameNotes = lstNotesWithRef.Where(data => data.iVoucherType == note.iVoucherType && data.RefAdjNo == note.RefAdjNo).ToList();
                                                    lstSameNotes.ForEach(data => data.BusinessType = (lstEIData != null && lstEIData.Count > 0) ? lstEIData[0].BusinessType : sBType);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With several mappings, the first one's bBTypeselection
                                        // decides. When it is false, the referenced invoice
                                        // supplies the type, using the EXP flag if any mapping of
                                        // the voucher type is EXP; notes whose invoice is not
                                        // found keep their value.
                                        bool bBTypeSelectAll = lstTempSD.Where(data => data.iVoucherType == lstTempBType[i]).ToList()[0].bBTypeselection;
                                        if (!bBTypeSelectAll)
                                        {
                                            List<CDNRCDNURInvoices> lstRefNotes = lstNotesWithRef.Where(data => data.iVoucherType == lstTempBType[i]).GroupBy(data => new { data.iVoucherType, data.RefAdjNo }).Select(g => g.First()).ToList();
                                            foreach (var note in lstRefNotes)
                                            {
                                                sMsg = string.Empty;
                                                List<AdjustedInvoiceData> lstEIData = new List<AdjustedInvoiceData>();
                                                StrExtraWhere = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + lstTempBType[i].ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + (note.RefAdjNo ?? string.Empty).Replace("'", "''") + "'";
                                                if (lstTempSD.Where(data => data.iVoucherType == lstTempBType[i] && data.sSectionName == "EXP").Count() > 0)
                                                {
                                                    lstEIData = objBLGSTR1.GetAdjustedInvoiceData(iCompId, 0, true, lstTempBType[i], StrExtraWhere, ref sMsg, bIsTransSubLedger);
                                                }
                                                else
                                                {
                                                    lstEIData = objBLGSTR1.GetAdjustedInvoiceData(iCompId, 0, false, lstTempBType[i], StrExtraWhere, ref sMsg, bIsTransSubLedger);
                                                }
                                                List<CDNRCDNURInvoices> lstSameNotes = lstNotesWithRef.Where(data => data.iVoucherType == note.iVoucherType && data.RefAdjNo == note.RefAdjNo).ToList();
                                                lstSameNotes.ForEach(data =>
                                                {
                                                    if (lstEIData != null && lstEIData.Count > 0)
                                                    {
                                                        data.BusinessType = lstEIData[0].BusinessType;
                                                    }
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // When it is true, every note takes the first section
                                            // name that lstSD has for the voucher type, or null
                                            // when lstSD has none.
                                            List<CDNRCDNURInvoices> lstTempNotes = lstNotesWithRef.Where(data => data.iVoucherType == lstTempBType[i]).ToList();
                                            lstTempNotes.ForEach(data => data.BusinessType = lstSD.Where(data1 => data1.iVoucherType == lstTempBType[i]).Select(data1 => data1.sSectionName).FirstOrDefault());
                                        }
                                    }
                                }
                            }
                            // Referenced notes come first, followed by unreferenced ones.
                            lstTempCDNRInv = lstNotesWithRef;
                            lstTempCDNRInv = lstTempCDNRInv.Concat(lstNotesWithoutRef).ToList();
                            lstRefundNotes = new List<CDNRCDNURInvoices>();
                            // Notes with a positive RefAdjVType take their tax split from receipts
                            // below and are appended after the rest of the notes.
                            lstRefundNotes = lstTempCDNRInv.Where(data => data.RefAdjVType > 0).ToList();
                            lstTempCDNRInv = lstTempCDNRInv.Except(lstRefundNotes).ToList();
                            if (lstRefundNotes.Count > 0)
                            {
                                List<CDNRCDNURInvoices> lstTurnoverNotes = new List<CDNRCDNURInvoices>();
                                // Refund notes whose GSTIN matches a non-empty GSTIN in
                                // lstTempTurnForAll are taken out of the refund set. Since they
                                // were already removed from lstTempCDNRInv, they drop out of the
                                // note data entirely.
                                if (lstTempTurnForAll != null)
                                {
                                    if (lstTempTurnForAll.Count > 0)
                                    {
                                        lstTempTurnForAll = lstTempTurnForAll.Where(data => data.GSTIN != "").ToList();
                                        if (lstTempTurnForAll.Count > 0)
                                        {
                                            foreach (var turnover in lstTempTurnForAll)
                                            {
                                                lstTurnoverNotes = lstTurnoverNotes.Concat(lstRefundNotes.Where(data => data.GSTIN == turnover.GSTIN).ToList()).ToList();
                                            }
                                        }
                                    }
                                }
                                if (lstTurnoverNotes.Count > 0)
                                {
                                    lstRefundNotes = lstRefundNotes.Except(lstTurnoverNotes).ToList();
                                }
                            }
                            if (lstRefundNotes.Count > 0)
                            {
                                foreach (var item in lstRefundNotes)
                                {
                                    sStateCode = string.Empty;
                                    // The receipt lookup gets the note's value and its gross
                                    // total. Example: InvValue 1000 with CGST 90 and SGST 90
                                    // passes 1180. The first returned row replaces the taxable
                                    // value, rate and taxes. A null result zeroes them, while an
                                    // empty list leaves the note's own values.
                                    List<ATADJAT3BInvoices> lstReceiptTaxes = objGSTR3B.GetReceiptTaxesforRefundPayment(iCompId, item.InvValue, item.RefAdjVType, item.RefAdjNo, ref sMsg, item.InvValue + item.CGST + item.SGST + item.IGST + item.Cess);
                                    if (lstReceiptTaxes != null)
                                    {
                                        if (lstReceiptTaxes.Count > 0)
                                        {
                                            item.TaxableValue = lstReceiptTaxes[0].TaxableValue;
                                            item.Rate = lstReceiptTaxes[0].Rate;
                                            item.CGST = lstReceiptTaxes[0].CGSTAmount;
                                            item.SGST = lstReceiptTaxes[0].SGSTAmount;
                                            item.IGST = lstReceiptTaxes[0].IGSTAmount;
                                            item.Cess = lstReceiptTaxes[0].Cess;
                                        }
                                    }
                                    else
                                    {
                                        item.TaxableValue = 0;
                                        item.Rate = 0;
                                        item.CGST = 0;
                                        item.SGST = 0;
                                        item.IGST = 0;
                                        item.Cess = 0;
                                    }
                                }
                                lstTempCDNRInv = lstTempCDNRInv.Concat(lstRefundNotes).ToList();
                            }
                            if (lstTempCDNRInv.Count > 0)
                            {
                                string StrInv = string.Empty;
                                string StrV = string.Empty;
                                // Notes are validated per InvNo and VName like invoices, but with
                                // different checks: GSTIN only when a category is set and it is
                                // not Non-GST, AdjInvNo validity, place of supply except for IMP,
                                // a positive total, HSN and units only when a product is set, and
                                // TypeofPurchase for purchase notes.
                                for (int iRow = 0; iRow < lstTempCDNRInv.Count; iRow++)
                                {
                                    string strInv = lstTempCDNRInv[iRow].InvNo;
                                    string strV = lstTempCDNRInv[iRow].VName;
                                    if (StrInv != strInv || StrV != strV)
                                    {
                                        string strLog = string.Empty;
                                        Boolean bIsValid = true;
                                        if (objBE.IsValidVoucherNo(strInv) == false)
                                        {
                                            bIsValid = false;
                                            strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] Invoice Number is not valid. It exceeds 16 characters or contains other than '-' and '/' characters." + Environment.NewLine;
                                        }
                                        List<CDNRCDNURInvoices> lstTemp = lstTempCDNRInv.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                        double dTransVal = lstTempCDNRInv.Where(data => data.InvNo == strInv && data.VName == strV).Sum(data => data.InvValue);
                                        for (int j = 0; j < lstTemp.Count; j++)
                                        {
                                            if (lstTemp.Sum(data => data.IGST) > 0 && lstTemp.Sum(data => data.CGST + data.SGST) > 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + strV + " and VoucherNo : " + strInv + "] GST does not allow both CGST/SGST and IGST tax rates." + Environment.NewLine;
                                                break;
                                            }
                                            // Rows without a product category skip all GSTIN
                                            // checks.
                                            if (!string.IsNullOrEmpty(lstTemp[j].ProdCategory))
                                            {
                                                if (!(lstTemp[j].TypeofTaxpayers == 9))
                                                {
                                                    if (lstTemp[j].ProdCategory != "Reverse Charge")
                                                    {
                                                        if (lstTemp[j].ValidGSTIN == 0 && lstTemp[j].ProdCategory != "Non-GST")
                                                        {
                                                            bIsValid = false;
                                                            string sCusVendorCode = string.Empty;
                                                            if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                            {
                                                                sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                            }
                                                            if (lstTemp[j].BusinessType == "B2B")
                                                            {
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN can not be empty." + Environment.NewLine);
                                                            }
                                                            else
                                                            {
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN must be empty." + Environment.NewLine);
                                                            }
                                                        }
                                                        if (lstTemp[j].ValidGSTIN == 1 && lstTemp[j].BusinessType == "B2B" && lstTemp[j].ProdCategory != "Non-GST")
                                                        {
                                                            if (objBE.IsValidGSTIN(lstTemp[j].GSTIN) == false)
                                                            {
                                                                bIsValid = false;
                                                                string sCusVendorCode = string.Empty;
                                                                if (!string.IsNullOrEmpty(lstTemp[j].CustomerVendorCode))
                                                                {
                                                                    sCusVendorCode = " (" + lstTemp[j].CustomerVendorCode + ")";
                                                                }
                                                                lstGSTINMessage.Add("[Account Name : " + lstTemp[j].CustomerVendor + sCusVendorCode + "] GSTIN is not valid." + Environment.NewLine);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (lstTemp[j].ValidAdjInvNo == 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Adjustment invoice number is not valid." + Environment.NewLine;
                                            }
                                            // Import notes do not need a place of supply.
                                            if (lstTemp[j].ValidPlaceofSupply == 0 && lstTemp[j].BusinessType != "IMP")
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Place of Supply is not selected." + Environment.NewLine;
                                            }
                                            if (dTransVal <= 0)
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Invoice Value is not valid." + Environment.NewLine;
                                            }
                                            // Notes without a product skip the HSN and unit
                                            // checks.
                                            if (!string.IsNullOrEmpty(lstTemp[j].Product))
                                            {
                                                if (!(!(string.IsNullOrEmpty(lstTemp[j].HSN)) &&
                                                      (!(String.IsNullOrWhiteSpace(lstTemp[j].HSN))) &&
                                                      objBLGen.GetSpecialCharIndexforHSNSAC(lstTemp[j].HSN) <= -1 &&
                                                      lstTemp[j].HSN.All(Char.IsDigit) && lstTemp[j].HSN.Length <= 8) ||
                                                    lstTemp[j].HSN.Length < 2)
                                                {
                                                    bIsValid = false;
                                                }
                                                if (!(lstTemp[j].ProdType == "Y") && !(lstTemp[j].ProdType == "Service"))
                                                {
                                                    if (string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                                    {
                                                        bIsValid = false;
                                                    }
                                                }
                                                if (string.IsNullOrEmpty(lstTemp[j].Units.Trim()) && !string.IsNullOrEmpty(lstTemp[j].FUnits.Trim()))
                                                {
                                                    bIsValid = false;
                                                }
                                            }
                                            // CN-Purchase and DN-Purchase notes must carry a
                                            // TypeofPurchase.
                                            if (string.IsNullOrEmpty(lstTemp[j].TypeofPurchase) && (lstTemp[j].Document == "CN-Purchase" || lstTemp[j].Document == "DN-Purchase"))
                                            {
                                                bIsValid = false;
                                                strLog += "[VoucherType : " + lstTemp[j].VName + " and VoucherNo : " + strInv + "] Type of Purchase is not valid." + Environment.NewLine;
                                            }
                                            if (bIsValid == false)
                                            {
                                                break;
                                            }
                                        }
                                        if (bIsValid == false)
                                        {
                                            lstMessage.Add(strLog);
                                            List<CDNRCDNURInvoices> lstTempInvalid = lstTempCDNRInv.Where(data => data.InvNo == strInv && data.VName == strV).ToList();
                                            foreach (var item in lstTempInvalid)
                                            {
                                                item.iStatus = 0;
                                            }
                                        }
                                        StrInv = strInv;
                                        StrV = strV;
                                    }
                                }
                            }
                            if (lstTempCDNRInv.Count > 0)
                            {
                                lstCDNRInv = lstTempCDNRInv.Where(data => data.iStatus == 1).ToList();
                                if (GSTDBCreation.bLyte_Version)
                                {
                                    lstTempSelected = lstCDNRInv.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                    lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                }
                                // A reverse-charge note stays valid only if its AdjInvNo matches
                                // the InvNo of an entry in lstSelfInvoices. The valid ones go to
                                // lstCDNRSelf, and all reverse-charge notes leave lstCDNRInv.
                                List<CDNRCDNURInvoices> lstReverseChargeNotes = lstCDNRInv.Where(data => data.ProdCategory == "Reverse Charge").ToList();
                                if (lstReverseChargeNotes.Count > 0)
                                {
                                    foreach (var note in lstReverseChargeNotes)
                                    {
                                        if (!(lstSelfInvoices.Where(data => data.InvNo == note.AdjInvNo).Count() > 0))
                                        {
                                            note.iStatus = 0;
                                        }
                                    }
                                    lstCDNRSelf = lstCDNRSelf.Concat(lstReverseChargeNotes.Where(data => data.iStatus == 1).ToList()).ToList();
                                    if (GSTDBCreation.bLyte_Version)
                                    {
                                        lstTempSelected = lstCDNRSelf.Select(data => new SelectedData() { VName = data.VName, InvNo = data.InvNo }).ToList();
                                        lstSelected = lstSelected.Concat(lstTempSelected).ToList();
                                    }
                                }
                                lstCDNRInv = lstCDNRInv.Except(lstReverseChargeNotes).ToList();
                                // With the InvoiceRoundOff setting, note values are rounded to
                                // whole numbers with Math.Round's default round-half-to-even rule.
                                // Example: 10.5 becomes 10 and 11.5 becomes 12.
                                if (TelbeDex.GSTReportConstants.InvoiceRoundOff)
                                {
                                    lstCDNRInv.ForEach(data => data.InvValue = Math.Round(data.InvValue, 0));
                                }
                            }
                        }
                    }
                }

                string sGSTIN = string.Empty;
                // All remaining valid B2B and B2C rows join lstOutwardSupplies before the lists
                // are narrowed to Normal rows for lstTempB2BNormal.
                if (lstB2BInvoices.Count > 0)
                {
                    lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2BInvoices).ToList();
                    lstB2BInvoices = lstB2BInvoices.Where(data => data.ProdCategory == "Normal").ToList();
                    lstTempB2BNormal = lstTempB2BNormal.Concat(lstB2BInvoices).ToList();
                }
                if (lstB2CInvoices.Count > 0)
                {
                    lstOutwardSupplies = lstOutwardSupplies.Concat(lstB2CInvoices).ToList();
                    lstB2CInvoices = lstB2CInvoices.Where(data => data.ProdCategory == "Normal").ToList();
                    lstTempB2BNormal = lstTempB2BNormal.Concat(lstB2CInvoices).ToList();
                }
                // Only Normal export rows join lstOutwardSupplies, while all export rows go to
                // lstTempEXPAll.
                if (lstEXPInvoices.Count > 0)
                {
                    lstOutwardSupplies = lstOutwardSupplies.Concat(lstEXPInvoices.Where(data => data.ProdCategory == "Normal")).ToList();
                    lstTempEXPAll = lstTempEXPAll.Concat(lstEXPInvoices).ToList();
                }
                // Capital-goods rows are split out, so lstInwardValid and lstCapitalGoods reach
                // GetITCReversedData as separate lists.
                if (lstInwardValid.Count > 0)
                {
                    lstCapitalGoods = lstInwardValid.Where(data => !string.IsNullOrEmpty(data.TypeofPurchase) && data.TypeofPurchase.Contains("Capital")).ToList();
                    lstInwardValid = lstInwardValid.Except(lstCapitalGoods).ToList();
                    lstTempB2B = lstInwardValid.Where(data => data.BusinessType == "B2B").ToList();
                    lstTempIMP = lstInwardValid.Where(data => data.BusinessType == "IMP").ToList();
                    lstTempRCM = lstInwardValid.Where(data => data.ProdCategory == "Reverse Charge").ToList();
                    lstTempNormal = lstInwardValid.Where(data => data.ProdCategory == "Normal").ToList();
                }
                if (lstCDNRInv.Count > 0)
                {
                    foreach (var item in lstCDNRInv)
                    {
                        // Notes without a taxable value take the invoice value.
                        if (item.TaxableValue == 0)
                        {
                            item.TaxableValue = item.InvValue;
                        }
                    }
                    // Non-GST notes are removed before the split by Document, so they reach none
                    // of the four note lists.
                    lstCDNRNonGST = lstCDNRInv.Where(data => data.ProdCategory == "Non-GST").ToList();
                    lstCDNRInv = lstCDNRInv.Except(lstCDNRNonGST).ToList();
                    lstCNSales = lstCDNRInv.Where(data => data.Document == "CN-Sales").ToList();
                    lstDNSales = lstCDNRInv.Where(data => data.Document == "DN-Sales").ToList();
                    lstCNPurchase = lstCDNRInv.Where(data => data.Document == "CN-Purchase").ToList();
                    lstDNPurchase = lstCDNRInv.Where(data => data.Document == "DN-Purchase").ToList();
                    // Notes without a category get one from their rate. Example: Rate 18 gives
                    // Normal, 0 gives Exempted, and a negative rate gives Nil.
                    foreach (var item in lstCNSales)
                    {
                        if (string.IsNullOrEmpty(item.ProdCategory))
                        {
                            if (item.Rate > 0)
                            {
                                item.ProdCategory = "Normal";
                            }
                            else if (item.Rate == 0)
                            {
                                item.ProdCategory = "Exempted";
                            }
                            else
                            {
                                item.ProdCategory = "Nil";
                            }
                        }
                    }
                    foreach (var item in lstDNSales)
                    {
                        if (string.IsNullOrEmpty(item.ProdCategory))
                        {
                            if (item.Rate > 0)
                            {
                                item.ProdCategory = "Normal";
                            }
                            else if (item.Rate == 0)
                            {
                                item.ProdCategory = "Exempted";
                            }
                            else
                            {
                                item.ProdCategory = "Nil";
                            }
                        }
                    }
                }
                if (lstCDNRSelf.Count > 0)
                {
                    // Reverse-charge notes also take the invoice value when their taxable value is
                    // 0, then split by Document into self credit and self debit notes.
                    foreach (var item in lstCDNRSelf)
                    {
                        if (item.TaxableValue == 0)
                        {
                            item.TaxableValue = item.InvValue;
                        }
                    }
                    lstSelfCN = lstCDNRSelf.Where(data => data.Document == "CN-Purchase").ToList();
                    lstSelfDN = lstCDNRSelf.Where(data => data.Document == "DN-Purchase").ToList();
                }
                if (lstATInvoices.Count > 0)
                {
                    foreach (var item in lstATInvoices)
                    {
                        if (item.TaxableValue == 0)
                        {
                            item.TaxableValue = item.NetAmount;
                        }
                    }
                    lstATIGST = lstATInvoices.Where(data => data.IGSTAmount > 0).ToList();
                    lstATOther = lstATInvoices.Where(data => data.IGSTAmount <= 0).ToList();
                }
                if (lstATADJInvoices.Count > 0)
                {
                    lstATADJIGST = lstATADJInvoices.Where(data => data.IGSTAmount > 0).ToList();
                    lstATADJOther = lstATADJInvoices.Where(data => data.IGSTAmount <= 0).ToList();
                }
                foreach (var item in lstCNSales)
                {
                    if (string.IsNullOrEmpty(item.ProdCategory))
                    {
                        if (item.Rate > 0)
                        {
                            item.ProdCategory = "Normal";
                        }
                        else if (item.Rate == 0)
                        {
                            item.ProdCategory = "Exempted";
                        }
                        else
                        {
                            item.ProdCategory = "Nil";
                        }
                    }
                }
                foreach (var item in lstDNSales)
                {
                    if (string.IsNullOrEmpty(item.ProdCategory))
                    {
                        if (item.Rate > 0)
                        {
                            item.ProdCategory = "Normal";
                        }
                        else if (item.Rate == 0)
                        {
                            item.ProdCategory = "Exempted";
                        }
                        else
                        {
                            item.ProdCategory = "Nil";
                        }
                    }
                }
                // Purchase notes get the same rate-based category before these lists are passed to
                // GetITCReversedData.
                foreach (var item in lstCNPurchase)
                {
                    if (string.IsNullOrEmpty(item.ProdCategory))
                    {
                        if (item.Rate > 0)
                        {
                            item.ProdCategory = "Normal";
                        }
                        else if (item.Rate == 0)
                        {
                            item.ProdCategory = "Exempted";
                        }
                        else
                        {
                            item.ProdCategory = "Nil";
                        }
                    }
                }
                foreach (var item in lstDNPurchase)
                {
                    if (string.IsNullOrEmpty(item.ProdCategory))
                    {
                        if (item.Rate > 0)
                        {
                            item.ProdCategory = "Normal";
                        }
                        else if (item.Rate == 0)
                        {
                            item.ProdCategory = "Exempted";
                        }
                        else
                        {
                            item.ProdCategory = "Nil";
                        }
                    }
                }

                // Passes the valid non-capital inward rows, the capital goods, the outward and
                // exempt supplies, and the purchase debit and credit notes. The rows it returns
                // are appended after any Rule37 row.
                List<GST3BITC> lstITCReversed = GetITCReversedData(lstInwardValid, lstCapitalGoods, lstOutwardSupplies, lstExemptSupplies, lstDNPurchase, lstCNPurchase, ref sMsg);
                if (lstITCReversed != null && lstITCReversed.Count > 0)
                {
                    // Rows whose taxable value and all four taxes are 0 are left out.
                    List<GST3BITC> lstTempITC = lstITCReversed.Where(data => data.TaxableValue != 0 || data.IGST != 0 || data.CGST != 0 || data.SGST != 0 || data.Cess != 0).ToList();
                    if (lstTempITC != null && lstTempITC.Count > 0)
                    {
                        lstGST3B = lstGST3B.Concat(lstTempITC).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and ends the run with the rows gathered
                // so far, such as a Rule37 row added before the failure.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR9] FillGSTR3BData : " + ex.Message.ToString());
                return lstGST3B;
            }
            return lstGST3B;
        }
    }
}
